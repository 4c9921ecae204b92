/*
 * Drives the login scene of the real program through Client scripts and checks both the dumps and
 * the account state on the service. Where an SMS code is needed, the test sends commands without
 * ending, reads the code from the server with Client.Code while the program waits, and only then
 * types it. Those tests also check that nothing before the typing line contains "vcode=" plus the
 * code. The static constructor registers an inactive account once and starts a stopwatch, so the
 * activation test waits only for what is left of the service's one-minute resend rule.
 */
using System.Diagnostics;

// The login scene: start, register, activate, log in, remembered accounts, forgotten password.
public class LoginTests
{
    // An account not yet activated whose registration SMS was sent when the class started: the
    // service sends a new activation code to a phone only once a minute has passed since the last.
    static readonly Stopwatch inactiveMade;
    /// <summary>
    /// This runs before the first test of the class, so the registration code for 13700000003 is
    /// sent at that moment.
    /// </summary>
    static LoginTests()
    {
        Client.Account("login03", "secret03", "13700000003", active: false, used: false);
        inactiveMade = Stopwatch.StartNew();
    }

    /// <summary>
    /// Returns the first trimmed line that starts with the name and a space; First throws if no
    /// line does.
    /// </summary>
    static string Line(string show, string name) { return show.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(name + " ")); }
    static string Message(string text) { return "Message \"" + text + "\""; }

    [Fact]
    public void StartShowsTheLoginFieldsAndButtons()
    {
        // bLogin stays not interactable until both the name and the password have been typed.
        var shows = Client.Shows(new Client().End("wait 1\nshow\ntype iUserName login12\nshow\ntype iPassword secret12\nshow"));
        Assert.Contains("tVer \"Version 4.9.10\"", shows[0]);
        foreach (var name in new[] { "iUserName input \"\"", "iPassword input \"\"", "bReg [button]", "bForget [button]", "bQuit [button]" })
            Assert.Contains(name, shows[0]);
        Assert.Equal("bLogin [button] not-interactable", Line(shows[0], "bLogin"));
        Assert.Equal("bLogin [button] not-interactable", Line(shows[1], "bLogin"));
        Assert.Equal("bLogin [button]", Line(shows[2], "bLogin"));
    }

    [Fact]
    public void RegisterWithTheSmsCode()
    {
        using var client = new Client();
        // The script stops here so that Client.Code can poll the server (300 tries, 50 ms apart)
        // while the program is still running.
        client.Send("wait 1\nclick bReg\ntype iRegName login09\ntype iRegPhone 13700000009\nclick bRegVcode\nwait 2\nshow");
        string code = Client.Code("13700000009");
        // Clicking toTerm twice returns the terms box to its starting state, in which bRegOk
        // cannot be clicked (asserted below); the third click makes the following bRegOk work.
        var output = client.End("click yesButton\ntype iRegVcode " + code + "\ntype iRegPwd secret09\ntype iRegPwd2 secret09\n" +
            "click toTerm\nclick toTerm\nclick bRegOk\nclick toTerm\nclick bRegOk\nshow");
        var shows = Client.Shows(output);
        Assert.DoesNotContain("vcode=" + code, output.Remove(output.IndexOf("> type iRegVcode")));
        Assert.Contains(Message("验证码发送成功"), shows[0]);
        // Two seconds after sending, the button's countdown text reads in the fifties.
        Assert.Matches("bRegVcode \\[button\\] not-interactable\\s+Text \"5\\d\"", shows[0]);
        Assert.Contains("bRegOk is not interactable", output);
        Assert.Contains(Message("注册成功！请登录"), shows[1]);
        Assert.DoesNotContain("pReg", shows[1]);
    }

    [Fact]
    public void RegisterMistakesGiveTheirMessages()
    {
        Client.Account("login10", "secret10", "13700000010");
        // The checks run in order: a name too short, a name that exists, passwords that differ,
        // then a wrong code. The mismatch is reported while 000000 is already typed, so passwords
        // are checked before the code.
        var shows = Client.Shows(new Client().End("wait 1\nclick bReg\ntype iRegPhone 13700000011\ntype iRegName login\nclick bRegVcode\nshow\n" +
            "click yesButton\ntype iRegName login10\nclick bRegVcode\nshow\nclick yesButton\ntype iRegName login11\nclick bRegVcode\nclick yesButton\n" +
            "type iRegVcode 000000\ntype iRegPwd secret11\ntype iRegPwd2 secret12\nclick toTerm\nclick bRegOk\nshow\n" +
            "click yesButton\ntype iRegPwd2 secret11\nclick bRegOk\nshow"));
        Assert.Contains(Message("用户名只能为字母、数字和下划线，并且不能小于6位。"), shows[0]);
        Assert.Contains(Message("用户名已存在，换个用户名吧！"), shows[1]);
        Assert.Contains(Message("两次密码不一样"), shows[2]);
        Assert.Contains(Message("验证码错误，请重新输入"), shows[3]);
    }

    [Fact]
    public void ActivateWithANewCodeSentAfterAMinute()
    {
        // Waits only for the part of 61 s that has not yet passed since the static constructor; if
        // other tests have already taken that long, there is no wait.
        var wait = TimeSpan.FromSeconds(61) - inactiveMade.Elapsed;
        if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        using var client = new Client();
        // Taking the current code first makes Client.Code wait for a newer one rather than return
        // the registration code.
        string before = MemoryerServer.LastCode("13700000003");
        client.Send("wait 1\ntype iUserName login03\ntype iPassword secret03\nclick bLogin\nshow\nclick bActiveSend\nwait 1");
        string code = Client.Code("13700000003", before);
        var output = client.End("click yesButton\ntype iCode " + code + "\nclick bActiveOk\nshow");
        var shows = Client.Shows(output);
        Assert.DoesNotContain("vcode=" + code, output.Remove(output.IndexOf("> type iCode")));
        Assert.Contains("tPhone \"注册手机号:13700000003\"", shows[0]);
        Assert.Contains(Message("激活成功!"), shows[1]);
    }

    [Fact]
    public void SkipActivationAndLogIn()
    {
        // The registration code was sent moments earlier, so bActiveSend gets the 60-second
        // refusal, and bActiveNext still reaches main without activation.
        Client.Account("login04", "secret04", "13700000004", active: false);
        var output = new Client().End("wait 1\ntype iUserName login04\ntype iPassword secret04\nclick bLogin\nclick bActiveSend\nshow\n" +
            "click yesButton\nclick bActiveNext\nwait 1");
        Assert.Contains(Message("验证码60秒内已发送过请等待一段时间再尝试"), Client.Shows(output)[0]);
        Assert.Contains("== scene main", output);
    }

    [Fact]
    public void LogInLoadsTheDataAndReachesMainWithTheAccountsRecords()
    {
        Client.Account("login01", "secret01", "13700000001");
        var a = Client.Auth("login01", "secret01");
        // A study record in box 3 is saved before login; here the login is submitted with Return
        // instead of bLogin.
        Client.Post("userstudy.php", "act", "save", "id", a[0], "pwd", a[1], "book_id", "30001", "lesson_id", "3000102", "box_id", "3", "study_loop", "1", "complete_word", "all");
        var output = new Client().End("wait 1\ntype iUserName login01\ntype iPassword secret01\nkey Return\nwait 1\nclick bCloseTip\nshow");
        var show = Client.LastShow(output);
        foreach (var load in new[] { "load word :41", "load book : 10", "load lesson : 12" }) Assert.Contains(load, output);
        // The banner's sprite is the server address with "api/word/" replaced by "welcome.png".
        Assert.Contains("iBanner sprite=" + Client.Server.Replace("api/word/", "welcome.png"), show);
        // bYellow is interactable here, where a fresh account's is not (see MainTests), after the
        // box 3 record.
        Assert.Equal("bYellow [button]", Line(show, "bYellow"));
    }

    [Fact]
    public void UnknownNameIsRefused()
    {
        var show = Client.LastShow(new Client().End("wait 1\ntype iUserName login99nobody\ntype iPassword secret99\nclick bLogin\nshow"));
        Assert.Contains(Message("用户不存在(id:10203)，请检查用户名并重新输入"), show);
    }

    [Fact]
    public void RememberedAccountsAcrossARestart()
    {
        // Three runs share one home folder. The second shows login05 remembered and logs login06
        // in through a blank form; the third cycles with bRight through login06, login05, a blank
        // form, and back to login06, and bLeft from login06 gives the blank form.
        Client.Account("login05", "secret05", "13700000005");
        Client.Account("login06", "secret06", "13700000006");
        var first = new Client();
        Assert.Contains("== scene main", first.End("wait 1\ntype iUserName login05\ntype iPassword secret05\nclick bLogin\nwait 1"));
        Thread.Sleep(1000);                                  // login times are kept to the second
        var second = new Client(home: first.Home).End("wait 1\nshow\nclick bRight\ntype iUserName login06\ntype iPassword secret06\nclick bLogin\nwait 1");
        Assert.Contains("tUserName \"login05\"", Client.Shows(second)[0]);
        Assert.Contains("== scene main", second);
        var shows = Client.Shows(new Client(home: first.Home).End("wait 1\nshow\nclick bRight\nshow\nclick bRight\nshow\nclick bRight\nshow\nclick bLeft\nshow"));
        Assert.Contains("bLeft [button]", shows[0]);
        Assert.Contains("bRight [button]", shows[0]);
        Assert.Contains("tUserName \"login06\"", shows[0]);
        Assert.Contains("tUserName \"login05\"", shows[1]);
        Assert.DoesNotContain("tUserName", shows[2]);
        Assert.Contains("iUserName input \"\"", shows[2]);
        Assert.Contains("tUserName \"login06\"", shows[3]);
        Assert.DoesNotContain("tUserName", shows[4]);
    }

    [Fact]
    public void ForgottenPasswordIsResetThenOnlyTheNewOneWorks()
    {
        Client.Account("login07", "secret07", "13700000007");
        using var client = new Client();
        // The code from the account's registration is taken first, so Client.Code returns only the
        // reset code.
        string before = MemoryerServer.LastCode("13700000007");
        client.Send("wait 1\nclick bForget\ntype iForgetName login07\nclick bForgetReg\nwait 1");
        string code = Client.Code("13700000007", before);
        // After the reset, the old password is refused and the new one reaches main.
        var output = client.End("click yesButton\ntype iForgetReg " + code + "\ntype iForgetPwd newpw07\ntype iForgetPwd2 newpw07\nclick bForgetOk\nshow\n" +
            "click yesButton\ntype iUserName login07\ntype iPassword secret07\nclick bLogin\nwait 1\nshow\nclick yesButton\ntype iPassword newpw07\nclick bLogin\nwait 1");
        var shows = Client.Shows(output);
        Assert.DoesNotContain("vcode=" + code, output.Remove(output.IndexOf("> type iForgetReg")));
        Assert.Contains(Message("重置密码成功！"), shows[0]);
        Assert.Contains(Message("密码错误(id:10304)，请重新尝试"), shows[1]);
        Assert.Contains("== scene main", output);
    }

    [Fact]
    public void ForgottenPasswordMistakesGiveTheirMessages()
    {
        Client.Account("login08", "secret08", "13700000008");
        // Each bForgetOk click fills one more field, so the messages show the check order:
        // password, code, name, matching confirmation, and finally a wrong code.
        var shows = Client.Shows(new Client().End("wait 1\nclick bForget\nclick bForgetReg\nshow\nclick yesButton\nclick bForgetOk\nshow\nclick yesButton\n" +
            "type iForgetPwd newpw08\nclick bForgetOk\nshow\nclick yesButton\ntype iForgetReg 000000\nclick bForgetOk\nshow\nclick yesButton\n" +
            "type iForgetName login08\ntype iForgetPwd2 newpw09\nclick bForgetOk\nshow\nclick yesButton\ntype iForgetPwd2 newpw08\nclick bForgetOk\nshow"));
        Assert.Contains(Message("请输入您的用户名"), shows[0]);
        Assert.Contains(Message("请输入新密码！"), shows[1]);
        Assert.Contains(Message("请输入验证码！"), shows[2]);
        Assert.Contains(Message("请输入要修改密码的用户名！"), shows[3]);
        Assert.Contains(Message("两次密码输入请保持一致！"), shows[4]);
        Assert.Contains(Message("验证码错误，请重新尝试"), shows[5]);
    }
}
