/*
 * Shows a scrolling list of received messages and gifts fetched from the server, and lets the
 * player claim all clover gifts at once. ActionLoad sends the list request.
 * CommandDelegate_CloverList deserializes and sorts the reply, attaches friend profiles, and fills
 * two lists: _cloverListAll holds every entry, and _cloverList is a queue of entries that have no
 * row yet. Update creates rows from that queue as the grid scrolls, and AddItem consumes the head
 * of the queue. Claiming runs from BtnGetAll through the confirmation callback MessageBoxGetAll
 * into CoAllMessageGetNew, which waits on the finishGet flag set by CommandDelegate_CloverAll and
 * then rebuilds the list from the entries that remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One entry of the list reply; _user and _item are not set by the server data but filled on the
/// client, _user by matching fsno against a friend's _memberNo and _item by AddItem with the row
/// that shows the entry.
/// </summary>
public class Protocol_CloverList_
{
	public long id;
	/// <summary>
	/// Chooses the row layout in AddItem; entries below 100 are the ones BtnGetAll counts and
	/// CoAllMessageGetNew drops after a successful claim.
	/// </summary>
	public int type;
	/// <summary>
	/// For types 600/601 and the 100+ range, picks a description string: 1..50 offset from
	/// eMessageDescription01, above 50 from eMessageDescription51, so 53 gives
	/// eMessageDescription51 + 2.
	/// </summary>
	public int mtype;
	public int value;
	/// <summary>
	/// Compared with UserProfile._memberNo to find the sender, and used to key the per-sender
	/// cooldown in CommandDelegate_CloverAll.
	/// </summary>
	public long fsno;
	/// <summary>
	/// Passed to Global.LeftTime and negated; plain clover rows whose result is at most 3600 take
	/// the FP layout when fpEnable is set.
	/// </summary>
	public int ts;
	public UserProfile _user;
	public MessageItem _item;
}

public class Protocol_CloverList
{
	/// <summary>
	/// Sorted with MessageComparer right after deserializing, so row order follows that comparer.
	/// </summary>
	public List<Protocol_CloverList_> data;
}

public class Protocol_GetAllClover
{
	/// <summary>
	/// Applied through Global.instanse.CloverSet; fp is copied to Global._FPoint.
	/// </summary>
	public int clover;
	public int fp;
}

public class PopupGift : PopupBase
{
	static public PopupGift instance = null;
	
	public UISysFontLabel _description   = null;
	public UISysFontLabel _helpText   = null;
	public Transform _gridTransform = null;
	public UIGrid 	_grid = null;
	public GameObject _item;
	public GameObject _butGetAll;
	public GameObject _bgHelp;
	public GameObject _bgYellow;
	
	public GameObject 		_hunashiItem;
	public bool				_isTestCheck = false;
	
	/// <summary>
	/// Row count Update has already asked for; compared with the scroll-derived target so rows are
	/// only added as the grid moves further.
	/// </summary>
	int _showItemCount = 0;

    /// <summary>
    /// Queue of entries waiting for a row; AddItem always reads and removes index 0.
    /// </summary>
    private List<Protocol_CloverList_> _cloverList = new List<Protocol_CloverList_>();
	/// <summary>
	/// Every loaded entry, shown or not; AddItem indexes it with nameCount, so its order must match
	/// the order of _cloverList.
	/// </summary>
	private List<Protocol_CloverList_> _cloverListAll = new List<Protocol_CloverList_>();
	
	Protocol_CloverList 	sCloverList;
	
	UIDraggablePanel dragPanel;

	public UILabel _title;
	public UISprite _btnText;
	public GameObject _messageNotice;
	/// <summary>
	/// Keeps ApplyData from adding the banner row more than once.
	/// </summary>
	public bool _isHunashiItem;

    /// <summary>
    /// Senders already queued for the app-link message during one claim pass; cleared at the start
    /// of each pass so a sender is added at most once.
    /// </summary>
    private HashSet<long> _pushMessages = new HashSet<long>();
	
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{	
		// Japanese builds swap in the localized title font, text, spacing and button sprite.
		if( Global.systemLanguage==SystemLanguage.Japanese ){ 
			_title.font = Global.instanse._titleFont_j;
			_title.text = "メッセージボックス";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3( -48 , 346 , -1 );
			_btnText.spriteName = "msg_j";
			_btnText.MakePixelPerfect();
		}
		
		_helpText.Text = Global.instanse.GetString( EString.eGift_Help );

		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();
		
		transform.localPosition = new Vector3( 0, 0,  600 );

		PopupBaseStart( true );
		// The notice row is added before any message rows, so it takes the first grid slot and
		// counts in AddItem's position math.
		if( Global._isMessageNotice ){
			GameObject item = NGUITools.AddChild( _grid.gameObject , _messageNotice );
			MessageDesItem msg = item.GetComponent<MessageDesItem>();
			msg._btnImg.spriteName = "ok_e";
			if( Global.currLang == CurrLang.eJapan ){
				msg._lblDescription.Text = Global._mNoticeCommentJ;
				msg._btnImg.spriteName = "ok_j";
			}else if( Global.currLang == CurrLang.eThailand ){
				msg._lblDescription.Text = Global._mNoticeCommentTh;
			}else if( Global.currLang == CurrLang.eTaiwan ){
				msg._lblDescription.Text = Global._mNoticeCommentTa;
			}else{
				msg._lblDescription.Text = Global._mNoticeCommentE;
			}
			msg._btnImg.MakePixelPerfect();
		}
		// The header and get-all controls stay hidden until ApplyData decides from the loaded
		// data.
		_bgYellow.SetActive( false );
		_butGetAll.SetActiveRecursively( false );
		_bgHelp.SetActiveRecursively( false );
		_helpText.gameObject.SetActiveRecursively( false );
	}

    private void ActionLoad()
    {
		DataManager._instance.ShowLoading();
		// The list request carries no parameters; the reply arrives in CommandDelegate_CloverList.
		string param = string.Empty;
		CommandManager.instanse.AddCommend( "listclover_v205.php" ,param,  CommandDelegate_CloverList ,true);
		if( ViewRank._instance != null ){
			// Moves the ranking view far off to the side while the popup is open; BtnClose moves
			// it back.
			ViewRank._instance.transform.localPosition = new Vector3( 3000 , -38 , 0 );  
		}
    }
	
	/// <summary>
	/// Shows or hides the get-all button, backgrounds and help text from the loaded data; emptyData
	/// is true when no reply was parsed or the reply holds no entries.
	/// </summary>
	void ApplyData(){
		bool emptyData = false;
		if( sCloverList != null )
		{
			if( sCloverList.data.Count == 0 )
				emptyData = true;
		}
		else
		{
			emptyData = true;
		}

		if( Global.systemLanguage==SystemLanguage.Japanese ){ 
			// In Japanese builds, a positive _hunashi or _banana shows the controls even with no
			// entries; only _hunashi 1 or 2, or any positive _banana, adds the single banner row.
			if( Global._hunashi > 0 ){
				_bgYellow.SetActive( true );
				_butGetAll.SetActiveRecursively( true );
				_bgHelp.SetActiveRecursively( true );
				_helpText.gameObject.SetActiveRecursively( true );
				if( Global._hunashi == 1 || Global._hunashi == 2 ){
					if( _isHunashiItem == false ){
						GameObject item = NGUITools.AddChild( _grid.gameObject , _hunashiItem );
						HunashiItem hu = item.GetComponent<HunashiItem>();
						hu.name = "000";
						
						if( Global.systemLanguage==SystemLanguage.Japanese ){ 
							hu._btnSprite.spriteName = "ok_j";
						}else{
							hu._btnSprite.spriteName = "ok_e";
						}
						hu._btnSprite.MakePixelPerfect();
						
						// _hunashi 1 uses the start texture and text, 2 the end ones.
						if( Global._hunashi == 1 ){
							hu._imgPhoto.mainTexture = Resources.Load("Texture/hunashiSt") as Texture;
							hu._message.Text = Global.instanse.GetString( EString.eMessageEventStartDes );
						}else{
							hu._imgPhoto.mainTexture = Resources.Load("Texture/hunashiEd") as Texture;
							hu._message.Text = Global.instanse.GetString( EString.eMessageEventEndDes );
						}
						hu._url = Global._hunashiUrl;
						_isHunashiItem = true;
					}
				}
			}else if( Global._banana > 0 ){
				_bgYellow.SetActive( true );
				_butGetAll.SetActiveRecursively( true );
				_bgHelp.SetActiveRecursively( true );
				_helpText.gameObject.SetActiveRecursively( true );
				if( _isHunashiItem == false ){
					GameObject item = NGUITools.AddChild( _grid.gameObject , _hunashiItem );
					HunashiItem hu = item.GetComponent<HunashiItem>();
					hu.name = "000";
					
					if( Global.systemLanguage==SystemLanguage.Japanese ){ 
						hu._btnSprite.spriteName = "ok_j";
					}else{
						hu._btnSprite.spriteName = "ok_e";
					}
					hu._btnSprite.MakePixelPerfect();
					hu._imgPhoto.mainTexture = Resources.Load("Texture/bananaProfile") as Texture;
					hu._message.Text = Global.instanse.GetString( EString.eMessageBanana );
					
					Debug.Log( Global._hunashiUrl );
					hu._url = Global._hunashiUrl;
					_isHunashiItem = true;
				}
			}else{
				// With no banner state, the controls follow emptyData and the _messageNotice
				// collider is enabled only when entries exist.
				if( emptyData ){
					_butGetAll.SetActive( false );
					_bgYellow.SetActive( false );
					_butGetAll.SetActiveRecursively( false );
					_bgHelp.SetActiveRecursively( false );
					_helpText.gameObject.SetActiveRecursively( false );
					
					BoxCollider col = _messageNotice.GetComponent<BoxCollider>();
					col.enabled = false;
				}else{
					BoxCollider col = _messageNotice.GetComponent<BoxCollider>();
					col.enabled = true;
					_bgYellow.SetActive( true );
					_butGetAll.SetActiveRecursively( true );
					_bgHelp.SetActiveRecursively( true );
					_helpText.gameObject.SetActiveRecursively( true );
				}
			}
		}else{
			// Other languages only follow emptyData.
			if( emptyData ){
				_butGetAll.SetActive( false );
				_bgYellow.SetActive( false );
				_butGetAll.SetActiveRecursively( false );
				_bgHelp.SetActiveRecursively( false );
				_helpText.gameObject.SetActiveRecursively( false );
			}else{
				_bgYellow.SetActive( true );
				_butGetAll.SetActiveRecursively( true );
				_bgHelp.SetActiveRecursively( true );
				_helpText.gameObject.SetActiveRecursively( true );
			}
		}
	}
	
	/// <summary>
	/// Result 1 means success; on any other result sCloverList keeps its old value, and ApplyData
	/// still runs so the loading overlay is hidden.
	/// </summary>
	IEnumerator CommandDelegate_CloverList( int in_result , string in_data )
	{
		if ( in_result == 1 )
		{
			sCloverList = JsonFx.Json.JsonReader.Deserialize<Protocol_CloverList>( in_data );
			
			MessageComparer sort = new MessageComparer();
			sCloverList.data.Sort( sort );
			
			if( sCloverList.data.Count > 0 ){
				_butGetAll.SetActive(true);
				foreach (Protocol_CloverList_ clover in sCloverList.data)
		        {
					// Linear search of the friend list per entry; an entry with no match keeps a
					// null _user and shows as "unknown".
					foreach (UserProfile fr in DataManager._instance._friendsProfileList ){
						if( fr._memberNo == clover.fsno ){
							clover._user = fr;
							break;
						}
					}

					_cloverListAll.Add( clover );
	                _cloverList.Add(clover);
	            }
				// The global count is set only when entries exist; MessageBoxGetAll checks it
				// before claiming.
				Global._messagCount = sCloverList.data.Count;
			}
		}
		ApplyData();
		DataManager._instance.HideLoading();
		yield return null;
	}

	public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();
	int nameCount = 0;
	
	/// <summary>
	/// Called by a row when its message is handled; destroys the row, then tops the list up from
	/// the queue.
	/// </summary>
	public void RemoveItem( MessageItem in_item ){
		// Hidden rows are reactivated so Reposition lays them out with the rest, then hidden
		// again.
		foreach( GameObject item in _itemHideSet ){
			item.active = true;	
		}
		// Only type 100 and above leave sCloverList.data here; lower types stay so BtnGetAll still
		// counts them.
		if( in_item._data.type >= 100 ){
			sCloverList.data.Remove( in_item._data );
		}
		_cloverListAll.Remove( in_item._data );
		DestroyImmediate( in_item.gameObject ); 
		
		_grid.Reposition();

		foreach( GameObject item in _itemHideSet ){
			item.active = false;
		}

		// nameCount is the index in _cloverListAll of the next unshown entry; removing one shown
		// entry shifts that index down by one, e.g. 6 rows made and one removed makes the next
		// entry index 5.
		if( _cloverList.Count > 0 )
		{
			nameCount--;
			AddItem();	
		}
		else
		{
			// With nothing queued, a tiny scroll makes the panel settle after the grid shrinks.
			dragPanel.Scroll( -0.005f );
		}
		if( _cloverListAll.Count <= 0 )
			SetStateEmpty();
	}

	/// <summary>
	/// Builds one row for the head of _cloverList and pairs it with the matching _cloverListAll
	/// entry through nameCount.
	/// </summary>
	void AddItem(){
		GameObject item = NGUITools.AddChild( _grid.gameObject , _item );
		
		MessageItem mess = item.GetComponent<MessageItem>();
		_cloverListAll[nameCount]._item = mess;
		// Names rows with three zero-padded digits, e.g. 7 becomes "007".
		mess.name = string.Format("{0:D3}" , nameCount );
		nameCount ++;
		
		mess._data = _cloverList[0];
		int leftT = -Global.LeftTime( _cloverList[0].ts );
		
		string name = "unknown";
		if( _cloverList[0]._user != null )
		{
			name = _cloverList[0]._user._displayName;
			mess._user = _cloverList[0]._user;
		}
		// The exact types 1000, 701, 702, 600/601 and 2200 are tested before the 100+ range
		// branch, so they never fall into it.
		if( _cloverList[0].type == 1000 ){
			mess._btnSprite.spriteName = "nemo2";
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "acc1_j";
			}else{
				mess._btnName.spriteName = "acc1_e";
			}
			mess._btnName.MakePixelPerfect();
			mess._btnState.spriteName = "gift_gem";
			mess._btnState.MakePixelPerfect();
			
			string com = Global.instanse.GetString( EString.eGemPresentMessageArrive );
			com = com.Replace( "[0]" , name  );
			com = com.Replace( "[1]" , mess._data.value.ToString() );
			mess._nickName.Text = com;
		}else if( _cloverList[0].type == 701 ){
			mess._btnSprite.spriteName = "nemo2";
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "acc1_j";
			}else{
				mess._btnName.spriteName = "acc1_e";
			}
			mess._btnState.spriteName = "gift_fp";
			mess._btnName.MakePixelPerfect();
			mess._btnState.MakePixelPerfect();
			
			string com = Global.instanse.GetString( EString.eGemPresentMessageArriveFp );
			com = com.Replace( "[0]" , name  );
			com = com.Replace( "[1]" , mess._data.value.ToString() );
			mess._nickName.Text = com;
		}else if( _cloverList[0].type == 702 ){
			mess._btnSprite.spriteName = "nemo2";
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "itemOk_j";
			}else{
				mess._btnName.spriteName = "itemOk_e";
			}
			mess._btnState.spriteName = "gift_gem";
			mess._btnName.MakePixelPerfect();
			mess._btnState.MakePixelPerfect();
			
			string com = Global.instanse.GetString( EString.eGemRequestMessage );
			com = com.Replace( "[0]" , name  );
			mess._nickName.Text = com;
		}else if( _cloverList[0].type == 600 || _cloverList[0].type == 601 ){
			mess._btnSprite.spriteName = "nemo2";
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "summons_j";
			}else{
				mess._btnName.spriteName = "summons_e";
			}
			mess._btnName.MakePixelPerfect();
			// Summons rows shrink the button label to 80% and move it to a fixed offset.
			mess._btnName.transform.localScale = mess._btnName.transform.localScale * 0.8f;
			if( _cloverList[0].type == 600 ){
				mess._btnState.spriteName = "messageSummonN";
			}else{
				mess._btnState.spriteName = "messageSummonP";
			}
			mess._btnState.MakePixelPerfect();
			
			mess._btnName.transform.localPosition = new Vector3( -6 , -14 , 0 );
			
			string com = string.Empty;
			if( _cloverList[0].mtype <= 50 ){
				com = Global.instanse.GetString( (EString)((int)EString.eMessageDescription01 + (_cloverList[0].mtype - 1))  );
			}else{
				com = Global.instanse.GetString( (EString)((int)EString.eMessageDescription51 + (_cloverList[0].mtype - 1) - 50 ) );
			}
			com = com.Replace( "[0]" , _cloverList[0].value.ToString() );
			mess._nickName.Text = com;
		}else if( _cloverList[0].type == 2200 ){
			mess._btnSprite.spriteName = "nemo2";
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "acc1_j";
			}else{
				mess._btnName.spriteName = "acc1_e";
			}
			mess._btnName.MakePixelPerfect();
			mess._btnName.cachedTransform.localPosition = Vector3.zero;
			mess._btnName.cachedTransform.localPosition = new Vector3( -4 , 6 , 1 );
			mess._nickName.Text = Global.instanse.GetString( EString.eMessage1Year );
		}else if( _cloverList[0].type >= 100 ){
			mess._btnSprite.spriteName = "nemo2";
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "acc1_j";
			}else{
				mess._btnName.spriteName = "acc1_e";
			}
			string com = string.Empty;
			if( _cloverList[0].mtype <= 50 ){
				com = Global.instanse.GetString( (EString)((int)EString.eMessageDescription01 + (_cloverList[0].mtype - 1))  );
			}else{
				com = Global.instanse.GetString( (EString)((int)EString.eMessageDescription51 + (_cloverList[0].mtype - 1) - 50 ) );	
			}
			// The icon follows the hundreds band of the type, e.g. 150 gives gift_gem, 250
			// gift_cherry, 450 gift_clover.
			if( _cloverList[0].type < 200 ){
				mess._btnState.spriteName = "gift_gem";
			}else if( _cloverList[0].type < 300 ){
				mess._btnState.spriteName = "gift_cherry";
			}else if( _cloverList[0].type < 400 ){
				mess._btnState.spriteName = "gift_fp";
			}else if( _cloverList[0].type < 500 ){
				mess._btnState.spriteName = "gift_clover";
			}else if( _cloverList[0].type < 600 ){
				mess._btnState.spriteName = "gift_item";
				
				// For 507 with mtype 54 the sender's name fills [0] first, so the value
				// replacement below finds no [0] left.
				if( _cloverList[0].type == 507 && _cloverList[0].mtype == 54 ){
					if( _cloverList[0]._user != null ){
						com = com.Replace( "[0]" ,_cloverList[0]._user._displayName );
					}else{
						com = com.Replace( "[0]" ,"Unknown" );
					}
				}
			}
			mess._btnState.MakePixelPerfect();
			com = com.Replace( "[0]" , _cloverList[0].value.ToString() );
			mess._nickName.Text = com;
			mess._btnName.MakePixelPerfect();
		}else if( _cloverList[0].type == 10 ){
			mess._btnSprite.spriteName = "nemo2";
			mess._btnState.spriteName = "sendIcon";
			mess._btnState.MakePixelPerfect();
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "j_send";
			}else{
				mess._btnName.spriteName = "send_e";
			}
			string com = Global.instanse.GetString( EString.eGift_CommentRequest );
			com = com.Replace( "[0]" ,name );
			mess._nickName.Text = com;
			mess._btnName.MakePixelPerfect();
		}else if( leftT<=3600 && Global.fpEnable ){
			mess._btnSprite.spriteName = "nemo3";
			mess._btnState.spriteName = "acceptCloverIcon";
			mess._btnState.MakePixelPerfect();
			if( Global.systemLanguage==SystemLanguage.Japanese ){ 
				mess._btnName.spriteName = "acc2_j";
			}else{
				mess._btnName.spriteName = "acc2_e";
			}
			string com = Global.instanse.GetString( EString.eGift_CommentCloverFP );
			com = com.Replace( "[0]" ,name );
			mess._nickName.Text = com;
			mess._btnName.MakePixelPerfect();
		}else{
			mess._btnSprite.spriteName = "nemo2";
			mess._btnState.spriteName = "acceptIcon";
			mess._btnState.MakePixelPerfect();
			if( Global.systemLanguage == SystemLanguage.Japanese ){
				mess._btnName.spriteName = "acc1_j";
			}else{
				mess._btnName.spriteName = "acc1_e";
			}
			string com = Global.instanse.GetString( EString.eGift_CommentClover );
			com = com.Replace( "[0]" ,name );
			mess._nickName.Text = com;
			mess._btnName.MakePixelPerfect();
		}
		mess._btnSprite.MakePixelPerfect();
		mess._time = leftT;
		
		// Each row sits 120 units below the previous one by child count; the notice and banner
		// rows are children too and take slots.
		item.transform.localPosition = Vector3.down * 120 * (_grid.transform.GetChildCount()-1 ); 
		
		// Dequeued last, because every branch above reads _cloverList[0].
		_cloverList.RemoveAt(0);
	}

	// Update is called once per frame
	void Update ()
	{
		if (_cloverList.Count > 0)
		{
			// Target row count is the scrolled distance in 120-unit rows plus 6; y = 250 gives
			// ceil(2.08) + 6 = 9, and y = 0 gives 6.
			int num = Mathf.CeilToInt(_gridTransform.localPosition.y / 120f) + 6;
			if (num > _showItemCount)
			{
				for( int i = 0 ; i < num - _showItemCount ; i ++ )
				{
					if( _cloverList.Count > 0 ){
						AddItem();
					}
				}
				// Set to the target even if the queue ran out first, so the same rows are not
				// requested again.
				_showItemCount = num;
			}
		}
		
		// Hidden rows whose world y is within ±1.9 are reactivated; they are collected first
		// because the set cannot change while it is being enumerated.
		List<GameObject> itemList = new List<GameObject>();
		foreach( GameObject item in _itemHideSet ){
			if( item.transform.position.y <= 1.9f ){
				if( item.transform.position.y >= -1.9f ){
					itemList.Add( item );
				}
			}
		}
		foreach( GameObject item in itemList ){
			_itemHideSet.Remove( item );
			item.SetActiveRecursively( true );
		}
	}
	
	/// <summary>
	/// Restores the ranking view moved away in ActionLoad, then closes the popup.
	/// </summary>
	void BtnClose(){
		if( ViewRank._instance != null ){
			ViewRank._instance.transform.localPosition = new Vector3( 0 , -38 , 0 );  
		}
		PopupBaseDestroy( false );
	}
	/// <summary>
	/// Counts pending entries by type; only entries below 100 lead to the claim confirmation,
	/// otherwise an info message is shown.
	/// </summary>
	void BtnGetAll()
	{
		int numClover = 0;
		int numGemFP = 0;
		
		int i = sCloverList.data.Count;

		
		while( i > 0 ){
			Protocol_CloverList_ ent = sCloverList.data[--i];
			if( ent.type < 100 ){
				numClover ++;
			}else{
				numGemFP ++;
			}
		}
		if( numClover > 0 )
		{
			PopupMessage popup = TopUIManager.instance.OpenPopupMessage( "INFO" , Global.instanse.GetString( EString.eMessageBox_MessageAllGet ) , BoxType.eImageText_OK , "Clover" );
			popup.receiveObj = this.gameObject;
			// The confirmation popup calls MessageBoxGetAll on this object by name when the player
			// accepts.
			popup.functionYes = "MessageBoxGetAll";
		}
		else
		{
			TopUIManager.instance.OpenPopupMessage( "INFO" , Global.instanse.GetString( EString.eMessageGiftEmptyClover )  , BoxType.eAllText_OK );
		}
	}
	
	void MessageBoxGetAll(){
		if( Global._messagCount > 0 )
			StartCoroutine( CoAllMessageGetNew() );
	}
	
	/// <summary>
	/// Clearing the data makes ApplyData take its empty branch; sCloverList must already be set.
	/// </summary>
	void SetStateEmpty()
	{
		sCloverList.data.Clear();
		ApplyData();
	}
	
	/// <summary>
	/// Recipient ids gathered by CommandDelegate_CloverAll for one app-link message, at most 50.
	/// </summary>
	private List<string> AllreceiverMidList = new List<string>();
	
	IEnumerator CoAllMessageGetNew()
	{
		AllreceiverMidList.Clear();
		_pushMessages.Clear();
		string data = "";
		// Picks the claim endpoint from the old-message and FP flags.
		if( Global.allMessageOldEnable ){
			CommandManager.instanse.AddCommend( "getallclover.php" , data ,  CommandDelegate_CloverAll ,true);
		}else{
			if( Global.fpEnable ){
				CommandManager.instanse.AddCommend( "getallclover__.php" , data ,  CommandDelegate_CloverAll ,true);
			}else{
				CommandManager.instanse.AddCommend( "getallclover_.php" , data ,  CommandDelegate_CloverAll ,true);
			}
		}
		// Waits a frame at a time until CommandDelegate_CloverAll sets finishGet.
		while( true ){
			if( finishGet ){
				break;
			}
			yield return 0;
		}

        // A message is sent to the collected recipients only when at least one was queued, with
        // the player's display name filling [0].
        if (AllreceiverMidList.Count > 0)
        {

			
			EString em = EString.eLineMessage_SendClover;
      
			if( Global.fpEnable ){
				em = EString.eLineMessage_SendClover_vFP;
			}
            string _message = Global.instanse.GetString(em);
			_message = _message.Replace( "[0]" ,DataManager ._instance._myProfile._displayName );
			string _sub = Global.instanse.GetString(  EString.eLineMessageSub_SendClover );
            string _alt = Global.instanse.GetString( EString.eLineMessageAlt_SendClover );
			_alt = _alt.Replace( "[0]" ,DataManager ._instance._myProfile._displayName );

            HSPLine.SendAppLinkMessageWithMid(
                AllreceiverMidList,
                _message,
                string.Empty,
                _sub,
                _alt,
                string.Empty,
                string.Empty,
                string.Empty,
                null);
        }
		
		
		TopUIManager.instance.OpenPopupMessage( "INFO" , Global.instanse.GetString( EString.eMessageBox_GiftAcceptAll ) , BoxType.eAllText_OK );
		// Waits until the result popup is closed before changing the list.
		while( true ){
			if( PopupMessage.instance == null )
				break;
			yield return 0;
		}
		
		{
			// Removes claimed entries below 100, walking backwards so RemoveAt does not shift
			// entries not yet visited.
			int i = sCloverList.data.Count;
			while( i > 0 ){
				Protocol_CloverList_ ent = sCloverList.data[--i];
				if( ent.type < 100 ){
					sCloverList.data.RemoveAt(i);
				}
			}
		}
		dragPanel.Scroll( -0.005f );

		// If entries remain, every row is destroyed and both lists are refilled from the remaining
		// data, so Update rebuilds the rows starting from nameCount 0.
		if( sCloverList.data.Count > 0 )
		{
			int i = 0 ;
			while( i < _cloverListAll.Count ){
				Protocol_CloverList_ item = _cloverListAll[i];
				if( item._item != null ){
					if( ( ( item._item.gameObject != null ) ) ){
						DestroyImmediate( item._item.gameObject );
					}
				}
				i++;
			}

			_cloverListAll.Clear();
			_cloverList.Clear();
			_itemHideSet.Clear();
			Global._messagCount = 0;
			
			if( sCloverList.data.Count > 0 )
			{
				
				_showItemCount = 0;
				nameCount = 0;
				
				foreach (Protocol_CloverList_ clover in sCloverList.data)
		        {
					foreach (UserProfile fr in DataManager._instance._friendsProfileList ){
						if( fr._memberNo == clover.fsno ){
							clover._user = fr;
							break;
						}
					}
					_cloverListAll.Add( clover );
	                _cloverList.Add(clover);
	            }
				Global._messagCount = sCloverList.data.Count;
			}
			ApplyData();
		}
		else
		{
			// Nothing remains, so the lists are cleared and the empty state is shown.
			_cloverListAll.Clear();
			_cloverList.Clear();
			SetStateEmpty();
		}
		ViewRank._instance.RefleshCloverButtonState();
		yield return null;
	}
	
	bool finishGet = false;
	private Protocol_CloverList_ workClover;
	/// <summary>
	/// Handles the claim reply by storing the new clover and FP totals, then queuing app-link
	/// recipients and destroying the rows.
	/// </summary>
	IEnumerator CommandDelegate_CloverAll( int in_result , string in_data )
	{
		if ( in_result == 1 )
		{
			Protocol_GetAllClover  data = JsonFx.Json.JsonReader.Deserialize<Protocol_GetAllClover >( in_data );
			Global.instanse.CloverSet( data.clover );
			Global._FPoint = data.fp;
			{
				int i = 0;
				while( i < _cloverListAll.Count ){
					Protocol_CloverList_ item = _cloverListAll[i];
					// Only when FP and old messages are both enabled: a sender qualifies once its
					// "Clover_" + fsno cooldown has run out and the entry is at most 3600 by
					// LeftTime; the cooldown is then set to now + 3600.
					if( Global.fpEnable && Global.allMessageOldEnable){
					{
						int timer = SaveManager.GetInt( "Clover_"+item.fsno , 0 );
						int time = -Global.LeftTime( item.ts );
						if( Global.LeftTime( timer ) <= 0  && time <= 3600 ){
							SaveManager.SetInt( "Clover_"+item.fsno , Global.GetTime() + 3600 );
                            // HashSet.Add returns false for a sender already seen in this pass, so
                            // a sender is added at most once and the list stops at 50.
                            if (_pushMessages.Add(item.fsno) && AllreceiverMidList.Count < 50)
                            {
								foreach( GameScore allScore in DataManager._instance._gameScoreListAll ){
									if( allScore._user != null ){
										if( allScore._user._memberNo == item.fsno ){
											// Only score entries whose _reveiveClover flag is set
											// add their _mid.
											if( allScore._reveiveClover ){
            									AllreceiverMidList.Add( allScore._user._mid );
											}
											break;
										}
									}
								}
                            }
						}
					}
					}
					i ++;
				}
			}
			

	
			{
				// Only the row objects are destroyed here; the entry lists stay for
				// CoAllMessageGetNew to filter and rebuild.
				int i = 0;
				while( i < _cloverListAll.Count ){
					Protocol_CloverList_ item = _cloverListAll[i];
					if( item._item != null ){
						if( ( item._item.gameObject != null ) ){
							DestroyImmediate( item._item.gameObject );
						}
					}
					i++;
				}
				_itemHideSet.Clear();
				Global._messagCount = 0;
			}
		}
		// Set on failure too, so the waiting coroutine always moves on.
		finishGet = true;
		yield return null;
	}
}
