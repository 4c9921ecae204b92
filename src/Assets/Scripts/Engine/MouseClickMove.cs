/*
 * Lets a UI element be dragged with the left mouse button by moving its anchored position with the
 * cursor.
 */
using UnityEngine;
using System.Collections;

public class MouseClickMove : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Unity runs OnMouseDown as a coroutine. The offset keeps the grab point under the cursor, and
    /// the loop ends on release.
    /// </summary>
    IEnumerator OnMouseDown()
    {
        Vector2 offset = GetComponent<RectTransform>().anchoredPosition - new Vector2(Input.mousePosition.x, Input.mousePosition.y);


        while (Input.GetMouseButton(0))
        {
            Vector2 curScreenSpace = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            GetComponent<RectTransform>().anchoredPosition = curScreenSpace + offset;
            yield return new WaitForFixedUpdate();
        }
    }
}
