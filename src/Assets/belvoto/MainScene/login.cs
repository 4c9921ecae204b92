/*
 * Runs a Unity login screen. Awake reads remembered accounts from PlayerPrefs and sorts them
 * newest login first. Start wires the buttons and runs CheckVersion, which gets the game and voice
 * server addresses and the assistant welcome scripts from the web server, then loads local word
 * data and shows the login controls. A login runs ConnectCheck (user lookup, salted password hash,
 * optional activation panel) and then ConnectLogin, which fills Global.User and AppData from the
 * reply and local text files, saves the account back to PlayerPrefs and loads the next scene.
 * currentUserIndex is shared throughout: 0 to Count-1 picks a remembered account, and Count means
 * a new name is typed.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System; 
using UnityEngine.UI;
using System.Net.Sockets;
using System.Text.RegularExpressions;

public class login : MonoBehaviour
{
	/// <summary>
	/// One remembered account as Awake rebuilds it from the PlayerPrefs keys "user{n}_name",
	/// "user{n}_password" and "user{n}_logintime". UserLoginId keeps the slot number n.
	/// SortUserList reorders the list, so SaveUser must use UserLoginId, not the list position, to
	/// build PlayerPrefs keys.
	/// </summary>
	public class TinyUserInfo
	{
		public int            UserLoginId;
		public string         UserName;
		public DateTime       LoginTime;
		/// <summary>
		/// Holds the string stored under the slot's _password key. SaveUser writes
		/// Global.User.PassWord there, which is the salted hash built in ConnectCheck, not the
		/// typed text.
		/// </summary>
		public string         PassWord;
	};
    /// <summary>
    /// FixedUpdate fades this image's alpha up and down, and Update copies the alpha onto its
    /// colour every frame.
    /// </summary>
    public Image iLight;

    public Button bLogin;
    public Button bQuit;
    public Button bLeft;
    public Button bRight;
    public Button bTest;
    public Button bForget;
    public Button bForgetOk;
    public Button bForgetBack;
    public Button bForgetReg;
    public Button bReg;
    public Button bRegOk;
    public Button bRegBack;
    public Button bRegVcode;

    public Button bTerm;
    public Button bTermOk;

    /// <summary>
    /// iCode, tPhone, the three bActive buttons and pActive make up the activation panel.
    /// ConnectCheck or ModalContinueFunction shows it when the account's active time is still the
    /// default DateTime.
    /// </summary>
    public InputField iCode;
    public Text tPhone;
    public Button bActiveOk;
    public Button bActiveNext;
    public Button bActiveSend;

    public GameObject pActive;

    /// <summary>
    /// The tip text and the Reporter object are shown only when Global.DebugMode is 1, as set in
    /// Awake.
    /// </summary>
    public Text tTip;
    public Text tVer;

    public InputField iUserName;
    public InputField iPassword;

    public InputField iForgetName;
    public InputField iForgetReg;
    public InputField iForgetPwd;
    public InputField iForgetPwd2;

    public InputField iRegName;
    public InputField iRegPhone;
    public InputField iRegVcode;
    public InputField iRegPwd;
    public InputField iRegPwd2;
   
    public Text tUserName;
    public Text tMsg;
	public AudioSource aWelcome;

	/// <summary>
	/// Both singletons are fetched in Awake. Every message on this screen goes through
	/// modalPanel.ChoiceOne, and its callback decides what happens when the dialog is dismissed:
	/// ModalClose only closes it, ModalCloseFunction also brings back the login controls, and
	/// ModalQuitFunction quits.
	/// </summary>
	private ModalPanel                         modalPanel;
    private ModalWaitting                      modalWaitting;
    public GameObject pForget;
    public GameObject pReg;
    public GameObject pTerm;

    public GameObject Reporter;
    /// <summary>
    /// The terms toggle controls whether the registration confirm button can be pressed; see the
    /// listener added in Start.
    /// </summary>
    public Toggle toTerm;

    /// <summary>
    /// Pulse alpha for iLight. It stays within 0 to 1 because both ends are clamped when the
    /// direction flips.
    /// </summary>
    float lightAlpha;
    /// <summary>
    /// Direction of the pulse: 1 means rising and 0 means falling. FixedUpdate only ever assigns 0
    /// or 1.
    /// </summary>
    int aUp = 1;
    /// <summary>
    /// Alpha change per FixedUpdate call. At 0.010 a full sweep from 0 to 1 takes 100 calls, which
    /// is 2 seconds at the 20 ms per call that the dot timer assumes.
    /// </summary>
    const float LIGHT_SPEED = 0.010f;

    /// <summary>
    /// Remembered accounts ordered newest login first, which Awake fills once per scene load.
    /// </summary>
    List<TinyUserInfo> TinyUserList = new List<TinyUserInfo>();
    /// <summary>
    /// Ranges from 0 to TinyUserList.Count inclusive. The extra value Count is the slot for typing
    /// a new user name, and the left and right arrows wrap through it.
    /// </summary>
    int currentUserIndex;
    bool loadComplete = false;
    /// <summary>
    /// tmpMsg is the base text of the status line. FixedUpdate appends an animated run of dots to
    /// it, counting elapsed time in tmpMilliSec and the current number of dots in tmpPointNum.
    /// </summary>
    string tmpMsg = String.Empty;
    int tmpMilliSec;
    int tmpPointNum;

	// Use this for initialization
	void Awake ()
	{
        // Any DebugMode value other than 1 hides both the tip text and the reporter.
        if (Global.DebugMode == 1)
        {
            tTip.gameObject.SetActive(true);
            Reporter.SetActive(true);
        }
        else
        {
            tTip.gameObject.SetActive(false);
            Reporter.SetActive(false);
        }
        // Builds the version label as "Version major.minor.revision" from the three Global version
        // numbers.
        tVer.text = "Version " + Global.MajorVer.ToString() + "." + Global.MinorVer.ToString() + "." + Global.RevisionVer.ToString();

        modalPanel                          = ModalPanel.Instance();
        modalWaitting                       = ModalWaitting.Instance();

        // Scans slots user0, user1, and so on, and stops at the first slot with no _name key. Only
        // a contiguous run of slots starting at 0 is loaded, which SaveUser relies on when it
        // writes a new account to slot Count.
        int i = 0;
        while (true)
        {
            if (!PlayerPrefs.HasKey("user" + i.ToString() + "_name"))
            {
                break;
            }
            TinyUserInfo   tmp = new TinyUserInfo();
            tmp.UserLoginId         = i;
            tmp.UserName            = PlayerPrefs.GetString("user" + i.ToString() + "_name");
            tmp.PassWord            = PlayerPrefs.GetString("user" + i.ToString() + "_password");
            // Parses the time string that SaveUser wrote with DateTime.Now.ToString(), so both use
            // the current culture's date format.
            tmp.LoginTime            = Convert.ToDateTime(PlayerPrefs.GetString("user" + i.ToString() + "_logintime"));
            TinyUserList.Add(tmp);
            i++;
        }
        // After sorting, index 0 is the most recently used account, so the screen opens on it.
        SortUserList();
        currentUserIndex = 0;
    }

    void FixedUpdate()
    {

        // Each call counts as 20 ms. Every 600 ms (30 calls) one more dot is added and the status
        // line is rebuilt from tmpMsg.
        tmpMilliSec += 20;
        if (tmpMilliSec >= 600)
        {
            tmpPointNum++;
            string tmp = String.Empty;
            for (int i = 0; i < tmpPointNum; i++)
            {
                tmp += ".";
            }
            tMsg.text = tmpMsg + tmp;
            tmpMilliSec = 0;
        }
        // The reset happens after five dots have been shown, so the display cycles through 1, 2,
        // 3, 4 and 5 dots and then starts again at one.
        if (tmpPointNum == 5)
        {
            tmpPointNum = 0;
        }  
        // Ping-pong fade: alpha rises by LIGHT_SPEED until it reaches 1, is clamped and turns
        // down, then falls to 0, is clamped and turns up again.
        if (aUp == 1)
        {
            lightAlpha += LIGHT_SPEED;
            if (lightAlpha >= 1.0f)
            {
                aUp = 0;
                lightAlpha = 1.0f;
            }
        }
        else if (aUp == 0)
        {
            lightAlpha -= LIGHT_SPEED;
            if (lightAlpha <= 0.0f)
            {
                aUp = 1;
                lightAlpha = 0.0f;
            }
        }
	}	

	void Start ()
    {
        // Resets the dot animation and sets the first status text, which ShowMsg then replaces
        // with the connecting message below.
        tmpMilliSec = 0;
        tmpPointNum = 0;
        tmpMsg = "欢迎";
        // Start runs once per component, so each listener is added exactly once.
        bLogin.onClick.AddListener(() => OnLoginClick());
        bQuit.onClick.AddListener(() => OnQuitClick());
        bLeft.onClick.AddListener(() => OnLeftClick());
        bRight.onClick.AddListener(() => OnRightClick());
        bForget.onClick.AddListener(() => OnForgetClick());
        bReg.onClick.AddListener(() => OnRegClick());
        bRegOk.onClick.AddListener(() => OnRegOkClick());
        bRegVcode.onClick.AddListener(() => OnRegVcodeClick());
        bRegBack.onClick.AddListener(() => OnRegBackClick());
        bTest.onClick.AddListener(() => OnTestClick());

        bForgetBack.onClick.AddListener(() => OnForgetBackClick());
        bForgetReg.onClick.AddListener(() => OnForgetRegClick());
        bForgetOk.onClick.AddListener(() => OnForgetOkClick());
        bTerm.onClick.AddListener(() => OnTermClick());
        bTermOk.onClick.AddListener(() => OnTermOkClick());

        bActiveOk.onClick.AddListener(() => OnActiveOkClick());
        bActiveNext.onClick.AddListener(() => OnActiveNextClick());
        bActiveSend.onClick.AddListener(() => OnActiveSendClick());

        // The confirm button is enabled only while the terms toggle is on. The listener reads
        // toTerm.isOn, which has the same value as the isSel argument.
        toTerm.onValueChanged.AddListener((bool isSel) =>
        {
            if (toTerm.isOn)
            {
                bRegOk.interactable = true;
            }
            else 
            {
                bRegOk.interactable = false;
            }
        });
        // ShowMsg hides all login controls while the version check runs. They come back through
        // ShowButton, either when CheckVersion succeeds or when a dialog using ModalCloseFunction
        // is dismissed.
        ShowMsg("正在连接网络");
        StartCoroutine(CheckVersion());
	}

    /// <summary>
    /// Bubble sort, newest LoginTime first. Each pass walks from the end down to i and swaps
    /// neighbours when the later entry is newer, so the newest remaining entry rises to position
    /// i-1. Example with times [1,3,2]: pass 1 swaps 3 and 1, giving [3,1,2]; pass 2 swaps 2 and 1,
    /// giving [3,2,1]. Entries with equal times are never swapped, so they keep their relative
    /// order.
    /// </summary>
    void SortUserList()
    {
        if (TinyUserList.Count == 0)
        {
            return;
        }
        for (int i = 1; i < TinyUserList.Count; i++)
        {
            for (int j = TinyUserList.Count - 1; j >= i; j--)
            {
               if (TinyUserList[j].LoginTime.CompareTo(TinyUserList[j - 1].LoginTime) > 0)
                {
                    TinyUserInfo     tmp;
                    tmp = TinyUserList[j];
                    TinyUserList[j] = TinyUserList[j - 1];
                    TinyUserList[j - 1] = tmp;
                }
            }
        }
    }
    
	/// <summary>
	/// Posts act=check with the platform and version numbers to version.php on Global.WebServer. A
	/// transport failure, an empty reply, error -3, error 2 or update 2 leads to a dialog that
	/// quits. Errors -1, -2 and unknown codes, and update 1, lead to a dialog that restores the
	/// login controls. Error 1 shows the server's info text and carries on.
	/// </summary>
	IEnumerator CheckVersion()
    {
        string url = Global.WebServer + "version.php";
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "check");
        jsonStr.Add("platform", Global.Platform);
        jsonStr.Add("major", Global.MajorVer.ToString());
        jsonStr.Add("minor", Global.MinorVer.ToString());
        jsonStr.Add("revision", Global.RevisionVer.ToString());
        Global.Log("CheckVersion:" + url + "?" + jsonStr.ToUrlPar());
        // AppData.POST returns a WWW request, and yielding it suspends the coroutine until the
        // reply or an error arrives.
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1010A)，请检查网络再重新尝试", "确定",()=> ModalQuitFunction());
            yield break;
        }
        Global.Log("version check return - " + form.text);
        // A reply that is only whitespace counts as a failed connection.
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1010B)，请检查网络再重新尝试", "确定", () => ModalQuitFunction());
            yield break;
        }
        string info = string.Empty;
        JSONNode checkVerJson = JSON.Parse(form.text.Trim());
        // The codes handled below are -1 (database), -2 (parameters), -3 (maintenance), 1 (show
        // info and continue) and 2 (show info and quit). 0 is success, and any other code is
        // treated as unknown.
        int error = checkVerJson["error"].AsInt;
        if (error == -1)
        {
            modalPanel.ChoiceOne("数据库连接失败(id:10101)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
            yield break;
        }
        if (error == -2)
        {
            modalPanel.ChoiceOne("参数传递错误(id:10102)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
            yield break;
        }
        if (error == -3)
        {
            modalPanel.ChoiceOne("服务器正在维护(id:10103)，请稍候再尝试，或者登录www.belvoto.example查看详细信息", "确定", () => ModalQuitFunction());
            yield break;
        }
        // For error 1 the coroutine does not stop. The info dialog stays open while the setup
        // below goes on, and dismissing it runs ModalCloseFunction.
        if (error == 1)
        {
            info = checkVerJson["info"].Value;
            modalPanel.ChoiceOne(info, "确定", () => ModalCloseFunction());
        }
        else if (error == 2)
        {
            info = checkVerJson["info"].Value;
            modalPanel.ChoiceOne(info, "点击退出", () => ModalQuitFunction());
            yield break;
        }
        else if (error != 0)
        {
            modalPanel.ChoiceOne("未知错误(id:1010x)，请重新尝试", "确定", () => ModalCloseFunction());
            yield break;
        }
        // These addresses are the base for every later request on this screen. ConnectCheck
        // replaces them with per-user values from its own reply.
        Global.Server = checkVerJson["server"].Value;
        Global.VoiceServer = checkVerJson["voice_server"].Value;
        int update = checkVerJson["update"].AsInt;
        info = checkVerJson["info"].Value;
        string welcome = checkVerJson["welcome"].Value;
        string fuzi_welcome = checkVerJson["fuzi_welcome"].Value;
        string bobo_welcome = checkVerJson["bobo_welcome"].Value;
        string wanzi_welcome = checkVerJson["wanzi_welcome"].Value;
        string lily_welcome = checkVerJson["lily_welcome"].Value;
        // GenScriptList is called before the four SetScript calls that install each assistant's
        // welcome text from this reply.
        SpriteAct.GenScriptList();
        SpriteAct.SetScript("AssistantFuzi", "Welcome", fuzi_welcome);
        SpriteAct.SetScript("AssistantBobo", "Welcome", bobo_welcome);
        SpriteAct.SetScript("AssistantWanzi", "Welcome", wanzi_welcome);
        SpriteAct.SetScript("AssistantLily", "Welcome", lily_welcome);
        // update 2 forces the user to quit, update 1 only advises a new version and stops here,
        // and 0 lets setup continue.
        if (update == 2)
        {
            modalPanel.ChoiceOne("你的版本已经过期，请退出之后下载新版本", "确定", () => ModalQuitFunction());
            yield break;
        }
        else if(update == 1)
        {
            modalPanel.ChoiceOne("已有新版本，建议退出之后下载新版本", "确定", () => ModalCloseFunction());
            yield break;
        }
        Global.Log("url welcome - " + welcome);
        // The welcome field is fetched as a URL, and the image it returns becomes Global.Welcome.
        // On failure the error is only logged and Global.Welcome keeps its previous value.
        form = new WWW(welcome);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log("load png error!");
        }
        else
        {
            Global.Welcome = form.texture;
        }
        // Only word data is loaded before login. Books and lessons are loaded in ConnectLogin,
        // because LoadBook needs the user's book permissions and LoadLesson needs the books.
        LoadWordList();
        LoadWord();
        ShowButton();
		aWelcome.Play ();
        // currentUserIndex is still 0 here, so it equals Count only when no account is remembered.
        // In that case the name field gets focus; otherwise the password field does.
        if (currentUserIndex == TinyUserList.Count)
        {
            iUserName.Select();
        }
        else
        {
            iPassword.Select();
        }
    }

    /// <summary>
    /// Reads resource data/word_list, one entry per line in the form "id#word#divide". The word is
    /// trimmed and lower-cased before it is added to AppData.WordIdList.
    /// </summary>
    void LoadWordList()
    {
        var  rawFile = Resources.Load<TextAsset>("data/word_list");
        // Lines are split only on "\r\n", and RemoveEmptyEntries drops blank lines, so the file
        // must use CRLF line endings.
        string[] s = rawFile.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string tmp in s)
        {
            AppData.WordIdInfo  w = new AppData.WordIdInfo();
            string[] strItem = tmp.Split('#');
            w.WordId = int.Parse(strItem[0]);
            w.Word = strItem[1].Trim().ToLower();
			w.Divide = strItem [2];
            AppData.WordIdList.Add(w);

        }
        Global.Log(AppData.WordIdList.Count);
    }

    /// <summary>
    /// Switches the screen into status mode: all login and navigation controls are hidden and only
    /// the message line shows. FixedUpdate starts adding dots to the new text from its next 600 ms
    /// tick.
    /// </summary>
    void ShowMsg(string msg)
    {
        tmpMsg = msg;
        tUserName.gameObject.SetActive(false);
        bLogin.gameObject.SetActive(false);
        bReg.gameObject.SetActive(false);
        bForget.gameObject.SetActive(false);
        bQuit.gameObject.SetActive(false);
        bLeft.gameObject.SetActive(false);
        bRight.gameObject.SetActive(false);
        iUserName.gameObject.SetActive(false);
        iPassword.gameObject.SetActive(false);
        tMsg.text = tmpMsg;
        tMsg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the login controls for currentUserIndex. With no remembered accounts only the name
    /// and password fields appear. At index Count the arrows and the name field appear. At any
    /// other index the remembered name is shown as text and copied into Global.User.UserName. The 0
    /// branch and the final else branch do the same thing.
    /// </summary>
    void ShowButton()
    {
        // With an empty list the new-name slot is the only slot, so the arrows are hidden.
        if (TinyUserList.Count == 0)    //login nothing
        {
            bLeft.gameObject.SetActive(false);
            bRight.gameObject.SetActive(false);
            tUserName.gameObject.SetActive(false);
            iUserName.gameObject.SetActive(true);
        }
        else if (currentUserIndex == 0)
        {
            // A remembered account fills Global.User.UserName here. For a typed name, Update fills
            // it on key presses instead.
            Global.User.UserName = TinyUserList[currentUserIndex].UserName;
            tUserName.text = TinyUserList[currentUserIndex].UserName;
            bRight.gameObject.SetActive(true);
            bLeft.gameObject.SetActive(true);
            tUserName.gameObject.SetActive(true);
            iUserName.gameObject.SetActive(false);
        }
        else if (currentUserIndex == TinyUserList.Count)
        {
            bRight.gameObject.SetActive(true);
            bLeft.gameObject.SetActive(true);
            tUserName.gameObject.SetActive(false);
            iUserName.gameObject.SetActive(true);
        }
        else 
        {
            Global.User.UserName = TinyUserList[currentUserIndex].UserName;
            tUserName.text = TinyUserList[currentUserIndex].UserName;
            bRight.gameObject.SetActive(true);
            bLeft.gameObject.SetActive(true);
            tUserName.gameObject.SetActive(true);
            iUserName.gameObject.SetActive(false);
        }

        // The password is cleared on every switch, so the login button starts disabled until
        // Update sees a non-blank password.
        iPassword.text = string.Empty;
        bLogin.gameObject.SetActive(true);
        bLogin.interactable = false;
        bReg.gameObject.SetActive(true);
        bForget.gameObject.SetActive(true);
        bQuit.gameObject.SetActive(true);
        iPassword.gameObject.SetActive(true);
        tMsg.gameObject.SetActive(false);
    }    

    void Update() 
    {
        // Escape quits immediately, from any state of the screen.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Global.Log("Press Esc");
            OnQuitClick();
        }
        // Only the alpha changes; the image's RGB values are kept.
        iLight.color = new Color(iLight.color.r, iLight.color.g, iLight.color.b, lightAlpha);
        // Re-evaluated only on frames where a key went down. In the new-name slot both fields must
        // be non-blank after trimming; for a remembered account only the password must be.
        if (Input.anyKeyDown)     //login            
        {
            if (currentUserIndex == TinyUserList.Count)
            {
                if ((iPassword.text.Trim() != string.Empty) && (iUserName.text.Trim() != string.Empty))
                {
                    // Copies the typed name into Global.User.UserName, which ConnectCheck sends
                    // and SaveUser stores.
                    Global.User.UserName = iUserName.text;
                    bLogin.interactable = true;
                }
                else
                {
                    bLogin.interactable = false;
                }
            }
            else
            {
                if (iPassword.text.Trim() != string.Empty)
                {
                    bLogin.interactable = true;
                }
                else
                {
                    bLogin.interactable = false;
                }
            }
        }

        // Return submits under the same conditions that enable the login button, calling
        // OnLoginClick directly without checking whether the button is interactable.
        if (Input.GetKeyDown(KeyCode.Return))    // login and reg recommend
        {
            if (currentUserIndex == TinyUserList.Count)
            {
                if ((iPassword.text.Trim() != string.Empty) && (iUserName.text.Trim() != string.Empty))
                {
                    Global.User.UserName = iUserName.text;
                    OnLoginClick();
                }
                else
                {
                }
            }
            else
            {
                if (iPassword.text.Trim() != string.Empty)
                {
                    OnLoginClick();
                }
                else
                {
                }
            }
        }

        // In the new-name slot Tab moves focus between the name and password fields. For a
        // remembered account only the password can be typed into, so Tab always selects it.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (currentUserIndex == TinyUserList.Count)
            {
                if (iUserName.isFocused)
                {
                     iPassword.Select();
                }
                else
                {
                    iUserName.Select();
                }
            }
            else
            {
                iPassword.Select();
            }
        }
    }
    
    /// <summary>
    /// Steps left and wraps from 0 to Count, the new-name slot. With two remembered accounts, Left
    /// goes 0, 2, 1, 0.
    /// </summary>
    void OnLeftClick ()
    {
        if (currentUserIndex == 0)
        {
            currentUserIndex = TinyUserList.Count;
        }
        else 
        {
            currentUserIndex--;
        }
        ShowButton();
    }

    /// <summary>
    /// Steps right and wraps from Count back to 0. With two remembered accounts, Right goes 0, 1,
    /// 2, 0.
    /// </summary>
    void OnRightClick ()
    {
        if (currentUserIndex == TinyUserList.Count)
        {
            currentUserIndex = 0;
        }
        else 
        {
            currentUserIndex++;
        }
        ShowButton();
    }

    /// <summary>
    /// Clears the registration form and re-enables the send-code button before showing the panel.
    /// </summary>
    void OnRegClick()
    {
        Global.Log("OnRegClick");
        iRegName.text = string.Empty;
        iRegPhone.text = string.Empty;
        iRegVcode.text = string.Empty;
        iRegPwd.text = string.Empty;
        iRegPwd2.text = string.Empty;
        bRegVcode.interactable = true;
        pReg.SetActive(true);
    }

    /// <summary>
    /// Checks the input locally before asking for a code. The name must be at least 6 characters,
    /// all letters, digits or underscores ("abc_12" passes, "abc12" fails). The phone may be digits
    /// of any length.
    /// </summary>
    void OnRegVcodeClick()
    {
        if (iRegName.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入你要注册的用户名", "确定", () => ModalClose());
            return;
        }
        Regex reg = new Regex("^[a-zA-Z0-9_]{6,}$");
        if (!reg.IsMatch(iRegName.text.Trim()))
        {
            modalPanel.ChoiceOne("用户名只能为字母、数字和下划线，并且不能小于6位。", "确定", () => ModalClose());
            return;
        }
        Regex reg1 = new Regex(@"^\d+$");
        if (!reg1.IsMatch(iRegPhone.text.Trim()))
        {
            modalPanel.ChoiceOne("请输入正确的手机号", "确定", () => ModalClose());
            return;
        }
        // The request runs as a coroutine so the UI keeps updating while it waits for the server.
        StartCoroutine(RegVcode());
    }

    /// <summary>
    /// Makes two requests to userreg.php. First act=check asks whether the name is taken, then
    /// act=send asks for a code to be sent to the phone. The name is URL-escaped before it goes
    /// into the JSONStr.
    /// </summary>
    IEnumerator RegVcode()
    {
        string url = Global.Server + "userreg.php";
        string username = WWW.EscapeURL(iRegName.text.Trim());
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "check");
        jsonStr.Add("username", username);
        Global.Log("RegVcode check:" + url + "?" + jsonStr.ToUrlPar());
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1040A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("RegVcode check return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1040B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode checkUsername = JSON.Parse(form.text.Trim());
        int error = checkUsername["error"].AsInt;
        if (error != 0)
        {
            modalPanel.ChoiceOne("检查用户名数据出错(error id:" + error.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        // is_register 1 stops with a name-taken message. 0, or any other value, goes on to the
        // send step.
        int is_register = checkUsername["is_register"].AsInt;
        if (is_register == 1)
        {
            modalPanel.ChoiceOne("用户名已存在，换个用户名吧！", "确定", () => ModalClose());
            yield break;
        }
        else if (is_register == 0)
        {
        }
        string phone = iRegPhone.text.Trim();
        url = Global.Server + "userreg.php";
        jsonStr = new JSONStr();
        jsonStr.Add("act", "send");
        jsonStr.Add("username", username);
        jsonStr.Add("phone", phone);
        Global.Log("RegVcode send:" + url + "?" + jsonStr.ToUrlPar());
        form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1050A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("RegVcode send return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1050B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode sendJson = JSON.Parse(form.text.Trim());
        error = sendJson["error"].AsInt;
        // In the send step, -24 means a bad phone format, -25 a phone already in use and -26 a
        // name already taken. Any other non-zero code is shown with its number.
        if (error == -24)
        {
            modalPanel.ChoiceOne("手机号格式错误，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error == -25)
        {
            modalPanel.ChoiceOne("手机号已使用，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error == -26)
        {
            modalPanel.ChoiceOne("用户名已被注册，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error != 0)
        {
            modalPanel.ChoiceOne("发送验证码出错(error id:" + error.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        // send_ret 1 means the code was sent. Any other value is shown with its number and stops
        // here.
        int send_ret = sendJson["send_ret"].AsInt;
        if (send_ret == 1)
        {
            bRegVcode.GetComponentInChildren<Text>().text = "发送成功";
            bRegVcode.interactable = false;
        }
        else
        {
            modalPanel.ChoiceOne("验证码发送失败(id:10501 - " + send_ret.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        // Disables the button and starts the countdown, which immediately replaces the success
        // label set above.
        bRegVcode.interactable = false;
        StartCoroutine(bRegVcodeCount());
        modalPanel.ChoiceOne("验证码发送成功", "确定", () => ModalClose());
    }

    /// <summary>
    /// Shows 60 down to 0 on the button label, one second per value, so the button stays disabled
    /// for about 61 seconds before its label is restored and it can be pressed again. Closing the
    /// panel does not stop the countdown.
    /// </summary>
    IEnumerator bRegVcodeCount()
    {
        Text tCount = bRegVcode.GetComponentInChildren<Text>();
        for (int i = 60; i >= 0; i--)
        {
            tCount.text = i.ToString();
            yield return new WaitForSeconds(1);
        }
        tCount.text = "获取验证码";
        bRegVcode.interactable = true;
    }

    /// <summary>
    /// Checks the form in order: name present, name pattern, phone present, phone digits, code
    /// present, password present, password at least 6 characters after trimming, and both password
    /// fields equal after trimming. The first failure shows a dialog and stops.
    /// </summary>
    void OnRegOkClick()
    {
        Regex reg = new Regex("^[a-zA-Z0-9_]{6,}$");
        if (iRegName.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入您的用户名", "确定", () => ModalClose());
            return;
        }
        if (!reg.IsMatch(iRegName.text.Trim()))
        {
            modalPanel.ChoiceOne("用户名只能为字母、数字和下划线，并且不能小于6位。", "确定", () => ModalClose());
            return;
        }
        if (iRegPhone.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入您的手机号", "确定", () => ModalClose());
            return;
        }
        Regex reg1 = new Regex(@"^\d+$");
        if (!reg1.IsMatch(iRegPhone.text.Trim()))
        {
            modalPanel.ChoiceOne("请输入正确的手机号", "确定", () => ModalClose());
            return;
        }
        if (iRegVcode.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入验证码", "确定", () => ModalClose());
            return;
        }
        if (iRegPwd.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入密码", "确定", () => ModalClose());
            return;
        }
        if (iRegPwd.text.Trim().Length < 6)
        {
            modalPanel.ChoiceOne("密码长度应至少为6位", "确定", () => ModalClose());
            return;
        }
        if (iRegPwd.text.Trim() != iRegPwd2.text.Trim())
        {
            modalPanel.ChoiceOne("两次密码不一样", "确定", () => ModalClose());
            return;
        }
        StartCoroutine(UserRegister());
    }
    
    /// <summary>
    /// Posts act=reg with the escaped name, trimmed password, phone, code and from=soft. Only the
    /// URL is logged, so the password does not appear in the log.
    /// </summary>
    IEnumerator UserRegister()
    {
        string url = Global.Server + "userreg.php";
        string username = WWW.EscapeURL(iRegName.text.Trim());
        string pwd = iRegPwd.text.Trim();
        string phone = iRegPhone.text.Trim();
        string vcode = iRegVcode.text.Trim();
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "reg");
        jsonStr.Add("username", username);
        jsonStr.Add("pwd", pwd);
        jsonStr.Add("phone", phone);
        jsonStr.Add("vcode", vcode);
        jsonStr.Add("from", "soft");
        Global.Log("UserRegister reg:" + url);
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1060A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("UserRegister reg return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1060B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode regJSON = JSON.Parse(form.text.Trim());
        int error = regJSON["error"].AsInt;
        // These codes mean something different here than in the send step: -24 and -25 mean the
        // name is taken, -26 the phone is used, -27 a wrong code and -28 a bad name. 0 is success
        // and closes the panel.
        if (error == -24 || error == -25)
        {
            modalPanel.ChoiceOne("用户名已被注册，请重新尝试", "确定", () => ModalClose());
        }
        else if (error == -26)
        {
            modalPanel.ChoiceOne("手机号已被使用，请重新尝试", "确定", () => ModalClose());
        }
        else if (error == -27)
        {
            modalPanel.ChoiceOne("验证码错误，请重新输入", "确定", () => ModalClose());
        }
        else if (error == -28)
        {
            modalPanel.ChoiceOne("用户名只能为字母、数字和下划线，并且不能小于6位。", "确定", () => ModalClose());
        }
        else if (error == 0)
        {
            modalPanel.ChoiceOne("注册成功！请登录", "确定", () => ModalClose());
            pReg.SetActive(false);
        }
        else
        {
            modalPanel.ChoiceOne("注册失败(error id:" + error.ToString() + ")，请重新尝试", "确定", () => ModalClose());
        }
    }

    void OnRegBackClick()
    {
        pReg.SetActive(false);
    }

    /// <summary>
    /// Clears the reset form and re-enables its send-code button. iForgetReg is the code input
    /// field, while bForgetReg is the button that requests the code.
    /// </summary>
    void OnForgetClick()
    {
        Global.Log("OnForgetClick");
        iForgetName.text = string.Empty;
        iForgetReg.text = string.Empty;
        iForgetPwd.text = string.Empty;
        iForgetPwd2.text = string.Empty;
        bForgetReg.interactable = true;
        pForget.SetActive(true);
    }

    /// <summary>
    /// Checks in order: new password present, code present, name present, both password fields
    /// equal, and the password made only of ASCII letters and digits. The registration form does
    /// not apply this last character rule.
    /// </summary>
    void OnForgetOkClick()
    {
        if (iForgetPwd.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入新密码！", "确定", () => ModalClose());
            return;
        }
        if (iForgetReg.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入验证码！", "确定", () => ModalClose());
            return;
        }
        if (iForgetName.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入要修改密码的用户名！", "确定", () => ModalClose());
            return;
        }
        if (iForgetPwd.text.Trim() != iForgetPwd2.text.Trim())
        {
            modalPanel.ChoiceOne("两次密码输入请保持一致！", "确定", () => ModalClose());
            return;
        }
        if (!System.Text.RegularExpressions.Regex.IsMatch(iForgetPwd.text.Trim(), @"^[a-zA-Z0-9]+$"))
        {
            modalPanel.ChoiceOne("密码只能为字母或者数字！", "确定", () => ModalClose());
            return;
        }
        StartCoroutine(ResetPwd());
    }

    /// <summary>
    /// Posts act=reset to userinfo.php with the escaped name, new password and code. -4 means no
    /// such user, -5 a wrong code and -2 an expired code. 0 closes the panel and shows success, and
    /// any other code is shown with its number.
    /// </summary>
    IEnumerator ResetPwd()
    {
        string url = Global.Server + "userinfo.php";
        string username = WWW.EscapeURL(iForgetName.text.Trim());
        string pwd = iForgetPwd.text.Trim();
        string vcode = iForgetReg.text.Trim();
        JSONStr jsonStr         = new JSONStr();
        jsonStr.Add("act", "reset");
        jsonStr.Add("username", username);
        jsonStr.Add("pwd", pwd);
        jsonStr.Add("vcode", vcode);
        Global.Log("ResetPwd reset:" + url);
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1070A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("ResetPwd reset return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1070B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode resetJSON = JSON.Parse(form.text.Trim());
        int error = resetJSON["error"].AsInt;
        if (error == -4)
        {
            modalPanel.ChoiceOne("没有这个用户名，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error == -5)
        {
            modalPanel.ChoiceOne("验证码错误，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error == -2)
        {
            modalPanel.ChoiceOne("验证码超时！请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        else if (error == 0)
        {
        }
        else
        {
            modalPanel.ChoiceOne("重置密码失败！error id :" + error.ToString(), "确定", () => ModalClose());
            yield break;
        }
        pForget.SetActive(false);
        modalPanel.ChoiceOne("重置密码成功！", "确定", () => ModalClose());
    }

    /// <summary>
    /// Only closes the dialog. Unlike ModalCloseFunction it does not rebuild the login controls, so
    /// whichever panel is open stays as it was.
    /// </summary>
    void ModalClose()
    {
        modalPanel.ClosePanel();
    }

    /// <summary>
    /// Only a name is needed to request a reset code, because the request carries nothing but the
    /// user name.
    /// </summary>
    void OnForgetRegClick()
    {  
        if (iForgetName.text.Trim() == string.Empty)
        {
            modalPanel.ChoiceOne("请输入您的用户名", "确定", () => ModalClose());
            return ;
        }
        StartCoroutine(SendVcode());
    }

    /// <summary>
    /// Posts act=vcode to userinfo.php with only the escaped user name. -3 means no such user. On
    /// success with send_ret 1, the send button is locked by a countdown.
    /// </summary>
    IEnumerator SendVcode()
    {
        string url = Global.Server + "userinfo.php";
        string username = WWW.EscapeURL(iForgetName.text.Trim());
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "vcode");
        jsonStr.Add("username", username);
        Global.Log("SendVcode vcode:" + url + "?" + jsonStr.ToUrlPar());
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1080A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("SendVcode vcode return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1080B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode sendJSON = JSON.Parse(form.text.Trim());
        int error = sendJSON["error"].AsInt;
        if (error == -3)
        {
            modalPanel.ChoiceOne("没有这个用户名，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        
        if (error != 0)
        {
            modalPanel.ChoiceOne("发送验证码出错(error id:" + error.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        int send_ret = sendJSON["send_ret"].AsInt;
        if (send_ret == 1)
        {
            
        }
        else
        {
            modalPanel.ChoiceOne("验证码发送失败(id:10801 - " + send_ret.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        bForgetReg.interactable = false;
        StartCoroutine(bForgetRegCount());
        modalPanel.ChoiceOne("验证码发送成功！", "确定", ()=> ModalClose());
    }

    /// <summary>
    /// Same 60-to-0 countdown as for registration, applied to the reset panel's send button.
    /// </summary>
    IEnumerator bForgetRegCount()
    {
        Text tCount = bForgetReg.GetComponentInChildren<Text>();
        for (int i = 60; i >= 0; i--)
        {
            tCount.text = i.ToString();
            yield return new WaitForSeconds(1);
        }
        tCount.text = "获取验证码";
        bForgetReg.interactable = true;
    }

    void OnForgetBackClick()
    {
        pForget.SetActive(false);
    }

    void OnTermClick()
    {
        pTerm.SetActive(true);
    }

    void OnTermOkClick()
    {
        pTerm.SetActive(false);
    }

    void OnTestClick()
    {
    }

    /// <summary>
    /// Activates the account using the id, name and phone that ConnectCheck stored in Global.User,
    /// so it is only meaningful after ConnectCheck has run. On success the panel closes and
    /// dismissing the dialog continues the login through ModalActiveOk.
    /// </summary>
    IEnumerator UserActive()
    {
        string url = Global.Server + "userreg.php";
        string vcode = iCode.text.Trim();
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "active");
        jsonStr.Add("id", Global.User.UserId.ToString());
        jsonStr.Add("username", Global.User.UserName);
        jsonStr.Add("phone", Global.User.Phone);
        jsonStr.Add("vcode", vcode);
        Global.Log("UserActive:" + url + "?" + jsonStr.ToUrlPar());
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1090A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("UserActive return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1090B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode activeJSON = JSON.Parse(form.text.Trim());
        int error = activeJSON["error"].AsInt;
        if (error != 0)
        {
            modalPanel.ChoiceOne("激活失败(error id:" + error.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        pActive.SetActive(false);
        modalPanel.ChoiceOne("激活成功!", "确定", () => ModalActiveOk());  
    }

    /// <summary>
    /// Closes the activation success dialog and goes on with the normal login.
    /// </summary>
    void ModalActiveOk()
    {
        modalPanel.ClosePanel();
        StartCoroutine(ConnectLogin());
    }

    void OnActiveOkClick()
    {
        StartCoroutine(UserActive());
    }

    /// <summary>
    /// Skips activation and logs in anyway.
    /// </summary>
    void OnActiveNextClick()
    {
        pActive.SetActive(false);
        StartCoroutine(ConnectLogin());
    }

    void OnActiveSendClick()
    {
        StartCoroutine(ActiveSendVcode());
    }

    /// <summary>
    /// Posts act=getvcode with the phone from Global.User. -24 means a bad phone format, -25 a
    /// phone with no account and -27 a code already sent within the last 60 seconds. The log lines
    /// reuse the registration send label.
    /// </summary>
    IEnumerator ActiveSendVcode()
    {
        JSONStr jsonStr = new JSONStr();
        string url = Global.Server + "userreg.php";
        jsonStr.Add("act", "getvcode");
        jsonStr.Add("phone", Global.User.Phone);
        Global.Log("RegVcode send:" + url + "?" + jsonStr.ToUrlPar());
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1100A)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        Global.Log("RegVcode send return - " + form.text);
        if (form.text.Trim() == string.Empty || form.text == null)
        {
            modalPanel.ChoiceOne("网络连接失败(id:1100B)，请检查网络再重新尝试", "确定", () => ModalClose());
            yield break;
        }
        JSONNode sendJson = JSON.Parse(form.text.Trim());
        int error = sendJson["error"].AsInt;
        if (error == -24)
        {
            modalPanel.ChoiceOne("手机号格式错误，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error == -25)
        {
            modalPanel.ChoiceOne("手机号未被使用，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error == -27)
        {
            modalPanel.ChoiceOne("验证码60秒内已发送过请等待一段时间再尝试", "确定", () => ModalClose());
            yield break;
        }
        if (error != 0)
        {
            modalPanel.ChoiceOne("发送验证码出错(error id:" + error.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        int send_ret = sendJson["send_ret"].AsInt;
        if (send_ret == 1)
        {
        }
        else
        {
            modalPanel.ChoiceOne("验证码发送失败(id:11001 - " + send_ret.ToString() + ")，请重新尝试", "确定", () => ModalClose());
            yield break;
        }
        modalPanel.ChoiceOne("验证码发送成功", "确定", () => ModalClose());
        bActiveSend.interactable = false;
        StartCoroutine(bActiveSendCount());
    }

    /// <summary>
    /// Same countdown as the other send buttons, but the restored label differs.
    /// </summary>
    IEnumerator bActiveSendCount()
    {
        Text tCount = bActiveSend.GetComponentInChildren<Text>();
        for (int i = 60; i >= 0; i--)
        {
            tCount.text = i.ToString();
            yield return new WaitForSeconds(1);
        }
        tCount.text = "重新获取验证码";
        bActiveSend.interactable = true;
    }

    /// <summary>
    /// Starts the login chain. ConnectCheck runs first and, depending on its result, starts
    /// ConnectLogin either itself or through a dialog callback.
    /// </summary>
    void OnLoginClick()
    {
        StartCoroutine(ConnectCheck());
    }
     
    /// <summary>
    /// Posts act=login with the user id and the salted password hash from ConnectCheck, plus the
    /// client version and type. A transport failure quits. An empty reply or an error code shows a
    /// dialog whose close handler brings back the login controls. On success it fills Global.User,
    /// loads books and lessons, rebuilds the lesson box, saves the account and changes scene.
    /// </summary>
    IEnumerator ConnectLogin()
    {
        ShowMsg("正在读取用户设置");
        string url = Global.Server + "userinfo.php";
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "login");
        jsonStr.Add("id", Global.User.UserId.ToString());
        jsonStr.Add("pwd", Global.User.PassWord);
        jsonStr.Add("major_ver", Global.MajorVer.ToString());
        jsonStr.Add("minor_ver", Global.MinorVer.ToString());
        jsonStr.Add("revision_ver", Global.RevisionVer.ToString());
        jsonStr.Add("client_type", Global.ClientType.ToString());
        Global.Log("User Login:" + url);
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1030A)，请检查网络再重新尝试", "确定", () => ModalQuitFunction());
            yield break;
        }
        else
        {
            Global.Log("User Login return - " + form.text);
            if (form.text.Trim() == string.Empty || form.text == null)
            {
                modalPanel.ChoiceOne("网络连接失败(id:1030B)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            JSONNode LoginJson = JSON.Parse(form.text.Trim());
            int error = LoginJson["error"].AsInt;
            if (error == -1)
            {
                modalPanel.ChoiceOne("数据库连接失败(id:10301)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            if (error == -2)
            {
                modalPanel.ChoiceOne("参数传递错误(id:10302)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            if (error == -4)
            {
                modalPanel.ChoiceOne("密码错误(id:10304)，请重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            if (error != 0)
            {
                modalPanel.ChoiceOne("未知错误(id:1030X)，请重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            Global.User.NickName = LoginJson["nickname"].Value;
            Global.User.Birthday = DateTime.Parse(LoginJson["birthday"].Value);
            Global.User.Company = LoginJson["company"].Value;
            Global.User.Intro = LoginJson["intro"].Value;
            Global.User.FirstLogin = DateTime.Parse(LoginJson["first_login"].Value);

            Global.User.MemoryTestTime = DateTime.Parse(LoginJson["memory_test_time"].Value);
            Global.User.AvatarStatus = LoginJson["avatarstatus"].AsInt;
            Global.User.Sex = LoginJson["sex"].AsInt;
            Global.User.UserGroup = LoginJson["user_group"].AsInt;
            Global.User.MemoryEngine = LoginJson["memory_engine"].AsInt;
            Global.User.LogLevel = LoginJson["user_log_level"].AsInt;
            Global.User.ClassId = LoginJson["class_id"].AsInt;
            Global.User.SchoolId = LoginJson["school_id"].AsInt;
            Global.User.ContinuousLoginDays = LoginJson["continuous_logindays"].AsInt;
            Global.User.LoginPoint = LoginJson["login_point"].AsInt;
            Global.User.Phone = LoginJson["phone"].Value;
            // Each id in book_list is added to BookPermissionList, and its ten-thousands value
            // picks a lexicon flag. For example, 40012 / 10000 = 4 enables Cet4. Quotient 3 sets
            // no flag because LoadBook always permits lexicon-3 books, and quotients outside 1 to
            // 9 set nothing.
            if (LoginJson["book_list"].Count == 0)
            {
                Global.User.BuySomething = false;
            }
            else
            {
                Global.User.BuySomething = true;
                for (int i = 0; i < LoginJson["book_list"].Count; i++)
                {
                    Global.User.BookPermissionList.Add(LoginJson["book_list"][i].AsInt);
                    switch (LoginJson["book_list"][i].AsInt / 10000)
                    {
                        case 1:
                            Global.User.EnableJunior = 1;
                            break;
                        case 2:
                            Global.User.EnableSenior = 1;
                            break;
                        case 3:
                            break;
                        case 4:
                            Global.User.EnableCet4 = 1;
                            break;
                        case 5:
                            Global.User.EnablePrimary = 1;
                            break;
                        case 6:
                            Global.User.EnableCet6 = 1;
                            break;
                        case 7:
                            Global.User.EnablePost = 1;
                            break;
                        case 8:
                            Global.User.EnableIelts = 1;
                            break;
                        case 9:
                            Global.User.EnableToefl = 1;
                            break;
                    }
                }
            }  
            Global.CreateVoiceList();
            Global.User.EnableSound = LoginJson["is_enable_sound"].AsInt;
            Global.User.EnableAssistant = LoginJson["is_enable_assistant"].AsInt;
            Global.User.EnableAnima = LoginJson["is_enable_anima"].AsInt;
            Global.User.EnableMem = LoginJson["is_enable_mem"].AsInt;

            // A book_id of 0 falls back to book 30001 in lexicon 3. Otherwise the lexicon is the
            // ten-thousands value, so 20005 gives 2. An id below 10000 would give lexicon 0, so it
            // is logged as a warning and also falls back to the default.
            Global.User.CurrentBookId = LoginJson["book_id"].AsInt;
            if (Global.User.CurrentBookId == 0)
            {
                Global.User.CurrentBookId = 30001;
                Global.User.CurrentLexiconId = 3;
            }
            else
            {
                Global.User.CurrentLexiconId = Global.User.CurrentBookId / 10000;
                if (Global.User.CurrentBookId < 10000)
                {
                    Global.Warn("currentBookId" + Global.User.CurrentBookId);
                    Global.User.CurrentBookId = 30001;
                    Global.User.CurrentLexiconId = 3;
                }
            }
            Global.User.Ipa = LoginJson["ipa"].AsInt;
            Global.User.VoiceEngine = Sound.LoadCorrectVoice(LoginJson["voice"].Value);
            Global.User.Assistant = LoginJson["assistant"].Value;
            Global.User.EnableAutoPlan = LoginJson["is_enable_autoplan"].AsInt;
            // If the user has no permission for the chosen book, the default book and lexicon are
            // used instead.
            if (!Global.UserPermission(Global.User.CurrentBookId))
            {
                Global.User.CurrentBookId = 30001;
                Global.User.CurrentLexiconId = 3;
            }
            // An empty statistic object resets today's counters. Otherwise each counter is read
            // from it. The total counters below are read from statistic_total either way.
            if (LoginJson["statistic"].Count == 0)
            {
                Global.UserStatisticReset();
            }
            else
            {
                Global.User.TodayConvertWord    = LoginJson["statistic"]["convert_word"].AsInt;
                Global.User.TodayControlWord    = LoginJson["statistic"]["control_word"].AsInt;
                Global.User.TodayLearnWord      = LoginJson["statistic"]["learn_word"].AsInt;
                Global.User.TodayShowWord       = LoginJson["statistic"]["show_word"].AsInt;
                Global.User.TodayWrongWord      = LoginJson["statistic"]["wrong_word"].AsInt;
                Global.User.TodayCompleteWord   = LoginJson["statistic"]["complete_word"].AsInt;
                Global.User.TodayStudySec       = LoginJson["statistic"]["study_sec"].AsInt;
                Global.User.TodayValidSec       = LoginJson["statistic"]["valid_sec"].AsInt;
                Global.User.TodayExamValidSec   = LoginJson["statistic"]["exam_valid_sec"].AsInt;
                Global.User.TodayWhiteValidSec  = LoginJson["statistic"]["white_valid_sec"].AsInt;
                Global.User.TodayYellowValidSec = LoginJson["statistic"]["yellow_valid_sec"].AsInt;
                Global.User.TodayGreenValidSec  = LoginJson["statistic"]["green_valid_sec"].AsInt;
                Global.User.TodayBlueValidSec   = LoginJson["statistic"]["blue_valid_sec"].AsInt;
                Global.User.TodayClickTimes     = LoginJson["statistic"]["click_times"].AsInt;
                Global.User.TodayRightClick     = LoginJson["statistic"]["right_click"].AsInt;
                Global.User.TodayWrongClick     = LoginJson["statistic"]["wrong_click"].AsInt;
                Global.User.TodayYesClick       = LoginJson["statistic"]["yes_click"].AsInt;
                Global.User.TodayNoClick        = LoginJson["statistic"]["no_click"].AsInt;
                Global.User.TodayPassClick      = LoginJson["statistic"]["pass_click"].AsInt;
                Global.User.TodayCantSpellClick = LoginJson["statistic"]["cantspell_click"].AsInt;
            }
                Global.User.TotalConvertWord    = LoginJson["statistic_total"]["convert_word"].AsInt;
                Global.User.TotalLearnWord      = LoginJson["statistic_total"]["learn_word"].AsInt;
                Global.User.TotalShowWord       = LoginJson["statistic_total"]["show_word"].AsInt;
                Global.User.TotalWrongWord      = LoginJson["statistic_total"]["wrong_word"].AsInt;
                Global.User.TotalCompleteWord   = LoginJson["statistic_total"]["complete_word"].AsInt;
                Global.User.TotalValidSec       = LoginJson["statistic_total"]["valid_sec"].AsInt;
                Global.User.TotalStudySec       = LoginJson["statistic_total"]["study_sec"].AsInt;

            // LoadBook must run before LoadLesson, because LoadLesson looks up each lesson's book
            // with GetBookById. It must also run after book_list has been read, because LoadBook
            // calls Global.UserPermission.
            ShowMsg("正在配置个性化多核记忆引擎IMME");
            LoadBook();            
            ShowMsg("正在配置人工智能教师和助记法");
            LoadLesson();
           
            // The server's time becomes the app clock and the login time. The lesson box and the
            // current and record lessons are cleared, so nothing carries over from an earlier
            // login.
            AppData.BelvotoNow = DateTime.Parse(LoginJson["server_time"]);
            AppData.CurrentUserLoginTime = AppData.BelvotoNow;
            AppData.LessonInBox.Clear();
            Global.User.CurrentLesson = null;
            Global.User.RecordLesson = null;
            
            // Keeps one entry per book_id and lesson_id pair. A new entry is dropped when the kept
            // one has a larger study_loop, or else a larger box_id; otherwise the kept entry is
            // removed and the new one added. Example: kept loop 2 box 3, new loop 2 box 4 is
            // replaced by the new entry; a new entry with loop 1 is dropped.
            if (LoginJson["lesson_list"].Count == 0)
            {
                ;
            }
            else
            {
                List<JSONNode> multiInfo   = new List<JSONNode>();
                for (int i = 0; i < LoginJson["lesson_list"].Count; i++)
                {
                    int isOldLesson = 0;
                    foreach (JSONNode iter in multiInfo)
                    {
                        if (iter["book_id"].AsInt == LoginJson["lesson_list"][i]["book_id"].AsInt && iter["lesson_id"].AsInt == LoginJson["lesson_list"][i]["lesson_id"].AsInt)
                        {
                            if(iter["study_loop"].AsInt > LoginJson["lesson_list"][i]["study_loop"].AsInt)
                            {
                                isOldLesson = 1;
                                break;
                            }
                            if (iter["box_id"].AsInt > LoginJson["lesson_list"][i]["box_id"].AsInt)
                            {
                                isOldLesson = 1;
                                break;
                            }
                            else
                            {
                                // The loop breaks right after Remove, so the foreach never
                                // continues over the list it has just changed.
                                multiInfo.Remove(iter);
                                break;
                            }
                        }
                    }
                    if (isOldLesson == 0)
                    {
                        multiInfo.Add(LoginJson["lesson_list"][i]);
                    }
                }

                foreach(JSONNode iter in multiInfo)
                {
                    // Looks up the lesson object that LoadLesson created and overwrites its
                    // progress fields with the server's values.
                    AppData.LessonInfo lesson = AppData.GetLessonById(iter["lesson_id"].AsInt, 0);

                    lesson.BoxId        = iter["box_id"].AsInt;
                    lesson.StudyTime    = DateTime.Parse(iter["study_time"].Value);
                    lesson.StudyLoop    = iter["study_loop"].AsInt;
                    lesson.WordQueue    = iter["word_queue"].Value;
                    lesson.LessonTimer  = iter["lesson_timer"].AsInt;
                    Global.Log("Load Lesson_inbox Book id: " + lesson.BookId.ToString() + " - Lesson id :" + lesson.LessonId.ToString() + " - studyloop : " + lesson.StudyLoop.ToString() + " - BoxId : " + lesson.BoxId.ToString());
                    
                    // complete_word may be "none", "all", empty, or a comma list of word ids. Only
                    // the list form adds ids to CompleteWordList. Entries that are empty, not
                    // numbers or 0 are skipped, because TryParse leaves 0 on failure. An id
                    // already present is not added again.
                    if (iter["complete_word"].Value == "none")
                    {
                    }
                    else if(iter["complete_word"].Value != string.Empty && iter["complete_word"].Value != null && iter["complete_word"].Value != "all")
                    {
                        string[] tmpStr             = iter["complete_word"].Value.Split(',');
                        foreach (string iter2 in tmpStr)
                        {
                            if (iter2 == string.Empty)
                            {
                                continue;
                            }
                            int tmpInt = 0;
                            int.TryParse(iter2, out tmpInt);
                            if (tmpInt != 0)
                            {
                                bool isFind = false;
                                foreach (int iter3 in lesson.CompleteWordList)
                                {
                                    if (iter3 == tmpInt)
                                    {
                                        isFind = true;
                                    }
                                }
                                if (!isFind)
                                {
                                    lesson.CompleteWordList.Add(tmpInt);
                                }
                            }
                        }
                    }
                    // word_array is parsed the same way and fills DifficultVocabulary.
                    if ((iter["word_array"].Value != string.Empty) && (iter["word_array"].Value != null))
                    {
                        string[] tmpStr         = iter["word_array"].Value.Split(',');
                        foreach (string iter2 in tmpStr)
                        {
                            if (iter2 == string.Empty)
                            {
                                continue;
                            }
                            int tmpInt = 0;
                            int.TryParse(iter2, out tmpInt);
                            if (tmpInt != 0)
                            {
                                bool isFind = false;
                                foreach (int iter3 in lesson.DifficultVocabulary)
                                {
                                    if (iter3 == tmpInt)
                                    {
                                        isFind = true;
                                    }
                                }
                                if (!isFind)
                                {
                                    lesson.DifficultVocabulary.Add(tmpInt);
                                }
                            }
                        }
                    }
                    // word_mem is parsed the same way and fills FocusList.
                    if ((iter["word_mem"].Value != string.Empty) && (iter["word_mem"].Value != null))
                    {
                        string[] tmpStr         = iter["word_mem"].Value.Split(',');
                        foreach (string iter2 in tmpStr)
                        {
                            if (iter2 == string.Empty)
                            {
                                continue;
                            }
                            int tmpInt = 0;
                            int.TryParse(iter2, out tmpInt);
                            if (tmpInt != 0)
                            {
                                bool isFind = false;
                                foreach (int iter3 in lesson.FocusList)
                                {
                                    if (iter3 == tmpInt)
                                    {
                                        isFind = true;
                                    }
                                }
                                if (!isFind)
                                {
                                    lesson.FocusList.Add(tmpInt);
                                }
                            }
                        }
                    }
                    // word_status holds records separated by semicolons, each
                    // "wordId,right,wrong,memId". For example, "1203,4,1,2" sets RightTimes 4,
                    // WrongTimes 1 and MemId 2 on that word in the lesson, or appends a new entry
                    // if the word is missing. It also sets UseMemId on the global word, looked up
                    // in lexicon BookId / 10000.
                    if ((iter["word_status"].Value != string.Empty) && (iter["word_status"].Value != null))
                    {
                        string[] tmpStr         = iter["word_status"].Value.Split(';');
                        foreach (string iter2 in tmpStr)
                        {
                            if (iter2 == string.Empty)
                            {
                                continue;
                            }
                            // The try covers a single record, so a malformed record is logged and
                            // skipped while later records are still read.
                            try
                            {

                                string[] tmpStr2        = iter2.Split(',');

                                int tmpInt = int.Parse(tmpStr2[0]);
                                int found = 0;
                                foreach (AppData.LessonInfo.TinyWordInfo iter3 in lesson.WordList)
                                {
                                    if (iter3.WordId == tmpInt)
                                    {
                                        iter3.RightTimes = int.Parse(tmpStr2[1]);
                                        iter3.WrongTimes = int.Parse(tmpStr2[2]);
                                        iter3.MemId      = int.Parse(tmpStr2[3]);
                                        AppData.GetWordById(iter3.WordId, lesson.BookId / 10000).UseMemId = iter3.MemId;
                                        found = 1;
                                    }
                                }
                                if (found == 0)
                                {
                                    AppData.LessonInfo.TinyWordInfo tmp = new AppData.LessonInfo.TinyWordInfo();
                                    tmp.WordId      = tmpInt;
                                    tmp.RightTimes  = int.Parse(tmpStr2[1]);
                                    tmp.WrongTimes  = int.Parse(tmpStr2[2]);
                                    tmp.MemId       = int.Parse(tmpStr2[3]);
                                    AppData.GetWordById(tmp.WordId, lesson.BookId / 10000).UseMemId = tmp.MemId;
                                    lesson.WordList.Add(tmp);
                                }
                            }
                            catch (Exception)
                            {
                                Global.Error("lesson id " + iter["lesson_id"].AsInt.ToString() + " book_id " + iter["book_id"].AsInt.ToString() + " box_id " + iter["box_id"].AsInt.ToString());
                                Global.Error("word_status" + iter["word_status"].Value);
                            }
                        }
                    }
                    // Each kept lesson also gets a short summary in AppData.LessonInBox, which
                    // SortLessonInBox orders afterwards.
                    AppData.TinyLessonInfo tinyLesson = new AppData.TinyLessonInfo();
                    tinyLesson.box_id = lesson.BoxId;
                    tinyLesson.study_time = lesson.StudyTime;
                    tinyLesson.book_id = lesson.BookId;
                    tinyLesson.lesson_id = lesson.LessonId;
                    AppData.LessonInBox.Add(tinyLesson);
                    Global.Log("LessonList- book_id:" + lesson.BookId + " lesson_id:" + lesson.LessonId + " box_id:" + lesson.BoxId + "study_loop:" + lesson.StudyLoop);
                    // Any lesson whose complete_word is neither "all" nor empty, including "none",
                    // becomes RecordLesson. If several qualify, the last one in the loop wins.
                    if (iter["complete_word"].Value != "all" && iter["complete_word"].Value != string.Empty)
                    {
                        Global.Log("RecordLesson - book_id:" + lesson.BookId + " lesson_id:" + lesson.LessonId + " box_id:" + lesson.BoxId + "study_loop:" + lesson.StudyLoop);
                        Global.User.RecordLesson = AppData.GetLessonById(lesson.LessonId, 0);
                    }
                }
            }
            AppData.SortLessonInBox();
            AppData.SetLessonAbleStudy();
            // Saves the account to PlayerPrefs only after all server data has been applied, so a
            // login that stops earlier leaves the stored accounts unchanged.
            SaveUser();
            if (Global.User.CurrentLesson == null)
            {
                Global.Log("CurrentLessonId : null");
            }
            else
            {
                Global.Log("CurrentLessonId : " + Global.User.CurrentLesson.LessonId);
            }
            Global.User.HasLogin = true;
            // IsFirstLogin was set by ConnectCheck, and it chooses between the "exammem" scene and
            // the "main" scene.
            if (Global.IsFirstLogin == 1)
            {
                UnityEngine.Application.LoadLevel("exammem");
            }
            else
            {
                UnityEngine.Application.LoadLevel("main");
            }
        }
    }

    /// <summary>
    /// Looks the user up by escaped name with act=check on userinfo.php. -1, -2, -3 and unknown
    /// codes show a dialog that restores the login controls, and 2 shows the server's info text and
    /// quits. For 0 and 1 it stores the id, salt, phone, first-login flag, server addresses and
    /// active time, and builds the password hash.
    /// </summary>
    IEnumerator ConnectCheck()
    {
        ShowMsg("正在加载用户记忆特征");
        string url = Global.Server + "userinfo.php";
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "check");
        jsonStr.Add("name", WWW.EscapeURL(Global.User.UserName));
        Global.Log("ConnectCheck:" + url + "?" + jsonStr.ToUrlPar());
        var form = AppData.POST(url, jsonStr);
        yield return form;
        if (!string.IsNullOrEmpty(form.error))
        {
            Global.Log(form.error);
            modalPanel.ChoiceOne("网络连接失败(id:1020A)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
            yield break;
        }
        else
        {
            Global.Log("ConnectCheck return - " + form.text);
            if (form.text.Trim() == string.Empty || form.text == null)
            {
                modalPanel.ChoiceOne("网络连接失败(id:1020B)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            string info = string.Empty;
            JSONNode checkIdJson = JSON.Parse(form.text.Trim());
            int error = checkIdJson["error"].AsInt;
            if (error == -1)
            {
                modalPanel.ChoiceOne("数据库连接失败(id:10201)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            if (error == -2)
            {
                modalPanel.ChoiceOne("参数传递错误(id:10202)，请检查网络再重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            if (error == -3)
            {
				modalPanel.ChoiceOne("用户不存在(id:10203)，请检查用户名并重新输入", "确定", () => ModalCloseFunction());
                yield break;
            }
            // Error 1 is handled only after the user fields and the password hash are set, so the
            // continue callback has everything it needs.
            if (error == 1)
            {
            }
            else if (error == 2)
            {
                info = checkIdJson["info"].Value;
                modalPanel.ChoiceOne(info, "点击退出", () => ModalQuitFunction());
                yield break;
            }
            else if (error != 0)
            {
                modalPanel.ChoiceOne("未知错误(id:1020X)，请重新尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            Global.User.UserId = checkIdJson["id"].AsInt;
            Global.User.DiscuzSalt = checkIdJson["salt"].Value;
            Global.User.Phone = checkIdJson["phone"].Value;
            // The first-login flag is stored before the online check, so it is set even when the
            // login stops there.
            if (checkIdJson["firstlogin"].AsInt == 1)
            {
                Global.IsFirstLogin = 1;
            }
            else 
            {
                Global.IsFirstLogin = 0;
            }
            // An account reported as already online cannot log in until it is no longer reported
            // as online.
            if (checkIdJson["online"].AsInt == 1)
            {
                modalPanel.ChoiceOne("用户在线(id:1020E)，请稍后尝试", "确定", () => ModalCloseFunction());
                yield break;
            }
            // Per-user server addresses replace the ones from CheckVersion, and ConnectLogin and
            // the activation requests use them.
            Global.Server = checkIdJson["server"].Value;
            Global.VoiceServer = checkIdJson["voice_server"].Value;
            Global.User.ActiveTime = Convert.ToDateTime(checkIdJson["active_time"].Value);
            // The stored password is Md5(Md5(typed password) + salt), using the typed text as it
            // is. ConnectLogin sends this value and SaveUser stores it.
            string tmpPwd = Global.Md5(iPassword.text);
            tmpPwd += Global.User.DiscuzSalt;
            Global.User.PassWord = Global.Md5(tmpPwd);
            // Error 1 shows the server's info text first. Dismissing it runs
            // ModalContinueFunction, which takes the same activation-or-login branch as below.
            if (error == 1)
            {
                info = checkIdJson["info"].Value;
                modalPanel.ChoiceOne(info, "确定", () => ModalContinueFunction());
                yield break;
            }
            // An active time equal to the default DateTime (year 1, midnight) means the account is
            // not activated yet, so the activation panel opens instead of logging in.
            if (Global.User.ActiveTime == new DateTime(1,1,1,0,0,0))
            {               
                tPhone.text = "注册手机号:" + Global.User.Phone;
                pActive.SetActive(true);
            }
            else
            {
                StartCoroutine(ConnectLogin());
            }            
        }
    } 

    /// <summary>
    /// Reads resource data/textbook_all_word, one word per CRLF line with '#'-separated fields:
    /// lexicon, id, word, UK and US phonetics, explanation, then up to four Chinese and English
    /// example pairs in fields 6/7, 8/9, 10/11 and 12/13. A pair is added only when its Chinese
    /// field is non-empty.
    /// </summary>
    void LoadWord()
    {
        var  rawFile    = Resources.Load<TextAsset>("data/textbook_all_word");
        string[] s      = rawFile.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string tmp in s)
        {
            try
            {
                AppData.WordInfo        w   = new AppData.WordInfo();
                string[] strItem            = tmp.Split('#');
                w.LexiconId                 = int.Parse(strItem[0]);
                w.WordId                    = int.Parse(strItem[1]);
                w.Word                      = strItem[2];
                w.Ipauk                     = strItem[3];
                w.Ipaus                     = strItem[4];
                // In the file, "^^" stands for a line break inside an explanation.
                w.Explain                   = strItem[5].Replace("^^","\r\n");
                if (strItem[6] != string.Empty)
                {
                    w.Chn.Add(strItem[6]);
                    w.Eng.Add(strItem[7]);
                }
                if(strItem[8] != string.Empty)
                {
                    w.Chn.Add(strItem[8]);
                    w.Eng.Add(strItem[9]);
                }
                if (strItem[10] != string.Empty)
                {
                    w.Chn.Add(strItem[10]);
                    w.Eng.Add(strItem[11]);
                }
                if (strItem[12] != string.Empty)
                {
                    
                    w.Chn.Add(strItem[12]);
                    w.Eng.Add(strItem[13]);
                }
                AppData.WordList.Add(w); 
            }
            catch (Exception e)
            {
                // A bad line is logged with the number of words loaded so far and skipped. Loading
                // continues with the next line.
                Global.Error("Wordlist add id - " + AppData.WordList.Count.ToString() + " error :" + e.ToString());
            }
        }
        Global.Log("load word :" + AppData.WordList.Count);
    }

    /// <summary>
    /// Reads resource data/textbook_all_lesson with lines
    /// "lessonId#bookId#position#number#name#wordIds". BookType is copied from the book with that
    /// id, so LoadBook must have run first.
    /// </summary>
    void LoadLesson()
    {
        var rawFile         = Resources.Load<TextAsset>("data/textbook_all_lesson");
        string[] s          = rawFile.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string tmp in s)
        {
            AppData.LessonInfo    l = new AppData.LessonInfo();
            string[] strItem        = tmp.Split('#');
            l.LessonId              = int.Parse(strItem[0]);
            l.BookId                = int.Parse(strItem[1]);
            l.BookPosition          = strItem[2];
            l.LessonNumber          = int.Parse(strItem[3]);
            l.LessonName            = strItem[4];
            l.BookType              = AppData.GetBookById(l.BookId).BookType;
            string[] wordId         = strItem[5].Split(',');
            int tmpInt              = 0;
            int cnt                 = 0;
            // Word ids are read until the first entry that is not a number. The list must end with
            // such an entry: "12,15,18," splits into "12", "15", "18", "", which gives three words
            // and stops at the empty string.
            while (int.TryParse(wordId[cnt], out tmpInt))
            {
                cnt++;
                AppData.LessonInfo.TinyWordInfo    w = new AppData.LessonInfo.TinyWordInfo();
                w.WordId                            = tmpInt;
                l.WordList.Add(w);
            }
            AppData.LessonList.Add(l);
        }
        Global.Log("load lesson : " + AppData.LessonList.Count);
    }

    /// <summary>
    /// Reads resource data/book_list with '#'-separated fields: id, name, intro, tag, an unread
    /// field, lexicon, version and type. Books in lexicon 3 are always permitted. For every other
    /// book, permission comes from Global.UserPermission, which depends on the book list that
    /// ConnectLogin read.
    /// </summary>
    void LoadBook()
    {
        var rawFile         = Resources.Load<TextAsset>("data/book_list");
        string[] s          = rawFile.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string tmp in s)
        {
            AppData.BookInfo    b = new AppData.BookInfo();
            string[] strItem        = tmp.Split('#');
            b.BookId                = int.Parse(strItem[0]);
            b.LexiconId             = int.Parse(strItem[5]);
            b.BookVerId             = int.Parse(strItem[6]);
            b.BookName              = strItem[1];
            b.BookIntro             = strItem[2];
            b.BookTag               = strItem[3];
            b.BookType              = int.Parse(strItem[7]);
            if(b.LexiconId == 3)
            {
                b.UserPermission    = true;
            }
            else
            {
                b.UserPermission    = Global.UserPermission(b.BookId);
            }
            AppData.BookList.Add(b);
        }
        Global.Log("load book : " + AppData.BookList.Count);
    }

    /// <summary>
    /// If the logged-in name matches a remembered slot's stored name, only that slot's login time
    /// is updated. Otherwise a new account is written to slot currentUserIndex, which is Count: the
    /// next free slot, since Awake loaded slots 0 to Count-1 with no gaps. With two remembered
    /// accounts, a new name goes to the user2 keys. The next Awake sorts on these times, so this
    /// account opens first.
    /// </summary>
    void SaveUser()
    {
        for (int i = 0; i < TinyUserList.Count; i++)
        {
            if (Global.User.UserName == PlayerPrefs.GetString("user" + (TinyUserList[i].UserLoginId).ToString() + "_name"))
            {
                PlayerPrefs.SetString("user" + (TinyUserList[i].UserLoginId).ToString() + "_logintime", DateTime.Now.ToString());
                return;
            }
        }
        if ((TinyUserList.Count == 0) || (currentUserIndex == TinyUserList.Count))
        {
            PlayerPrefs.SetString("user" + currentUserIndex.ToString() + "_name", Global.User.UserName);
            PlayerPrefs.SetString("user" + currentUserIndex.ToString() + "_password", Global.User.PassWord);
            PlayerPrefs.SetString("user" + currentUserIndex.ToString() + "_logintime", DateTime.Now.ToString());
        }
        else 
        {
            // Reached only when the name matches no remembered slot while a remembered account is
            // selected. The selected slot's login time is updated by its UserLoginId.
            PlayerPrefs.SetString("user" + (TinyUserList[currentUserIndex].UserLoginId).ToString() + "_logintime", DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// Logs and quits. Escape, the quit button and quit dialogs all end up here.
    /// </summary>
    void OnQuitClick()
    {    
        Global.Log("======================Application Quit===================");
        Application.Quit();
    }

    void ModalQuitFunction()
    {
        OnQuitClick();
    }

    /// <summary>
    /// Resumes ConnectCheck after its error-1 info dialog, using the same activation check on
    /// Global.User.ActiveTime.
    /// </summary>
    void ModalContinueFunction()
    {
        Global.Log("ModalContinueFunction");
        if (Global.User.ActiveTime == new DateTime(1,1,1,0,0,0))
        {
            tPhone.text = "注册手机号:" + Global.User.Phone;
            pActive.SetActive(true);
        }
        else
        {
            StartCoroutine(ConnectLogin());
        }
    }

    /// <summary>
    /// Closes the dialog and calls ShowButton. This ends the status-message mode that ShowMsg
    /// started, so the user can try again.
    /// </summary>
    void ModalCloseFunction()
    {
        Global.Log("click close!");
        modalPanel.ClosePanel();
        ShowButton();
    }
}
