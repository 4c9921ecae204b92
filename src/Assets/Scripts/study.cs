using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using SimpleJSON;

public class study : MonoBehaviour
{
    public Button bYes;
    public Button bNo;
    public Button bBack;
    public Button bInfo;
    public Button bInfoBack;
    public Button bRight;
    public Button bWrong;
    public Button bFocus;
    public Button bPass;
    public Button bSpeak1;
    public Button bSpeak2;
    public Button bEndBack;
    public Button bContinue;
    public Button bSpell;
    public Button bMem;
    public Button bBoard;

    public Button bMemH;

    public Button bMemM;

    public Button bMemA;

    public Button bMemN;

    public Button bMemC;

    public Button bMemU;
    public Button bNClose;
    public Button bNUse;

    public Button bUClose;

    public Button bUPost;
    public Button bUUse;

    public Toggle toMemU;

    public Text tExplain;
    public Text tSec;
    public Text tSen1;
    public Text tSen2;
    public Text tEndBack;
    public Text tContinue;
    public Text tMem;
    public Text tMemTitle;
    public Text tMemTip;
    public Text tIpa;
    public Text tEndTip;

    public Text tMemH;

    public Text tMemC;

    public Text tMemA;

    public Text tMemM;

    public Text tPass;

    public Text tSpell;

    public InputField iMemU;
    public GameObject pPoint;
    public GameObject pAnima;
    public GameObject pShow;
    public GameObject pMain;
    public GameObject pExplain;
    public GameObject pPass;
    public GameObject pSpell;
    public GameObject pWord;
    public GameObject pEnd;
    public GameObject pInfo;
    public GameObject pBoard;
    public GameObject pMem;
    public GameObject pMemShow;
    public GameObject pMemShowN;
    public GameObject pMemShowU;
    public GameObject sA;// Assistant

    public Text tTalk;
    public Text tBoard;
    
    public Button bA;
    public Button bB;
    public Button bC;
    public Button bD;
    public Button bE;
    public Button bF;
    public Button bG;
    public Button bH;
    public Button bI;
    public Button bJ;
    public Button bK;
    public Button bL;
    public Button bM;
    public Button bN;
    public Button bO;
    public Button bP;
    public Button bQ;
    public Button bR;
    public Button bS;
    public Button bT;
    public Button bU;
    public Button bV;
    public Button bW;
    public Button bX;
    public Button bY;
    public Button bZ;

    public Button bBackspace;

    public Button bKeySound;

    public GameObject vMem;// memList

    public ToggleGroup tgMem;

    public Text tWord;

    public AudioSource KeyDownAudio;// 按键音

    public AudioSource WordSource; //word音频
    public AudioSource Sen1Source;//sen1音频
    public AudioSource Sen2Source;//sen2音频
    public AudioSource CharacterSource; //character音频

    bool keySound = true; //按键音开关

    /// <summary>
    /// The current state decides which keys, sounds and timeouts act; see OnClick and CheckRemain.
    /// </summary>
    private const int STATE_POINT = 1;
    private const int STATE_ANIMA = 2;
    private const int STATE_SHOW = 3; //show words
    private const int STATE_EXPLAIN = 4; //show words,explain,speakbutton
    private const int STATE_PASS = 5;//show words,explain,speakbutton,pass
    private const int STATE_SPELL = 6;//show words,explain,spell
    private const int STATE_GUESS = 7; //show explain,guess
    private const int STATE_FILL = 8;
    private const int STATE_END = 9;

    private int StudyState;

    int RemainSec ;


    int UseDivide = 0; //学习动画文字是否分割



    string originContent = string.Empty; //原始单词

    string fillContent = string.Empty; //填词模式下的单词

    int fillInMode = 1; // 1 单词 2 例句挖空 3 例句中替换单词

    List<int> senStartIndex=new List<int>();//当前填词例句[的位置list

    List<int> senEndIndex = new List<int>();//当前填词例句]的位置list

    /// <summary>
    /// ValidCountSec holds seconds since the last click; tmpMilliSec holds milliseconds since the
    /// last study second.
    /// </summary>
    int ValidCountSec , tmpMilliSec;

    int UserClickMemType; //用户点击助记的类型
    int SelectMemId; // 用户选择助记法的id

    const int KEY_ANY = 600;//敲任意键


    int fillErrorTimes; //填词错误次数

    int currentIndexOfSen = 0; //当前填词下标

    string selectEng = string.Empty;//选择的Sen eng
    string selectChn = string.Empty; //选择的Sen Chn
    int selectEngId=0;//选择的Sen ID 0 id1 1 id2 -1 Word
    List<AppData.Mnemonic> NewMemList = new List<AppData.Mnemonic>();
    List<AppData.Mnemonic> MemNList = new List<AppData.Mnemonic>();

    /// <summary>
    /// Width given to a space in the built word, and the height of the IPA label above its letters.
    /// </summary>
    private const float BLANK_WIDTH = 30f;

    /// <summary>
    /// Width of each piece built by AddWord, in order. SetIpaExplain and AddWordAnima read it, so
    /// AddWord must run first.
    /// </summary>
    List<float> WList = new List<float>();                      


    ModalWaitting modalWaitting;

    ModalPanel modalPanel;

    public Animator aMem;
    int isMemUp = 0;

    public Animator aBoard;
    int isBoardUp = 0;

    int CurrentMemButtonType = Global.MEM_ANALOGY;

    int SelectMemIndexInList;

    /// <summary>
    /// Set to 1 while a mnemonic panel is open; Update ignores keys then.
    /// </summary>
    int ShowMemWin = 0;


    List<DivideInfo> DivideList = new List<DivideInfo>();//拼分信息

    /// <summary>
    /// One piece of a divided word, as GenDivide parses it. The IPA range indexes Divide and stays
    /// -1 to -1 when the piece has no IPA.
    /// </summary>
    public class DivideInfo
    {
        public string Divide = null; //可见字母 +表示减号 - 表示连词符
        public int IsUp;//是否上移 用于表示派生词部分 keep使用
        public List<int> SingleLine = new List<int>();  //表示画单线的下标
        public List<int> DoubleLine = new List<int>();//表示画双线的下标
        public int IpaStart = -1;//音标开始下标
        public int IpaEnd = -1;//音标结束下标
        public string Ipa = string.Empty;//音标
    }

    /// <summary>
    /// Wires all buttons, picks the assistant animation, aligns CurrentBoxId with the lesson,
    /// starts the timer and shows the first word. An unknown assistant name keeps the Animator's
    /// current controller.
    /// </summary>
    void Start()
    {
        Global.Log("Study Start func begin - Time : " + Time.time);

        modalPanel = ModalPanel.Instance();
        modalWaitting = ModalWaitting.Instance();

        bYes.onClick.AddListener(OnYesClick);
        bNo.onClick.AddListener(OnNoClick);

        bRight.onClick.AddListener(OnRightClick);
        bWrong.onClick.AddListener(OnWrongClick);

        bPass.onClick.AddListener(OnPassClick);
        bSpell.onClick.AddListener(OnSpellClick);

        bBack.onClick.AddListener(OnBackClick);

        bInfo.onClick.AddListener(OnInfoClick);

        bInfoBack.onClick.AddListener(OnInfoBackClick);

        bEndBack.onClick.AddListener(OnEndBackClick);
        bContinue.onClick.AddListener(OnContinueClick);

        bSpeak1.onClick.AddListener(() => { OnClick("soundsen1"); });
        bSpeak2.onClick.AddListener(() => { OnClick("soundsen2"); });

        bFocus.onClick.AddListener(OnFocusClick);

        bMem.onClick.AddListener(OnMemClick);
        bMemA.onClick.AddListener(OnMemAClick);
        bMemC.onClick.AddListener(OnMemCClick);
        bMemH.onClick.AddListener(OnMemHClick);
        bMemM.onClick.AddListener(OnMemMClick);
        bMemN.onClick.AddListener(OnMemNClick);
        bMemU.onClick.AddListener(OnMemUClick);

        bNClose.onClick.AddListener(OnNCloseClick);
        bNUse.onClick.AddListener(OnNUseClick);

        bUClose.onClick.AddListener(OnUCloseClick);
        bUUse.onClick.AddListener(OnUUseClick);
        bUPost.onClick.AddListener(OnUPostClick);

        if(Global.User.EnableAssistant == 1)
        {
            if(Global.User.Assistant == "AssistantBobo")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("assistant/BoboAnima/bobo");
            }else if(Global.User.Assistant == "AssistantWanzi")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("assistant/WanziAnima/wanzi");
            }
            else if (Global.User.Assistant == "AssistantLily")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("assistant/LilyAnima/lily");
            }
            else if (Global.User.Assistant == "AssistantFuzi")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("assistant/FuziAnima/fuzi");
            }

            SpriteAct.AddEvent("Welcome", SpriteAct.COLOR_BLACK);
        }

        bA.onClick.AddListener(() => { OnClick("ka"); });
        bB.onClick.AddListener(() => { OnClick("kb"); });
        bC.onClick.AddListener(() => { OnClick("kc"); });
        bD.onClick.AddListener(() => { OnClick("kd"); });
        bE.onClick.AddListener(() => { OnClick("ke"); });
        bF.onClick.AddListener(() => { OnClick("kf"); });
        bG.onClick.AddListener(() => { OnClick("kg"); });
        bH.onClick.AddListener(() => { OnClick("kh"); });
        bI.onClick.AddListener(() => { OnClick("ki"); });
        bJ.onClick.AddListener(() => { OnClick("kj"); });
        bK.onClick.AddListener(() => { OnClick("kk"); });
        bL.onClick.AddListener(() => { OnClick("kl"); });
        bM.onClick.AddListener(() => { OnClick("km"); });
        bN.onClick.AddListener(() => { OnClick("kn"); });
        bO.onClick.AddListener(() => { OnClick("ko"); });
        bP.onClick.AddListener(() => { OnClick("kp"); });
        bQ.onClick.AddListener(() => { OnClick("kq"); });
        bR.onClick.AddListener(() => { OnClick("kr"); });
        bS.onClick.AddListener(() => { OnClick("ks"); });
        bT.onClick.AddListener(() => { OnClick("kt"); });
        bU.onClick.AddListener(() => { OnClick("ku"); });
        bV.onClick.AddListener(() => { OnClick("kv"); });
        bW.onClick.AddListener(() => { OnClick("kw"); });
        bX.onClick.AddListener(() => { OnClick("kx"); });
        bY.onClick.AddListener(() => { OnClick("ky"); });
        bZ.onClick.AddListener(() => { OnClick("kz"); });
        bBackspace.onClick.AddListener(() => { OnClick("backspace"); });

        bKeySound.onClick.AddListener(OnKeySoundClick);

        bBoard.onClick.AddListener(OnBoardClick);

        pWord.GetComponent<Button>().onClick.AddListener(()=> { OnClick("soundword"); });
        tWord.GetComponent<Button>().onClick.AddListener(() => { OnClick("soundword"); });

        Global.Log("CurrentBoxId " + Global.User.CurrentBoxId + " -> CurrentLesson.BoxId "+Global.User.CurrentLesson.BoxId);
        

        // From here on, the lesson's box decides which study mode each word uses.
        Global.User.CurrentBoxId = Global.User.CurrentLesson.BoxId;

        Global.UserStatus.BackTimerStatus = Global.UserStatus.BACK_TIMER_VALID;

        Global.Log("=================before Sound.LoadNetAudio() ");

        StartCoroutine(Sound.LoadNetAudio());

        StatePoint();
    }


    /// <summary>
    /// Every button and shortcut comes through here. Before dispatching, the seconds counted since
    /// the last click are added to today's, total, per-box and lesson time, and ValidCountSec is
    /// reset. Any click therefore restarts the idle check in CheckTime, even a name with no branch
    /// below, such as "focus" or "mem".
    /// </summary>
    void OnClick(string bName)
    {
        Global.User.TodayValidSec += ValidCountSec;
        Global.User.TotalValidSec += ValidCountSec;

        // Only the four coloured boxes have a daily per-box counter; any other box id updates only
        // the shared totals.
        if(Global.User.CurrentLesson.BoxId == Global.WHITEBOX)
        {
            Global.User.TodayWhiteValidSec += ValidCountSec;
        }else if (Global.User.CurrentLesson.BoxId == Global.YELLOWBOX)
        {
            Global.User.TodayYellowValidSec += ValidCountSec;
        }
        else if (Global.User.CurrentLesson.BoxId == Global.GREENBOX)
        {
            Global.User.TodayGreenValidSec += ValidCountSec;
        }
        else if (Global.User.CurrentLesson.BoxId == Global.BLUEBOX)
        {
            Global.User.TodayBlueValidSec += ValidCountSec;
        }

        Global.User.CurrentLesson.LessonTimer += ValidCountSec;


        ValidCountSec = 0;

        if (bName == "w") //错误 测试中
        {
            // PlaySound(-1) stops all three voice sources without starting any.
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayWrongClick++;

            Global.UserStatus.AssistantErrorTimesInLoop++;

            Global.UserStatus.AssistantYesNoTimesInLoop++;

            Global.UserStatus.AssistantTotalErrorTimes++;
        }
        else if(bName == "r") //记住
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayRightClick++;

            Global.User.TodayShowWord++;
            Global.User.TotalShowWord++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;

        }else if(bName == "y") //可以拼写
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayYesClick++;

            Global.UserStatus.AssistantYesNoTimesInLoop++;

        }else if(bName == "n") //不可以拼写
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayNoClick++;

            Global.UserStatus.AssistantErrorTimesInLoop++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;

            Global.UserStatus.AssistantTotalErrorTimes++;

        }else if(bName == "p") //显示下一个单词
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayPassClick++;
            Global.User.TodayShowWord++;
            Global.User.TotalShowWord++;

            Global.User.TodayWrongWord++;
            Global.User.TotalWrongWord++;

        }else if(bName == "c") //三次拼写不正确
        {
            // In the guess state the word was not spoken at the start, so it is spoken when the
            // answer is revealed.
            if(StudyState == STATE_GUESS)
            {
                PlaySound(0);
            }
            else
            {
                PlaySound(-1);
            }

            tPass.text = "请仔细记忆这个单词";
            Global.User.TodayClickTimes++;
            Global.User.TodayCantSpellClick++;
            Global.UserStatus.AssistantErrorTimesInLoop++;

            Global.UserStatus.AssistantYesNoTimesInLoop++;
            Global.UserStatus.AssistantTotalErrorTimes++;
        }
        else if (bName == "s") // 正确拼写
        {
        }else if(bName == "e") // 错误拼写
        {
        }
        else if (bName == "anykey")
        {
            pAnima.SetActive(false);
            StateShow();
        }
        else if(bName == "alpha1") //数字键1
        {
            if(StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;

                // An empty tSen1 means the word has no first example sentence, because ShowWord
                // leaves it empty in that case.
                if(tSen1.text != string.Empty)
                {
                    PlaySound(1);
                }
            }
        }
        else if (bName == "alpha2") //数字键2
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                if (tSen2.text != string.Empty)
                {
                    PlaySound(2);
                }
            }
        }
        else if(bName == "soundsen1") //播放例句1
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                if (tSen1.text != string.Empty)
                {
                    PlaySound(1);
                }
            }
        }
        else if (bName == "soundsen2") //播放例句2
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                if(tSen2.text!=string.Empty)
                {
                    PlaySound(2);
                }
            }
        }
        else if(bName == "soundword") //播放单词
        {
            if(StudyState == STATE_FILL)
            {
                // In fill mode the sound follows the chosen sentence: -1 plays the word, while 0
                // and 1 play sentences 1 and 2.
                if (selectEngId == -1)
                {
                    PlaySound(0);
                }else if(selectEngId == 0)
                {
                    PlaySound(selectEngId + 1);
                }
                else if(selectEngId == 1)
                {
                    PlaySound(selectEngId + 1);
                }
            }else
            {
                PlaySound(0);
            }
        }else if(bName == "backspace")
        {
            if (StudyState == STATE_SPELL || StudyState == STATE_GUESS || StudyState == STATE_FILL)
            {
                Global.Log("tWord.text:" + tWord.text);

                if (keySound)
                {
                    KeyDownAudio.Play();
                }
                // This removes the most recent letter. It walks from the right to the last
                // position where the display differs from the blank template in fillContent.
                // Template letters never change, so that position holds the rightmost typed
                // letter. Example: template "a__le" and display "ap_le" differ at index 1, giving
                // "a__le" again. If nothing was typed, the loop runs out at -1 and the text is
                // left alone. tWord.text and fillContent must have the same length.
                currentIndexOfSen =tWord.text.Length-1;
                while (currentIndexOfSen > -1)
                {
                    if (tWord.text[currentIndexOfSen].ToString().ToLower() != fillContent[currentIndexOfSen].ToString().ToLower())
                    {
                        tWord.text = tWord.text.Substring(0, currentIndexOfSen) + "_" + tWord.text.Substring(currentIndexOfSen + 1, tWord.text.Length - currentIndexOfSen - 1);
                        break;
                    }
                    currentIndexOfSen--;
                }
            }
        }else if(bName.Length ==2 && bName[0] == 'k') //拼写敲击键盘
        {
           // The key arrives as "k" plus one character, and its character code is used directly.
           // A–Z (65–90) are shifted by 32 to a–z, so 'A' (65) becomes 'a' (97). Input with more
           // than one character in a frame fails the length check above and is dropped.
           int ci = bName[1];
           Global.Log("OnClick Studystate " + StudyState +" press board key is not null"+ ci);
            if(65<=ci&&ci<=90)
            {
                ci =ci + 32;
            }
            OnKeyClick(ci);

        }else if(bName == "up")
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                PlaySound(0);
            }
        }
        else if(bName == "down")
        {
            // Down reveals the answer. In debug mode it counts as a correct spelling; otherwise it
            // counts as a failed one.
            if (StudyState == STATE_SPELL || StudyState == STATE_GUESS)
            {
                Global.UserStatus.UseShortKey = 1;
                tWord.text = AppData.CurrentWord.Word;
                if (Global.DebugMode == 1)
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
            else if (StudyState == STATE_FILL)
            {
                Global.UserStatus.UseShortKey = 1;
                tWord.text = fillContent;
                if (Global.DebugMode == 1)
                {
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
        }
        else if(bName == "return")
        {
            // In the typing states Return acts like Down; in STATE_PASS it moves on to the next
            // word.
            if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
            else if (StudyState == STATE_SPELL||StudyState ==STATE_GUESS)
            {
               
                tWord.text = AppData.CurrentWord.Word;
                if (Global.DebugMode == 1)
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
            else if (StudyState == STATE_FILL)
            {
                Global.UserStatus.UseShortKey = 1;
                tWord.text = fillContent;
                if (Global.DebugMode == 1)
                {
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
                
        }
        else if(bName == "space")
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN)
            {
                Global.UserStatus.UseShortKey = 1;
                PlaySound(0);
            }
            else if(StudyState ==STATE_FILL)
            {
                if (selectEngId == -1)
                {
                    PlaySound(0);
                }
                else if (selectEngId == 0)
                {
                    PlaySound(selectEngId + 1);
                }
                else if (selectEngId == 1)
                {
                    PlaySound(selectEngId + 1);
                }
            }
            else if (StudyState == STATE_SPELL)
            {
                Global.UserStatus.UseShortKey = 1;
                PlaySound(0);
            }
            else if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
        }else if(bName == "right")
        {
            // In the show and explain states Right means "no" or "wrong" and Left means "yes" or
            // "right"; in STATE_PASS both move on.
            if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
            else if (StudyState == STATE_SHOW)
            {
                Global.UserStatus.UseShortKey = 1;
                OnNoClick();
            }else if(StudyState == STATE_EXPLAIN)
            {
                Global.UserStatus.UseShortKey = 1;
                OnWrongClick();
            }
        }else if(bName == "left")
        {
            if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();//不点按钮的情况下 快捷方式 用户体验优化
            }
            else if (StudyState == STATE_SHOW)
            {
                Global.UserStatus.UseShortKey = 1;
                OnYesClick();
            }
            else if (StudyState == STATE_EXPLAIN)
            {
                Global.UserStatus.UseShortKey = 1;
                OnRightClick();
            }
        }
    }

    /// <summary>
    /// The word is recorded as right, but it joins the completed list only once WordSort judges it
    /// remembered. This moves straight to the next word without the pass screen.
    /// </summary>
    void OnRightClick()
    {
        OnClick("r");

        WordSort.SetResult(AppData.CurrentWord.WordId, true);

        if(WordSort.IsWordRemember(AppData.CurrentWord.WordId))
        {
            Global.User.CurrentLesson.CompleteWordList.Add(AppData.CurrentWord.WordId);
            Global.AddConverWord(AppData.CurrentWord.WordId);
        }

        StatePoint();
    }

    /// <summary>
    /// Wrong answers always go through STATE_PASS, so the word and its explanation are shown before
    /// moving on.
    /// </summary>
    void OnWrongClick()
    {
        OnClick("w");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    void OnPassClick()
    {
        OnClick("p");
        StatePoint();
    }

    /// <summary>
    /// Used on timeout and by the reveal shortcuts. Three wrong typed answers go through SpellWrong
    /// instead.
    /// </summary>
    void OnSpellClick()
    {
        OnClick("c");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    /// <summary>
    /// Toggles the word's focus mark, and the sprite shows the new state. A nonzero WordDelFocus
    /// result is logged as an error; a WordFocus result of 1 means the mark was already there.
    /// </summary>
    void OnFocusClick()
    {
        OnClick("focus");
        if(Global.User.CurrentLesson.IsWordFocus(AppData.CurrentWord.WordId))
        {
            bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focus");
            int f = Global.User.CurrentLesson.WordDelFocus(AppData.CurrentWord.WordId);
            if (f != 0)
            {
                Global.Error("WordDelFocus wordId" +AppData.CurrentWord.WordId+"Error!");
            }
        }
        else
        {
            bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focused");
            int f = Global.User.CurrentLesson.WordFocus(AppData.CurrentWord.WordId);
            if (f == 1)
            {
                Global.Log("WordFocus wordId" + AppData.CurrentWord.WordId + " already Added!");
            }
        }
    }

    /// <summary>
    /// Like OnRightClick, but it ends on the pass screen. In the blue box a remembered word also
    /// counts toward today's mastered words.
    /// </summary>
    void SpellRight()
    {
        OnClick("s");

        WordSort.SetResult(AppData.CurrentWord.WordId, true);

        if (WordSort.IsWordRemember(AppData.CurrentWord.WordId))
        {
            Global.User.CurrentLesson.CompleteWordList.Add(AppData.CurrentWord.WordId);
            Global.AddConverWord(AppData.CurrentWord.WordId);

            if (Global.User.CurrentBoxId == Global.BLUEBOX)
            {
                Global.User.TodayCompleteWord++; //掌握的单词加1
            }
        }

        StatePass();

        
    }

    void SpellWrong()
    {
        OnClick("e");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    void HideAll()
    {
        Global.Log("Func HideAll");

        pPoint.SetActive(false);

        pAnima.SetActive(false);

        tSec.gameObject.SetActive(false);

        pShow.SetActive(false);

        tExplain.gameObject.SetActive(false);
        pExplain.SetActive(false);

        pPass.SetActive(false);
        pSpell.SetActive(false);

        bBack.gameObject.SetActive(false);

        ShowpMem(false);

        bInfo.gameObject.SetActive(false);


        pWord.SetActive(false);

        pMain.SetActive(false);

        pEnd.SetActive(false);

        pBoard.SetActive(false);

        tWord.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reached when WordSort runs out of words. After the first pass through the white box, the
    /// lesson is saved and continued without a stop. Every other case shows the summary with only
    /// the back button.
    /// </summary>
    void StateEnd()
    {
        Global.Log("Func StateEnd");
        StudyState = STATE_END;

        HideAll();

        if (Global.User.CurrentBoxId == Global.WHITEBOX&&Global.User.CurrentLesson.StudyLoop == 0)
        {
            // 学完生词本 上传数据
            modalWaitting.Show("正在保存数据，请稍候...");
            // The animation and any pending request are stopped before saving, so nothing changes
            // state while SaveLesson runs.
            StopAllCoroutines();
            StartCoroutine(SaveLesson(1));
        }
        else
        {
            pEnd.SetActive(true);

            // Seconds become minutes, so 2400 s shows as 40.0.
            float todayStudy = Global.User.TodayStudySec / 60.0f;
            float todayValid = Global.User.TodayValidSec / 60.0f;

            float totalStudy = Global.User.TotalStudySec / 60.0f;
            float totalValid = Global.User.TotalValidSec / 60.0f;

            int todayCompleteWord = Global.User.TodayCompleteWord;
            int totalCompleteWord = Global.User.TotalCompleteWord;



            float todaySpeed = 0;
            if (Global.User.TodayStudySec != 0)
            {
                todaySpeed = 60.0f * Global.User.TodayConvertWord / Global.User.TodayStudySec;
            }
            float totalSpeed = 0;
            if (Global.User.TotalStudySec != 0)
            {
                totalSpeed = 60.0f * Global.User.TotalConvertWord / Global.User.TotalStudySec;
            }
            float todayAttention = 0;
            if (Global.User.TodayStudySec != 0)
            {
                // Attention is valid time as a percentage of study time: 1800 valid seconds out of
                // 2400 gives 75.0. The zero checks avoid dividing by zero on a fresh day.
                todayAttention = 100.0f * Global.User.TodayValidSec / Global.User.TodayStudySec;
            }
            float totalAttention = 0;
            if (Global.User.TotalStudySec != 0)
            {
                totalAttention = 100.0f * Global.User.TotalValidSec / Global.User.TotalStudySec;
            }

            tEndTip.text = "您今日学习时间为" + Math.Round(todayStudy, 1).ToString()
                + "分\n您今日有效学习时间为" + Math.Round(todayValid, 1).ToString()
                + "分\n您今日掌握单词为" + todayCompleteWord.ToString()
                + "个\n您今日专注度为" + (Math.Round(todayAttention, 1).ToString())
                + "\n-----\n您总计学习时间为" + Math.Round(totalStudy, 1).ToString()
                + "分\n您总计有效学习时间为" + Math.Round(totalValid, 1).ToString()
                + "分\n您总计掌握单词为" + totalCompleteWord.ToString()
                + "个\n您总计专注度为" + Math.Round(totalAttention, 1).ToString()
                + "\n";

            bEndBack.gameObject.SetActive(true);
            tEndBack.gameObject.SetActive(true);
            bContinue.gameObject.SetActive(false);
            tContinue.gameObject.SetActive(false);
           
        }
    }

    /// <summary>
    /// Reports the mnemonic used for the word just finished. SelectMemId is cleared whether or not
    /// the call succeeds.
    /// </summary>
    IEnumerator AddMem()
    {
        JSONStr jsonStr = new JSONStr();

        jsonStr.Add("act", "add");
        jsonStr.Add("id", Global.User.UserId.ToString());
        jsonStr.Add("pwd", Global.User.PassWord);
        jsonStr.Add("mem_id", SelectMemId.ToString());

        string url = Global.Server + "wordmem.php";
        Global.Log("Wordmem:" + url);
        WWW www = AppData.POST(url, jsonStr);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }
        else
        {
            Global.Log("Wordmem adduse ret: " + www.text.Trim());

            JSONNode AddMemJson = JSON.Parse(www.text.Trim());

            int error = AddMemJson["error"].AsInt;
        }

        SelectMemId = 0;

    }

    /// <summary>
    /// Saves day statistics, total statistics and the lesson record, in that order, then reloads
    /// the book's lesson records from the server. Each request is awaited. Errors are only logged,
    /// and the sequence carries on. isComplete 1 moves the lesson to its next box. isBack 1 returns
    /// to "main"; otherwise study continues in the yellow box.
    /// </summary>
    IEnumerator SaveLesson(int isComplete,int isBack=0)
    {
        Global.Log("SaveLesson: " + isComplete);

        WWW www = Global.SaveUserDayStatistic(1);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }

        Global.Log("SaveUserDayStatistic return - " + www.text);
        JSONNode SaveJson = JSON.Parse(www.text.Trim());

        // A reply that is not JSON parses to null and is treated as error -1.
        int error = SaveJson == null ? -1 : SaveJson["error"].AsInt;
        if (error != 0)
        {
            Global.Log("SaveUserDayStatistic error - " + www.text.Trim());
        }

        www = Global.SaveUserTotalStatistic();
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }

        SaveJson = JSON.Parse(www.text.Trim());

        error = SaveJson == null ? -1 : SaveJson["error"].AsInt;
        if (error != 0)
        {
            Global.Log("SaveUserTotalStatistic error - " + www.text.Trim());
        }

        if (isComplete == 1)
        {
            // SetLessonComplete rewrites BoxId, so the old box is read first for the record.
            int preBoxId = Global.User.CurrentLesson.BoxId; // Complete前先备份BoxId

            SetLessonComplete(Global.User.CurrentLesson);
            www = Global.SaveLessonRecord(1, preBoxId);
        }
        else
        {
            www = Global.SaveLessonRecord(0, 0);
        }
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }

        Global.Log("SaveLessonRecord return - " + www.text);

        JSONNode SaveLessonJson = JSON.Parse(www.text.Trim());

        error = SaveLessonJson == null ? -1 : SaveLessonJson["error"].AsInt;

        AppData.LessonInBox.Clear();
        string url = Global.Server + "userstudy.php";

        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "load");
        jsonStr.Add("id", Global.User.UserId.ToString());
        jsonStr.Add("pwd", Global.User.PassWord);
        jsonStr.Add("book", Global.User.CurrentBookId.ToString());
        Global.Log("LoadBookRecord:" + url);

        www = AppData.POST(url, jsonStr);

        yield return www;
        Global.Log("LoadBookRecord return" + www.text.Trim());

        int ret = Global.LoadBookRecord(www.text);

        AppData.SortLessonInBox();

        AppData.SetLessonAbleStudy();
        // 返回主界面
        if (isBack == 1)
        {
            if (isComplete == 1)
            {
                Global.User.CurrentLesson = null;
                Global.User.CurrentBoxId = Global.INITBOX; //防止返回home后进入Todaystudy
            }

            SceneManager.LoadScene("main");
            yield break;
        }

        // 继续当前课时
        Global.User.CurrentBoxId = Global.YELLOWBOX;

        AppData.StudyWordList.Clear();
        if (Global.User.CurrentLesson == null)
        {
            Global.Error("CurrentLesson is null!");
            yield break;
        }

        // The study list is rebuilt from the lesson's words that are not yet complete.
        foreach (AppData.LessonInfo.TinyWordInfo ws in Global.User.CurrentLesson.WordList)
        {
            if (!Global.User.CurrentLesson.IsWordComplete(ws.WordId))
            {
                AppData.StudyWordList.Add(ws.WordId);
            }
        }

        Global.User.CurrentLesson.BoxId = Global.User.CurrentBoxId = Global.YELLOWBOX;
        // An empty WordQueue, as SetLessonComplete leaves it, makes WordSort build a fresh order;
        // a stored queue is resumed.
        if (Global.User.CurrentLesson.WordQueue != string.Empty)
        {
            WordSort.InitWord(Global.User.CurrentLesson, false, Global.User.TrueMemoryEngine);
        }
        else
        {
            WordSort.InitWord(Global.User.CurrentLesson, true, Global.User.TrueMemoryEngine);
        }

        Global.Log("CurrentBoxId " + Global.User.CurrentBoxId + " -> Global.User.CurrentLesson.BoxId:" + Global.User.CurrentLesson.BoxId);
        pEnd.SetActive(true);

        float todayStudy = Global.User.TodayStudySec / 60.0f;
        float todayValid = Global.User.TodayValidSec / 60.0f;

        float totalStudy = Global.User.TotalStudySec / 60.0f;
        float totalValid = Global.User.TotalValidSec / 60.0f;

        int todayCompleteWord = Global.User.TodayCompleteWord;
        int totalCompleteWord = Global.User.TotalCompleteWord;



        float todaySpeed = 0;
        if (Global.User.TodayStudySec != 0)
        {
            todaySpeed = 60.0f * Global.User.TodayConvertWord / Global.User.TodayStudySec;
        }
        float totalSpeed = 0;
        if (Global.User.TotalStudySec != 0)
        {
            totalSpeed = 60.0f * Global.User.TotalConvertWord / Global.User.TotalStudySec;
        }
        float todayAttention = 0;
        if (Global.User.TodayStudySec != 0)
        {
            todayAttention = 100.0f * Global.User.TodayValidSec / Global.User.TodayStudySec;
        }
        float totalAttention = 0;
        if (Global.User.TotalStudySec != 0)
        {
            totalAttention = 100.0f * Global.User.TotalValidSec / Global.User.TotalStudySec;
        }

        tEndTip.text = "您今日学习时间为" + Math.Round(todayStudy, 1).ToString() 
            + "分\n您今日有效学习时间为" +Math.Round(todayValid,1).ToString() 
            + "分\n您今日掌握单词为" + todayCompleteWord.ToString() 
            + "个\n您今日专注度为" + (Math.Round(todayAttention, 1).ToString())
            +"\n-----\n您总计学习时间为" + Math.Round(totalStudy,1).ToString() 
            + "分\n您总计有效学习时间为" + Math.Round(totalValid,1).ToString() 
            + "分\n您总计掌握单词为" + totalCompleteWord.ToString() 
            + "个\n您总计专注度为" + Math.Round(totalAttention,1).ToString()
            +"\n";


        // On the continue screen the back button is hidden. Continue runs StatePoint on the words
        // just initialised for the yellow box.
        bEndBack.gameObject.SetActive(false);
        tEndBack.gameObject.SetActive(false);
        bContinue.gameObject.SetActive(true);
        tContinue.gameObject.SetActive(true);
        modalWaitting.ClosePanel();
    }


    //完成课时后更新课时所在的记忆盒
    void SetLessonComplete(AppData.LessonInfo lessonInfo)
    {
        // Moves a finished lesson to its next memory box and clears its queue and completed words.
        // In the first pass, follow books cycle white/init/all → yellow → green → blue → purple →
        // yellow, and quick books skip yellow. Once looping, or at any time for quick books, green
        // skips blue when the lesson has no difficult or focus words. A looping follow book with
        // none of these also skips yellow. A BoxId not listed stays as it is.
        lessonInfo.WordQueue = string.Empty;

        if (lessonInfo.StudyLoop == 0) //初学阶段
        {
            if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW) // 固定学习单词书
            {
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX; // 完成本课任何状态的学习 直接进入记忆C复习
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX; // 进入记忆D复习
                        break;
                    case Global.GREENBOX:
                        lessonInfo.BoxId = Global.BLUEBOX; // 进入记忆E测试
                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX; // 进入记忆F复习
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX; // 进入记忆C复习
                        break;
                }
            }
            else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK) // 自动学习词书
            {
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        lessonInfo.BoxId = Global.GREENBOX; // 进入记忆D复习
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX; // 进入记忆D复习
                        break;
                    case Global.GREENBOX:
                        if (lessonInfo.DifficultVocabulary.Count == 0 && lessonInfo.FocusList.Count == 0)
                        {
                            lessonInfo.BoxId = Global.PURPLEBOX; // 没有难词、重点词汇的话 进入记忆F复习
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.BLUEBOX; // 进入记忆E测试
                        }

                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX; // 进入记忆F复习
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX; // 进入记忆C复习
                        break;
                }
            }
        }
        else//循环阶段
        {
            if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW) // 固定学习单词书
            {
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        //类似初学阶段，只是如果没有难词、重点词汇的话 跳转至记忆D复习
                        if (lessonInfo.DifficultVocabulary.Count == 0 && lessonInfo.FocusList.Count == 0)
                            lessonInfo.BoxId = Global.GREENBOX;
                        else
                            lessonInfo.BoxId = Global.YELLOWBOX; // 否则跟初学阶段相同
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX; // 进入记忆D复习
                        break;
                    case Global.GREENBOX:
                        if (lessonInfo.DifficultVocabulary.Count == 0 && lessonInfo.FocusList.Count == 0)
                        {
                            lessonInfo.BoxId = Global.PURPLEBOX; // 没有难词、重点词汇的话 进入记忆F复习
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.BLUEBOX; // 进入记忆E测试
                        }

                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX; // 进入记忆F复习
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX; // 进入记忆C复习
                        break;
                }
            }
            else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK) // 自动学习词书
            {
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        lessonInfo.BoxId = Global.GREENBOX; // 进入记忆D复习
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX; // 进入记忆D复习
                        break;
                    case Global.GREENBOX:
                        if (lessonInfo.DifficultVocabulary.Count == 0 && lessonInfo.FocusList.Count == 0)
                        {
                            lessonInfo.BoxId = Global.PURPLEBOX; // 没有难词、重点词汇的话 进入记忆F复习
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.BLUEBOX; // 进入记忆E测试
                        }

                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX; // 进入记忆F复习
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX; // 进入记忆C复习
                        break;
                }
            }
        }

        lessonInfo.CompleteWordList.Clear(); // 记忆CDEF所要的单词清空重置
    }


    /// <summary>
    /// Returns 1 with CurrentWord set. It returns 0 when WordSort has no more words or the id has
    /// no word data, and either case ends the session in StatePoint.
    /// </summary>
    int GetNextWord()
    {
        int WordId = WordSort.GetNextWord();

        if (WordId == 0)
        {
            Global.Log("WordSort.GetNextWord - 0 ,process end!!!");
            return 0;
        }

        AppData.CurrentWord = AppData.GetWordById(WordId, 0);

        if (AppData.CurrentWord == null)
        {
            Global.Error("CurrentWordId Error!!!!  GetWordById()  can't find wordid " + WordId + " in lessonid " + Global.User.CurrentLesson.LessonId + " bookid " + Global.User.CurrentBookId);
            return 0;
        }

        Global.Log("GetNextWord - " + AppData.CurrentWord.Word);

        return 1;
    }

    /// <summary>
    /// Called when the animation ends or on a key press during it. Stopping AddWordAnima here is
    /// what cuts the animation short.
    /// </summary>
    void StateShow()
    {
        Global.Log("Func StateShow");
        StudyState = STATE_SHOW;
        PlaySound(0);

        tWord.gameObject.SetActive(false);

        if (AppData.CurrentWord.Word.Length > 12) //长度大于12使用小一点的字体
        {
            tWord.fontSize = 47;
        }
        else
        {
            tWord.fontSize = 60;
        }

        if (AppData.CurrentWord.Explain.Length > 28) //长度大于28使用小一点的字体
        {
            tExplain.fontSize = 25;
        }
        else
        {
            tExplain.fontSize = 32;
        }

        // This line-count check runs after the length check and sets tExplain's size in every
        // branch, so the line count decides. Example: four '\r'-separated lines give 25.
        if (AppData.CurrentWord.Explain.Split('\r').Length >= 5)//显示大于等于5行使用小的字体
        {
            tExplain.fontSize = 17;
        }
        else if (AppData.CurrentWord.Explain.Split('\r').Length >= 4) //显示大于等于4行使用小点的字体
        {
            tExplain.fontSize = 25;
        }
        else
        {
            tExplain.fontSize = 32;
        }

        StopCoroutine("AddWordAnima");

        pWord.SetActive(true);
        pShow.SetActive(true);

        // CheckRemain counts this down once a second; at zero the word moves to STATE_PASS.
        RemainSec = Global.TIME_TO_SHOW;
        tSec.text = RemainSec.ToString();

        tSec.gameObject.SetActive(true);
    }



    /// <summary>
    /// Shows the next queued assistant action, if any, and fills in %nickname% and %title%. The
    /// user name is used when no nickname is set.
    /// </summary>
    void ShowAssistant()
    {
        if (Global.User.EnableAssistant == 0)
        {
            return;
        }

        SpriteAct.SpriteEvent sa = SpriteAct.GetAct();
        if(sa != null)
        {
            sA.SetActive(true);
            sA.GetComponent<Animator>().Play(sa.ActionName);

            string nickName = string.Empty;
            if (Global.User.NickName == string.Empty)
            {
                nickName = Global.User.UserName;
            }
            else
            {
                nickName = Global.User.NickName;
            }
            tTalk.text = sa.Words.Replace("%nickname%", nickName).Replace("%title%" , Global.User.Title);

        }
    }

    /// <summary>
    /// Runs once per study second. ValidCountSec counts seconds since the last click. Reaching
    /// ASSISTANT_BREAK_TIME pauses the timer, clears the loop counters and asks the user to resume.
    /// </summary>
    void CheckTime()
    {
        Global.UserStatus.BackTimerSec++;

        Global.UserStatus.BackTimerValidSec++;

        ValidCountSec++;

        if (ValidCountSec >= Global.UserStatus.ASSISTANT_BREAK_TIME)
        {
            Global.UserStatus.BackTimerStatus = Global.UserStatus.BACK_TIMER_PAUSE;

            Global.UserStatus.AssistantTotalTimesInLoop = 0;
            Global.UserStatus.AssistantErrorTimesInLoop = 0;
            Global.UserStatus.AssistantYesNoTimesInLoop = 0;

            // 长时间不操作助手说明
            if (Global.UserStatus.AssistantBreakTimes == 0)
            {
                // The four break messages rotate, one for each pause.
                SpriteAct.AddEvent("Break1", SpriteAct.COLOR_BLACK); //长时间不操作
                Global.UserStatus.AssistantBreakTimes = 1;
            }
            else if (Global.UserStatus.AssistantBreakTimes == 1)
            {
                SpriteAct.AddEvent("Break2", SpriteAct.COLOR_BLACK); //长时间不操作
                Global.UserStatus.AssistantBreakTimes = 2;
            }
            else if (Global.UserStatus.AssistantBreakTimes == 2)
            {
                SpriteAct.AddEvent("Break3", SpriteAct.COLOR_BLACK); //长时间不操作
                Global.UserStatus.AssistantBreakTimes = 3;
            }
            else if (Global.UserStatus.AssistantBreakTimes == 3)
            {
                SpriteAct.AddEvent("Break4", SpriteAct.COLOR_BLACK); //长时间不操作
                Global.UserStatus.AssistantBreakTimes = 0;
            }

            modalPanel.ChoiceOne("您长时间没有操作，计时暂停", "确定", GoOnStudy);

        }
        else
        {

            // Every ASSISTANT_VALID_LOOP seconds the loop is judged. Fewer clicks than
            // ASSISTANT_LOOP_CLICK queue a tired message; otherwise an error ratio above
            // ASSISTANT_LOOP_ERROR_PERCENT queues a short-rest message. The counters restart
            // either way.
            if (Global.UserStatus.BackTimerValidSec >= Global.UserStatus.ASSISTANT_VALID_LOOP)
            {
                Global.UserStatus.BackTimerValidSec = 0;

                // 如果计数大于15，且错误次数达到60%，助手进行提示
                // 但是这里并未进行暂停
                if (Global.UserStatus.AssistantTotalTimesInLoop < Global.UserStatus.ASSISTANT_LOOP_CLICK)
                {
                    if (Global.UserStatus.AssistantTiredTimes == 0)
                    {
                        SpriteAct.AddEvent("Tired1", SpriteAct.COLOR_BLACK); //长时间不休息
                        Global.UserStatus.AssistantTiredTimes = 1;
                    }
                    else if (Global.UserStatus.AssistantTiredTimes == 1)
                    {
                        SpriteAct.AddEvent("Tired2", SpriteAct.COLOR_BLACK); //长时间不休息
                        Global.UserStatus.AssistantTiredTimes = 2;
                    }
                    else if (Global.UserStatus.AssistantTiredTimes == 2)
                    {
                        SpriteAct.AddEvent("Tired3", SpriteAct.COLOR_BLACK); //长时间不休息
                        Global.UserStatus.AssistantTiredTimes = 3;
                    }
                    else if (Global.UserStatus.AssistantTiredTimes == 3)
                    {
                        SpriteAct.AddEvent("Tired4", SpriteAct.COLOR_BLACK); //长时间不休息
                        Global.UserStatus.AssistantTiredTimes = 0;
                    }
                }
                else
                {
                    if ((double)Global.UserStatus.AssistantErrorTimesInLoop / (double)Global.UserStatus.AssistantTotalTimesInLoop > Global.UserStatus.ASSISTANT_LOOP_ERROR_PERCENT)
                    {
                        //太累就休息会吧
                        if (Global.UserStatus.AssistantTiredShortTimes == 0)
                        {
                            SpriteAct.AddEvent("TiredShort1", SpriteAct.COLOR_BLACK); //长时间不休息
                            Global.UserStatus.AssistantTiredShortTimes = 1;
                        }
                        else if (Global.UserStatus.AssistantTiredShortTimes == 1)
                        {
                            SpriteAct.AddEvent("TiredShort2", SpriteAct.COLOR_BLACK); //长时间不休息
                            Global.UserStatus.AssistantTiredShortTimes = 2;
                        }
                        else if (Global.UserStatus.AssistantTiredShortTimes == 2)
                        {
                            SpriteAct.AddEvent("TiredShort3", SpriteAct.COLOR_BLACK); //长时间不休息
                            Global.UserStatus.AssistantTiredShortTimes = 0;
                        }

                    }


                }

                Global.UserStatus.AssistantTotalTimesInLoop = 0;
                Global.UserStatus.AssistantErrorTimesInLoop = 0;
                Global.UserStatus.AssistantYesNoTimesInLoop = 0;

            }

            // The assistant acts every ASSISTANT_ACTION_TIME seconds of BackTimerSec.
            if (Global.UserStatus.BackTimerSec % Global.UserStatus.ASSISTANT_ACTION_TIME == 0)
            {
                ShowAssistant();
            }

            // Each study-hard level fires once, when today's valid seconds pass its threshold,
            // moving from 0 to 3. The early return keeps a second message from being queued in the
            // same second.
            if (Global.UserStatus.AssistantStudyHardMode == 0)
            {
                if (Global.User.TodayValidSec >= Global.UserStatus.ASSISTANT_FIRST_REST)
                {
                    SpriteAct.AddEvent("StudyHard30", SpriteAct.COLOR_BLACK); //长时间学习
                    Global.UserStatus.AssistantStudyHardMode++;
                    return;
                }
            }
            else if (Global.UserStatus.AssistantStudyHardMode == 1)
            {
                if (Global.User.TodayValidSec >= Global.UserStatus.ASSISTANT_SECOND_REST)
                {
                    SpriteAct.AddEvent("StudyHard60", SpriteAct.COLOR_BLACK); //长时间学习
                    Global.UserStatus.AssistantStudyHardMode++;
                    return;
                }
            }
            else if (Global.UserStatus.AssistantStudyHardMode == 2)
            {
                if (Global.User.TodayValidSec >= Global.UserStatus.ASSISTANT_THIRD_REST)
                {
                    SpriteAct.AddEvent("StudyHard120", SpriteAct.COLOR_BLACK); //长时间学习
                    Global.UserStatus.AssistantStudyHardMode++;
                    return;
                }
            }

            // The too-many-errors message fires only once.
            if (Global.UserStatus.AssistantErrorToMany == 0)
            {
                if (Global.UserStatus.AssistantTotalErrorTimes >= Global.UserStatus.ASSISTANT_TOTAL_ERROR)
                {
                    SpriteAct.AddEvent("StudyHard500", SpriteAct.COLOR_BLACK);
                    Global.UserStatus.AssistantErrorToMany = 1;
                }
            }

        }
    }


    void FixedUpdate()
    {
        // While the idle check has paused the timer, neither the per-second counters nor the
        // countdown advance. Only Start and GoOnStudy set the status back to valid.
        if(Global.UserStatus.BackTimerStatus == Global.UserStatus.BACK_TIMER_PAUSE)
        {
            return;
        }

        // Each fixed step adds 20 ms, which matches a fixed timestep of 0.02 s. After 50 steps the
        // counter reaches 1000 and one study second is processed. With any other timestep setting,
        // this "second" stretches or shrinks to match.
        tmpMilliSec += 20;
        if (tmpMilliSec >= 1000)
        {
            // Resetting to zero instead of subtracting 1000 loses nothing, because the counter
            // starts at 0 and grows in steps of 20, so it lands exactly on 1000.
            tmpMilliSec = 0;

            CheckTime();

            CheckRemain();

        }
    }

    /// <summary>
    /// Acts only on the step that reaches zero; a countdown already at zero does nothing. Timing
    /// out counts as a failed spelling in the typing states and moves STATE_SHOW to STATE_PASS.
    /// Other states ignore it.
    /// </summary>
    void CheckRemain()
    {
        if (RemainSec == 0)
        {
            return;
        }

        RemainSec--;
        tSec.text = RemainSec.ToString();

        if (RemainSec == 0)
        {
            if (StudyState == STATE_SPELL || StudyState == STATE_FILL || StudyState ==STATE_GUESS)
            {
                OnSpellClick(); //拼写超时 当成错误
            }
            else if (StudyState == STATE_SHOW)
            {
                StatePass();
            }
        }
    }

    /// <summary>
    /// Clearing ValidCountSec here restarts the idle period from the moment of resuming.
    /// </summary>
    void GoOnStudy()
    {
        modalPanel.ClosePanel();
        Global.UserStatus.BackTimerStatus = Global.UserStatus.BACK_TIMER_VALID;
        ValidCountSec = 0;
    }

    /// <summary>
    /// In the white box tWord stays hidden, because pWord already shows the built letters. Example
    /// sentences are shown with their [ ] marks removed. Chn must have at least as many entries as
    /// Eng.
    /// </summary>
    void ShowWord()
    {
        if (Global.User.CurrentBoxId == Global.WHITEBOX)
        {
            //不显示
        }
        else
        {
            tWord.text = AppData.CurrentWord.Word;

            tWord.gameObject.SetActive(true);

            if (AppData.CurrentWord.Word.Length > 12) //长度大于12使用小一点的字体
            {
                tWord.fontSize = 47;
            }

            else
            {
                tWord.fontSize = 60;
            }

            if (AppData.CurrentWord.Explain.Length > 28) //长度大于28使用小一点的字体
            {
                tExplain.fontSize = 25;
            }
            else
            {
                tExplain.fontSize = 32;
            }

            if (AppData.CurrentWord.Explain.Split('\r').Length >= 5)//显示大于等于5行使用小的字体
            {
                tExplain.fontSize = 17;
            }
            else if (AppData.CurrentWord.Explain.Split('\r').Length >= 4) //显示大于等于4行使用小点的字体
            {
                tExplain.fontSize = 25;
            }
            else
            {
                tExplain.fontSize = 32;
            }

        }
        tSen1.text = string.Empty;
        tSen2.text = string.Empty;

        bSpeak1.gameObject.SetActive(false);
        bSpeak2.gameObject.SetActive(false);
        if (AppData.CurrentWord.Eng.Count >= 2)
        {
            tSen2.text = AppData.CurrentWord.Chn[1].Replace("[", string.Empty).Replace("]", string.Empty) + "\n" + AppData.CurrentWord.Eng[1].Replace("[", string.Empty).Replace("]", string.Empty);
            bSpeak2.gameObject.SetActive(true);
        }
        if (AppData.CurrentWord.Eng.Count >= 1)
        {
            tSen1.text = AppData.CurrentWord.Chn[0].Replace("[", string.Empty).Replace("]", string.Empty) + "\n" + AppData.CurrentWord.Eng[0].Replace("[", string.Empty).Replace("]", string.Empty);
            bSpeak1.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// White box words are measured by their summed piece widths, because tWord is hidden there. UK
    /// IPA is preferred; with neither, tIpa stays empty.
    /// </summary>
    void SetIpaExplain()
    {
        float wordWidth = 0;
        if (Global.User.CurrentBoxId == Global.WHITEBOX)
        {
            foreach (float wd in WList)
            {
                wordWidth += wd;
            }
        }
        else
        {
            wordWidth = tWord.preferredWidth;
        }

        // The IPA goes right of the word's centre by half its width plus 230, so a word 200 units
        // wide puts it at x 330.
        tIpa.GetComponent<RectTransform>().anchoredPosition = new Vector2(230 + wordWidth / 2, 100);
        tIpa.text = string.Empty;
        if (AppData.CurrentWord.Ipauk != string.Empty)
        {
            tIpa.text = "[" + AppData.CurrentWord.Ipauk + "]";
        }
        else if (AppData.CurrentWord.Ipaus != string.Empty)
        {
            tIpa.text = "[" + AppData.CurrentWord.Ipaus + "]";
        }




        tExplain.text = string.Empty;
        tExplain.text += AppData.CurrentWord.Explain;
        tExplain.gameObject.SetActive(true);
    }

    void StateExplain()
    {
        Global.Log("Func StateExplain");
        StudyState = STATE_EXPLAIN;

        StopCoroutine("AddWordAnima");

        ShowWord();

        tSec.gameObject.SetActive(false);

        pShow.SetActive(false);

        bBack.gameObject.SetActive(true);

        ShowpMem(true);

        bInfo.gameObject.SetActive(true);

        pExplain.SetActive(true);

        pMain.SetActive(true);

        pBoard.SetActive(false);

        SetIpaExplain();

    }

    void StatePass()
    {
        Global.Log("Func StatePass");
        StudyState = STATE_PASS;


        tSec.gameObject.SetActive(false);
        StopCoroutine("AddWordAnima");

        ShowWord();


        pSpell.SetActive(false);

        pShow.SetActive(false);
        pExplain.SetActive(false);
        pPass.SetActive(true);

        tSpell.gameObject.SetActive(false);
        bBack.gameObject.SetActive(true);

        ShowpMem(true);

        bInfo.gameObject.SetActive(true);

        pMain.SetActive(true);

        pBoard.SetActive(false);


        SetIpaExplain();
    }

    void StateSpell()
    {
        Global.Log("Func StateSpell");
        StudyState = STATE_SPELL;

        StopCoroutine("AddWordAnima");

        SetWord();

        // The word is spoken in spelling mode; guessing stays silent until the answer is revealed.
        PlaySound(0); //播放声音

        pSpell.SetActive(true);

        RemainSec = Global.TIME_TO_SPELL;
        // Words longer than 7 characters always get 50 seconds, in place of the configured time.
        if (AppData.CurrentWord.Word.Length > 7)
        {
            RemainSec = 50;
        }

        tSec.text = RemainSec.ToString();

        tSec.gameObject.SetActive(true);

        tExplain.gameObject.SetActive(true);
        tWord.gameObject.SetActive(true);

        pBoard.SetActive(true);
    }

    void StateGuess()
    {
        Global.Log("Func StateGuess");
        StudyState = STATE_GUESS;

        StopCoroutine("AddWordAnima");

        SetWord();

        pSpell.SetActive(true);

        RemainSec = Global.TIME_TO_GUESS;

        if (AppData.CurrentWord.Word.Length > 7)
        {
            RemainSec = 50;
        }

        tSec.text = RemainSec.ToString();

        tSec.gameObject.SetActive(true);

        tExplain.gameObject.SetActive(true);
        tWord.gameObject.SetActive(true);

        pBoard.SetActive(true);
    }

    void StateFill()
    {
        Global.Log("Func StateFill");
        StudyState = STATE_FILL;

        StopCoroutine("AddWordAnima");

        SetWord();

        // This goes through OnClick so that the sound follows the selectEngId just set by SetWord.
        OnClick("soundword");

        pSpell.SetActive(true);

        RemainSec = Global.TIME_TO_FILL;
        if (AppData.CurrentWord.Word.Length > 7)
        {
            RemainSec = 50;
        }

        tSec.text = RemainSec.ToString();

        tSec.gameObject.SetActive(true);

        tExplain.gameObject.SetActive(true);
        tWord.gameObject.SetActive(true);

        pBoard.SetActive(true);

    }

    /// <summary>
    /// Builds the blank template for the current state and records the answer in originContent and
    /// the template in fillContent. Typing and backspace compare against these two. Non-letters are
    /// always shown.
    /// </summary>
    void SetWord()
    {
        if (StudyState == STATE_SPELL)
        {
            tWord.text = string.Empty;
            tSpell.text = "请正确拼写单词";
            tSpell.gameObject.SetActive(true);

            if (AppData.CurrentWord.Word.Length > 12)
            {
                tWord.fontSize = 47;
            }
            else
            {
                tWord.fontSize = 60;
            }
            if (AppData.CurrentWord.Explain.Length > 28) //长度大于28使用小一点的字体
            {
                tExplain.fontSize = 17;
            }
            else
            {
                tExplain.fontSize = 32;
            }

            // A single-character word is shown as a single blank.
            if (AppData.CurrentWord.Word.Length == 1)
            {
                tWord.text = "_";
            }else if(Global.User.CurrentBoxId == Global.YELLOWBOX)
            {

                // The yellow box hides one run of consecutive letters. stepnum is how many to
                // hide, and maxnum bounds the random start, since Random.Range excludes its upper
                // bound. Example: "planet" (6) gives stepnum 3 and maxnum 4, so the start is 0–3;
                // a start of 2 yields "pl___t". A 2-letter word gets maxnum 1, so the start is 0
                // and both letters are hidden.
                int stepnum = 0;
                int maxnum = 0;
                if (AppData.CurrentWord.Word.Length<4)
                {
                    stepnum = 2;
                    maxnum = AppData.CurrentWord.Word.Length - 1;
                }else if(AppData.CurrentWord.Word.Length >= 4 && AppData.CurrentWord.Word.Length < 8)
                {
                    stepnum = 3;
                    maxnum = AppData.CurrentWord.Word.Length - 2;
                }
                else
                {
                    stepnum = 4;
                    maxnum = AppData.CurrentWord.Word.Length - 3;
                }
                int i = UnityEngine.Random.Range(0,maxnum);
                int j = 0;
                for (int f = 0; f < AppData.CurrentWord.Word.Length; f++)
                {
                    if(IsLetter(AppData.CurrentWord.Word[f].ToString()))
                    {
                        // f counts every character, not just letters, so the start is a character
                        // position. Non-letters inside the run stay visible and do not use up
                        // stepnum. For a word of plain letters, maxnum keeps the start early
                        // enough that stepnum letters always follow it.
                        if (f >= i && j < stepnum)
                        {
                            tWord.text = tWord.text + "_";
                            j++;
                        }
                        else
                        {
                            tWord.text = tWord.text + AppData.CurrentWord.Word[f];
                        }
                    }
                    else
                    {
                        tWord.text = tWord.text + AppData.CurrentWord.Word[f];
                    }
                }
            }
            else
            {
                // Other boxes show the first character and blank every later letter.
                for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)  //首字母显示 其余字母为空格
                {
                    if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                    {
                        if (i == 0)
                        {
                            tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                        }
                        else
                        {
                            tWord.text = tWord.text + "_";
                        }
                    }
                    else
                    {
                        tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                    }
                }
            }
            
            
            SetIpaExplain();

            originContent = AppData.CurrentWord.Word;

            fillContent = tWord.text;

            currentIndexOfSen = 0;
            fillErrorTimes = 0;//拼写错误次数

        }
        else if (StudyState == STATE_GUESS)
        {
            tWord.text = string.Empty;
            tSpell.text = "请正确拼写单词";
            tSpell.gameObject.SetActive(true);
            if (AppData.CurrentWord.Word.Length > 12)
            {
                tWord.fontSize = 47;
            }
            else
            {
                tWord.fontSize = 60;
            }
            if (AppData.CurrentWord.Explain.Length > 28) //长度大于28使用小一点的字体
            {
                tExplain.fontSize = 17;
            }
            else
            {
                tExplain.fontSize = 32;
            }

            if (AppData.CurrentWord.Word.Length == 1)
            {
                tWord.text = "_";
            }
            else
            {
                for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)  //每个字母都为空格
                {
                    if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                    {
                        tWord.text = tWord.text + "_";
                    }
                    else
                    {
                        tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                    }
                }
            }
            

            SetIpaExplain();

            originContent = AppData.CurrentWord.Word;

            fillContent = tWord.text;

            currentIndexOfSen = 0;
            fillErrorTimes = 0;//拼写错误次数

        }else if(StudyState == STATE_FILL)
        {
            fillInMode = 1;
            tExplain.text = string.Empty;
            tWord.text = string.Empty;
            tSpell.text = "请正确补全句子里的空白.";

            tSpell.gameObject.SetActive(true);


            fillErrorTimes = 0;//拼写错误次数
            senStartIndex.Clear();
            senEndIndex.Clear();
            // Fill mode takes the first example sentence that either carries [ ] marks (mode 2) or
            // contains the word itself (mode 3). Anything that throws while the template is built
            // drops back to mode 1, which spells the bare word.
            try
            {
                // 中括号显示中间使用_代替字母
                for (int i = 0; i < AppData.CurrentWord.Eng.Count; i++)
                {
                    // Bracket positions are taken from the raw sentence, so they index selectEng
                    // as stored, brackets included. The two lists are cleared only once, before
                    // this loop.
                    GetIndexOfSen(senStartIndex, AppData.CurrentWord.Eng[i], '[');
                    GetIndexOfSen(senEndIndex, AppData.CurrentWord.Eng[i], ']');

                    if (senStartIndex.Count > 0)
                    {
                        selectChn = AppData.CurrentWord.Chn[i];
                        selectEng = AppData.CurrentWord.Eng[i];
                        selectEngId = i;
                        fillInMode = 2; //例句里挖了空
                        break;
                    }

                    //例句中直接包含单词的
                    string lsen = AppData.CurrentWord.Eng[i].ToLower();
                    // The mode 3 search ignores case, runs on the sentence with brackets removed,
                    // and uses only the first occurrence. Example: the word "run" in "We run
                    // daily" gives start 3 and end 5, shown as "We ___ daily".
                    int wIndex = lsen.Replace("[", string.Empty).Replace("]", string.Empty).IndexOf(AppData.CurrentWord.Word.ToLower());

                    if (wIndex != -1)
                    {
                        senStartIndex.Add(wIndex);
                        senEndIndex.Add(wIndex + AppData.CurrentWord.Word.Length - 1);
                        selectChn = (AppData.CurrentWord.Chn[i].Replace("[", string.Empty).Replace("]", string.Empty));
                        selectEng = (AppData.CurrentWord.Eng[i].Replace("[", string.Empty).Replace("]", string.Empty));
                        selectEngId = i;
                        fillInMode = 3; //单词直接替换
                        break;
                    }
                }

                // A negative result (nested, stray or unclosed brackets) falls back to mode 1. In
                // mode 3 selectEng has its brackets stripped, so the check only matters for mode
                // 2.
                if (CheckSenBracket(selectEng) < 0)
                {
                    fillInMode = 1;
                }

                if (fillInMode == 2)
                {
                    currentIndexOfSen = 0;
                    // This rebuilds the sentence: it copies text up to each '[', skips the '[',
                    // blanks letters up to the ']', then skips the ']'. Example: "I [like] it",
                    // with brackets at 2 and 7, becomes "I ____ it". Punctuation inside the
                    // brackets stays visible.
                    for (int i = 0; i < senStartIndex.Count; i++)
                    {
                        while (currentIndexOfSen < senStartIndex[i])
                        {
                            tWord.text += selectEng[currentIndexOfSen];
                            currentIndexOfSen++;
                        }
                        currentIndexOfSen++;
                        while (currentIndexOfSen < senEndIndex[i])
                        {
                            if (IsLetter(selectEng[currentIndexOfSen].ToString()))
                            {
                                tWord.text += "_";
                            }
                            else
                            {
                                tWord.text = tWord.text + selectEng[currentIndexOfSen];
                            }
                            currentIndexOfSen++;
                        }
                        currentIndexOfSen++;
                    }
                    while (currentIndexOfSen < selectEng.Length)
                    {
                        tWord.text += selectEng[currentIndexOfSen];
                        currentIndexOfSen++;
                    }
                    tExplain.text = selectChn;
                    // Sentences of 120 characters or more switch both texts to the small size of
                    // 17.
                    if (tWord.text.Length >= 120)
                    {
                        tWord.fontSize = 17;
                        tExplain.fontSize = 17;
                    }
                    else
                    {
                        tWord.fontSize = 32;
                        tExplain.fontSize = 32;
                    }

                    // The answer is the sentence without brackets. It has the same length as the
                    // blanked display, which the per-character backspace walk relies on.
                    originContent = selectEng.Replace("[", string.Empty).Replace("]", string.Empty);

                    fillContent = tWord.text;

                    currentIndexOfSen = 0;

                }else if(fillInMode == 3)
                {

                    for (int i = 0; i < selectEng.Length; i++)
                    {
                        if (IsLetter(selectEng[i].ToString()))
                        {
                            if (i >= senStartIndex[0] && i <= senEndIndex[0])
                            {
                                tWord.text = tWord.text + "_";
                            }
                            else
                            {
                                tWord.text += selectEng[i];
                            }
                        }
                        else
                        {
                            tWord.text = tWord.text + selectEng[i];
                        }
                    }

                    tExplain.text = selectChn;
                    if (tWord.text.Length >= 120)
                    {
                        tWord.fontSize = 17;
                        tExplain.fontSize = 17;
                    }
                    else
                    {
                        tWord.fontSize = 32;
                        tExplain.fontSize = 32;
                    }

                    originContent = selectEng;

                    fillContent = tWord.text;

                    currentIndexOfSen = 0;
                }
            }
            catch (Exception ex)
            {
                Global.Error("SetWord" + ex);
                fillInMode = 1;
            }

            if (fillInMode == 1)
            {
                tWord.text = string.Empty;
                if (AppData.CurrentWord.Word.Length > 12)
                {
                    tWord.fontSize = 47;
                }
                else
                {
                    tWord.fontSize = 60;
                }
                if (AppData.CurrentWord.Explain.Length > 28) //长度大于28使用小一点的字体
                {
                    tExplain.fontSize = 17;
                }
                else
                {
                    tExplain.fontSize = 32;
                }

                if (AppData.CurrentWord.Word.Length == 1)
                {
                    tWord.text = "_";
                }
                else
                {
                    for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)  //首字母显示 其余字母为空格
                    {
                        if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                        {
                            if (i == 0)
                            {
                                tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                            }
                            else
                            {
                                tWord.text = tWord.text + "_";
                            }
                        }
                        else
                        {
                            tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                        }
                    }
                }
                SetIpaExplain();

                originContent = AppData.CurrentWord.Word;

                fillContent = tWord.text;

                currentIndexOfSen = 0;
                fillErrorTimes = 0;//拼写错误次数
                // A selectEngId of -1 makes "soundword" and Space play the word audio, because no
                // sentence was chosen.
                selectEngId = -1;
            }
        }
    }

    void OnKeyClick(int ki)
    {
        if (StudyState == STATE_SPELL || StudyState == STATE_GUESS || StudyState == STATE_FILL)
        {
            

            if (97 <= ki && ki <= 122)
            {
                if (keySound)
                {
                    KeyDownAudio.Play();
                }

                // The typed letter goes into the first '_', while the loop counts how many blanks
                // existed before this key. blankCount is 1 only when this letter filled the last
                // blank, which is the moment the whole answer is checked. When no blanks are left,
                // the key changes nothing.
                int blankCount = 0;
                currentIndexOfSen = 0;
                while (currentIndexOfSen < tWord.text.Length)
                {
                    if (tWord.text[currentIndexOfSen] == '_')
                    {
                        blankCount++;
                        if (blankCount == 1)
                        {
                            tWord.text = tWord.text.Substring(0, currentIndexOfSen) + (char)ki + tWord.text.Substring(currentIndexOfSen + 1, tWord.text.Length - currentIndexOfSen - 1);

                        }
                    }
                    currentIndexOfSen++;
                }

                if (blankCount == 1)
                {

                    // The comparison against the full expected text ignores case. In the sentence
                    // modes that text is the whole sentence without brackets, and the visible
                    // characters match it because they were copied from it.
                    if (tWord.text.ToLower() == originContent.ToLower())
                    {
                        if (StudyState == STATE_GUESS)
                        {
                            PlaySound(0);
                        }
                        tPass.text = "拼写正确";
                        SpellRight(); //判断是否完成拼写
                    }
                    else
                    {
                        fillErrorTimes++;
                        // The first two wrong attempts restore the blank template, wiping every
                        // letter typed so far. The third shows the bare word, even in the sentence
                        // modes, and records the word as failed. SetWord resets the count for each
                        // new word.
                        if (fillErrorTimes == 1)
                        {
                            tWord.text = fillContent;
                            tSpell.text = "错误一次,请正确拼写";
                        }
                        else if (fillErrorTimes == 2)
                        {
                            tWord.text = fillContent;
                            tSpell.text = "错误两次,请正确拼写";
                        }
                        else if (fillErrorTimes == 3)
                        {
                            tWord.text = AppData.CurrentWord.Word;
                            
                            if (StudyState == STATE_GUESS)
                            {
                                PlaySound(0);
                            }
                            tPass.text = "三次拼写错误";
                            SpellWrong();
                            return;
                        }
                    }
                }
            }
        }
    }



    // Update is called once per frame
    void Update()
    {
        // While a mnemonic panel is open, no key is handled here, so text typed into iMemU never
        // reaches the spelling logic.
        if(ShowMemWin == 1)
        {
            return;
        }
        // Only one key is handled per frame, and the named keys are tested before inputString.
        // Backspace and Return also appear in Input.inputString, so testing them first keeps them
        // out of the letter path. Input.anyKey stays true while a key is held, but the first
        // "anykey" changes StudyState, so it is sent once.
        if (StudyState == STATE_ANIMA)
        {
            if (Input.anyKey) //任意键
            {
                OnClick("anykey");
            }
        }else if (Input.GetKeyDown(KeyCode.UpArrow))//方向键 上
        {
            OnClick("up");
        }else if(Input.GetKeyDown(KeyCode.DownArrow)) //方向键 下
        {
            OnClick("down");
        }else if(Input.GetKeyDown(KeyCode.RightArrow)) //方向键 右
        {
            OnClick("right");
        }else if(Input.GetKeyDown(KeyCode.LeftArrow)) //方向键 左
        {
            OnClick("left");
        }else if(Input.GetKeyDown(KeyCode.Alpha1)) // 数字键1
        {
            OnClick("alpha1");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2)) // 数字键2
        {
            OnClick("alpha2");
        }else if(Input.GetKeyDown(KeyCode.Space))//空格
        {
            OnClick("space");
        }else if(Input.GetKeyDown(KeyCode.Return))
        {
            OnClick("return");
        }else if(Input.GetKeyDown(KeyCode.Backspace))
        {
            OnClick("backspace");
        }   
        else if (Input.inputString != string.Empty) //拼写敲击键盘
        {
            // Space arrives as "k " with code 32, which lies outside a–z, so OnKeyClick ignores
            // it.
            OnClick("k" + Input.inputString);
        }

    }

    /// <summary>
    /// Yes records no result yet; the explain screen asks for right or wrong next.
    /// </summary>
    void OnYesClick()
    {
        OnClick("y");
        StateExplain();
    }

    /// <summary>
    /// No counts as not remembered and shows the answer.
    /// </summary>
    void OnNoClick()
    {
        OnClick("n");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    void OnMemClick()
    {
        OnClick("mem");
        if (isMemUp == 1)
        {
            aMem.Play("study_pmem_down");
            isMemUp = 0;
            tMem.text = "选择助记法";
        }
        else
        {
            aMem.Play("study_pmem_up");
            isMemUp = 1;
            tMem.text = "隐藏助记法";
        }
    }

    void OnBoardClick()
    {
        OnClick("board");
        if(isBoardUp == 1)
        {
            aBoard.Play("study_pboard_down");
            isBoardUp = 0;
            tBoard.text = "虚拟键盘";
        }else
        {
            aBoard.Play("study_pboard_up");
            isBoardUp = 1;
            tBoard.text = "隐藏键盘";
        }
    }

    void OnKeySoundClick()
    {
        if (!keySound)
        {
            keySound = true;
            bKeySound.GetComponentInChildren<Text>().text = "按键音：开";
        }
        else
        {
            keySound = false;
            bKeySound.GetComponentInChildren<Text>().text = "按键音：关";
        }

    }

    /// <summary>
    /// Saves without completing the lesson, then returns to the main scene. The running animation
    /// and pending requests are stopped first.
    /// </summary>
    void OnBackClick()
    {
        modalWaitting.Show("正在保存数据，请稍候...");
        StopAllCoroutines();
        StartCoroutine(SaveLesson(0,1));
    }

    /// <summary>
    /// Does nothing when mnemonics are disabled. A raised panel is snapped back to (0, 27) instead
    /// of animated, so each screen starts with it lowered.
    /// </summary>
    void ShowpMem(bool show)
    {
        if (Global.User.EnableMem == 0)
        {
            return;
        }
        pMemShow.SetActive(show);
        if(show)
        {
            pMem.gameObject.SetActive(true);
            if (isMemUp == 1)
            {
                pMem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 27);
                isMemUp = 0;
                tMem.text = "选择助记法";

            }
        }else
        {
            pMem.gameObject.SetActive(false);
            if (isMemUp == 1)
            {
                pMem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 27);
                isMemUp = 0;
                tMem.text = "选择助记法";

            }
        }
    }

    void OnInfoClick()
    {
        OnClick("info");
        pInfo.SetActive(true);
    }

    void OnInfoBackClick()
    {
        OnClick("infoback");
        pInfo.SetActive(false);
    }

    void OnEndBackClick()
    {
        modalWaitting.Show("正在保存数据，请稍候...");
        StopAllCoroutines();
        StartCoroutine(SaveLesson(1, 1));
    }

    void OnContinueClick()
    {
        StatePoint();
    }

    /// <summary>
    /// Entry point for each new word. A mnemonic chosen for the previous word is reported first;
    /// then the next word is loaded, or the session ends.
    /// </summary>
    void StatePoint()
    {
        Global.Log("Func StatePoint");
        StudyState = STATE_POINT;

        if (UserClickMemType != 0)
        {
            StartCoroutine("AddMem");
        }
        UserClickMemType = 0;

        if (GetNextWord() == 0)
        {
            StateEnd();
            return;
        }


        

        HideAll();
        tPass.text = "请仔细记忆这个单词";
        if (Global.User.CurrentLesson.IsWordFocus(AppData.CurrentWord.WordId))
        {
            bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focused");
        }
        else
        {
            bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focus");
        }


        SetMem();


        tExplain.text = string.Empty;
        string word = AppData.CurrentWord.Word;

        UseDivide = 0;
        // Only the white box builds letter pieces. A divide that equals the lower-cased word, a
        // word containing a space, or a divide that fails to parse is drawn letter by letter.
        if (Global.User.CurrentBoxId == Global.WHITEBOX) //生词本分割词
        {
            if (Global.User.EnableDivide == 0)
            {
                //从头到尾加载字
                AddWord(word);
            }
            else
            {
                // 从已经加载的拼写中查找
                AppData.WordIdInfo wdInfo = AppData.FindDivideInWordIdList(word);
                if (wdInfo != null)
                {
                    if(wdInfo.Word.IndexOf(" ")!=-1) //如果拼写中带空格则直接加载word
                    {
                        AddWord(word);
                    }else if(wdInfo.Divide == word.ToLower()) //如果拼写分割中word的分割为word本身，也显示word
                    {
                        AddWord(word);
                    }
                    else if (GenDivide(wdInfo.Divide) == 0)
                    {
                        UseDivide = 1;
                        AddWord(word);
                    }
                    else
                    {
                        AddWord(word);
                    }
                }
                else
                {
                    AddWord(word);
                }
            }
        }
        // Started by name so that the state methods can stop it by name.
        StartCoroutine("AddWordAnima");
    }


    /// <summary>
    /// A UseMemId of 0 picks a mnemonic by priority, -1 means the user's own mnemonic, and any
    /// other value selects the mnemonic with that id. The four type texts are then filled, and each
    /// stays empty where the word has no mnemonic of that type.
    /// </summary>
    void SetMem()
    {
        if (Global.User.EnableMem == 0)
        {
            return;
        }
        Global.Log("SetMem  useMemId - " + AppData.CurrentWord.UseMemId);

        if (AppData.CurrentWord.UseMemId == 0)
        {
            SetMemByType(0); // 查找合适的助记法并选择
        }
        else if (AppData.CurrentWord.UseMemId == -1)
        {
            SetMemByType(Global.MEM_USER);
            ClickMemButton(Global.MEM_USER);
        }
        else
        {
            foreach (AppData.Mnemonic mnemonic in AppData.CurrentWord.MemList)
            {
                if (mnemonic.Id == AppData.CurrentWord.UseMemId)
                {
                    SetMemByType(mnemonic.MemType);
                    ClickMemButton(mnemonic.MemType);
                }
            }
        }

        AppData.Mnemonic memTmp;
        memTmp = GetMemByType(Global.MEM_MORPHEME);
        if (memTmp != null && memTmp.Context != string.Empty)
        {
            tMemM.text = memTmp.Context;
        }else
        {
            tMemM.text = string.Empty;
        }

        memTmp = GetMemByType(Global.MEM_HOMOPHONIC);
        if (memTmp != null && memTmp.Context != string.Empty)
        {
            tMemH.text = memTmp.Context;
        }
        else
        {
            tMemH.text = string.Empty;
        }

        memTmp = GetMemByType(Global.MEM_CODING);
        if (memTmp != null && memTmp.Context != string.Empty)
        {
            tMemC.text = memTmp.Context;
        }
        else
        {
            tMemC.text = string.Empty;
        }

        memTmp = GetMemByType(Global.MEM_ANALOGY);
        if (memTmp != null && memTmp.Context != string.Empty)
        {
            tMemA.text = memTmp.Context;
        }
        else
        {
            tMemA.text = string.Empty;
        }
    }

    //根据助记法类型显示助记内容 未指定类型时按优先级选择
    void SetMemByType(int memType)
    {
        // For the four fixed types, the mnemonic found also becomes CurrentWord.UseMemId.
        Global.Log("Mem nums :" + AppData.CurrentWord.MemList.Count);
        if (memType == Global.MEM_MORPHEME)
        {
            AppData.Mnemonic memTmp = GetMemByType(Global.MEM_MORPHEME);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "词素法:";
                tMemTip.text = memTmp.Context;
                return;
            }
        }
        else if (memType == Global.MEM_HOMOPHONIC)
        {
            AppData.Mnemonic memTmp = GetMemByType(Global.MEM_HOMOPHONIC);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "谐音法:";
                tMemTip.text = memTmp.Context;
                return;
            }
        }
        else if (memType == Global.MEM_CODING)
        {
            AppData.Mnemonic memTmp = GetMemByType(Global.MEM_CODING);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "联想法:";
                tMemTip.text = memTmp.Context;
                return;
            }
        }
        else if (memType == Global.MEM_ANALOGY)
        {
            AppData.Mnemonic memTmp = GetMemByType(Global.MEM_ANALOGY);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "类比法:";
                tMemTip.text = memTmp.Context;
                return;
            }
        }
        else if(memType == Global.MEM_NET)
        {
            // For network mnemonics OnMemItemClick has already set UseMemId, so this only looks it
            // up.
            if(AppData.CurrentWord.UseMemId != 0)
            {
                foreach (AppData.Mnemonic mnemonic in AppData.CurrentWord.MemList)
                {
                    if (AppData.CurrentWord.UseMemId == mnemonic.Id)
                    {
                        tMemTitle.text = "网友记忆法:";
                        tMemTip.text = mnemonic.Context;
                        return;
                    }
                }
            }
        }
        else if (memType == Global.MEM_USER)
        {
            // The first mnemonic written by this user is shown, whatever its type.
            foreach (AppData.Mnemonic mnemonic in AppData.CurrentWord.MemList)
            {
                if (mnemonic.UserId == Global.User.UserId)
                {
                    tMemTitle.text = "我的记忆法:";
                    tMemTip.text = mnemonic.Context;
                    return;
                }
            }
        }
        else if (memType == 0)
        {
            // 没有指定助记法类型，则按照优先级进行选择
            //词素法 -》 类比法 -》 联想法 -》 谐音法
            AppData.Mnemonic memTmp = GetMemByType(Global.MEM_MORPHEME);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "词素法:";
                tMemTip.text = memTmp.Context;
                ClickMemButton(Global.MEM_MORPHEME);

                return;

            }
            memTmp = GetMemByType(Global.MEM_ANALOGY);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "类比法:";
                tMemTip.text = memTmp.Context;
                ClickMemButton(Global.MEM_ANALOGY);

                return;
            }
            memTmp = GetMemByType(Global.MEM_CODING);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "联想法:";
                tMemTip.text = memTmp.Context;
                ClickMemButton(Global.MEM_CODING);

                return;
            }

            memTmp = GetMemByType(Global.MEM_HOMOPHONIC);
            if (memTmp != null)
            {
                AppData.CurrentWord.UseMemId = memTmp.Id;
                tMemTitle.text = "谐音法:";
                tMemTip.text = memTmp.Context;
                ClickMemButton(Global.MEM_HOMOPHONIC);

                return;
            }
        }

        // Reached when the requested type has no entry.
        tMemTitle.text = "暂无:";
        tMemTip.text = "暂无";
    }

    /// <summary>
    /// Re-enables the previous type's button and disables the new one, so the disabled button marks
    /// the current choice. The network and user buttons stay clickable so their panels can be
    /// reopened.
    /// </summary>
    void ClickMemButton(int memType)
    {
        NoClickMemButton(CurrentMemButtonType);
        CurrentMemButtonType = memType;
        switch (memType)
        {
            case Global.MEM_ANALOGY:
                bMemA.interactable = false;
                break;
            case Global.MEM_CODING:
                bMemC.interactable = false;
                break;
            case Global.MEM_HOMOPHONIC:
                bMemH.interactable = false;
                break;
            case Global.MEM_MORPHEME:
                bMemM.interactable = false;
                break;
            case Global.MEM_NET:
                break;
            case Global.MEM_USER:
                break;
        }
    }

    /// <summary>
    /// Picks the analogy mnemonic, counts one more use locally and keeps its id for AddMem at the
    /// next word. With none, SelectMemId is 0.
    /// </summary>
    void OnMemAClick()
    {
        OnClick("mema");
        Global.Log("OnMemAClick");
        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }

        AppData.Mnemonic memTmp;
        memTmp = GetMemByType(Global.MEM_ANALOGY);
        if (memTmp != null)
        {
            AppData.CurrentWord.UseMemId = memTmp.Id;
            memTmp.Used++;
        }
        ClickMemButton(Global.MEM_ANALOGY);
        SetMemByType(Global.MEM_ANALOGY);
        UserClickMemType = Global.MEM_ANALOGY;
        SelectMemId = memTmp == null ? 0 : memTmp.Id;
    }

    void OnMemCClick()
    {
        OnClick("memc");
        Global.Log("OnMemCClick");
        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }
        AppData.Mnemonic memTmp;
        memTmp = GetMemByType(Global.MEM_CODING);
        if (memTmp != null)
        {
            AppData.CurrentWord.UseMemId = memTmp.Id;
            memTmp.Used++;
        }
        ClickMemButton(Global.MEM_CODING);
        SetMemByType(Global.MEM_CODING);
        UserClickMemType = Global.MEM_CODING;
        SelectMemId = memTmp == null ? 0 : memTmp.Id;
    }

    void OnMemHClick()
    {
        OnClick("memh");
        Global.Log("OnMemHClick");
        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }
        AppData.Mnemonic memTmp;
        memTmp = GetMemByType(Global.MEM_HOMOPHONIC);
        if (memTmp != null)
        {
            AppData.CurrentWord.UseMemId = memTmp.Id;
            memTmp.Used++;
        }
        ClickMemButton(Global.MEM_HOMOPHONIC);
        SetMemByType(Global.MEM_HOMOPHONIC);
        UserClickMemType = Global.MEM_HOMOPHONIC;
        SelectMemId = memTmp == null ? 0 : memTmp.Id;
    }

    void OnMemMClick()
    {
        OnClick("memm");
        Global.Log("OnMemMClick");
        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }
        AppData.Mnemonic memTmp;
        memTmp = GetMemByType(Global.MEM_MORPHEME);
        if (memTmp != null)
        {
            AppData.CurrentWord.UseMemId = memTmp.Id;
            memTmp.Used++;
        }
        ClickMemButton(Global.MEM_MORPHEME);
        SetMemByType(Global.MEM_MORPHEME);
        UserClickMemType = Global.MEM_MORPHEME;
        SelectMemId = memTmp == null ? 0 : memTmp.Id;
    }

    /// <summary>
    /// Opens the network panel, listing shared mnemonics plus this user's own of network type. Old
    /// list items are destroyed first. An empty list disables the Use button, which OnNUseClick
    /// relies on.
    /// </summary>
    void OnMemNClick()
    {
        OnClick("memn");

        ShowMemWin = 1;

        pMemShowN.SetActive(true);

        Global.Log("OnMemNClick - " + AppData.CurrentWord.WordId + " - " + AppData.CurrentWord.Word);

        MemNList.Clear();
        GameObject[] items = GameObject.FindGameObjectsWithTag("MemItem");
        Global.Log("OnMemNClick destroy : " + items.Length);
        foreach (GameObject go in items)
        {
            Destroy(go);
        }
        int index = 0;

        for (int i = 0; i < AppData.CurrentWord.MemList.Count; i++)
        {

            if (AppData.CurrentWord.MemList[i].IsShared || AppData.CurrentWord.MemList[i].UserId == Global.User.UserId)
            {
                if (AppData.CurrentWord.MemList[i].MemType == Global.MEM_NET)
                {
                    MemNList.Add(AppData.CurrentWord.MemList[i]);

                    AddItemToMemN(index, AppData.CurrentWord.MemList[i]);

                    index++;
                }
            }
        }

        Global.Log("MemNList.Count" + MemNList.Count);

        if (MemNList.Count == 0)
        {
            bNUse.interactable = false;
        }
        else
        {
            bNUse.interactable = true;
            OnMemItemClick(0);
            SelectMemIndexInList = 0;
        }
    }

    /// <summary>
    /// Items are stacked 90 units apart. isOn is set before the listener is attached, so building
    /// the list does not fire OnMemItemClick. index is this call's own parameter, so each item
    /// reports its own position.
    /// </summary>
    void AddItemToMemN(int index, AppData.Mnemonic mem)
    {
        GameObject item = Instantiate(Resources.Load<GameObject>("MemItem"));
        Text[] textList = item.GetComponentsInChildren<Text>();

        textList[0].text = "贡献者: " + mem.UserName;
        textList[1].text = "采纳数: " + mem.Used.ToString();
        textList[2].text = mem.Context;

        item.GetComponent<RectTransform>().position = new Vector3(0, index * (-90), 0);
        item.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        item.GetComponent<RectTransform>().SetParent(vMem.transform.GetComponent<RectTransform>(), false);
        var toItem = item.GetComponent<Toggle>();
        if (index == 0)
        {
            toItem.isOn = true;
        }
        else
        {
            toItem.isOn = false;
        }
        toItem.onValueChanged.AddListener((a) =>
        {
            if (toItem.isOn)
            {
                OnMemItemClick(index);
            }
        });
        toItem.group = tgMem;


    }

    void OnMemItemClick(int index)
    {
        OnClick("memn");
        AppData.CurrentWord.UseMemId = MemNList[index].Id;
        SelectMemIndexInList = index;
    }

    /// <summary>
    /// MemNList must not be empty; the Use button is disabled when it is.
    /// </summary>
    void OnNUseClick()
    {
        OnClick("memn");
        MemNList[SelectMemIndexInList].Used++;
        ClickMemButton(Global.MEM_NET);
        if (Global.FirstNetMem == 0)
        {
            Global.FirstNetMem = 1;
        }
        SetMemByType(Global.MEM_NET);
        ShowMemWin = 0;
        pMemShowN.SetActive(false);
        UserClickMemType = Global.MEM_NET;
        SelectMemId = MemNList[SelectMemIndexInList].Id;
    }

    void OnNCloseClick()
    {
        OnClick("memn");
        ShowMemWin = 0;
        pMemShowN.SetActive(false);
    }


    /// <summary>
    /// Loads this user's mnemonic into the editor if one exists; a new one defaults to shared.
    /// </summary>
    void OnMemUClick()
    {
        OnClick("memu");
        int find = 0;
        foreach (AppData.Mnemonic mnemonic in AppData.CurrentWord.MemList)
        {
            if (mnemonic.UserId == Global.User.UserId)
            {
                if (mnemonic.IsShared)
                {
                    toMemU.isOn = true;
                }
                else
                {
                    toMemU.isOn = false;
                }
                iMemU.text = mnemonic.Context;
                find = 1;
            }
        }

        if (find == 0)
        {
            iMemU.text = string.Empty;
            toMemU.isOn = true;
        }

        ShowMemWin = 1;
        Global.Log("pMemShowU SetActive");
        pMemShowU.SetActive(true);
    }

    void OnUPostClick()
    {
        // Blank text posts nothing.
        if (iMemU.text.Trim() == string.Empty)
        {
            return;
        }

        StartCoroutine("PostMem");

    }

    void OnUUseClick()
    {
        OnClick("memu");
        if (iMemU.text.Trim() == string.Empty)
        {
            return;
        }

        ClickMemButton(Global.MEM_USER);
        if (Global.FirstUserMem == 0)
        {
            Global.FirstUserMem = 1;
        }
        SetMemByType(Global.MEM_USER);
        ShowMemWin = 0;
        pMemShowU.SetActive(false);
        UserClickMemType = 5;
        AppData.Mnemonic mnemonic = AppData.FindMemPostByCurrentUser();
        SelectMemId = mnemonic == null ? 0 : mnemonic.Id;

    }

    /// <summary>
    /// A first mnemonic is added to the word locally before the server answers, as a network type
    /// with one use. Unchanged text and share flag only add a use and send nothing. The server's
    /// log_id becomes the Id only when error is 0.
    /// </summary>
    IEnumerator PostMem()
    {
        AppData.Mnemonic tmpMem = AppData.FindMemPostByCurrentUser();
        int needPost = 0;

        if (tmpMem == null)
        {
            tmpMem = new AppData.Mnemonic();
            tmpMem.Word = AppData.CurrentWord.Word;
            tmpMem.Context = iMemU.text;
            tmpMem.IsShared = toMemU.isOn;
            tmpMem.UserId = Global.User.UserId;
            tmpMem.Used = 1;
            tmpMem.OldUsed = 1;
            tmpMem.MemType = Global.MEM_NET; //默认为网上共享
            tmpMem.UserName = Global.User.UserName;
            tmpMem.NickName = Global.User.NickName;
            AppData.CurrentWord.MemList.Add(tmpMem);

            needPost = 1;
        }
        else
        {
            if (iMemU.text == tmpMem.Context && toMemU.isOn == tmpMem.IsShared)
            {
                tmpMem.Used++;
            }
            else
            {
                tmpMem.Context = iMemU.text;
                tmpMem.IsShared = toMemU.isOn;
                tmpMem.Used++;

                needPost = 1;
            }
        }

        if (needPost == 1)
        {
            int shared = 0;
            if (tmpMem.IsShared)
            {
                shared = 1;
            }
            string url = Global.Server + "wordmem.php";

            JSONStr jsonStr = new JSONStr();

            jsonStr.Add("act", "post");
            jsonStr.Add("id", Global.User.UserId.ToString());
            jsonStr.Add("pwd", Global.User.PassWord);
            // Word and text are URL-escaped before going into the request.
            jsonStr.Add("word", WWW.EscapeURL(tmpMem.Word));
            jsonStr.Add("context", WWW.EscapeURL(tmpMem.Context));
            jsonStr.Add("is_shared", shared.ToString());
            Global.Log("PostMem :" + url);

            WWW www = AppData.POST(url, jsonStr);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                // On a network error the panel is closed.
                ShowMemWin = 0;
                pMemShowU.SetActive(false);
                yield break;
            }

            Global.Log("PostMem return: " + www.text.Trim());

            if (www.text.Trim() == string.Empty || www.text == null)
            {
                yield break;
            }

            JSONNode PostMemJson = JSON.Parse(www.text.Trim());

            int error = PostMemJson["error"].AsInt;
            if (error == 0)
            {
                tmpMem.Id = PostMemJson["log_id"].AsInt;
            }
            else
            {
                yield break;
            }
        }
    }

    void OnUCloseClick()
    {
        OnClick("memu");
        ShowMemWin = 0;
        pMemShowU.SetActive(false);
    }

    void NoClickMemButton(int memType)
    {
        switch (memType)
        {
            case Global.MEM_ANALOGY:
                bMemA.interactable = true;
                break;
            case Global.MEM_CODING:
                bMemC.interactable = true;
                break;
            case Global.MEM_HOMOPHONIC:
                bMemH.interactable = true;
                break;
            case Global.MEM_MORPHEME:
                bMemM.interactable = true;
                break;
            case Global.MEM_NET:
                bMemN.interactable = true;
                break;
            case Global.MEM_USER:
                bMemU.interactable = true;
                break;
        }
    }

    /// <summary>
    /// Returns the first mnemonic of that type, or null.
    /// </summary>
    AppData.Mnemonic GetMemByType(int memType)
    {
        foreach (AppData.Mnemonic mnemonic in AppData.CurrentWord.MemList)
        {
            if (mnemonic.MemType == memType)
            {
                return mnemonic;
            }
        }
        return null;
    }

    /// <summary>
    /// Parses a divide string into DivideList. Square brackets mark raised pieces (IsUp 1), and
    /// text outside them gives level pieces (IsUp 0). Inside a piece, exactly three slashes carry
    /// an IPA span and commas mark underlines. Returns 0 on success and -1 on any parse error, in
    /// which case StatePoint draws the word letter by letter.
    /// </summary>
    private int GenDivide(string divide)
    {
        try
        {
            Global.Warn("GenDivide : " + divide);
            // 将所有的+变为-
            divide = divide.Replace("+", "-");

            DivideList.Clear();
            string subDivide = string.Empty;
            int isUp = 0;
            for (int i = 0; i < divide.Length; i++)
            {
                if (divide[i].ToString() == "[")
                {
                    // A '[' with nothing pending only raises the next piece. Otherwise the pending
                    // level text is closed off as its own piece first.
                    if (subDivide == string.Empty)
                    {
                        isUp = 1;
                    }
                    else
                    {
                        DivideInfo di = new DivideInfo();
                        di.Divide = subDivide;
                        di.IsUp = isUp;
                        DivideList.Add(di);

                        subDivide = string.Empty;
                        isUp = 1;
                    }
                }
                else if (divide[i].ToString() == "]")
                {
                    DivideInfo di = new DivideInfo();
                    di.Divide = subDivide;
                    di.IsUp = isUp;
                    DivideList.Add(di);
                    subDivide = string.Empty;
                    isUp = 0;
                }
                else
                {
                    subDivide += divide[i];
                }
            }

            // Text after the last ']' becomes a final level piece.
            if (subDivide != string.Empty)
            {
                DivideInfo di = new DivideInfo();
                di.Divide = subDivide;
                di.IsUp = isUp;
                DivideList.Add(di);
            }

            // 以上获得了Divide List

            // 接下来寻找/对,用于音标部分
            // /前面是区间，/后面是音标
            foreach (DivideInfo di in DivideList)
            {
                int slashNum = Regex.Matches(di.Divide, "/").Count;
                string tmpStr = di.Divide;
                if (slashNum == 0)
                {
                    // 什么都不做
                }
                else if (slashNum == 3)
                {
                    // 去掉中间的逗号
                    string singleDivide = di.Divide.Replace(",", string.Empty);

                    // The piece splits into prefix/span/ipa/suffix. Commas were removed first, so
                    // IpaStart and IpaEnd index the final comma-free Divide. Example: "x/ab/yz/c"
                    // gives Ipa "yz", IpaStart 1, IpaEnd 2 and Divide "xabc".
                    string[] sinDis = singleDivide.Split('/');

                    di.Ipa = sinDis[2];

                    di.IpaStart = sinDis[0].Length;


                    di.IpaEnd = sinDis[0].Length + sinDis[1].Length - 1;
                }
                else
                {
                    // Any slash count other than 0 or 3 aborts the whole parse through the catch
                    // below.
                    throw new Exception("Slash num error!");
                }

                if (slashNum == 3)
                {
                    string[] dis = di.Divide.Split('/');
                    // The piece is rebuilt without the IPA text but with its commas, so the
                    // underline pass can still see them.
                    tmpStr = dis[0] + dis[1] + dis[3];
                }
                else
                {
                    // 不变
                }



                // 寻找单划线和双划线
                int j = -1;
                // j is the position of the last non-comma character seen, which is its index in
                // the comma-free Divide. One comma underlines that letter once; two commas
                // underline it twice. Example: "ab,c" gives SingleLine [1], and "ab,,c" gives
                // DoubleLine [1].
                for (int i = 0; i < tmpStr.Length; i++)
                {
                    // ,为前一个字母的单划线，,,为双划线
                    if (tmpStr[i] != ',')
                    {
                        j++;
                        continue;
                    }
                    if (i + 1 < tmpStr.Length)
                    {
                        if (tmpStr[i + 1] == ',')
                        {
                            // 添加为双线
                            Global.Log("Add doubleline " + j);
                            di.DoubleLine.Add(j);
                            i++;
                        }
                        else
                        {
                            //添加为单线
                            Global.Log("Add SingleLine " + j);
                            di.SingleLine.Add(j);
                        }
                    }
                    else
                    {
                        //添加为单线
                        Global.Log("Add doubleline " + j);
                        di.SingleLine.Add(j);
                    }
                }
                // Commas only carry the underline marks, so they are dropped from the shown text.
                di.Divide = tmpStr.Replace(",", string.Empty);
            }

            string s = DivideList.Count.ToString() + ": ";
            foreach (DivideInfo div in DivideList)
            {
                s += div.Divide;
                s += " - " + div.IsUp + ";";
            }
            Global.Warn(s);

            return 0;
        }
        catch (Exception e)
        {
            Global.Error("GenDivide Error" + e);
            return -1;
        }
    }

    private void AddWord(string word)
    {
        try
        {
            WList.Clear();

            List<GameObject> goList = new List<GameObject>();
            pWord.SetActive(true);

            // FindGameObjectsWithTag returns only active objects. pWord is switched on just long
            // enough to find and destroy the previous word's letters, then hidden until a later
            // state shows it.
            GameObject[] items = GameObject.FindGameObjectsWithTag("Char");
            Global.Log("Char items before destroy:" + items.Length);
            foreach (GameObject go in items)
            {
                Destroy(go);
            }
            pWord.SetActive(false);

            float wordWidth = 0;

            if (UseDivide == 0)
            {
                for (int i = 0; i < word.Length; i++)
                {
                    DivideInfo di = new DivideInfo();
                    di.Divide = word[i].ToString();
                    di.IsUp = 0;
                    goList.Add(AddCharacter(i, "Word" + i, di));

                    // A space gets the fixed BLANK_WIDTH; every other character takes the width
                    // its Char object computed.
                    float wd = BLANK_WIDTH;
                    if (word[i].ToString() == " ")
                    {

                    }
                    else
                    {
                        wd = goList[i].GetComponent<RectTransform>().sizeDelta.x;
                    }

                    wordWidth += wd;
                    WList.Add(wd);
                }
            }
            else if (UseDivide == 1)
            {
                for (int i = 0; i < DivideList.Count; i++)
                {
                    goList.Add(AddCharacter(i, "Word" + i, DivideList[i]));
                    float wd = 0;
                    wd += goList[i].GetComponent<RectTransform>().sizeDelta.x;
                    wordWidth += wd;
                    WList.Add(wd);

                }
            }

            Global.Log("word.Length:" + word.Length);
            Global.Log("w:" + wordWidth);
            // Pieces are centred on zero: the cursor starts at minus half the total width and
            // steps half a piece before and after each one. Example: widths 40, 30 and 50 (total
            // 120) give centres -40, -5 and 35.
            float sum = -(wordWidth / 2);
            for (int i = 0; i < goList.Count; i++)
            {
                // Spaces only move the cursor by BLANK_WIDTH; their objects get no position and no
                // parent.
                if (word[i].ToString() == " ")
                {
                    sum += BLANK_WIDTH;
                }
                else
                {
                    sum += WList[i] / 2;
                    if (UseDivide == 0)
                    {
                        goList[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(sum, 0, 0);
                    }
                    else
                    {
                        if (DivideList[i].IsUp == 0)
                        {
                            goList[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(sum, 0, 0);
                        }
                        else
                        {
                            // Raised pieces sit 60 units higher.
                            goList[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(sum, 60, 0);
                        }
                    }

                    goList[i].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    goList[i].GetComponent<RectTransform>().sizeDelta = new Vector2(WList[i], 100);
                    // Parenting with worldPositionStays false keeps the anchored position and
                    // scale just set, now relative to pWord.
                    goList[i].GetComponent<RectTransform>().SetParent(pWord.transform.GetComponent<RectTransform>(), false);

                    sum += WList[i] / 2;
                }
            }
        }
        catch (Exception e)
        {
            Global.Error(e);
        }
    }

    /// <summary>
    /// Builds one piece as a parent object holding one Text per letter, laid out left to right. The
    /// prefab depends on whether the letter lies in the IPA span and on its underline; single wins
    /// if both lists hold the index. The parent's width is the sum of its letter widths, which
    /// AddWord reads back into WList.
    /// </summary>
    GameObject AddCharacter(int index, string name, DivideInfo di)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Char"));
        go.name = name;
        float x = 0;
        float ipaStart = 0;

        for (int j = 0; j < di.Divide.Length; j++)
        {
            int isSingle = 0;
            int isDouble = 0;

            foreach (int l in di.SingleLine)
            {
                if (l == j)
                {
                    isSingle = 1;
                }
            }

            foreach (int l in di.DoubleLine)
            {
                if (l == j)
                {
                    isDouble = 1;
                }
            }

            Text ch = null;

            if (j >= di.IpaStart && j <= di.IpaEnd)
            {
                if (isSingle == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyIpaCharSingleLine"));
                }
                else if (isDouble == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyIpaCharDoubleLine"));
                }
                else
                {
                    ch = Instantiate(Resources.Load<Text>("StudyIpaChar"));
                }
            }
            else
            {
                if (isSingle == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyCharSingleLine"));
                }
                else if (isDouble == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyCharDoubleLine"));
                }
                else
                {
                    ch = Instantiate(Resources.Load<Text>("StudyChar"));
                }
            }

            ch.text = di.Divide[j].ToString();
            // Two extra units per letter keep neighbouring glyphs apart.
            float w = ch.GetComponent<Text>().preferredWidth + 2;
            ch.GetComponent<RectTransform>().sizeDelta = new Vector2(w, 100);
            ch.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
            ch.GetComponent<RectTransform>().SetParent(go.transform.GetComponent<RectTransform>(), false);

            if (j == di.IpaStart)
            {
                ipaStart = x;
            }

            x += w;
        }

        if (di.Ipa != string.Empty)
        {
            Text ch = Instantiate(Resources.Load<Text>("StudyIpa"));
            ch.text = "/" + di.Ipa + "/";
            float w = ch.GetComponent<Text>().preferredWidth + 2;
            ch.GetComponent<RectTransform>().sizeDelta = new Vector2(w, 100);
            // The IPA label starts above the first letter of its span, raised by BLANK_WIDTH.
            ch.GetComponent<RectTransform>().anchoredPosition = new Vector2(ipaStart, BLANK_WIDTH);
            ch.GetComponent<RectTransform>().SetParent(go.transform.GetComponent<RectTransform>(), false);
        }

        go.GetComponent<RectTransform>().sizeDelta = new Vector2(x, 0);

        return go;
    }

    //sid - 0 word - 1 sen1 - 2 sen2
    void PlaySound(int sid)
    {
        // All three voice sources stop first, so at most one plays; a sid other than 0, 1 or 2
        // only silences them. CharacterSource is not touched.
        Global.Log("PlaySound " + sid);
        Sound.Stop(WordSource);
        Sound.Stop(Sen1Source);
        Sound.Stop(Sen2Source);
        if (sid == 0)
        {
            Sound.Play(WordSource);
        }
        else if (sid == 1)
        {

            Sound.Play(Sen1Source);
        }
        else if (sid == 2)
        {
            Sound.Play(Sen2Source);
        }
    }


    /// <summary>
    /// Started by name, so each state method can end it with StopCoroutine("AddWordAnima"); a
    /// coroutine started from a string can be stopped only by that string form. It shows pPoint for
    /// 1.1 s, loads the word and sentence audio, then routes by box.
    /// </summary>
    IEnumerator AddWordAnima()
    {
        string word = AppData.CurrentWord.Word;

        pPoint.SetActive(true);
        yield return new WaitForSeconds(1.1f);
        pPoint.SetActive(false);


        Sound.LoadWord(WordSource, AppData.CurrentWord.Word.ToLower());
        Sound.LoadSen(Sen1Source, AppData.CurrentWord.WordId, 0);
        Sound.LoadSen(Sen2Source, AppData.CurrentWord.WordId, 1);

        // In the white box, the piece-by-piece animation runs only when animation is enabled and a
        // divide was parsed. The yellow, green and blue boxes go straight to spelling, guessing
        // and filling.
        if (Global.User.CurrentBoxId == Global.WHITEBOX)
        {
            if (Global.User.EnableAnima == 0)
            {
                StateShow();
                yield break;
            }
            if (UseDivide == 0)
            {
                StateShow();
                yield break;
            }
        }
        else if (Global.User.CurrentBoxId == Global.YELLOWBOX)
        {
            StateSpell();
            yield break;
        }else if(Global.User.CurrentBoxId == Global.GREENBOX)
        {
            StateGuess();
            yield break;
        }else if(Global.User.CurrentBoxId == Global.BLUEBOX)
        {
            StateFill();
            yield break;
        }

        // Only a white box with a parsed divide, or a box other than these four, reaches this
        // point. An empty WList stops here.
        if (WList.Count == 0)
        {
            yield break;
        }

        pAnima.SetActive(true);
        StudyState = STATE_ANIMA;
        GameObject[] items = GameObject.FindGameObjectsWithTag("CAnima");
        Global.Log("CAnima items before destroy:" + items.Length);
        foreach (GameObject go in items)
        {
            Destroy(go);
        }

        float wordWidth = 0;

        foreach (float wd in WList)
        {
            wordWidth += wd;
        }

        // This uses the same centring as AddWord, so animated pieces land where the static pieces
        // sit.
        float space = -(wordWidth / 2);

        if (UseDivide == 0)
        {
            for (int i = 0; i < word.Length; i++)
            {
                if (word[i].ToString() == " ")
                {
                    space += BLANK_WIDTH;
                }
                else
                {
                    space += WList[i] / 2;
                    DivideInfo di = new DivideInfo();
                    di.Divide = word[i].ToString();
                    di.IsUp = 0;
                    AddCharacterAnima(i, "Anima" + i, di, space, WList[i]);
                    try
                    {
                        // Each letter is spoken as it appears. A sound failure is only logged, so
                        // the animation goes on.
                        Sound.LoadChar(CharacterSource, word[i].ToString().ToLower());
                        Sound.Play(CharacterSource);
                    }
                    catch (Exception ex)
                    {
                        Global.Error("AddWordAnima Audio " + ex);
                    }
                    space += WList[i] / 2;
                    // Pieces appear 0.6 s apart. Any key in STATE_ANIMA leads to StateShow, which
                    // stops this coroutine.
                    yield return new WaitForSeconds(0.6f);
                }
            }
        }
        else if (UseDivide == 1)
        {
            for (int i = 0; i < DivideList.Count; i++)
            {
                space += WList[i] / 2;
                AddCharacterAnima(i, "Anima" + i, DivideList[i], space, WList[i]);
                space += WList[i] / 2;
                yield return new WaitForSeconds(0.6f);
            }
        }

        pAnima.SetActive(false);

        StateShow();
    }

    GameObject AddCharacterAnima(int index, string name, DivideInfo di, float pos, float width)
    {
        GameObject go = null;
        if (di.IsUp == 0)
        {
            go = Instantiate(Resources.Load<GameObject>("CAnima"));
            go.GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 0, 0);
        }
        else if (di.IsUp == 1)
        {
            go = Instantiate(Resources.Load<GameObject>("CAnimaUp"));
            go.GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 60, 0);
        }

        go.name = name;
        float x = 0;
        for (int j = 0; j < di.Divide.Length; j++)
        {
            int isSingle = 0;
            int isDouble = 0;

            foreach (int l in di.SingleLine)
            {
                if (l == j)
                {
                    isSingle = 1;
                }
            }

            foreach (int l in di.DoubleLine)
            {
                if (l == j)
                {
                    isDouble = 1;
                }
            }

            Text ch = null;

            if (j >= di.IpaStart && j <= di.IpaEnd)
            {
                if (isSingle == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyIpaCharSingleLine"));
                }
                else if (isDouble == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyIpaCharDoubleLine"));
                }
                else
                {
                    ch = Instantiate(Resources.Load<Text>("StudyIpaChar"));
                }
            }
            else
            {
                if (isSingle == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyCharSingleLine"));
                }
                else if (isDouble == 1)
                {
                    ch = Instantiate(Resources.Load<Text>("StudyCharDoubleLine"));
                }
                else
                {
                    ch = Instantiate(Resources.Load<Text>("StudyChar"));
                }
            }
            ch.text = di.Divide[j].ToString();
            float w = ch.GetComponent<Text>().preferredWidth + 2;
            ch.GetComponent<RectTransform>().sizeDelta = new Vector2(w, 100);
            ch.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
            ch.GetComponent<RectTransform>().SetParent(go.transform.GetComponent<RectTransform>(), false);
            x += w;
        }

        go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 5, 100);
        go.GetComponent<RectTransform>().SetParent(pAnima.transform.GetComponent<RectTransform>(), false);

        return go;
    }

    /// <summary>
    /// Returns 0 for flat, closed pairs, -1 for a '[' inside another, -2 for a ']' with no '['
    /// open, and -3 for a '[' left open. An empty sentence gives 0.
    /// </summary>
    private int CheckSenBracket(string sen)
    {
        //检查中括号是否匹配
        int inBracket = 0;
        for (int i = 0; i < sen.Length; i++)
        {
            char si = sen[i];
            if (si == '[')
            {
                if (inBracket == 0)
                {
                    inBracket = 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (si == ']')
            {
                if (inBracket == 1)
                {
                    inBracket = 0;
                }
                else
                {
                    return -2;
                }
            }
        }
        if (inBracket == 1)
        {
            return -3;
        }

        return 0;
    }

    //判断是否为字母
    bool IsLetter(string input)
    {
        // True only for one or more ASCII letters. Digits, accented letters, apostrophes, hyphens
        // and the empty string give false, which is why such characters stay visible in blanked
        // words.
        string pattern = @"^[A-Za-z]+$";
        Regex reg = new Regex(pattern);
        return reg.IsMatch(input);
    }

    //获取指定字符的下标
    void GetIndexOfSen(List<int> indexList, string strSen, char charBrack)
    {
        // Appends to indexList without clearing it; callers clear it.
        for (int i = 0; i < strSen.Length; i++)
        {
            if (strSen[i] == charBrack)
            {
                indexList.Add(i);
            }
        }
    }

}
