/*
 * Shows the player's friends as rows to pick a gem present recipient, creating the rows lazily as
 * the grid scrolls. ActionLoad copies the friend profiles into the _friendList queue and shows
 * either the list background or the empty state. Update and RemoveItem call AddItem, which turns
 * the head of the queue into a row carrying _buyNo.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupGiftGem : PopupBase
{
	static public PopupGiftGem instance = null;
	
	public Transform _gridTransform = null;
	public GameObject _item;
	public UIGrid 	_grid = null;
	int _showItemCount = 0;
	
	UIDraggablePanel dragPanel;
	
	public UILabel _title;
	
	public GameObject _yellowBg;
	public GameObject _noBg;
	
	/// <summary>
	/// Copied into each row when AddItem creates it; rows made earlier keep the value they got.
	/// </summary>
	[System.NonSerialized]public int _buyNo;
	
	public UISysFontLabel _des;

	/// <summary>
	/// Queue of friends without a row; AddItem removes index 0.
	/// </summary>
	List<UserProfile> _friendList = new List<UserProfile>();
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		PopupBaseStart( false );
		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();
		
		_des.Text = Global.instanse.GetString( EString.eGemPresentInfo );
		
		if( Global.systemLanguage==SystemLanguage.Japanese ){ 
			_title.font = Global.instanse._titleFont_j;
			_title.text = "プレゼント";
			_title.SpacingX = -5;
			_title.MakePixelPerfect();
		}
	}
	
	void OnDestroy(){
		instance = null;	
	}

    private void ActionLoad()
    {
		List<UserProfile> friendList = new List<UserProfile>();
		foreach( UserProfile user in DataManager._instance._friendsProfileList ){
			friendList.Add( user );
		}
		
		// Appends without clearing, so a second call would queue every friend again.
		foreach( UserProfile user in friendList ){
			_friendList.Add( user );
		}
		
		if( _friendList.Count > 0 ){
			_yellowBg.SetActiveRecursively( true );
			_noBg.SetActive(false);
			_grid.Reposition();
		}else{
			SetStateEmpty();
		}
		if( ViewRank._instance != null ){
			ViewRank._instance.transform.localPosition = new Vector3( 3000 , -38 , 0 );  
		}
    }
	
	void SetStateEmpty()
	{
		_yellowBg.SetActiveRecursively( false );
		_noBg.SetActiveRecursively( true );
	}

	public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();
	
	/// <summary>
	/// Reactivates hidden rows so Reposition lays them out with the rest, then hides them again
	/// before refilling from the queue.
	/// </summary>
	public void RemoveItem( GameObject in_item ){
		foreach( GameObject item in _itemHideSet ){
			item.active = true;	
		}
		
		DestroyImmediate( in_item );
		_grid.Reposition();
	
		foreach( GameObject item in _itemHideSet ){
			item.active = false;
		}

		if( _friendList.Count > 0 )
		{
			AddItem();	
		}
		else
		{
			dragPanel.Scroll( -0.005f );
		}
		// The empty state is shown once the grid has no children left.
		if( _grid.transform.GetChildCount() <= 0 )
			SetStateEmpty();
	}
	
	void AddItem(){
		GameObject item = NGUITools.AddChild( _grid.gameObject , _item );
		GiftGemItem gift = item.GetComponent<GiftGemItem>();
        gift._nickName.Text = _friendList[0]._displayName;
		gift._url = _friendList[0]._photoURL;
		gift._user = _friendList[0];
		// Each row sits 120 units below the previous one by child count.
		item.transform.localPosition = Vector3.down * 120 * (_grid.transform.GetChildCount()-1 ); 
		gift._buyNo = _buyNo;
		
		_friendList.RemoveAt(0);
	}

	int nameCount = 0;
	// Update is called once per frame
	void Update ()
	{
		if (_friendList.Count > 0)
		{
			// Same scroll-driven fill as the message list, but with 5 spare rows instead of 6, so
			// y = 0 makes 5 rows.
			int num = Mathf.CeilToInt(_gridTransform.localPosition.y / 120f) + 5;
			if (num > _showItemCount)
			{
				for( int i = 0 ; i < num - _showItemCount ; i ++ )
				{
					if( _friendList.Count > 0 )
						AddItem();
				}
				_showItemCount = num;
			}
		}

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
	
	void BtnClose()
	{
		if( ViewRank._instance != null ){
			ViewRank._instance.transform.localPosition = new Vector3( 0 , -38 , 0 );  
		}
		PopupBaseDestroy( false );
	}
}
