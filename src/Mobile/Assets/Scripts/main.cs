/*
 * Drives the main menu scene of a vocabulary study app, where the user picks a colour box, then a
 * lesson, previews its words and starts a study session. Start counts each box's lessons for the
 * current book and disables empty boxes. ShowBox, FillLesson and FillWord rebuild the lesson and
 * word lists as tagged, instantiated toggles; their indexes map back into tmpLessonList and
 * tmpWordList. Start goes through StartStudy, which builds the word queue, and then the
 * LoadWordMemAndAudio coroutine, which fetches mnemonics and the first audio clips before loading
 * the study scene. Quitting runs WaitAndQuit, which sends statistics and a logout before the app
 * exits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.IO;
using ZXing;
using ZXing.QrCode;

public class main : MonoBehaviour
{
   
	/// <summary>
	/// Seconds WaitAndQuit waits after its last server reply before calling Application.Quit.
	/// </summary>
	private const float            WAIT_BEFORE_QUIT = 2.5f;
	
	// buttons
    public Button bLogo;
    public Button bExam;
    public Button bBook;
    public Button bAssistant;
    public Button bUser;
    public Button bDict;
    public Button bSetting;
    public Button bQuit;
    public Button bMenu;
    public Button bHelp;
    public Button bCloseHelp;
    public Button bCloseTip;
    public Button bTip;
    public Button bTipOk;
	public Button bContinueYes;
	public Button bContinueNo;

    public Button bWhite;
    public Button bYellow;
    public Button bGreen;
    public Button bBlue;
    public Button bPurple;
    public Button bStart;
    public Button bLink;

    
    public Button bQuitYes;
    public Button bQuitNo;
    public Button bMainClose;

    public GameObject pTip;
    public GameObject PanelLogin;
    public GameObject pBox;
    public GameObject pMain;
    public GameObject pHelp;
    public GameObject pContinue;
    public Image      iQcode;
    public Image      iBanner;
	public GameObject pQuit;

	public GameObject vLesson;
    public GameObject vWord;

	public ToggleGroup tgLesson;
	public ToggleGroup tgWord;

	public GameObject pWord;
	public Button     bWordOk;
	public Text       tWordWord;
	public Text       tWordIpa;
	public Text       tWordExplain;
	public Text       tWordSen1;
	public Text       tWordSen2;
	public Text       tQuit1;
	public Text       tQuit2;

	public Text tVer;
	public Text tVerMenu;
	public Text tLoginTip;
	public Text tLoginTipDay;
	public Text tHelp;
	public Text tScore;
	public Image iLogo;

	public Text tLesson;

    /// <summary>
    /// Word ids in the order they are shown; a word item's index is used directly as an index into
    /// this list by OnWordClick.
    /// </summary>
    private List<int> tmpWordList = new List<int>();
    /// <summary>
    /// Lessons in display order; the number at the end of a lesson item's name (for example
    /// "lesson3") is an index into this list.
    /// </summary>
    private List<AppData.LessonInfo> tmpLessonList = new List<AppData.LessonInfo>();
	
	public AudioSource LoginAudio;
	public AudioSource MenuAudio;
	
	private ModalWaitting modalWaitting;
	/// <summary>
	/// Box shown by the last ShowBox call; FillLesson filters lessons by it.
	/// </summary>
	private int tmpCurrentBoxId;
	/// <summary>
	/// Lesson chosen in the list; OnStartClick and StartStudy look it up again through
	/// AppData.GetLessonById.
	/// </summary>
	private int tmpCurrentLessonId;
	public  bool MenuFold = true;
	public  Animator aMenu;
	/// <summary>
	/// Set by FillLesson when some lesson of the shown box is due for review; CheckLesson reads it
	/// to block starting other lessons.
	/// </summary>
	private bool forceLearn = false;

	/// <summary>
	/// Number of lessons of the current book in each box, counted once in Start; zero keeps that
	/// box button disabled.
	/// </summary>
	private int YellowLesson = 0;
	private int GreenLesson = 0;
	private int BlueLesson = 0;
	private int PurpleLesson = 0;

	/// <summary>
	/// Binds every button to its handler before Start runs, and writes the version string into both
	/// labels, with a debug prefix when Global.DebugMode is 1.
	/// </summary>
	private void Awake()
	{
		//button binding.
		bLogo.onClick.AddListener(OnLogoClick);
        bExam.onClick.AddListener(OnExamClick);
        bBook.onClick.AddListener(OnBookClick);
        bAssistant.onClick.AddListener(OnAssistantClick);
        bUser.onClick.AddListener(OnUserClick);
        bDict.onClick.AddListener(OnDictClick);
        bSetting.onClick.AddListener(OnSettingClick);
        bQuit.onClick.AddListener(OnQuitClick);
        bQuitYes.onClick.AddListener(OnQuitYesClick);
        bQuitNo.onClick.AddListener(OnQuitNoClick);
        bHelp.onClick.AddListener(OnHelpClick);
        bCloseHelp.onClick.AddListener(OnCloseHelpClick);
        bLink.onClick.AddListener(OnLinkClick);
        bMenu.onClick.AddListener(OnMenuButtonClick);
        bTip.onClick.AddListener(OnTipClick);
        bTipOk.onClick.AddListener(OnTipOkClick);
        bMainClose.onClick.AddListener(OnMainCloseClick);

        bContinueYes.onClick.AddListener(OnContinueYesClick);
        bContinueNo.onClick.AddListener(OnContinueNoClick);
        bWordOk.onClick.AddListener(OnWordOkClick);
        bWhite.onClick.AddListener(OnWhiteClick);
        bYellow.onClick.AddListener(OnYellowClick);
        bGreen.onClick.AddListener(OnGreenClick);
        bBlue.onClick.AddListener(OnBlueClick);
        bPurple.onClick.AddListener(OnPurpleClick);

        bCloseTip.onClick.AddListener(OnCloseTipClick);
        bStart.onClick.AddListener(OnStartClick);

		if (Global.DebugMode == 1)
		{
			tVer.text = "DEBUG MODE - v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;
			tVerMenu.text = "DEBUG MODE - v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;
		}
		else
		{
			tVer.text = "v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;
			tVerMenu.text = "v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;
		}

	}
	// Use this for initialization
    void Start()
    {
		// Cached here because StartStudy, LoadWordMemAndAudio and OnQuitYesClick all show or close
		// this waiting panel.
		modalWaitting = ModalWaitting.Instance();

		// The login summary panel is shown only on the first entry into this scene; StartIn is
		// then set to 1, so coming back from another scene goes straight to the boxes.
		if (Global.StartIn == 0)
		{
			LoginAudio.Play();

			Global.StartIn = 1;
			PanelLogin.gameObject.SetActive(true);
            pBox.gameObject.SetActive(false);
            // A negative day count marks an interrupted sign-in streak and is shown as its
            // absolute value, so -3 displays as 3 under the interrupted-streak message.
            if (Global.User.ContinuousLoginDays < 0)
			{
				tLoginTip.text = "尊敬的用户,您已中断签到";
				tScore.text = Global.User.LoginPoint.ToString();
				tLoginTipDay.text = (-Global.User.ContinuousLoginDays).ToString ();
			}
			else
			{
				tLoginTipDay.text = Global.User.ContinuousLoginDays.ToString ();
				tScore.text = Global.User.LoginPoint.ToString();
			}

		}
		if (Global.Welcome != null)
		{
			// Reuses the banner's existing sprite rectangle, so the downloaded texture is expected
			// to cover at least that area.
			iBanner.overrideSprite = Sprite.Create(Global.Welcome, iBanner.sprite.textureRect, new Vector2(0.5f, 0.5f));
		}

		// Only lessons of the current book are counted; white and other boxes are not tallied, and
		// the white button stays enabled.
		foreach (var lessonInfo in AppData.LessonList)
		{
			if (lessonInfo.BookId != Global.User.CurrentBookId)
			{
				continue;
			}

			if (lessonInfo.BoxId == Global.YELLOWBOX)
			{
				YellowLesson ++;
			}
			else if (lessonInfo.BoxId == Global.GREENBOX)
			{
				GreenLesson ++;
			}
			else if (lessonInfo.BoxId == Global.BLUEBOX)
			{
				BlueLesson ++;
			}
			else if (lessonInfo.BoxId == Global.PURPLEBOX)
			{
				PurpleLesson ++;
			}

		}

		// Each box with no lessons gets its own disabled sprite and is made non-interactable;
		// ShowBox, OnMainCloseClick and OnMenuButtonClick re-enable only boxes whose count is
		// nonzero.
		SpriteState spriteState = new SpriteState();
		// Disabled State Sprite

		if (YellowLesson == 0)
		{
			spriteState.disabledSprite = Resources.Load<Sprite>("main/buttonYellow_disable");
			bYellow.spriteState = spriteState;
			bYellow.interactable = false;
		}
		if (GreenLesson == 0)
		{
			spriteState.disabledSprite = Resources.Load<Sprite>("main/buttonGreen_disable");
			bGreen.spriteState = spriteState;
			bGreen.interactable = false;
		}
		if (BlueLesson == 0)
		{
			spriteState.disabledSprite = Resources.Load<Sprite>("main/buttonBlue_disable");
			bBlue.spriteState = spriteState;
			bBlue.interactable = false;
		}
		if (PurpleLesson == 0)
		{
			spriteState.disabledSprite = Resources.Load<Sprite>("main/buttonPurple_disable");
			bPurple.spriteState = spriteState;
			bPurple.interactable = false;
		}

		// The lesson/word panel stays hidden until a box button calls ShowBox.
		pMain.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the box after click a box or main menu back button.
	/// </summary>
	/// <param name="boxId">Box identifier.</param>
	private void ShowBox(int boxId)
	{
		// Resets the start and help controls first; they are hidden again below when the box has
		// no lessons, and CheckLesson (through FillWord) adjusts them otherwise.
		tLesson.gameObject.SetActive(true);
		bStart.gameObject.SetActive(true);
		bHelp.gameObject.SetActive(false);

		tmpCurrentBoxId = boxId;
		Global.Log("Show box ： " + boxId);
		pMain.gameObject.SetActive(true);

		// Re-enables every box that has lessons and then disables the chosen one, so the open
		// box's button reads as the selected one and cannot be clicked again.
		bWhite.interactable = true;

		if (YellowLesson != 0)
		{
			bYellow.interactable = true;
		}
		if (GreenLesson != 0) 
		{
			bGreen.interactable = true;
		}
		if (BlueLesson != 0)
		{
			bBlue.interactable = true;
		}
		if (PurpleLesson != 0)
		{
			bPurple.interactable = true;
		}

		switch (boxId)
		{
			case Global.WHITEBOX:
				bWhite.interactable = false;
				break;
			case Global.YELLOWBOX:
				bYellow.interactable = false;
				break;
			case Global.GREENBOX:
				bGreen.interactable = false;
				break;
			case Global.BLUEBOX:
				bBlue.interactable = false;
				break;
			case Global.PURPLEBOX:
				bPurple.interactable = false;
				break;
			default:
				break;
		}
		FillLesson();
		// With an empty list, FillWord(null) only clears old word items and no lesson is selected;
		// otherwise the first listed lesson becomes current, matching AddItemToLesson, which turns
		// index 0 on.
		if (tmpLessonList.Count == 0)
		{
			FillWord(null);
			tLesson.gameObject.SetActive(false);
			bStart.gameObject.SetActive(false);
			bHelp.gameObject.SetActive(false); 
		}
		else
		{
			var lessonInfo = tmpLessonList[0];
			tmpCurrentLessonId = lessonInfo.LessonId;
			FillWord(lessonInfo);
		}
	}

	/// <summary>
	/// Fills the lesson.
	/// </summary>
	private void FillLesson()
	{
		// Rebuilds tmpLessonList and its toggles for tmpCurrentBoxId. Lessons of other books are
		// skipped, and the interrupted RecordLesson is skipped here and later put at the top. The
		// final order is RecordLesson, then due lessons, then the rest sorted by LessonNumber.
		Global.Log("fillleeson - " + tmpCurrentBoxId + " AutoPlan" + Global.User.EnableAutoPlan + " bookId:"+Global.User.CurrentBookId);

        tmpLessonList.Clear();

		// destory lesson objects.
		var objs = GameObject.FindGameObjectsWithTag("lesson");
		Global.Log("FillLesson destroy : " + objs.Length);
		foreach(var lessonObj in objs)
		{
			Destroy(lessonObj);
		}
		
		List<AppData.LessonInfo>  dueLessons = new List<AppData.LessonInfo>();

		// add items to lesson list first.
		foreach (var lessonInfo in AppData.LessonList)
		{
			var addToLesson = 0;
			if (lessonInfo.BookId != Global.User.CurrentBookId)
			{
				continue;
			}
			
			if (Global.User.RecordLesson != null)
			{
				if (lessonInfo.LessonId == Global.User.RecordLesson.LessonId)
				{
					continue;
				}
			}

			// The white box lists every lesson of the book whatever its box. A lesson already past
			// white or init that is due (study days at or below 0, auto plan on, not purple) is
			// moved to the due list instead.
			if (tmpCurrentBoxId == Global.WHITEBOX)
			{
				addToLesson = 1;
				if (lessonInfo.BoxId != Global.WHITEBOX && lessonInfo.BoxId !=Global.INITBOX)
				{
					var studyDays = Global.GetStudyDays(lessonInfo);
					if (studyDays <= 0 && Global.User.EnableAutoPlan == 1 && lessonInfo.BoxId != Global.PURPLEBOX)
					{
						forceLearn = true;
						dueLessons.Add(lessonInfo);
						addToLesson = 0;
					}
				}
			}
			else if (lessonInfo.BoxId == tmpCurrentBoxId)
			{
				addToLesson = 1;
				var studyDays = Global.GetStudyDays(lessonInfo);
				if (studyDays <= 0 && Global.User.EnableAutoPlan == 1 && lessonInfo.BoxId != Global.PURPLEBOX)
				{
					forceLearn = true;
					dueLessons.Add(lessonInfo);
					addToLesson = 0;
				}
			}
			else
			{
				continue;
			}
			if (addToLesson == 1)
			{
				tmpLessonList.Add(lessonInfo);
			}
		}
		
		// Only the non-due lessons are sorted; due lessons are inserted afterwards, each at index
		// 0, so they end up ahead in reverse of the order they were found, for example due A then
		// B gives B, A, then the sorted rest.
		SortLesson();

		foreach(var dueLesson in dueLessons)
		{
			tmpLessonList.Insert(0,dueLesson);
			
		}

		if (Global.User.RecordLesson != null)
		{
			tmpLessonList.Insert(0, Global.User.RecordLesson);
		}

		Global.Log("tmpLessonList : " + tmpLessonList.Count);
		var lessonSizeDelta = vLesson.GetComponent<RectTransform>().sizeDelta;
		// Each item is 62 units tall, so the content height grows with the count: 5 lessons give
		// 310, with the width fixed at 295.
		lessonSizeDelta.y = tmpLessonList.Count * 62;
		vLesson.GetComponent<RectTransform>().sizeDelta = new Vector2(295, lessonSizeDelta.y);

		// show items one by one
		for (var i = 0; i < tmpLessonList.Count ; i++)
		{
			var tmpBookInfo = AppData.GetBookById(tmpLessonList[i].BookId);

			AddItemToLesson(i, "lesson" + i, tmpLessonList[i], tmpLessonList[i].BoxId);

		}
	}
	
	
		
	/// <summary>
	/// Bubble sort of tmpLessonList by ascending LessonNumber. Each outer pass moves the smallest
	/// remaining number down to position i-1, and equal numbers are never swapped, so their order
	/// is kept. For example, numbers 3,1,2 become 1,3,2 after the first pass and 1,2,3 after the
	/// second.
	/// </summary>
	private void SortLesson()
	{
		for (int i = 1; i < tmpLessonList.Count; i++)
		{
			for (int j = tmpLessonList.Count-1; j >= i; j--)
			{
				if( tmpLessonList[j].LessonNumber < tmpLessonList[j-1].LessonNumber )
				{
					AppData.LessonInfo temp = tmpLessonList[j];
					tmpLessonList[j] = tmpLessonList[j-1];
					tmpLessonList[j-1] = temp;
				}
			}
		}
	}

	/// <summary>
	/// Adds the item to lesson.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="name">Name.</param>
	/// <param name="tmpLesson">Lesson.</param>
	/// <param name="boxId">Box identifier.</param>
	private void AddItemToLesson(int index, string name, AppData.LessonInfo tmpLesson,int boxId)
	{
		// Fills the prefab's first three Text children in order: the title (LessonName, or
		// BookPosition when the name is empty), the word count, and the round, which is StudyLoop
		// + 1.
		var lessonitem = Instantiate(Resources.Load<Toggle>("LessonItem"));
		lessonitem.name = name;
		
		// description.
		if (tmpLesson.LessonName == string.Empty)
		{
			lessonitem.GetComponentsInChildren<Text>()[0].text = tmpLesson.BookPosition;
		}
		else
		{
			lessonitem.GetComponentsInChildren<Text>()[0].text = tmpLesson.LessonName;
		}
		lessonitem.GetComponentsInChildren<Text>()[1].text = "本课单词数： " + tmpLesson.WordList.Count.ToString() + "      本课当前盒子颜色";
		var round = tmpLesson.StudyLoop + 1;
		lessonitem.GetComponentsInChildren<Text>()[2].text = "第 " + round.ToString() + " 轮";
		
		
		// Items are stacked 62 units apart downward, matching the height FillLesson gives the
		// container; SetParent with false keeps this as the local position.
		lessonitem.GetComponent<RectTransform>().position = new Vector3(0, index * -62 , 0);
		lessonitem.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);

		lessonitem.GetComponent<RectTransform>().SetParent(vLesson.transform.GetComponent<RectTransform>(), false);
		
		// The fourth Image in the prefab is the box colour marker: purple uses a custom RGB of
		// 0.6, 0.27, 0.6, and unknown boxes fall back to white.
		var images = lessonitem.GetComponentsInChildren<Image>();
		if (boxId == Global.YELLOWBOX) 
		{
			images[3].color = Color.yellow;
		}
		else if(boxId == Global.GREENBOX)
		{
			images[3].color = Color.green;
		}
		else if(boxId == Global.BLUEBOX)
		{
			images[3].color = Color.blue;
		}
		else if(boxId == Global.PURPLEBOX)
		{
			images[3].color = new Color (0.6f, 0.27f, 0.6f, 1.0f);
		}
		else
		{
			images[3].color = Color.white;
		}

		// Only the first item starts on, matching the lesson ShowBox selects.
		if (index == 0)
		{
			lessonitem.isOn = true ;
		}
		else
		{
			lessonitem.isOn = false;
		}

		// The toggle group fires this for the item being turned off as well, so only the item that
		// became on calls OnLessonClick.
		lessonitem.onValueChanged.AddListener((a) =>{
			if (lessonitem.isOn)
			{
                OnLessonClick(lessonitem.name);
			}
		});

		lessonitem.group = tgLesson;
	}

	/// <summary>
	/// Adds the item to word.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="name">Name.</param>
	/// <param name="text">Text.</param>
	private void AddItemToWord(int index, string name, string text)
	{
		Global.Log("AddItemToWord - index" + index);
		
		// Same pattern as AddItemToLesson, but the rows are 45 units apart; the captured index
		// lets the item's button open the detail panel for tmpWordList[index].
		var worditem = Instantiate(Resources.Load<Toggle>("WordItem"));
		worditem.name = name;
		worditem.GetComponentInChildren<Text>().text = text;
		
		worditem.GetComponent<RectTransform>().position = new Vector3(0, index * -45, 0);
		worditem.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
		
		worditem.GetComponent<RectTransform>().SetParent(vWord.transform.GetComponent<RectTransform>(), false);

		worditem.GetComponentInChildren<Button>().onClick.AddListener(() => {
			OnWordClick(index);
		});

		if (index == 0)
		{
			worditem.isOn = true ;
		}
		else
		{
			worditem.isOn = false;
		}

		worditem.group = tgWord;
	}

	
	/// <summary>
	/// Raises the lesson click event.
	/// </summary>
	/// <param name="name">Lesson item name.</param>
	private void OnLessonClick(string name)
	{
		Global.Log("OnLessonClick: " + name);

		// Skips the six-character "lesson" prefix to recover the list index, so "lesson12" gives
		// 12.
		var lessonIndex = int.Parse(name.Substring(6));
		var lessonInfo = tmpLessonList[lessonIndex];
		
		tmpCurrentLessonId = lessonInfo.LessonId;

		Global.Log("OnLessonClick bookid - " + lessonInfo.BookId + " lessonid - " + tmpCurrentLessonId +" lessonname:"+ lessonInfo.BookPosition);
		FillWord(lessonInfo);
	}

	/// <summary>
	/// Raises the word click event.
	/// </summary>
	/// <param name="wordIndex">Word index.</param>
	private void OnWordClick(int wordIndex)
	{
		Global.Log("OnWordClick: " + wordIndex);

        // Guards against a stale index left over from a list that has since been rebuilt.
        if (wordIndex < 0 || wordIndex >= tmpWordList.Count)
        {
            return;
        }

        var word = AppData.GetWordById(tmpWordList[wordIndex]);
		if (word == null)
		{
			return;
		}
		tWordWord.text = word.Word;
        // Shows the UK pronunciation in brackets, falls back to the US one, and shows nothing when
        // both are empty.
        if (word.Ipauk == string.Empty)
		{
			if (word.Ipaus == string.Empty)
			{
				tWordIpa.text = string.Empty;
			}
			else
			{
				tWordIpa.text = "[" + word.Ipaus +"]";
			}
		}
		else
		{
			tWordIpa.text = "[" + word.Ipauk +"]";
		}

		tWordExplain.text = word.Explain;
		tWordSen1.text = string.Empty;
		tWordSen2.text = string.Empty;
		// Up to two example sentences, each English line followed by the Chinese line at the same
		// index, so Chn is expected to have at least as many entries as Eng.
		if (word.Eng.Count > 0)
		{
			tWordSen1.text = word.Eng[0] + "\n" + word.Chn[0];
		}

        if (word.Eng.Count > 1)
        {
            tWordSen2.text = word.Eng[1] + "\n" + word.Chn[1];
        }

        pWord.SetActive(true);
	}


    // local function to go study window.
    private void OnContinueYesClick()
    {
        pContinue.SetActive(false);
        StartStudy();
    }

    private void OnContinueNoClick()
    {
        pContinue.SetActive(false);
        
    }

	/// <summary>
	/// A lesson in the purple box first asks for confirmation through pContinue, whose yes button
	/// calls StartStudy; other lessons start right away.
	/// </summary>
	private void OnStartClick()
	{
		var lessonInfo = AppData.GetLessonById(tmpCurrentLessonId);
		if (lessonInfo == null)
		{
			return;
		}

		if (lessonInfo.BoxId == Global.PURPLEBOX)
		{
			pContinue.SetActive(true);
			return;
		}
		
		StartStudy();
    }

    /// <summary>
    /// Prepares the session for tmpCurrentLessonId. Starting a purple lesson moves it back to white
    /// and increments StudyLoop. The method collects the words not yet complete, seeds WordSort,
    /// and launches LoadWordMemAndAudio, which ends by loading the study scene.
    /// </summary>
    private void StartStudy()
    {

		Global.User.CurrentLesson = AppData.GetLessonById(tmpCurrentLessonId);
        Global.User.CurrentBoxId = Global.User.CurrentLesson.BoxId;

        if (Global.User.CurrentBoxId == Global.PURPLEBOX)
        {
            Global.User.CurrentLesson.BoxId = Global.WHITEBOX;
            Global.User.CurrentLesson.StudyLoop ++;
            Global.User.CurrentBoxId = Global.WHITEBOX;
        }

		Global.Log ("OnStartClick bookId" + Global.User.CurrentBookId + "LessonId - " + Global.User.CurrentLesson.LessonId + " boxid - " + Global.User.CurrentBoxId);

		// The waiting panel stays open until LoadWordMemAndAudio leaves the scene or closes it on
		// a server error.
		modalWaitting.Show("正在加载数据...");

		Global.Log ("====Generating word queue and load audio from net....");
		// generate word queue : a list of word id
		AppData.StudyWordList.Clear();

        if (Global.User.CurrentLesson == null)
        {
            return;
        }
        else if (Global.User.CurrentLesson.BoxId == Global.INITBOX ||
			Global.User.CurrentLesson.BoxId == Global.ALLBOX ||
			Global.User.CurrentLesson.BoxId == Global.PURPLEBOX)
        {
            if (Global.User.CurrentLesson.BoxId == Global.PURPLEBOX)
            {
                Global.User.CurrentLesson.StudyLoop ++;
            }
            Global.User.CurrentLesson.BoxId =Global.WHITEBOX;
        }

		foreach (var tinyWordInfo in Global.User.CurrentLesson.WordList)
		{
			if (!Global.User.CurrentLesson.IsWordComplete(tinyWordInfo.WordId))
			{
				AppData.StudyWordList.Add(tinyWordInfo.WordId);
			}
		}

        if (Global.User.CurrentLesson.StudyLoop > 0 && Global.User.CurrentBoxId == Global.WHITEBOX)
        {
            Global.User.CurrentLesson.BoxId = Global.WHITEBOX;
        }

		// An existing saved WordQueue means the lesson resumes, so WordSort is told this is not
		// the first start.
		if (Global.User.CurrentLesson.WordQueue != string.Empty)
		{
        	WordSort.InitWord(Global.User.CurrentLesson, isFirst: false, memoryEngine: Global.User.TrueMemoryEngine);
		}
		else
		{
			WordSort.InitWord(Global.User.CurrentLesson, isFirst: true, memoryEngine: Global.User.TrueMemoryEngine);
		}

        if (Global.User.CurrentLesson.LessonId != 0)
        {
		    StartCoroutine("LoadWordMemAndAudio");
        }
    }

	/// <summary>
	/// Runs as a coroutine after StartStudy. When mnemonics are enabled, it posts the lesson's
	/// words to the server and rebuilds each word's MemList from the reply; any request or reply
	/// error closes the waiting panel and stops without changing scene. It then builds
	/// Sound.WordIdQueue and preloads audio for the first two words.
	/// </summary>
	private IEnumerator LoadWordMemAndAudio()
	{
		var json = string.Empty;
		var url = string.Empty;
		WWW www = null;
		
		if (Global.User.EnableMem == 1)
		{
			// Loadword mon 
			json = "[";
			foreach (var word in Global.User.CurrentLesson.WordList)
			{
				json += "\"" + WWW.EscapeURL(AppData.GetWordById(word.WordId).Word) + "\",";
			}
			json = json.Substring(0,json.Length - 1);
			json += "]";
			
			url = Global.Server + "wordmem.php";
			JSONStr request = new JSONStr();
			request.Add ("act", "getlist");
			request.Add ("id", Global.User.UserId.ToString());
			request.Add ("pwd", Global.User.PassWord);
			request.Add ("word_list", json);
            
			Global.Log ("LoadWordMem:" + url);
			
			www = AppData.POST(url, request);
			yield return www;
			if(!string.IsNullOrEmpty(www.error))
			{
				Global.Log (www.error);
				modalWaitting.ClosePanel();
				yield break;
			}
			
			Global.Log ("LoadWordMem return - " + www.text);
			
			if (www.text.Trim() == string.Empty || www.text == null)
			{
				modalWaitting.ClosePanel();
				yield break;
			}
			var wordMemJson = JSON.Parse(www.text.Trim());
			var error = wordMemJson["error"].AsInt;
			if (error != 0) 
			{
				modalWaitting.ClosePanel();
				yield break;
			}
			else if (wordMemJson["word_list"].Count == 0)
			{
				Global.Warn("LoadWordMem AND Empty reply from server!");
			}
			else
			{
				// Each word's MemList is cleared and refilled with every reply entry whose "word"
				// equals the word text, so several mnemonics per word are kept and words with no
				// match end up empty.
				foreach (var     word in Global.User.CurrentLesson.WordList)
				{
					var wd= AppData.GetWordById(word.WordId);
					wd.MemList.Clear ();
					for (int i = 0; i < wordMemJson["word_list"].Count; i++)
					{
						if (wordMemJson["word_list"][i]["word"].Value == wd.Word)
						{
							 AppData.Mnemonic mnemonic = new AppData.Mnemonic ();
							 mnemonic.Id = wordMemJson["word_list"][i]["id"].AsInt;
							 mnemonic.Word =  wd.Word;
							 mnemonic.Context = wordMemJson["word_list"][i]["context"].Value;
							 mnemonic.MemType = wordMemJson["word_list"][i]["mnemonic_type"].AsInt;
							mnemonic.UserId = wordMemJson["word_list"][i]["user_id"].AsInt;
							// DateTime.Parse throws on an unparseable "datecreated", which would
							// stop this coroutine.
							mnemonic.DateCreate = DateTime.Parse(wordMemJson["word_list"][i]["datecreated"].Value);
							mnemonic.UserName = wordMemJson["word_list"][i]["user_name"].Value;
							mnemonic.NickName = wordMemJson["word_list"][i]["nick_name"].Value;
							if(wordMemJson["word_list"][i]["is_shared"].AsInt == 1)
							{
								mnemonic.IsShared = true;
							}else{
								mnemonic.IsShared = false;
							}
							mnemonic.Used = wordMemJson["word_list"][i]["used"].AsInt;
							mnemonic.OldUsed = wordMemJson["word_list"][i]["used"].AsInt;
							wd.MemList.Add(mnemonic);
						}
					}
					
					
				}
			}
		}
		
		// load Netword Audio.	
		var TmpQueue = WordSort.GetQueue();
		
		//去掉重复单词
		Sound.WordIdQueue = new List<int>();
		// Copies the WordSort queue into Sound.WordIdQueue, keeping only the first occurrence of
		// each id in queue order; for example 5,7,5,9 becomes 5,7,9.
		foreach (var wordId in TmpQueue)
		{
			var found = 0;
			foreach (var queuedId in Sound.WordIdQueue)
			{
				if (queuedId == wordId)
				{
					found = 1;
					break;
				}
			}
			if (found == 0)
			{
				Sound.WordIdQueue.Add(wordId);
			}
		}

		// In the white box, any lesson word missing from the queue is appended after it, so audio
		// can be found for every word of the lesson.
		if (Global.User.CurrentBoxId == Global.WHITEBOX)
		{
			var wordList = Global.User.CurrentLesson.WordList; 
			foreach (var tinyWordInfo in wordList)
			{
				var found = 0;
				foreach (var wordId in Sound.WordIdQueue)
				{
					if (wordId == tinyWordInfo.WordId)
					{
						found = 1;
						break;
					}
				}
				if (found == 0)
				{
					Sound.WordIdQueue.Add(tinyWordInfo.WordId);
				}
			}
		}
		
		Sound.WordAudioList.Clear();
		var iCount = 0;
		// The counter stops the loop after two ids (0 and 1), so only the first two queued words,
		// with up to two sentence clips each, are fetched before the scene changes.
		foreach (var wordId in Sound.WordIdQueue)
		{
			if (iCount > 1)	
			{
				break;
			}
			iCount++;
			Global.Log("LoadFirstAndSecondNetAudio is loading audio has id : " + wordId);
			
			var word = AppData.GetWordById(wordId);
			
			Sound.WordAudioInfo wordInfo = new Sound.WordAudioInfo();
			wordInfo.Word = word.Word;
			wordInfo.WordId = word.WordId;
			wordInfo.SenAudioClipList = new List<AudioClip>();
			
			url = Sound.GetWordPath(wordInfo.Word);
			www = new WWW(url);
			var logstr = "word : " + url;
			{
				yield return www;
				wordInfo.WordAudioClip = www.GetAudioClip();
			}
			
			// load word sentence.
			if (word.Eng.Count > 0)
			{
				url = Sound.GetSenPath(word.WordId, 1, word.Eng[0]);
				www = new WWW(url);
				logstr += " sen1 : " + url;

				yield return www;
				wordInfo.SenAudioClipList.Add(www.GetAudioClip());
			}
			
			if (word.Eng.Count > 1)
			{
				url = Sound.GetSenPath(word.WordId, 2, word.Eng[1]);
				www = new WWW(url);
				logstr += " sen2 : " + url;
				
				yield return www;
				wordInfo.SenAudioClipList.Add(www.GetAudioClip());
			}
			
			Global.Log("LoadNetAudio " + wordInfo.WordId + " - " + wordInfo.Word + " ok! " + logstr);				
			
			Sound.WordAudioList.Add(wordInfo);
		}
		// Sound.WordAudioList and WordIdQueue are static, so they carry the preloaded clips into
		// the study scene.
		Application.LoadLevel("study");
		
		
	}
	/// <summary>
	/// Raises the close tip click event.
	/// </summary>
	private void OnCloseTipClick()
	{
		// Closes the login summary and shows the box selection that Start kept hidden.
		PanelLogin.gameObject.SetActive(false);
        pBox.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the logo click event.
	/// </summary>
	private void OnLogoClick()
	{
		Global.Log("click logo");
		// Opens a fixed web address in the system browser.
		Application.OpenURL("http://www.belvoto.com");
	}

	/// <summary>
	/// Raises the link click event.
	/// </summary>
	private void OnLinkClick()
	{
		Global.Log("click link");
		Application.OpenURL("http://www.belvoto.com/article-251.html");
	}

	/// <summary>
	/// Raises the exam click event.
	/// </summary>
	private void OnExamClick()
	{
		Global.Log("click exam");
		// Each menu handler logs the click and replaces this scene with the named one.
		Application.LoadLevel("exam");
	}

	/// <summary>
	/// Raises the book click event.
	/// </summary>
	private void OnBookClick()
	{
		Global.Log("click book");
		Application.LoadLevel("book");
	}

	/// <summary>
	/// Raises the assistant click event.
	/// </summary>
	private void OnAssistantClick()
	{
		Global.Log("click assistant");
		Application.LoadLevel("assistant");
	}

	/// <summary>
	/// Raises the user click event.
	/// </summary>
	private void OnUserClick()
	{
		Global.Log("click user");
		Application.LoadLevel("user");
	}

	/// <summary>
	/// Raises the dict click event.
	/// </summary>
	private void OnDictClick()
	{
		Global.Log("click dict");
		Application.LoadLevel("dict");
	}

	/// <summary>
	/// Raises the setting click event.
	/// </summary>
	private void OnSettingClick()
	{
		Global.Log("click setting");
		Application.LoadLevel("setting");
	}

	/// <summary>
	/// Raises the quit click event.
	/// </summary>
	private void OnQuitClick()
	{
		// Opens the quit panel with today's and overall study statistics, plus a QR code for the
		// user's report page.
		Global.Log("click quit");
		pQuit.SetActive(true);

		{
			// Stored values are seconds; dividing by 60f gives minutes, which are rounded to one
			// decimal for display, so 600 seconds shows as 10.
			var StudyMinute = Global.User.TodayStudySec / 60f;
			var ValidMinute = Global.User.TodayValidSec / 60f;
			var StudyMinuteTotal = (Global.User.TotalStudySec + Global.User.TodayStudySec) / 60f;
			var ValidMinuteTotal = (Global.User.TotalValidSec + Global.User.TodayValidSec) / 60f;
			var WordCount = Global.User.TodayCompleteWord;
			var WordCountTotal = Global.User.TotalCompleteWord + Global.User.TodayCompleteWord;

			// Focus percentage, valid time over study time. It stays 0 when no time was recorded,
			// which avoids dividing by zero; for example 450 valid of 600 study seconds gives 75.
			float ValidRate = 0;
			if (Global.User.TodayStudySec != 0)
			{
				ValidRate = 100.0f * Global.User.TodayValidSec / Global.User.TodayStudySec;
			}

			float ValidRateTotal = 0;
			if (Global.User.TotalStudySec + Global.User.TodayStudySec != 0)
			{
				ValidRateTotal = 100.0f * (Global.User.TotalValidSec + Global.User.TodayValidSec) / (Global.User.TotalStudySec + Global.User.TodayStudySec);
			}
			
			tQuit1.text = "您今日学习时间为<Color=#20a1e1ff>"  + Math.Round(StudyMinute, 1).ToString() + "</Color>分\n\n您今日有效学习时间为<Color=#20a1e1ff>"
					+ Math.Round(ValidMinute, 1).ToString() + "</Color>分\n\n您今日掌握单词为<Color=#20a1e1ff>"
					+ WordCount.ToString() + "</Color>个\n\n您今日专注度为<Color=#20a1e1ff>"
					+ Math.Round(ValidRate,1).ToString() + "</Color>\n\n";
			
			tQuit2.text = "您总计学习时间为<Color=#20a1e1ff>" + Math.Round(StudyMinuteTotal, 1).ToString() + "</Color>分\n\n您总计有效学习时间为<Color=#20a1e1ff>" +
				Math.Round(ValidMinuteTotal, 1).ToString() + "</Color>分\n\n您总计掌握单词为<Color=#20a1e1ff>" +
				WordCountTotal.ToString() + "</Color>个\n\n您总计专注度为<Color=#20a1e1ff>" +
				Math.Round(ValidRateTotal,1).ToString() + "</Color>\n\n";

			Texture2D encoded = new Texture2D(150, 150, TextureFormat.RGBA32, false);
            // The encoded text is a report address with the user's id appended.
            string url = "http://info.belvoto.net/report.php?" + "id=" + Global.User.UserId.ToString();

			// Encodes a 150 by 150 QR matrix with no margin and the highest error correction
			// level, matching the texture size created above.
			var bm = new MultiFormatWriter().encode(url, BarcodeFormat.QR_CODE, 150, 150,
			                                        new Dictionary<EncodeHintType, object>() {
				{ EncodeHintType.CHARACTER_SET, "UTF-8" },
				{ EncodeHintType.MARGIN, 0 },
				{ EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H }
			});
			int qrHeight = bm.Width;
			// Copies each module into one pixel, black when set and white otherwise, reading the
			// matrix as [row, column] and writing pixel (column, row); both sizes use the matrix
			// width, since the code is square.
			for (int rows = bm.Width,j=0; j < rows; j++)
			{
				for(int cols = qrHeight,k=0; k < cols; k ++)
				{
					if(bm[j,k])
					{
						encoded.SetPixel(k, j, Color.black);
					}else
					{
						encoded.SetPixel(k, j, Color.white);
					}
				}
			}
			// Apply uploads the SetPixel changes to the GPU; without it the sprite would show the
			// uninitialised texture.
			encoded.Apply();

			iQcode.overrideSprite = Sprite.Create(encoded, iQcode.sprite.textureRect, new Vector2(0.5f, 0.5f));

		}

	}

	/// <summary>
	/// Raises the quit yes click event.
	/// </summary>
	private void OnQuitYesClick()
	{
		// Hides the panel, shows a saving message, plays the end sound, and leaves saving and
		// quitting to WaitAndQuit.
		pQuit.SetActive(false);
		modalWaitting.Show("正在保存数据.....");

		GameObject.Find("EndAudio").GetComponent<AudioSource>().Play();
		StartCoroutine(WaitAndQuit());

	}

	/// <summary>
	/// Raises the quit no click event.
	/// </summary>
	private void OnQuitNoClick()
	{
		pQuit.SetActive(false);
	}

	/// <summary>
	/// Raises the help click event.
	/// </summary>
	private void OnHelpClick()
	{
		Global.Log("click help");
		pHelp.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the close help click event.
	/// </summary>
	private void OnCloseHelpClick()
	{
		Global.Log("click help");
		pHelp.gameObject.SetActive(false);
	}

	private void OnTipClick()
	{
		pTip.SetActive(true);
	}

	private void OnTipOkClick()
	{
		pTip.SetActive(false);
	}
	/// <summary>
	/// Raises the main close click event.
	/// </summary>
	private void OnMainCloseClick()
	{
		// Hides the lesson panel and re-enables the box buttons that ShowBox disabled, again
		// leaving boxes with no lessons disabled.
		pMain.SetActive(false);
		
		
		bWhite.interactable = true;
		
		if (YellowLesson != 0)
		{
			bYellow.interactable = true;
		}
		if (GreenLesson != 0) 
		{
			bGreen.interactable = true;
		}
		if (BlueLesson != 0)
		{
			bBlue.interactable = true;
		}
		if (PurpleLesson != 0)
		{
			bPurple.interactable = true;
		}
		
	}
	
	/// <summary>
	/// Raises the word ok click event.
	/// </summary>
	private void OnWordOkClick()
	{
		pWord.SetActive(false);
	}

	/// <summary>
	/// Raises the white selection event.
	/// </summary>
	private void OnWhiteClick()
	{
		ShowBox(Global.WHITEBOX);
	}

	/// <summary>
	/// Raises the yellow selection event.
	/// </summary>
	private void OnYellowClick()
	{
		ShowBox(Global.YELLOWBOX);
	}

	/// <summary>
	/// Raises the green selection event.
	/// </summary>
	private void OnGreenClick()
	{
		ShowBox(Global.GREENBOX);
	}

	/// <summary>
	/// Raises the blue selection event.
	/// </summary>
	private void OnBlueClick()
	{
		ShowBox(Global.BLUEBOX);
	}

	/// <summary>
	/// Raises the purple selection event.
	/// </summary>
	private void OnPurpleClick()
	{
		ShowBox(Global.PURPLEBOX);
	}

	/// <summary>
	/// Raises the menu button click event.
	/// </summary>
	private void OnMenuButtonClick()
	{
		// Toggles the side menu. Unfolding hides both the box and lesson panels; folding shows the
		// boxes again, resets their buttons the same way as OnMainCloseClick, and keeps the lesson
		// panel closed.
		Global.Log("click menue");
        MenuAudio.Play();
		if (MenuFold)
		{
			aMenu.Play("main_menu_unfold");
            pMain.gameObject.SetActive(false);
            pBox.gameObject.SetActive(false);
            MenuFold = false;
		}
		else
		{
			aMenu.Play("main_menu_fold");
            pBox.gameObject.SetActive(true);
            pMain.gameObject.SetActive(false);
			bWhite.interactable = true;
			if (YellowLesson != 0)
			{
				bYellow.interactable = true;
			}
			if (GreenLesson != 0) 
			{
				bGreen.interactable = true;
			}
			if (BlueLesson != 0)
			{
				bBlue.interactable = true;
			}
			if (PurpleLesson != 0)
			{
				bPurple.interactable = true;
			}
			MenuFold = true;
		}
	}

    /// <summary>
    /// Sets the status text and decides whether Start or Help is shown for the selected lesson. An
    /// interrupted RecordLesson takes priority over everything else. Lexicon id 3 may always start,
    /// with a notice appended. A lesson in a coloured box may start when its study days are at or
    /// below 0, shows a countdown from 1 to 10 days, and is refused beyond that. Any other lesson
    /// is blocked while forceLearn is set.
    /// </summary>
    private void CheckLesson(AppData.LessonInfo tmpLesson)
    {

		var studyDays = Global.GetStudyDays(tmpLesson);
        if (Global.User.RecordLesson != null)
        {
            if (tmpLesson.LessonId == Global.User.RecordLesson.LessonId)
            {
                tLesson.text = "您中断了本课的学习，点击开始继续学习";
                bStart.gameObject.SetActive(true);
				bHelp.gameObject.SetActive(false); 
            }
            else
            {
                tLesson.text = "您中断了其他课程的学习，请选择列表之中排在第一的课程继续学习";
                bStart.gameObject.SetActive(false);
				bHelp.gameObject.SetActive(true);
            }
        }
		else if(Global.User.CurrentLexiconId == 3)
		{
			// The round shown is StudyLoop + 1; purple adds one more, because starting a purple
			// lesson increments StudyLoop.
			var round = tmpLesson.StudyLoop + 1;
			if (tmpLesson.BoxId == Global.YELLOWBOX)
			{
				tLesson.text = "第" + round.ToString () + "遍黄盒子，点击开始随机拼写\n当前为免费课本，为方便用户体验，学完一课当天即可复习，正式课本需按照课程安排进行学习";
			}
			else if (tmpLesson.BoxId == Global.GREENBOX)
			{
				tLesson.text = "第" + round.ToString () + "遍绿盒子，点击开始练习拼写\n当前为免费课本，为方便用户体验，学完一课当天即可复习，正式课本需按照课程安排进行学习";
			}
			else if (tmpLesson.BoxId == Global.BLUEBOX)
			{
				tLesson.text = "第" + round.ToString () +"遍蓝盒子，点击开始句子填空\n当前为免费课本，为方便用户体验，学完一课当天即可复习，正式课本需按照课程安排进行学习";
			}
			else if (tmpLesson.BoxId == Global.PURPLEBOX)
			{
				round++;
				tLesson.text = "该课已进入紫盒子，点击开始学习第" + round.ToString()+ "遍\n当前为免费课本，为方便用户体验，学完一课当天即可复习，正式课本需按照课程安排进行学习";
			}
			else
			{
				tLesson.text = "点击开始学习";
			}
			bStart.gameObject.SetActive(true);
			bHelp.gameObject.SetActive(false);
		}
        else if (tmpLesson.BoxId == Global.YELLOWBOX || tmpLesson.BoxId == Global.GREENBOX || tmpLesson.BoxId == Global.BLUEBOX || tmpLesson.BoxId == Global.PURPLEBOX)
        {
			if (studyDays <= 0)
            {
                var round = tmpLesson.StudyLoop + 1;
                if (tmpLesson.BoxId == Global.YELLOWBOX)
                {
                    tLesson.text = "第" + round.ToString() + "遍黄盒子，点击开始随机拼写";
                    bStart.gameObject.SetActive(true);
					bHelp.gameObject.SetActive(false);
                }
                else if (tmpLesson.BoxId == Global.GREENBOX)
                {
					// On the first loop of a book of the follow type, green and blue show the
					// plain exercise text; later loops or other book types show the hard-words
					// text.
					if (tmpLesson.StudyLoop == 0 && tmpLesson.BookType == Global.BOOKTYPE_FOLLOW)
					{
						tLesson.text = "第" + round.ToString() + "遍绿盒子，点击开始练习拼写";
					}
					else
					{
						tLesson.text = "第" + round.ToString() + "遍绿盒子，点击开始练习难词拼写";
					}
                    bStart.gameObject.SetActive(true);
					bHelp.gameObject.SetActive(false);
                }
                else if (tmpLesson.BoxId == Global.BLUEBOX)
                {
					if (tmpLesson.StudyLoop == 0 && tmpLesson.BookType == Global.BOOKTYPE_FOLLOW)
					{
						tLesson.text = "第" + round.ToString() + "遍蓝盒子，点击开始句子填空";
					}
					else
					{
						tLesson.text = "第" + round.ToString() + "遍蓝盒子，点击开始练习难词填空";
					}
                    bStart.gameObject.SetActive(true);
					bHelp.gameObject.SetActive(false);
                }
                else if (tmpLesson.BoxId == Global.PURPLEBOX)
                {
	              	round++;

					tLesson.text = "该课已进入紫盒子，点击开始学习第" + round.ToString() + "遍";
	                bStart.gameObject.SetActive(true);
					bHelp.gameObject.SetActive(false);
	            }
			}
			else if (studyDays <= 10)
			{
				var round = tmpLesson.StudyLoop + 1;
				if (tmpLesson.BoxId == Global.YELLOWBOX)
				{			
					tLesson.text = "该课在第" + round.ToString() + "遍黄盒子，还有" + studyDays.ToString() + "天才可以学习";
					bStart.gameObject.SetActive(false);
					bHelp.gameObject.SetActive(true); 
				}
				else if (tmpLesson.BoxId == Global.GREENBOX)
				{	
					tLesson.text = "该课在第" + round.ToString() + "遍绿盒子，还有" + studyDays.ToString() + "天才可以学习";					
					bStart.gameObject.SetActive(false);
					bHelp.gameObject.SetActive(true);
				}
				else if (tmpLesson.BoxId == Global.BLUEBOX)
				{
					tLesson.text = "该课在第" + round.ToString() + "遍蓝盒子，还有" + studyDays.ToString() + "天才可以学习";
					bStart.gameObject.SetActive(false);
					bHelp.gameObject.SetActive(true);
				}
				else if (tmpLesson.BoxId == Global.PURPLEBOX)
				{
					round++;
					tLesson.text = "该课已进入紫盒子，还有" + studyDays.ToString() + "天才可以学习第" + round.ToString() + "轮";
					
					bStart.gameObject.SetActive(false);
					bHelp.gameObject.SetActive(true);
				}
				
			}else
			{
				tLesson.text = "不可以学习";
				bStart.gameObject.SetActive(false);
				bHelp.gameObject.SetActive(true);
			}
        }
		else if(forceLearn)
		{
			tLesson.text = "您还有之前学过的课程需要复习，请点击列表之中排在第一的课程进行复习";
			bStart.gameObject.SetActive(false);
			bHelp.gameObject.SetActive(true);
		}
		else
        {
            tLesson.text = "点击开始学习";
            bStart.gameObject.SetActive(true);
			bHelp.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Fills the word.
	/// </summary>
	/// <param name="tmpLesson">Lesson to show.</param>
	private void FillWord(AppData.LessonInfo tmpLesson)
	{
		// Clears the old word items by their "word" tag before the null check, so FillWord(null)
		// just empties the list.
		tmpWordList.Clear();
		// destroy old words first.
		var objs = GameObject.FindGameObjectsWithTag("word");
		Global.Log("word items before destroy:" + objs.Length);
		foreach (var wordObj in objs)
		{
			Destroy(wordObj);
		}

	    if (tmpLesson == null)
	    {
	        return;
	    }

        CheckLesson(tmpLesson);

		// Two passes list words marked Dv or Focus first, then all the others, each pass keeping
		// the lesson's order.
		foreach (var tinyWordInfo in tmpLesson.WordList)
		{
			if (tmpLesson.IsWordDv(tinyWordInfo.WordId) || tmpLesson.IsWordFocus(tinyWordInfo.WordId))
			{
				tmpWordList.Add(tinyWordInfo.WordId);
			}
		}
		
		foreach (var tinyWordInfo in tmpLesson.WordList)
		{
			
			if (tmpLesson.IsWordDv(tinyWordInfo.WordId) || tmpLesson.IsWordFocus(tinyWordInfo.WordId) )
			{
				
			}
			else
			{
				tmpWordList.Add(tinyWordInfo.WordId);
			}
		}

        Global.Log("tmpWordList : " + tmpWordList.Count + " isForceLearn " + forceLearn);

        var wordSizeDelta = vWord.GetComponent<RectTransform>().sizeDelta;
        // Rows are 45 units tall and the container is sized to match, with the width fixed at 210;
        // for example 12 words give a height of 540.
        wordSizeDelta.y = tmpWordList.Count * 45;
        vWord.GetComponent<RectTransform>().sizeDelta = new Vector2(210, wordSizeDelta.y);

		// show items one by one
        for (var i = 0; i < tmpWordList.Count; i++)
		{
			// Passes the integer quotient of BookId by 10000 as the second argument of
			// GetWordById.
			var word = AppData.GetWordById(tmpWordList[i], tmpLesson.BookId / 10000);
			
			AddItemToWord(i, "word" + i, word.Word);
		}
	}

	
	/// <summary>
	/// Sends, in order, the day statistics, the total statistics and a logout request, waiting for
	/// each reply. Errors are only logged and never stop the sequence, so the app always reaches
	/// the final wait and quits.
	/// </summary>
	private IEnumerator WaitAndQuit()
	{
		WWW www = Global.SaveUserDayStatistic(1);
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Global.Log (www.error);
		}
		if (www.text.Trim() == string.Empty || www.text == null)
		{
			
		}
		else
		{
			var daystatus = JSON.Parse(www.text.Trim());
			var error = daystatus["error"].AsInt;
			if (error != 0) 
			{
				Global.Log("SaveUserDayStatistic error - " + www.text.Trim());
			}
		}
		
		www = Global.SaveUserTotalStatistic();
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Global.Log (www.error);
		}
		if (www.text.Trim() == string.Empty || www.text == null)
		{
			
		}
		else
		{
			var totalstatus = JSON.Parse(www.text.Trim());
			var error = totalstatus["error"].AsInt;
			if (error != 0) 
			{
				Global.Log("SaveUserTotalStatistic error - " + www.text.Trim());

			}
		}
        var url = Global.Server + "userinfo.php";
        
        var request = new JSONStr();
        request.Add("act", "logout");
        request.Add ("id", Global.User.UserId.ToString());
        request.Add ("pwd", Global.User.PassWord);

		request.Add("book_id", Global.User.CurrentBookId.ToString());
		request.Add("lexicon_id", Global.User.CurrentLexiconId.ToString());
		request.Add("client_type", Global.ClientType.ToString());

		Global.Log("WaitAndQuit Logout:" + url);

		www = AppData.POST(url, request);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Global.Log(www.error);
		}
		if (www.text.Trim() == string.Empty || www.text == null)
		{
			Global.Log ("Logout error return null ");
		}
		else
		{
			var logoutJson = JSON.Parse(www.text.Trim());
			var error = logoutJson["error"].AsInt;
			if (error != 0)
			{
				Global.Log("Logout error - " + www.text.Trim());
			
			}
		}
        yield return new WaitForSeconds(WAIT_BEFORE_QUIT);
		Global.Log("======================Application.Quit===================");
       Application.Quit();
	}
	/// <summary>
	/// Stream helpers: CopyTo moves data in 8192-byte chunks until Read returns 0, and ReadFully
	/// collects the whole remaining input into a byte array.
	/// </summary>
	public static class StreamUtil
	{
		private const int BufferSize = 8192;
		public static void CopyTo(Stream input, Stream output)
		{
			byte[] buffer = new byte[BufferSize];
			
			int read;
			// Writes only the number of bytes actually read, since the last chunk is usually
			// shorter than the buffer.
			while((read = input.Read(buffer, 0 , buffer.Length)) > 0)
			{
				output.Write(buffer, 0, read);
			}
		}
		public static byte[] ReadFully(Stream input)
		{
			using(MemoryStream ms = new MemoryStream())
			{
				CopyTo(input, ms);
				return ms.ToArray();
			}
		}
	}

}
