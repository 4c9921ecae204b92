/*
 * Screen for choosing a lexicon category and a book within it, then loading that book's study
 * record from the server. tmpLexiconId and tmpBookId hold the pending choice. Each lexicon button
 * calls UnSelectLexicon, SelectLexicon and FillListBoxBook in that order, resetting every button
 * sprite, highlighting one button and rebuilding the book toggles; toggling a book updates
 * tmpBookId. OK posts the choice to userstudy.php and, on success, commits it to Global.User,
 * reloads the lesson boxes and opens the main scene. Cancel returns without changing anything.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class book : MonoBehaviour {


	public GameObject ListBox;
	public Button bOk;
	public Button bCancel;
	public Button bFree;
	public Button bPrimary;
	public Button bJunior;
	public Button bSenior;
	public Button bCet4;
	public Button bCet6;
	public Button bToefl;
	public Button bPost;
	public Button bIelts;
	public GameObject listView;

	/// <summary>
	/// Pending lexicon and book, written to Global.User only after the request in LoadAndQuit
	/// returns without a network error.
	/// </summary>
	int tmpLexiconId;
	int tmpBookId;
	/// <summary>
	/// Books shown in the list, in row order; the numeric suffix of a toggle's name indexes this
	/// list.
	/// </summary>
	List<AppData.BookInfo> tmpBookList = new List<AppData.BookInfo>();

	public ToggleGroup tgBook;

	private ModalWaitting modalWaitting;
	private ModalPanel modalPanel;


	// Use this for initialization
	void Start () 
	{
		Global.Log ("start");

		modalPanel = ModalPanel.Instance ();
		modalWaitting = ModalWaitting.Instance ();

		bIelts.enabled = false;

		tmpBookId = Global.User.CurrentBookId;
		tmpLexiconId = Global.User.CurrentLexiconId;

		bOk.onClick.AddListener (OnOkClick);
		bCancel.onClick.AddListener(OnCancelClick);
		bFree.onClick.AddListener(OnFreeClick);
		bPrimary.onClick.AddListener(OnPrimaryClick);
		bJunior.onClick.AddListener(OnJuniorClick);
		bSenior.onClick.AddListener(OnSeniorClick);
		bCet4.onClick.AddListener(OnCet4Click);
		bCet6.onClick.AddListener(OnCet6Click);
		bToefl.onClick.AddListener(OnToeflClick);
		bPost.onClick.AddListener(OnPostClick);
		bIelts.onClick.AddListener(OnIeltsClick);

		// Opens with the user's current lexicon highlighted and its books listed.
		UnSelectLexicon ();
		SelectLexicon (tmpLexiconId);
		FillListBoxBook ();
	}

	void FillListBoxBook()
	{
		tmpBookList.Clear ();

		// Destroys every GameObject tagged item in the scene before new rows are added.
		GameObject[] items = GameObject.FindGameObjectsWithTag ("item");
		Global.Log (items.Length);
		foreach (GameObject go in items) 
		{
			Destroy (go);
		}

		// The user's current book is listed first when it belongs to this lexicon, without the
		// UserPermission check that the other books go through.
		if(Global.User.CurrentBookId != 0)
		{
			AppData.BookInfo q = AppData.GetBookById (Global.User.CurrentBookId);
			if(q.LexiconId == tmpLexiconId)
			{
				tmpBookList.Add (q);
			}
		}

		for(int i = 0; i < AppData.BookList.Count; i++)
		{
			if (AppData.BookList [i].BookId != Global.User.CurrentBookId && AppData.BookList [i].LexiconId == tmpLexiconId && AppData.BookList [i].UserPermission) 
			{
				tmpBookList.Add (AppData.BookList [i]);
			}
		}

		// Content height is 42 per row, matching AddItem's row size and offset: three books give a
		// height of 126, with rows at y 0, -42 and -84.
		listView.GetComponent<RectTransform> ().sizeDelta = new Vector2 (339, tmpBookList.Count * 42);
		for (int i = 0; i < tmpBookList.Count; i++) 
		{
			AddItem (i, "item" + i.ToString () , tmpBookList [i].BookName);
		}

		// With no books for this lexicon, the pending choice falls back to the user's current
		// lexicon and book.
		if (tmpBookList.Count == 0)
		{
			tmpLexiconId = Global.User.CurrentLexiconId;
			tmpBookId = Global.User.CurrentBookId;
			return;
		}
		// The first row's toggle starts on without firing OnBookClick, so its book is selected
		// here.
		AppData.BookInfo b = tmpBookList [0];
		tmpBookId = b.BookId;
		Global.Log ("lexicon: " + tmpLexiconId + "  bookId:" + tmpBookId);
	}

	void AddItem( int index, string name, string text)
	{
		// The name item<index> is how OnBookClick later finds the row's book.
		Toggle obj = Instantiate(Resources.Load<Toggle>("ListItem"));
		obj.name = name;
		obj.GetComponentInChildren<Text> ().text = text;
		obj.GetComponent<RectTransform>().position = new Vector3(0, index * -42 ,0);
		obj.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
		obj.GetComponent<RectTransform>().sizeDelta = new Vector2(339, 42);
		obj.GetComponent<RectTransform>().SetParent(listView.transform.GetComponent<RectTransform>(), false);

		// isOn is set before the listener is attached and before the toggle joins the group, so
		// this initial state triggers no OnBookClick.
		if (index == 0) 
		{
			obj.isOn = true;
		} 
		else 
		{
			obj.isOn = false;
		}
			
		// Reacts only when this toggle turns on; when the group switches the other toggles off,
		// they fire with false and are ignored.
		obj.onValueChanged.AddListener((bool selected) => {
			if(obj.isOn)
			{
				OnBookClick(obj.name);
			} 
		});

		obj.group = tgBook;

	}

	void OnBookClick(string name)
	{
		Global.Log ("OnBookClick: " + name);

		// Drops the four-letter item prefix: item12 gives index 12.
		int index = int.Parse (name.Substring (4));
		AppData.BookInfo b = tmpBookList [index];
		tmpBookId = b.BookId;
		Global.Log ("lexicon: " + tmpLexiconId + "  bookId:" + tmpBookId);
	}

	void OnFreeClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_FREE);
		FillListBoxBook ();
	}

	void OnPrimaryClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_PRIMARY);
		FillListBoxBook ();
	}

	void OnJuniorClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_JUNIOR);
		FillListBoxBook ();
	}

	void OnSeniorClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_SENIOR);
		FillListBoxBook ();
	}

	void OnCet4Click()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_CET4);
		FillListBoxBook ();
	}

	void OnCet6Click()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_CET6);
		FillListBoxBook ();
	}

	void OnToeflClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_TOEFL);
		FillListBoxBook ();
	}

	void OnPostClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_POST);
		FillListBoxBook ();
	}

	void OnIeltsClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_IELTS);
		FillListBoxBook ();
	}

	/// <summary>
	/// Resets all nine lexicon buttons to their unselected sprite. Categories whose Enable flag on
	/// the user is 0 get the disabled sprite, and their Button component is disabled so it takes no
	/// clicks; bFree is never disabled here.
	/// </summary>
	void UnSelectLexicon()
	{
		bFree.image.overrideSprite= Resources.Load<Sprite>("book/bookfree");

		if (Global.User.EnablePrimary == 0) 
		{
			bPrimary.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bPrimary.enabled = false;
		}
		else 
		{
			bPrimary.image.overrideSprite= Resources.Load<Sprite>("book/bookprimary");
			bPrimary.enabled = true;
		}

		if (Global.User.EnableJunior == 0)
		{
			bJunior.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bJunior.enabled = false;
		}
		else 
		{
			bJunior.image.overrideSprite= Resources.Load<Sprite>("book/bookjunior");
			bJunior.enabled = true;
		}

		if (Global.User.EnableSenior == 0) 
		{
			bSenior.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bSenior.enabled = false;
		}
		else 
		{
			bSenior.image.overrideSprite= Resources.Load<Sprite>("book/booksenior");
			bSenior.enabled = true;
		}

		if (Global.User.EnableCet4 == 0) 
		{
			bCet4.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bCet4.enabled = false;
		}
		else 
		{
			bCet4.image.overrideSprite= Resources.Load<Sprite>("book/bookcet4");
			bCet4.enabled = true;
		}

		if (Global.User.EnableCet6 == 0)
		{
			bCet6.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bCet6.enabled = false;
		}
		else 
		{
			bCet6.image.overrideSprite= Resources.Load<Sprite>("book/bookcet6");
			bCet6.enabled = true;
		}

		if (Global.User.EnableToefl == 0) 
		{
			bToefl.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bToefl.enabled = false;
		}
		else 
		{
			bToefl.image.overrideSprite= Resources.Load<Sprite>("book/booktoefl");
			bToefl.enabled = true;
		}

		if (Global.User.EnablePost == 0) 
		{
			bPost.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bPost.enabled = false;
		}
		else 
		{
			bPost.image.overrideSprite= Resources.Load<Sprite>("book/bookpost");
			bPost.enabled = true;
		}

		if (Global.User.EnableIelts == 0) 
		{
			bIelts.image.overrideSprite= Resources.Load<Sprite>("book/bookdisable");
			bIelts.enabled = false;
		}
		else 
		{
			bIelts.image.overrideSprite= Resources.Load<Sprite>("book/bookielts");
			bIelts.enabled = true;
		}
	}

	/// <summary>
	/// Records the lexicon and swaps only its button to the _select sprite. Call UnSelectLexicon
	/// first so that earlier highlights are cleared.
	/// </summary>
	void SelectLexicon(int LexiconId)
	{
		tmpLexiconId = LexiconId;

		if(LexiconId == Global.LEXICON_FREE)
		{
			bFree.image.overrideSprite= Resources.Load<Sprite>("book/bookfree_select");
		}
		if(LexiconId == Global.LEXICON_PRIMARY)
		{
			bPrimary.image.overrideSprite= Resources.Load<Sprite>("book/bookprimary_select");
		}
		if(LexiconId == Global.LEXICON_JUNIOR)
		{
			bJunior.image.overrideSprite= Resources.Load<Sprite>("book/bookjunior_select");
		}
		if(LexiconId == Global.LEXICON_SENIOR)
		{
			bSenior.image.overrideSprite= Resources.Load<Sprite>("book/booksenior_select");
		}
		if(LexiconId == Global.LEXICON_CET4)
		{
			bCet4.image.overrideSprite= Resources.Load<Sprite>("book/bookcet4_select");
		}
		if(LexiconId == Global.LEXICON_CET6)
		{
			bCet6.image.overrideSprite= Resources.Load<Sprite>("book/bookcet6_select");
		}
		if(LexiconId == Global.LEXICON_TOEFL)
		{
			bToefl.image.overrideSprite= Resources.Load<Sprite>("book/booktoefl_select");
		}
		if(LexiconId == Global.LEXICON_POST)
		{
			bPost.image.overrideSprite= Resources.Load<Sprite>("book/bookpost_select");
		}
		if(LexiconId == Global.LEXICON_IELTS)
		{
			bIelts.image.overrideSprite= Resources.Load<Sprite>("book/bookielts_select");
		}
	}

	void OnOkClick()
	{
		// The waiting panel stays up until ModalFailCloseFunction closes it or the scene changes.
		modalWaitting.Show ("正在加载数据...");
		StartCoroutine (LoadAndQuit ());
	}

	IEnumerator LoadAndQuit()
	{
		string url = Global.Server + "userstudy.php";
		SimpleJSON.JSONStr jstr = new SimpleJSON.JSONStr ();
		// Request fields: act load, the user id and password, and the pending book id.
		jstr.Add ("act", "load");
		jstr.Add ("id", Global.User.UserId.ToString());
		jstr.Add ("pwd", Global.User.PassWord);
		jstr.Add ("book", tmpBookId.ToString());
		Global.Log ("LoadAndQuit:" + url);
		WWW www = AppData.POST (url, jstr);

		yield return www;
		// On a network error the user's lexicon and book stay unchanged and the failure dialog is
		// shown.
		if(!string.IsNullOrEmpty(www.error))
		{
			modalPanel.ChoiceOne ("网络连接失败，请检查网络再重新尝试", "确定", ModalFailCloseFunction);
			yield break;
		}

		Global.Log ("LoadAndQuit Return:" + www.text);
		// The choice is committed and the lesson state cleared before LoadBookRecord runs, so a -1
		// result leaves the new lexicon and book on the user with no current lesson.
		Global.User.CurrentLexiconId = tmpLexiconId;
		Global.User.CurrentBookId = tmpBookId;
		AppData.LessonInBox.Clear ();
		Global.User.CurrentLesson = null;
		int ret = Global.LoadBookRecord (www.text);
		if (ret == -1)
		{
			modalPanel.ChoiceOne ("加载学习记录失败，请重新尝试", "确定", ModalFailCloseFunction);
			yield break;
		}

		AppData.SortLessonInBox ();
		AppData.SetLessonAbleStudy ();
		Application.LoadLevel ("main");
	}

	void OnCancelClick()
	{
		Application.LoadLevel ("main");
	}

	/// <summary>
	/// Closes both the waiting panel and the message dialog, leaving the user on this screen to try
	/// again.
	/// </summary>
	void ModalFailCloseFunction()
	{
		Global.Log ("click FailClose!");
		modalWaitting.ClosePanel ();
		modalPanel.ClosePanel ();	
	}
}
