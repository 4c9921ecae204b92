/*
 * Keeps the app's loaded words, books, lessons and test results in static lists, with lookups over
 * them and the choice of the next lesson to study. Each lookup scans a list in order and returns
 * the first match, or null if nothing matches. Given lexicon 0, the word and lesson lookups use
 * Global.User.CurrentLexiconId instead. A lesson has no lexicon field of its own: both
 * GetLessonById and SetLessonAbleStudy take the lexicon as the book id divided by 10000.
 * SetLessonAbleStudy walks LessonInBox in list order, so run SortLessonInBox first if the earliest
 * study time should win.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class AppData
{
    #region 数据结构
    /// <summary>
    /// A word is identified by WordId and LexiconId together, since GetWordById matches on both;
    /// the same WordId can occur once per lexicon.
    /// </summary>
    public class WordInfo
    {
        public int LexiconId;
        public int WordId;
        public string Word = string.Empty;
        public string Ipauk = string.Empty;
        public string Ipaus = string.Empty;
        public string Explain = string.Empty;
        public List<string> Chn = new List<string>();
        public List<string> Eng = new List<string>();
        public int UseMemId;
        public List<Mnemonic> MemList = new List<Mnemonic>();
    }

    /// <summary>
    /// FindDivideInWordIdList compares Word with input that has been trimmed and lowercased, so an
    /// entry can only be found if Word is stored in lower case without surrounding spaces.
    /// </summary>
    public class WordIdInfo
    {
        public int WordId;
        public string Word = string.Empty;
        public string Divide = string.Empty;
    }

    public class Mnemonic
    {
        public int Id;
        public string Word = string.Empty;
        public string Context = string.Empty;
        public int MemType;
        public int UserId;
        public DateTime DateCreate;
        public string UserName = string.Empty;
        public string NickName = string.Empty;
        public bool IsShared;
        public int Used;
        public int OldUsed;
    }

    public class BookInfo
    {
        public int BookId;
        public int LexiconId;
        public int BookVerId;
        public string BookName = string.Empty;
        public string BookIntro = string.Empty;
        public string BookTag = string.Empty;
        public int BookType;
        public bool UserPermission;
    }

    public class LessonInfo
    {
        public class TinyWordInfo
        {
            public int WordId;
            public int RightTimes;
            public int WrongTimes;
            public int MemId;
        }

        public int LessonId;
        /// <summary>
        /// The lexicon is encoded in the book id: GetLessonById uses BookId / 10000, so with
        /// integer division BookId 30012 belongs to lexicon 3.
        /// </summary>
        public int BookId;
        public string BookPosition = string.Empty;
        public int LessonNumber;
        public string LessonName = string.Empty;
        public int BookType;
        public int BoxId;
        public DateTime StudyTime;
        public int StudyLoop;
        public string WordQueue = string.Empty;
        public int LessonTimer;
        public List<TinyWordInfo> WordList = new List<TinyWordInfo>();
        public List<int> CompleteWordList = new List<int>();
        public List<int> DifficultVocabulary = new List<int>();
        public List<int> FocusList = new List<int>();

        public bool IsWordComplete(int wordId)
        {
            return CompleteWordList.Contains(wordId);
        }

        public bool IsWordDv(int wordId)
        {
            return DifficultVocabulary.Contains(wordId);
        }

        public bool IsWordFocus(int wordId)
        {
            return FocusList.Contains(wordId);
        }

        /// <summary>
        /// Returns 1 and leaves the list unchanged when the word is already focused, and 0 after
        /// adding it, so this path never adds a duplicate.
        /// </summary>
        public int WordFocus(int wordId)
        {
            if (FocusList.Contains(wordId))
            {
                return 1;
            }
            FocusList.Add(wordId);
            return 0;
        }

        /// <summary>
        /// Returns 0 when the word was removed and -1 when it was not in the list; List.Remove
        /// removes only the first occurrence.
        /// </summary>
        public int WordDelFocus(int wordId)
        {
            return FocusList.Remove(wordId) ? 0 : -1;
        }
    }

    /// <summary>
    /// An entry of LessonInBox; SetLessonAbleStudy reads the lexicon from book_id / 10000, as
    /// GetLessonById does for LessonInfo.BookId.
    /// </summary>
    public class TinyLessonInfo
    {
        public int book_id;
        public int lesson_id;
        public int box_id;
        public DateTime study_time;
    }

    public class BookTestInfo
    {
        public int book_id;
        public int test_id;
        public DateTime test_time;
        public int word_num;
        public int word_right;
        public int explain_num;
        public int explain_right;
        public int listen_num;
        public int listen_right;
        public int valid_exam_sec;
        public int total_exam_sec;
    }

    /// <summary>
    /// Has every field of BookTestInfo plus lesson_id; GetLessonList matches both book_id and
    /// lesson_id.
    /// </summary>
    public class LessonTestInfo : BookTestInfo
    {
        public int lesson_id;
    }
    #endregion

    #region 数据
    /// <summary>
    /// All data members are static, so these lists form one store that every caller shares;
    /// SortLessonInBox and the focus methods are the only code here that changes them.
    /// </summary>
    public static List<WordIdInfo> WordIdList = new List<WordIdInfo>();
    public static List<WordInfo> WordList = new List<WordInfo>();
    public static List<BookInfo> BookList = new List<BookInfo>();
    public static List<LessonInfo> LessonList = new List<LessonInfo>();
    public static List<TinyLessonInfo> LessonInBox = new List<TinyLessonInfo>();
    public static List<int> StudyWordList = new List<int>();
    public static List<BookTestInfo> BookTestList = new List<BookTestInfo>();
    public static List<LessonTestInfo> LessonTestList = new List<LessonTestInfo>();

    public static WordInfo CurrentWord = null;
    /// <summary>
    /// Both timestamps take DateTime.Now once, when the class's static fields are initialized, not
    /// each time they are read.
    /// </summary>
    public static DateTime BelvotoNow = DateTime.Now;
    public static DateTime CurrentUserLoginTime = DateTime.Now;
    public static int BookTestDataHasLoad = 0;
    public static int LessonTestDataHasLoad = 0;
    public static int TestKind = 0;
    public static int TestLexiconId = 0;
    public static int TestBookId = 0;
    public static int TestLessonId = 0;
    #endregion

    #region 查找
    /// <summary>
    /// A lexiconId of 0 stands for the current user's lexicon, so lexicon 0 itself cannot be asked
    /// for explicitly; returns null when no word matches.
    /// </summary>
    public static WordInfo GetWordById(int wordId, int lexiconId = 0)
    {
        if (lexiconId == 0)
        {
            lexiconId = Global.User.CurrentLexiconId;
        }
        foreach (WordInfo w in WordList)
        {
            if (w.WordId == wordId && w.LexiconId == lexiconId)
            {
                return w;
            }
        }
        return null;
    }

    public static LessonInfo GetLessonById(int lessonId, int lexiconId = 0)
    {
        if (lexiconId == 0)
        {
            lexiconId = Global.User.CurrentLexiconId;
        }
        foreach (LessonInfo l in LessonList)
        {
            // Example: lessonId 5 with lexicon 3 matches a lesson with BookId 30012, because 30012
            // / 10000 is 3.
            if (l.LessonId == lessonId && l.BookId / 10000 == lexiconId)
            {
                return l;
            }
        }
        return null;
    }

    public static BookInfo GetBookById(int bookId)
    {
        foreach (BookInfo b in BookList)
        {
            if (b.BookId == bookId)
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Despite the name, returns the test results of one book; the result is a new list, empty
    /// rather than null when there are none.
    /// </summary>
    public static List<BookTestInfo> GetBookList(int bookId)
    {
        List<BookTestInfo> list = new List<BookTestInfo>();
        foreach (BookTestInfo t in BookTestList)
        {
            if (t.book_id == bookId)
            {
                list.Add(t);
            }
        }
        return list;
    }

    public static List<LessonTestInfo> GetLessonList(int bookId, int lessonId)
    {
        List<LessonTestInfo> list = new List<LessonTestInfo>();
        foreach (LessonTestInfo t in LessonTestList)
        {
            if (t.book_id == bookId && t.lesson_id == lessonId)
            {
                list.Add(t);
            }
        }
        return list;
    }

    /// <summary>
    /// The input is trimmed and lowercased on each comparison, so " Hello " finds the entry
    /// "hello"; a null word throws NullReferenceException.
    /// </summary>
    public static WordIdInfo FindDivideInWordIdList(string word)
    {
        foreach (WordIdInfo w in WordIdList)
        {
            if (w.Word == word.Trim().ToLower())
            {
                return w;
            }
        }
        return null;
    }

    /// <summary>
    /// CurrentWord must be set before this is called, or the loop throws NullReferenceException;
    /// returns the first mnemonic posted by the current user.
    /// </summary>
    public static Mnemonic FindMemPostByCurrentUser()
    {
        foreach (Mnemonic m in CurrentWord.MemList)
        {
            if (m.UserId == Global.User.UserId)
            {
                return m;
            }
        }
        return null;
    }
    #endregion

    #region 课时安排
    public static void SortLessonInBox()
    {
        // Sorts in place with the earliest study_time first; List.Sort is not stable, so lessons
        // with equal times may swap places.
        LessonInBox.Sort((a, b) => a.study_time.CompareTo(b.study_time));
    }

    /// <summary>
    /// Precedence: an existing CurrentLesson is kept; otherwise RecordLesson is used; otherwise the
    /// first box entry for the current book whose GetStudyDays is 0 or less. If none qualifies,
    /// CurrentLesson is left as it was.
    /// </summary>
    public static void SetLessonAbleStudy()
    {
        if (Global.User.CurrentLesson != null)
        {
            return;
        }
        if (Global.User.RecordLesson != null)
        {
            Global.User.CurrentLesson = Global.User.RecordLesson;
            return;
        }
        foreach (TinyLessonInfo tiny in LessonInBox)
        {
            // A book_id below 10000 gives lexicon 0, which GetLessonById replaces with the current
            // user's lexicon.
            LessonInfo lesson = GetLessonById(tiny.lesson_id, tiny.book_id / 10000);
            if (tiny.book_id == Global.User.CurrentBookId && lesson != null && Global.GetStudyDays(lesson) <= 0)
            {
                Global.User.CurrentLesson = lesson;
                return;
            }
        }
    }
    #endregion

    /// <summary>
    /// Copies each pair of data into a form field and returns a WWW that posts the form to url;
    /// Unity's WWW starts the request when it is constructed, so the caller waits on the returned
    /// object.
    /// </summary>
    public static WWW POST(string url, JSONStr data)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> pair in data.Pairs)
        {
            form.AddField(pair.Key, pair.Value);
        }
        return new WWW(url, form);
    }
}
