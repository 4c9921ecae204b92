/*
 * Runs a scripted memory test as one linear list of pages, each with a mode that decides how it is
 * drawn and which keys move it on. InitPage builds the whole list once at start, and PageId walks
 * it. Every step forward increments PageId and then calls ShowPage, which draws PageList[PageId]
 * and, for timed pages, starts the SecCount coroutine. When RemainSec reaches zero, SecCount
 * advances with a timeout result. Update polls keys for the current mode, and judge and spell
 * pages pass a right or wrong code into ShowPage so that the following result page can add it to
 * the arithmetic or word counters. A score page turns those counters into rates, and the end page
 * maps the word rate to a MemoryEngine number on Global.User.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class exammem : MonoBehaviour

{
	/// <summary>
	/// UI elements assigned in the Inspector; HideAll deactivates all of them at each page change,
	/// so each mode's branch in ShowPage shows only what it turns back on.
	/// </summary>
	public Text tSec;
	public Image iPic;
	public Text tIntro;
	public Text tTip;
	public Text tQuestion;
	public Text tAnswer;
	public GameObject pQuit;
	/// <summary>
	/// Page modes: WAIT, PIC, WORD and RESULT count down and advance on their own; PRESS and SCORE
	/// wait for Space; JUDGE and SPELL wait for answer keys but also time out; END waits for
	/// Escape.
	/// </summary>
	const int MODE_WAIT = 1;
	const int MODE_PRESS = 2;
	const int MODE_JUDGE = 3;
	const int MODE_SPELL = 4;
	const int MODE_END = 5;
	const int MODE_RESULT = 6;
	const int MODE_PIC = 7;
	const int MODE_WORD = 8;
	const int MODE_SCORE = 9;
	/// <summary>
	/// Each word group inserts DISTURB_NUM arithmetic questions, and each one is followed by a
	/// result page shown for DISTURB_SEC seconds.
	/// </summary>
	public const int DISTURB_NUM = 5;
	public const int DISTURB_SEC = 3;
	/// <summary>
	/// Codes passed to ShowPage; only a MODE_RESULT page reads them, to pick its text, colour and
	/// which counters to bump, and 0 means no answer.
	/// </summary>
	const int RESULT_RIGHT = 1;
	const int RESULT_WRONG = 2;
	const int RESULT_OUTTIME = 3;
	/// <summary>
	/// Filled by result pages: Num* for arithmetic questions (pages with no VoiceWord) and Word*
	/// for word questions. A full run reaches 45 arithmetic answers (nine groups of five) and 13
	/// word answers (six spell pages, three spelling-choice pages and four name-choice pages).
	/// </summary>
	int NumErrorTimes;
	int NumTotalTimes;
	int WordErrorTimes;
	int WordTotalTimes;
	/// <summary>
	/// 1 while the quit panel is up; Update then handles only Y and N.
	/// </summary>
	int IsPause;

	/// <summary>
	/// Seconds left on the current timed page; ShowPage sets it, SecCount decrements it, and it is
	/// kept while paused so that resuming carries on from where it stopped.
	/// </summary>
	int RemainSec;
	/// <summary>
	/// Index into PageList of the page on screen; if it passes the end, ShowPage does nothing.
	/// </summary>
	int PageId;

	/// <summary>
	/// One step of the test; only the fields that the page's mode reads matter, e.g. MODE_PRESS
	/// ignores Sec and MODE_RESULT ignores Tip.
	/// </summary>
	public class PageInfo
	{
		public int PageMode;
		/// <summary>
		/// Countdown length in seconds for timed modes; with 0 the SecCount loop never runs and the
		/// page advances at once.
		/// </summary>
		public int Sec;
		public string Tip;
		public string Choice1;
		public string Choice2;
		public string Choice3;
		public string Choice4;
		public int DisturbNum;
		/// <summary>
		/// Sprite name loaded from Resources under exam/; when it is empty, a JUDGE page shows its
		/// tip as plain text instead of beside a picture.
		/// </summary>
		public string pic = string.Empty;
		/// <summary>
		/// Serves as the audio clip name, as the exact lowercase spelling a SPELL page compares
		/// against, and as the answer shown on a result page. Arithmetic pages leave it empty, so
		/// they play no sound and count toward the Num tallies.
		/// </summary>
		public string VoiceWord = string.Empty;
		/// <summary>
		/// Keys checked on JUDGE pages: a key in RightKeyList gives a right result and one in
		/// WrongKeyList gives a wrong one, while any other key is ignored.
		/// </summary>
		public List<KeyCode> RightKeyList = new List<KeyCode>() ;
		public List<KeyCode> WrongKeyList = new List<KeyCode>() ;
	}
	List<PageInfo> PageList = new List<PageInfo>();
	public AudioSource WordAudio;

	
	/// <summary>
	/// The list must be built before the first ShowPage, which reads PageList[PageId].
	/// </summary>
	void Start () {
		PageId = 0;
		InitPage();
		ShowPage(0);
	}
	/// <summary>
	/// Each word group runs a title page, one to three pages showing the word and its memory aid, a
	/// PRESS page introducing the sums, and DISTURB_NUM arithmetic JUDGE pages, each with a result
	/// page. The group ends with a SPELL or JUDGE question and a two-second result page that
	/// carries the same VoiceWord, so the right answer can be shown.
	/// </summary>
	void InitPage()
	{
		PageList.Clear();
		PageInfo p = new PageInfo();
		p.Tip = "第一次使用Memoryer背单词软件的用户，使用前需要进行记忆特征测试。\n由于每个人的大脑发育状况、背景经验、机械记忆、联想加工、语音和视觉编码能力、\n抗干扰能力、记忆策略、分类整理方式、提取的能力不同，\n由此决定了Memoryer用户所使用的记忆引擎彼此也不尽相同。\n\n利用记忆特征测试，Memoryer为每一个学习者定制了个性化多核记忆引擎IMME。\n（按空格键进入下一页）";
		p.PageMode = MODE_PRESS;
		PageList.Add(p);
		p = new PageInfo();
		p.Tip = "系统会自动引导你进入到记忆测试界面，测试需要花费10分钟左右的时间。\n按ESC键可以临时退出测试，中途退出则以前的测试结果清空。\n如果没有完成测试，下次进入软件时将再次提示进行测试，\n直至完成测试，此提示才不会出现。\n\n按空格键开始测试";
		p.PageMode = MODE_PRESS;
		PageList.Add(p);
		p = new PageInfo();
		p.Tip = "请保持专注，设法用你自己的技巧，记住每个人物的英文名字\n在本测试完毕之后将要求您从3个选项之中选择拼写正确的\n准备好后，请按空格键开始";
		p.PageMode = MODE_PRESS;
		PageList.Add(p);
	
		// The name pages show a picture and play the name, and the same four names are asked back
		// near the end as three-choice JUDGE pages.
		p = new PageInfo();p.Tip = "Zeus\n宙斯";p.PageMode = MODE_PIC;p.pic = "zeus";p.VoiceWord = "zeus" ;		p.Sec = 15;	PageList.Add(p);
		p = new PageInfo();p.Tip = "Medusa\n美杜莎";p.PageMode = MODE_PIC;p.pic = "medusa";p.VoiceWord = "medusa" ;		p.Sec = 20;	PageList.Add(p);
		p = new PageInfo();p.Tip = "Prometheus\n普罗米修斯";p.PageMode = MODE_PIC;p.pic = "prometheus";p.VoiceWord = "prometheus" ;		p.Sec = 30;	PageList.Add(p);
		p = new PageInfo();p.Tip = "Mnemosyne\n记忆女神(谟涅摩叙涅)";p.PageMode = MODE_PIC;p.pic = "mnemosyne";p.VoiceWord = "mnemosyne" ;		p.Sec = 40;	PageList.Add(p);


		p = new PageInfo();p.Tip = "记忆测试\n\n第一组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "circe（魔法师）";p.PageMode = MODE_WORD;p.VoiceWord = "circe";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "circe（魔法师）\n编码：circle（圆）去掉l（一个人）";p.PageMode = MODE_WAIT;	p.VoiceWord = "circe";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "circe（魔法师）\n记忆方法：\n编码：circle（圆）去掉l（一个人）\n联想：魔法师能够将圆里面的人变消失。";p.PageMode = MODE_WAIT; p.VoiceWord = "circe";	p.Sec = 8;	PageList.Add(p);

		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		// RandomQuestion runs here, so the sums are drawn once when the list is built, not when
		// each page is shown.
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}

		// The spell result page reuses the word, so a wrong or timed-out answer still shows the
		// right spelling.
		p = new PageInfo();p.Tip = "请在10秒内正确拼写下列单词:\n魔法师";p.PageMode = MODE_SPELL;p.Sec = 10;		p.VoiceWord = "circe";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "circe";		PageList.Add(p);


		
		p = new PageInfo();p.Tip = "第二组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "oceanus（水神）";p.PageMode = MODE_WORD;p.VoiceWord = "oceanus";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "oceanus（水神）\n编码：ocean海洋 + us我们";p.PageMode = MODE_WAIT;	p.VoiceWord = "oceanus";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "oceanus（水神）\n记忆方法：\n编码：ocean海洋 + us我们\n联想:  我们崇敬水神。";p.PageMode = MODE_WAIT;	p.VoiceWord = "oceanus";	p.Sec = 8;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "请在10秒内正确拼写下列单词:\n水神";p.PageMode = MODE_SPELL;p.Sec = 10;		p.VoiceWord = "oceanus";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "oceanus";		PageList.Add(p);

		p = new PageInfo();p.Tip = "第三组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "surplus(过剩的，剩余的)";p.PageMode = MODE_WORD;p.VoiceWord = "surplus";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "记忆方法：\nsur超过+plus(加，多余的)\n→过剩的，剩余的";p.PageMode = MODE_WAIT;	p.VoiceWord = "surplus";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "surplus(过剩的，剩余的)\n记忆方法：\nsur超过+plus(加，多余的)\n→过剩的，剩余的";p.PageMode = MODE_WAIT;	p.VoiceWord = "surplus";	p.Sec = 8;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "请在10秒内正确拼写下列单词:\n过剩的，剩余的";p.PageMode = MODE_SPELL;p.Sec = 10;		p.VoiceWord = "surplus";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "surplus";		PageList.Add(p);



		p = new PageInfo();p.Tip = "第四组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "impregnable(固若金汤的，无法攻破的)";p.PageMode = MODE_WORD;p.VoiceWord = "impregnable";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "记忆方法：\nim(不）+pregn(拿住）+able(能...的)\n→不能拿住→无法攻破的";p.PageMode = MODE_WAIT;	p.VoiceWord = "impregnable";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "impregnable(固若金汤的，无法攻破的)\n记忆方法：\nim(不）+pregn(拿住）+able(能...的)\n→不能拿住→无法攻破的";p.PageMode = MODE_WAIT;	p.VoiceWord = "impregnable";	p.Sec = 8;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "请在10秒内正确拼写下列单词:\n固若金汤的，无法攻破的";p.PageMode = MODE_SPELL;p.Sec = 10;		p.VoiceWord = "impregnable";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "impregnable";		PageList.Add(p);

		p = new PageInfo();p.Tip = "第五组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "metis(美丽)";p.PageMode = MODE_WORD;p.VoiceWord = "metis";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "metis(美丽)\n谐音法：美到死，美到极至。";p.PageMode = MODE_WAIT;	p.VoiceWord = "metis";	p.Sec = 10;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "请在10秒内正确拼写下列单词:\n美丽";p.PageMode = MODE_SPELL;p.Sec = 10;		p.VoiceWord = "metis";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "metis";		PageList.Add(p);

		p = new PageInfo();p.Tip = "第六组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "thanatos(死神)";p.PageMode = MODE_WORD;p.VoiceWord = "thanatos";	p.Sec = 3;	PageList.Add(p);
		p = new PageInfo();p.Tip = "thanatos(死神)\n谐音法：塞娜逃脱了死神。";p.PageMode = MODE_WAIT;	p.VoiceWord = "thanatos";	p.Sec = 10;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "请在10秒内正确拼写下列单词:\n死神";p.PageMode = MODE_SPELL;p.Sec = 10;		p.VoiceWord = "thanatos";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "thanatos";		PageList.Add(p);

		p = new PageInfo();p.Tip = "第七组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		// Two look-alike words are shown together for 17 seconds with no memory aid, and a later
		// JUDGE page asks which spelling matches one of the two meanings.
		p = new PageInfo();p.Tip = "centrifugal\nadj.离心的\ncentripetal\nadj.向心的";p.PageMode = MODE_WORD;p.VoiceWord = "centripetal";	p.Sec = 17;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		// RightKeyList holds the number key of the correct spelling, so whether 1 or 2 is right
		// changes between questions; here it is 1, and for discreet below it is 2.
		p = new PageInfo();p.Tip = "向心的\n请选择拼写正确的一个:\n1.   centripetal\n2.   centrifugal";p.PageMode = MODE_JUDGE;p.Sec = 8;		p.RightKeyList.Add(KeyCode.Alpha1);p.WrongKeyList.Add(KeyCode.Alpha2);	p.VoiceWord = "centripetal";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "centripetal";		PageList.Add(p);



		p = new PageInfo();p.Tip = "第八组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "discreet\nadj.谨慎的，小心的\ndiscrete\nadj.离散的，不连贯的";p.PageMode = MODE_WORD;p.VoiceWord = "discreet";	p.Sec = 17;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "谨慎的，小心的\n请选择拼写正确的一个:\n1.   discrete\n2.   discreet";p.PageMode = MODE_JUDGE;p.Sec = 8;		p.RightKeyList.Add(KeyCode.Alpha2);p.WrongKeyList.Add(KeyCode.Alpha1);	p.VoiceWord = "discreet";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "discreet";		PageList.Add(p);




		p = new PageInfo();p.Tip = "第九组单词";p.PageMode = MODE_WAIT;	p.Sec = 1;	PageList.Add(p);
		p = new PageInfo();p.Tip = "stalactite\nn.钟乳石\nstalagmite\nn.石笋";p.PageMode = MODE_WORD;p.VoiceWord = "stalagmite";	p.Sec = 17;	PageList.Add(p);
		
		p = new PageInfo();p.Tip = "请判断下面计算是否正确。\n正确请按 <- (左键)，错误请按 -> (右键)。\n准备好后，请按空格键开始。";p.PageMode = MODE_PRESS;		PageList.Add(p);
		for(int i = 0;i<DISTURB_NUM;i++)
		{
			PageList.Add(RandomQuestion());
			p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = DISTURB_SEC;	PageList.Add(p);
		}
		
		p = new PageInfo();p.Tip = "石笋\n请选择拼写正确的一个:\n1.   stalagmite\n2.   stalactite";p.PageMode = MODE_JUDGE;p.Sec = 8;		p.RightKeyList.Add(KeyCode.Alpha1);p.WrongKeyList.Add(KeyCode.Alpha2);	p.VoiceWord = "stalagmite";	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "stalagmite";		PageList.Add(p);









		p = new PageInfo();p.Tip = "你还记得这些人物的英文名字吗？\n用数字键 1  2  3 来选择正确答案\n按空格键开始";p.PageMode = MODE_PRESS;		PageList.Add(p);
		// Name questions set pic, so ShowPage shows the picture with the choices in tTip; here key
		// 2 is right, keys 1 and 3 are wrong, and every other key is ignored.
		p = new PageInfo();p.Tip = "1.   Zues\n2.   Zeus\n3.   Zous";p.Sec = 8;p.RightKeyList.Add(KeyCode.Alpha2);p.WrongKeyList.Add(KeyCode.Alpha1);p.WrongKeyList.Add(KeyCode.Alpha3);		p.VoiceWord = "zeus";p.pic = "zeus";			p.PageMode = MODE_JUDGE;	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "zeus";	 PageList.Add(p);


		p = new PageInfo();p.Tip = "1.   Medosa\n2.   Medusa\n3.   Medoza";p.Sec = 8;p.RightKeyList.Add(KeyCode.Alpha2);p.WrongKeyList.Add(KeyCode.Alpha1);p.WrongKeyList.Add(KeyCode.Alpha3);		p.VoiceWord = "medusa";p.pic = "medusa";		p.PageMode = MODE_JUDGE;	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "medusa";
		PageList.Add(p);

		p = new PageInfo();p.Tip = "1.   Promethues\n2.   Promethuse\n3.   Prometheus";p.Sec = 8;p.RightKeyList.Add(KeyCode.Alpha3);p.WrongKeyList.Add(KeyCode.Alpha1);p.WrongKeyList.Add(KeyCode.Alpha2);		p.VoiceWord = "prometheus";p.pic = "prometheus";		p.PageMode = MODE_JUDGE;	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;p.VoiceWord = "prometheus";		PageList.Add(p);

		p = new PageInfo();p.Tip = "1.   Mnemosyne\n2.   Memonysne\n3.   Memonsyne";p.Sec = 8;p.RightKeyList.Add(KeyCode.Alpha1);p.WrongKeyList.Add(KeyCode.Alpha2);p.WrongKeyList.Add(KeyCode.Alpha3);		p.VoiceWord = "mnemosyne";p.pic = "mnemosyne";		p.PageMode = MODE_JUDGE;	PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_RESULT;	p.Sec = 2;	p.VoiceWord = "mnemosyne";	PageList.Add(p);

		// Space on the score page moves to the end page, which assigns the engine and can only be
		// left with Escape.
		p = new PageInfo();p.PageMode = MODE_SCORE;		PageList.Add(p);
		p = new PageInfo();p.PageMode = MODE_END;		PageList.Add(p);
	}
	/// <summary>
	/// Also resets tIntro to green, so a red result colour does not carry over to the next page,
	/// and hides the quit panel.
	/// </summary>
	void HideAll()
	{
		tSec.gameObject.SetActive(false);
		iPic.gameObject.SetActive(false);
		tIntro.gameObject.SetActive(false);tIntro.color = Color.green ;
		iPic.gameObject.SetActive(false);
		tTip.gameObject.SetActive(false);
		tQuestion.gameObject.SetActive(false);
		tAnswer.gameObject.SetActive(false);
		pQuit.SetActive(false);
	}
	/// <summary>
	/// Builds a two-second true-or-false sum. Unity's integer Random.Range excludes its maximum, so
	/// the operands are 1 to 9 and the type is 1 (addition) or 2 (subtraction). The false value
	/// starts in -5 to 14, and disturb_num is 1 (show a false result) or 2 (show the true one).
	/// </summary>
	PageInfo RandomQuestion()
	{
		PageInfo p = new PageInfo();
		int first;
		int second;
		int disturb_type;
		int disturb_num;
		int disturb_rpos;
		first = Random.Range(1,10);
		second = Random.Range(1,10);
		disturb_type = Random.Range(1,3);
		disturb_rpos = Random.Range(-5,15);
		disturb_num = Random.Range(1,3);
		if(disturb_type == 1)
		{
			// The loop rerolls the false value in 1 to 14 until it differs from the true sum; for
			// example, 4 + 5 with a roll of 9 is rerolled, so the shown equation is really false.
			int answer = first+second;
			while(first+second == disturb_rpos) disturb_rpos = Random.Range(1,15);
			// A false equation makes J and RightArrow the right answer, and a true one makes F and
			// LeftArrow right, matching the instruction page's left-for-correct, right-for-wrong
			// rule.
			if(disturb_num==1)
			{
				p.Tip = first.ToString() + " + " + second.ToString() + " = " + disturb_rpos.ToString();
				p.RightKeyList.Add(KeyCode.J);
				p.RightKeyList.Add(KeyCode.RightArrow);

				p.WrongKeyList.Add(KeyCode.F);
				p.WrongKeyList.Add(KeyCode.LeftArrow);
			}
			else
			{
				p.Tip = first.ToString() + " + " + second.ToString() + " = " + answer.ToString();
				p.RightKeyList.Add(KeyCode.F);
				p.RightKeyList.Add(KeyCode.LeftArrow);

				p.WrongKeyList.Add(KeyCode.J);
				p.WrongKeyList.Add(KeyCode.RightArrow);
			}
		}
		else if(disturb_type == 2)
		{
			// Subtraction can go negative, e.g. 3 - 7 = -4, so the true value shown can be below
			// zero; the reroll guard works as it does for addition.
			int answer = first-second;
			while(first-second == disturb_rpos) disturb_rpos = Random.Range(1,15);
			if(disturb_num==1)
			{
				p.Tip = first.ToString() + " - " + second.ToString() + " = " + disturb_rpos.ToString();
				p.RightKeyList.Add(KeyCode.J);
				p.RightKeyList.Add(KeyCode.RightArrow);
				
				p.WrongKeyList.Add(KeyCode.F);
				p.WrongKeyList.Add(KeyCode.LeftArrow);
			}
			else
			{
				p.Tip = first.ToString() + " - " + second.ToString() + " = " + answer.ToString();
				p.RightKeyList.Add(KeyCode.F);
				p.RightKeyList.Add(KeyCode.LeftArrow);
				
				p.WrongKeyList.Add(KeyCode.J);
				p.WrongKeyList.Add(KeyCode.RightArrow);
			}
		}
		// Two seconds to answer before SecCount records a timeout on the following result page.
		p.Sec = 2;
		p.PageMode = MODE_JUDGE;
		return p;
	}
	/// <summary>
	/// Shows the count, then decrements and waits a second, so a Sec of 3 shows 3, 2, 1 and
	/// advances three seconds after it starts. At zero it moves on with RESULT_OUTTIME; only result
	/// pages read that code, so after WAIT, PIC and WORD pages it is a plain automatic step. It is
	/// started by its string name, which lets StopCoroutine("SecCount") halt it.
	/// </summary>
	IEnumerator SecCount()
	{
		Global.Log("SecCount" + RemainSec);
		while(RemainSec!=0)
		{
			tSec.text = RemainSec.ToString();
			RemainSec --;
			yield return new WaitForSeconds(1);
		}
		PageId ++;
		ShowPage(RESULT_OUTTIME);
		yield break;
	}
	/// <summary>
	/// Polls input once per frame for the page at PageId. Every branch that advances increments
	/// PageId first and then calls ShowPage, which stops the running countdown, so the old timer
	/// cannot advance the page a second time.
	/// </summary>
	void Update()
	{
		// While paused, nothing else is polled. N hides the panel and, for the four timed modes
		// that accept Escape, restarts SecCount, which resumes from the saved RemainSec.
		if(IsPause == 1)
		{
			if(Input.GetKeyDown(KeyCode.Y))
			{
				Application.LoadLevel("main");
			}
			else if(Input.GetKeyDown(KeyCode.N))
			{
				pQuit.SetActive(false);
				IsPause = 0;

				// Guards the PageList lookup below in case the index has run past the last page.
				if(PageId >= PageList.Count)
				{
					Application.LoadLevel("main");
					return;
				}
				if(
					PageList[PageId].PageMode == MODE_WAIT
			   		||PageList[PageId].PageMode == MODE_RESULT
			   		||PageList[PageId].PageMode == MODE_PIC
			   		||PageList[PageId].PageMode == MODE_WORD
					)
					StartCoroutine("SecCount");
			}
			return;
		}
		// Escape is accepted only on timed display pages and on PRESS and SCORE pages, so JUDGE
		// and SPELL pages cannot be paused.
		if(
			PageList[PageId].PageMode == MODE_WAIT
			||PageList[PageId].PageMode == MODE_RESULT
			||PageList[PageId].PageMode == MODE_PIC
			||PageList[PageId].PageMode == MODE_WORD
			)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ShowQuit();	
			}

		}

		else if(
			PageList[PageId].PageMode == MODE_PRESS
			||PageList[PageId].PageMode == MODE_SCORE
			)
		{
			// Space passes result 0, because the next page needs no answer code.
			if(Input.GetKeyDown(KeyCode.Space))
			{
				PageId ++;
				ShowPage(0);
			}
			else if(Input.GetKeyDown(KeyCode.Escape))
			{
				ShowQuit();	
			}
		}
		else if(
			PageList[PageId].PageMode == MODE_JUDGE)
		{
			// Right keys are checked first, so if a right and a wrong key go down in the same
			// frame the answer counts as right. The return stops the second loop from reading the
			// page that has just been advanced to.
			for(int i=0;i<PageList[PageId].RightKeyList.Count;i++)
			{
				if(Input.GetKeyDown(PageList[PageId].RightKeyList[i]))
				{
					PageId++;
					ShowPage(RESULT_RIGHT);
					return;
				}
			}
			for(int i=0;i<PageList[PageId].WrongKeyList.Count;i++)
			{
				if(Input.GetKeyDown(PageList[PageId].WrongKeyList[i]))
				{
					PageId++;
					ShowPage(RESULT_WRONG);
					return;
				}
			}

		}
		else if(
			PageList[PageId].PageMode == MODE_SPELL
			)
		{
			// Only the first character typed this frame is used. Codes 65 to 90 become 97 to 122
			// by adding 32, so typing is case-insensitive, and characters that are neither letters
			// nor backspace are ignored.
			if(Input.inputString != string.Empty)
			{
				int c = Input.inputString[0];
				if(64 < c && c < 91)
				{
					c+=32;
				}
				if(96 < c && c < 123)
				{
					// Fills the leftmost '_' with the letter and counts the blanks as they stood
					// before it, since the first blank is counted before it is replaced. A count
					// of 1 means the word is now full: "circ_" plus e gives "circe", which matches
					// VoiceWord and scores right, while any full word that differs scores wrong at
					// once.
					int blankCount = 0;
					for(int i=0;i<tAnswer.text.Length;i++)
					{
						if(tAnswer.text[i] == '_')
						{
							blankCount ++;
							if( blankCount == 1)
								tAnswer.text = tAnswer.text.Substring(0,i) + (char)(c) + tAnswer.text.Substring(i+1,tAnswer.text.Length-i-1);
						}
					}
					if(blankCount == 1)
					{
						if(tAnswer.text.ToLower() == PageList[PageId].VoiceWord)
						{
							PageId ++;
							ShowPage(RESULT_RIGHT);
						}
						else
						{
							PageId ++;
							ShowPage(RESULT_WRONG);
						}
					}

				}
				else if(c == 8)//BackSpace
				{
					// Scans from the end for the last non-blank letter and turns it back into '_'.
					// Letters fill from left to right, so this removes the latest one (e.g.
					// "met__" becomes "me___"), and an all-blank answer is left as it is.
					for(int i=tAnswer.text.Length-1;i> -1 ;i--)
					{
						if(tAnswer.text[i].ToString() != "_")
						{
							tAnswer.text  = tAnswer.text.Substring(0,i) + "_" + tAnswer.text.Substring(i+1,tAnswer.text.Length-i-1);
							break;
						}
					}
				}
			}
		}
		else if(
			PageList[PageId].PageMode == MODE_END)
		{
			// The end page has no countdown and no next page, so Escape, which loads the main
			// scene, is its only way out.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Application.LoadLevel("main");
			}
		}

		
	}
	/// <summary>
	/// Stopping the countdown freezes RemainSec at its current value, which the N branch in Update
	/// picks up when it restarts SecCount.
	/// </summary>
	void ShowQuit()
	{
		Global.Log("ShowQuit");
		StopCoroutine("SecCount");
		IsPause = 1;
		pQuit.SetActive(true);
	}
	/// <summary>
	/// Draws PageList[PageId], so callers must set PageId to the wanted page first, and result
	/// matters only to MODE_RESULT pages. SecCount is stopped before any branch runs, because every
	/// timed branch starts a new one, and an older countdown left running would advance the page
	/// again.
	/// </summary>
	void ShowPage(int result = 0)
	{
		Global.Log("ShowPage" + result);
	
		if(PageId >= PageList.Count)
		{
			Global.Log("ShowPage: " + PageId + "/" + PageList.Count);
			return;
		}

		StopCoroutine("SecCount");

		HideAll();


		if(PageList[PageId].PageMode == MODE_WAIT)
		{
			tIntro.gameObject.SetActive(true);
			tSec.gameObject.SetActive(true);
			tIntro.text = PageList[PageId].Tip;
			RemainSec = PageList[PageId].Sec;
			StartCoroutine("SecCount");
		}
		else if(PageList[PageId].PageMode == MODE_PRESS)
		{
			tIntro.gameObject.SetActive(true);
			tIntro.text = PageList[PageId].Tip;
		}
		else if(PageList[PageId].PageMode == MODE_JUDGE)
		{
			// Arithmetic and spelling-choice pages have no pic and show the tip in tIntro, while
			// name questions show the picture with the choices in tTip.
			if(PageList[PageId].pic == string.Empty)
			{
				tIntro.gameObject.SetActive(true);
				tIntro.text = PageList[PageId].Tip;
			}
			else
			{
				iPic.gameObject.SetActive(true);
				iPic.overrideSprite = Resources.Load<Sprite>("exam/" + PageList[PageId].pic);
				tTip.gameObject.SetActive(true);
				tTip.text = PageList[PageId].Tip;
			}

			// Arithmetic pages have no VoiceWord, so they play no sound.
			if(PageList[PageId].VoiceWord != string.Empty)
			{
				Sound.LoadLocalAudio(WordAudio,PageList[PageId].VoiceWord);
				Sound.Play( WordAudio );
			}
			tSec.gameObject.SetActive(true);
			RemainSec = PageList[PageId].Sec;
			StartCoroutine("SecCount");
		}
		else if(PageList[PageId].PageMode == MODE_SPELL)
		{
			Sound.LoadLocalAudio(WordAudio,PageList[PageId].VoiceWord);
			Sound.Play( WordAudio );
		

			tQuestion.gameObject.SetActive(true);
			tAnswer.gameObject.SetActive(true);
			// The answer starts as one '_' per letter of VoiceWord, which the typing code in
			// Update fills in.
			tAnswer.text = InitSpell(PageList[PageId].VoiceWord);
			tSec.gameObject.SetActive(true);
			tQuestion.text = PageList[PageId].Tip;
			RemainSec = PageList[PageId].Sec;
			StartCoroutine("SecCount");
		}
		else if(PageList[PageId].PageMode == MODE_END)
		{
			// Must run before the text below, which indexes Global.ENGINE_LIST with the
			// MemoryEngine number it sets.
			SaveUserMemTestData();
			tIntro.gameObject.SetActive(true);
			tIntro.text = "正在根据测试结果为您配备个性化多核记忆引擎IMME...\nIMME配备完毕，您将要使用的是 " + Global.ENGINE_LIST[Global.User.MemoryEngine] + " 号记忆引擎\n由于本软件所使用的记忆引擎与学习者的个性化记忆特征相关联，\n所以，一个软件授权只能供一位学习者使用。\n进行完一次记忆测试之后的6个月内，您无需（也无法）进行新的记忆测试。\n按Esc键退出";
		}
		else if(PageList[PageId].PageMode == MODE_RESULT)
		{
			// An empty VoiceWord marks an arithmetic question, counted in Num*; otherwise it is a
			// word question, counted in Word* and shown with its spelling. Wrong and timeout both
			// count as errors, and a result of 0 changes no counter and sets no text.
			if(result == RESULT_WRONG)
			{
				tIntro.color = Color.red;
				if(PageList[PageId].VoiceWord == string.Empty)
				{
					tIntro.text = "错误";
					NumTotalTimes ++;
					NumErrorTimes ++;
				}
				else
				{
					tIntro.text = "错误\n正确答案是:\n" + PageList[PageId].VoiceWord;
					WordTotalTimes ++;
					WordErrorTimes ++;
				}
			}
			else if(result == RESULT_RIGHT)
			{
				tIntro.color = Color.green;
				if(PageList[PageId].VoiceWord == string.Empty)
				{
					tIntro.text = "正确";
					NumTotalTimes ++;
				}
				else
				{
					tIntro.text = "正确\n正确答案是:\n" + PageList[PageId].VoiceWord;
					WordTotalTimes ++;

				}
			}
			else if(result == RESULT_OUTTIME)
			{
				tIntro.color = Color.red;
				if(PageList[PageId].VoiceWord == string.Empty)
				{
					tIntro.text = "超时";
					NumTotalTimes ++;
					NumErrorTimes ++;
				}
				else
				{
					tIntro.text = "超时\n正确答案是:\n" + PageList[PageId].VoiceWord;
					WordTotalTimes ++;
					WordErrorTimes ++;
				}

			}

			// Result pages then count down their own Sec: DISTURB_SEC after sums and 2 after word
			// questions.
			tIntro.gameObject.SetActive(true);
			RemainSec = PageList[PageId].Sec;
			StartCoroutine("SecCount");
		}
		else if(PageList[PageId].PageMode == MODE_PIC)
		{
			// Name pages show the picture, the name and a countdown, and play the word's audio.
			iPic.overrideSprite = Resources.Load<Sprite>("exam/" + PageList[PageId].pic);
			iPic.gameObject.SetActive(true);
			tTip.gameObject.SetActive(true);
			tSec.gameObject.SetActive(true);
			tTip.text = PageList[PageId].Tip;
			RemainSec = PageList[PageId].Sec;
			Sound.LoadLocalAudio(WordAudio,PageList[PageId].VoiceWord);
			Sound.Play( WordAudio );
			StartCoroutine("SecCount");
		}
		else if(PageList[PageId].PageMode == MODE_WORD)
		{
			tIntro.gameObject.SetActive(true);
			tSec.gameObject.SetActive(true);
			tIntro.text = PageList[PageId].Tip;
			RemainSec = PageList[PageId].Sec;
			Sound.LoadLocalAudio(WordAudio,PageList[PageId].VoiceWord);
			Sound.Play( WordAudio );
			StartCoroutine("SecCount");
		}
		else if(PageList[PageId].PageMode == MODE_SCORE)
		{
			// Each rate is the share answered right, and it stays 0 when the total is 0 to avoid
			// dividing by zero. For example, 40 right out of 45 sums gives 0.889, which the P1
			// format shows as a percentage with one decimal, about 88.9%.
			float NumRate = 0;
			if(NumTotalTimes != 0)
			{
				NumRate = ((float)NumTotalTimes - (float)NumErrorTimes) / (float)NumTotalTimes;
			}
			float WordRate = 0;
			if(WordTotalTimes != 0)
			{
				WordRate = ((float)WordTotalTimes - (float)WordErrorTimes) / (float)WordTotalTimes;
			}
			tIntro.gameObject.SetActive(true);
			tIntro.text = "测试结束，您的成绩为：\n干扰物正确率为 " + NumRate.ToString("P1") + "\n单词正确率为 " + WordRate.ToString("P1") + "\n按空格键继续";
			
		}
	}
	/// <summary>
	/// Records the test time and draws an engine number from a band chosen only by the word rate;
	/// since Random.Range excludes its maximum, the bands are 1-5 from 0.8, 6-10 from 0.4, 11-15
	/// from 0.2 and 16-20 below. For example, 10 of 13 words right (about 0.77) falls in 6-10,
	/// while 11 of 13 (about 0.85) reaches 1-5.
	/// </summary>
	void SaveUserMemTestData()
	{
		Global.User.MemoryTestTime = AppData.BelvotoNow;
		double WordRate = 0;
		if(WordTotalTimes != 0)
		{
			WordRate = ((double)WordTotalTimes - (double)WordErrorTimes) / (double)WordTotalTimes;
		}

		if(WordRate >= 0.8)
		{
			Global.User.MemoryEngine = Random.Range(1,6);
		}
		else if(WordRate >= 0.4)
		{
			Global.User.MemoryEngine = Random.Range(6,11);
		}
		else if(WordRate >= 0.2)
		{
			Global.User.MemoryEngine = Random.Range(11,16);
		}
		else
		{
			Global.User.MemoryEngine = Random.Range(16,21);
		}

	}
	/// <summary>
	/// Returns one underscore per character, e.g. "circe" gives "_____"; the completion check in
	/// Update relies on this count matching the word length, so that it fires on the last letter.
	/// </summary>
	string InitSpell(string word)
	{
		string word1 = string.Empty;
		for (int i =0;i<word.Length;i++)
		{
			word1 += "_";
		}
		return word1;
	}
}
