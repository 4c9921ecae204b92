/*
 * Shows the logged-in user's profile from Global.User, then runs two server requests in sequence
 * behind a waiting modal. Start fills the text fields, shows the sign panel with its button
 * disabled, hides the today and total panels, and starts LoadUserData. The coroutine first saves
 * total statistics, logging but not stopping on failure, then posts the user's credentials to
 * data.php and closes the modal on each exit. Back loads the main scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;

public class user : MonoBehaviour {
    public Image iAvatar;
    //title
    public Text tTitle;
    public Text tName;
    public Text tNick;
    public Text tGrain;
    public Text tSex;
    public Text tBirthday;
    public Text tSchool;
    public Text tContact;
    public Text tIntro;
    public Text tTeacher;
    public Button bBack;
    public Button bChart1;
    public Button bChart2;
    public Button bSign;
    public Button bToday;
    public Button bTotal;

    public GameObject pSign;
    public GameObject pToday;
    public GameObject pTotal;
    public Image iStar1;
    public Image iStar2;
    public Image iStar3;
    public Image iStar4;
    public Image iStar5;
    public Text tTodayDays;
    public Text tLoginDaysTitle;
    public Text tTodayPoint;
    public Text tTodayEffi;
    public Text tTodayStudy;
    public Text tTodayStudyAve;
    public Text tTodayComplete;
    public Text tTodayCompleteAve;
    public Image iBarEffi;
    public UICircle cStudyWord;
    public UICircle cCompleteWord;
    public UICircle cStudyLesson;
    public UICircle cCompleteLesson;

    public Text tTotal1;
    public Text tTotal2;

    private ModalWaitting modalWaitting;

    // Use this for initialization
    void Start() {
        modalWaitting = ModalWaitting.Instance();
        modalWaitting.Show(string.Empty);

        bBack.onClick.AddListener(OnBackClick);
        tTitle.text = Global.User.Level + " " + Global.User.Title;
        tName.text = Global.User.UserName;
        tNick.text = Global.User.NickName;
        tGrain.text = Global.User.Grains.ToString();
        // Sex codes 1 and 2 map to the two labels; any other value leaves the field blank.
        if (Global.User.Sex == 1)
            tSex.text = "男";
        else if (Global.User.Sex == 2)
            tSex.text = "女";
        else
            tSex.text = string.Empty;
        tBirthday.text = Global.User.Birthday.Date.ToString("yyyy/MM/dd");
        tSchool.text = Global.User.Company;
        tContact.text = string.Empty;
        tIntro.text = Global.User.Intro;
        tTeacher.text = string.Empty;
        bSign.interactable = false;
        pSign.SetActive(true);
        pToday.SetActive(false);
        pTotal.SetActive(false);

        StartCoroutine("LoadUserData");
    }

    IEnumerator LoadUserData() {
        WWW www = Global.SaveUserTotalStatistic();
        yield return www;
        // A transport error is only logged; the code still goes on to parse the response text.
        if(!string.IsNullOrEmpty(www.error))
        {
            Global.Log (www.error);
        }

        var SaveJson = JSON.Parse(www.text.Trim());
        // A response that fails to parse counts as error -1, so it is logged just like a nonzero
        // server error code.
        var error = SaveJson == null ? -1 : SaveJson ["error"].AsInt;
        if(error != 0)
        {
            Global.Log("SaveUserTotalStatistic error - " + www.text.Trim());

        }

        // The request carries act=get plus the user's id and password and is posted to the
        // server's data.php.
        var para = new JSONStr();
        para.Add("act", "get");
        para.Add("id", Global.User.UserId.ToString());
        para.Add("pwd", Global.User.PassWord);

        string url = Global.Server + "data.php";
        Global.Log("Load Today UserData:" + url);
        www = AppData.POST(url, para);
        yield return www;
        // Each early exit closes the waiting modal first, so the overlay shown in Start never
        // stays up.
        if(!string.IsNullOrEmpty(www.error)) {
            modalWaitting.ClosePanel();
            yield break;
        }


        Global.Log("Load Today UserData return : " + www.text.Trim());
        if (www.text.Trim() == string.Empty || www.text == null) {
            modalWaitting.ClosePanel();
            yield break;
        } 

        var DataJson = JSON.Parse(www.text.Trim());
        error = DataJson ["error"].AsInt;
        if (error != 0) {
            modalWaitting.ClosePanel();
            yield break;
        }

        try
        {
            // The string cast of the parsed node sits in a try so a failure is logged as an error
            // instead of escaping the coroutine.
            Global.Log("DataJson : " + (string)DataJson);

        }
        catch (System.Exception e)
        {
            Global.Error("Load Today UserData exception:" + e);
        }


        modalWaitting.ClosePanel();



    }

    void OnBackClick()
    {
        // Switches to the scene named "main", unloading this one.
        Application.LoadLevel("main");
    }
    
}
