/*
 * Drives the title and loading screen. Start is a coroutine that picks title textures, either from
 * files downloaded earlier under Global.localPath or from bundled Resources. It then fades in,
 * plays the AudioSource clip to its end and can wait for the start button. Next it sets
 * DataManager._state and waits until DataManager reports its data loaded, then loads Prologue or
 * Menu. Update shows a status label for the current DataManager._state with animated dots.
 * OnDestroy frees the textures in a way that depends on where they came from.
 */
using UnityEngine;
using System;
using System.Collections;

public class ViewLoad : MonoBehaviour
{
	public UILabel		textLoading;
	public GameObject	btnStart;
	
	public UITexture	_title;
	public UITexture	_subTitle;
	public UITexture	_texRabbit;
	public UITexture	_texSheep;
	public UITexture	_ttCopyRight;
	public UITexture	_ttHightLight;
	
	public UITexture	_btnStart;
	public UITexture	_texBg;
	
	private Texture		_textureBg;
	private Texture		_textureRabbit;
	private Texture		_textureSheep;
	private Texture		_textureTitle;
	private Texture		_textureCopyright;
	private Texture		_textureHightLight;
	
	private Texture		_textureStartButton;
	
	public	static bool	_buttonStart	= false;
	private bool		_startBtn;
	
	private bool		_fromWWW;
	
	#region Monobehaviour functions
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// The zero-duration black fade is set before any textures are assigned; Start repeats the
		// fade with true and 1.5 seconds once the images are ready.
		CameraFade.StartAlphaFade(
			Color.black,
			false,
			0, 0,		// フェードに掛かる時間
			null );
		
		// These stay hidden until Start has set their textures; the rabbit and sheep come back
		// after one frame, and the button only appears when _buttonStart is set.
		btnStart.SetActiveRecursively( false );
		_texRabbit.gameObject.SetActiveRecursively( false );
		_texSheep.gameObject.SetActiveRecursively( false );
	}
	#endregion
	#region Button functions
	/// <summary>
	/// スタートボタン
	/// </summary>
	private void BtnStart()
	{
		// Start polls this flag in its wait loop.
		_startBtn	= true;
	}
	#endregion
	
	#region Function
	private IEnumerator Start()
	{
		ViewRank.firstRank	= true;
		
		// コピーライト
		_textureCopyright	= Resources.Load( "Texture/Load/cp" ) as Texture;
		_ttCopyRight.mainTexture	= _textureCopyright;
		_ttCopyRight.MakePixelPerfect();
		
		// DL済の要素があるかチェック
		string nameLoad = PlayerPrefs.GetString( "_ViewLoad_", "none" );
		_fromWWW		= false;
		if ( nameLoad != "none" )
		{
			string localPath;
			
			localPath	= Global.localPath + nameLoad + "0.png";			// Texture_0（BGS）のファイル名
			// A Japanese system picks the J-suffixed file, for example prefix "x" gives localPath
			// + "x0J.png" instead of "x0.png".
			if ( Global.systemLanguage == SystemLanguage.Japanese )	{	localPath	= Global.localPath + nameLoad + "0J.png";	}
			WWW www = new WWW( localPath );
			yield return www;
			if ( www.error == null )
			{
				// A texture counts only when it is present and the data is non-empty; otherwise
				// the field stays null and the check below treats the set as failed.
				if( www.texture && www.text.Length > 0 )
				{
					_textureBg	= www.texture;
				}
			}
			
			localPath	= Global.localPath + nameLoad + "1.png";			// Texture_1のファイル名
			if ( Global.systemLanguage == SystemLanguage.Japanese )	{	localPath	= Global.localPath + nameLoad + "1J.png";	}
			www = new WWW( localPath );
			yield return www;
			if ( www.error == null )
			{
				if( www.texture && www.text.Length > 0 )
				{
					_textureRabbit	= www.texture;
				}
			}
			
			localPath	= Global.localPath + nameLoad + "2.png";			// Texture_2のファイル名
			if ( Global.systemLanguage == SystemLanguage.Japanese )	{	localPath	= Global.localPath + nameLoad + "2J.png";	}
			www = new WWW( localPath );
			yield return www;
			if ( www.error == null )
			{
				if( www.texture && www.text.Length > 0 )
				{
					_textureSheep	= www.texture;
				}
			}
			
			localPath	= Global.localPath + nameLoad + "7.png";			// Texture_7のファイル名
			// Only the title image has Taiwan and Thailand variants, and those are chosen by
			// currLang, while Japanese is chosen by systemLanguage.
			if ( Global.systemLanguage == SystemLanguage.Japanese )	{	localPath	= Global.localPath + nameLoad + "7J.png";	}
            else if (Global.currLang == CurrLang.eTaiwan)   { localPath = Global.localPath + nameLoad + "7Ta.png"; }
            else if (Global.currLang == CurrLang.eThailand) { localPath = Global.localPath + nameLoad + "7Th.png"; }
			www = new WWW( localPath );
			yield return www;
			if ( www.error == null )
			{
				if( www.texture && www.text.Length > 0 )
				{
					_textureTitle	= www.texture;
				}
			}
			
			// All four images are needed. If any is missing, the key is reset so later launches
			// skip the lookup, and all four fall back to bundled textures so the set stays
			// consistent.
			if ( _textureBg == null || _textureRabbit == null || _textureSheep == null || _textureTitle == null )
			{
				
				PlayerPrefs.SetString( "_ViewLoad_", "none" );
				_textureBg		= null;
				_textureRabbit	= null;
				_textureSheep	= null;
				_textureTitle	= null;
			}
			else
			{
				// OnDestroy reads this to choose between Destroy and Resources.UnloadAsset.
				_fromWWW	= true;
			}
		}
		
		if ( _textureBg == null )
		{
			_textureBg		= Resources.Load( "Texture/Load/bg" )		as Texture;
		}
		if ( _textureRabbit == null )
		{
			_textureRabbit	= Resources.Load( "Texture/Load/rabbit" )	as Texture;
		}
		if ( _textureSheep == null )
		{
			_textureSheep	= Resources.Load( "Texture/Load/sheep1" )	as Texture;
		}
		if ( _textureTitle == null )
		{
			if ( Global.systemLanguage == SystemLanguage.Japanese )
			{
				_textureTitle	= Resources.Load( "Texture/Load/title_j" )	as Texture;
			}
			else
			{
				_textureTitle	= Resources.Load( "Texture/Load/title_e" )	as Texture;
			}
		}
		
		// テクスチャ差し替え
		_texBg.material				= null;
		_texBg.mainTexture			= _textureBg;
		
		_texRabbit.mainTexture		= _textureRabbit;	_texRabbit.MakePixelPerfect();
		_texSheep.mainTexture		= _textureSheep;	_texSheep.MakePixelPerfect();
		_title.material				= null;
		_title.mainTexture			= _textureTitle;
		_title.mainTexture.wrapMode	= TextureWrapMode.Repeat;
		_title.MakePixelPerfect();

		_btnStart.material			= null;
		// The start button image follows currLang, not systemLanguage as the title does.
		if ( Global.currLang == CurrLang.eJapan )
		{
			_textureStartButton		= Resources.Load( "Texture/Load/btnLoadStart_j" ) as Texture;
		}
		else
		{
			_textureStartButton		= Resources.Load( "Texture/Load/btnLoadStart_e" ) as Texture;
		}
		_title.mainTexture			= _textureTitle;
		_btnStart.mainTexture		= _textureStartButton;
		_title.MakePixelPerfect();
		_btnStart.MakePixelPerfect();
		
		yield return null;
		
		_texRabbit.gameObject.SetActiveRecursively( true );
		_texSheep.gameObject.SetActiveRecursively( true );
		// フェード
		CameraFade.StartAlphaFade(
			Color.black,
			true,
			1.5f, 0,		// フェードに掛かる時間
			null );
		
		yield return null;
		yield return new WaitForSeconds( 0.35f );
		
		// BGM SE無効
		if ( !Global.instanse._soundEffect )
		{
			// The clip still plays at zero volume, so the wait below keeps the same timing when
			// sound is off.
			audio.volume	= 0;
		}
		audio.Play();
		
		// アニメーション終了待ち
		while ( true )
		{
			if ( !audio.isPlaying )   {	break;	}
			yield return null;
		}
		
		yield return new WaitForSeconds( 0.5f );
		
		// スタート押下待ち
		if ( _buttonStart )
		{
			btnStart.SetActiveRecursively( true );		// スタートボタンを有効に
			
			while ( true )
			{
				if ( _startBtn )   {	break;	}
				yield return null;
			}
			
			yield return new WaitForSeconds( 0.5f );
			
			btnStart.SetActiveRecursively( false );
		}
		
		float	takeTime	= 0;
		
		// This state drives the Update label; the loop below has no timeout and waits until
		// DataManager exists and reports its info loaded.
		DataManager._state	= DataLoadState.eHSPLogin;
		
		while ( true )
		{
			if ( DataManager._instance != null && DataManager._instance._isDataManagerInfoLoaded )   { break; }
			// takeTime starts counting here, so the time spent on audio and the start button is
			// not included.
			takeTime	+= Global._deltaTime;
			
			yield return null;
		}
		
		yield return null;
		
		GC.Collect();
		
		yield return null;
		
		// BANチェック
		if ( Global._baccount > 0 )
		{
			// A positive value shows the abuse popup and no scene is loaded, so the coroutine ends
			// here.
			CommandManager.instanse.OpenPopupAbuseError( EString.eMessageBoxAbuse );
		}
		else
		{
			AsyncOperation		async	= null;
						
			// Level 1 with zero experience is treated as a new player, who goes to Prologue.
			if ( Global._level == 1 && Global._userExp == 0 )
			{
				async	= Application.LoadLevelAsync("Prologue");
			}
			else
			{
				async	= Application.LoadLevelAsync("Menu");
			}
			
			while ( !async.isDone )
			{
				takeTime	+= Global._deltaTime;
				yield return null;
			}
			
			
			
			// This keeps loading on screen for at least 2.5 seconds, for example takeTime 1.0 adds
			// a 1.5-second wait, and 2.5 or more adds none.
			if ( takeTime < 2.5f )
			{
				yield return new WaitForSeconds( 2.5f - takeTime );
			}
			
			// フェード
			CameraFade.StartAlphaFade(
			Color.black,
			true,
			1.5f, 0,		// フェードに掛かる時間
			null );
		}
		
	}
	
	/// <summary>
	/// ローディングテキスト
	/// </summary>
	private void Update()
	{
		if ( DataManager._state == DataLoadState.eNone )
		{
			textLoading.text	= string.Empty;
			return;
		}
		
		
		string	load	= string.Empty;
		
		if ( DataManager._state == DataLoadState.eHSPLogin )
		{
			load	= "INITIALIZING";
		}
		else
		if ( DataManager._state == DataLoadState.eUpdataData )
		{
			load	= "UPDATING";
		}
		else
		if ( DataManager._state == DataLoadState.eHSPFriendsData )
		{
			load	= "LOADING FRIENDS";
		}
		else
		if ( DataManager._state == DataLoadState.eHSPScoreData )
		{
			load	= "LOADING RANKINGS";
		}
		else
		{
			// Every state not listed above shows the user-info text.
			load	= "LOADING USERINFO";
		}
		
		// PingPong moves between 0 and 3 and back, so there are 0 to 3 dots, for example Time.time
		// 0.4 gives 2.0, which is two dots.
		int	dotCnt	= Mathf.RoundToInt( Mathf.PingPong( Time.time * 5, 3f ) );
		for ( int i = 0 ; i < dotCnt ; i ++ )	{	load	+= '.';	}
		
		textLoading.text = load;
	}
	
	
	#region 未使用
	private void ObjAniEnd()
	{
	}
	
	private void EndAnimation()
	{
	}
	#endregion
	
	#region 独自 function
	private void OnDestroy()
	{
		if ( _fromWWW )
		{
			Destroy( _textureRabbit );
			Destroy( _textureSheep );
			Destroy( _textureBg );
		}
		else
		{
			Resources.UnloadAsset( _textureRabbit );
			Resources.UnloadAsset( _textureSheep );
			Resources.UnloadAsset( _textureBg );
		}
		
		Resources.UnloadAsset( _textureCopyright );
		Resources.UnloadAsset( _textureHightLight );
	}
	#endregion
	#endregion
}
