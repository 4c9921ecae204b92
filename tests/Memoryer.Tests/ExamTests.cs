/*
 * Drives the exam scene through a real program process started by Client, feeding it a script of
 * input commands and asserting on the text dumps that each `show` command prints. Each test first
 * makes its own account name and phone through the service, then logs in by commands, so the tests
 * do not share study or exam records. Client.Shows splits the output into dumps in script order,
 * so each `shows[i]` index depends on how many `show` commands come before it. MemoryTest builds
 * the memory-test script from the Groups table, and the book tests build theirs from the Start,
 * Wrong, Next and Again fragments.
 */
using System.Text.RegularExpressions;

// The exam scene and its two test screens (exammem, examword), reached from the login as a user would.
public class ExamTests
{
    // ---- memory test (exammem) ----

    // each group of words: the seconds of its timed pages, then the answer of its spelling or choice page
    static readonly (int Sec, string Answer)[] Groups =
        { (15, "circe"), (15, "oceanus"), (15, "surplus"), (15, "impregnable"), (14, "metis"), (14, "thanatos"), (18, "1"), (18, "2"), (18, "1") };

    // From the first intro page to the end page: answers every page (sums with the arrows, F and J, the first
    // spelling mended with Backspace), or lets every question time out.
    static string MemoryTest(bool answer)
    {
        // The three Space presses pass the intro pages, and the long wait that follows carries the
        // script to the first group's timed pages.
        var c = new List<string> { "key Space", "key Space", "key Space", "wait 105.5" };
        // Five answer keys, one for each sum question in a group; each is followed by a 3.1 s wait
        // so that each key falls on its own question.
        string[] sums = { "LeftArrow", "RightArrow", "F", "J", "F" };
        for (int g = 0; g < Groups.Length; g++)
        {
            // The half second added to Sec lets the last timed page finish before Space; for
            // example, group 0 waits 15.5 s.
            c.Add("wait " + Groups[g].Sec + ".5");
            c.Add("key Space");
            // When questions should time out, nothing is typed: the six spelling groups (g < 6)
            // wait 25 + 12 = 37.5 s and the three choice groups wait 25 + 10 = 35.5 s.
            if (!answer) { c.Add("wait " + (25 + (g < 6 ? 12 : 10)) + ".5"); continue; }
            foreach (string k in sums) { c.Add("key " + k); c.Add("wait 3.1"); }
            // "cirx" then Backspace leaves "cir", which the first show captures as "cir__"
            // (asserted as shows[1]); "ce" then completes "circe", and the second show captures
            // the right-answer page.
            if (g == 0) c.AddRange(new[] { "keys cirx", "key Backspace", "show", "keys ce", "show" });
            else c.Add("keys " + Groups[g].Answer);
            c.Add("wait 2.1");
        }
        // Space after the last group leads to four end questions, answered with the digits 2, 2,
        // 3, 1 at 2.1 s intervals; in the timeout case, a 40.5 s wait lets them lapse instead.
        c.Add("key Space");
        if (answer) foreach (char a in "2231") { c.Add("keys " + a); c.Add("wait 2.1"); }
        else c.Add("wait 40.5");
        // These two shows become the last two dumps of the test: the accuracy page, then the
        // engine page after Space.
        c.AddRange(new[] { "show", "key Space", "show" });
        return string.Join("\n", c);
    }

    /// <summary>
    /// An account made with used: false lands in exammem straight after login, which shows[0]
    /// checks; shows[1] and shows[2] come from group 0, shows[3] and shows[4] from the end, and
    /// shows[5] from after Escape.
    /// </summary>
    [Fact]
    public void MemoryTestOnFirstLoginNamesTheEngineAndEscapeGoesToMain()
    {
        Client.Account("exam01", Client.Password, "13730000001", used: false);
        var shows = Client.Shows(new Client().End(Client.Login("exam01", Client.Password) + "\nshow\n" + MemoryTest(true) + "\nkey Escape\nwait 1\nshow"));
        Assert.StartsWith(" exammem", shows[0]);
        Assert.Contains("第一次使用Memoryer背单词软件的用户", shows[0]);
        Assert.Contains("tAnswer \"cir__\"", shows[1]);
        Assert.Contains("tIntro \"正确\\n正确答案是:\\ncirce\"", shows[2]);
        Assert.Contains("单词正确率为 100.0", shows[3]);
        // The assigned engine may be any of these five names, so the test matches the whole set
        // rather than a single name.
        Assert.Matches("您将要使用的是 (A01|B03|C04|D05|EV06) 号记忆引擎", shows[4]);
        Assert.StartsWith(" main", shows[5]);
    }

    /// <summary>
    /// With every question timed out, the accuracy is 0.0 and the engine comes from a different set
    /// of five; entering bMem again on the same day is refused, and the program stays in the exam
    /// scene.
    /// </summary>
    [Fact]
    public void MemoryTestFromBMemAllTimedOutThenRefusedWithinSixMonths()
    {
        var shows = Client.Shows(Client.LoggedIn("exam02", "13730000002").End("click bExam\nclick bMem\nshow\n" + MemoryTest(false) +
            "\nkey Escape\nwait 1\nclick bExam\nclick bMem\nshow"));
        Assert.StartsWith(" exammem", shows[0]);
        Assert.Contains("单词正确率为 0.0", shows[1]);
        Assert.Matches("您将要使用的是 (Q18|R12|SK2|TO6|U911) 号记忆引擎", shows[2]);
        // The expected date comes from the test machine's clock in yyyy-MM-dd form, so it must
        // match the day on which the test was taken.
        Assert.Contains("Message \"您上次测试时间为" + DateTime.Now.ToString("yyyy-MM-dd") + "，6个月内不能够再次测试。\"", shows[3]);
        Assert.StartsWith(" exam at", shows[3]);
    }

    /// <summary>
    /// Escape after the intro opens pQuit; 20 s later tSec has not moved, so the countdown is held
    /// while the panel is open. N resumes it, and 1.5 s later tSec is two lower; Y leaves, and the
    /// first-login intro shows again on re-entry, so nothing was recorded.
    /// </summary>
    [Fact]
    public void MemoryTestEscapeAsksToQuitNGoesOnYLeavesUntested()
    {
        var shows = Client.Shows(Client.LoggedIn("exam03", "13730000003").End("click bExam\nclick bMem\nkey Space\nkey Space\nkey Space\nwait 2\n" +
            "key Escape\nshow\nwait 20\nshow\nkey N\nwait 1.5\nshow\nkey Escape\nkey Y\nwait 1\nclick bExam\nclick bMem\nshow"));
        string sec = Regex.Match(shows[0], "tSec \"(\\d+)\"").Groups[1].Value;
        Assert.Contains("pQuit", shows[0]);
        Assert.Contains("pQuit", shows[1]);
        Assert.Contains("tSec \"" + sec + "\"", shows[1]);
        Assert.Contains("sprite=exam/zeus", shows[1]);
        Assert.DoesNotContain("pQuit", shows[2]);
        Assert.Contains("tSec \"" + (int.Parse(sec) - 2) + "\"", shows[2]);
        Assert.StartsWith(" exammem", shows[3]);
        Assert.Contains("第一次使用Memoryer背单词软件的用户", shows[3]);
    }

    // ---- book test (exam's bBook, examword) ----

    const string Start = "\nclick bBookStart\nwait 2\nkey Space";
    /// <summary>
    /// Twelve q's make a wrong spelling answer, and the 3.2 s wait lets the feedback page move on
    /// to the next question.
    /// </summary>
    const string Wrong = "\nkeys qqqqqqqqqqqq", Next = "\nwait 3.2";
    /// <summary>
    /// Space leaves the result page, and the script reopens the book list so that the dump shows
    /// what was saved.
    /// </summary>
    const string Again = "\nkey Space\nwait 1\nclick bExam\nclick bBook\nwait 1";

    /// <summary>
    /// The account holds no grant for the Cet4 book, so one test is allowed and then refused. The
    /// dumps are the book list, the Cet4 entry, question 1, its feedback, the result after five
    /// wrong answers, and the list again.
    /// </summary>
    [Fact]
    public void BookTestOfAPaidBookIsSavedShownAndNotAllowedAgain()
    {
        var shows = Client.Shows(Client.LoggedIn("exam04", "13730000004").End("click bExam\nclick bBook\nwait 1\nshow\nclick bCet4\nshow" + Start +
            "\nshow" + Wrong + "\nshow" + Next + string.Concat(Enumerable.Repeat(Wrong + Next, 4)) + "\nshow" +
            Again + "\nclick bCet4\nshow"));
        Assert.Contains("tBook1 \"该课本还没有进行过测试，可以测试！\"", shows[0]);
        Assert.Contains("Label \"基础英语入门\"", shows[0]);
        Assert.Contains("Label \"大学英语四级词汇\"", shows[1]);
        Assert.DoesNotContain("bMem", shows[1]);
        // Carriage returns are removed so that the trailing "\n" matches whatever line endings the
        // process wrote.
        Assert.Contains("bBookStart [button]\n", shows[1].Replace("\r", ""));
        Assert.Contains("tCount \"题目 - 1/5\"", shows[2]);
        Assert.Contains("tSec \"15\"", shows[2]);
        Assert.Matches("tWord \"[^\"]*_[^\"]*\"", shows[2]);
        Assert.Contains("tIntro \"错误！正确答案是：", shows[3]);
        // After an answer, tWord holds the whole word, with no blanks left in it.
        Assert.DoesNotContain("_", Regex.Match(shows[3], "tWord \"[^\"]*\"").Value);
        Assert.Contains("总计测试单词数量为：5个\\n其中正确数量为：0个", shows[4]);
        Assert.StartsWith(" exam at", shows[5]);
        Assert.Matches("tBook1 \"第一次测试   时间:\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d   正确率:0%\"", shows[5]);
        Assert.Contains("tBook2 \"您没有开通该课本权限，已经进行过一次测试，无法再次测试\"", shows[5]);
        Assert.Contains("bBookStart [button] not-interactable", shows[5]);
    }

    [Fact]
    public void EveryLexiconButtonListsItsBook()
    {
        // Buttons and books pair up by index; each click must select item0 with its matching
        // book's label.
        var buttons = new[] { "bFree", "bPrimary", "bJunior", "bSenior", "bCet4", "bCet6", "bToefl", "bPost", "bIelts" };
        var books = new[] { "基础英语入门", "小学英语词汇", "初中英语词汇", "高中英语词汇", "大学英语四级词汇", "大学英语六级词汇", "托福词汇", "考研英语词汇", "雅思词汇" };
        var output = Client.LoggedIn("exam09", "13730000009").End("click bExam\nclick bBook\nwait 1" + string.Concat(buttons.Select(b => "\nclick " + b + "\nshow")));
        var shows = Client.Shows(output);
        for (int i = 0; i < buttons.Length; i++) Assert.Contains("item0 [on]\n        Label \"" + books[i] + "\"", shows[i].Replace("\r", ""));
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void BookTestCountsRightAnswersAndAFreeBookStaysOpen()
    {
        // book 30002's words; a page takes the first of the same length (green before black: black is wrong)
        string page = string.Concat(new[] { "red", "blue", "green", "black" }.Select(w =>
            "\nkeys " + w + string.Concat(Enumerable.Repeat("\nkey Backspace", w.Length)))) + "\nkeys yellow\nwait 3.2";
        // Five pages with the same keystrokes give 4 right out of 5, hence 80.0 and 80%; item1 is
        // the free book, so tBook2 still allows another test.
        var shows = Client.Shows(Client.LoggedIn("exam05", "13730000005").End("click bExam\nclick bBook\nwait 1\nclick item1" + Start +
            string.Concat(Enumerable.Repeat(page, 5)) + "\nshow" + Again + "\nclick item1\nshow"));
        Assert.Contains("总计测试单词数量为：5个\\n其中正确数量为：4个\\n正确率为：80.0", shows[0]);
        Assert.Matches("tBook1 \"第一次测试   时间:[^\"]*正确率:80%\"", shows[1]);
        Assert.Contains("tBook2 \"您开通了该课本的权限，可以测试\"", shows[1]);
        Assert.DoesNotContain("bBookStart [button] not-interactable", shows[1]);
    }

    [Fact]
    public void BookTestOfAGrantedPaidBookIsAllowedAgain()
    {
        // Before login, a book test record for 40001 is saved with 5 listened and 3 right, which
        // shows as 60%, with its time cut to minutes; the grant then lets the paid book be tested
        // again.
        var show = Client.LastShow(Client.LoggedIn("exam06", "13730000006", (id, pwd) =>
        {
            Client.Post("userexam.php", "act", "savebook", "id", id, "pwd", pwd,
                "book_id", "40001", "test_id", "0", "test_time", "2026-01-02 03:04:05", "listen_num", "5", "listen_right", "3");
            Assert.True(MemoryerServer.GrantBook("exam06", 40001));
        }).End("click bExam\nclick bBook\nwait 1\nclick bCet4\nshow"));
        Assert.Contains("tBook1 \"第一次测试   时间:2026-01-02 03:04   正确率:60%\"", show);
        Assert.Contains("tBook2 \"您开通了该课本的权限，可以测试\"", show);
        Assert.DoesNotContain("bBookStart [button] not-interactable", show);
    }

    [Fact]
    public void BookTestEscapeAsksToQuitNGoesOnYLeavesUnsaved()
    {
        // This is the book-test version of the memory-test Escape check; 1/17 shows that this
        // book's test has 17 questions, and leaving with Y saves nothing, so the book still reads
        // as untested.
        var shows = Client.Shows(Client.LoggedIn("exam07", "13730000007").End("click bExam\nclick bBook\nwait 1" + Start + "\nwait 2\nkey Escape\nshow\n" +
            "wait 20\nshow\nkey N\nwait 1.5\nshow\nkey Escape\nkey Y\nwait 1\nclick bExam\nclick bBook\nwait 1\nshow"));
        string sec = Regex.Match(shows[0], "tSec \"(\\d+)\"").Groups[1].Value;
        Assert.Contains("pQuit", shows[0]);
        Assert.Contains("tSec \"" + sec + "\"", shows[1]);
        Assert.Contains("tCount \"题目 - 1/17\"", shows[1]);
        Assert.DoesNotContain("pQuit", shows[2]);
        Assert.Contains("tSec \"" + (int.Parse(sec) - 2) + "\"", shows[2]);
        Assert.Contains("tBook1 \"该课本还没有进行过测试，可以测试！\"", shows[3]);
    }

    // ---- lesson test (exam's bLesson, examword) ----

    [Fact]
    public void LessonTestListsTheBooksLessonsAndSavesWithSavelesson()
    {
        // After bLessonStart, 15.1 s lets question 1 time out and 75.5 s lets the rest run to the
        // result page. Back on the list, item0 is still untested until item1, the lesson just
        // taken, is clicked and shows its record.
        var shows = Client.Shows(Client.LoggedIn("exam08", "13730000008").End("click bExam\nclick bLesson\nwait 1\nshow\nclick item1\n" +
            "click bLessonStart\nwait 2\nkey Space\nshow\nwait 15.1\nshow\nwait 75.5\nshow\nkey Escape\nwait 1\n" +
            "click bExam\nclick bLesson\nwait 1\nshow\nclick item1\nshow"));
        Assert.Contains("item0 [on]\n        Label \"基础英语入门 - 水果\"", shows[0].Replace("\r", ""));
        Assert.Contains("Label \"基础英语入门 - 第3课\"", shows[0]);
        Assert.Contains("tLesson1 \"本课你还没有进行过测试\"", shows[0]);
        Assert.Contains("tCount \"题目 - 1/5\"", shows[1]);
        Assert.Contains("tIntro \"超时！正确答案是：", shows[2]);
        Assert.Contains("总计测试单词数量为：5个\\n其中正确数量为：0个", shows[3]);
        Assert.Contains("tLesson1 \"本课你还没有进行过测试\"", shows[4]);
        Assert.Matches("tLesson1 \"第一次测试时间:\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d正确率:0%\"", shows[5]);
    }
}
