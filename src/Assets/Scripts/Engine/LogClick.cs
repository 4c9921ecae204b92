using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class LogClick : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Needs an object named "LogButton" with a Button in the scene, or this throws.
        Button btn = GameObject.Find("LogButton").GetComponent<Button>();
        btn.onClick.AddListener(this.OnLogClick);
    }

    private void OnLogClick()
    {
        Global.Log("Log Click!");
    }
    // Update is called once per frame
    void Update()
    {

      

    }
}
