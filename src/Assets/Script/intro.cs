/*
 * Pages through three intro images with previous and next buttons, and adds buttons that open a
 * help page in the browser or return to the main scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class intro : MonoBehaviour {
    public Image image;

    public Button bPrev;
    public Button bNext;
    public Button bHelp;
    public Button bBack;

    /// <summary>
    /// 1-based image number appended to "intro/Intro00", so values 1 to 3 load Intro001 to
    /// Intro003.
    /// </summary>
    int currentId = 1;

	// Use this for initialization
	void Start () {
        bPrev.onClick.AddListener(OnPrevClick);
        bNext.onClick.AddListener(OnNextClick);
        bHelp.onClick.AddListener(OnHelpClick);
        bBack.onClick.AddListener(OnBackClick);

        // The first image is shown at start, so there is no previous image.
        bPrev.gameObject.SetActive(false);
	}

    void OnPrevClick() {
        currentId--;
        image.overrideSprite = Resources.Load<Sprite>("intro/Intro00"+currentId.ToString());

        bNext.gameObject.SetActive(true);
        if (currentId == 1) {
            bPrev.gameObject.SetActive(false);
        }
    }

    void OnNextClick() {
        currentId++;
        image.overrideSprite = Resources.Load<Sprite>("intro/Intro00" + currentId.ToString());

        bPrev.gameObject.SetActive(true);
        // Image 3 is the last one.
        if (currentId == 3) {
            bNext.gameObject.SetActive(false);
        }
    }

    void OnHelpClick() {
        Application.OpenURL("http://www.wordtrainer.example");
    }
    void OnBackClick() {
        Application.LoadLevel("main");
    }
}
