/*
 * Full-screen error dialog. Start fills the text from errorCode, slides the window up from y -900
 * with iTween, and plays the popup sound shortly after. The static _show flag stays true while a
 * dialog exists. OK opens the help board for abuse errors, then reboots the command layer.
 */
using UnityEngine;
using System.Collections;

public class PopupError : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static bool _show = false;
	
	public UITexture _clipping;
	private TweenColor twColorClipping;
	public GameObject _window;
	public GameObject colliderDefault;
	public GameObject colliderMenu;
	private TweenPosition tweenPos;

	public UISysFontLabel _text;
	public UISprite _btnText;
	public UILabel _title;
	
	[System.NonSerialized]
	public bool _abuseError = false;
	
	/// <summary>
	/// Read in Start, so it must be set before the first frame.
	/// </summary>
	[System.NonSerialized]
	public EString errorCode = EString.eMessageBox_ErrorNetwork;
	
	private void Awake()
	{
		_show = true;
	}
	
	private void Start(){
		colliderMenu.layer = LayerMask.NameToLayer("Menu");
		colliderDefault.layer = LayerMask.NameToLayer("Default");
		transform.position = Vector3.back*2;
		_text.Text = Global.instanse.GetString(errorCode);
		tweenPos = _window.GetComponent<TweenPosition>();
		_window.transform.localPosition = new Vector3( 0, -900, 0 );
		Hashtable iparam = new Hashtable();
		iparam.Add("time",0.4f);
		iparam.Add("position",Vector3.zero);
		iparam.Add("delay",0.01f);
		iparam.Add("islocal",true);
		iparam.Add("easetype",iTween.EaseType.easeOutBack);
		iTween.MoveTo( _window, iparam );
		twColorClipping = _clipping.GetComponent<TweenColor>();
		twColorClipping.eventReceiver = gameObject;
		twColorClipping.callWhenFinished = "ActionLoad";
		twColorClipping.duration = 0.4f;
		Invoke( "AudioPlay", 0.05f );
		colliderMenu.layer = LayerMask.NameToLayer("Menu");
		colliderDefault.layer = LayerMask.NameToLayer("Default");
		transform.position = Vector3.back*2;
		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnText.spriteName = "ok_j";
			_btnText.MakePixelPerfect();
		}
	}
	
	void OnDestroy()
	{
		_show = false;
	}
	
	void AudioPlay()
	{
		if( Global.instanse != null )
		{
			Global.AudioPlay( Global.instanse._audioPopup );
		}
	}
	
	/// <summary>
	/// The abuse help board is shown before the reboot.
	/// </summary>
	void BtnOk()
	{
		if( _abuseError )
		{
			DataManager._instance.mBehavior.showBoard( "help" );
		}

		ViewLoad._buttonStart = true;
		CommandManager.ReBoot();
	}

}
