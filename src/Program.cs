/*
 * Registers each scene with Engine.AddScene, giving the script types it runs, the objects to hide,
 * the components to add and the parent-to-children layout, then starts the player. A nest entry
 * takes the form parent>child,child, and entries are separated by spaces. The shared Panel and
 * Waitting strings end with a space and the Hide constants begin with one, so plain concatenation
 * keeps the entries apart. The first command-line argument picks the starting scene, and standard
 * input is passed to the player.
 */
using System;
using UnityEngine;

// The start: the scene table that the Unity project's scene files would hold, then the player.
public class Program
{
    /// <summary>
    /// The trailing space separates this entry from whatever nest text is appended after it.
    /// </summary>
    const string Panel = "ModalPanel.modalPanelObject>Message,yesButton,noButton,cancelButton,yesButtonText,noButtonText,cancelButtonText ";
    const string Waitting = "ModalWaitting.modalPanelObject>tMsg ";
    /// <summary>
    /// The leading space lets this be appended directly to another hide list: "pActive" + HidePanel
    /// gives "pActive ModalPanel.modalPanelObject".
    /// </summary>
    const string HidePanel = " ModalPanel.modalPanelObject";
    const string HideWaitting = " ModalWaitting.modalPanelObject";

    public static void Main(string[] args)
    {
        // The login scene carries both modal helpers, so its hide list ends with both hide
        // constants and its nest list begins with both layouts.
        Engine.AddScene("login", new[] { typeof(Init), typeof(login), typeof(ModalPanel), typeof(ModalWaitting) },
            hide: "pReg pForget pTerm pActive" + HidePanel + HideWaitting,
            nest: Panel + Waitting + "pReg>iRegName,iRegPhone,bRegVcode,iRegVcode,iRegPwd,iRegPwd2,toTerm,bTerm,bRegOk,bRegBack " +
                "pForget>iForgetName,bForgetReg,iForgetReg,iForgetPwd,iForgetPwd2,bForgetOk,bForgetBack pTerm>bTermOk " +
                "pActive>tPhone,bActiveSend,iCode,bActiveOk,bActiveNext");
        Engine.AddScene("main", new[] { typeof(main), typeof(ModalWaitting) },
            add: "EndAudio:AudioSource",
            hide: "PanelLogin pTip pHelp pContinue pQuit pWord" + HideWaitting,
            nest: Waitting + "PanelLogin>tLoginTip,tLoginTipDay,tScore,bCloseTip pBox>bWhite,bYellow,bGreen,bBlue,bPurple " +
                "pMain>vLesson,vWord,tLesson,bStart,bHelp,bMainClose pWord>tWordWord,tWordIpa,tWordExplain,tWordSen1,tWordSen2,bWordOk " +
                "pQuit>tQuit1,tQuit2,iQcode,bQuitYes,bQuitNo pHelp>tHelp,bCloseHelp pTip>bTipOk pContinue>bContinueYes,bContinueNo");
        Engine.AddScene("study", new[] { typeof(study), typeof(ModalPanel), typeof(ModalWaitting) },
            add: "pPoint:Animator,pPoint pWord:Button tWord:Button sA:Animator",
            hide: "pInfo pMem pMemShow pMemShowN pMemShowU sA" + HidePanel + HideWaitting,
            nest: Panel + Waitting + "pShow>bYes,bNo pExplain>bRight,bWrong pPass>tPass,bPass pSpell>tSpell,bSpell " +
                "pMain>tIpa,tSen1,bSpeak1,tSen2,bSpeak2,bFocus pInfo>bInfoBack pEnd>tEndTip,bEndBack,tEndBack,bContinue,tContinue " +
                "pBoard>bBoard,tBoard,aBoard,bA,bB,bC,bD,bE,bF,bG,bH,bI,bJ,bK,bL,bM,bN,bO,bP,bQ,bR,bS,bT,bU,bV,bW,bX,bY,bZ,bBackspace,bKeySound " +
                "pMem>bMem,tMem,aMem,bMemH,tMemH,bMemC,tMemC,bMemM,tMemM,bMemA,tMemA,bMemN,bMemU pMemShow>tMemTitle,tMemTip " +
                "pMemShowN>vMem,tgMem,bNUse,bNClose pMemShowU>iMemU,toMemU,bUPost,bUUse,bUClose sA>tTalk");
        Engine.AddScene("exam", new[] { typeof(exam), typeof(ModalPanel), typeof(ModalWaitting) },
            hide: HidePanel.Trim() + HideWaitting, nest: Panel + Waitting + "pMain>bMem,bBook,bLesson,bBack " +
                "pBook>bBookStart,bBookBack,bFree,bPrimary,bJunior,bSenior,bCet4,bCet6,bToefl,bPost,bIelts,tBook1,tBook2,vBook,tgBook " +
                "pLesson>bLessonStart,bLessonBack,tLesson1,tLesson2,vLesson,tgLesson");
        Engine.AddScene("book", new[] { typeof(book), typeof(ModalPanel), typeof(ModalWaitting) },
            hide: HidePanel.Trim() + HideWaitting, nest: Panel + Waitting);
        Engine.AddScene("user", new[] { typeof(user), typeof(ModalWaitting) }, hide: HideWaitting, nest: Waitting +
            "pToday>tTodayDays,tTodayPoint,tTodayEffi,tTodayStudy,tTodayStudyAve,tTodayComplete,tTodayCompleteAve,iBarEffi," +
            "cStudyWord,cCompleteWord,cStudyLesson,cCompleteLesson pTotal>tTotal1,tTotal2");
        // Scenes that list only their own script type share no modal objects, so they leave out
        // the Panel and Waitting layouts.
        Engine.AddScene("examword", new[] { typeof(examword) }, hide: "pQuit");
        Engine.AddScene("exammem", new[] { typeof(exammem) });
        Engine.AddScene("assistant", new[] { typeof(assistant) });
        Engine.AddScene("dict", new[] { typeof(dict) }, nest: "pWord>tWord,tIpa,tExplain,tSen1,tSen2");
        // to3 and to4 are nested in tgVoice and also appear in the hide list.
        Engine.AddScene("setting", new[] { typeof(setting) }, add: "tgIpa:ToggleGroup tgVoice:ToggleGroup", hide: "pAbout to3 to4",
            nest: "tgIpa>toIpaUk,toIpaUs tgVoice>to0,to1,to2,to3,to4 pAbout>tAboutSen1,bAboutOk pWaitting>tWaitting");
        Engine.AddScene("intro", new[] { typeof(intro) });
        Engine.AddScene("test", new[] { typeof(Init), typeof(test), typeof(LogClick) }, add: "LogButton:Button pDrag:MouseClickMove");
        // Without arguments the run starts at "login"; otherwise args[0] names the scene, which
        // should be one of the names registered above.
        Player.Run(args.Length > 0 ? args[0] : "login", Console.In);
    }
}
