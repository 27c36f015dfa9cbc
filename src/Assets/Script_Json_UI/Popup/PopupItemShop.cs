/*
 * Runs the pre-game item selection popup. It builds five shop rows, shows clover and friend-point
 * counts with the recharge timer, and starts or cancels a game. Awake restores the static _select
 * flags from PlayerPrefs, and OnDestroy writes them back. Start resets the per-game item globals
 * and builds the rows, and Update redraws only when a polled Global value changes. BtnClose adds
 * the amounts held in _itemFPoint and _itemCoin back to the totals and clears the item flags.
 * BtnStart launches the clover fly effect, deducts _BuyCherryCount and freezes the buttons.
 */
using UnityEngine;

public class PopupItemShop : PopupBase
{
	public static PopupItemShop _instance = null;
	public UISprite[] 	_clover;
	public UILabel		_cloverLife;
    public UILabel      _fpPoint;
    public UIButtonPoko _btnStart;
	public UIGrid		_grid;
	public GameObject	_prefabItem;
	public GameObject	_prefabItemInfo;
	[System.NonSerialized]
	public ItemType[]	_itemSort = {ItemType.eFriendPoint,ItemType.eRainbow,ItemType.eTime,ItemType.eSkipBlock,ItemType.eSuperBomb};
	/// <summary>
	/// Static, so it outlives the popup; Awake, Start and BtnClose all clear it.
	/// </summary>
	public static GameScore	_selectFriend = null;
	/// <summary>
	/// Five flags, saved as "itemSelect0" to "itemSelect4" with 1 for true.
	/// </summary>
	public static bool[]	_select = new bool[5];
	private int _BuyCherryCount;
    public GameObject _fpPointRoot;
	
	/// <summary>
	/// The caches start at -1 so the first Update always redraws.
	/// </summary>
	private long _cloverChargeLeftTime_ = -1;
	private int _cloverCount_ = -1;

    private int _fpPoint_ = -1;
	[System.NonSerialized]
	public bool topMenuHide;
	
	public UISprite _btnBackground;
	public UILabel _title;
	public UIFont _fontAtlas_jpn_Font;
	public UISprite _btnInvite;
	public UISprite _btnUpgrade;
	public UISprite _inviteEvent;
	
	public UISprite _fpAnimalEvent;
	public BoxCollider _collFpAnimalEvent;
	
	void Awake()
	{
		_instance = this;
		
		_selectFriend = null;
				for(int i=0;i<_select.Length;i++)
		{
			_select[i] = PlayerPrefs.GetInt("itemSelect" + i, 0) == 1;
		}
        
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnBackground.spriteName = "iStart_j";
			_btnBackground.MakePixelPerfect();
			_title.font = _fontAtlas_jpn_Font;
			_title.text = "アイテム選択";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			_btnUpgrade.spriteName = "mUpgrade_j";
			_btnUpgrade.MakePixelPerfect();
			_btnInvite.spriteName = "mInvite_j";
			_btnInvite.MakePixelPerfect();
		}
        if(!Global.fpEnable)
        {
            _fpPointRoot.SetActiveRecursively(false);
        }
		
		// With both summer counters at 0, the event's collider is disabled and its sprite
		// destroyed; BtnFpEvent checks the same condition.
		if(Global._summerEventRabbit == 0 && Global._summerEventBear == 0)
		{
			_collFpAnimalEvent.enabled = false;
			Destroy(_fpAnimalEvent.gameObject);
		}
	}
	void OnDestroy()
	{
		for(int i=0;i<_select.Length;i++)
		{
			PlayerPrefs.SetInt("itemSelect" + i, _select[i] ? 1 : 0);
		}
		_instance = null;
	}
	
	void ActionLoad()
	{
		if( ViewRank._instance != null )
			ViewRank._instance.transform.localPosition = new Vector3(3000, -38, 0);
		if( PopupResult.instanse != null )
			PopupResult.instanse.transform.localPosition = new Vector3(3000, 0, 900);
	}
	
	// Use this for initialization
	void Start () {
		_selectFriend = null;
		transform.localPosition = new Vector3(0,0,800);
		PopupBaseStart(true);
		// Per-game item costs and use flags start from zero each time the popup opens.
		Global._itemCoin = 0;
        Global._itemFPoint = 0;
		Global.PowerUpItemReset();
		
		for(int i =0 ; i < Global._freeItemUseTemp.Length ; i++)
		{
			Global._freeItemUseTemp[i] = false;
		}
		for(int i =0 ; i < Global._ItemUseTemp.Length ; i++)
		{
			Global._ItemUseTemp[i] = false;
		}
		
        _fpPoint.text = Global._FPoint.ToString();
        bool skip= false;
		for(int i = 0;i < 5;i++)
		{
            ShopItem shopItem = null;
            
            GameObject newItem;
            // When friend points are off, row 0 becomes an info row showing the power-up text and
            // has no ShopItem.
            if( i == 0 && !Global.fpEnable )
            {
			    newItem = NGUITools.AddChild(_grid.gameObject, _prefabItemInfo);
                skip = true;
			    newItem.transform.FindChild("lblContents").GetComponent<UISysFontLabel>().Text = Global.instanse.GetString(EString.ePowerUpInfo);
            }
            else
            {
			    newItem = NGUITools.AddChild(_grid.gameObject, _prefabItem);
			    shopItem = newItem.GetComponent<ShopItem>();
			    // _itemIdx is the item's position in the default _itemSort order: eFriendPoint 0
			    // through eSuperBomb 4.
			    if(_itemSort[i] == ItemType.eFriendPoint)
			    {
				    shopItem._itemIdx = 0;
			    }
			    else if(_itemSort[i] == ItemType.eRainbow)
			    {
				    shopItem._itemIdx = 1;
			    }
			    else if(_itemSort[i] == ItemType.eTime)
			    {
				    shopItem._itemIdx = 2;
			    }
			    else if(_itemSort[i] == ItemType.eSkipBlock)
			    {
				    shopItem._itemIdx = 3;
			    }
			    else if(_itemSort[i] == ItemType.eSuperBomb)
			    {
				    shopItem._itemIdx = 4;
			    }
            }
            
            // The info row has a null shopItem, so it gets no type.
            if(i == 0 && Global.fpEnable) {shopItem._type = ItemType.eFriendPoint;}
            else if(shopItem != null) {shopItem._type = _itemSort[i];}
		}
        
        RefleshEventState();
	}
	
	void BtnUpgrade()
	{		
		TopUIManager.instance.OpenUpgradeShopWindow();
	}
	
	void BtnInvite()
	{
		if( DataManager._instance._isGuestLogin )
			TopUIManager.instance.OpenLoginLine();
		else
			TopUIManager.instance.OpenInviteWindow();
	}
	
	public void RefleshEventState()
	{
		_inviteEvent.gameObject.SetActiveRecursively(true);
		// Example: 25 saved invites shows giftAlert2, and 50 or more hides the alert. With no
		// saved key the alert stays visible with its current sprite.
		if( SaveManager.HasKey("Invite_List2" ) )
		{
			int invite = SaveManager.GetInt("Invite_List2" );
			if(invite >= 50)
			{
				_inviteEvent.gameObject.SetActiveRecursively(false);
			}
			else if(invite < 10)
			{
				_inviteEvent.spriteName = "giftAlert1";
			}
			else if(invite < 30)
			{
				_inviteEvent.spriteName = "giftAlert2";
			}
			else
			{
				_inviteEvent.spriteName = "giftAlert3";
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
        if(_fpPoint_ != Global._FPoint)
        {
            _fpPoint_ = Global._FPoint;
            _fpPoint.text = Global._FPoint.ToString();
        }        
        // The timer is checked only below 5 clovers, and each change of the remaining seconds also
        // refreshes the global clover state.
        if (Global._cloverCount < 5)
        {
            int cloverChargeLeftTime = Global.LeftTime(Global._cloverTimer);

            if (_cloverChargeLeftTime_ != cloverChargeLeftTime)
            {
                _cloverChargeLeftTime_ = cloverChargeLeftTime;
                CloverInfoApply();
				Global.instanse.RefleshClover();
            }
        }
        
        if(_cloverCount_ != Global._cloverCount)
        {
            _cloverCount_ = Global._cloverCount;
            CloverInfoApply();
        }
    }
    
    private void CloverInfoApply()
    {
		// Below 5 clovers the recharge time is shown and the first _cloverCount icons are lit; for
		// example, 3 lights icons 0 to 2. At 5 the label reads "+0". Above 5 it shows the surplus,
		// so 7 gives "+2", and all icons are lit.
		if(Global._cloverCount < 5)
		{
        _cloverLife.text = Global.instanse.GetCloverTimeText();
        
        for (int j = 0; j < 5; j++)
        {
            if (j < Global._cloverCount)
            {
                _clover[j].gameObject.active = true;
            }
            else
            {
                _clover[j].gameObject.active = false;
            }
        }
		}
		else
		{
			if(Global._cloverCount == 5)
			{
			_cloverLife.text = "+0";
			}
			else
			{
				_cloverLife.text = "+" + (Global._cloverCount-5);
			}
			for (int j = 0; j < 5; j++)
	        {
	            _clover[j].gameObject.active = true;
	        }
		}
    }
	
	void BtnCloverShop()
	{		
		TopUIManager.instance.OpenCloverShopWindow();
	}
	
	void BtnClose()
	{
		// Puts back the friend points and coins held for selected items, then clears the per-game
		// item flags.
		Global._FPoint += Global._itemFPoint;
		Global._itemFPoint = 0;
		Global._allCherryCount += Global._itemCoin;
		Global._itemCoin = 0;

		_selectFriend = null;
		Global._itemGameTime = false;
		Global._itemAddRainbow = false;
		Global._itemRemoveColor = false;
		Global._itemSuperBomb = false;
		if( ViewRank._instance != null )
			ViewRank._instance.transform.localPosition = new Vector3(0, -38, 0);
		if( PopupResult.instanse != null )
			PopupResult.instanse.transform.localPosition = new Vector3(0, 0, 900);

		PopupBaseDestroy(false);
		// The top panel is hidden only when topMenuHide was set and the panel is still active.
		if(topMenuHide && TopUIManager.instance._panelTop.gameObject.active)
		{
			TopUIManager.instance._panelTop.gameObject.SetActiveRecursively(false);
		}
	}
	
	void BtnStart()
	{
		// With no clovers the empty-clover popup opens instead of a game start.
		if(Global._cloverCount > 0)
		{
		GameObject objCloverFly = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
		FlyItem	fi = objCloverFly.GetComponent<FlyItem>();
		fi._type = FlyItem.FlyItemType.eClover;
		// The fly effect starts at the last lit icon: 3 clovers uses _clover[2], and 5 or more
		// uses _clover[4].
		if(Global._cloverCount < 5)
		{
			fi._startPos = _clover[Global._cloverCount-1].transform;
		}
		else
		{
			fi._startPos = _clover[4].transform;
		}
		fi._targetPos = _btnStart.transform;
		
		// The cherry deduction is saved right away under "allCherryCount".
		Global._allCherryCount -= _BuyCherryCount;
		SaveManager.SetInt("allCherryCount", Global._allCherryCount);
		
		AllButtonFreeze();
		}
		else
		{
			TopUIManager.instance.OpenCloverEmpty();
		}
	}
	
	void BtnFpEvent()
	{		
		if(Global._summerEventRabbit > 0 || Global._summerEventBear > 0)
			TopUIManager.instance.OpenPopupSummorEvent();
	}
}
