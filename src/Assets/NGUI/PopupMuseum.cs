/*
 * Drives the story-book screen: a horizontally dragged row of MuseumItem pages built from
 * Global._storyBookData, with page and mission gauges, a countdown and Close, Help and Skip
 * buttons. Start locks the buttons and the drag panel, then CoStart waits for the current page to
 * finish loading, may show help, and, if the mission counter has reached the current piece's
 * target, sends mpcfinish.php and waits for both the server reply and the player's OK before
 * advancing the global piece state. FleshState renders the panel either from global progress or
 * from whichever page the center-on-child snaps to, as detected in Update. Skip buys the current
 * piece with gems through mpcskip.php, and FullComplete moves on to the next page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupMuseum : PopupBase
{

	/// <summary>
	/// Assigned in Awake and nulled in OnDestroy.
	/// </summary>
	public static PopupMuseum _instance ;
	
	/// <summary>
	/// When BGM is on, the main UI's music is stopped while this screen plays its own; OnDestroy
	/// restarts it.
	/// </summary>
	private void Awake()
	{
		_instance = this;

        // BGM
        if (Global.instanse._soundBgm)
        {
			if( M_UIManager._instance != null ){
	            M_UIManager._instance.audio.Stop();
			}
			base.audio.Play( 1 ) ;
        }
    }

    public UISysFontLabel _mission;
	public UIGrid _grid ;
	public UIDraggablePanel _dragPanel ;
	public UICenterOnChild _centerOnChild ;
	public UIButtonPoko _closeButton ;
	public UIButtonPoko _skipButton ;
	public UIButtonPoko _helpButton ;
	public UISprite _helpSprite;
	public UISprite _skipText;
	public UILabel _textPiece;
	public UISlicedSprite _gaugePiece ;
	public UISlicedSprite _gaugeMission ;
	public UISysFontLabel _textTime ;
	public MuseumItem _objItem ;
	public GameObject _comingSoonItem ;
	public UISysFontLabel _textInfo ;
	
	/// <summary>
	/// CoStart shows the museum help once after loading when this is set, then clears it.
	/// </summary>
	[System.NonSerialized]
	public bool show_Help;
	
	/// <summary>
	/// Filled in page order by ActionLoad, so a list position equals the item's _index.
	/// </summary>
	private List<MuseumItem> pageList = new List<MuseumItem>() ;
	/// <summary>
	/// The item for the current story-book page, clamped to the last page; it stays null until
	/// ActionLoad runs.
	/// </summary>
	private MuseumItem nowPage ;
	/// <summary>
	/// The last object reported by the center-on-child, used by Update to detect a change.
	/// </summary>
	private GameObject centerPage ;
	
	public GameObject _uiRoot ;
	
	public UISprite _sale ;
	
    void Start () {
        transform.localPosition = new Vector3(0f, 0f, 800f);

		PopupBaseStart( true ) ;

        // A zero scale blocks dragging until CoStart sets Vector3.right, which permits horizontal
        // movement only.
        _dragPanel.scale = Vector3.zero;
		
		// All three buttons stay disabled and greyed until CoStart has finished any pending
		// mission reward.
		_skipButton.collider.enabled = false ;
		_skipButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

		_closeButton.collider.enabled = false ;
		_closeButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

		_helpButton.collider.enabled = false ;
		_helpButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;
		
		// セール
		CheckSaleImage() ;

		// leftTime is seeded here so the countdown draws at once; after that, Update redraws only
		// when the remaining seconds change.
		leftTime = Global.LeftTime( Global._storyBookTime ) ;
		FleshTime() ;

		FleshState() ;

		StartCoroutine(CoStart()	) ;
	}
	
	private void PopupContinueYes()
	{
		
	}

	private void PopupContinueClose()
	{
		
	}

	private IEnumerator CoStart()
	{
		// Polls every frame until nowPage exists and reports that its load has finished.
		while( true )
		{
			if( nowPage != null && nowPage._endLoad )
			{
				break ;// ロード待ち
			}
			yield return null ;
		}
		
		if( show_Help )
		{
			yield return new WaitForSeconds(1f) ;
			show_Help = false ;
			PopupHelp help = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>() ;
			help._textData = EString.eHelp_Museum ;
			help._imageData = "Texture/helpMuseum"	;
		}
		
		// The page index is clamped so that a finished book, whose page index is past the end,
		// still reads the last page. The piece index in Global is one-based, with 0 (not started)
		// mapped to the first piece; for example, piece 3 reads page._piece[2].
		XML_Page page = Global._storyBookData._pages[ Mathf.Clamp( Global._storyBookPage , 0 ,  Global._storyBookData._pages.Length -1 ) ] ;
        XML_Piece piece = page._piece[ Mathf.Max( Global._storyBookPiece-1 , 0 ) ] ;

        missionCommand = false ;
        missionPopup = false ;

		// ピースが0の時はカウントされない
		if( Global._storyBookPiece>0 && Global._storyBookPiece >= page._piece.Length )
		{
			// ページお終い
            if (nowPage != null)
			{
				// A piece number at or past the piece count means every mission on the page is
				// done, so the page plays its all-cleared step.
				nowPage.SuccessAllMission() ;
            }
		}
		// 期限切れじゃなかったら
		else if( Global.LeftTime( Global._storyBookTime ) > 0 || Global._storyBookPiece <= 0 )
		{
	        // ミッションカウンタ
	        if (Global._storyBookProgress >= piece._count && Global._storyBookPiece > 0)
	        {
	            // 解放まだだったら
				string data = string.Empty ;

	            // The payload is a comma, the next piece number, 0 and the reward count: piece 2
	            // with reward 5 gives ",3,0,5".
	            data += "," + ( Global._storyBookPiece + 1 );
	            data += ",0" ;
                data += "," + piece._rewardCount; // 報酬

                // The reply goes to CommandDelegate_Piece, and the loop below exits only once that
                // callback has seen result 1.
                CommandManager.instanse.AddCommend("mpcfinish.php", data, new CommandDelegate(this.CommandDelegate_Piece ), true );
                
                while( true )
                {
                	if( missionCommand == true )
                	{
	                	break ;
                	}
                	yield return null ;
                }

                // Local state follows the server only after confirmation: the reward is added, the
                // piece advances and the counter resets.
                Global._allCherryCount += piece._rewardCount ;
                Global._storyBookPiece++;
                Global._storyBookProgress = 0;

				AudioClip _clearEX = Resources.Load( "Audio/fanfare_S" ) as AudioClip ;
				Global.AudioPlay( _clearEX ) ;

	        	string meggageStr = string.Empty ;
                
				// After the increment, reaching the piece count means the finished piece was the
				// last, so the plain success text is shown. Otherwise the next mission's text is
				// appended, and Max(piece-1,0) now points at the new piece.
				if( Global._storyBookPiece >= page._piece.Length )
				{
					meggageStr = Global.instanse.GetString( EString.eSBMessageBox_MissionSuccess ) ;
                    meggageStr = meggageStr.Replace( "[0]" , piece._rewardCount.ToString() ) ;
                }
                else
                {
					meggageStr = Global.instanse.GetString( EString.eSBMessageBox_MissionSuccessNext ) ;
                    meggageStr = meggageStr.Replace( "[0]" , piece._rewardCount.ToString() ) ;
					// Mission texts are EString values offset from eSB_Mystery by the piece's
					// _type. "[0]" becomes progress/target, which reads "0/target" here because
					// progress was just reset.
					string missionStr = Global.instanse.GetString( ( EString )( EString.eSB_Mystery + page._piece[Mathf.Max( Global._storyBookPiece-1 , 0 ) ]._type ) ) ;
					missionStr = missionStr.Replace( "[0]" , Global._storyBookProgress+"/"+page._piece[Mathf.Max( Global._storyBookPiece-1 , 0 ) ]._count ) ;
					meggageStr = meggageStr + "\n" + missionStr ;
                }

                // OK calls BtnMissionComplete by name. The close button is destroyed, so the
                // message can end only through OK, which sets missionPopup.
                PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO" , meggageStr , BoxType.eImageText_OK , "Success" , false , false) ;
                popup.receiveObj = gameObject;
                popup.functionYes = "BtnMissionComplete";
                popup._audioSkip = true ;
                Destroy( popup._btnClose.gameObject ) ;
                
                // The one-frame wait lets the popup settle before the particle is placed 0.3 units
                // in front of it in z.
                yield return null ;

                GameObject _prefab = Resources.Load( "Prefab/Particle CherryOne" ) as GameObject ;

                GameObject particle = Instantiate(_prefab) as GameObject;
                particle.transform.position = new Vector3( 0f , 2.5f , popup.transform.position.z - 0.3f );

                while( true )
                {
                	if( missionPopup == true )
                	{
	                	break ;
                	}
                	yield return null ;
                }
				
				Destroy( particle ) ;
                yield return new WaitForSeconds(1f);
                
                // After the 1 s pause the page shows the newly earned piece image, and the panel
                // redraws for the new piece.
                nowPage.AddTexture(  ) ;
				FleshState() ;
	        }
        }
		
		_dragPanel.scale = Vector3.right;

		// Close and Help are re-enabled only while the page still has pieces left; Skip also
		// requires nowPage to be in ePlay.
		if( Global._storyBookPiece < page._piece.Length )
		{
			_closeButton.collider.enabled = true ;
			_closeButton.color = Color.white ;

			_helpButton.collider.enabled = true ;
			_helpButton.color = Color.white ;

			if( nowPage._state == MuseumItem.StoryBookState.ePlay )
			{
				_skipButton.collider.enabled = true ;
				_skipButton.color = Color.white ;
			}
		}
	
		yield return null ;
	}

	/// <summary>
	/// Command-queue callback; only result 1 counts as success and releases CoStart's wait.
	/// </summary>
	private IEnumerator CommandDelegate_Piece( int in_result, string in_data )
	{
		if( in_result == 1 )
		{
			missionCommand = true ;
		}
		
		yield return null ;
	}

	private IEnumerator CommandDelegate_Page( int in_result, string in_data )
	{
		if( in_result == 1 )
		{
			missionCommand = true ;
		}
	
		yield return null ;
	}

    
    private bool missionCommand ;
    
    /// <summary>
    /// OK handler of the mission-complete message; it releases CoStart's second wait.
    /// </summary>
    private void BtnMissionComplete()
    {
		missionPopup = true ;
    }

    private bool missionPopup ;

	void Update () {
		// The countdown runs only while a deadline is set and a piece is under way.
		if( Global._storyBookTime > 0 && Global._storyBookPiece > 0 )
		{
			int left = Global.LeftTime( Global._storyBookTime ) ;
			if( leftTime != left ){
				leftTime = left ;
				FleshTime() ;
			}
		}
		
		// Re-renders the panel for the page the drag has snapped to, once per change.
		if( _centerOnChild.centeredObject != null && _centerOnChild.centeredObject != centerPage )
		{
			centerPage = _centerOnChild.centeredObject ;
			FleshState( centerPage.GetComponent<MuseumItem>() );
		}	
    }
    
	private int leftTime = -1 ; 
    
    /// <summary>
    /// Splits seconds into days, hours, minutes and seconds. For example, 90061 gives 1, 1, 1, 1,
    /// printed as "1D 01H 01M 01S LEFT" outside Japanese; in Japanese the hours are not padded.
    /// </summary>
    public static string GetLeftTime( int in_leftTime , bool skip_left = false )
    {
		int day = in_leftTime / (60*60*24) ;
        int hour = in_leftTime / (60*60) % 24 ;
        int minute = in_leftTime / 60 % 60 ;
        int second = in_leftTime % 60 ;

		// Whatever the input, every field becomes zero when no piece is under way or the global
		// deadline has passed.
		if( Global._storyBookPiece == 0 || Global.LeftTime( Global._storyBookTime ) < 0 ){
			day = 0 ;
			hour = 0 ;
			minute = 0 ;
			second = 0 ;
		}
		
        string str = string.Empty;
        if (Global.systemLanguage == SystemLanguage.Japanese)
        {
        	if( skip_left == false ){
				str += "のこり" ;
			}
			str = str + day + "日" ;
			str = str + hour.ToString() + "時間" ;
			str = str + string.Format("{0:D2}", minute) + "分" ;
			str = str + string.Format("{0:D2}", second) + "秒"  ;
		}else{
			str = str + day + "D ";
			str = str + string.Format("{0:D2}", hour) + "H ";
			str = str + string.Format("{0:D2}", minute) + "M ";
			str = str + string.Format("{0:D2}", second) + "S ";
			if( skip_left == false ){
				str += "LEFT";
			}
        }
        return str;
    }

    private void FleshTime()
    {
        _textTime.Text = GetLeftTime( leftTime ) ;
    }

	/// <summary>
	/// With no item, renders from global progress: a finished book, or a player level below the
	/// page's level, shows the text panel instead of the mission UI, and otherwise the gauges and
	/// mission text are updated. With an item, renders according to that page's state.
	/// </summary>
	public void FleshState( MuseumItem in_item = null )
	{
		XML_Page page = Global._storyBookData._pages[ Mathf.Clamp( Global._storyBookPage , 0 ,  Global._storyBookData._pages.Length -1 ) ] ;
        XML_Piece piece = page._piece[ Mathf.Max( Global._storyBookPiece-1 , 0 ) ] ;
        
        if( in_item == null )
        {
			// A page index past the last page means the whole book is done. The help button turns
			// into zoom, and the last page's story is shown in the language picked by
			// Global.currLang.
			if( Global._storyBookPage >= Global._storyBookData._pages.Length )
			{
				_helpSprite.spriteName = "btnZoom" ;
				_helpButton.functionName = "BtnZoom" ;

				_textInfo.active = true ;
				if( Global.currLang == CurrLang.eJapan )
				{				
					_textInfo.Text = page._storyL;
				}
				else if( Global.currLang == CurrLang.eTaiwan )
				{				
					_textInfo.Text = page._storyTa;
				}
				else if( Global.currLang == CurrLang.eThailand )
				{				
					_textInfo.Text = page._storyTh;
				}
				else if( Global.currLang == CurrLang.eIndonesian )
				{
					_textInfo.Text = page._storyIn;
				}
				else
				{
					_textInfo.Text = page._story;
				}
				// Hiding _uiRoot hides the mission UI so that only the info text remains.
				_uiRoot.SetActiveRecursively( false );
				CheckSaleImage();
			}
			else if( Global._level < page._level )
			{
				string meggageStr = Global.instanse.GetString( EString.eSBMessage_LowLevel ) ;
                meggageStr = meggageStr.Replace( "[0]" , page._level.ToString() ) ;
				_textInfo.Text = meggageStr;
				_textInfo.active = true;
				_uiRoot.SetActiveRecursively( false );
				CheckSaleImage();
			}
			else
			{
				if( Global._storyBookPiece == 0 )
				{
					// Piece 0 means not started, so the page gauge is empty.
					_gaugePiece.cachedTransform.localScale = new Vector3( 0f, 35f, 1f) ;
				}else{
					// Completed pieces divided by the page's piece count minus one, times 191:
					// piece 3 of 5 gives 2/4, a width of 95.5 and the label "2/4".
					float lengthGauge_p = (float)Mathf.Max( Global._storyBookPiece-1 , 0 ) / (float)(page._piece.Length -1);
					_gaugePiece.cachedTransform.localScale = new Vector3(lengthGauge_p * 191f, 35f, 1f);
				}
				_textPiece.text = Mathf.Max( Global._storyBookPiece-1 , 0 ) + "/" + (page._piece.Length -1) ;
				
				// Progress divided by target, clamped to 0..1, times 396.2: 3 of 10 gives a width
				// of 118.86.
				float lengthGauge = (float)Global._storyBookProgress / (float)piece._count;
				lengthGauge = Mathf.Clamp01( lengthGauge );
	            _gaugeMission.cachedTransform.localScale = new Vector3(lengthGauge * 396.2f, 48f, 1f);

				string stateStr = Global.instanse.GetString( ( EString )( EString.eSB_Mystery + piece._type) );
				stateStr = stateStr.Replace( "[0]" , Global._storyBookProgress+"/"+piece._count ) ;
				_mission.Text = stateStr ; 
			}			
		}
		else if( in_item._state == MuseumItem.StoryBookState.eClear )
		{
			// A cleared page gets the same story-text view as a finished book, but read from the
			// given item.
			_helpSprite.spriteName = "btnZoom" ;
			_helpButton.functionName = "BtnZoom" ;
			
			_textInfo.active = true;
			if( Global.currLang == CurrLang.eJapan )
			{				
				_textInfo.Text = in_item._page._storyL;
			}
			else if( Global.currLang == CurrLang.eTaiwan )
			{				
				_textInfo.Text = in_item._page._storyTa;
			}
			else if( Global.currLang == CurrLang.eThailand )
			{				
				_textInfo.Text = in_item._page._storyTh;
			}
			else if( Global.currLang == CurrLang.eIndonesian )
			{
				_textInfo.Text = in_item._page._storyIn;
			}
			else
			{
				_textInfo.Text = in_item._page._story;
			}
			_uiRoot.SetActiveRecursively( false );
			CheckSaleImage();
		}
		else if( in_item._state == MuseumItem.StoryBookState.ePlay )
		{
			// ePlay is the only item state that enables Skip here.
			_skipButton.collider.enabled = true;
			_skipButton.color = Color.white;

			_helpSprite.spriteName = "btnHelp" ;
			_helpButton.functionName = "BtnHelp" ;

			_textInfo.active = false;
			_uiRoot.SetActiveRecursively( true );
			CheckSaleImage();
		}
		else if( in_item._state == MuseumItem.StoryBookState.eFail )
		{
			_skipButton.collider.enabled = false;
			_skipButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

			_helpSprite.spriteName = "btnHelp" ;
			_helpButton.functionName = "BtnHelp" ;

			_textInfo.active = false;
			_uiRoot.SetActiveRecursively( true );
			CheckSaleImage();
		}
		else if( in_item._state == MuseumItem.StoryBookState.eStop)
		{
			_skipButton.collider.enabled = false;
			_skipButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

			_helpSprite.spriteName = "btnHelp" ;
			_helpButton.functionName = "BtnHelp" ;

			_textInfo.active = false;
			_uiRoot.SetActiveRecursively( true );
			CheckSaleImage();
		}
		else if( in_item._state == MuseumItem.StoryBookState.eWaitLock )
		{
			_helpSprite.spriteName = "btnHelp" ;
			_helpButton.functionName = "BtnHelp" ;

			_skipButton.collider.enabled = false;
			_skipButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

			_textInfo.active = true;
			
			// Tells the player the level that the item's page requires.
			string meggageStr = Global.instanse.GetString( EString.eSBMessage_LowLevel ) ;
            meggageStr = meggageStr.Replace( "[0]" , in_item._page._level.ToString() ) ;
			_textInfo.Text = meggageStr;
			
			_uiRoot.SetActiveRecursively( false );
			CheckSaleImage();
		}
		else if( in_item._state == MuseumItem.StoryBookState.eComingSoon )
		{
			_helpSprite.spriteName = "btnHelp" ;
			_helpButton.functionName = "BtnHelp" ;

			_skipButton.collider.enabled = false;
			_skipButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

			_textInfo.active = true;
			_textInfo.Text = Global.instanse.GetString( EString.eSBMessage_CommingSoon) ;
			_uiRoot.SetActiveRecursively( false );
			CheckSaleImage();
		}
	}

    /// <summary>
    /// Builds one MuseumItem per page, spaced by cellWidth relative to the start page so that page
    /// sits at x 0. For example, with start page 2, page 0 sits at -2 cellWidth. The start index is
    /// clamped to the last page, and a coming-soon item follows one cell after the last page.
    /// </summary>
    private void ActionLoad()
    {
		int startIndex = Global._storyBookPage;
		if( Global._storyBookPage >= Global._storyBookData._pages.Length ){
			startIndex = Global._storyBookData._pages.Length-1 ;
		}
    	
        for (int n = 0; n < Global._storyBookData._pages.Length; ++n)
        {
            GameObject test = NGUITools.AddChild( _grid.gameObject , _objItem.gameObject );
            MuseumItem item = test.GetComponent<MuseumItem>();
            item._page = Global._storyBookData._pages[ n ];
            item._index = n ;
            item.transform.localPosition = new Vector3( _grid.cellWidth*(n-startIndex) , 35 , 0 );
			
			if( startIndex == n ){
				nowPage = item ;
			}
			pageList.Add( item ) ;
        }
        
        GameObject comingSoon = NGUITools.AddChild( _grid.gameObject , _comingSoonItem );
        comingSoon.transform.localPosition = new Vector3( _grid.cellWidth * (Global._storyBookData._pages.Length - startIndex) , 35 , 0 );
    }
    
    /// <summary>
    /// Restarts the main UI music that Awake stopped.
    /// </summary>
    private void OnDestroy()
    {
        if (Global.instanse._soundBgm && M_UIManager._instance != null )
        {
            M_UIManager._instance.audio.Play();
        }
		_instance = null ;
    }
	
	private void BtnArrowL()
    {
        // Nudges the panel a little, then Recenter snaps it 0.2 s later.
        _dragPanel.Scroll( 60 * Time.smoothDeltaTime );
        Invoke("Recenter" , 0.2f ) ;
    }

    private void BtnArrowR()
    {
        _dragPanel.Scroll( -60 * Time.smoothDeltaTime);
        Invoke("Recenter" , 0.2f ) ;
    }

    private void Recenter()
    {
        _centerOnChild.Recenter();
    }

	private void BtnClose()
	{
		PopupBaseDestroy( false );
	}
	
	private void BtnHelp()
	{
		PopupHelp help = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>() ;
		help._textData = EString.eHelp_Museum ;
		help._imageData = "Texture/helpMuseum"	;
	}
	
	private void BtnZoom()
	{
		TopUIManager.instance.OpenPopupStory( _textInfo.Text ) ;
	}

	private PopupMessage _popupContinue ;
	
	
	private PopupMessage _popupSkip ;

	private void BtnSkip()
	{
		// A buy-style confirm that shows the current cost. Yes calls PopupSkipMission, and
		// _autoYesDestroy false keeps the message open until the command returns or gems run
		// short.
		_popupSkip = TopUIManager.instance.OpenPopupMessage("INFO" , Global.instanse.GetString( EString.eSBMessageBox_ImmediateCommit ) , BoxType.eImageText_Buy , "Happy" , false , false ) ;
        _popupSkip.receiveObj = gameObject;
        _popupSkip.functionYes = "PopupSkipMission";
        _popupSkip._autoYesDestroy = false ;
        _popupSkip._textPrice.text = Global._imCompleteCost.ToString() ;
	}
	
	private void PopupSkipMission()
	{
        // The gem check is local; gems are deducted only in CommandDelegate_Skip after a result of
        // 1.
        if (Global._gemCount >= Global._imCompleteCost)
        {
			string data = string.Empty ;

            // The payload is the cost, the next piece, 0, then J0 on iPhone or J1 elsewhere: cost
            // 10 at piece 2 on Android gives ",10,3,0,J1".
            data += "," + Global._imCompleteCost;
            data += "," + ( Global._storyBookPiece + 1 );
            data += ",0" ;

			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
		        data += ",J0" ;
			}else{
		        data += ",J1" ;
			}
			
            CommandManager.instanse.AddCommend("mpcskip.php", data, new CommandDelegate(this.CommandDelegate_Skip ), true );
        }
        else
        {
            TopUIManager.instance.OpenGemEmpty() ;
            _popupSkip.ActionEnd() ;
        }
	}

    
	
	private void PageAddTexture()
	{
		nowPage.AddTexture() ;
		FleshState() ;
	}
	
	/// <summary>
	/// Closes the confirm whatever the result. On 1 it deducts gems, advances the piece and resets
	/// progress. If that was the last piece, Close and Help are locked again until FullComplete
	/// re-enables them, and after 0.6 s PageAddTexture adds the piece image and redraws.
	/// </summary>
	private IEnumerator CommandDelegate_Skip( int in_result, string in_data )
	{
		_popupSkip.ActionEnd() ;
		if (in_result == 1)
        {
            
			_skipButton.collider.enabled = false ;
			_skipButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;


			Global._gemCount -= Global._imCompleteCost;
			
			Global._storyBookProgress = 0 ;
			Global._storyBookPiece++ ;

			if( Global._storyBookPiece >= nowPage._page._piece.Length )
			{
				_closeButton.collider.enabled = false ;
				_closeButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;

				_helpButton.collider.enabled = false ;
				_helpButton.color = new Color( 0.7f , 0.7f , 0.7f ) ;
			}

			Invoke("PageAddTexture" , 0.6f ) ;
        }
        yield return null;
	}

	/// <summary>
	/// Marks the current page cleared, resets the piece, progress and deadline, then redraws both
	/// the global view and the cleared page's view.
	/// </summary>
	public void FullComplete()
	{
		nowPage._state = MuseumItem.StoryBookState.eClear ;
        Global._storyBookPage++;
        Global._storyBookPiece = 0;
        Global._storyBookProgress = 0;
        Global._storyBookTime = 0;

        FleshState() ;
        FleshState( nowPage ) ;
        FleshTime() ;
		
		_closeButton.collider.enabled = true ;
		_closeButton.color = Color.white ;

		_helpButton.collider.enabled = true ;
		_helpButton.color = Color.white ;
		
        for(int n=0; n<pageList.Count; n++)
        {
        	// The next page becomes eStop only if the player's level meets its requirement.
        	if(  pageList[ n ]._index == Global._storyBookPage && pageList[ n ]._page._level <= Global._level )
        	{
        		pageList[ n ]._state = MuseumItem.StoryBookState.eStop ;
        		pageList[ n ].StateReflesh() ;
        	}
        }

        for(int n=0; n<pageList.Count; n++)
        {
        	// nowPage moves to the next list entry; if it is already the last entry, it stays.
        	if(  pageList[ n ] == nowPage && n < pageList.Count-1 )
        	{
        		nowPage = pageList[n+1];
        		break ;
        	}
        }
	}
	
	public void CheckSaleImage()
	{
		// The sale badge is shown whenever the skip cost is below its default.
		if( Global._imCompleteCost < Global._default__imCompleteCost )
		{
			_sale.gameObject.SetActive( true );
		}
		else
		{
			_sale.gameObject.SetActive( false );
		}
	}
}
