/*
 * Drives the test-selection screen, switching between a main panel, a book panel and a lesson
 * panel, and hands the chosen test to the "examword" scene through AppData. The memory-test button
 * is blocked for 180 days after the last memory test. The book and lesson buttons each post to
 * userexam.php in a coroutine and load the returned test history into AppData. They then build a
 * toggle list whose selection sets AppData.TestBookId or TestLessonId and shows the first and
 * latest results. Each fill method must run before the matching selection method, because the
 * selection reads the temporary list by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SimpleJSON;

public class exam : MonoBehaviour {
	public Button bMem;
	public Button bBook;
	public Button bLesson;
	public Button bBack;

	public Button bBookStart;
	public Button bBookBack;
	public Button bLessonStart;
	public Button bLessonBack;

	public Button bFree;
	public Button bPrimary;
	public Button bJunior;
	public Button bSenior;
	public Button bCet4;
	public Button bCet6;
	public Button bToefl;
	public Button bPost;
	public Button bIelts;

	public Text tBook1;
	public Text tBook2;
	public Text tLesson1;
	public Text tLesson2;

	public GameObject pMain;
	public GameObject pBook;
	public GameObject pLesson;

	/// <summary>
	/// Loading overlay, fetched in Start.
	/// </summary>
	private ModalWaitting modalWaitting;
	private ModalPanel modalPanel;
	public GameObject vBook;
	public GameObject vLesson;

	public ToggleGroup tgBook;
	public ToggleGroup tgLesson;
	/// <summary>
	/// Books of the selected lexicon in toggle order; a toggle's index is an index into this list.
	/// </summary>
	private List<AppData.BookInfo> tmpBookList=new List<AppData.BookInfo>();
	/// <summary>
	/// Lessons of the user's current book, indexed the same way by the lesson toggles.
	/// </summary>
	private List<AppData.LessonInfo> tmpLessonList=new List<AppData.LessonInfo>();

	/// <summary>
	/// Test records of the selected book, replaced on each book selection.
	/// </summary>
	public List<AppData.BookTestInfo> BookRecordList=new List<AppData.BookTestInfo>();


	/// <summary>
	/// Wires every button, with all three back buttons sharing OnBackClick, and only the main panel
	/// starts visible.
	/// </summary>
	void Start () {
		modalWaitting = ModalWaitting.Instance();
		modalPanel = ModalPanel.Instance();

		bMem.onClick.AddListener(OnMemClick);
		bBook.onClick.AddListener(OnBookClick);
		bLesson.onClick.AddListener(OnLessonClick);
		bBack.onClick.AddListener(OnBackClick);
		bLessonBack.onClick.AddListener(OnBackClick);
		bBookBack.onClick.AddListener(OnBackClick);
		bBookStart.onClick.AddListener(OnBookStartClick);
		bLessonStart.onClick.AddListener(OnLessonStartClick);

		pMain.SetActive(true);
		pBook.SetActive(false);
		pLesson.SetActive(false);

		bFree.onClick.AddListener(OnFreeClick);
		bPrimary.onClick.AddListener(OnPrimaryClick);
		bJunior.onClick.AddListener(OnJuniorClick);
		bSenior.onClick.AddListener(OnSeniorClick);
		bCet4.onClick.AddListener(OnCet4Click);
		bCet6.onClick.AddListener(OnCet6Click);
		bToefl.onClick.AddListener(OnToeflClick);
		bPost.onClick.AddListener(OnPostClick);
		bIelts.onClick.AddListener(OnIeltsClick);

	}

	void OnMemClick () {
		//如果记忆率测试未超过6个月不允许测试
		if (Global.User.MemoryTestTime!=System.DateTime.MinValue){//当时间为DateTime.MinValue时代书用户未做过测试	
			// A test is allowed again once last time plus 180 days is no longer strictly later
			// than today's date; with MemoryTestTime at midnight, the block lifts exactly 180 days
			// later.
			System.DateTime ExpireMemTime=Global.User.MemoryTestTime.AddDays(180);
			if (ExpireMemTime>AppData.BelvotoNow.Date){
				modalPanel.ChoiceOne ("您上次测试时间为"+Global.User.MemoryTestTime.ToString("yyyy-MM-dd")+"，6个月内不能够再次测试。","确定",ClosePanel);
				return;
			}
		}

		Application.LoadLevel("exammem");
	}

	void ClosePanel () {
		modalPanel.ClosePanel ();
	}

	/// <summary>
	/// Builds one book row from the ListItem prefab: row i sits at y = i*-42 (row 3 at -126), and
	/// parenting with false keeps that as its local position inside vBook.
	/// </summary>
	void AddItem(int index,string name,string text){
		Toggle item=Instantiate(Resources.Load<Toggle>("ListItem"));
		item.name=name;
		item.GetComponentInChildren<Text>().text=text;
		item.GetComponent<RectTransform>().position=new Vector3(0, index*-42, 0);
		item.GetComponent<RectTransform>().localScale=new Vector3(1,1,1);
		item.GetComponent<RectTransform>().SetParent(vBook.transform.GetComponent<RectTransform>(), false);
		// isOn is set before the listener is attached, so building the list does not fire
		// OnVBookClick; the callers select row 0 themselves.
		if (index==0) {
			item.isOn=true;
		} else {			
			item.isOn=false;
		}
		// Fires on both on and off changes; only the toggle turning on reports its captured index.
		item.onValueChanged.AddListener ((bool a) => {
			if (item.isOn) {				
				OnVBookClick(index);	
			}
		});
		item.group=tgBook;
	}

	/// <summary>
	/// Rebuilds the book list for AppData.TestLexiconId. It destroys every object tagged "item",
	/// which covers lesson rows as well, keeps only books of that lexicon, and sizes the content at
	/// 42 per row, so 5 books give a height of 210.
	/// </summary>
	void FillListBoxBook() {
		tmpBookList.Clear();
		GameObject[] items = GameObject.FindGameObjectsWithTag("item");
		Global.Log(items.Length);
		foreach (GameObject go in items)
		{
			Destroy(go);
		}
		for(int i=0;i<AppData.BookList.Count;i++) {
			if (AppData.BookList[i].LexiconId==AppData.TestLexiconId){
				tmpBookList.Add(AppData.BookList[i]);
			}
		} 

		vBook.GetComponent<RectTransform>().sizeDelta=new Vector2(276,tmpBookList.Count*42);
		for(int i=0;i<tmpBookList.Count;i++) {
			AddItem(i,"item"+i.ToString(),tmpBookList[i].BookName);
		} 
		// Defaults to the first book, which relies on the lexicon having at least one book.
		AppData.TestBookId=tmpBookList[0].BookId;
		Global.Log("lexicon: "+AppData.TestLexiconId.ToString()+"  bookId:"+AppData.TestBookId.ToString());	
	}
	//将所有词库按钮变更为为选中
	void UnSelectLexicon() {
		// Resets all nine buttons to their normal sprite; SelectLexicon only changes one, so this
		// must run first.
		bFree.image.overrideSprite=Resources.Load<Sprite>("book/bookfree");
		bPrimary.image.overrideSprite=Resources.Load<Sprite>("book/bookprimary");
		bJunior.image.overrideSprite=Resources.Load<Sprite>("book/bookjunior");
		bSenior.image.overrideSprite=Resources.Load<Sprite>("book/booksenior");
		bCet4.image.overrideSprite=Resources.Load<Sprite>("book/bookcet4");
		bCet6.image.overrideSprite=Resources.Load<Sprite>("book/bookcet6");
		bToefl.image.overrideSprite=Resources.Load<Sprite>("book/booktoefl");
		bPost.image.overrideSprite=Resources.Load<Sprite>("book/bookpost");
		bIelts.image.overrideSprite=Resources.Load<Sprite>("book/bookielts");
	}
	//将某个按钮变成被选中的状态，并用AppData.TestLexiconId变量记录下表
	void SelectLexicon(int LexiconId) {
		// The id is recorded even if it matches none of the nine constants, in which case no
		// button is highlighted.
		AppData.TestLexiconId=LexiconId;
		if (LexiconId==Global.LEXICON_FREE){
			bFree.image.overrideSprite=Resources.Load<Sprite>("book/bookfree_select");
		}
		if (LexiconId==Global.LEXICON_PRIMARY){
			bPrimary.image.overrideSprite=Resources.Load<Sprite>("book/bookprimary_select");
		}
		if (LexiconId==Global.LEXICON_JUNIOR){
			bJunior.image.overrideSprite=Resources.Load<Sprite>("book/bookjunior_select");
		}
		if (LexiconId==Global.LEXICON_SENIOR){
			bSenior.image.overrideSprite=Resources.Load<Sprite>("book/booksenior_select");
		}
		if (LexiconId==Global.LEXICON_CET4){
			bCet4.image.overrideSprite=Resources.Load<Sprite>("book/bookcet4_select");
		}
		if (LexiconId==Global.LEXICON_CET6){
			bCet6.image.overrideSprite=Resources.Load<Sprite>("book/bookcet6_select");
		}
		if (LexiconId==Global.LEXICON_TOEFL){
			bToefl.image.overrideSprite=Resources.Load<Sprite>("book/booktoefl_select");
		}
		if (LexiconId==Global.LEXICON_POST){
			bPost.image.overrideSprite=Resources.Load<Sprite>("book/bookpost_select");
		}
		if (LexiconId==Global.LEXICON_IELTS){
			bIelts.image.overrideSprite=Resources.Load<Sprite>("book/bookielts_select");
		}
	}

	/// <summary>
	/// Every lexicon button runs the same four steps: clear highlights, highlight and record this
	/// lexicon, rebuild the list, then select its first book.
	/// </summary>
	void OnFreeClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_FREE);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnPrimaryClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_PRIMARY);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnJuniorClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_JUNIOR);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnSeniorClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_SENIOR);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnCet4Click(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_CET4);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnCet6Click(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_CET6);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnToeflClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_TOEFL);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnPostClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_POST);
		FillListBoxBook();
		OnVBookClick(0);
	}
	void OnIeltsClick(){
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_IELTS);
		FillListBoxBook();
		OnVBookClick(0);
	}

	/// <summary>
	/// Loads the chosen book's records and decides whether the start button is enabled: no record
	/// enables it, exactly one enables it only with UserPermission, and two or more enable it.
	/// </summary>
	void OnVBookClick(int index){
		AppData.TestBookId=tmpBookList[index].BookId;
		Global.Log("OnVBookClick : "+tmpBookList[index].BookName+" - "+tmpBookList[index].BookId);
		BookRecordList.Clear();
		BookRecordList=AppData.GetBookList(AppData.TestBookId);
		tBook1.text=string.Empty;
		tBook2.text=string.Empty;		
		bBookStart.interactable=false;
		if (BookRecordList.Count==0){
			tBook1.text="该课本还没有进行过测试，可以测试！";
			bBookStart.interactable=true;
			return;
		}
		if (BookRecordList.Count==1){
			if (tmpBookList[index].UserPermission==true){
				tBook2.text="您开通了该课本的权限，可以测试";	
				bBookStart.interactable=true;
			} else {
				tBook2.text="您没有开通该课本权限，已经进行过一次测试，无法再次测试";	
				bBookStart.interactable=false;
			}
		} else {
			bBookStart.interactable=true;
		} 		
		// The record with test_id 0 fills the first-test line, and the one whose test_id equals
		// Count-1 fills the latest line, overwriting the permission text. With a single record
		// Count-1 is 0, so that record goes only to the first line and the permission text stays.
		foreach(AppData.BookTestInfo bt in BookRecordList){
			if (bt.test_id==0){
				// The score is all right answers over all questions as a percent, so 20 of 30
				// gives 66.67, shown as 67; Math.Round rounds halves to even, so 12.5 shows as 12.
				double pp= ((double)(bt.word_right+bt.explain_right+bt.listen_right) / (double)(bt.word_num+bt.explain_num+bt.listen_num) )*100; 
				pp=System.Math.Round(pp,0);
				tBook1.text="第一次测试"+"   时间:"+bt.test_time.ToString("yyyy-MM-dd HH:mm")+"   正确率:"+pp+"%";
			} else {
				if (bt.test_id == BookRecordList.Count-1){
					double pp= ((double)(bt.word_right+bt.explain_right+bt.listen_right) / (double)(bt.word_num+bt.explain_num+bt.listen_num) )*100 ; 
					pp=System.Math.Round(pp,0);
					tBook2.text="最新一次测试"+"   时间:"+bt.test_time.ToString("yyyy-MM-dd HH:mm")+"   正确率:"+pp+"%";
				}			
			}
		}


	}


	//从课本进入
	void OnBookClick(){	
		// The overlay is shown first, and the coroutine closes it on each error branch and on
		// success.
		modalWaitting.Show("正在加载数据，请稍候...");
		StartCoroutine(LoadBook());
	}

	IEnumerator LoadBook() {	
		// Posts act=loadbook with the user's id and password; the reply's book_list becomes
		// AppData.BookTestList.
		string url = Global.Server+"userexam.php";
		JSONStr jsonStr=new JSONStr();
		jsonStr.Add("act","loadbook");
		jsonStr.Add("id",Global.User.UserId.ToString());
		jsonStr.Add("pwd",Global.User.PassWord);
		Global.Log("LoadBook:"+url);
		WWW www = AppData.POST(url,jsonStr); 
		yield return www;
		// Each failure shows a dialog with its own id, closes the overlay and stops, leaving the
		// main panel in place. The checks run in order: transport error, empty body, then error
		// codes -1, -2, -3 and any other non-zero value.
		if (!string.IsNullOrEmpty(www.error)){
			modalPanel.ChoiceOne("网络连接失败(id:2020A)，请检查网络再重新尝试","确定",ClosePanel);
			modalWaitting.ClosePanel();
			yield break;
		}			
		Global.Log("LoadBook return - "+www.text);
		if (www.text==null || www.text.Trim()==string.Empty) {
			modalPanel.ChoiceOne("网络连接失败(id:2020B)，请检查网络再重新尝试","确定",ClosePanel);
			modalWaitting.ClosePanel();
			yield break;
		}
		JSONNode bookTestJson = JSON.Parse(www.text.Trim());
		int error=bookTestJson["error"].AsInt;
		if (error==-1){
			modalPanel.ChoiceOne("数据库连接失败(id:20201)，请检查网络再重新尝试","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}
		if (error==-2){
			modalPanel.ChoiceOne("参数传递错误(id:20202)，请检查网络再重新尝试","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}		
		if (error==-3){
			modalPanel.ChoiceOne("用户不存在(id:20203)，请检查用户名并重新输入","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}		
		if (error!=0){
			modalPanel.ChoiceOne("未知错误(id:2020X)，请重新尝试","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}
		// Cleared before filling, so a reload replaces the history instead of appending to it.
		AppData.BookTestList.Clear();
		for(int i=0;i<bookTestJson["book_list"].Count;i++) {
			AppData.BookTestInfo bookInfo=new AppData.BookTestInfo();
			bookInfo.book_id=bookTestJson["book_list"][i]["book_id"].AsInt;
			bookInfo.test_id=bookTestJson["book_list"][i]["test_id"].AsInt;
			bookInfo.test_time=System.DateTime.Parse(bookTestJson["book_list"][i]["test_time"].Value);
			bookInfo.word_num=bookTestJson["book_list"][i]["word_num"].AsInt;
			bookInfo.word_right=bookTestJson["book_list"][i]["word_right"].AsInt;
			bookInfo.explain_num=bookTestJson["book_list"][i]["explain_num"].AsInt;
			bookInfo.explain_right=bookTestJson["book_list"][i]["explain_right"].AsInt;
			bookInfo.listen_num=bookTestJson["book_list"][i]["listen_num"].AsInt;
			bookInfo.listen_right=bookTestJson["book_list"][i]["listen_right"].AsInt;

			AppData.BookTestList.Add(bookInfo);
		}
		AppData.BookTestDataHasLoad=1;		//0未加载,1-已经加载可以读取,2-已经提交
		// The book panel appears only on success, defaulting to the free lexicon and its first
		// book.
		pLesson.SetActive(false);
		pBook.SetActive(true);
		pMain.SetActive(false);
		modalWaitting.ClosePanel();
		UnSelectLexicon();
		SelectLexicon(Global.LEXICON_FREE);
		FillListBoxBook();
		OnVBookClick(0);
	}

	void OnBookStartClick () {
		// Requires both a lexicon and a book id; TestKind 0 marks a book test, against 1 for a
		// lesson test.
		if (AppData.TestLexiconId!=0 && AppData.TestBookId!=0) {
			AppData.TestKind=0;
			Application.LoadLevel("examword");
		}
	}

	//从课程进入，这种方式只有在当前课程有课的时候才可能存在
	void OnLessonClick(){
		modalWaitting.Show("正在加载数据，请稍候...");
		// Set before the request, so the lesson path uses the user's current lexicon whatever the
		// book panel chose.
		AppData.TestLexiconId=Global.User.CurrentLexiconId;
		StartCoroutine(LoadLesson());
	}

	IEnumerator LoadLesson() {	
		string url = Global.Server+"userexam.php";
		JSONStr jsonStr=new JSONStr();
		jsonStr.Add("act","loadlesson");
		jsonStr.Add("id",Global.User.UserId.ToString());
		jsonStr.Add("pwd",Global.User.PassWord);
		// Unlike the book request, this one also sends the user's current book.
		jsonStr.Add("book",Global.User.CurrentBookId.ToString());
		Global.Log("LoadLesson:"+url);
		WWW www = AppData.POST(url,jsonStr); 
		yield return www;
		// Same failure handling as LoadBook, with ids in the 2010 range.
		if (!string.IsNullOrEmpty(www.error)){
			modalPanel.ChoiceOne("网络连接失败(id:2010A)，请检查网络再重新尝试","确定",ClosePanel);
			modalWaitting.ClosePanel();
			yield break;
		}			
		Global.Log("LoadLessonTest return - "+www.text);
		if (www.text==null || www.text.Trim()==string.Empty) {
			modalPanel.ChoiceOne("网络连接失败(id:2010B)，请检查网络再重新尝试","确定",ClosePanel);
			modalWaitting.ClosePanel();
			yield break;
		}
		JSONNode lessonTestJson = JSON.Parse(www.text.Trim());
		int error=lessonTestJson["error"].AsInt;
		if (error==-1){
			modalPanel.ChoiceOne("数据库连接失败(id:20101)，请检查网络再重新尝试","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}
		if (error==-2){
			modalPanel.ChoiceOne("参数传递错误(id:20102)，请检查网络再重新尝试","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}		
		if (error==-3){
			modalPanel.ChoiceOne("用户不存在(id:20103)，请检查用户名并重新输入","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}		
		if (error!=0){
			modalPanel.ChoiceOne("未知错误(id:2010X)，请重新尝试","确定",ClosePanel);										
			modalWaitting.ClosePanel();
			yield break;
		}
		// Replaced wholesale, as in LoadBook.
		AppData.LessonTestList.Clear();
		for(int i=0;i<lessonTestJson["lesson_list"].Count;i++) {
			AppData.LessonTestInfo lessoninfo=new AppData.LessonTestInfo();
			lessoninfo.book_id=lessonTestJson["lesson_list"][i]["book_id"].AsInt;
			lessoninfo.lesson_id=lessonTestJson["lesson_list"][i]["lesson_id"].AsInt;			
			lessoninfo.test_id=lessonTestJson["lesson_list"][i]["test_id"].AsInt;
			lessoninfo.test_time=System.DateTime.Parse(lessonTestJson["lesson_list"][i]["test_time"].Value);
			lessoninfo.word_num=lessonTestJson["lesson_list"][i]["word_num"].AsInt;
			lessoninfo.word_right=lessonTestJson["lesson_list"][i]["word_right"].AsInt;
			lessoninfo.explain_num=lessonTestJson["lesson_list"][i]["explain_num"].AsInt;
			lessoninfo.explain_right=lessonTestJson["lesson_list"][i]["explain_right"].AsInt;
			lessoninfo.listen_num=lessonTestJson["lesson_list"][i]["listen_num"].AsInt;
			lessoninfo.listen_right=lessonTestJson["lesson_list"][i]["listen_right"].AsInt;
			AppData.LessonTestList.Add(lessoninfo);
		}
		AppData.LessonTestDataHasLoad=1;
		pLesson.SetActive(true);
		pBook.SetActive(false);
		pMain.SetActive(false);
		modalWaitting.ClosePanel();

		// Fill runs before select because OnVLessonClick reads tmpLessonList by index, starting
		// with 0.
		FillListBoxLesson();
		OnVLessonClick(0);
	}

	/// <summary>
	/// Sets the test lesson and shows its history; unlike the book path there is no permission
	/// check, and the start button is never disabled here.
	/// </summary>
	void OnVLessonClick(int index){
		AppData.TestLessonId=tmpLessonList[index].LessonId;
		Global.Log("OnVLessonClick : "+Global.User.CurrentBookId.ToString()+" - "+tmpLessonList[index].LessonId.ToString());
		List<AppData.LessonTestInfo> ltList=AppData.GetLessonList(Global.User.CurrentBookId,tmpLessonList[index].LessonId);
		tLesson2.text=string.Empty;
		tLesson1.text=string.Empty;
		if (ltList.Count==0){
			tLesson1.text="本课你还没有进行过测试";
		} else { 		
			foreach(AppData.LessonTestInfo bt in ltList){
				if (bt.test_id==0){
					double pp= ((double)(bt.word_right+bt.explain_right+bt.listen_right) / (double)(bt.word_num+bt.explain_num+bt.listen_num) )*100; 
					pp=System.Math.Round(pp,0);
					tLesson1.text="第一次测试时间:"+bt.test_time.ToString("yyyy-MM-dd HH:mm")+"正确率:"+pp+"%";
				} else {
					// Same first/latest rule as the book panel: test_id 0 goes to the first line
					// and test_id Count-1 to the latest.
					if (bt.test_id == ltList.Count-1){
						double pp= ((double)(bt.word_right+bt.explain_right+bt.listen_right) / (double)(bt.word_num+bt.explain_num+bt.listen_num) )*100 ; 
						pp=System.Math.Round(pp,0);
						tLesson2.text="最新一次测试时间:"+bt.test_time.ToString("yyyy-MM-dd HH:mm")+"正确率:"+pp+"%";
					}			
				}
			}
		}
	}

	/// <summary>
	/// Lists lessons of the user's current book, after destroying all "item" rows as
	/// FillListBoxBook does.
	/// </summary>
	void FillListBoxLesson() {
		tmpLessonList.Clear();
		GameObject[] items = GameObject.FindGameObjectsWithTag("item");
		Global.Log(items.Length);
		foreach (GameObject go in items)
		{
			Destroy(go);
		}

		for(int i=0;i<AppData.LessonList.Count;i++) {
			if (AppData.LessonList[i].BookId==Global.User.CurrentBookId){
				tmpLessonList.Add(AppData.LessonList[i]);
			}
		} 
		string bookName=AppData.GetBookById(Global.User.CurrentBookId).BookName+" - ";
		vLesson.GetComponent<RectTransform>().sizeDelta=new Vector2(278,tmpLessonList.Count*42);
		for(int i=0;i<tmpLessonList.Count;i++) {			
			string myName=string.Empty;
			// The label is the book name, " - ", then the lesson name, or BookPosition when the
			// name is empty, so an unnamed lesson at position 3 reads "BookName - 3".
			if (tmpLessonList[i].LessonName==string.Empty) {
				myName=bookName+tmpLessonList[i].BookPosition;
			}else{
				myName=bookName+tmpLessonList[i].LessonName;
			}
			AddLesson(i,"item"+i.ToString(),myName);
		} 
		// Defaults to the first lesson, which needs the book to have at least one lesson.
		AppData.TestLessonId=tmpLessonList[0].LessonId;
		Global.Log("FillListBoxLesson - lexicon: "+Global.User.CurrentLexiconId.ToString()+" - bookid : "+Global.User.CurrentBookId.ToString()+" - LessonId:"+AppData.TestLessonId.ToString());			
	}

	/// <summary>
	/// Same row builder as AddItem, but sized 481 by 42, placed in vLesson, grouped by tgLesson and
	/// reporting to OnVLessonClick.
	/// </summary>
	void AddLesson(int index,string name,string text){
		Toggle item=Instantiate(Resources.Load<Toggle>("ListItem"));
		item.name=name;
		item.GetComponentInChildren<Text>().text=text;
		item.GetComponent<RectTransform>().position=new Vector3(0, index*-42, 0);
		item.GetComponent<RectTransform>().localScale=new Vector3(1,1,1);
		item.GetComponent<RectTransform>().sizeDelta=new Vector2(481, 42);
		item.GetComponent<RectTransform>().SetParent(vLesson.transform.GetComponent<RectTransform>(), false);
		if (index==0) {
			item.isOn=true;
		} else {			
			item.isOn=false;
		}
		item.onValueChanged.AddListener ((bool a) => {
			if (item.isOn) {				
				OnVLessonClick(index);	
			}
		});
		item.group=tgLesson;
	}


	void OnLessonStartClick () {
		// Copies the current book into TestBookId, since the book panel may have left another book
		// there, then requires a lesson id.
		AppData.TestBookId=Global.User.CurrentBookId;
		if (AppData.TestLessonId!=0) {
			AppData.TestKind=1;
			Application.LoadLevel("examword");
		}
	}

	/// <summary>
	/// Every back button loads the main scene rather than returning to pMain.
	/// </summary>
	void OnBackClick () {
		Application.LoadLevel("main");
	}



}
