/*
 * Looks up a typed word in AppData.WordList and shows its entry on the pWord panel, or a not-found
 * tip when nothing matches. A search first tries an exact match on the trimmed input, then a
 * case-insensitive one, and stops at the first entry found. The back button loads the main scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class dict : MonoBehaviour {
	public Button bBack;
	public InputField iWord;
	public Button bSearch;
	public Text tTip;

	public GameObject pWord;
	public Text tWord;
	public Text tIpa;
	public Text tExplain;
	public Text tSen1;
	public Text tSen2;

	void Awake () {
		bBack.onClick.AddListener(OnBackClick);
		bSearch.onClick.AddListener(OnSearchClick);
		tTip.gameObject.SetActive(true);
		pWord.SetActive(false);
	}

	void OnBackClick () {
		Application.LoadLevel("main");
	}

	void OnSearchClick(){
		// Clearing first keeps a previous word's sentences from staying on screen when the new
		// entry has fewer examples.
		tWord.text=string.Empty;
		tIpa.text=string.Empty;
		tExplain.text=string.Empty;
		tSen1.text=string.Empty;
		tSen2.text=string.Empty;
		foreach(AppData.WordInfo w in AppData.WordList){
			// The exact pass runs before the case-insensitive pass, so with entries "May" and
			// "may" an input of "may" shows "may".
			if (w.Word==iWord.text.Trim()){
				tWord.text=w.Word;
				// Empty UK and US forms give a blank line, one form gives "[x]", and both give
				// "[uk] [us]".
				if (w.Ipauk==string.Empty && w.Ipaus==string.Empty){ 
					tIpa.text=string.Empty;					
				}else if	(w.Ipauk==string.Empty ) { 
					tIpa.text="["+w.Ipaus+"]";
				}else if	(w.Ipaus==string.Empty ) { 
					tIpa.text="["+w.Ipauk+"]";
				}else{
					tIpa.text="["+w.Ipauk+"] ["+w.Ipaus+"]";

				}
				tExplain.text=w.Explain;
				if (w.Eng.Count>0 && w.Chn.Count>0){
					tSen1.text=w.Eng[0]+"\n"+w.Chn[0];
				}
				if (w.Eng.Count>1 && w.Chn.Count>1){
					tSen2.text=w.Eng[1]+"\n"+w.Chn[1];
				}				
				pWord.SetActive(true);
				tTip.gameObject.SetActive(false);
				return;
			}
		}
		foreach(AppData.WordInfo w in AppData.WordList){
			if (w.Word.ToLower()==iWord.text.Trim().ToLower()){
				tWord.text=w.Word;
				if (w.Ipauk==string.Empty && w.Ipaus==string.Empty){ 
					tIpa.text=string.Empty;					
				}else if	(w.Ipauk==string.Empty ) { 
					tIpa.text="["+w.Ipaus+"]";
				}else if	(w.Ipaus==string.Empty ) { 
					tIpa.text="["+w.Ipauk+"]";
				}else{
					tIpa.text="["+w.Ipauk+"] ["+w.Ipaus+"]";
				}
				tExplain.text=w.Explain;
				if (w.Eng.Count>0 && w.Chn.Count>0){
					tSen1.text=w.Eng[0]+"\n"+w.Chn[0];
				}
				if (w.Eng.Count>1 && w.Chn.Count>1){
					tSen2.text=w.Eng[1]+"\n"+w.Chn[1];
				}				
				pWord.SetActive(true);
				tTip.gameObject.SetActive(false);
				return;
			}
		}
		pWord.SetActive(false);
		tTip.gameObject.SetActive(true);
		tTip.text="没有找到";
    }

	void Update () {
		// Return runs the same search as the button, and Tab puts focus in the input field.
		if (Input.GetKeyDown (KeyCode.Return)) {
			OnSearchClick ();
		}
		if (Input.GetKeyDown (KeyCode.Tab)) {//Tab
			iWord.Select ();
		}
    }

}
