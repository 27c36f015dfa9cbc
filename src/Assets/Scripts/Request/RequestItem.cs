/*
 * Shows one friend in the request list and sends that friend a request. Start loads the photo from
 * _url. Update deactivates the row once it stays outside the visible band long enough. BtnRequest
 * opens a confirm popup whose yes action is set to PopupRequestClover, which queues
 * sendrequest.php. CommandDelegate_Request then closes the popup and, on success, stores a
 * cooldown, may send an app-link message and removes the row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RequestItem : MonoBehaviour
{
	public UITexture _photo;
	public UISysFontLabel _nickName;
	
	[System.NonSerialized]
	public string _url;
	[System.NonSerialized]
	public long _fsno;
	[System.NonSerialized]
	public string _mid;
	
	Texture _photoTexture;
	
	public UISprite _btnBackground;

	void Awake()
	{
		if( Global.systemLanguage == SystemLanguage.Japanese )
		{										
			_btnBackground.spriteName = "requests_j";
			_btnBackground.MakePixelPerfect();
		}
	}

	IEnumerator Start()
	{
		// The loader is stepped by hand so every yielded value passes through. The last Current is
		// taken as the texture, and on null the photo is left unchanged.
		IEnumerator e = DataManager.WWW_LoadImage( _url );
		while( e.MoveNext() ) yield return e.Current;
		if( e.Current != null )
		{
			_photoTexture = e.Current as Texture;
			_photo.material = null;
			_photo.mainTexture = ( Texture2D )_photoTexture;
			_photo.color = Color.white;
		}	
	}
	
	void Update ()
	{
		
		if (transform.position.y > 2)
		{
			hideTimer += Time.deltaTime;
			
			if (hideTimer > 0.5f)
			{
				// A row more than 2 units above or below for over 0.5 s is deactivated only when
				// Add reports it as new, so it is registered once.
				if (PopupRequest.instance._itemHideSet.Add(gameObject) == true)
				gameObject.SetActiveRecursively(false);
			}
		}
		else if (transform.position.y < -2)
		{
			hideTimer += Time.deltaTime;
			
			if (hideTimer > 0.5f)
			{
				if (PopupRequest.instance._itemHideSet.Add(gameObject) == true)
				gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			// Coming back into range resets the timer, so the row must stay outside for half a
			// second in one stretch.
			hideTimer = 0;
		}
	}
	
	float hideTimer;
	
	void OnDestroy()
	{
		if( _photoTexture != null )
			Destroy( _photoTexture );
	}
	
	PopupMessage _popup;
	
	void BtnRequest()
	{					
		_popup = TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString( EString.eMessageBox_RequestSendSuccess ), BoxType.eImageText_OK, "Clover",false,false );
		_popup._autoYesDestroy = false;
		_popup.receiveObj          = gameObject;
		_popup.functionYes         = "PopupRequestClover";		
	}
	
	void PopupRequestClover()
	{
		string param = string.Empty;
		// param starts with a comma; fsno 123 with no story step gives ",123,0".
		param += "," + _fsno;
		
		XML_Page tmpPage = Global._storyBookData._pages[ Mathf.Clamp( Global._storyBookPage, 0, Global._storyBookData._pages. Length - 1 ) ];
		XML_Piece tmpPiece = tmpPage._piece[ Mathf.Max( Global._storyBookPiece - 1, 0 ) ];

		// Only a type-12 story piece with time left and a piece number above 0 advances
		// _storyBookProgress, which is then sent as the third field.
		if( tmpPiece._type == 12 && Global.LeftTime( Global._storyBookTime ) > 0 && Global._storyBookPiece > 0 )
		{
			Global._storyBookProgress = Global._storyBookProgress + 1;
			param += "," + Global._storyBookProgress;
		}
		else
		{
			param += ",0";
		}
		
		CommandManager.instanse.AddCommend( "sendrequest.php", param, CommandDelegate_Request, true );
	}
	
	IEnumerator CommandDelegate_Request( int in_result, string in_data )
	{
		_popup.ActionEnd();
		if( in_result == 1 )
		{
			// Stores Global.GetTime() plus 86400 (24 * 60 * 60) under a key made from this
			// friend's fsno.
			SaveManager.SetInt( "Request_" + _fsno, Global.GetTime() + 24 * 60 * 60 );
			
			if( DataManager._instance.CanSendMessage( _mid ) )
			{
				List< string > receiverMidList = new List< string >();
				receiverMidList.Add( _mid );
				
				string _message     = Global.instanse.GetString( EString.eLineMessage_Request );
				_message            = _message.Replace( "[0]", DataManager._instance._myProfile._displayName );
				string _sub         = Global.instanse.GetString( EString.eLineMessageSub_Request );
				string _alt         = Global.instanse.GetString( EString.eLineMessageAlt_Request );
				_alt                = _alt.Replace( "[0]", DataManager._instance._myProfile._displayName );
				
				HSPLine.SendAppLinkMessageWithMid( receiverMidList, _message, string.Empty, _sub, _alt, string.Empty, string.Empty, string.Empty, null );
			}
			
			PopupRequest.instance.RemoveItem( gameObject );
		}
		else
		{
			TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString( EString.eMessageBox_InviteSendFail ), BoxType.eAllText_OK, string.Empty,false,false );
		}
		yield return null;
	}
}
