/*
 * Lets the user pick one of four assistants and saves the choice. Start wires the six buttons and
 * previews the assistant already stored in Global.User.Assistant. Each Set method updates the
 * pending assistantName together with the big portrait, the display name and the description text.
 * OK writes assistantName back to the user and Cancel leaves it unchanged; both return to the main
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class assistant : MonoBehaviour {

	public Button bOK;
	public Button bCancel;
	public Button b1;
	public Button b2;
	public Button b3;
	public Button b4;

	public Image iMain;

	public Image iTalk;
	public Text tMsg;
	public Text tAssistantName;

	/// <summary>
	/// Pending choice. It stays null if the stored assistant matches none of the four names and no
	/// button is pressed, and OK then stores that null.
	/// </summary>
	string assistantName;

	// Use this for initialization
	void Start () 
	{
		bOK.onClick.AddListener (OnOkClick);
		bCancel.onClick.AddListener (OnCancelClick);
		b1.onClick.AddListener (OnB1Click);
		b2.onClick.AddListener (OnB2Click);
		b3.onClick.AddListener (OnB3Click);
		b4.onClick.AddListener (OnB4Click);


		if (Global.User.Assistant == "AssistantBobo") 
		{
			SetBobo ();
		} 
		else if(Global.User.Assistant == "AssistantFuzi")
		{
			SetFuzi ();
		}
		else if(Global.User.Assistant == "AssistantLily")
		{
			SetLily ();
		}
		else if(Global.User.Assistant == "AssistantWanzi")
		{
			SetWanzi ();
		}
	}

	void OnOkClick()
	{
		Global.User.Assistant = assistantName;
		Application.LoadLevel ("main");
	}

	void OnCancelClick()
	{
		Application.LoadLevel ("main");
	}

	void OnB1Click()
	{
		SetBobo ();
	}

	void OnB2Click()
	{
		SetFuzi ();
	}

	void OnB3Click()
	{
		SetLily ();
	}

	void OnB4Click()
	{
		SetWanzi ();
	}

	void SetBobo()
	{
		assistantName = "AssistantBobo";
		iMain.overrideSprite = Resources.Load<Sprite>("assistant/BoboBig");
		tAssistantName.text = "Bobo";
		tMsg.text = "自小患有严重口吃但克服重重困难，成为一名优秀的高中班主任，受到学生们的普遍信赖。";
	}

	void SetFuzi()
	{
		assistantName = "AssistantFuzi";
		iMain.overrideSprite = Resources.Load<Sprite>("assistant/FuziBig");
		tAssistantName.text = "夫子";
		tMsg.text = "自称是孔子的后代，狼爸的暴脾气，喜羊羊的内心。";
	}

	void SetLily()
	{
		assistantName = "AssistantLily";
		iMain.overrideSprite = Resources.Load<Sprite>("assistant/LilyBig");
		tAssistantName.text = "Lily";
		tMsg.text = "毕业于卫斯理女子学院，倡导开明、自由又严格的教学方法。";
	}

	void SetWanzi()
	{
		assistantName = "AssistantWanzi";
		iMain.overrideSprite = Resources.Load<Sprite>("assistant/WanziBig");
		tAssistantName.text = "丸子";
		tMsg.text = "自幼接受过专业训练的天才美少女，具有照相机般的短时记忆力。";
	}
}
