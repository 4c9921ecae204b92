// The rules that the screens rest on, in-process: WordSort's queue, Global's study days and study
// records, AppData's lookups and lesson choice. Each test starts from fresh static state.
[Collection("static")]
public class RuleTests
{
    /// <summary>
    /// Reruns the static initializers of Global, Global.User, AppData and WordSort, so every test
    /// starts with empty lists and default settings. It then pins AppData.BelvotoNow, so study days
    /// are counted from a known moment. The Collection("static") attribute stops xUnit from running
    /// these tests in parallel with other classes in that collection that share this static state.
    /// </summary>
    public RuleTests()
    {
        foreach (var t in new[] { typeof(Global), typeof(Global.User), typeof(AppData), typeof(WordSort) }) t.TypeInitializer.Invoke(null, null);
        AppData.BelvotoNow = new DateTime(2026, 12, 10, 9, 0, 0);
    }

    /// <summary>
    /// Builds a lesson and adds each of its words to AppData.WordList with LexiconId = bookId /
    /// 10000, then registers the lesson in AppData.LessonList. Book 30001 gives lexicon 3 and book
    /// 40001 gives lexicon 4, so a word id used in two books is listed once per lexicon.
    /// </summary>
    static AppData.LessonInfo Lesson(int lessonId, int bookId, params int[] words)
    {
        var lesson = new AppData.LessonInfo { LessonId = lessonId, BookId = bookId };
        foreach (var w in words)
        {
            lesson.WordList.Add(new AppData.LessonInfo.TinyWordInfo { WordId = w });
            AppData.WordList.Add(new AppData.WordInfo { LexiconId = bookId / 10000, WordId = w, Word = "w" + w });
        }
        AppData.LessonList.Add(lesson);
        return lesson;
    }

    [Fact]
    public void SavedQueueResumesWithoutCompletedWords()
    {
        // The saved queue holds words 1, 2 and 3, and word 2 is already complete. InitWord with
        // false is expected to resume that queue without word 2, leaving 1 and 3.
        var lesson = Lesson(1, 30001, 1, 2, 3);
        lesson.WordQueue = "1,2,3,";
        lesson.CompleteWordList.Add(2);
        WordSort.InitWord(lesson, false, 0);
        Assert.Equal(new[] { 1, 3 }, WordSort.GetQueue());
    }

    [Fact]
    public void WrongWordComesBackLaterAndIsDifficult()
    {
        var lesson = Lesson(1, 30001, 1, 2, 3, 4, 5, 6);
        // With true, a fresh queue is built, and each of the six words is expected to appear in
        // it.
        WordSort.InitWord(lesson, true, 0);
        Assert.Equal(6, WordSort.GetQueue().Distinct().Count());
        int first = WordSort.GetNextWord();
        // A wrong answer puts the word back early, at index 1 to 3, and again at the end of the
        // queue. It also adds the word to DifficultVocabulary and counts one WrongTimes.
        WordSort.SetResult(first, false);
        var queue = WordSort.GetQueue();
        int again = queue.IndexOf(first);
        Assert.InRange(again, 1, 3);
        Assert.Equal(first, queue[queue.Count - 1]);
        Assert.Contains(first, lesson.DifficultVocabulary);
        Assert.Equal(1, lesson.WordList.First(w => w.WordId == first).WrongTimes);
        Assert.False(WordSort.IsWordRemember(first));

        // A right answer marks the word as remembered and keeps it out of DifficultVocabulary.
        int next = WordSort.GetNextWord();
        WordSort.SetResult(next, true);
        Assert.True(WordSort.IsWordRemember(next));
        Assert.DoesNotContain(next, lesson.DifficultVocabulary);
    }

    /// <summary>
    /// Each row is box, book type, days since study and expected days. Box 5 gives 2 for book type
    /// 0 but 1 for book type 1. Box 6 gives 6 for type 0 studied today, and 3 for type 1 studied
    /// three days ago.
    /// </summary>
    [Theory]
    [InlineData(2, 0, 0, 0)]
    [InlineData(4, 0, 0, 1)]
    [InlineData(5, 0, 0, 2)]
    [InlineData(5, 1, 0, 1)]
    [InlineData(6, 0, 0, 6)]
    [InlineData(6, 1, 3, 3)]
    public void StudyDaysFollowTheBoxAndBookType(int box, int bookType, int daysAgo, int expected)
    {
        // StudyTime is set relative to the pinned BelvotoNow, so the elapsed days are exact.
        var lesson = new AppData.LessonInfo { BoxId = box, BookType = bookType, StudyTime = AppData.BelvotoNow.AddDays(-daysAgo) };
        Assert.Equal(expected, Global.GetStudyDays(lesson));
    }

    [Fact]
    public void BookRecordKeepsTheNewestRecordOfALesson()
    {
        Lesson(3000101, 30001, 1, 2, 3);
        Lesson(3000102, 30001, 4, 5);
        Lesson(3000103, 30001, 6);
        // Lesson 3000101 appears three times, with boxes 3, 4 and 2. The entry with the latest
        // study_time (box 4) must win, so word_array "2," fills DifficultVocabulary and word_mem
        // "3," fills FocusList. Its word_status "1,2,1,7;" must give word 1 RightTimes 2 and
        // UseMemId 7. complete_word "all" leaves CompleteWordList empty, "4," gives [4], and the
        // newest entry, lesson 3000103 with "none", is expected to become RecordLesson.
        string record = "{\"error\":0,\"lesson_list\":[" +
            "{\"book_id\":30001,\"lesson_id\":3000101,\"box_id\":3,\"study_loop\":0,\"study_time\":\"2026-12-01 10:00:00\",\"complete_word\":\"all\"}," +
            "{\"book_id\":30001,\"lesson_id\":3000101,\"box_id\":4,\"study_loop\":0,\"study_time\":\"2026-12-02 10:00:00\",\"complete_word\":\"all\"," +
            "\"word_array\":\"2,\",\"word_mem\":\"3,\",\"word_status\":\"1,2,1,7;\"}," +
            "{\"book_id\":30001,\"lesson_id\":3000101,\"box_id\":2,\"study_loop\":0,\"study_time\":\"2026-11-30 10:00:00\",\"complete_word\":\"all\"}," +
            "{\"book_id\":30001,\"lesson_id\":3000102,\"box_id\":2,\"study_loop\":0,\"study_time\":\"2026-12-03 10:00:00\",\"complete_word\":\"4,\",\"word_queue\":\"5,\"}," +
            "{\"book_id\":30001,\"lesson_id\":3000103,\"box_id\":2,\"study_loop\":0,\"study_time\":\"2026-12-04 10:00:00\",\"complete_word\":\"none\"}]}";

        Assert.Equal(0, Global.LoadBookRecord(record));

        var first = AppData.GetLessonById(3000101);
        Assert.Equal(4, first.BoxId);
        Assert.Empty(first.CompleteWordList);
        Assert.Equal(new[] { 2 }, first.DifficultVocabulary);
        Assert.Equal(new[] { 3 }, first.FocusList);
        Assert.Equal(2, first.WordList[0].RightTimes);
        Assert.Equal(7, AppData.GetWordById(1).UseMemId);
        Assert.Equal(new[] { 4 }, AppData.GetLessonById(3000102).CompleteWordList);
        Assert.Same(AppData.GetLessonById(3000103), Global.User.RecordLesson);
        // A response with a nonzero error code makes LoadBookRecord return -1 rather than 0.
        Assert.Equal(-1, Global.LoadBookRecord("{\"error\":-3}"));
    }

    [Fact]
    public void LookupsUseTheCurrentLexiconUnlessNamed()
    {
        // Word 1 exists in both lexicon 3 and lexicon 4, and CurrentLexiconId 3 makes lexicon 3
        // the default for lookups without a lexicon argument.
        Lesson(3000101, 30001, 1);
        Lesson(4000101, 40001, 1);
        AppData.WordIdList.Add(new AppData.WordIdInfo { WordId = 1, Word = "apple", Divide = "ap,ple" });
        Global.User.CurrentLexiconId = 3;

        Assert.Equal(3, AppData.GetWordById(1).LexiconId);
        Assert.Equal(4, AppData.GetWordById(1, 4).LexiconId);
        Assert.Null(AppData.GetWordById(9));
        // A lesson in another lexicon is found only when that lexicon is named.
        Assert.Null(AppData.GetLessonById(4000101));
        Assert.Equal(40001, AppData.GetLessonById(4000101, 4).BookId);
        // Looking up "Apple" finds the entry stored as "apple", so the match ignores case.
        Assert.Equal("ap,ple", AppData.FindDivideInWordIdList("Apple").Divide);
        Assert.Null(AppData.FindDivideInWordIdList("pear"));
    }

    [Fact]
    public void LessonToStudyIsTheInterruptedOneElseTheFirstDue()
    {
        var early = Lesson(3000101, 30001, 1);
        var due = Lesson(3000102, 30001, 2);
        var notDue = Lesson(3000103, 30001, 3);
        // Lesson early was studied now in box 4, due two days ago in box 4, and notDue three days
        // ago in box 6.
        early.BoxId = 4; early.StudyTime = AppData.BelvotoNow;
        due.BoxId = 4; due.StudyTime = AppData.BelvotoNow.AddDays(-2);
        notDue.BoxId = 6; notDue.StudyTime = AppData.BelvotoNow.AddDays(-3);
        foreach (var l in new[] { early, due, notDue })
            AppData.LessonInBox.Add(new AppData.TinyLessonInfo { book_id = l.BookId, lesson_id = l.LessonId, box_id = l.BoxId, study_time = l.StudyTime });

        // For these rows the sorted order puts the oldest study_time first.
        AppData.SortLessonInBox();
        Assert.Equal(new[] { 3000103, 3000102, 3000101 }, AppData.LessonInBox.Select(t => t.lesson_id));
        // With no interrupted lesson, the first due lesson is chosen: notDue is skipped and due is
        // picked.
        AppData.SetLessonAbleStudy();
        Assert.Same(due, Global.User.CurrentLesson);

        Global.User.CurrentLesson = null;
        // Once an interrupted lesson is recorded, it is chosen even though it is not due.
        Global.User.RecordLesson = early;
        AppData.SetLessonAbleStudy();
        Assert.Same(early, Global.User.CurrentLesson);
    }
}
