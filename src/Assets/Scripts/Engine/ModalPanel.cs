/*
 * Single-button modal dialog found through a cached static lookup. ChoiceOne fills the message,
 * label and callback, then shows the panel. The panel hides itself after the callback runs.
 */
#pragma warning disable 618

using UnityEngine;
using UnityEngine.UI;

public class ModalPanel : MonoBehaviour
{
    public Text Message;
    public Text yesButtonText;
    public Text noButtonText;
    public Text cancelButtonText;
    public Button yesButton;
    public Button noButton;
    public Button cancelButton;
    public GameObject modalPanelObject;

    static ModalPanel modalPanel;
    /// <summary>
    /// Unity's overloaded bool test also treats a destroyed panel as missing, so the scene is
    /// searched again. If none is found, it logs an error and returns null.
    /// </summary>
    public static ModalPanel Instance()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType(typeof(ModalPanel)) as ModalPanel;
            if (!modalPanel)
            {
                Global.Error("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }
        }

        return modalPanel;
    }
    public void ChoiceOne(string msg, string yesText, UnityEngine.Events.UnityAction yesEvent)
    {
        modalPanelObject.SetActive(true);

        Message.text = msg;
        yesButtonText.text = yesText;


        // Clears callbacks left from an earlier dialog, so each click fires only this one.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(yesEvent);
        // Added after yesEvent, so the callback runs before the panel hides.
        yesButton.onClick.AddListener(ClosePanel);

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
    }
    public void ClosePanel()
    {

        modalPanelObject.SetActive(false);

    }

}
