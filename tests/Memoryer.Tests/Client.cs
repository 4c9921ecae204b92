using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Builder;

// Runs the program as the README starts it, with its own config.txt and settings folder, against
// the server stand-in started once in this test process.
public sealed class Client : IDisposable
{
    /// <summary>
    /// Lazy starts the shared server only when a test first needs it, and only once per test
    /// process. Every client config and every Post use its address.
    /// </summary>
    static readonly Lazy<string> server = new Lazy<string>(() => Address(Own()));
    public static string Server { get { return server.Value; } }

    // A service of its own, that a test can stop while the program runs; it keeps the same accounts.
    public static WebApplication Own()
    {
        // Port 0 lets the system pick a free port, so Own can run several servers side by side.
        // Address reads the bound port back from Urls.
        var app = MemoryerServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
        // Blocking here ensures the server is listening, and Urls holds its real port, before
        // anyone reads Address.
        app.StartAsync().Wait();
        return app;
    }

    public static string Address(WebApplication app) { return app.Urls.First() + "/api/word/"; }

    /// <summary>
    /// The program's dll path comes from assembly metadata keyed "Memoryer". First throws if that
    /// attribute is absent.
    /// </summary>
    static readonly string ProgramDll = typeof(Client).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "Memoryer").Value;
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    public readonly string Home;

    public Client(string scene = null, string webServer = null, string home = null)
    {
        // Each client gets a fresh folder unless a home is given. Passing another client's Home
        // reuses the settings it saved.
        Home = home ?? Directory.CreateTempSubdirectory("memoryer").FullName;
        // The config is written before the process starts, so the program reads it at launch.
        File.WriteAllText(Path.Combine(Home, "config.txt"), "DEBUGMODE=1\nWEBSERVER=" + (webServer ?? Server) + "\n");
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Home, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(ProgramDll);
        if (scene != null) start.ArgumentList.Add(scene);
        // HOME and XDG_CONFIG_HOME point into Home so per-user settings land in this folder, not
        // the real user's.
        start.Environment["HOME"] = Home;
        start.Environment["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
        process = Process.Start(start);
        // Lines arrive on another thread while Until and End read the buffer, hence the lock. The
        // handler is attached before BeginOutputReadLine so no line is lost.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
    }

    public Client Send(string commands)
    {
        // Each line is trimmed, which drops indentation and "\r". An empty commands string still
        // sends one empty line.
        foreach (var line in commands.Split('\n')) process.StandardInput.WriteLine(line.Trim());
        process.StandardInput.Flush();
        return this;
    }

    // The SMS code that the server last printed for a phone, once it differs from `before`.
    public static string Code(string phone, string before = null)
    {
        // 300 tries of 50 ms give about 15 s.
        for (int i = 0; i < 300; i++)
        {
            var code = MemoryerServer.LastCode(phone);
            if (code != null && code != before) return code;
            Thread.Sleep(50);
        }
        throw new TimeoutException("no SMS to " + phone);
    }

    // Waits until the program has printed `text`.
    public Client Until(string text)
    {
        // 600 tries of 100 ms give about 60 s.
        for (int i = 0; i < 600; i++)
        {
            lock (output) if (output.ToString().Contains(text)) return this;
            Thread.Sleep(100);
        }
        throw new TimeoutException("no " + text);
    }

    // Runs the rest of the commands and returns everything the program printed.
    public string End(string commands = "")
    {
        Send(commands);
        // Closing stdin ends the command stream so the program can finish.
        process.StandardInput.Close();
        if (!process.WaitForExit(120000)) process.Kill();
        // After a kill, the untimed wait also waits for the redirected output to be fully read, so
        // the buffer is complete below.
        process.WaitForExit();
        lock (output) return output.ToString();
    }

    // Each `show` of the output, up to the next command.
    public static string[] Shows(string output)
    {
        // The text before the first "== show" is dropped. Each piece is cut at the next echoed
        // command: "x== show A\n> click b" gives [" A"].
        return output.Split("== show").Skip(1).Select(s => s.IndexOf("\n> ") < 0 ? s : s.Substring(0, s.IndexOf("\n> "))).ToArray();
    }

    public static string LastShow(string output) { return Shows(output).Last(); }

    public const string Password = "secret1";

    // An account made through the service (and given study records or settings by `before`, with its
    // id and salted password), then logged in through the program: it is at the main scene's sign-in panel.
    public static Client LoggedIn(string name, string phone, Action<string, string> before = null, string webServer = null)
    {
        Account(name, Password, phone);
        // `before` runs after the account exists but before the program logs in, so its records
        // are loaded at login.
        if (before != null) { var a = Auth(name, Password); before(a[0], a[1]); }
        return new Client(webServer: webServer).Send(Login(name, Password));
    }

    // The commands that log an account in from the login screen.
    public static string Login(string name, string password) { return "wait 1\ntype iUserName " + name + "\ntype iPassword " + password + "\nclick bLogin\nwait 3\n"; }

    // The id and the salted password that the service's acts take for an account.
    public static string[] Auth(string name, string password)
    {
        var check = SimpleJSON.JSON.Parse(Post("userinfo.php", "act", "check", "name", name));
        // The salted password is md5(md5(password) + salt), with the salt taken from the check
        // act.
        return new[] { check["id"].Value, Global.Md5(Global.Md5(password) + check["salt"].Value) };
    }

    public void Dispose() { if (!process.HasExited) process.Kill(); }

    // An account made through the service's own acts: active and used once before (logged in and
    // out), unless asked otherwise.
    public static void Account(string name, string password, string phone, bool active = true, bool used = true)
    {
        Post("userreg.php", "act", "send", "username", name, "phone", phone);
        // The code is read straight after send, so reg uses the one just sent.
        string code = MemoryerServer.LastCode(phone);
        Post("userreg.php", "act", "reg", "username", name, "pwd", password, "phone", phone, "vcode", code, "from", "soft");
        var a = Auth(name, password);
        string id = a[0], pwd = a[1];
        if (active) Post("userreg.php", "act", "active", "id", id, "username", name, "phone", phone, "vcode", code);
        if (used)
        {
            Post("userinfo.php", "act", "login", "id", id, "pwd", pwd);
            // Logging out with book 30001 leaves the account marked as used.
            Post("userinfo.php", "act", "logout", "id", id, "pwd", pwd, "book_id", "30001");
        }
    }

    public static string Post(string page, params string[] pairs)
    {
        var fields = new List<KeyValuePair<string, string>>();
        // Pairs are read as name, value. An odd count throws on the last name.
        for (int i = 0; i < pairs.Length; i += 2) fields.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
        using var http = new HttpClient();
        // This always posts to the shared Server, never to a server from Own.
        return http.PostAsync(Server + page, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
    }
}
