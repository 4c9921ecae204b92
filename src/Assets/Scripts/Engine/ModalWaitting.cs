/*
 * Busy overlay reached through the same cached lookup as ModalPanel. Show displays a message and
 * ClosePanel hides it.
 */
#pragma warning disable 618


using UnityEngine;
using UnityEngine.UI;

public class ModalWaitting : MonoBehaviour
{
    public Text tMsg;
    public GameObject modalPanelObject;
    static ModalWaitting modalPanel;
    public static ModalWaitting Instance()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType(typeof(ModalWaitting)) as ModalWaitting;
            if (!modalPanel)
            {
                Global.Error("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }
        }

        return modalPanel;
    }

    public void Show(string msg="")
    {
        // An empty msg, including the default, is replaced by a built-in loading message.
        if (msg == string.Empty)
            msg = "正在加载数据，请稍候...";

        modalPanelObject.SetActive(true);
        tMsg.text = msg;
    }
    public void ClosePanel()
    {

        modalPanelObject.SetActive(false);

    }

}
