/*
 * Shows a popup announcing a newly met monster, chosen by _index, and lets the player post it to
 * the LINE timeline. Start loads the monster's picture and localized name, then reveals the "new"
 * badge with a sound 1.5 s later. BtnShare sends a guest to login; otherwise it opens a confirm
 * message whose Yes calls PopupSendYes by name. PopupSendYes builds the post and passes this popup
 * as the callback, so OnLineTimelineActivityRegistered completes the flow, reports the outcome and
 * hides the loading indicator shown at send time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupMonsterNew : PopupBase , HSPLine.HSPRegisterLineTimelineActivityCB
{

    /// <summary>
    /// Assigned in Awake and nulled in OnDestroy, so it refers to the live popup only while one
    /// exists.
    /// </summary>
    public static PopupMonsterNew instance = null ; 

    private void Awake()
    {
		instance = this ;
	}

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine. _index must already be set by the creator
	/// before this first frame, because it selects both the texture and the name.
	/// </summary>
	private IEnumerator Start()
    {
        _bg1 = Resources.Load("Texture/Public/MonsterBg") as Texture ;
        _bg2 = Resources.Load("Texture/Public/bossNew") as Texture ;
        transform.localPosition = new Vector3(0f, 0f, 200f);

        PopupBaseStart(false);

        // Only Japanese swaps in Japanese fonts and button sprites; other languages keep the
        // prefab defaults.
        if (Global.systemLanguage == SystemLanguage.Japanese)
        {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "モンスター";
            _title.SpacingX = -5;
            _title.transform.localPosition = new Vector3(-20f, 236f, -2f);

            _name.font = Global.instanse._shadowFont_j;

            _close.spriteName = "close_j";
            _share.spriteName = "share_j";

            _close.MakePixelPerfect();
            _share.MakePixelPerfect();
        }

		// アクティベーター音再生
		if ( Global.instanse._soundEffect ){
			audio.Play() ;
		}

        // Asset names are one-based and zero-padded to three digits, so _index 4 gives "005".
        string indexString = string.Format( "{0:D3}" , _index + 1 ) ;
        _description.Text =  Global.instanse.GetString(EString.eMessageBox_NewMonster);
        _texture.mainTexture = Resources.Load("Texture/Boss/" + indexString) as Texture;
    
        // Monster names are consecutive EString values starting at eMonsterText, offset by _index.
        _name.text = Global.instanse.GetString( ( EString )( EString.eMonsterText + _index ) );
        
        Global._gemCount++ ;
        yield return null ;

        // The badge is hidden one frame in, then shown together with _audioNew after the 1.5 s
        // wait.
        _textureNew.gameObject.SetActiveRecursively( false ) ;
        yield return new WaitForSeconds( 1.5f ) ;

		Global.AudioPlay( _audioNew ) ;
		_textureNew.gameObject.SetActiveRecursively( true ) ;
    }

    private void BtnShare()
    {
		if ( DataManager._instance._isGuestLogin ){
			TopUIManager.instance.OpenLoginLine() ;
		}else{
	        // Yes is wired by method name through receiveObj and functionYes. With _autoYesDestroy
	        // false the message stays open until PopupSendYes closes it with ActionEnd.
	        _popup = TopUIManager.instance.OpenPopupMessage("INFO" , Global.instanse.GetString( EString.eTimeLine_Send ) , BoxType.eImageText_OK , "Happy" , false , false);
	        _popup._autoYesDestroy = false;
	        _popup.receiveObj = gameObject;
	        _popup.functionYes = "PopupSendYes";
		}
    }

    private void PopupSendYes()
    {
		DataManager._instance.ShowLoading( 1f ) ;
		
        List<long> to_list = new List<long>() ;

        Dictionary<string, string> params_ = new Dictionary<string, string>();
        
        string nakami = Global.instanse.GetString( EString.eTimeLine_Boss ) ;
        // "[0]" becomes the one-based monster number and "[1]" its localized name.
        nakami = nakami.Replace( "[0]" , ( _index+1 ).ToString() ) ;
		nakami = nakami.Replace( "[1]" , Global.instanse.GetString( EString.eMonsterText + _index ) ) ;
        params_.Add("object", nakami);


        string imageurl = Global.timeLineAddress + "Pokopang_"+string.Format( "{0:D3}" , _index+1 )+".png" ;
        // Passing this makes the popup the callback target, so the outcome arrives in
        // OnLineTimelineActivityRegistered.
        HSPLine.RegisterLineTimelineActivity( 7000066 /*モンスター*/ , to_list, params_,
        										Global.instanse.GetString( EString.eLineTitle ), // タイトル
        										Global.instanse.GetString( EString.eLineText ), // 本文
										        Global.instanse.GetString( EString.eLineSubText ), // サブタイトル
        										"" , 
										        "" ,
										        "" ,
										        "" ,
										        imageurl , 
										        200 ,
        										200 ,
        										this);
        _popup.ActionEnd() ;
    }


    public void OnLineTimelineActivityRegistered(HSPResult result)
    {
        if( result.IsSuccess() )
        {
        	TopUIManager.instance.OpenPopupMessage("INFO" , Global.instanse.GetString( EString.eTimeLine_SendSuccess ) , BoxType.eImageText_OK , "Ok" , false , false) ;
            // On success the share control's collider two parents up is disabled and its sprites
            // greyed, so this popup cannot post the same monster again.
            _btnShare.cachedTransform.parent.parent.collider.enabled = false ;
			_share.color = new Color( 0.8f , 0.8f , 0.8f ) ;
			_btnShare.color = new Color( 0.8f , 0.8f , 0.8f ) ;
        }
        else
        {
        	TopUIManager.instance.OpenPopupMessage("INFO" , Global.instanse.GetString( EString.eTimeLine_SendFail ) , BoxType.eImageText_OK , "Error" , false , false) ;
        }
        
        // Runs on success and failure alike, closing the loading indicator opened in PopupSendYes.
        DataManager._instance.HideLoading() ;
    }




    private void BtnClose()
    {
		PopupResult.instanse._waitNewBossPopup = false ;
        PopupBaseDestroy( false);
    }

    public UISysFontLabel _description;

    public UITexture _texture;
    public UITexture _textureNew;

    /// <summary>
    /// Not serialized: it is set from code after the popup is created, and offsets both the asset
    /// names and the EString lookups.
    /// </summary>
    [System.NonSerialized]
    public int _index;

    public AudioClip _audioNew ;

    public UILabel _title;
    public UILabel _name;

    public UITexture _textureBg;

    private Texture _bg1;
    private Texture _bg2;

    public UISprite _share ;
    public UISprite _close;
    public UISlicedSprite _btnShare;
    private PopupMessage _popup;

    
    private void OnDestroy()
    {
        // Releases the two background textures loaded in Start.
        Resources.UnloadAsset(_bg1);
        Resources.UnloadAsset(_bg2);

        instance = null;
    }

}
