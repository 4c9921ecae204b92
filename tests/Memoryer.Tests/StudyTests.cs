/*
 * Exercises the study scene the way a user reaches it, then checks both the screen dumps and the
 * server's saved records. Start logs in, optionally saves a "box queue complete" record through
 * userstudy.php first, and clicks bCloseTip, a box and bStart; each test appends its script and
 * ends the client. Post signs a request with an account's id and password and parses the JSON
 * reply, and Record uses it to fetch one lesson's server record. The box-moving theory calls the
 * study class's non-public SetLessonComplete through reflection on a bare LessonInfo.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using SimpleJSON;

// The study scene, reached as a user would: a login, bCloseTip, a box and bStart. Records
// that a test needs (a lesson in a later box, or one word left) are saved through userstudy.php first.
public class StudyTests
{
    /// <summary>
    /// As a record, "3 " + Cat + " " + Others means box 3, with only cat queued and the four other
    /// words complete, so one word is left.
    /// </summary>
    const string Cat = "7,", Others = "8,9,10,11,";     // lesson 3000102: cat, dog, bird, fish, horse

    // `open` picks the box (and lesson) on the main screen; `record` ("box queue complete") is saved first.
    static Client Start(string name, string phone, string open, string record = null, string lesson = "3000102")
    {
        // An empty record splits to a single element, but r[1] and r[2] are read only inside save,
        // which is passed only when record is not null.
        var r = (record ?? "").Split(' ');
        Action<string, string> save = (id, pwd) => Client.Post("userstudy.php", "act", "save", "id", id, "pwd", pwd, "book_id", "30001", "lesson_id", lesson,
            "box_id", r[0], "study_loop", "0", "word_queue", r[1], "complete_word", r[2]);
        // Send runs the opening clicks without ending the client, so the test's script continues
        // from the study scene.
        return Client.LoggedIn(name, phone, record == null ? null : save).Send("click bCloseTip\nclick " + open + "\nclick bStart");
    }

    static JSONNode Post(string name, string page, string act, params string[] pairs)
    {
        // Client.Auth gives the id and password to send for the name, and these are put after act
        // and before the caller's pairs.
        var a = Client.Auth(name, Client.Password);
        var all = new List<string> { "act", act, "id", a[0], "pwd", a[1] };
        all.AddRange(pairs);
        return JSON.Parse(Client.Post(page, all.ToArray()));
    }

    // The server's record of a lesson of the free book.
    static JSONNode Record(string name, int lesson = 3000102)
    {
        // Loads the free book's records and returns the first entry whose lesson_id matches, or
        // null if there is none.
        var list = Post(name, "userstudy.php", "load", "book", "30001")["lesson_list"];
        for (int i = 0; i < list.Count; i++) if (list[i]["lesson_id"].AsInt == lesson) return list[i];
        return null;
    }

    static string Repeat(string commands, int times) { return string.Concat(Enumerable.Repeat(commands, times)); }

    // ---- white box ----

    [Fact]
    public void WhiteBoxRunsToTheEndSavesTheLessonInYellowAndContinuesThere()
    {
        // first word: yes, sentence 1, focus (and unfocus and again), wrong, next; the rest (that word twice more): yes, right
        var shows = Client.Shows(Start("study01", "13720000001", "bWhite").End("wait 3\nkey LeftArrow\nkey Alpha1\nclick bFocus\nshow\nclick bFocus\nshow\nclick bFocus\n" +
            "key RightArrow\nshow\nkey Space\n" + Repeat("wait 3\nkey LeftArrow\nkey LeftArrow\n", 8) + "show\nclick bContinue\nwait 1.5\nshow"));
        // shows[0] is after the first focus and shows[1] after unfocus. shows[2] is the pass panel
        // after the wrong answer, shows[3] is the end panel, and shows[4] is the yellow box's
        // spelling after bContinue.
        Assert.Contains("  pExplain\n    bRight [button]\n    bWrong [button]", shows[0]);
        Assert.Contains("bFocus [button] sprite=study/focused", shows[0]);
        Assert.Matches("Sen1Source clip=\\S+_1.ogg playing", shows[0]);
        Assert.Contains("bFocus [button] sprite=study/focus\n", shows[1]);
        Assert.Contains("  pPass\n    tPass \"请仔细记忆这个单词\"\n    bPass [button]", shows[2]);
        Assert.Contains("  pEnd\n    tEndTip \"您今日学习时间为", shows[3]);
        Assert.Contains("    bContinue [button]", shows[3]);
        Assert.DoesNotContain("bEndBack", shows[3]);
        Assert.Contains("  pSpell\n    tSpell \"请正确拼写单词\"", shows[4]);

        // The white lesson moves to box 3 and completes, with the wrong, focused word in both
        // word_array and word_mem.
        var record = Record("study01", 3000101);
        Assert.Equal(3, record["box_id"].AsInt);
        Assert.Equal("all", record["complete_word"].Value);
        Assert.Matches("^\\d+,$", record["word_array"].Value);
        Assert.Equal(record["word_array"].Value, record["word_mem"].Value);
    }

    [Fact]
    public void DividedWordFallsInLettersUntilAKeyThenTheCountdownShowsTheAnswer()
    {
        // The record leaves only word 6 of lesson 3000101 in box 2. shows[0] is taken while the
        // letters fall, shows[1] after Space, and shows[2] after the countdown runs out.
        var shows = Client.Shows(Start("study02", "13720000002", "bWhite", "2 6, 1,2,3,4,5,", "3000101").End("wait 2\nshow\nkey Space\nshow\nwait 5.1\nshow"));
        // Letters are grouped by the word's divide. Group 0 starts at x -22.5 with its second
        // letter 9 to the right, and group 1 falls from (18, 60).
        Assert.Contains("  pAnima\n    Anima0 at=(-22.5, 0) animator=study_character_fall\n      StudyChar(Clone) \"p\"\n      StudyChar(Clone) at=(9, 0) \"i\"", shows[0]);
        Assert.Contains("    Anima1 at=(18, 60) animator=study_character_up_fall\n      StudyChar(Clone) \"a\"", shows[0]);
        Assert.DoesNotContain("pShow", shows[0]);
        Assert.DoesNotContain("pAnima", shows[1]);
        // After the key, the falling groups are replaced by settled Word groups, a countdown at 5,
        // and the yes and no buttons.
        Assert.Contains("  tSec \"5\"\n  pShow\n    bYes [button]\n    bNo [button]", shows[1]);
        Assert.Contains("    Word0 at=(-22.5, 0)\n      StudyChar(Clone) \"p\"\n      StudyChar(Clone) at=(9, 0) \"i\"", shows[1]);
        Assert.Contains("  pPass\n", shows[2]);
        Assert.Contains("tExplain \"n. 菠萝\"", shows[2]);
    }

    // ---- yellow box ----

    [Fact]
    public void YellowBoxSpellsWithTheBoardAndKeysThenGoesToGreen()
    {
        // cat: the up arrow (sound) types nothing; three wrong on the board, then twice right by keys ("ca" fills "__t", else "at" fills "c__")
        var shows = Client.Shows(Start("study03", "13720000003", "bYellow", "3 " + Cat + " " + Others).End("wait 1.5\nkey UpArrow\nshow\n" +
            Repeat("click bQ\nclick bQ\n", 3) + "show\nkey Space\nwait 1.5\nkeys ca\nkeys at\nshow\nkey Space\nwait 1.5\nkeys ca\nkeys at\n" +
            "key Space\nwait 1\nshow\nclick bEndBack\nwait 2\nclick bGreen\nshow"));
        // After UpArrow, the word is still partly blanked, so the sound key typed no letter.
        Assert.Matches("tWord \"(c__|__t)\"", shows[0]);
        // Three wrong board presses fail the word, and the pass panel shows it whole.
        Assert.Contains("tPass \"三次拼写错误\"", shows[1]);
        Assert.Contains("tWord \"cat\"", shows[1]);
        Assert.Contains("tPass \"拼写正确\"", shows[2]);
        Assert.Contains("    bEndBack [button]", shows[3]);
        Assert.Contains("lesson0 [on]", shows[4]);
        Assert.Contains("Name \"动物\"", shows[4]);

        // The lesson moves to box 4 and keeps cat in word_array after its failed try.
        var record = Record("study03");
        Assert.Equal(4, record["box_id"].AsInt);
        Assert.Equal("all", record["complete_word"].Value);
        Assert.Equal(Cat, record["word_array"].Value);
    }

    // ---- green, blue and purple boxes; the spelling's error count ----

    [Fact]
    public void GreenBoxBlanksEveryLetterAndOnlyAThirdWrongTryFailsTheWord()
    {
        // Every letter starts blank. Two wrong tries only change the prompt, and backspace removes
        // the wrong q so that "c__" remains before "at" completes the word.
        var shows = Client.Shows(Start("study04", "13720000004", "bGreen", "4 " + Cat + " " + Others).End("wait 1.5\nshow\n" +
            "keys qqq\nshow\nkeys qqq\nshow\nkeys cq\nclick bBackspace\nshow\nkeys at\nshow\nkey Space\nwait 1\nclick bEndBack\nwait 2\nshow"));
        Assert.Contains("tWord \"___\"", shows[0]);
        Assert.Contains("tSpell \"错误一次,请正确拼写\"", shows[1]);
        Assert.Contains("tWord \"___\"", shows[1]);
        Assert.Contains("tSpell \"错误两次,请正确拼写\"", shows[2]);
        Assert.Contains("tWord \"c__\"", shows[3]);
        Assert.Contains("tPass \"拼写正确\"", shows[4]);
        Assert.Contains("bBlue [button]\n", shows[5]);

        var record = Record("study04");
        Assert.Equal(5, record["box_id"].AsInt);
        // word_array stays empty because two wrong tries do not fail the word. word_status begins
        // with cat's id and one right answer.
        Assert.Equal("", record["word_array"].Value);
        Assert.StartsWith("7,1,0,0;", record["word_status"].Value);
    }

    [Fact]
    public void BlueBoxFillsTheSentenceThenPurpleStartsTheNextRoundInWhite()
    {
        // Cat is typed into the sentence's blank, then purple is started and its continue prompt
        // confirmed, and the white box's second round is opened before going back.
        var shows = Client.Shows(Start("study05", "13720000005", "bBlue", "5 " + Cat + " " + Others).End("wait 1.5\nshow\nkeys cat\nshow\n" +
            "key Space\nwait 1\nclick bEndBack\nwait 2\nclick bPurple\nclick bStart\nshow\nclick bContinueYes\nwait 3\nshow\n" +
            "key LeftArrow\nclick bBack\nwait 2\nclick bWhite\nshow"));
        Assert.Contains("tExplain \"这只猫在椅子上睡觉。\"", shows[0]);
        Assert.Contains("tSpell \"请正确补全句子里的空白.\"", shows[0]);
        Assert.Contains("tWord \"The ___ is sleeping on the chair.\"", shows[0]);
        Assert.Contains("tPass \"拼写正确\"", shows[1]);
        Assert.Contains("pContinue", shows[2]);
        Assert.Contains("  pShow\n    bYes [button]", shows[3]);
        Assert.Contains("Name \"动物\"", shows[4]);
        Assert.Contains("Round \"第 2 轮\"", shows[4]);

        var record = Record("study05");
        // After purple, the lesson returns to box 2 with study_loop 1.
        Assert.Equal(2, record["box_id"].AsInt);
        Assert.Equal(1, record["study_loop"].AsInt);
    }

    /// <summary>
    /// The columns are book type, round, box, whether the word is difficult, and the expected next
    /// box. For book type 1 in round 0, box 4 goes to 6, or to 5 with a difficult word. For book
    /// type 0 in round 1, box 2 goes to 4, or to 3 with a difficult word.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 6, false, 3)]
    [InlineData(1, 0, 2, false, 4)]
    [InlineData(1, 0, 3, false, 4)]
    [InlineData(1, 0, 4, false, 6)]
    [InlineData(1, 0, 4, true, 5)]
    [InlineData(0, 1, 2, false, 4)]
    [InlineData(0, 1, 2, true, 3)]
    [InlineData(0, 1, 4, false, 6)]
    [InlineData(1, 1, 2, true, 4)]
    public void LessonCompleteMovesTheBoxByBookTypeRoundAndDifficultWords(int bookType, int loop, int box, bool difficult, int next)
    {
        var lesson = new AppData.LessonInfo { BookType = bookType, StudyLoop = loop, BoxId = box, WordQueue = "1," };
        lesson.CompleteWordList.Add(1);
        if (difficult) lesson.FocusList.Add(1);
        // SetLessonComplete is non-public, so it is called through reflection on a new study
        // instance.
        typeof(study).GetMethod("SetLessonComplete", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new study(), new object[] { lesson });
        Assert.Equal(next, lesson.BoxId);
        // Completing the lesson must also clear its completed words and saved queue.
        Assert.Empty(lesson.CompleteWordList);
        Assert.Equal("", lesson.WordQueue);
    }

    // ---- interrupt and resume ----

    [Fact]
    public void BackSavesTheInterruptedLessonFirstInMainAndStartResumesItsQueue()
    {
        // Picks the second lesson, answers some words, then goes back mid-lesson and starts again.
        var output = Start("study06", "13720000006", "bWhite\nclick lesson1").End("wait 3\nkey LeftArrow\nkey LeftArrow\nwait 3\nkey LeftArrow\n" +
            "click bBack\nwait 2\nclick bWhite\nshow\nclick bStart\nwait 3\nshow");
        var shows = Client.Shows(output);
        // In main, the interrupted lesson is listed first and selected.
        Assert.Contains("lesson0 [on]", shows[0]);
        Assert.Contains("Name \"动物\"", shows[0].Substring(0, shows[0].IndexOf("lesson1")));

        var record = Record("study06");
        Assert.Equal(2, record["box_id"].AsInt);
        Assert.Matches("^\\d+,$", record["complete_word"].Value);
        // The resumed word is the first queued word that is not the completed one, and its sound
        // must be the one loaded on restart.
        string next = record["word_queue"].Value.Split(',').First(w => w + "," != record["complete_word"].Value);
        Assert.Matches("WordSource clip=\\S+/word/000/" + next + ".ogg", shows[1]);
        Assert.Contains("  pShow\n", shows[1]);
    }

    // ---- mnemonics ----

    [Fact]
    public void MnemonicsPanelShowsEachKindSharedAndOwnAndCountsTheChosenOne()
    {
        // Two other accounts post shared tips for each fruit word, so whichever word comes first
        // has both system and user tips.
        Client.Account("study07x", Client.Password, "13720000070");
        Client.Account("study07y", Client.Password, "13720000071");
        foreach (var word in new[] { "apple", "banana", "orange", "grape", "pear", "pineapple" })
        {
            Post("study07x", "wordmem.php", "post", "word", word, "context", "shared tip " + word, "is_shared", "1");
            Post("study07y", "wordmem.php", "post", "word", word, "context", "other tip " + word, "is_shared", "1");
        }
        var output = Start("study07", "13720000007", "bWhite").End("wait 3\nkey LeftArrow\nclick bMem\n" +
            "click bMemH\nshow\nclick bMemC\nshow\nclick bMemM\nshow\nclick bMemA\nshow\nclick bMemN\nshow\nclick MemItem(Clone)#2\nclick bNUse\nshow\n" +
            "click bMemU\ntype iMemU not posted\nclick bUUse\n" +
            "click bMemU\ntype iMemU my own tip\nclick toMemU\nclick bUPost\nwait 1\nclick bUUse\nshow\nkey LeftArrow\nwait 1");
        var shows = Client.Shows(output);
        Assert.DoesNotContain("Exception", output);
        // shows[0] to shows[3] follow the H, C, M and A kinds, shows[4] the shared list, shows[5]
        // the chosen shared tip, and shows[6] the account's own tip.
        Assert.Contains("tMem \"隐藏助记法\"\n    aMem animator=study_pmem_up", shows[0]);
        string[][] kinds = { new[] { "H", "谐音法:" }, new[] { "C", "联想法:" }, new[] { "M", "词素法:" }, new[] { "A", "类比法:" } };
        for (int i = 0; i < 4; i++)
        {
            // The tip text is taken from the kind's own label and must reappear in pMemShow under
            // that kind's title.
            string text = Regex.Match(shows[i], "tMem" + kinds[i][0] + " (\".+\")").Groups[1].Value;
            Assert.Contains("bMem" + kinds[i][0] + " [button] not-interactable", shows[i]);
            Assert.Contains("  pMemShow\n    tMemTitle \"" + kinds[i][1] + "\"\n    tMemTip " + text, shows[i]);
        }
        Assert.Matches("  pMemShowN\n    vMem\n      MemItem\\(Clone\\) \\[on\\]\n        User \"贡献者: study07x\"\n" +
            "        Used \"采纳数: 1\"\n        Context \"shared tip \\w+\"", shows[4]);
        Assert.Matches("tMemTitle \"网友记忆法:\"\n    tMemTip \"other tip \\w+\"", shows[5]);
        Assert.DoesNotContain("pMemShowN", shows[5]);
        Assert.Contains("tMemTitle \"我的记忆法:\"\n    tMemTip \"my own tip\"", shows[6]);

        var words = "[\"apple\",\"banana\",\"orange\",\"grape\",\"pear\",\"pineapple\"]";
        var list = Post("study07", "wordmem.php", "getlist", "word_list", words)["word_list"];
        // The account's own tip is expected to have type 5, used 2 and is_shared 0.
        var own = Enumerable.Range(0, list.Count).Select(i => list[i]).Single(m => m["context"].Value == "my own tip");
        Assert.Equal(5, own["mnemonic_type"].AsInt);
        Assert.Equal(2, own["used"].AsInt);
        Assert.Equal(0, own["is_shared"].AsInt);
    }

    [Fact]
    public void MnemonicKindThatTheWordLacksShowsNone()
    {
        // book 10001's words have no system mnemonics
        var output = Client.LoggedIn("study09", "13720000009", (id, pwd) =>
        {
            // Book 10001 is granted and saved as the account's book before login, so the first
            // word has no system mnemonic.
            Assert.True(MemoryerServer.GrantBook("study09", 10001));
            Client.Post("userconfig.php", "act", "save", "id", id, "pwd", pwd, "book_id", "10001");
        }).End("click bCloseTip\nclick bWhite\nclick bStart\nwait 3\nkey LeftArrow\nclick bMem\nclick bMemH\nshow\nkey LeftArrow\nwait 1");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("tMemTitle \"暂无:\"\n    tMemTip \"暂无\"", Client.LastShow(output));
    }

    // ---- time and the assistant ----

    [Fact]
    public void AssistantWelcomesThenSixtyIdleSecondsPauseTheTimerUntilOk()
    {
        // After 25 seconds, the assistant greets with a dance and no modal panel. After 65 idle
        // seconds, the pause message appears, and yesButton must close it.
        var shows = Client.Shows(Start("study08", "13720000008", "bWhite").End("wait 25\nshow\nwait 40\nshow\nclick yesButton\nshow"));
        Assert.Contains("  sA animator=dance\n    tTalk \"欢迎回来，study08！波波已经等你好久啦！\"", shows[0]);
        Assert.DoesNotContain("modalPanelObject", shows[0]);
        Assert.Contains("Message \"您长时间没有操作，计时暂停\"\n    yesButton [button]\n    yesButtonText \"确定\"", shows[1]);
        Assert.DoesNotContain("modalPanelObject", shows[2]);
    }
}
