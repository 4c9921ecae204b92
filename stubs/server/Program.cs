// Stand-in for the real Memoryer PHP web service (not the real one). It serves POST
// /api/word/<name>.php with the form fields that the client's AppData.POST sends (field `act`
// picks the action) and answers JSON from what it keeps in memory (Store.cs); it prints SMS codes
// on its console, and serves a blank welcome banner and blank voice files.
// Start: dotnet run --project stubs/server -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using MemoryerServerStandIn;

/// <summary>
/// Answers the client's form posts with JSON built from the shared in-memory Store. Build loads the
/// mnemonics once, then maps one POST route whose handler reads the form, or an empty collection
/// when the body is not a form, and calls Handle under Store.Gate; Handle picks a method by page
/// name and act field. A page name Handle does not know gives null and so a 404, while a known page
/// with an unknown act gives error -2; every other reply is a dictionary whose error key is 0 on
/// success or a negative code. Most account actions first go through Auth, which finds the user by
/// the id field and compares the pwd field, ignoring case, with the stored salted hash, so the
/// client sends that hash rather than the password. Each successful Auth refreshes LastSeen, and
/// Check reports a logged-in user as online for 60 seconds after it. The lock is held through
/// serialization as well, because some replies hold the user's live dictionaries, and the two
/// public hooks take the same lock.
/// </summary>
public static class MemoryerServer
{
    const int CurMajor = 4, CurMinor = 9, CurRevision = 10;   // current version
    const int OldMajor = 4, OldMinor = 0, OldRevision = 0;    // oldest supported version
    const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    // blank placeholder media: a transparent 1x1 PNG, and a few bytes for any voice file
    static readonly byte[] BannerPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");
    static readonly byte[] BlankOgg = "OggS"u8.ToArray();

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        lock (Store.Gate) Store.LoadMnemonics();
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        app.MapPost("/api/word/{name}.php", async (string name, HttpRequest req) =>
        {
            IFormCollection form = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
            string self = $"{req.Scheme}://{req.Host}/";
            string json;
            lock (Store.Gate)
            {
                var reply = Handle(name, form, self);
                json = reply == null ? null : JsonSerializer.Serialize(reply, Json);
            }
            return json == null ? Results.NotFound() : Results.Text(json, "application/json; charset=utf-8");
        });
        app.MapGet("/welcome.png", () => Results.Bytes(BannerPng, "image/png"));
        app.MapGet("/voice/ogg/{**path}", (string path) =>
            path.EndsWith(".ogg", StringComparison.OrdinalIgnoreCase) ? Results.Bytes(BlankOgg, "audio/ogg") : Results.NotFound());
        return app;
    }

    // Test hooks: purchases stay unpaid, only a test grants a book; the last SMS code sent to a phone.
    public static bool GrantBook(string userName, int bookId)
    {
        lock (Store.Gate)
        {
            var u = Store.ByName(userName);
            if (u == null) return false;
            if (!u.Books.Contains(bookId)) u.Books.Add(bookId);
            return true;
        }
    }

    public static string LastCode(string phone)
    {
        lock (Store.Gate) return Store.Codes.TryGetValue(phone ?? "", out var c) ? c.Code : null;
    }

    static Dictionary<string, object> Handle(string page, IFormCollection f, string self)
    {
        string act = F(f, "act");
        return page switch
        {
            "version" => act == "check" ? Version(f, self) : Err(-2),
            "userreg" => act switch
            {
                "check" => Ok(("is_register", Store.ByName(D(f, "username")) != null ? 1 : 0)),
                "send" => RegSend(f),
                "reg" => Register(f),
                "getvcode" => GetVcode(f),
                "active" => Activate(f),
                _ => Err(-2),
            },
            "userinfo" => act switch
            {
                "check" => Check(f, self),
                "login" => Login(f),
                "vcode" => ResetVcode(f),
                "reset" => Reset(f),
                "logout" => Logout(f),
                _ => Err(-2),
            },
            "userconfig" => act == "save" ? SaveConfig(f) : Err(-2),
            "userstudy" => act switch { "load" => LoadStudy(f), "save" => SaveStudy(f), _ => Err(-2) },
            "userstatistic" => act switch { "save" => SaveDay(f), "save_total" => SaveTotal(f), _ => Err(-2) },
            "data" => act == "get" ? GetData(f) : Err(-2),
            "wordmem" => act switch { "getlist" => MemList(f), "add" => MemAdd(f), "post" => MemPost(f), _ => Err(-2) },
            "userexam" => act switch
            {
                "loadbook" => LoadTests(f, false),
                "loadlesson" => LoadTests(f, true),
                "savebook" => SaveTest(f, false),
                "savelesson" => SaveTest(f, true),
                _ => Err(-2),
            },
            _ => null,
        };
    }

    // ---- version.php ----
    static Dictionary<string, object> Version(IFormCollection f, string self)
    {
        if (!int.TryParse(F(f, "major"), out int ma) || !int.TryParse(F(f, "minor"), out int mi) || !int.TryParse(F(f, "revision"), out int re))
            return Err(-2);
        var v = (ma, mi, re);
        string cur = $"{CurMajor}.{CurMinor}.{CurRevision}";
        int update = Cmp(v, (OldMajor, OldMinor, OldRevision)) < 0 ? 2 : Cmp(v, (CurMajor, CurMinor, CurRevision)) < 0 ? 1 : 0;
        string info = update switch
        {
            0 => $"记忆者 {ma}.{mi}.{re} 已是最新版本",
            1 => $"记忆者 {cur} 已发布，你的版本是 {ma}.{mi}.{re}，建议更新",
            _ => $"你的版本 {ma}.{mi}.{re} 已不再支持，请下载记忆者 {cur}",
        };
        return Ok(("update", update), ("info", info),
            ("server", self + "api/word/"), ("voice_server", self + "voice/"), ("welcome", self + "welcome.png"),
            ("fuzi_welcome", "%nickname%同学，学而时习之，不亦说乎？今天也一起来背单词吧！"),
            ("bobo_welcome", "欢迎回来，%nickname%！波波已经等你好久啦！"),
            ("wanzi_welcome", "%nickname%同学你好！小丸子老师欢迎你，今天也要认真学习哦！"),
            ("lily_welcome", "Hi，%nickname%！欢迎回来，Lily陪你一起记单词！"));
    }

    static int Cmp((int, int, int) a, (int, int, int) b) =>
        a.Item1 != b.Item1 ? a.Item1.CompareTo(b.Item1) : a.Item2 != b.Item2 ? a.Item2.CompareTo(b.Item2) : a.Item3.CompareTo(b.Item3);

    // ---- userreg.php ----
    static readonly Regex PhoneRule = new(@"^1\d{10}$"), NameRule = new("^[a-zA-Z0-9_]{6,}$");

    static Dictionary<string, object> RegSend(IFormCollection f)
    {
        string phone = F(f, "phone");
        if (!PhoneRule.IsMatch(phone)) return Err(-24);
        if (Store.ByPhone(phone) != null) return Err(-25);
        if (Store.ByName(D(f, "username")) != null) return Err(-26);
        Store.SendSms(phone);
        return Ok(("send_ret", 1));
    }

    static Dictionary<string, object> Register(IFormCollection f)
    {
        string name = D(f, "username"), phone = F(f, "phone"), pwd = F(f, "pwd");
        if (!NameRule.IsMatch(name)) return Err(-28);
        if (Store.ByName(name) != null) return Err(-24);
        if (Store.ByPhone(phone) != null) return Err(-26);
        if (!Store.Codes.TryGetValue(phone, out var c) || c.Code != F(f, "vcode")) return Err(-27);
        if (pwd == "") return Err(-2);
        Store.AddUser(name, phone, pwd);
        return Ok();
    }

    static Dictionary<string, object> GetVcode(IFormCollection f)
    {
        string phone = F(f, "phone");
        if (!PhoneRule.IsMatch(phone)) return Err(-24);
        if (Store.ByPhone(phone) == null) return Err(-25);
        if (Store.Codes.TryGetValue(phone, out var c) && DateTime.Now - c.Sent < TimeSpan.FromSeconds(60)) return Err(-27);
        Store.SendSms(phone);
        return Ok(("send_ret", 1));
    }

    static Dictionary<string, object> Activate(IFormCollection f)
    {
        var u = Store.ById(I(f, "id", 0));
        if (u == null) return Err(-3);
        if (u.Phone != F(f, "phone")) return Err(-25);
        if (!Store.Codes.TryGetValue(u.Phone, out var c) || c.Code != F(f, "vcode")) return Err(-27);
        if (u.ActiveTime == DateTime.MinValue) u.ActiveTime = DateTime.Now;
        return Ok();
    }

    // ---- userinfo.php ----
    static Dictionary<string, object> Check(IFormCollection f, string self)
    {
        var u = Store.ByName(D(f, "name"));
        if (u == null) return Err(-3);
        bool online = u.LoggedIn && DateTime.Now - u.LastSeen < TimeSpan.FromSeconds(60);
        return Ok(("id", u.Id), ("salt", u.Salt), ("phone", u.Phone),
            ("firstlogin", u.FirstLogin == DateTime.MinValue ? 1 : 0), ("online", online ? 1 : 0),
            ("server", self + "api/word/"), ("voice_server", self + "voice/"),
            ("active_time", u.ActiveTime.ToString(TimeFormat, CultureInfo.InvariantCulture)));
    }

    static Dictionary<string, object> Login(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        DateTime now = DateTime.Now;
        if (u.FirstLogin == DateTime.MinValue) u.FirstLogin = now;
        if (u.LastLoginDay != now.Date)
        {
            u.ContinuousLoginDays = u.LastLoginDay == now.Date.AddDays(-1) ? u.ContinuousLoginDays + 1 : 1;
            u.LoginPoint++;
            u.LastLoginDay = now.Date;
        }
        u.LoggedIn = true;
        var today = u.Days.TryGetValue(now.Date, out var d) ? new Dictionary<string, object>(d.Select(p => KeyValuePair.Create(p.Key, (object)p.Value))) : new Dictionary<string, object>();
        var total = Store.TotalFields.ToDictionary(k => k, k => u.Totals.GetValueOrDefault(k));
        return Ok(("nickname", u.NickName), ("birthday", DateTime.MinValue.ToString(TimeFormat, CultureInfo.InvariantCulture)),
            ("company", ""), ("intro", ""), ("first_login", u.FirstLogin.ToString(TimeFormat, CultureInfo.InvariantCulture)),
            ("memory_test_time", DateTime.MinValue.ToString(TimeFormat, CultureInfo.InvariantCulture)),
            ("avatarstatus", 0), ("sex", 0), ("user_group", 0), ("memory_engine", 0), ("user_log_level", 4),
            ("class_id", 0), ("school_id", 0), ("continuous_logindays", u.ContinuousLoginDays), ("login_point", u.LoginPoint),
            ("phone", u.Phone), ("book_list", u.Books.ToArray()),
            ("is_enable_sound", u.Sound), ("is_enable_assistant", u.Assistant), ("is_enable_anima", u.Anima),
            ("is_enable_mem", u.Mem), ("book_id", u.BookId), ("ipa", u.Ipa), ("voice", u.Voice),
            ("assistant", u.AssistantName), ("is_enable_autoplan", u.AutoPlan),
            ("statistic", today), ("statistic_total", total),
            ("server_time", now.ToString(TimeFormat, CultureInfo.InvariantCulture)),
            ("lesson_list", StudyList(u, u.BookId)));
    }

    static Dictionary<string, object> ResetVcode(IFormCollection f)
    {
        var u = Store.ByName(D(f, "username"));
        if (u == null) return Err(-3);
        Store.SendSms(u.Phone);
        return Ok(("send_ret", 1));
    }

    static Dictionary<string, object> Reset(IFormCollection f)
    {
        var u = Store.ByName(D(f, "username"));
        if (u == null) return Err(-4);
        if (!Store.Codes.TryGetValue(u.Phone, out var c) || c.Code != F(f, "vcode")) return Err(-5);
        if (DateTime.Now - c.Sent > TimeSpan.FromMinutes(10)) return Err(-2);
        if (F(f, "pwd") == "") return Err(-2);
        u.PwdHash = Store.Hash(F(f, "pwd"), u.Salt);
        return Ok();
    }

    static Dictionary<string, object> Logout(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        SaveBook(f, u);
        u.LoggedIn = false;
        return Ok();
    }

    // ---- userconfig.php ----
    static Dictionary<string, object> SaveConfig(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        if (F(f, "voice") != "") u.Voice = F(f, "voice");
        if (F(f, "assistant") != "") u.AssistantName = F(f, "assistant");
        u.Sound = I(f, "is_enable_sound", u.Sound);
        u.Assistant = I(f, "is_enable_assistant", u.Assistant);
        u.Anima = I(f, "is_enable_anima", u.Anima);
        u.AutoPlan = I(f, "is_enable_autoplan", u.AutoPlan);
        u.Mem = I(f, "is_enable_mem", u.Mem);
        u.Ipa = I(f, "ipa", u.Ipa);
        SaveBook(f, u);
        return Ok();
    }

    // the account's book; a free book (lexicon 3) that it saves goes into its books
    static void SaveBook(IFormCollection f, User u)
    {
        int book = I(f, "book_id", 0);
        if (book <= 0) return;
        u.BookId = book;
        if (book / 10000 == 3 && !u.Books.Contains(book)) u.Books.Add(book);
    }

    // ---- userstudy.php ----
    static Dictionary<string, object> LoadStudy(IFormCollection f)
    {
        int e = Auth(f, out var u);
        return e != 0 ? Err(e) : Ok(("lesson_list", StudyList(u, I(f, "book", u.BookId))));
    }

    static List<Dictionary<string, object>> StudyList(User u, int book) =>
        u.Study.Where(p => p.Key.Book == book).OrderBy(p => p.Key.Lesson).Select(p => p.Value).ToList();

    static Dictionary<string, object> SaveStudy(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        int book = I(f, "book_id", 0), lesson = I(f, "lesson_id", 0);
        if (book == 0 || lesson == 0) return Err(-2);
        u.Study[(book, lesson)] = new Dictionary<string, object>
        {
            ["book_id"] = book, ["lesson_id"] = lesson, ["box_id"] = I(f, "box_id", 0),
            ["study_time"] = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture),
            ["study_loop"] = I(f, "study_loop", 0), ["word_queue"] = F(f, "word_queue"),
            ["lesson_timer"] = I(f, "lesson_timer", 0), ["complete_word"] = F(f, "complete_word"),
            ["word_array"] = F(f, "word_array"), ["word_mem"] = F(f, "word_mem"), ["word_status"] = F(f, "word_status"),
        };
        return Ok();
    }

    // ---- userstatistic.php, data.php ----
    static Dictionary<string, object> SaveDay(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        DateTime day = F(f, "day") == "oldday" ? DateTime.Today.AddDays(-1) : DateTime.Today;
        u.Days[day] = Store.DayFields.ToDictionary(k => k, k => I(f, k, 0));
        return Ok();
    }

    static Dictionary<string, object> SaveTotal(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        foreach (string k in Store.DayFields) u.Totals[k] = u.Days.Values.Sum(d => d.GetValueOrDefault(k));
        return Ok();
    }

    static Dictionary<string, object> GetData(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        var today = u.Days.TryGetValue(DateTime.Today, out var d) ? d : new Dictionary<string, int>();
        return Ok(("statistic", today));
    }

    // ---- wordmem.php ----
    static Dictionary<string, object> MemList(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        List<string> words;
        try { words = JsonSerializer.Deserialize<List<string>>(F(f, "word_list")) ?? new(); }
        catch (JsonException) { return Err(-2); }
        var list = new List<Dictionary<string, object>>();
        foreach (string word in words.Select(w => WebUtility.UrlDecode(w ?? "")).Distinct())
        {
            foreach (var m in Store.Mnemonics.Where(m => string.Equals(m.Word, word, StringComparison.OrdinalIgnoreCase)
                                                         && (m.Shared == 1 || m.UserId == u.Id)))
            {
                list.Add(new Dictionary<string, object>
                {
                    ["id"] = m.Id, ["word"] = word, ["context"] = m.Context, ["mnemonic_type"] = m.Type,
                    ["user_id"] = m.UserId, ["datecreated"] = m.Created.ToString(TimeFormat, CultureInfo.InvariantCulture),
                    ["user_name"] = m.UserName, ["nick_name"] = m.NickName, ["is_shared"] = m.Shared, ["used"] = m.Used,
                });
            }
        }
        return Ok(("word_list", list));
    }

    static Dictionary<string, object> MemAdd(IFormCollection f)
    {
        int e = Auth(f, out _);
        if (e != 0) return Err(e);
        var m = Store.Mnemonics.FirstOrDefault(x => x.Id == I(f, "mem_id", 0));
        if (m == null) return Err(-2);
        m.Used++;
        return Ok(("used", m.Used));
    }

    static Dictionary<string, object> MemPost(IFormCollection f)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        string word = D(f, "word"), context = D(f, "context");
        if (word == "" || context == "") return Err(-2);
        var m = Store.Mnemonics.FirstOrDefault(x => x.Type == 5 && x.UserId == u.Id
                                                     && string.Equals(x.Word, word, StringComparison.OrdinalIgnoreCase));
        if (m == null)
        {
            m = new Mnemonic { Id = Store.NextMnemonicId(), Type = 5, Word = word, UserId = u.Id, UserName = u.Name, NickName = u.NickName, Created = DateTime.Now };
            Store.Mnemonics.Add(m);
        }
        m.Context = context;
        m.Shared = I(f, "is_shared", 0) == 1 ? 1 : 0;
        m.Used++;
        return Ok(("log_id", m.Id));
    }

    // ---- userexam.php ----
    static readonly string[] TestFields =
        { "word_num", "word_right", "explain_num", "explain_right", "listen_num", "listen_right", "valid_exam_sec", "total_exam_sec" };

    static Dictionary<string, object> LoadTests(IFormCollection f, bool lessons)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        if (!lessons) return Ok(("book_list", u.BookTests.Select(Public).ToList()));
        int book = I(f, "book", u.BookId);
        return Ok(("lesson_list", u.LessonTests.Where(t => (int)t["book_id"] == book).Select(Public).ToList()));
    }

    // what the client reads of a test record (the exam seconds are kept, not sent back)
    static Dictionary<string, object> Public(Dictionary<string, object> t) =>
        t.Where(p => p.Key != "valid_exam_sec" && p.Key != "total_exam_sec").ToDictionary(p => p.Key, p => p.Value);

    static Dictionary<string, object> SaveTest(IFormCollection f, bool lesson)
    {
        int e = Auth(f, out var u);
        if (e != 0) return Err(e);
        if (!DateTime.TryParse(D(f, "test_time"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time)) return Err(-2);
        var t = new Dictionary<string, object> { ["book_id"] = I(f, "book_id", 0) };
        if (lesson) t["lesson_id"] = I(f, "lesson_id", 0);
        t["test_id"] = I(f, "test_id", 0);
        t["test_time"] = time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        foreach (string k in TestFields) t[k] = I(f, k, 0);
        var list = lesson ? u.LessonTests : u.BookTests;
        list.RemoveAll(x => (int)x["book_id"] == (int)t["book_id"] && (int)x["test_id"] == (int)t["test_id"]
                            && (!lesson || (int)x["lesson_id"] == (int)t["lesson_id"]));
        list.Add(t);
        return Ok();
    }

    // ---- helpers ----
    static int Auth(IFormCollection f, out User u)
    {
        u = Store.ById(I(f, "id", 0));
        if (u == null) return -3;
        if (!string.Equals(u.PwdHash, F(f, "pwd"), StringComparison.OrdinalIgnoreCase)) { u = null; return -4; }
        u.LastSeen = DateTime.Now;
        return 0;
    }

    static string F(IFormCollection f, string key) => f.TryGetValue(key, out var v) ? v.ToString() : "";
    // fields that the client passed through WWW.EscapeURL before the form encoding: decode once more
    static string D(IFormCollection f, string key) => WebUtility.UrlDecode(F(f, key)).Trim();
    static int I(IFormCollection f, string key, int def) => int.TryParse(F(f, key), out int v) ? v : def;

    static Dictionary<string, object> Err(int code) => new() { ["error"] = code };

    static Dictionary<string, object> Ok(params (string Key, object Value)[] fields)
    {
        var d = new Dictionary<string, object> { ["error"] = 0 };
        foreach (var (k, v) in fields) d[k] = v;
        return d;
    }
}
