/*
 * Checks the main scene after a login through the program, with the account's state prepared first
 * through the service's acts, mostly study records written by Record inside LoggedIn's before
 * callback. LoggedIn leaves the program at the sign-in panel, so most scripts begin with
 * bCloseTip. The expected strings include child lines and their indentation, so the dump's layout
 * and order are part of each check. Scene changes are read from the "== scene" lines and the
 * program's side effects from lines such as LoadWordMem, LoadNetAudio and Application.Quit.
 */
using SimpleJSON;

// The main scene after a login through the program: boxes, lessons and words, the menu,
// starting a lesson and quitting with the day's report.
public class MainTests
{
    /// <summary>
    /// Saves one lesson's study record with study_loop 0; complete holds the finished words, either
    /// "all" or a comma list such as "7,8,".
    /// </summary>
    static void Record(string id, string pwd, string book, string lesson, string box, string complete)
    {
        Client.Post("userstudy.php", "act", "save", "id", id, "pwd", pwd, "book_id", book, "lesson_id", lesson,
            "box_id", box, "study_loop", "0", "complete_word", complete);
    }


    // ---- sign-in panel, boxes, lessons and words ----

    [Fact]
    public void SignInPanelThenWhiteBoxListsLessonsAndWords()
    {
        var shows = Client.Shows(Client.LoggedIn("main01", "13710000001").End("show\nclick bCloseTip\nclick bWhite\nshow"));
        // A new account's sign-in panel shows day 1 and score 1, and the box panel is not shown
        // behind it.
        Assert.Contains("PanelLogin\n    tLoginTip \"\"\n    tLoginTipDay \"1\"\n    tScore \"1\"", shows[0]);
        Assert.DoesNotContain("pBox", shows[0]);
        Assert.Contains("lesson0 [on]", shows[1]);
        // Only the first word is selected; the last of the six, word5, is off.
        Assert.Contains("Name \"水果\"\n        WordCount \"本课单词数： 6      本课当前盒子颜色\"", shows[1]);
        Assert.Contains("Name \"第3课\"", shows[1]);
        Assert.Contains("Round \"第 1 轮\"", shows[1]);
        Assert.Contains("word0 [on]\n        Label \"apple\"", shows[1]);
        Assert.Contains("word5 [off]\n        Label \"pineapple\"", shows[1]);
        Assert.Contains("tLesson \"点击开始学习\"\n    bStart [button]", shows[1]);
        Assert.Contains("bYellow [button] not-interactable", shows[1]);
        Assert.DoesNotContain("PanelLogin", shows[1]);
    }

    [Fact]
    public void ChosenLessonListsItsWordsAndAWordShowsItsCard()
    {
        var shows = Client.Shows(Client.LoggedIn("main02", "13710000002").End("click bCloseTip\nclick bWhite\nclick lesson1\nclick word1/Button\nshow\nclick bWordOk\nshow"));
        Assert.Contains("word0 [on]\n        Label \"cat\"", shows[0]);
        Assert.Contains("pWord\n    tWordWord \"dog\"\n    tWordIpa \"[dɒɡ]\"\n    tWordExplain \"n. 狗\"\n" +
            "    tWordSen1 \"My dog wakes me up every morning.\\n我的狗每天早上叫醒我。\"\n" +
            "    tWordSen2 \"The [dog] runs very fast.\\n这只狗跑得很快。\"", shows[0]);
        Assert.DoesNotContain("pWord", shows[1]);
    }

    [Fact]
    public void BoxButtonsStayDisabledUntilALessonReachesThem()
    {
        // The box 4 record puts lesson 3000102 in the green box, so bYellow cannot be clicked.
        // While the green list is open, bGreen itself is disabled, and bMainClose returns to the
        // boxes with bGreen enabled.
        var output = Client.LoggedIn("main03", "13710000003", (id, pwd) => Record(id, pwd, "30001", "3000102", "4", "all"))
            .End("click bCloseTip\nclick bYellow\nclick bGreen\nshow\nclick bMainClose\nshow");
        var shows = Client.Shows(output);
        Assert.Contains("bYellow is not interactable", output);
        Assert.Contains("bGreen [button] not-interactable", shows[0]);
        Assert.Contains("bBlue [button] not-interactable", shows[0]);
        Assert.Contains("lesson0 [on]\n        Background\n          Checkmark\n        Name \"动物\"", shows[0]);
        Assert.DoesNotContain("lesson1", shows[0]);
        Assert.Contains("tLesson \"第1遍绿盒子，点击开始练习拼写\\n当前为免费课本", shows[0]);
        Assert.Contains("bGreen [button]\n", shows[1]);
        Assert.Contains("bYellow [button] not-interactable", shows[1]);
    }

    [Fact]
    public void InterruptedLessonIsListedFirstAndHoldsTheOthers()
    {
        // A box 2 record with only some words finished marks the lesson as interrupted. Choosing
        // any other lesson then replaces bStart with bHelp, and pHelp opens and closes.
        var shows = Client.Shows(Client.LoggedIn("main04", "13710000004", (id, pwd) => Record(id, pwd, "30001", "3000102", "2", "7,8,"))
            .End("click bCloseTip\nclick bWhite\nshow\nclick lesson1\nclick bHelp\nshow\nclick bCloseHelp\nshow"));
        Assert.Contains("lesson0 [on]\n        Background\n          Checkmark\n        Name \"动物\"", shows[0]);
        Assert.Contains("tLesson \"您中断了本课的学习，点击开始继续学习\"\n    bStart [button]", shows[0]);
        Assert.Contains("tLesson \"您中断了其他课程的学习，请选择列表之中排在第一的课程继续学习\"\n    bHelp [button]", shows[1]);
        Assert.DoesNotContain("bStart", shows[1]);
        Assert.Contains("pHelp\n    tHelp \"\"\n    bCloseHelp [button]", shows[1]);
        Assert.DoesNotContain("pHelp", shows[2]);
    }

    [Fact]
    public void BoughtBookLessonWaitsForItsDay()
    {
        // The logout with book_id 40001 leads the program to list that book's lessons. Its box 4
        // lesson has a day to wait, while the free book's box 4 lesson in the test above can be
        // started.
        var shows = Client.Shows(Client.LoggedIn("main05", "13710000005", (id, pwd) =>
        {
            MemoryerServer.GrantBook("main05", 40001);
            Client.Post("userinfo.php", "act", "logout", "id", id, "pwd", pwd, "book_id", "40001");
            Record(id, pwd, "40001", "4000101", "4", "all");
        }).End("click bCloseTip\nclick bGreen\nshow"));
        Assert.Contains("Name \"Unit 1\"", shows[0]);
        Assert.Contains("tLesson \"该课在第1遍绿盒子，还有1天才可以学习\"\n    bHelp [button]", shows[0]);
        Assert.DoesNotContain("bStart", shows[0]);
    }

    // ---- menu, scenes, addresses and panels ----

    [Fact]
    public void MenuFoldsAndUnfoldsAndGivesTheWhiteBoxBack()
    {
        // Unfolding the menu hides both pBox and pMain; folding it brings pBox back.
        var shows = Client.Shows(Client.LoggedIn("main06", "13710000006").End("click bCloseTip\nclick bWhite\nclick bMenu\nshow\nclick bMenu\nshow"));
        Assert.Contains("aMenu animator=main_menu_unfold", shows[0]);
        Assert.DoesNotContain("pBox", shows[0]);
        Assert.DoesNotContain("pMain", shows[0]);
        Assert.Contains("aMenu animator=main_menu_fold", shows[1]);
        Assert.Contains("pBox\n    bWhite [button]\n", shows[1]);
    }

    [Fact]
    public void MenuButtonsLoadTheirScenesAndComeBack()
    {
        var output = Client.LoggedIn("main07", "13710000007").End("click bCloseTip\nclick bExam\nwait 1\nclick exam.bBack\nclick bBook\nwait 1\nclick bCancel\n" +
            "click bAssistant\nclick bCancel\nclick bUser\nwait 1\nclick user.bBack\nclick bDict\nclick bBack\nclick bSetting\nwait 1\nclick bCancel\nshow");
        // Keeps each scene name in order, cutting the nine characters of "== scene "; every menu
        // visit must return to main.
        var scenes = output.Split('\n').Where(l => l.StartsWith("== scene ")).Select(l => l.Substring(9)).ToArray();
        Assert.Equal(new[] { "login", "main", "exam", "main", "book", "main", "assistant", "main", "user", "main", "dict", "main", "setting", "main" }, scenes);
        var show = Client.LastShow(output);
        Assert.DoesNotContain("PanelLogin", show);
        Assert.Contains("pBox", show);
    }

    [Fact]
    public void LinksPrintTheirAddressesAndTipOpensAndCloses()
    {
        // bLogo and bLink are checked only through the OpenURL lines they print; the tip panel
        // closes on bTipOk.
        var output = Client.LoggedIn("main08", "13710000008").End("click bCloseTip\nclick bLogo\nclick bLink\nclick bTip\nshow\nclick bTipOk\nshow");
        Assert.Contains("OpenURL: http://www.belvoto.com\n", output);
        Assert.Contains("OpenURL: http://www.belvoto.com/article-251.html", output);
        var shows = Client.Shows(output);
        Assert.Contains("pTip\n    bTipOk [button]", shows[0]);
        Assert.DoesNotContain("pTip", shows[1]);
    }

    // ---- starting a lesson ----

    [Fact]
    public void StartLoadsMnemonicsAndAudioThenStudy()
    {
        // Mnemonics are on for a new account: LoadWordMem runs, then exactly two LoadNetAudio
        // lines are printed (the split gives one more piece than there are matches), both before
        // the study scene loads.
        var output = Client.LoggedIn("main09", "13710000009").End("click bCloseTip\nclick bWhite\nclick bStart\nshow\nwait 2");
        Assert.Contains("tMsg \"正在加载数据...\"", Client.Shows(output)[0]);
        Assert.Contains("LoadWordMem return - {\"error\":0,\"word_list\":[{\"id\":", output);
        Assert.Equal(2, output.Split("LoadNetAudio ").Length - 1);
        Assert.True(output.LastIndexOf("LoadNetAudio ") < output.IndexOf("== scene study"));
    }

    [Fact]
    public void StartWithMnemonicsOffGoesStraightToAudio()
    {
        // A config saved with is_enable_mem 0 before login is enough to skip LoadWordMem.
        var output = Client.LoggedIn("main10", "13710000010", (id, pwd) => Client.Post("userconfig.php", "act", "save", "id", id, "pwd", pwd, "is_enable_mem", "0"))
            .End("click bCloseTip\nclick bWhite\nclick bStart\nwait 2");
        Assert.DoesNotContain("LoadWordMem", output);
        Assert.Contains("== scene study", output);
    }

    [Fact]
    public void PurpleLessonAsksBeforeStudy()
    {
        // A box 6 record puts the lesson in purple, where bStart asks with pContinue; bContinueNo
        // closes it, and bContinueYes reaches study after the last show.
        var output = Client.LoggedIn("main11", "13710000011", (id, pwd) => Record(id, pwd, "30001", "3000103", "6", "all"))
            .End("click bCloseTip\nclick bPurple\nclick bStart\nshow\nclick bContinueNo\nshow\nclick bStart\nclick bContinueYes\nwait 2");
        var shows = Client.Shows(output);
        Assert.Contains("tLesson \"该课已进入紫盒子，点击开始学习第2遍\\n", shows[0]);
        Assert.Contains("pContinue\n    bContinueYes [button]", shows[0]);
        Assert.DoesNotContain("pContinue", shows[1]);
        Assert.True(output.IndexOf("== scene study") > output.LastIndexOf("== show"));
    }

    // ---- quitting ----

    [Fact]
    public void QuitShowsTodaysReportAndNoClosesIt()
    {
        // Today's 600 s of study, 300 valid seconds and 7 words show as 10 min, 5 min, 7 words and
        // a focus of 50 (300 of 600). The totals are the same, and the QR texture must have some
        // dark pixels.
        var output = Client.LoggedIn("main12", "13710000012", (id, pwd) => Client.Post("userstatistic.php", "act", "save", "day", "today", "id", id, "pwd", pwd,
            "study_sec", "600", "valid_sec", "300", "complete_word", "7")).End("click bCloseTip\nclick bQuit\nshow\nclick bQuitNo\nshow");
        var shows = Client.Shows(output);
        Assert.Contains("tQuit1 \"您今日学习时间为<Color=#20a1e1ff>10</Color>分\\n\\n您今日有效学习时间为<Color=#20a1e1ff>5</Color>分\\n\\n" +
            "您今日掌握单词为<Color=#20a1e1ff>7</Color>个\\n\\n您今日专注度为<Color=#20a1e1ff>50</Color>", shows[0]);
        Assert.Contains("tQuit2 \"您总计学习时间为<Color=#20a1e1ff>10</Color>分\\n\\n您总计有效学习时间为<Color=#20a1e1ff>5</Color>分\\n\\n" +
            "您总计掌握单词为<Color=#20a1e1ff>7</Color>个\\n\\n您总计专注度为<Color=#20a1e1ff>50</Color>", shows[0]);
        Assert.Matches("iQcode sprite=texture 150x150 dark=[1-9]", shows[0]);
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain("pQuit", shows[1]);
    }

    [Fact]
    public void QuitReportHasTheTotalsOnADayWithNoStudyYet()
    {
        var output = Client.LoggedIn("main14", "13710000014", (id, pwd) =>
        {
            // An earlier day's 1200 s and 600 s, followed by save_total, leave today at 0 and show
            // totals of 20 and 10 min.
            Client.Post("userstatistic.php", "act", "save", "day", "oldday", "id", id, "pwd", pwd, "study_sec", "1200", "valid_sec", "600");
            Client.Post("userstatistic.php", "act", "save_total", "id", id, "pwd", pwd);
        }).End("click bCloseTip\nclick bQuit\nshow");
        Assert.Contains("tQuit1 \"您今日学习时间为<Color=#20a1e1ff>0</Color>分", output);
        Assert.Contains("tQuit2 \"您总计学习时间为<Color=#20a1e1ff>20</Color>分\\n\\n您总计有效学习时间为<Color=#20a1e1ff>10</Color>分", output);
    }

    [Fact]
    public void QuitYesSavesAndLogsOut()
    {
        // bQuitYes shows the saving message and then Application.Quit. The server then reports the
        // account offline, and a fresh login reads back the 600 s total.
        var output = Client.LoggedIn("main13", "13710000013", (id, pwd) => Client.Post("userstatistic.php", "act", "save", "day", "today", "id", id, "pwd", pwd, "study_sec", "600"))
            .End("click bCloseTip\nclick bQuit\nclick bQuitYes\nshow\nwait 2\nshow\nwait 1");
        var shows = Client.Shows(output);
        Assert.Contains("tMsg \"正在保存数据.....\"", shows[0]);
        Assert.DoesNotContain("pQuit", shows[0]);
        Assert.True(output.IndexOf("Application.Quit") > output.LastIndexOf("== show"));
        Assert.Equal(0, JSON.Parse(Client.Post("userinfo.php", "act", "check", "name", "main13"))["online"].AsInt);
        var a = Client.Auth("main13", Client.Password);
        var login = JSON.Parse(Client.Post("userinfo.php", "act", "login", "id", a[0], "pwd", a[1]));
        Assert.Equal(600, login["statistic_total"]["study_sec"].AsInt);
    }
}
