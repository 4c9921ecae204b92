/*
 * Runs a timed spelling test on words taken from a whole book or from one lesson. Each question
 * shows the word or an example sentence with letters blanked, and the player types the missing
 * letters. Start builds the question list and a flat list of pages: an intro page, then a word
 * page and a result page for each word, then a summary page. LoadCoroutine preloads audio for the
 * first two words and then calls ShowPage, which draws whatever page PageId points to. Update
 * reads keys and advances PageId, and the SecCount coroutine advances it when a timed page runs
 * out. Static counters hold the tally that the summary page shows and that SaveExam posts before
 * the main scene is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using SimpleJSON;

public class examword : MonoBehaviour {
    /// <summary>
    /// One step of the test. PageMode decides how ShowPage and Update treat it. On word pages, Word
    /// is the masked text being filled in, fillContent keeps that masked form so backspace can
    /// restore blanks, and originContent is the full answer. audioSource picks the clip: 0 for the
    /// word, 1 for the first example sentence, 2 for the second.
    /// </summary>
    public class PageInfo {
        public int PageMode;
        public int Sec;
        public int WordId;
        public int audioSource;
        public string Word = String.Empty;
        public string Explain = String.Empty;
        public string originContent = String.Empty;
        public string fillContent = String.Empty;
    }

    public Text tSec;
    public Text tIntro;
    public Text tWord;
    public Text tExplain;
    public Text tCount;
    public GameObject pQuit;

    /// <summary>
    /// TotalExamSec is advanced by FixedUpdate once StartCountExamSec is nonzero. ValidExamSec
    /// counts only countdown ticks spent on word pages.
    /// </summary>
    public int TotalExamSec = 0;
    public int ValidExamSec = 0;
    public int StartCountExamSec = 0;

    public List<PageInfo> PageList = new List<PageInfo>();

    public const int TEST_KIND_BOOK_WORD_NUM = 30;
    public const int TEST_WAIT_SEC = 15;
    public const int TEST_WRONG_CHOICE_NUM = 3;
    public const int SHOW_RESULT_SEC = 3;

    /// <summary>
    /// IsPause is -1 while loading, and Update ignores input in that state. It is 0 while running
    /// and 1 while the quit dialog is shown.
    /// </summary>
    int IsPause;
    int RemainSec;
    int RightAnswer;
    /// <summary>
    /// GenPageInfo fills these with the positions of '[' and ']' in the chosen sentence, or in fill
    /// mode 3 with the start and end of the word match. fillInMode is 1 to mask the word itself, 2
    /// to mask the bracketed parts of a sentence, and 3 to mask the word where it appears inside a
    /// sentence.
    /// </summary>
    List<int> senStartIndex = new List<int>();
    List<int> senEndIndex = new List<int>();
    int fillInMode = 1;
    /// <summary>
    /// Scratch cursor shared by GenPageInfo and the key handling in Update.
    /// </summary>
    int currentIndexOfSen;
    /// <summary>
    /// Gains 20 on each FixedUpdate call, so every 50 calls count as one second.
    /// </summary>
    int tmpMilliSec;
    int PageId;
    int ExamHasSaved = 0;

    public AudioSource WordAudio;
    public AudioSource pageAudio;

    private List<int> AllWordList = new List<int>();
    private List<int> TestWordList = new List<int>();

    /// <summary>
    /// Static, so the values stay after the scene changes. After the reset in GenerateTestWordList,
    /// this class only changes ListenNum and ListenRight. TestWordId indexes TestWordList for the
    /// current question, and ContinuousRight is the current streak of right answers.
    /// </summary>
    public static int WordNum, WordRight, ExplainNum, ExplainRight, ListenNum, ListenRight;
    public static int TestWordId = 0;
    public static int ContinuousRight;

    const int MODE_PRESS = 0;
    const int MODE_WORD = 1;
    const int MODE_RESULT = 2;
    const int MODE_END = 3;

    const int RESULT_RIGHT = 1;
    const int RESULT_WRONG = 2;
    const int RESULT_OUTTIME = 3;
    
    /// <summary>
    /// Both word lists are built before the loading text is shown. IsPause stays -1 until the first
    /// ShowPage call, so keys do nothing while audio is loading.
    /// </summary>
    void Start() {
        Global.Log("StartTest mode:" + AppData.TestKind + ", testlexiconid - " + AppData.TestLexiconId + ", testbookid - " + AppData.TestBookId+", testlessonid - " + AppData.TestLessonId);

        GenerateAllWordList();
        GenerateTestWordList();

        tIntro.gameObject.SetActive(true);
        tIntro.text = "正在加载数据，请稍候....";

        IsPause = -1;
        StartCoroutine("LoadCoroutine");
    }

    /// <summary>
    /// Waits until the first two distinct words have their audio, then resets the timers and
    /// question index, builds every page and shows the intro page. The first ShowPage call starts
    /// loading the remaining audio in the background.
    /// </summary>
    public IEnumerator LoadCoroutine() {
        TotalExamSec = 0;
        ValidExamSec = 0;

        yield return StartCoroutine(LoadExamAudio(TestWordList, true));

        this.PageId = 0;
        TestWordId = 0;
        ExamHasSaved = 0;

        InitPage();
        ShowPage();
    }

    /// <summary>
    /// Always stops pageAudio first. Passing 1 replays whatever clip ShowPage loaded, and any other
    /// value just silences it.
    /// </summary>
    void PlaySound(int sid) {
        Global.Log("PlaySound " + sid);
        Sound.Stop(pageAudio);
        if (sid == 1) {
            Sound.Play(pageAudio);
        }
    }

    /// <summary>
    /// Removes duplicate ids while keeping first-seen order. A preload clears Sound.WordAudioList
    /// and loads distinct positions 0 and 1; a non-preload call loads positions 2 onward and
    /// appends them. Together the two calls cover each word once. Example: the queue [5,7,5,9]
    /// dedupes to [5,7,9], the preload fetches 5 and 7, and the later call fetches 9.
    /// </summary>
    public IEnumerator LoadExamAudio(List<int> TmpQueue, bool isPreload) {
        Global.Log("========LoadExamAudio:" + isPreload);

        List<int> WordIdQueue = new List<int>();
        foreach (var i in TmpQueue) {
            int found = 0;
            foreach (var j in WordIdQueue) {
                if (j == i) {
                    found = 1;
                    break;
                }
            }
            if (found == 0) {
                WordIdQueue.Add(i);
            }
        }

        if (isPreload) {
            Sound.WordAudioList.Clear();
        }
        int index = -1;
        foreach (var i in WordIdQueue) {
            index++;
            if (isPreload) {
                if (index > 1) {
                    break;
                }
            } else {
                if (index < 2) {
                    continue;
                }
            }

            Global.Log("========LoadExamAudio 2 : " + i);
            AppData.WordInfo w = AppData.GetWordById(i, AppData.TestLexiconId);
            Sound.WordAudioInfo wi = new Sound.WordAudioInfo();

            wi.Word = w.Word;
            wi.WordId = w.WordId;
            wi.SenAudioClipList = new List<AudioClip>();

            string url = Sound.GetWordPath(wi.Word);
            wi.WordUrl = url;
            // A word with an empty path is skipped entirely, so neither its sentence clips nor a
            // list entry are added.
            if (url == string.Empty) {
                continue;
            }
            // Each download is awaited before the next one starts, so clips arrive one at a time
            // in queue order.
            WWW www = new WWW(url);

            string logstr = "word : " + url;
            yield return www;
            wi.WordAudioClip = www.GetAudioClip();

            // Fetches at most two sentence clips, for Eng[0] and Eng[1]. Their order in
            // SenAudioClipList matches that sentence order.
            if (w.Eng.Count > 0) {
                url = Sound.GetSenPath(w.WordId, 1, w.Eng[0], AppData.TestLexiconId);
                wi.Sen1Url = url;
                www = new WWW(url);
                logstr += " sen1 : " + url;
                yield return www;
                wi.SenAudioClipList.Add(www.GetAudioClip());
            }

            if (w.Eng.Count > 1) {
                url = Sound.GetSenPath(w.WordId, 2, w.Eng[1], AppData.TestLexiconId);
                wi.Sen2Url = url;
                www = new WWW(url);
                logstr += " sen2 : " + url;
                yield return www;
                wi.SenAudioClipList.Add(www.GetAudioClip());
            }

            Global.Log("LoadNetAudio " + wi.WordId + " - " + wi.Word + " ok! " + logstr);
            Sound.WordAudioList.Add(wi);
        }
        yield break;
    }
    
    /// <summary>
    /// Does nothing until the intro page is left with space. SaveExam sets the flag back to 0,
    /// which stops counting.
    /// </summary>
    void FixedUpdate() {
        if (StartCountExamSec == 0) {
            return;
        }

        tmpMilliSec += 20;
        if (tmpMilliSec >= 1000) {
            tmpMilliSec = 0;

            Global.User.TodayExamValidSec++;
            TotalExamSec++;
        }
    }

    /// <summary>
    /// Page layout: index 0 is the intro, word k uses index 2k+1 for its question and 2k+2 for its
    /// result, and the last index is the summary. Example: 30 words give 62 pages. Only TestKind 0
    /// or 1 sets intro text; any other value leaves it empty.
    /// </summary>
    void InitPage() {
        PageList.Clear();

        PageInfo page = new PageInfo();
        if (AppData.TestKind == 0) {
            page.Word = "程序将对您进行一次测试，\n以判断您对本册书单词的掌握情况。\n题目全部为听写填空题，使用键盘填入正确答案\n按空格键重复播放声音\n测试过程中您可以随时按Esc键退出。\n按空格键开始测试";
        } else if (AppData.TestKind == 1) {
            page.Word = "程序将对您进行一次测试，\n以判断您对本课程单词的掌握情况。\n题目全部为填空题，使用键盘填入正确答案\n测试过程中您可以随时按Esc键退出。\n按空格键开始测试";
        }
        page.PageMode = MODE_PRESS;

        PageList.Add(page);
        // Every question's masked text is built here, before the test starts.
        for (int i = 0; i < TestWordList.Count; i++) {
            page = GenPageInfo(TestWordList[i]);
            page.PageMode = MODE_WORD;
            PageList.Add(page);

            page = new PageInfo();
            page.PageMode = MODE_RESULT;
            page.Sec = SHOW_RESULT_SEC;
            PageList.Add(page);
        }

        page = new PageInfo();
        page.PageMode = MODE_END;
        PageList.Add(page);
    }

    void HideAll() {
        tSec.gameObject.SetActive(false);
        tIntro.gameObject.SetActive(false);
        tWord.gameObject.SetActive(false);
        tExplain.gameObject.SetActive(false);
        tCount.gameObject.SetActive(false);
        pQuit.SetActive(false);
    }

    /// <summary>
    /// Displays the remaining seconds and then decrements them once per second. Example: 15 shows
    /// 15 down to 1 and times out after 15 ticks. If the page is a word page when time runs out,
    /// the answer is revealed and counted wrong. Either way PageId advances, and RESULT_OUTTIME
    /// only has an effect if the next page is a result page. RemainSec is kept when the coroutine
    /// is stopped, so restarting it continues the same countdown.
    /// </summary>
    IEnumerator SecCount() {
        Global.Log("SecCount" + RemainSec);

        while (RemainSec != 0) {
            tSec.text = RemainSec.ToString();
            RemainSec--;
            if (PageList[PageId].PageMode == MODE_WORD) {
                ValidExamSec++;
            }
            yield return new WaitForSeconds(1);
        }

        if (PageList[PageId].PageMode == MODE_WORD) {
            tWord.text = PageList[PageId].originContent;
            AnswerWrong();
        }
        PageId++;
        ShowPage(RESULT_OUTTIME);
        yield break;
    }

    /// <summary>
    /// Searches the example sentences in order. The first sentence with a '[' gives mode 2. Failing
    /// that, the first sentence that contains the word, ignoring case and brackets, gives mode 3.
    /// With no such sentence, or on any exception, the word itself is masked (mode 1).
    /// </summary>
    PageInfo GenPageInfo(int wordId) {
        string strSen = String.Empty;
        string sen = String.Empty;
        int senIndex = 0;

        PageInfo page = new PageInfo();
        AppData.WordInfo  w = AppData.GetWordById(wordId, AppData.TestLexiconId);

        senStartIndex.Clear();
        senEndIndex.Clear();
        fillInMode = 1;

        page.WordId = wordId;
        try {
            for (int i = 0; i < w.Eng.Count; i++) {
                GetIndexOfSen(senStartIndex, w.Eng[i], '[');
                GetIndexOfSen(senEndIndex, w.Eng[i], ']');
                if (senStartIndex.Count > 0) {
                    strSen = w.Chn[i];
                    sen = w.Eng[i];
                    senIndex = i;
                    fillInMode = 2;
                    break;
                }

                String lowerSen = w.Eng[i].ToLower();
                int startIndex = (lowerSen.Replace("[", string.Empty).Replace("]", string.Empty)).IndexOf(w.Word.ToLower());
                if (startIndex != -1) {
                    senStartIndex.Add(startIndex);
                    senEndIndex.Add(startIndex + w.Word.Length - 1);
                    strSen = w.Chn[i].Replace("[", string.Empty).Replace("]", string.Empty);
                    sen = w.Eng[i].Replace("[", string.Empty).Replace("]", string.Empty);
                    senIndex = i;
                    fillInMode = 3;
                    break;
                }
            }

            // Nested, stray or unclosed brackets give a negative result, which falls back to
            // masking the word alone. An empty sen returns 0.
            if (CheckSenBracket(sen) < 0) {
                fillInMode = 1;
            }

            if (fillInMode == 2) {
                currentIndexOfSen = 0;
                for (int i = 0; i < senStartIndex.Count; i++) {
                    while (currentIndexOfSen < senStartIndex[i]) {
                        page.Word += sen[currentIndexOfSen];
                        currentIndexOfSen++;
                    }
                    currentIndexOfSen++;
                    while (currentIndexOfSen < senEndIndex[i]) {
                        if (IsLetter(sen[currentIndexOfSen].ToString())) {
                            page.Word += "_";
                        } else {
                            page.Word +=  sen[currentIndexOfSen];
                        }
                        currentIndexOfSen++;
                    }
                    currentIndexOfSen++;
                }
                while (currentIndexOfSen < sen.Length) {
                    page.Word += sen[currentIndexOfSen];
                    currentIndexOfSen++;
                }
                
                page.Explain = strSen;
                page.originContent = sen.Replace("[", string.Empty).Replace("]", string.Empty);
                page.fillContent = page.Word;
                currentIndexOfSen = 0;
            }
            else if (fillInMode == 3) {
                for (int i = 0; i < sen.Length; i++) {
                    if (IsLetter(sen[i].ToString())) {
                        if (i >= senStartIndex[0] && i <= senEndIndex[0]) {
                            page.Word += "_";
                        } else {
                            page.Word += sen[i];
                        }
                    } else {
                        page.Word += sen[i];
                    }
                }

                page.Explain = strSen;
                page.originContent = sen;
                page.fillContent = page.Word;
                currentIndexOfSen = 0;
            }
        } catch (Exception e) {
            Global.Error("SetWord" + e);
            fillInMode = 1;
        }

        // A one-character word becomes a single "_". Otherwise the first character is kept, later
        // letters become underscores, and non-letters stay. Example: "ice-cream" gives
        // "i__-_____".
        if (fillInMode == 1) {
            page.Word = String.Empty;
            if (w.Word.Length == 1) {
                page.Word = "_";
            } else {
                for (int i = 0; i < w.Word.Length; i++) {
                    if (IsLetter(w.Word[i].ToString())) {
                        if (i == 0) {
                            page.Word += w.Word[i];
                        } else {
                            page.Word += "_";
                        }
                    } else {
                        page.Word += w.Word[i];
                    }
                }
            }

            page.originContent = w.Word;
            page.Explain = w.Explain;
            page.fillContent = page.Word;
            currentIndexOfSen = 0;

            // Marking the sentence index -1 makes the word page play the word's own audio.
            senIndex = -1;
        }

        // Sentence index 0 maps to audioSource 1 and index 1 maps to 2, matching the two sentence
        // clips LoadExamAudio fetches.
        if (fillInMode == 1) {
            page.audioSource = 0;
        } else {
            if (senIndex == 0) {
                page.audioSource = 1;
            } else if (senIndex == 1) {
                page.audioSource = 2;
            }
        }

        return page;
    }

    /// <summary>
    /// The result argument is read only on result pages. A PageId past the end does nothing.
    /// Otherwise any running countdown is stopped and all UI is hidden before the current page is
    /// drawn.
    /// </summary>
    void ShowPage(int result = 0) {
        if (IsPause == -1) {
            StartCoroutine(LoadExamAudio(TestWordList, false));
            IsPause = 0;
        }

        Global.Log("ShowPage PageId - " + PageId + "/" + PageList.Count + "  TestWordId - " + TestWordId + "/" + TestWordList.Count + "  result - " + result);
        if (PageId >= PageList.Count) {
            Global.Log("ShowPage: " + PageId + "/" + PageList.Count);
            return;
        }
        StopCoroutine("SecCount");
        HideAll();

        if (PageList[PageId].PageMode == MODE_PRESS) {
            tIntro.gameObject.SetActive(true);
            tIntro.text = PageList[PageId].Word;
        }
        else if (PageList[PageId].PageMode == MODE_END) {
            tIntro.gameObject.SetActive(true);
            // The divisor is the question count set by GenerateTestWordList. Example: 24 right out
            // of 30 gives 0.8, shown as a percentage with one decimal.
            int totalNum = WordNum + ExplainNum + ListenNum;
            int totalRight = WordRight + ExplainRight + ListenRight;
            float scoreRate = (float)totalRight / totalNum;
            tIntro.text = "总计测试单词数量为：" + totalNum + "个\n"
                + "其中正确数量为：" + totalRight + "个\n"
                + "正确率为：" + scoreRate.ToString("P1") + "\n"
                + "按ESC或空格键结束测试";
        }
        else if (PageList[PageId].PageMode == MODE_RESULT) {
            AppData.WordInfo w = AppData.GetWordById(TestWordList[TestWordId], AppData.TestLexiconId);

            if (result == RESULT_WRONG) {
                tIntro.text = "错误！正确答案是：\n\n\n";
            } else if (result == RESULT_OUTTIME) {
                tIntro.text = "超时！正确答案是：\n\n\n";
            } else if (result == RESULT_RIGHT) {
                tIntro.text = "正确！\n\n\n";
            }

            // TestWordId advances on the result page, so the next word page uses it for its
            // "n/total" label and for its bounds check.
            TestWordId++;

            tIntro.gameObject.SetActive(true);
            tWord.gameObject.SetActive(true);
            tCount.gameObject.SetActive(true);
            // Result pages are timed too. They show the answer already revealed in tWord and move
            // on after SHOW_RESULT_SEC seconds unless paused.
            RemainSec = SHOW_RESULT_SEC;
            StartCoroutine("SecCount");
        }
        else if (PageList[PageId].PageMode == MODE_WORD) {
            PageInfo page = PageList[PageId];

            if (TestWordId >= TestWordList.Count) {
                return;
            }

            // Font size falls as the text grows: more than 90 characters gives 27, 61 to 90 gives
            // 40, and anything shorter gives 60. The explanation text below follows the same rule.
            if (page.Word.Length > 90) {
                tWord.fontSize = 27;
            }
            else if (page.Word.Length > 60) {
                tWord.fontSize = 40;
            }
            else {
                tWord.fontSize = 60;
            }

            if (page.Explain.Length > 90) {
                tExplain.fontSize = 27;
            }
            else if (page.Explain.Length > 60) {
                tExplain.fontSize = 40;
            }
            else {
                tExplain.fontSize = 60;
            }

            tWord.text = page.Word;
            tExplain.text = page.Explain;

            // The clip loaded into pageAudio stays there, so the space key can replay it through
            // PlaySound(1).
            if (page.audioSource == 0) {
                Sound.LoadWord(pageAudio, page.originContent.ToLower());
            }
            else if (page.audioSource == 1) {
                Sound.LoadSen(pageAudio, page.WordId, 0);
            }
            else if (page.audioSource == 2) {
                Sound.LoadSen(pageAudio, page.WordId, 1);
            }
            PlaySound(1);

            RemainSec = TEST_WAIT_SEC;

            tWord.gameObject.SetActive(true);
            tExplain.gameObject.SetActive(true);
            tSec.gameObject.SetActive(true);
            tCount.text = "题目 - " + (TestWordId + 1).ToString() + "/" + TestWordList.Count.ToString();
            tCount.gameObject.SetActive(true);
            StartCoroutine("SecCount");
        }
    }

    /// <summary>
    /// Collects the distinct word ids of every lesson in the test book, in lesson order, keeping
    /// each word's first occurrence.
    /// </summary>
    void GenerateAllWordList() {
        foreach (AppData.LessonInfo lesson in AppData.LessonList) {
            if (lesson.BookId != AppData.TestBookId) {
                continue;
            }
            foreach (AppData.LessonInfo.TinyWordInfo tinyWordInfo in lesson.WordList) {
                if (!FindWordInAllList(tinyWordInfo.WordId)) {
                    AllWordList.Add(tinyWordInfo.WordId);
                }
            }
        }
    }

    /// <summary>
    /// Resets the tally, then builds the questions. A book test shuffles all the book's words and
    /// takes the first min(30, count); for example, 45 words give 30 questions and 12 give 12. A
    /// lesson test takes every word of the lesson in shuffled order. ListenNum ends up as the
    /// question count.
    /// </summary>
    void GenerateTestWordList() {
        TestWordId = 0;
        TestWordList.Clear();
        WordNum = 0;
        WordRight = 0;
        ExplainNum = 0;
        ExplainRight = 0;
        ListenNum = 0;
        ListenRight = 0;

        int testNum = 0;
        if (AppData.TestKind == 0) {
            if (TEST_KIND_BOOK_WORD_NUM > AllWordList.Count) {
                testNum = AllWordList.Count;
            }else {
                testNum = TEST_KIND_BOOK_WORD_NUM;
            }

            AllWordList = ReOrder(AllWordList);
            for (int i = 0; i < testNum; i++) {
                TestWordList.Add(AllWordList[i]);
            }
        }
        else if (AppData.TestKind == 1) {
            List<AppData.LessonInfo.TinyWordInfo> twList = AppData.GetLessonById(AppData.TestLessonId, 0).WordList;
            foreach (var tw in twList) {
                TestWordList.Add(tw.WordId);
            }
            TestWordList = ReOrder(TestWordList);
        }
        ListenNum = TestWordList.Count;
    }

    /// <summary>
    /// Shuffles by sorting on random keys and returns a new list.
    /// </summary>
    List<int> ReOrder(List<int> list) {
        System.Random rnd = new System.Random();
        return list.OrderBy(key => rnd.Next()).ToList();
    }

    bool FindWordInAllList(int wordId) {
        foreach (int id in AllWordList) {
            if (wordId == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stopping SecCount keeps RemainSec, so choosing N later resumes the same countdown. While
    /// IsPause is 1, Update only handles Y and N.
    /// </summary>
    void ShowQuit() {
        Global.Log("ShowQuit");
        StopCoroutine("SecCount");
        IsPause = 1;
        pQuit.SetActive(true);
    }

    /// <summary>
    /// In the quit dialog, Y leaves for the main scene. N closes the dialog and restarts the
    /// countdown on timed pages, or leaves if PageId is past the end.
    /// </summary>
    void Update() {
        if (IsPause == -1) {
            return;
        } else if (IsPause == 1) {
            if (Input.GetKeyDown(KeyCode.Y)) {
                Application.LoadLevel("main");
            } else if (Input.GetKeyDown(KeyCode.N)) {
                pQuit.SetActive(false);
                IsPause = 0;
                if (PageId >= PageList.Count) {
                    Application.LoadLevel("main");
                    return;
                }
                if (PageList[PageId].PageMode == MODE_RESULT || PageList[PageId].PageMode == MODE_WORD) {
                    StartCoroutine("SecCount");
                }
            }
            return;
        }
        if (PageList[PageId].PageMode == MODE_WORD) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                PlaySound(0);
                ShowQuit();
                return;
            }
            PageInfo page = PageList[PageId];
            // Only the first character typed in a frame is handled.
            if (Input.inputString != string.Empty) {
                // Character codes 65 to 90 (A to Z) are shifted by 32 to lowercase.
                int key = Input.inputString[0];

                if (64 < key && key < 91) {
                    key += 32;
                }

                // The typed letter fills the first underscore. The scan keeps counting underscores
                // after that, so blankCount is 1 only when the filled blank was the last one.
                // Example: in "ap__e", typing 'p' counts 2; then typing 'l' counts 1 and triggers
                // the check.
                if (96 < key && key < 123) {
                    int blankCount = 0;
                    currentIndexOfSen = 0;
                    while (currentIndexOfSen < tWord.text.Length) {
                        if (tWord.text[currentIndexOfSen] == '_') {
                            blankCount++;
                            if (blankCount == 1) {
                                tWord.text = tWord.text.Substring(0, currentIndexOfSen) + (char)key + tWord.text.Substring(currentIndexOfSen + 1, tWord.text.Length - currentIndexOfSen - 1);
                            }
                        }

                        currentIndexOfSen++;
                    }

                    if (blankCount == 1) {
                        PlaySound(0);
                        // The comparison ignores case. Either way the full answer is shown and the
                        // result page follows.
                        if (tWord.text.ToLower() == page.originContent.ToLower()) {
                            tWord.text = page.originContent;
                            AnswerRight();
                            PageId++;
                            ShowPage(RESULT_RIGHT);
                        } else {
                            tWord.text = page.originContent;
                            AnswerWrong();
                            PageId++;
                            ShowPage(RESULT_WRONG);
                        }
                    }
                }
                else if (key == 8) {
                    Global.UserStatus.UseShortKey = 1;
                    currentIndexOfSen = tWord.text.Length - 1;
                    while (currentIndexOfSen > -1) {
                        if (tWord.text[currentIndexOfSen].ToString().ToLower() != page.fillContent[currentIndexOfSen].ToString().ToLower()) {
                            tWord.text = tWord.text.Substring(0, currentIndexOfSen) + "_" + tWord.text.Substring(currentIndexOfSen + 1, tWord.text.Length - currentIndexOfSen - 1);
                            break;
                        }
                        currentIndexOfSen--;
                    }
                }
                else if (key == 32) {
                    Global.Log("Update Studystate 6 - press space");
                    PlaySound(1);
                }
                else if (key == 13) {
                    Global.Log("Update Studystate 7 - press return");
                    Global.UserStatus.UseShortKey = 1;
                    tWord.text = page.originContent;
                    PlaySound(0);
                    if (Global.DebugMode == 1) {
                        AnswerRight();
                        PageId++;
                        ShowPage(RESULT_RIGHT);
                    } else {
                        AnswerWrong();
                        PageId++;
                        ShowPage(RESULT_WRONG);
                    }
                }
            }
        }

        else if (PageList[PageId].PageMode == MODE_RESULT) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                ShowQuit();
                return;
            }
        }

        else if (PageList[PageId].PageMode == MODE_PRESS) {
            if (Input.GetKeyDown(KeyCode.Space)) {
                if (PageId == 0) {
                    StartCountExamSec = 1;
                }
                PageId++;
                ShowPage();
            }
            else if (Input.GetKeyDown(KeyCode.Escape)) {
                ShowQuit();
            }
        }

        else if (PageList[PageId].PageMode == MODE_END) {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Space)) {
                if (ExamHasSaved == 0) {
                    ExamHasSaved = 1;
                    StartCoroutine("SaveExam");
                }
            }
        }
    }

    /// <summary>
    /// Stops the seconds counter, appends the record to the local list for the test kind, and posts
    /// it to userexam.php with the action "savelesson" or "savebook". An HTTP error or an empty
    /// reply loads the main scene. A reply whose error field is nonzero ends the coroutine without
    /// changing scene, and a zero error field loads the main scene at the end.
    /// </summary>
    IEnumerator SaveExam()
    {
        pQuit.SetActive(false);

        tIntro.gameObject.SetActive(true);
        tIntro.text = "正在保存数据，请稍候....";

        StartCountExamSec = 0;
        if (AppData.TestKind == 1) {
            AppData.LessonTestInfo tmpL = new AppData.LessonTestInfo();
            tmpL.book_id = AppData.TestBookId;
            tmpL.lesson_id = AppData.TestLessonId;
            // test_id is the count from AppData.GetLessonList for this book and lesson, taken
            // before the new record is added to LessonTestList.
            tmpL.test_id = AppData.GetLessonList(AppData.TestBookId, AppData.TestLessonId).Count;
            tmpL.test_time = DateTime.Now;
            tmpL.word_num = WordNum;
            tmpL.word_right = WordRight;
            tmpL.explain_num = ExplainNum;
            tmpL.explain_right = ExplainRight;
            tmpL.listen_num = ListenNum;
            tmpL.listen_right = ListenRight;
            tmpL.valid_exam_sec = ValidExamSec;
            tmpL.total_exam_sec = TotalExamSec;

            AppData.LessonTestList.Add(tmpL);

            string Url = Global.Server + "userexam.php";
            JSONStr frm = new JSONStr();
            frm.Add("act", "savelesson");
            frm.Add("id", Global.User.UserId.ToString());
            frm.Add("pwd", Global.User.PassWord);
            frm.Add("book_id", tmpL.book_id.ToString());
            frm.Add("lesson_id", tmpL.lesson_id.ToString());
            frm.Add("test_id", tmpL.test_id.ToString());
            // The local time is formatted as "yyyy-MM-dd HH:mm:ss" and URL-escaped, because it
            // contains a space and colons.
            frm.Add("test_time", WWW.EscapeURL(tmpL.test_time.ToString("yyyy-MM-dd HH:mm:ss")));
            frm.Add("word_num", tmpL.word_num.ToString());
            frm.Add("word_right", tmpL.word_right.ToString());
            frm.Add("explain_num", tmpL.explain_num.ToString());
            frm.Add("explain_right", tmpL.explain_right.ToString());
            frm.Add("listen_num", tmpL.listen_num.ToString());
            frm.Add("listen_right", tmpL.listen_right.ToString());
            frm.Add("valid_exam_sec", tmpL.valid_exam_sec.ToString());
            frm.Add("total_exam_sec", tmpL.total_exam_sec.ToString());

            Global.Log("SaveExamLesson:" + Url);

            WWW www;
            www = AppData.POST(Url, frm);
            yield return www;
            if (!string.IsNullOrEmpty(www.error)) {
                Global.Log(www.error);
                Application.LoadLevel("main");
                yield break;
            }
            Global.Log("SaveExamLesson return - " + www.text);

            if (www.text.Trim() == string.Empty || www.text == null) {
                Application.LoadLevel("main");
                yield break;
            }

            var N = JSON.Parse(www.text.Trim());
            int error = N["error"].AsInt;

            if (error == -1) {
                yield break;
            } else if (error != 0) {
                yield break;
            }
        } else if (AppData.TestKind == 0) {
            AppData.BookTestInfo tmpB = new AppData.BookTestInfo();
            tmpB.book_id = AppData.TestBookId;
            // The book test uses AppData.GetBookList's count in the same way, before the record is
            // added to BookTestList.
            tmpB.test_id = AppData.GetBookList(AppData.TestBookId).Count;
            tmpB.test_time = DateTime.Now;
            tmpB.word_num = WordNum;
            tmpB.word_right = WordRight;
            tmpB.explain_num = ExplainNum;
            tmpB.explain_right = ExplainRight;
            tmpB.listen_num = ListenNum;
            tmpB.listen_right = ListenRight;
            tmpB.valid_exam_sec = ValidExamSec;
            tmpB.total_exam_sec = TotalExamSec;

            AppData.BookTestList.Add(tmpB);

            string Url = Global.Server + "userexam.php";
            JSONStr frm = new JSONStr();
            frm.Add("act", "savebook");
            frm.Add("id", Global.User.UserId.ToString());
            frm.Add("pwd", Global.User.PassWord);
            frm.Add("book_id", tmpB.book_id.ToString());
            frm.Add("test_id", tmpB.test_id.ToString());
            frm.Add("test_time", WWW.EscapeURL(tmpB.test_time.ToString("yyyy-MM-dd HH:mm:ss")));
            frm.Add("word_num", tmpB.word_num.ToString());
            frm.Add("word_right", tmpB.word_right.ToString());
            frm.Add("explain_num", tmpB.explain_num.ToString());
            frm.Add("explain_right", tmpB.explain_right.ToString());
            frm.Add("listen_num", tmpB.listen_num.ToString());
            frm.Add("listen_right", tmpB.listen_right.ToString());
            frm.Add("valid_exam_sec", tmpB.valid_exam_sec.ToString());
            frm.Add("total_exam_sec", tmpB.total_exam_sec.ToString());

            Global.Log("SaveExamBook:" + Url);

            WWW www;
            www = AppData.POST(Url, frm);
            yield return www;
            if (!string.IsNullOrEmpty(www.error)) {
                Global.Log(www.error);
                Application.LoadLevel("main");
                yield break;
            }
            Global.Log("SaveExamBook return - " + www.text);

            if (www.text.Trim() == string.Empty || www.text == null) {
                Application.LoadLevel("main");
                yield break;
            }

            var N = JSON.Parse(www.text.Trim());
            int error = N["error"].AsInt;

            if (error == -1) {
                yield break;
            }
            else if (error != 0) {
                yield break;
            }
        }

        Application.LoadLevel("main");
    }

    /// <summary>
    /// The praise clip depends on the streak: 0 plays "yes", 1 "good", 2 "excellent", and 3 or more
    /// "perfect". Each call counts one right answer.
    /// </summary>
    void AnswerRight() {
        if (ContinuousRight == 0) {
            Sound.LoadLocalAudio(WordAudio, "yes");
            Sound.Play(WordAudio);
            ContinuousRight++;
        } else if (ContinuousRight == 1) {
            Sound.LoadLocalAudio(WordAudio, "good");
            Sound.Play(WordAudio);
            ContinuousRight++;
        } else if (ContinuousRight == 2) {
            Sound.LoadLocalAudio(WordAudio, "excellent");
            Sound.Play(WordAudio);
            ContinuousRight++;
        } else if (ContinuousRight > 2) {
            Sound.LoadLocalAudio(WordAudio, "perfect");
            Sound.Play(WordAudio);
            ContinuousRight++;
        }

        ListenRight++;
    }

    /// <summary>
    /// Only the streak is reset here; the question count already includes every question.
    /// </summary>
    void AnswerWrong() {
        ContinuousRight = 0;
        Sound.LoadLocalAudio(WordAudio, "oh");
        Sound.Play(WordAudio);
    }

    /// <summary>
    /// Appends every position of the character without clearing the list first.
    /// </summary>
    void GetIndexOfSen(List<int> indexList, String strSen, char charBrack) {
        for (int i = 0; i < strSen.Length; i++) {
            if (strSen[i] == charBrack) {
                indexList.Add(i);
            }
        }
    }

    /// <summary>
    /// Returns 0 for balanced, non-nested brackets, -1 for a '[' while one is open, -2 for a ']'
    /// with none open, and -3 for a bracket left open at the end. Example: "[a][b]" gives 0 and
    /// "[a[b]]" gives -1.
    /// </summary>
    int CheckSenBracket(String sen) {
        int inBracket = 0;
        for (int i = 0; i < sen.Length; i++) {
            char c = sen[i];
            if (c == '[') {
                if (inBracket == 0) {
                    inBracket = 1;
                } else {
                    return -1;
                }
            }
            if (c == ']') {
                if (inBracket == 1) {
                    inBracket = 0;
                } else {
                    return -2;
                }
            }
        }
        if (inBracket == 1) {
            return -3;
        }

        return 0;
    }

    /// <summary>
    /// True only for a non-empty string of ASCII letters. Callers pass single characters, so
    /// digits, spaces, punctuation and accented letters stay visible in the masked text.
    /// </summary>
    bool IsLetter(String input) {
        string pattern = "^[A-Za-z]+$";
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
        return regex.IsMatch(input);
    }
}
