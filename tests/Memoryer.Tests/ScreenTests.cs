/*
 * Drives the program's screens end to end through Client scripts of click, type, key, wait, mouse
 * and show commands, then asserts on the text dumps that each show writes. Client.LoggedIn creates
 * an account, can run a setup callback before login, and returns a client that End runs to
 * completion. Shows splits the output into its dumps, and LastShow takes the final one. Tests that
 * check persistence quit, then log in again with a new Client that has the same Home.
 * ScreenPartTests instead builds the ring and the sprite-hiding state directly on Unity objects.
 */
using UnityEngine;

// The other screens: book, assistant, settings, user page, dictionary, intro, the test scene, and the
// user page's ring and the sprite-hiding animator state.
public class ScreenTests
{
    // ---- book ----
    [Fact]
    public void BookChosenLoadsItsLessonsInMainAndIsTheBookAtTheNextLogin()
    {
        // a paid book that is not bought, saved as the account's book, is replaced by 30001 at the login
        var first = Client.LoggedIn("screen01", "13740000001", (id, pwd) => Client.Post("userconfig.php", "act", "save", "id", id, "pwd", pwd, "book_id", "40001"));
        // The script shows main, opens the book screen and picks item1, confirms, then returns to
        // the white box and shows main again. Finally it quits so the choice is saved.
        var output = first.End("click bCloseTip\nclick bWhite\nshow\n" +
            "click bBook\nshow\nclick item1\nclick bOk\nwait 1\nclick bWhite\nshow\nclick bQuit\nclick bQuitYes\nwait 5");
        // shows[0] is main before the change, shows[1] is the book screen, and shows[2] is main
        // after the new book has loaded.
        var shows = Client.Shows(output);
        Assert.Contains("Name \"水果\"", shows[0]);
        Assert.Contains("item1 [off]\n      Label \"常用颜色词速记\"", shows[1]);
        // The setup saved an unbought paid book, and bCet4 is expected to stay disabled for this
        // account.
        Assert.Contains("bCet4 [button] disabled", shows[1]);
        // The LoadAndQuit log with error 0 confirms that the chosen book was saved.
        Assert.Contains("LoadAndQuit Return:{\"error\":0", output);
        Assert.Contains("Name \"颜色\"", shows[2]);
        Assert.Contains("Label \"red\"", shows[2]);
        // Reusing the first client's Home keeps its stored data, so after typing the password the
        // next login must open the book chosen before quitting.
        var next = Client.LastShow(new Client(home: first.Home).End("wait 1\ntype iPassword secret1\nclick bLogin\nwait 2\nclick bCloseTip\nclick bWhite\nshow"));
        Assert.Contains("Name \"颜色\"", next);
    }

    [Fact]
    public void BoughtLexiconOpensAndCancelKeepsTheBook()
    {
        // Granting book 40001 before login makes the CET4 lexicon available to this account.
        var output = Client.LoggedIn("screen02", "13740000002", (id, pwd) => Assert.True(MemoryerServer.GrantBook("screen02", 40001))).End(
            "click bBook\nclick bCet4\nshow\nclick bCancel\nclick bCloseTip\nclick bWhite\nshow");
        // Only the text from the book screen's dump onward is checked, so main's dump cannot
        // satisfy these asserts.
        var book = output.Substring(output.IndexOf("== show book"));
        Assert.Contains("bCet4 [button] sprite=book/bookcet4_select", book);
        Assert.Contains("bCet6 [button] disabled", book);
        Assert.Contains("item0 [on]\n      Label \"大学英语四级词汇\"", book);
        // After Cancel, main still shows the lesson of the book in use.
        Assert.Contains("Name \"水果\"", Client.LastShow(output));
    }

    [Fact]
    public void LexiconWithNoBookInTheDataKeepsTheBookInUse()
    {
        // a bought CET6 book that this program's data does not hold
        var output = Client.LoggedIn("screen09", "13740000009", (id, pwd) => Assert.True(MemoryerServer.GrantBook("screen09", 60002))).End(
            "click bBook\nclick bCet6\nshow\nclick bOk\nwait 1\nclick bCloseTip\nclick bWhite\nshow");
        // Confirming a lexicon that has no book in the data must not throw, and main keeps the
        // previous lesson.
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("bCet6 [button] sprite=book/bookcet6_select", output);
        Assert.Contains("Name \"水果\"", Client.LastShow(output));
    }

    [Fact]
    public async Task BookLoadThatFailsSaysSoAndEndsTheWait()
    {
        // Client.Own gives this test its own server, which can then be stopped while the client is
        // still on the book screen.
        var own = Client.Own();
        using var client = Client.LoggedIn("screen10", "13740000010", webServer: Client.Address(own));
        client.Send("click bBook\nshow").Until("== show book");
        // With the server stopped, the load triggered by bOk fails.
        await own.StopAsync();
        var shows = Client.Shows(client.End("click bOk\nwait 1\nshow\nclick yesButton\nshow"));
        // shows[1] carries the network failure message, and after yesButton, shows[2] must have no
        // modal panel left.
        Assert.Contains("Message \"网络连接失败，请检查网络再重新尝试\"", shows[1]);
        Assert.DoesNotContain("modalPanelObject", shows[2]);
    }

    // ---- assistant ----
    [Fact]
    public void AssistantOkKeepsTheChoiceAndCancelDoesNot()
    {
        // b3 is confirmed with OK, then b2 is chosen but cancelled, so the final show must still
        // carry b3's assistant.
        var show = Client.LastShow(Client.LoggedIn("screen03", "13740000003").End(
            "click bAssistant\nclick b3\nclick bOK\nclick bAssistant\nclick b2\nclick bCancel\nclick bAssistant\nshow"));
        Assert.Contains("tAssistantName \"Lily\"", show);
        Assert.Contains("iMain sprite=assistant/LilyBig", show);
    }

    // ---- settings ----
    [Fact]
    public void SettingsSavedComeBackAtTheNextLogin()
    {
        var first = Client.LoggedIn("screen04", "13740000004");
        // The script turns sound off, toggles divide, picks US IPA and option to2, then confirms
        // and quits so the values are stored.
        var output = first.End("click bSetting\nclick bSound\nclick bDivide\nclick toIpaUs\nclick to2\nshow\n" +
            "click bOk\nwait 1\nclick bQuit\nclick bQuitYes\nwait 5");
        // The before dump is taken ahead of bOk, so it checks what the clicks changed on screen.
        var before = Client.LastShow(output);
        Assert.Contains("bSound [button] sprite=setting/sbOff", before);
        Assert.Contains("toIpaUk [off]", before);
        Assert.Contains("to0 [off]", before);
        Assert.Contains("Application.Quit", output);
        // A fresh login on the same Home must read the saved values back.
        var show = Client.LastShow(new Client(home: first.Home).End(
            "wait 1\ntype iPassword secret1\nclick bLogin\nwait 2\nclick bSetting\nshow"));
        Assert.Contains("bSound [button] sprite=setting/sbOff", show);
        // bAnima was never clicked, so it keeps its default on state.
        Assert.Contains("bAnima [button] sprite=setting/sbOn", show);
        Assert.Contains("toIpaUs [on]", show);
        Assert.Contains("to2 [on]", show);
    }

    [Fact]
    public void SettingsCancelKeepsTheOldValuesAndAboutShowsTheVersion()
    {
        // The About panel is opened and closed, then mem and to1 are changed and cancelled, and
        // the settings are opened again.
        var output = Client.LoggedIn("screen05", "13740000005").End(
            "click bSetting\nclick bAbout\nshow\nclick bAboutOk\nclick bMem\nclick to1\nclick bCancel\nclick bSetting\nshow");
        Assert.Contains("tAboutSen1 \"记忆者 v4.9.10 / Memoryer v4.9.10 DEBUG MODE\"", output);
        var show = Client.LastShow(output);
        // bAboutOk must close the About panel, and Cancel must restore mem on and to0 selected.
        Assert.DoesNotContain("pAbout", show);
        Assert.Contains("bMem [button] sprite=setting/sbOn", show);
        Assert.Contains("to0 [on]", show);
        Assert.Contains("to1 [off]", show);
    }

    // ---- user page ----
    [Fact]
    public void UserPageShowsTheAccountAndLoadsItsData()
    {
        // Opens the user page, waits for its data, then goes back to main.
        var output = Client.LoggedIn("screen06", "13740000006").End("click bUser\nwait 1\nshow\nclick bBack\nshow");
        var user = output.Substring(output.IndexOf("== show user"));
        Assert.Contains("tName \"screen06\"", user);
        Assert.Contains("tNick \"screen06\"", user);
        Assert.Contains("tBirthday \"0001/01/01\"", user);
        // Only the part before the bBack click is checked, so this asserts that the loading panel
        // was gone on the user page itself.
        Assert.DoesNotContain("modalPanelObject", user.Substring(0, user.IndexOf("> click bBack")));
        Assert.DoesNotContain("SaveUserTotalStatistic error", output);
        Assert.Contains("Load Today UserData return : {\"error\":0", output);
        // After bBack, the last dump begins with main.
        Assert.StartsWith(" main", Client.LastShow(output));
    }

    // ---- dictionary ----
    [Fact]
    public void DictFindsAWordInAnyCase()
    {
        // The word is typed with a capital letter, and the result must be the lowercase entry.
        var show = Client.LastShow(Client.LoggedIn("screen07", "13740000007").End("click bDict\ntype iWord Apple\nclick bSearch\nshow"));
        Assert.Contains("tWord \"apple\"", show);
        Assert.Contains("tIpa \"[ˈæpl] [ˈæpl]\"", show);
        Assert.Contains("tExplain \"n. 苹果\"", show);
        // The example sentence marks the word itself in brackets and carries its translation after
        // a newline.
        Assert.Contains("tSen1 \"I eat an [apple] every day.\\n我每天吃一个苹果。\"", show);
        Assert.Contains("tSen2 \"This apple is red and sweet.\\n这个苹果又红又甜。\"", show);
    }

    [Fact]
    public void DictReturnOnAnUnknownWordSaysNotFound()
    {
        // A first search for a known word is followed by an unknown one, both submitted with
        // Return. The tip must say not found and the word panel must be hidden.
        var show = Client.LastShow(Client.LoggedIn("screen08", "13740000008").End(
            "click bDict\ntype iWord apple\nkey Return\ntype iWord zzzz\nkey Return\nshow"));
        Assert.Contains("tTip \"没有找到\"", show);
        Assert.DoesNotContain("pWord", show);
    }

    // ---- intro and the test scene ----
    [Fact]
    public void IntroStepsBackHelpsAndLeaves()
    {
        // The client starts in the intro scene rather than at login.
        var output = new Client("intro").End("click bNext\nclick bPrev\nshow\nclick bHelp\nclick bBack\nshow");
        var intro = output.Substring(output.IndexOf("== show intro"));
        // After Next and then Prev, the first page is shown again, and it has no bPrev.
        Assert.DoesNotContain("bPrev", intro.Substring(0, intro.IndexOf("> click bHelp")));
        Assert.Contains("sprite=intro/Intro001", intro);
        // bHelp must produce an Application.OpenURL log line, and bBack must lead to main.
        Assert.Contains("OpenURL: http://www.wordtrainer.example", output);
        Assert.StartsWith(" main", Client.LastShow(output));
    }

    [Fact]
    public void TestSceneSoundFailsQuietlyAndLogButtonLogs()
    {
        // In the test scene, bTest's sound may fail, but no exception may reach the output, and
        // LogButton writes its log line.
        var output = new Client("test").End("click bTest\nwait 1\nclick LogButton\nshow");
        Assert.Contains("Log Click!", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("\n  aWord\n", Client.LastShow(output));
    }

    [Fact]
    public void PanelDragsByTheMouseUntilRelease()
    {
        // The mouse is pressed on pDrag at (10, 20) and moved to (50, 80), so the panel moves by
        // (40, 60). After release, a move to (200, 200) must leave it there.
        var shows = Client.Shows(new Client("test").End("show\nmouse move 10 20\nmouse down pDrag\nmouse move 50 80\nshow\nmouse up\nmouse move 200 200\nshow"));
        Assert.EndsWith("\npDrag", shows[0].TrimEnd());
        Assert.EndsWith("\npDrag at=(40, 60)", shows[1].TrimEnd());
        Assert.EndsWith("\npDrag at=(40, 60)", shows[2].TrimEnd());
    }
}

/// <summary>
/// Shares the "static" collection so these Unity-object tests do not run in parallel with
/// RuleTests.
/// </summary>
[Collection("static")]
public class ScreenPartTests
{
    [Fact]
    public void CircleBuildsOneQuadPerDegreeFilledOrAsARing()
    {
        var circle = new GameObject("circle").AddComponent<UICircle>();
        // 25 percent is 90 degrees, and at one quad of four vertices per degree that makes 360
        // vertices.
        circle.SetPercent(25);
        Assert.Equal(90 * 4, circle.mesh.currentVertCount);
        // In fill mode, vertex 6 (the third corner of the second quad) sits at the centre.
        var center = circle.mesh.vertices[6].position;
        Assert.Equal((0f, 0f), (center.x, center.y));
        circle.fill = false;
        // As a ring, 50 percent gives 180 quads, and vertex 6 lies on the inner edge, 45 units
        // from the centre to three decimal places.
        circle.SetPercent(50);
        Assert.Equal(180 * 4, circle.mesh.currentVertCount);
        var inner = circle.mesh.vertices[6].position;
        Assert.Equal(45, Math.Sqrt(inner.x * inner.x + inner.y * inner.y), 3);
    }

    [Fact]
    public void SpriteHideHidesItsAnimatorsObjectOnEnter()
    {
        var go = new GameObject("sprite");
        var animator = go.AddComponent<Animator>();
        animator.behaviours.Add(new SpriteHide());
        // Playing the "hide" state must run SpriteHide and deactivate the animator's GameObject.
        animator.Play("hide");
        Assert.False(go.activeSelf);
    }
}
