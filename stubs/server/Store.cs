// Stand-in for the real Memoryer PHP web service (not the real one): what it keeps, in memory.
// Everything lives in static fields and is touched only under Store.Gate.
using System.Security.Cryptography;
using System.Text;

namespace MemoryerServerStandIn;

public class User
{
    public int Id;
    public string Name, Phone, Salt, PwdHash, NickName;
    public DateTime ActiveTime = DateTime.MinValue;          // MinValue: not activated yet
    public DateTime FirstLogin = DateTime.MinValue;          // MinValue: never logged in
    public DateTime LastLoginDay = DateTime.MinValue;
    public DateTime LastSeen = DateTime.MinValue;
    public bool LoggedIn;                                    // true from login to logout
    public int ContinuousLoginDays, LoginPoint;
    // settings (userconfig.php save, logout)
    public int Sound = 1, Assistant = 1, Anima = 1, Mem = 1, AutoPlan = 1, Ipa = 1;
    public string Voice = "bridget", AssistantName = "AssistantBobo";
    public int BookId = 30001;
    public readonly List<int> Books = new();                 // bought books (only MemoryerServer.GrantBook) and saved free ones
    public readonly Dictionary<DateTime, Dictionary<string, int>> Days = new();   // userstatistic.php save
    public readonly Dictionary<string, int> Totals = new();  // userstatistic.php save_total
    public readonly Dictionary<(int Book, int Lesson), Dictionary<string, object>> Study = new();
    public readonly List<Dictionary<string, object>> BookTests = new();
    public readonly List<Dictionary<string, object>> LessonTests = new();
}

public class Mnemonic
{
    public int Id, Type, UserId, Shared, Used;
    public string Word, Context, UserName = "", NickName = "";
    public DateTime Created;
}

public static class Store
{
    public static readonly object Gate = new();
    public static readonly List<User> Users = new();
    public static readonly List<Mnemonic> Mnemonics = new();
    // last SMS code sent to each phone, and when
    public static readonly Dictionary<string, (string Code, DateTime Sent)> Codes = new();
    static int nextUserId = 10001;
    static bool mnemonicsLoaded;

    public static readonly string[] DayFields =
    {
        "convert_word", "control_word", "learn_word", "show_word", "wrong_word", "complete_word",
        "study_sec", "valid_sec", "exam_valid_sec", "white_valid_sec", "yellow_valid_sec",
        "green_valid_sec", "blue_valid_sec", "click_times", "right_click", "wrong_click",
        "yes_click", "no_click", "pass_click", "cantspell_click",
    };
    public static readonly string[] TotalFields =
    {
        "convert_word", "learn_word", "show_word", "wrong_word", "complete_word", "valid_sec", "study_sec",
    };

    public static User ByName(string name) =>
        Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
    public static User ByPhone(string phone) => Users.FirstOrDefault(u => u.Phone == phone);
    public static User ById(int id) => Users.FirstOrDefault(u => u.Id == id);

    public static User AddUser(string name, string phone, string password)
    {
        var u = new User { Id = nextUserId++, Name = name, NickName = name, Phone = phone, Salt = NewSalt() };
        u.PwdHash = Hash(password, u.Salt);
        Users.Add(u);
        return u;
    }

    public static string Md5(string s) =>
        Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    public static string Hash(string password, string salt) => Md5(Md5(password) + salt);

    static string NewSalt()
    {
        const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        return new string(Enumerable.Range(0, 6).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
    }

    // a new code of six digits, made here and known only to the phone it is sent to
    public static void SendSms(string phone)
    {
        string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        Codes[phone] = (code, DateTime.Now);
        Console.WriteLine($"SMS to {phone}: {code}");
    }

    // System mnemonics (types 1-4) from mnemonics.txt beside the program: word#mnemonic_type#context
    public static void LoadMnemonics()
    {
        if (mnemonicsLoaded) return;
        mnemonicsLoaded = true;
        DateTime loaded = DateTime.Now;
        foreach (string raw in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "mnemonics.txt"), Encoding.UTF8))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith('#')) continue;
            string[] p = line.Split('#', 3);
            if (p.Length < 3 || !int.TryParse(p[1], out int type)) continue;
            Mnemonics.Add(new Mnemonic
            {
                Id = Mnemonics.Count + 1, Word = p[0].Trim(), Type = type, Context = p[2].Trim(),
                Shared = 1, Created = loaded,
            });
        }
    }

    public static int NextMnemonicId() => Mnemonics.Count == 0 ? 1 : Mnemonics.Max(m => m.Id) + 1;
}
