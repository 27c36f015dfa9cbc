/*
 * Runs the level-up screen. Start spawns a particle effect, switches the title and close button to
 * Japanese assets when needed, plays the sound and shows the new level, with a star for levels of
 * 100 and up. It also adds one gem and calls CloverFull, then schedules OpenLevelUpEventPopup
 * after 1.8 seconds. While a level-up event is active, BtnClose does nothing until the popup calls
 * back LevelUpEventBtnClose. After that, BtnClose loads RankUp or Menu depending on
 * Global._rankingUp.
 */
using UnityEngine;
using System.Diagnostics;




public class ViewLevelUp : MonoBehaviour
{
	public UILabel				_textLevel;
	public AudioClip			_audio;
	public UISprite				_btnBg;
	public UILabel				_title;	
	public UITexture[]			_textureList;
	public UILabel				_level;
	
	private bool	_enableCloseButton;
	
	public UISprite				_star;
	
	#region Monobehaviour functions
	private void Awake()
	{
		// The close button starts locked whenever an event is active; only LevelUpEventBtnClose
		// unlocks it.
		_enableCloseButton	= !Global.instanse.checkLevelUpEvent();
	}
	private void Start()
	{
		// パーティクル
		GameObject	particle	= Resources.Load( "Prefab/Particle" ) as GameObject;
		GameObject	particleObj	= Instantiate( particle ) as GameObject;
		
		particleObj.transform.position	= new Vector3( 0, 2.5f, 1.5f );
		
		particleObj.layer	= 0;
		// The loop reaches direct children only, so deeper descendants keep their original layer.
		for ( int i = 0 ; i < particleObj.transform.GetChildCount() ; i++ )
		{
			particleObj.transform.GetChild( i ).gameObject.layer	= 0;
		}
		
		if ( Global.systemLanguage == SystemLanguage.Japanese )
		{
			_title.font			= Global.instanse._titleFont_j;
			_title.text			= "レベルアップ";
			_title.SpacingX		= -5;
			_btnBg.spriteName	= "close_s_j";
			_btnBg.MakePixelPerfect();
			_btnBg.transform.transform.localScale	= new Vector3( 90, 38, 1 );
		}
		
		Global.AudioPlay( _audio );
		
		if ( Global._level >= 100 )
		{
			// Levels from 100 restart the count beside the star, for example level 100 shows 1 and
			// level 150 shows 51.
			int	_setLevel	= Global._level - 99;
			_star.gameObject.SetActive( true );
			_textLevel.text	= _setLevel.ToString();
			
			UnityEngine.Debug.Log( Global._level );
		}
		else
		{
			_star.gameObject.SetActive( false );
			_textLevel.text	= Global._level.ToString();
		}
		
		Global._gemCount++;
		
		Global.instanse.CloverFull();
		
		// Invoke finds the method by its name string, so renaming OpenLevelUpEventPopup silently
		// stops the popup.
		Invoke( "OpenLevelUpEventPopup", 1.8f );
	}
	private void Update()
	{
	}
	#endregion
	#region Button functions
	private void BtnClose()
	{
		if ( !_enableCloseButton )	{	return;	}
		
		if ( Global._rankingUp )
		{
			Global.LoadingScene( "RankUp" );
		}
		else
		{
			Global.LoadingScene( "Menu" );
		}
	}
	#endregion
	#region Function
	// イベントが発動しているならポップアップ
	private void OpenLevelUpEventPopup()
	{
		if ( !Global.instanse.checkLevelUpEvent() )
		{
			return;
		}
		
		string	eventText	= string.Empty;
		// At the target level the cheer message is used and the message count goes up; at other
		// levels the stored event text is shown.
		if ( Global._level == Global._lvUpEventLvTarget )
		{
			eventText	= Global.instanse.GetString( EString.eLevelUpCheerMessage );
			Global._messagCount++;
		}
		else
		{
			eventText	= Global._lvUpEventText;
		}
		
		PopupMessage	popup	= TopUIManager.instance.OpenPopupMessage( "INFO", eventText, BoxType.eImageText_OK, "Gem", true, false );
		
		// The popup calls back by method name on this object, and both OK and close lead to the
		// same unlock.
		popup.receiveObj		= this.gameObject;
		popup.functionYes		= "LevelUpEventBtnClose";
		popup.functionClose		= "LevelUpEventBtnClose";
	}
	
	private void LevelUpEventBtnClose()
	{
		_enableCloseButton	= true;
	}
	#endregion
}
