/*
 * Static state and helpers for a word-study client, centred on one logged-in user. It holds
 * configuration values, numeric codes for boxes, lexicons, platforms, memory engines and button
 * answers, and the mutable `User` and `UserStatus` counters that the rest of the program reads and
 * updates during a session. The request helpers build `JSONStr` bodies from `User` fields, append
 * a script name to `Server` and hand them to `AppData.POST`, returning the `WWW` for the caller to
 * wait on. The loader helpers take the server's reply text and rebuild client state from it.
 * `LoadBookRecord` restores per-lesson progress in exactly the comma and semicolon formats that
 * `SaveLessonRecord` writes, so the two must change together.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;


/// <summary>
/// Never instantiated: every member is static or a nested type, so all state is process-wide and
/// shared by every caller.
/// </summary>
public class Global
{
    #region 版本信息
    /// <summary>
    /// Version numbers kept as separate integers; nothing in this class combines or compares them.
    /// </summary>
    public static int MajorVer = 0;
    public static int MinorVer = 0;
    public static int RevisionVer = 0;
    /// <summary>
    /// Gates `Log`, `Warn` and `Error`: only the value 1 lets messages reach the Unity console, and
    /// any other value silences all three.
    /// </summary>
    public static int DebugMode = 0;
	public static int DebugDayNum = 0;
	public static Texture2D Welcome = null;
    /// <summary>
    /// Read-only file name; nothing in this class opens it.
    /// </summary>
    public static readonly string DebugFile = "config.txt";

	/// <summary>
	/// Base addresses for the web, API and voice services. The request helpers below append a
	/// script name such as "userstatistic.php" to `Server`, so it must end with a slash.
	/// </summary>
	public static string WebServer = "http://www.wordstudy.example/api/word/";
    public static string Server = "http://203.0.113.10/api/word/";
    public static string VoiceServer = "http://voice.wordstudy.example/";
    /// <summary>
    /// Defaults to the Android platform string, while `ClientType` starts at 0, which matches none
    /// of the `CLIENT_TYPE_` codes; something else is expected to set both together.
    /// </summary>
    public static string Platform = Global.PLATFORM_ANDROID;
    public static int ClientType = 0;

    public const int TIME_SCALE = 20;//时间倍增
    #endregion

    #region 常量定义

    /// <summary>
    /// Box ids for a lesson's stage. `GetStudyDays` switches on these values, and
    /// `SaveLessonRecord` sends them as "box_id" and "old_box_id". `LoadBookRecord` compares them
    /// numerically, so a higher id counts as further along.
    /// </summary>
    public const int INITBOX = 0;
    public const int ALLBOX = 1;
    public const int WHITEBOX = 2;
    public const int YELLOWBOX = 3;
    public const int GREENBOX = 4;
    public const int BLUEBOX = 5;
    public const int PURPLEBOX = 6;
    /// <summary>
    /// Default `CurrentBookId`. Integer division by 10000 gives 3, the same value as
    /// `LEXICON_FREE`, which matches how `LoadBookRecord` derives a lexicon argument from `BookId /
    /// 10000`.
    /// </summary>
    public const int FREE_BOOK_ID = 30001;

    /// <summary>
    /// Indexed by the `LEXICON_` constants below; for example `LEXICON_LIST[LEXICON_CET4]` is
    /// "cet4" and index 0 holds "null". Keep the order and the constants in step.
    /// </summary>
    public readonly static string[] LEXICON_LIST = 
    {
        "null",
        "junior",
        "senior",
        "free",
        "cet4",
        "primary",
        "cet6",
        "post",
        "ielts",
        "toefl"
    };

    /// <summary>
    /// Each value is the index of its name in `LEXICON_LIST`; they are declared out of numeric
    /// order, so check the array rather than the declaration order when adding one.
    /// </summary>
    public const int LEXICON_FREE = 3;
    public const int LEXICON_PRIMARY = 5;
    public const int LEXICON_JUNIOR = 1;
    public const int LEXICON_SENIOR = 2;
    public const int LEXICON_CET4 = 4;
    public const int LEXICON_CET6 = 6;
    public const int LEXICON_POST = 7;
    public const int LEXICON_IELTS = 8;
    public const int LEXICON_TOEFL = 9;

    /// <summary>
    /// Platform names that `Platform` can hold, paired by position with the numeric `CLIENT_TYPE_`
    /// codes below.
    /// </summary>
    public const string PLATFORM_WIN = "win";
    public const string PLATFORM_ANDROID = "android";
    public const string PLATFORM_IPHONE = "iphone";
    public const string PLATFORM_IPAD = "ipad";
    public const string PLATFORM_EDITOR = "editor";

    /// <summary>
    /// Numeric client codes; the editor code is 99 rather than the next value in sequence.
    /// </summary>
    public const int CLIENT_TYPE_WIN = 1;
    public const int CLIENT_TYPE_ANDROID = 2;
    public const int CLIENT_TYPE_IPHONE = 3;
    public const int CLIENT_TYPE_IPAD = 4;
    public const int CLIENT_TYPE_EDITOR = 99;

    public const string ASSISTANT_WANZI = "AssistantWanzi";
    public const string ASSISTANT_FUZI = "AssistantFuzi";
    public const string ASSISTANT_LILY = "AssistantLily";
    public const string ASSISTANT_BOBO = "AssistantBobo";

    /// <summary>
    /// Twenty-one names indexed by the `ENGINE_` constants, with 0 for "NORMAL" and 1 to 20 for the
    /// rest. The array is not readonly, so its entries can be replaced at runtime.
    /// </summary>
    public static string[] ENGINE_LIST = 
    { 
        "NORMAL", 
        "A01", 
        "B03",
        "C04",
        "D05",
        "EV06",
        "F12",
        "GT6",
        "HU05",
        "I98",
        "JK8",
        "LM",
        "MK800",
        "N21",
        "OE9",
        "PIK3",
        "Q18",
        "R12",
        "SK2",
        "TO6",
        "U911"
    };

    /// <summary>
    /// Ids for the twenty non-normal engines in five groups of four levels numbered _1 to _5,
    /// running consecutively from 1 to 20 to match `ENGINE_LIST` positions.
    /// </summary>
    public const int ENGINE_NORMAL = 0; 
    public const int ENGINE_ONE_1 = 1; 
    public const int ENGINE_ONE_2 = 2; 
    public const int ENGINE_ONE_3 = 3; 
    public const int ENGINE_ONE_4 = 4; 
    public const int ENGINE_ONE_5 = 5; 
    public const int ENGINE_TWO_1 = 6; 
    public const int ENGINE_TWO_2 = 7; 
    public const int ENGINE_TWO_3 = 8; 
    public const int ENGINE_TWO_4 = 9; 
    public const int ENGINE_TWO_5 = 10; 
    public const int ENGINE_THREE_1 = 11; 
    public const int ENGINE_THREE_2 = 12;
    public const int ENGINE_THREE_3 = 13; 
    public const int ENGINE_THREE_4 = 14; 
    public const int ENGINE_THREE_5 = 15; 
    public const int ENGINE_FOUR_1 = 16; 
    public const int ENGINE_FOUR_2 = 17; 
    public const int ENGINE_FOUR_3 = 18; 
    public const int ENGINE_FOUR_4 = 19; 
    public const int ENGINE_FOUR_5 = 20; 

    /// <summary>
    /// Kinds of memory aid. `MEM_USER` and `MEM_NET` sit alongside the `FirstUserMem` and
    /// `FirstNetMem` message flags below.
    /// </summary>
    public const int MEM_HOMOPHONIC = 1;
    public const int MEM_CODING = 2;
    public const int MEM_MORPHEME = 3;
    public const int MEM_ANALOGY = 4;
    public const int MEM_NET = 5;
    public const int MEM_USER = 6;

    /// <summary>
    /// Book types that `GetStudyDays` distinguishes; any other value makes it return 0.
    /// </summary>
    public const int BOOKTYPE_FOLLOW = 0;
    public const int BOOKTYPE_QUICK = 1;
    #endregion

    #region 基因修改

    /// <summary>
    /// Session entry flags, separate from `User.IsFirstLogin`, which is a bool with the same name
    /// inside the nested class.
    /// </summary>
    public static int IsFirstLogin = 0;
    public static int StartIn = 0;
    #endregion

   
    #region 进度条显示
    /// <summary>
    /// Timing constants for the progress-bar displays, kept as plain integers with no unit attached
    /// here.
    /// </summary>
    public const int TIME_TO_SHOW = 5;
    public const int TIME_TO_FILL = 30;
    public const int TIME_TO_SPELL = 30;
    public const int TIME_TO_GUESS = 30;
    #endregion
    #region Message
    /// <summary>
    /// Message flags left at their default of 0 until set elsewhere.
    /// </summary>
    public static int FirstWhite;
    public static int FirstYellow;
    public static int FirstGreen;
    public static int FirstBlue;
    public static int FirstPurple;
    public static int FirstNetMem;
    public static int FirstUserMem;
    public static int FirstMem;
    public static int FirstChangeAssistant;
    #endregion
    #region 确定按钮
    /// <summary>
    /// One-letter codes for each kind of answer button; each constant has a matching
    /// `Today...Click` counter in `User`.
    /// </summary>
    public const string BUTTON_WRONG = "w";
    public const string BUTTON_RIGHT = "r";
    public const string BUTTON_YES = "y";
    public const string BUTTON_NO = "n";
    public const string BUTTON_PASS = "p";
    public const string BUTTON_CANT = "c";
    public const string BUTTON_SPELLRIGHT = "s";
    public const string BUTTON_SPELLWRONG = "e";
    #endregion

    #region 声音
    /// <summary>
    /// Pairs a voice identifier with the label shown for it; `CreateVoiceList` fills `VoiceList`
    /// with these.
    /// </summary>
    public class VoiceInfo
    {
        public string VoiceName;
        public string VoiceIntro;
    }
    /// <summary>
    /// Starts empty and is filled only by `CreateVoiceList`.
    /// </summary>
    public static List<VoiceInfo> VoiceList = new List<VoiceInfo>();
    #endregion

    #region 用户信息
    /// <summary>
    /// Profile, settings and study counters for the single current user, all static, so there is
    /// only ever one user in memory at a time.
    /// </summary>
    public static class User
    {
        public static bool HasLogin = false;
        public static int UserId = 0;
        /// <summary>
        /// Sent as "pwd" with every save request below, and stays null until set elsewhere.
        /// </summary>
        public static string PassWord = null;
        public static int AvatarStatus = 0;
        public static string UserName = string.Empty;
        public static string NickName = string.Empty;
        public static string Company = string.Empty;
        public static int Sex = 0;
        public static DateTime Birthday;
        /// <summary>
        /// `DateTime(1,1,1,0,0,0)` equals `DateTime.MinValue` and acts as a "not yet set" value for
        /// these timestamps.
        /// </summary>
        public static DateTime ActiveTime = new DateTime(1, 1, 1, 0, 0, 0);
        public static int UserGroup = 0;
        public static int MemoryEngine = 0;
        public static int TrueMemoryEngine = 0;
        public static DateTime MemoryTestTime = new DateTime(1, 1, 1, 0, 0, 0);
        public static DateTime FirstLogin = new DateTime(1, 1, 1, 0, 0, 0);
        public static int Exp = 0;
        public static string Title = null;
        public static string Level = null;
        public static int ExpMin = 0;
        public static int ExpMax = 0;
        public static int Grains = 0;
        public static int ContinuousLoginDays = 0;
        public static int LoginPoint = 0;
        public static bool IsFirstLogin = false;
        public static string Intro = string.Empty;
        public static string Phone = string.Empty;
        public static string DiscuzSalt = string.Empty;
        public static int EnablePrimary = 0;
        public static int EnableJunior = 0;
        public static int EnableSenior = 0;
        public static int EnableCet4 = 0;
        public static int EnableCet6 = 0;
        public static int EnableToefl = 0;
        public static int EnableIelts = 0;
        public static int EnablePost = 0;
        public static int CurrentStatus = 0;
        public static int LoginTimes = 0;
        public static DateTime LastLogin = new DateTime(1, 1, 1, 0, 0, 0);
        public static DateTime LastLogout = new DateTime(1, 1, 1, 0, 0, 0);
        public static int EnableSound = 0;
        public static int EnableAssistant = 0;
        public static int EnableAnima = 0;
        public static int Ipa = 0;
        public static string VoiceEngine;
        public static string Assistant;
        public static int EnableAutoPlan = 0;
        public static string RealName = string.Empty;
        public static int SchoolId = 0;
        public static int ClassId = 0;
        public static int LogLevel = 4;
        public static bool BuySomething = false;

        /// <summary>
        /// One row of a ranking sheet, filled by the three `LoadUser...Bar` methods from the JSON
        /// fields name, value, rank and total.
        /// </summary>
        public class SheetBar
        {
            public string name;
            public float value;
            public int rank;
            public int total;
        }
        /// <summary>
        /// Personal, class and school rankings. Each list is cleared and refilled by its own loader
        /// and is never appended to across calls.
        /// </summary>
        public static List<SheetBar> SheetBarList = new List<SheetBar>();
        public static List<SheetBar> SheetClassBarList = new List<SheetBar>();
        public static List<SheetBar> SheetSchoolBarList = new List<SheetBar>();

        /// <summary>
        /// Book ids the user may open; `UserPermission` does a linear search of this list.
        /// </summary>
        public static List<int> BookPermissionList = new List<int>();
        public static int EnableFree = 1;
        /// <summary>
        /// Default to the free lexicon and the free book, so a user with no further data still has
        /// a valid selection.
        /// </summary>
        public static int CurrentLexiconId = Global.LEXICON_FREE;
        public static int CurrentBookId = Global.FREE_BOOK_ID;
        /// <summary>
        /// `CurrentLesson` is what `SaveLessonRecord` serialises. `RecordLesson` is reset to null
        /// and then set by `LoadBookRecord` to an unfinished lesson, if there is one.
        /// </summary>
        public static AppData.LessonInfo CurrentLesson = null;
        public static AppData.LessonInfo RecordLesson = null;
        public static int CurrentBoxId = 0;
        public static int EnableMem = 1;
        public static int EnableDivide = 1;

        /// <summary>
        /// Per-day counters. `UserStatisticReset` zeroes them, and `SaveUserDayStatistic` uploads
        /// all of them except `TodayStudyDays`.
        /// </summary>
        public static int TodayConvertWord = 0;
        public static int TodayControlWord = 0;
        public static int TodayLearnWord = 0;
        public static int TodayShowWord = 0;
        public static int TodayWrongWord = 0;
        public static int TodayCompleteWord = 0;
        public static int TodayValidSec = 0;
        public static int TodayStudySec = 0;
        public static int TodayExamValidSec = 0;
        public static int TodayWhiteValidSec = 0;
        public static int TodayYellowValidSec = 0;
        public static int TodayGreenValidSec = 0;
        public static int TodayBlueValidSec = 0;
        public static int TodayClickTimes = 0;
        public static int TodayRightClick = 0;
        public static int TodayWrongClick = 0;
        public static int TodayYesClick = 0;
        public static int TodayNoClick = 0;
        public static int TodayPassClick = 0;
        public static int TodayCantSpellClick = 0;
        public static int TodayStudyDays = 0;

        /// <summary>
        /// Running totals that `UserStatisticReset` leaves untouched; `AddConverWord` is the only
        /// place here that increments `TotalConvertWord`.
        /// </summary>
        public static int TotalConvertWord = 0;
        public static int TotalLearnWord = 0;
        public static int TotalShowWord = 0;
        public static int TotalWrongWord = 0;
        public static int TotalCompleteWord = 0;
        public static int TotalValidSec = 0;
        public static int TotalStudySec = 0;

        /// <summary>
        /// Word ids already counted. `AddConverWord` checks `ConvertWordList` so a word is counted
        /// at most once, and `UserStatisticReset` does not clear it.
        /// </summary>
        public static List<int> LearnWordList = new List<int>();
        public static List<int> ConvertWordList = new List<int>();
        public static int ThisLoginLearnWord = 0;

    }
    /// <summary>
    /// Zeroes only the `Today` fields. Totals, word lists and `ThisLoginLearnWord` keep their
    /// values, so a word converted before a reset is still treated as counted afterwards.
    /// </summary>
    public static void UserStatisticReset()
    {
        Global.User.TodayConvertWord = 0;
        Global.User.TodayControlWord = 0;
        Global.User.TodayLearnWord = 0;
        Global.User.TodayShowWord = 0;
        Global.User.TodayWrongWord = 0;
        Global.User.TodayCompleteWord = 0;
        Global.User.TodayValidSec = 0;
        Global.User.TodayStudySec = 0;
        Global.User.TodayExamValidSec = 0;
        Global.User.TodayWhiteValidSec = 0;
        Global.User.TodayYellowValidSec = 0;
        Global.User.TodayGreenValidSec = 0;
        Global.User.TodayBlueValidSec = 0;
        Global.User.TodayClickTimes = 0;
        Global.User.TodayRightClick = 0;
        Global.User.TodayWrongClick = 0;
        Global.User.TodayYesClick = 0;
        Global.User.TodayNoClick = 0;
        Global.User.TodayPassClick = 0;
        Global.User.TodayCantSpellClick = 0;
        Global.User.TodayStudyDays = 0;
    }

    /// <summary>
    /// Appends three fixed entries on every call, so calling it twice without clearing `VoiceList`
    /// leaves each voice listed twice.
    /// </summary>
    public static void CreateVoiceList()
    {
        VoiceInfo temp;

        temp = new VoiceInfo();
        temp.VoiceName = "bridget";
        temp.VoiceIntro = "Bridget(英式女音)";
        VoiceList.Add(temp);

        temp = new VoiceInfo();
        temp.VoiceName = "kate";
        temp.VoiceIntro = "Kate(美式女音)";
        VoiceList.Add(temp);

        temp = new VoiceInfo();
        temp.VoiceName = "paul";
        temp.VoiceIntro = "Paul(美式男音)";
        VoiceList.Add(temp);
    }

    /// <summary>
    /// Counts a word as converted once it has been remembered. The today and total counters each
    /// rise by exactly one per distinct word id, and later calls for the same id change nothing.
    /// </summary>
    public static void AddConverWord(int wordId)
    {
        // Words that `WordSort.IsWordRemember` rejects are ignored entirely and are not stored for
        // later.
        if (WordSort.IsWordRemember(wordId))
        {


            // Linear search, so the cost grows with the number of words already converted in this
            // process.
            bool isRepeat = false;
            foreach (int word in Global.User.ConvertWordList)
                if (word == wordId)
                {
                    isRepeat = true; break;
                }

            // The counters move only together with the list insert, which keeps `TodayConvertWord`
            // and `TotalConvertWord` in step with new entries.
            if (!isRepeat)
            {
                Global.User.ConvertWordList.Add(wordId);
                Global.User.TodayConvertWord++;
                Global.User.TotalConvertWord++;
            }
        }
        else
        { }
    }
    #endregion

    #region 接口

    #region static String Md5(String input)
    /// <summary>
    /// Returns the MD5 digest of the UTF-8 bytes of `input` as 32 lowercase hex characters, two per
    /// byte.
    /// </summary>
    public static string Md5(string input)
    {
        try
        {
            MD5 md5 = MD5.Create();
            // UTF-8 is fixed here, so the same text gives the same digest whatever the platform's
            // default encoding; a null `input` throws inside the try block.
            byte[] buffer = Encoding.UTF8.GetBytes(input);
            byte[] result = md5.ComputeHash(buffer);
            StringBuilder builder = new StringBuilder();
            // The "x2" format pads each byte to two digits, so byte 0x0A becomes "0a" and the
            // output length is always twice the digest length.
            for (int i = 0; i < result.Length; ++i)
                builder.Append(result[i].ToString("x2"));
            return builder.ToString();
        }
        catch (System.Exception ex)
        {
            // Any failure, including a null input, surfaces as a plain `Exception` whose message
            // carries the original one; the original exception object itself is not kept.
            throw new System.Exception("Md5() fail,error:" + ex.Message);
        }
    }
    #endregion

    #region static int LoadBookRecord(string result) 加载书籍记录
    /// <summary>
    /// Rebuilds lesson progress from the server's JSON reply. It returns -1 for a blank reply or a
    /// nonzero "error" field, and 0 otherwise. For each surviving entry it fills the matching
    /// `AppData.LessonInfo` and adds a `TinyLessonInfo` to `AppData.LessonInBox`, and it may set
    /// `User.RecordLesson` along the way.
    /// </summary>
    public static int LoadBookRecord(string result)
    {
        // A null, empty or whitespace-only reply returns -1 before anything is parsed or any state
        // is changed.
        if (result == null || result.Trim() == string.Empty)
        {
            return -1;
        }

        // The trimmed text is parsed. Missing fields read through SimpleJSON's indexer, so a reply
        // without "error" yields `AsInt` 0 and counts as success.
        JSONNode root = JSON.Parse(result.Trim());

        // Any nonzero error code returns -1 before `RecordLesson` is cleared, so a failed reply
        // leaves the previous record in place.
        int error = root["error"].AsInt;
        if (error != 0)
        {
            return -1;
        }

        // Cleared before the list is read, so a successful reply with no unfinished lesson leaves
        // this null.
        Global.User.RecordLesson = null;

        // An empty lesson list is still a success: it returns 0 with `RecordLesson` already
        // cleared and `LessonInBox` unchanged.
        if (root["lesson_list"].Count == 0)
        {
            return 0;
        }
        {
            // Keeps one entry per (book_id, lesson_id) pair. When a later entry repeats a pair,
            // the kept entry stays if its study_loop or its box_id is greater; otherwise the later
            // entry replaces it. For example, with box 3 kept, a later box 2 is dropped, while a
            // later box 4 with equal study_loop replaces it.
            List<JSONNode> multiInfo = new List<JSONNode>();
            for (int i = 0; i < root["lesson_list"].Count; i++)
            {
                int isOldLesson = 0;
                // The break after `Remove` is required. Continuing the `foreach` over a list that
                // has just been modified would throw.
                foreach (JSONNode node in multiInfo)
                {
                    if (node["book_id"].AsInt == root["lesson_list"][i]["book_id"].AsInt &&
                        node["lesson_id"].AsInt == root["lesson_list"][i]["lesson_id"].AsInt)
                    {
                        // Only a greater existing value drops the new entry. When study_loop is
                        // equal or lower, box_id alone decides.
                        if (node["study_loop"].AsInt > root["lesson_list"][i]["study_loop"].AsInt)
                        {
                            isOldLesson = 1;
                            break;
                        }
                        if (node["box_id"].AsInt > root["lesson_list"][i]["box_id"].AsInt)
                        {
                            isOldLesson = 1;
                            break;
                        }
                        // Reached when the new entry is at least as far along, so the old one is
                        // removed and the new one is added below with the rest.
                        multiInfo.Remove(node);
                        break;
                    }
                }
                // Set both when no match was found and after a replacement, so every entry that is
                // not dropped ends up in `multiInfo`.
                if (isOldLesson == 0)
                {
                    multiInfo.Add(root["lesson_list"][i]);
                }
            }
            // The surviving entries are applied in the order they were kept, so where several
            // qualify, the last unfinished one becomes `RecordLesson`.
            foreach (JSONNode node in multiInfo)
            {
                // The returned object is written to directly with no null check, so a lesson id
                // that `GetLessonById` cannot resolve fails here rather than being skipped.
                AppData.LessonInfo lessonInfo = AppData.GetLessonById(node["lesson_id"].AsInt, 0);
                lessonInfo.BoxId = node["box_id"].AsInt;
                // `DateTime.Parse` throws on an unparsable "study_time", and nothing in this
                // method catches it.
                lessonInfo.StudyTime = DateTime.Parse(node["study_time"].Value);
                lessonInfo.StudyLoop = node["study_loop"].AsInt;
                lessonInfo.WordQueue = node["word_queue"].Value;
                lessonInfo.LessonTimer = node["lesson_timer"].AsInt;

                // "none", "all" and an empty string add no ids. Only a comma list, as written by
                // `SaveLessonRecord`, is parsed into `CompleteWordList`.
                if (node["complete_word"].Value == "none")
                {
                    //Do Nothing
                }
                else if (node["complete_word"].Value != string.Empty &&
                        node["complete_word"].Value != null &&
                        node["complete_word"].Value != "all")
                {
                    // `SaveLessonRecord` ends every id with a comma, so "12,15," splits into "12",
                    // "15" and "", and the empty piece is skipped.
                    string[] wordIdList = node["complete_word"].Value.Split(',');
                    foreach (string sWordId in wordIdList)
                    {
                        // Skips the empty piece after the trailing comma, and any empty piece
                        // between doubled commas.
                        if (sWordId == string.Empty)
                        {
                            continue;
                        }
                        int wordId = 0;
                        // `TryParse` leaves 0 on bad text, and 0 is then rejected, so invalid ids
                        // are dropped silently and the id 0 can never be stored.
                        int.TryParse(sWordId, out wordId);
                        if (wordId != 0)
                        {
                            // Ids already in the list are not added again, so loading the same
                            // reply twice does not duplicate entries.
                            bool isRepeat = false;
                            foreach (int id in lessonInfo.CompleteWordList)
                            {
                                if (id == wordId)
                                {
                                    isRepeat = true;
                                }
                            }
                            if (isRepeat == false)
                            {
                                lessonInfo.CompleteWordList.Add(wordId);
                            }
                        }
                    }
                }

                // Same trailing-comma, zero-rejecting and duplicate-skipping parse as above, this
                // time filling `DifficultVocabulary` from "word_array".
                if (node["word_array"].Value != string.Empty && node["word_array"].Value != null)
                {
                    string[] wordList = node["word_array"].Value.Split(',');
                    foreach (string sWord in wordList)
                    {
                        if (sWord == string.Empty)
                        {
                            continue;
                        }
                        int word = 0;
                        int.TryParse(sWord, out word);
                        if (word != 0)
                        {
                            bool isRepeat = false;
                            foreach (int id in lessonInfo.DifficultVocabulary)
                            {
                                if (id == word)
                                {
                                    isRepeat = true;
                                }
                            }
                            if (isRepeat == false)
                            {
                                lessonInfo.DifficultVocabulary.Add(word);
                            }
                        }
                    }
                }

                // Same parse again for "word_mem", filling `FocusList`.
                if (node["word_mem"].Value != string.Empty && node["word_mem"].Value != null)
                {
                    string[] memList = node["word_mem"].Value.Split(',');
                    foreach (string sMem in memList)
                    {
                        if (sMem == string.Empty)
                        {
                            continue;
                        }
                        int mem = 0;
                        int.TryParse(sMem, out mem);
                        if (mem != 0)
                        {
                            bool isRepeat = false;
                            foreach (int id in lessonInfo.FocusList)
                            {
                                if (id == mem)
                                {
                                    isRepeat = true;
                                }
                            }
                            if (isRepeat == false)
                            {
                                lessonInfo.FocusList.Add(mem);
                            }
                        }
                    }
                }

                // Each ';'-separated record is "wordId,right,wrong,memId", the order
                // `SaveLessonRecord` writes; for example "101,3,1,2;" gives word 101 with 3 right,
                // 1 wrong and mem id 2.
                if (node["word_status"].Value != string.Empty && node["word_status"].Value != null)
                {
                    // The trailing ';' leaves a final empty piece, which the check below skips.
                    string[] wordStatusList = node["word_status"].Value.Split(';');
                    foreach (string sStatus in wordStatusList)
                    {
                        if (sStatus == string.Empty)
                        {
                            continue;
                        }
                        try
                        {
                            // A record with fewer than four fields, or a non-numeric field, throws
                            // here or in the parses below and goes to the catch, which logs it and
                            // moves on to the next record.
                            string[] status = sStatus.Split(',');
                            int wordId = int.Parse(status[0]);
                            int isNew = 0;
                            // Every matching `TinyWordInfo` is overwritten. The flag set here
                            // means "an existing entry matched", and it stops a second entry being
                            // appended.
                            foreach (AppData.LessonInfo.TinyWordInfo tinyInfo in lessonInfo.WordList)
                            {
                                if (tinyInfo.WordId == wordId)
                                {
                                    tinyInfo.RightTimes = int.Parse(status[1]);
                                    tinyInfo.WrongTimes = int.Parse(status[2]);
                                    tinyInfo.MemId = int.Parse(status[3]);
                                    // The lexicon argument is `BookId / 10000` by integer
                                    // division; for book 30001 it is 3. The word's `UseMemId` is
                                    // updated along with the lesson's copy.
                                    AppData.GetWordById(tinyInfo.WordId,lessonInfo.BookId/10000).UseMemId = tinyInfo.MemId;
                                    isNew = 1;
                                }

                            }
                            // No existing entry for this word id, so a new `TinyWordInfo` is
                            // appended with the parsed counts.
                            if (isNew == 0)
                            {
                                AppData.LessonInfo.TinyWordInfo tinyInfo = new AppData.LessonInfo.TinyWordInfo();
                                tinyInfo.WordId = wordId;
                                tinyInfo.RightTimes = int.Parse(status[1]);
                                tinyInfo.WrongTimes = int.Parse(status[2]);
                                tinyInfo.MemId = int.Parse(status[3]);
                                AppData.GetWordById(tinyInfo.WordId,lessonInfo.BookId/10000).UseMemId = tinyInfo.MemId;
                                lessonInfo.WordList.Add(tinyInfo);
                            }
                        }
                        catch (Exception)
                        {
                            // Logs the lesson identity and the whole status string through
                            // `Global.Error`, so the message appears only when `DebugMode` is 1.
                            Global.Error("lesson id " + node["lesson_id"].AsInt.ToString() +
                                        " book_id " + node["book_id"].AsInt.ToString() +
                                        " box_id " + node["box_id"].AsInt.ToString());
                            Global.Error("word_status" + node["word_status"].Value);
                        }
                    }
                }

                // Every surviving lesson is added to `AppData.LessonInBox` with no duplicate
                // check, so calling this again appends the same lessons a second time.
                AppData.TinyLessonInfo tinyLesson = new AppData.TinyLessonInfo();
                tinyLesson.box_id = lessonInfo.BoxId;
                tinyLesson.study_time = lessonInfo.StudyTime;
                tinyLesson.book_id = lessonInfo.BookId;
                tinyLesson.lesson_id = lessonInfo.LessonId;
                AppData.LessonInBox.Add(tinyLesson);
                Global.Log("LessonList- book_id:" + lessonInfo.BookId + " lesson_id:" + lessonInfo.LessonId +
                    " box_id:" + lessonInfo.BoxId +
                    "study_loop:" + lessonInfo.StudyLoop);
                // "none" and a comma list both mark the lesson as unfinished. Only "all" or an
                // empty value leave `RecordLesson` as it is.
                if (node["complete_word"].Value != "all" && node["complete_word"].Value != string.Empty)
                {
                    Global.Log("RecordLesson - book_id:" + lessonInfo.BookId + " lesson_id:" + lessonInfo.LessonId +
                   " box_id:" + lessonInfo.BoxId +
                    "study_loop:" + lessonInfo.StudyLoop);
                    // Looked up again by id rather than assigned from `lessonInfo`; the same
                    // lookup arguments were used above.
                    Global.User.RecordLesson = AppData.GetLessonById(lessonInfo.LessonId, 0);
                }

            }
        }
        // Reaching here means success, even if some word_status records were skipped by the catch.
        return 0;
    }
    #endregion

    #region static int GetStudyDays(LessonInfo lessonInfo)
    /// <summary>
    /// Returns the days left before a lesson in a timed box is due again, counted from
    /// `StudyTime.Date` to `AppData.BelvotoNow.Date`. Boxes up to yellow always give 0. The result
    /// goes negative once overdue: a purple lesson studied 8 days ago gives 6 - 8 = -2.
    /// </summary>
    public static int GetStudyDays(AppData.LessonInfo lessonInfo)
    {
        // Both sides are reduced to `.Date`, so the time of day is ignored and only whole calendar
        // days count.
        TimeSpan ts = AppData.BelvotoNow.Date - lessonInfo.StudyTime.Date;
        // The StudyLoop 0 branch and the else branch hold identical values, so StudyLoop does not
        // currently change the result.
        if (lessonInfo.StudyLoop == 0)
        {
            if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW)
            {
                // Follow books wait 1 day for green, 2 for blue and 6 for purple.
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        {
                            return 0;
                        }
                    case Global.YELLOWBOX:
                        {
                            return 0;
                        }
                    case Global.GREENBOX:
                        {
                            // Studied today gives 1 - 0 = 1; studied yesterday gives 0, meaning
                            // due now.
                            return 1 - (int)ts.TotalDays;
                        }
                    case Global.BLUEBOX:
                        {
                            return 2 - (int)ts.TotalDays;
                        }
                    case Global.PURPLEBOX:
                        {
                            return 6 - (int)ts.TotalDays;
                        }
                }
            }
            else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK)
            {
                // Quick books use a 1-day wait for blue instead of 2; the other boxes match follow
                // books.
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        {
                            return 0;
                        }
                    case Global.YELLOWBOX:
                        {
                            return 0;
                        }
                    case Global.GREENBOX:
                        {
                            return 1 - (int)ts.TotalDays;
                        }
                    case Global.BLUEBOX:
                        {
                            // For example, blue studied 3 days ago gives 1 - 3 = -2.
                            return 1 - (int)ts.TotalDays;
                        }
                    case Global.PURPLEBOX:
                        {
                            return 6 - (int)ts.TotalDays;
                        }
                }
            }
            
        }
        else
        {
            if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW)
            {
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        {
                            return 0;
                        }
                    case Global.YELLOWBOX:
                        {
                            return 0;
                        }
                    case Global.GREENBOX:
                        {
                            return 1- (int)ts.TotalDays;
                        }
                    case Global.BLUEBOX:
                        {
                            return 2 - (int)ts.TotalDays;
                        }
                    case Global.PURPLEBOX:
                        {
                            return 6 - (int)ts.TotalDays;
                        }
                }
            }
            else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK)
            {
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    case Global.ALLBOX:
                    case Global.WHITEBOX:
                        {
                            return 0;
                        }
                    case Global.YELLOWBOX:
                        {
                            return 0;
                        }
                    case Global.GREENBOX:
                        {
                            return 1 - (int)ts.TotalDays;
                        }
                    case Global.BLUEBOX:
                        {
                            return 1 - (int)ts.TotalDays;
                        }
                    // The literal 6 has the same value as `PURPLEBOX`.
                    case 6:
                        {
                            return 6 - (int)ts.TotalDays;
                        }
                }
            }
        }
        
        // Reached for a book type other than follow or quick, or a box id outside 0 to 6, which
        // counts as due today.
        return 0;
    }
    #endregion

    #region WWW SaveUserDayStatistic(int isToday)
    /// <summary>
    /// Uploads every per-day counter except `TodayStudyDays` to "userstatistic.php". Only 1 means
    /// "today"; any other value is sent as "oldday".
    /// </summary>
    public static WWW SaveUserDayStatistic(int isToday)
    {
        string day = string.Empty;
        if (isToday == 1)
        {
            day = "today";
        }
        else
        {
            day = "oldday";
        }
        JSONStr postData = new JSONStr();
        postData.Add("act", "save");
        postData.Add("day", day);
        postData.Add("id", Global.User.UserId.ToString());
        postData.Add("pwd", Global.User.PassWord);

        // Values are sent as decimal strings taken at call time, so counters changed after this
        // call are not included in the request.
        postData.Add("convert_word", Global.User.TodayConvertWord.ToString());
        postData.Add("control_word", Global.User.TodayControlWord.ToString());
        postData.Add("learn_word", Global.User.TodayLearnWord.ToString());
        postData.Add("show_word", Global.User.TodayShowWord.ToString());
        postData.Add("wrong_word", Global.User.TodayWrongWord.ToString());
        postData.Add("complete_word", Global.User.TodayCompleteWord.ToString());
        postData.Add("study_sec", Global.User.TodayStudySec.ToString());
        postData.Add("valid_sec", Global.User.TodayValidSec.ToString());
        postData.Add("exam_valid_sec", Global.User.TodayExamValidSec.ToString());
        postData.Add("white_valid_sec", Global.User.TodayWhiteValidSec.ToString());
        postData.Add("yellow_valid_sec", Global.User.TodayYellowValidSec.ToString());
        postData.Add("green_valid_sec", Global.User.TodayGreenValidSec.ToString());
        postData.Add("blue_valid_sec", Global.User.TodayBlueValidSec.ToString());
        postData.Add("click_times", Global.User.TodayClickTimes.ToString());
        postData.Add("right_click", Global.User.TodayRightClick.ToString());
        postData.Add("wrong_click", Global.User.TodayWrongClick.ToString());
        postData.Add("yes_click", Global.User.TodayYesClick.ToString());
        postData.Add("no_click", Global.User.TodayNoClick.ToString());
        postData.Add("pass_click", Global.User.TodayPassClick.ToString());
        postData.Add("cantspell_click", Global.User.TodayCantSpellClick.ToString());

        // The script name is appended straight to `Server`, so `Server` must end with '/'.
        string postString = Global.Server + "userstatistic.php";
        Global.Log("SaveUserDayStatistic:" + postString);
        // The returned `WWW` is not awaited here; the caller decides when to read its result.
        return AppData.POST(postString, postData);
    }
    #endregion

    #region static WWW SaveLessonRecord(int isComplete, int OldBoxId)
    /// <summary>
    /// Uploads `CurrentLesson` to "userstudy.php" in the string formats that `LoadBookRecord`
    /// parses back. It returns null, and sends nothing, when there is no current lesson.
    /// </summary>
    public static WWW SaveLessonRecord(int isComplete, int OldBoxId = 0)
    {
        // Nothing is sent and null is returned, so callers must check for null before waiting on
        // the result.
        if (Global.User.CurrentLesson == null)
        {
            return null;
        }
        string sComplete = string.Empty;
        string sStatus = string.Empty;
        string sDifficult = string.Empty;
        string sMem = string.Empty;
        // 1 sends "all", and 0 sends "none" or the id list. Any other value leaves `sComplete`
        // empty, which on the next load neither adds ids nor marks the lesson as unfinished.
        if (isComplete == 1)
        {
            sComplete = "all";
        }
        else if (isComplete == 0)
        {
            // With no completed words the value is "none" rather than empty, so the lesson still
            // counts as unfinished when reloaded.
            if (Global.User.CurrentLesson.CompleteWordList.Count == 0)
            {
                sComplete = "none";
            }
            else
            {
                // Each id is followed by a comma, so [12,15] becomes "12,15,"; the loader skips
                // the trailing empty piece.
                for (int i = 0; i < Global.User.CurrentLesson.CompleteWordList.Count; i++)
                {
                    sComplete += Global.User.CurrentLesson.CompleteWordList[i].ToString() + ",";
                }
            }
        }

        // Produces "wordId,right,wrong,memId;" per word, for example "101,3,1,2;". The field order
        // must match the `status[0..3]` reads in `LoadBookRecord`.
        foreach (AppData.LessonInfo.TinyWordInfo tinyInfo in Global.User.CurrentLesson.WordList)
        {
            sStatus += tinyInfo.WordId.ToString() + "," +
                        tinyInfo.RightTimes.ToString() + "," +
                        tinyInfo.WrongTimes.ToString() + "," +
                        tinyInfo.MemId.ToString() + ";";

        }
        foreach (int word in Global.User.CurrentLesson.DifficultVocabulary)
        {
            sDifficult += word.ToString() + ",";
        }
        foreach (int mem in Global.User.CurrentLesson.FocusList)
        {
            sMem += mem.ToString() + ",";
        }

        // For an unfinished lesson the caller's `OldBoxId` is ignored and replaced by the current
        // box, so "old_box_id" equals "box_id"; only other `isComplete` values send the argument
        // through.
        if (isComplete == 0)
        {
            OldBoxId = Global.User.CurrentLesson.BoxId;
        }
        string lessonName = string.Empty;
        // An empty `LessonName` falls back to `BookPosition`, so "lesson_name" is never blank
        // unless both are empty.
        if (Global.User.CurrentLesson.LessonName == string.Empty)
        {
            lessonName = Global.User.CurrentLesson.BookPosition;
        }
        else
        {
            lessonName = Global.User.CurrentLesson.LessonName;
        }

        JSONStr postData = new JSONStr();
        postData.Add("act", "save");
        postData.Add("id", Global.User.UserId.ToString());
        postData.Add("pwd", Global.User.PassWord);

        postData.Add("book_id", Global.User.CurrentLesson.BookId.ToString());
        postData.Add("lesson_id", Global.User.CurrentLesson.LessonId.ToString());
        postData.Add("box_id", Global.User.CurrentLesson.BoxId.ToString());
        postData.Add("old_box_id", OldBoxId.ToString());
        postData.Add("complete_word", sComplete);
        postData.Add("word_array", sDifficult);
        postData.Add("study_loop", Global.User.CurrentLesson.StudyLoop.ToString());
        postData.Add("word_mem", sMem);
        postData.Add("word_status", sStatus);
        postData.Add("word_queue", Global.User.CurrentLesson.WordQueue);
        postData.Add("lesson_timer", Global.User.CurrentLesson.LessonTimer.ToString());

        // `GetBookById` is used without a null check, so an unknown book id fails before any
        // request is sent.
        postData.Add("book_name", AppData.GetBookById(Global.User.CurrentLesson.BookId).BookName);
        postData.Add("lesson_name", lessonName);
        postData.Add("word_num", Global.User.CurrentLesson.WordList.Count.ToString());

        string postString = Global.Server + "userstudy.php";
        Global.Log("SaveLessonRecord :" + postString);
        // The request is started by `AppData.POST`, and the `WWW` is returned for the caller to
        // wait on.
        WWW www = AppData.POST(postString, postData);
        return www;
    }
    #endregion

    #region static WWW SaveUserTotalStatistic()
    /// <summary>
    /// Sends only the act, id and pwd to the same statistics script; no counters are included.
    /// </summary>
    public static WWW SaveUserTotalStatistic()
    {
        JSONStr postData = new JSONStr();
        postData.Add("act", "save_total");
        postData.Add("id", Global.User.UserId.ToString());
        postData.Add("pwd", Global.User.PassWord);

        string postString = Global.Server + "userstatistic.php";
        Global.Log("SaveUserTotalStatistic:"  + postString);
        return AppData.POST(postString, postData);
    }

    #endregion

    #region static int PostMem(string result)
    /// <summary>
    /// Reads the reply to a mnemonic post. It returns 0 for "0", and 0 for a positive id after
    /// storing that id; it returns -1 for a negative number and -2 if anything throws.
    /// </summary>
    public static int PostMem(string result)
    {
        try
        {
            // Text that is not a plain integer, including null, throws and ends up at -2.
            int ret = int.Parse(result);
            Global.Log("PostMem ret:" + ret);
            if (ret == 0)
            { return 0; }

            else if (ret > 0)
            {
                // A positive reply is the server-assigned id, written onto the mnemonic that
                // `AppData.FindMemPostByCurrentUser` returns. If that call returns null, the
                // exception is caught and -2 results.
                AppData.Mnemonic mem = AppData.FindMemPostByCurrentUser();
                mem.Id = ret;
                return 0;
            }

            else
            {
                return -1;
            }
        }
        catch (Exception)
        {
        }
        // Reached only through the empty catch, so -2 covers both parse failures and failures
        // while storing the id.
        return -2;
    }
    #endregion

    #region static Boolean UserPermission(int bookId)
    /// <summary>
    /// Returns true when `bookId` is in `User.BookPermissionList`; an empty list always yields
    /// false.
    /// </summary>
    public static bool UserPermission(int bookId)
    {
        foreach(int id in Global.User.BookPermissionList)
            if (id == bookId)
            {
                return true;
            }
		return false;
    }
    #endregion


    #region static int LoadUserBar(string result)
    /// <summary>
    /// A reply that parses entirely as an integer is taken as an error code: it is logged and -1 is
    /// returned without touching the list. Any other reply is read as a JSON array of bars.
    /// </summary>
    public static int LoadUserBar(string result)
    {
        try
        {
            // Non-numeric text throws here, and the catch below passes it on to the JSON parse.
            int ret = int.Parse(result);
            Global.Log("LoadUserBar ret:" + ret);
            return -1;
        }
        catch (Exception)
        {
        }
        try
        {
            // Cleared before parsing, so a parse failure returns -2 with the list empty or partly
            // filled, not with the previous rows.
            Global.User.SheetBarList.Clear();
            JSONNode root = JSON.Parse(result);
            // The root is treated as an array; each element's name, value, rank and total become
            // one `SheetBar`.
            for (int i = 0; i < root.Count; ++i)
            {
                Global.User.SheetBar bar = new Global.User.SheetBar();
                bar.name  = root[i]["name"].Value;
                bar.value = root[i]["value"].AsFloat;
                bar.rank = root[i]["rank"].AsInt;
                bar.total = root[i]["total"].AsInt;
                Global.User.SheetBarList.Add(bar);
            }
        }
        catch (Exception ex)
        {
            // Logged only when `DebugMode` is 1; the caller learns of the failure only from the
            // -2.
            Global.Log(ex);
            return -2;
        }
        return 0;
    }
    #endregion

    #region static int LoadUserClassBar(string result)
    /// <summary>
    /// Same flow as `LoadUserBar`, filling `SheetClassBarList`: -1 for a numeric reply, -2 for a
    /// failure after clearing, 0 on success.
    /// </summary>
    public static int LoadUserClassBar(string result)
    {
        try
        {
            int ret = int.Parse(result);
            Global.Log("LoadUserClassBar ret:" + ret);
            return -1;
        }
        catch (Exception)
        {
        }
        try
        {
            Global.User.SheetClassBarList.Clear();
            JSONNode root = JSON.Parse(result);
            for (int i = 0; i < root.Count; ++i)
            {
                Global.User.SheetBar bar = new Global.User.SheetBar();
                bar.name = root[i]["name"].Value;
                bar.value = root[i]["value"].AsFloat;
                bar.rank = root[i]["rank"].AsInt;
                bar.total = root[i]["total"].AsInt;
                Global.User.SheetClassBarList.Add(bar);
            }
        }
        catch (Exception ex)
        {
            Global.Log(ex);
            return -2;
        }
        return 0;
    }
    #endregion


    #region static int LoadUserSchoolBar(string result)
    /// <summary>
    /// Same flow again for `SheetSchoolBarList`, with the same return codes.
    /// </summary>
    public static int LoadUserSchoolBar(string result)
    {
        try
        {
            int ret = int.Parse(result);
            Global.Log("LoadUserSchoolBar ret:" + ret);
            return -1;
        }
        catch (Exception)
        {
        }
        try
        {
            Global.User.SheetSchoolBarList.Clear();
            JSONNode root = JSON.Parse(result);
            for (int i = 0; i < root.Count; ++i)
            {
                Global.User.SheetBar bar = new Global.User.SheetBar();
                bar.name = root[i]["name"].Value;
                bar.value = root[i]["value"].AsFloat;
                bar.rank = root[i]["rank"].AsInt;
                bar.total = root[i]["total"].AsInt;
                Global.User.SheetSchoolBarList.Add(bar);
            }
        }
        catch (Exception ex)
        {
            Global.Log(ex);
            return -2;
        }
        return 0;
    }
    #endregion

    
    #region static int Login(string result)
    /// <summary>
    /// Only the exact strings "0" and "1" return 0, and both are handled the same way. Anything
    /// else, including surrounding whitespace or null, returns -1, and no user state is changed
    /// either way.
    /// </summary>
    public static int Login(string result)
    {
        if (result == "0")
        {
            return 0;
        }
        else if (result == "1")
        {
            return 0;
        }
        return -1;
    }
    #endregion
    #endregion

    #region 测试接口

    /// <summary>
    /// `Log`, `Warn` and `Error` forward to the matching Unity console call only while `DebugMode`
    /// is 1; otherwise the message is dropped and never evaluated further.
    /// </summary>
    public static void Log(object log)
    {
        if (Global.DebugMode == 1)
        {
            UnityEngine.Debug.Log(log);
        }
    }

    /// <summary>
    /// Warning-level counterpart of `Log`, gated the same way.
    /// </summary>
    public static void Warn(object log)
    {
        if (Global.DebugMode == 1)
        {
            UnityEngine.Debug.LogWarning(log);
        }
    }
    /// <summary>
    /// Error-level counterpart. `LoadBookRecord` reports bad word_status records here, so they are
    /// invisible unless `DebugMode` is 1.
    /// </summary>
    public static void Error(object log)
    {
        if (Global.DebugMode == 1)
        {
            UnityEngine.Debug.LogError(log);
        }
    }

    #endregion

    #region
    /// <summary>
    /// Timer and assistant counters for the session, kept in static fields like `User` and read and
    /// updated elsewhere.
    /// </summary>
    public static class UserStatus
    {
        /// <summary>
        /// The two states `BackTimerStatus` can hold; it starts paused.
        /// </summary>
        public const int BACK_TIMER_PAUSE = 0;
        public const int BACK_TIMER_VALID = 1;

        public static int BackTimerSec = 0;
        public static int BackTimerValidSec = 0;
        public static int BackTimerStatus = BACK_TIMER_PAUSE;

        /// <summary>
        /// Loop lengths as plain integers; the unit is not fixed in this class.
        /// </summary>
        public const int CHECK_ONLINE_LOOP = 20;
        public const int CHECK_SAVE_USERINFO_LOOP = 300;

        /// <summary>
        /// Break and rest thresholds of increasing size, 60, 1800, 3600 and 7200, with an error
        /// ceiling of 500 alongside them.
        /// </summary>
        public const int ASSISTANT_BREAK_TIME = 60;
        public const int ASSISTANT_FIRST_REST = 1800;
        public const int ASSISTANT_SECOND_REST = 3600;
        public const int ASSISTANT_THIRD_REST = 7200;
        public const int ASSISTANT_TOTAL_ERROR = 500;
        /// <summary>
        /// Counters that start at 0 and are not reset by anything in this class, including
        /// `UserStatisticReset`.
        /// </summary>
        public static int AssistantBreakTimes = 0;
        public static int AssistantTiredTimes = 0;
        public static int AssistantTiredShortTimes = 0;

        public static int AssistantTotalErrorTimes = 0;

        /// <summary>
        /// Loop length, error ratio (0.6, that is 60%) and click count used together with the
        /// in-loop counters below.
        /// </summary>
        public const int ASSISTANT_VALID_LOOP = 300;
        public const double ASSISTANT_LOOP_ERROR_PERCENT = 0.6;
        public const int ASSISTANT_LOOP_CLICK = 15;

        /// <summary>
        /// Per-loop tallies that pair with the `ASSISTANT_` loop constants above; nothing here
        /// resets them.
        /// </summary>
        public static int AssistantValidLoopSec = 0;
        public static int AssistantErrorTimesInLoop = 0;
        public static int AssistantYesNoTimesInLoop = 0;
        public static int AssistantTotalTimesInLoop = 0;

        /// <summary>
        /// Integer flags where 0 is the starting value.
        /// </summary>
        public static int AssistantStudyHardMode = 0;
        public static int AssistantErrorToMany = 0;

        /// <summary>
        /// Starts at 0; nothing in this class sets it.
        /// </summary>
        public static int UseShortKey = 0;

        /// <summary>
        /// Another timing constant in the same plain-integer form as the loop constants above.
        /// </summary>
        public const int ASSISTANT_ACTION_TIME = 20;

    }

    #endregion 
}
