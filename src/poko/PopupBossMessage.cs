/*
 * Shows the screen before a boss battle: Start sets the localized title and two messages, plays
 * the Audio/boss change clip once and opens the popup, and BtnClose destroys it.
 */
using UnityEngine;

/// <summary>
/// PopupBossMessage.cs
/// バトル開始前の演出画面
/// </summary>
public class PopupBossMessage : PopupBase 
{
	public UISysFontLabel   _msg1;
	public UISysFontLabel   _msg2;
	public UILabel			_title;

	//静的インスタンス化
	public static PopupBossMessage instance = null;
	void Awake()
	{
		//静的インスタンス化
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font				= Global.instanse._titleFont_j;
			_title.text				= "ボスステージ";
			_title.SpacingX			= -5;
			// For Japanese only x and z of the title change; y is kept from the layout.
			_title.transform.localPosition =  new Vector3(-36f, _title.transform.localPosition.y, -1f);
		}
		_msg1.Text	= Global.instanse.GetString(EString.eBossPopupMessage1);
		_msg2.Text	= Global.instanse.GetString(EString.eBossPopupMessage2);

		AudioClip obj = Resources.Load("Audio/boss change") as AudioClip;
		Global.AudioPlay(obj);

		PopupBaseStart(false);
	}

	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/* 閉じる */
	void BtnClose()
	{
		PopupBaseDestroy(false);
	}
}
