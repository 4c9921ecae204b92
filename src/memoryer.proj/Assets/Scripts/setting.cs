/*
 * Runs the settings screen. Start copies the user's stored preferences from Global.User into
 * private working fields and sets the toggles and on/off button sprites to match, and the
 * listeners then change only those working fields. Nothing reaches Global.User until OK, which
 * writes every working field back, shows a waiting panel and starts the SaveConfig coroutine to
 * post the settings to the server. SaveConfig returns to the main scene on success; on failure it
 * shows a retry message for two seconds, hides the panel and stays on this screen. Cancel loads
 * the main scene without writing anything back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class setting : MonoBehaviour
{
    public Button bOk;
    public Button bCancel;
    public Button bAbout;
    public Button bAssistant;
    public Button bPlan;
    public Button bSound;
    public Button bAnima;
    public Button bMem;
    public Button bDivide;
    /// <summary>
    /// Pronunciation pair: OnIpaSwitch maps the UK toggle being on to iIpa 1 and anything else to
    /// 2.
    /// </summary>
    public Toggle toIpaUk;
    public Toggle toIpaUs;
    /// <summary>
    /// The five voice toggles map to indexes 0 to 4 of Global.VoiceList in OnToVoiceSwitch.
    /// </summary>
    public Toggle to0;
    public Toggle to1;
    public Toggle to2;
    public Toggle to3;
    public Toggle to4;

    public Text tAboutSen1;
    public Text tWaitting;
    public GameObject pAbout;
    /// <summary>
    /// Panel and label shown while SaveConfig is running.
    /// </summary>
    public GameObject pWaitting;
    public Button bAboutOk;

    /// <summary>
    /// Working copies loaded in Start, changed by the click handlers and written to Global.User
    /// only in OnOkClick; for each switch, 1 means on.
    /// </summary>
    private int iAssistant;
    private int iPlan;
    private int iSound;
    private int iAnima;
    private int iMem;
    private int iIpa;

    /// <summary>
    /// Index into Global.VoiceList chosen by the voice toggles.
    /// </summary>
    private int iVoice;
    private int iDivide;

    void Start()
    {
        bOk.onClick.AddListener(OnOkClick);
        bCancel.onClick.AddListener(OnCancelClick);
        bAbout.onClick.AddListener(OnAboutClick);
        bAboutOk.onClick.AddListener(OnAboutOkClick);


        bAssistant.onClick.AddListener(OnAssistantClick);
        bPlan.onClick.AddListener(OnPlanClick);
        bSound.onClick.AddListener(OnSoundClick);
        bAnima.onClick.AddListener(OnAnimaClick);
        bMem.onClick.AddListener(OnMemClick);
        bDivide.onClick.AddListener(OnDivideClick);

        // The waiting panel belongs only to a save in progress, so it starts hidden.
        pWaitting.SetActive(false);


        iIpa = Global.User.Ipa;
 
        // Example: a stored Ipa of 0 turns the US toggle on, but iIpa stays 0, so OK saves 0 back
        // unless the user touches a pronunciation toggle.
        if (iIpa == 1)
        {
            toIpaUk.isOn = true;
        }
        else if (iIpa == 2)
        {
            toIpaUs.isOn = true;
        }
        else
        {
            toIpaUs.isOn = true;
        }

        Global.Log("iIpa: " + iIpa.ToString());
        // The listeners are added after the initial isOn values are set, so loading the state does
        // not run the switch handlers. Either toggle calls OnIpaSwitch on both of its transitions.
        toIpaUk.onValueChanged.AddListener((a) => 
        {
            OnIpaSwitch();
        });
        toIpaUs.onValueChanged.AddListener((a) => 
        {
            OnIpaSwitch();
        });


        // Only the first three entries of Global.VoiceList are checked here. A stored engine that
        // matches none of them, including one at index 3 or 4, shows toggle 0 and sets iVoice to
        // 0.
        if (Global.User.VoiceEngine == Global.VoiceList[0].VoiceName)
        {
            iVoice = 0;
            to0.isOn = true;
        }
        else if (Global.User.VoiceEngine == Global.VoiceList[1].VoiceName)
        {
            iVoice = 1;
            to1.isOn = true;
        }
        else if (Global.User.VoiceEngine == Global.VoiceList[2].VoiceName)
        {
            iVoice = 2;
            to2.isOn = true;
        }
        else
        {
            iVoice = 0;
            to0.isOn = true;
        }

        Global.Log("iVoice: " + iVoice.ToString());
        // Each voice listener acts only when its own toggle turns on and ignores the off event.
        to0.onValueChanged.AddListener((a) => 
        {
            if (to0.isOn)
                OnToVoiceSwitch();
        });
        to1.onValueChanged.AddListener((a) =>
        {
            if (to1.isOn)
                OnToVoiceSwitch();
        });
        to2.onValueChanged.AddListener((a) =>
        {
            if (to2.isOn)
                OnToVoiceSwitch();
        });
        to3.onValueChanged.AddListener((a) =>
        {
            if (to3.isOn)
                OnToVoiceSwitch();
        });
        to4.onValueChanged.AddListener((a) =>
        {
            if (to4.isOn)
                OnToVoiceSwitch();
        });


        // Each switch is copied into its working field, and its button shows the sbOn sprite when
        // the stored value is 1 and sbOff otherwise.
        iAssistant = Global.User.EnableAssistant;
        Global.Log("iAssistant: " + iAssistant.ToString());
        if (Global.User.EnableAssistant == 1)
        {
            bAssistant.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
        else
        {
            bAssistant.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }

        iPlan = Global.User.EnableAutoPlan;
        Global.Log("iPlan: " + iPlan.ToString());
        if (Global.User.EnableAutoPlan == 1)
        {
            bPlan.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
        else
        {
            bPlan.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }

        iSound = Global.User.EnableSound;
        Global.Log("iSound: " + iSound.ToString());
        if (Global.User.EnableSound == 1)
        {
            bSound.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
        else
        {
            bSound.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }


        iAnima = Global.User.EnableAnima;
        Global.Log("iAnima: " + iAnima.ToString());
        if (Global.User.EnableAnima == 1)
        {
            bAnima.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
        else
        {
            bAnima.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }

        iMem = Global.User.EnableMem;
        Global.Log("iMem: " + iMem.ToString());
        if (Global.User.EnableMem == 1)
        {
            bMem.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
        else
        {
            bMem.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }


        iDivide = Global.User.EnableDivide;
        Global.Log("iDivide " + iDivide.ToString());
        if (Global.User.EnableDivide == 1)
        {
            bDivide.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
        else
        {
            bDivide.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
    }

    /// <summary>
    /// The UK toggle decides alone: on gives 1 and off gives 2, whatever the US toggle shows.
    /// </summary>
    private void OnIpaSwitch()
    {
        Global.Log("Switch Ipa");
        if (toIpaUk.isOn)
        {
            iIpa = 1;
        }
        else
        {
            iIpa = 2;
        }
    }

    /// <summary>
    /// Takes the first toggle that is on, checking 0 to 4 in order; if none is on, iVoice keeps its
    /// previous value.
    /// </summary>
    private void OnToVoiceSwitch()
    {
        if (to0.isOn)
        {
            iVoice = 0;
        }
        else if (to1.isOn)
        {
            iVoice = 1;
        }
        else if (to2.isOn)
        {
            iVoice = 2;
        }
        else if (to3.isOn)
        {
            iVoice = 3;
        }
        else if (to4.isOn)
        {
            iVoice = 4;
        }

        Global.Log("Switch Voice: " + iVoice);
    }

    /// <summary>
    /// Flips the working value and its sprite. Only exactly 1 counts as on, so any other stored
    /// value, such as 2, becomes 1 on the first click. The switch handlers below follow the same
    /// rule.
    /// </summary>
    private void OnAssistantClick()
    {
        Global.Log("iAssistant: " + iAssistant.ToString());
        if (iAssistant == 1)
        {
            iAssistant = 0;
            bAssistant.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
        else
        {
            iAssistant = 1;
            bAssistant.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
    }

    private void OnPlanClick()
    {
        Global.Log("iPlan: " + iPlan.ToString());
        if (iPlan == 1)
        {
            iPlan = 0;
            bPlan.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
        else
        {
            iPlan = 1;
            bPlan.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
    }

    private void OnSoundClick()
    {
        Global.Log("iSound: " + iSound.ToString());
        if (iSound == 1)
        {
            iSound = 0;
            bSound.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
        else
        {
            iSound = 1;
            bSound.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
    }

    private void OnDivideClick()
    {
        Global.Log("iDivide: " + iDivide.ToString());
        if (iDivide == 1)
        {
            iDivide = 0;
            bDivide.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
        else
        {
            iDivide = 1;
            bDivide.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
    }

    private void OnAnimaClick()
    {
        Global.Log("iAnima: " + iAnima.ToString());
        if (iAnima == 1)
        {
            iAnima = 0;
            bAnima.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
        else
        {
            iAnima = 1;
            bAnima.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
    }

    private void OnMemClick()
    {
        Global.Log("iMem: " + iMem.ToString());
        if (iMem == 1)
        {
            iMem = 0;
            bMem.image.overrideSprite = Resources.Load<Sprite>("setting/sbOff");
        }
        else
        {
            iMem = 1;
            bMem.image.overrideSprite = Resources.Load<Sprite>("setting/sbOn");
        }
    }

    /// <summary>
    /// Every working field is copied into Global.User before the save starts, because SaveConfig
    /// reads its values from Global.User. Global.User keeps these values even if the upload then
    /// fails.
    /// </summary>
    private void OnOkClick()
    {
        // iVoice is used directly as an index into Global.VoiceList.
        Global.User.VoiceEngine = Global.VoiceList[iVoice].VoiceName;
        Global.Log("Global.User.VoiceEngine : " + Global.User.VoiceEngine);
        
        Global.User.Ipa = iIpa;

        Global.User.EnableAssistant = iAssistant;
        Global.User.EnableAutoPlan = iPlan;
        Global.User.EnableSound = iSound;
        Global.User.EnableAnima = iAnima;
        Global.User.EnableMem = iMem;

        Global.User.EnableDivide = iDivide;

        tWaitting.text = "正在保存用户设置...";
        pWaitting.SetActive(true);
        // The coroutine is started by its name, so this string must match the SaveConfig method
        // name exactly.
        StartCoroutine("SaveConfig");
    }
    /// <summary>
    /// Three cases count as failure: a transport error, an empty body, and a nonzero error field in
    /// the JSON reply.
    /// </summary>
    IEnumerator SaveConfig()
    {
        // The settings are sent as strings, with 1 or 0 for each switch; bookver_id is always "0".
        SimpleJSON.JSONStr js = new SimpleJSON.JSONStr();
        js.Add("act", "save");
        js.Add("id", Global.User.UserId.ToString());
        js.Add("pwd", Global.User.PassWord);
        js.Add("voice", Global.User.VoiceEngine);
        js.Add("assistant", Global.User.Assistant);
        js.Add("is_enable_sound", Global.User.EnableSound.ToString());
        js.Add("is_enable_assistant", Global.User.EnableAssistant.ToString());
        js.Add("is_enable_anima", Global.User.EnableAnima.ToString());
        js.Add("lexicon_id", Global.User.CurrentLexiconId.ToString());
        js.Add("book_id", Global.User.CurrentBookId.ToString());
        js.Add("bookver_id", "0");
        js.Add("is_enable_autoplan", Global.User.EnableAutoPlan.ToString());
        js.Add("is_enable_mem", Global.User.EnableMem.ToString());
        js.Add("ipa", Global.User.Ipa.ToString());

        

        string url = Global.Server + "userconfig.php";
        Global.Log("SaveConfig:" + url);
        WWW www = AppData.POST(url, js);
        // Yielding the WWW object suspends the coroutine until the request finishes.
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) 
        {
            Global.Log(www.error);
            tWaitting.text = "保存失败，请重试";
            // The two-second wait keeps the failure text visible before the panel is hidden.
            yield return new WaitForSeconds(2);

            pWaitting.SetActive(false);
            yield break;
        }

        if (www.text.Trim() == string.Empty || www.text == null)
        {
            tWaitting.text = "保存失败，请重试";
            yield return new WaitForSeconds(2);
            pWaitting.SetActive(false);
            yield break;
        }
        else
        {
            SimpleJSON.JSONNode jn = SimpleJSON.JSON.Parse(www.text.Trim());
            // A reply of 0 in the error field means the save succeeded.
            int error = jn["error"].AsInt;
            if (error != 0)
            {
                Global.Log("SaveConfig error - " + www.text.Trim());
                tWaitting.text = "保存失败，请重试";
                yield return new WaitForSeconds(2);
                pWaitting.SetActive(false);
                yield break;
            }
        }

        // This line runs only after a successful reply, and loading the main scene closes this
        // screen.
        Application.LoadLevel("main");
        
    }

    private void OnCancelClick()
    {
        // The working fields are not copied back, so every change made on this screen is dropped.
        Application.LoadLevel("main");
    }

    private void OnAboutClick()
    {
        // The same major.minor.revision follows both app names, and a DEBUG MODE marker is added
        // when Global.DebugMode is 1.
        if (Global.DebugMode == 1) {
            tAboutSen1.text = "记忆者 v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer + " / Memoryer v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer + " DEBUG MODE";
        }else{
            tAboutSen1.text = "记忆者 v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer + " / Memoryer v" + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;
        }

        pAbout.SetActive(true);
    }

    private void OnAboutOkClick()
    {
        // Closing About only hides its panel and changes no settings.
        pAbout.SetActive(false);
    }
}
