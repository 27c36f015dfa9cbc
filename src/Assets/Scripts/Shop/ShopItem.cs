/*
 * Drives one toggleable pre-game item in the shop popup. Start sets the sprites and price text for
 * the item's ItemType, then restores a saved selection from PopupItemShop._select if the item is
 * free or still affordable. BtnSelect toggles the selection after a balance check, and SetState
 * applies it. SetState sets the matching Global item flag and, unless the item is free, moves the
 * price between the wallet and the spent total: _FPoint for the friend item, _allCherryCount
 * otherwise. Reflesh then swaps the price display for the free count and records the free or paid
 * use in Global. _itemIdx and _type must be set before Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour
{
	[System.NonSerialized]
	public int          _itemIdx;    
    public UISprite     _imgEvent;
    public UISprite     _imgIcon;
    public UISprite     _imgPrice;
    public UILabel      _price;
    public UISysFontLabel _description;
    [System.NonSerialized]
    public ItemType _type;
    public UISlicedSprite _imgBg;
    public UISprite _btnBg;
    public GameObject _button;           
    [System.NonSerialized]
    public bool bSelect;          
	public UILabel _freeCount;
	public UISprite _freeImg;
	
	/// <summary>
	/// Cost of one use, read in Start from the Global cost for _type. SetState moves exactly this
	/// amount on each toggle.
	/// </summary>
	int price;          	
	/// <summary>
	/// While free uses remain, the count shows one less when selected, so 2 free and selected shows
	/// 1, and _freeItemUseTemp records the choice. Otherwise the price is shown and _ItemUseTemp
	/// records it.
	/// </summary>
	void Reflesh()
	{
		if( Global._freeItem[_itemIdx] > 0 )
		{
			_imgPrice.gameObject.SetActiveRecursively(false);
			_price.gameObject.SetActiveRecursively(false);
			_freeImg.gameObject.SetActiveRecursively(true);
			_freeCount.gameObject.SetActiveRecursively(true);
			
			if( Global.systemLanguage == SystemLanguage.Japanese )
			{										
				_freeImg.spriteName = "free_j";
				_freeImg.MakePixelPerfect();
			}
			
			if( bSelect )
			{
				_freeCount.text = ( Global._freeItem[_itemIdx] - 1 ).ToString();	
			}
			else
			{
				_freeCount.text = Global._freeItem[_itemIdx].ToString();	
			}
			
			if( bSelect )
			Global._freeItemUseTemp[_itemIdx] = true;	
			else
			Global._freeItemUseTemp[_itemIdx] = false;	
		}
		else
		{
			_imgPrice.gameObject.SetActiveRecursively(true);
			_price.gameObject.SetActiveRecursively(true);
			_freeImg.gameObject.SetActiveRecursively(false);
			_freeCount.gameObject.SetActiveRecursively(false);
		
			if( bSelect )
			Global._ItemUseTemp[_itemIdx] = true;	
			else
			Global._ItemUseTemp[_itemIdx] = false;	
		}
	}
	
	
	void Start()
	{                
        string priceText = string.Empty;
        // Each branch sets the sprites and reads its cost. With the sale flag off, the event badge
        // is destroyed. With it on, the label shows the old price in grey colour markup and an
        // arrow to the new one, such as [CCCCCC]500[FFFFFF] -> 300.
        if( _type == ItemType.eFriend )        
        {
            _btnBg.spriteName = "btnChkNor";
            _imgBg.spriteName = "pt2";
            _imgIcon.spriteName = "feverFP";
            _imgPrice.spriteName = "fp";
            price = Global.powerUpCost_FP;

			
            priceText = price.ToString();
            if( Global.powerUpCost_FP_event == false )
            {
                Destroy( _imgEvent.gameObject );
            }
            else
            {                
                priceText = "[CCCCCC]" + Global.powerUpCost_FP_old.ToString() + "[FFFFFF] -> " + price;
            }
        }
        else if( _type == ItemType.eRainbow )
        {            
            _btnBg.spriteName = "btnChkNor";
            _imgBg.spriteName = "pt2";
            _imgIcon.spriteName = "rainbowBlockIcon";
            _imgPrice.spriteName = "cherrySmall";
            price = Global.powerUpCost_Rainbow;
            
            priceText = price.ToString();
            if( Global.powerUpCost_Rainbow_event == false )
            {
                Destroy( _imgEvent.gameObject );
            }
            else
            {
                priceText = "[CCCCCC]" + Global.powerUpCost_Rainbow_old.ToString() + "[FFFFFF] -> " + price;
            }
        }
        else if( _type == ItemType.eTime )
        {            
            _btnBg.spriteName = "btnChkNor";
            _imgBg.spriteName = "pt2";
            _imgIcon.spriteName = "clock";
            _imgPrice.spriteName = "cherrySmall";
            price = Global.powerUpCost_Time;
            
            priceText = price.ToString();
            if( Global.powerUpCost_Time_event == false )
            {
                Destroy( _imgEvent.gameObject );
            }
            else
            {
                priceText = "[CCCCCC]" + Global.powerUpCost_Time_old.ToString() + "[FFFFFF] -> " + price;
            }
        }
        else if( _type == ItemType.eSkipBlock )        
        {
            _btnBg.spriteName = "btnChkNor";
            _imgBg.spriteName = "pt2";
            _imgIcon.spriteName = "fever";
            _imgPrice.spriteName = "cherrySmall";
            price = Global.powerUpCost_SkipBlock;
            
            priceText = price.ToString();
            if( Global.powerUpCost_SkipBlock_event == false )
            {
                Destroy( _imgEvent.gameObject );
            }
            else
            {
                priceText = "[CCCCCC]" + Global.powerUpCost_SkipBlock_old.ToString() + "[FFFFFF] -> " + price;
            }
        }
        else if( _type == ItemType.eSuperBomb )
        {
            _btnBg.spriteName = "btnChkNor";
            _imgBg.spriteName = "pt2";
            _imgIcon.spriteName = "superBomb";
            _imgPrice.spriteName = "cherrySmall";
            price = Global.powerUpCost_SuperBomb;
            
            priceText = price.ToString();
            if( Global.powerUpCost_SuperBomb_event == false )
            {
                Destroy( _imgEvent.gameObject );
            }
            else
            {
                priceText = "[CCCCCC]" + Global.powerUpCost_SuperBomb_old.ToString() + "[FFFFFF] -> " + price;
            }
        }

        // For a _type that matches no branch, price stays 0 and the label is empty.
        _price.text = priceText;
		// Description strings sit in EString from entry 209 on, offset by _itemIdx.
		_description.Text = Global.instanse.GetString( ( EString )( 209 + _itemIdx ) );
        _btnBg.MakePixelPerfect();
        _imgIcon.MakePixelPerfect();
        _imgPrice.MakePixelPerfect();
                
        // A saved selection is kept only if the item is free or its price fits the wallet;
        // otherwise the saved flag is cleared. SetState runs only for a kept selection, so
        // restoring it charges the price in the same way as a click.
        if( PopupItemShop._select[ _itemIdx ] )
        {
            if( _type == ItemType.eFriend )
            {
                if( Global._freeItem[_itemIdx] > 0 )
				{
					bSelect = true;
				}
				else
				if( price <= Global._FPoint )
                {
                    bSelect = true;
                }
                else
                {
                    PopupItemShop._select[_itemIdx] = false;
                }
            }
            else
            {
                if( Global._freeItem[_itemIdx] > 0 )
				{
					bSelect = true;
				}
				else
				if( price <= Global._allCherryCount )
                {
                    bSelect = true;
                }
                else
                {
                    PopupItemShop._select[_itemIdx] = false;
                }
            }
            
            if( bSelect )
                SetState();
        }
        else
        {
            // An unselected item skips SetState, so no wallet or item flag changes. Reflesh only
            // updates the display and clears the use flag.
            bSelect = false;  
			Reflesh();
        }        
	}

    /// <summary>
    /// Must follow each change of bSelect exactly once, because it charges on true and refunds on
    /// false. Calling it twice with the same value moves the price twice.
    /// </summary>
    void SetState()                         
	{                                          
        if( _type == ItemType.eFriend )
        {
            Global._itemFriendPower = bSelect;
            if( bSelect )
            {
				List<int> tmpFriendOverCount = new List<int>();
				
                // The scan starts at a random entry, wraps around and skips the player. It picks
                // the first friend whose _bestAnimal is not blockRabbit1 and collects the rabbit
                // ones. With 5 entries and a start of 3, it visits 3, 4, 0, 1, 2.
                int tmpCount = Random.Range( 0, DataManager._instance._gameScoreListAll.Count );
                int dummyCount = 0;
                while( dummyCount < DataManager._instance._gameScoreListAll.Count )
                {
                    if( DataManager._instance._gameScoreListAll[tmpCount]._user._memberNo != DataManager._instance._myProfile._memberNo )
                    {
                        if( DataManager._instance._gameScoreListAll[tmpCount]._bestAnimal == BlockType.blockRabbit1 )
                        {
							tmpFriendOverCount.Add(tmpCount);
                        }
                        else
                        {
                            PopupItemShop._selectFriend = DataManager._instance._gameScoreListAll[tmpCount];
                            break;
                        }
                    }
                    dummyCount++;
                    tmpCount = ( tmpCount + 1 ) % DataManager._instance._gameScoreListAll.Count;
					
                }
				
				// Random.Range(0, 10) returns 0 to 9, so about one time in ten a collected rabbit
				// friend replaces the pick.
				if(Random.Range( 0,10) == 2 && tmpFriendOverCount.Count >0){
					PopupItemShop._selectFriend = DataManager._instance._gameScoreListAll[tmpFriendOverCount[Random.Range(0,tmpFriendOverCount.Count)]];
				}
				
                // If no friend was picked, a placeholder score named poko with no best animal is
                // used.
                if( PopupItemShop._selectFriend == null )
                {
                    PopupItemShop._selectFriend = new GameScore();
                    UserProfile tmpProfile = new UserProfile();
                    tmpProfile._displayName = "poko";
                    PopupItemShop._selectFriend._user = tmpProfile;
                    PopupItemShop._selectFriend._bestAnimal = BlockType.none;
                }
            }
            else
            {
                PopupItemShop._selectFriend = null;
            }
        }
        else if( _type == ItemType.eRainbow )
        {
            Global._itemAddRainbow = bSelect;
        }
        else if( _type == ItemType.eTime )
        {
            Global._itemGameTime = bSelect;
        }
        else if( _type == ItemType.eSkipBlock )
        {
            Global._itemRemoveColor = bSelect;
        }
        else if( _type == ItemType.eSuperBomb )
        {
            Global._itemSuperBomb = bSelect;
        }                                                      

        if( _type == ItemType.eFriend )
        {
            if( bSelect )
            {
				// Free uses leave both balances alone. A paid use moves price between _FPoint and
				// _itemFPoint, so deselecting exactly undoes selecting.
				if( Global._freeItem[_itemIdx] > 0 )
				{
				}
				else
				{					
					Global._FPoint  -= price;
					Global._itemFPoint += price;
                }          
                _imgBg.spriteName = "blockBg";
            }
            else
            {
				if( Global._freeItem[_itemIdx] > 0 )
				{										
				}
				else
				{					
					Global._FPoint  += price;
					Global._itemFPoint -= price;
                }          
                _imgBg.spriteName = "pt2";
            }   
        }
        else
        {
            // Same bookkeeping in cherries: _allCherryCount pays and _itemCoin keeps the total
            // spent on items.
            if( bSelect )
            {
				if( Global._freeItem[_itemIdx] > 0 )
				{
				}
				else
				{					
					Global._allCherryCount -= price;
					Global._itemCoin       += price;
				}				
                _imgBg.spriteName = "blockBg";
            }
            else
            {
				if( Global._freeItem[_itemIdx] > 0 )
				{
				}
				else
				{					
					Global._allCherryCount += price;
					Global._itemCoin       -= price;
				}				
                _imgBg.spriteName = "pt2";
            }
        }

        if( bSelect )
        {
            _btnBg.spriteName = "btnChkSel";
        }
        else
        {
            _btnBg.spriteName = "btnChkNor";
        }
        
        // Runs last so the free count and use flags follow the new bSelect.
        Reflesh();
	}
	
	void BtnSelect()
	{
        // The balance is checked only when turning on a paid item. Turning an item off, or
        // toggling a free one, always goes through.
        if( !bSelect )
        {
			if( Global._freeItem[_itemIdx] > 0 )
			{
				
			}
			else
			{			
				if( _type == ItemType.eFriend )
		        {
		            if( price > Global._FPoint )
		            {
		                TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString( EString.eMessageBox_EmptyFP ), BoxType.eImageText_OK, "FPoint",false,false );   
		                return;
		            }
		        }
		        else
		        {
		            if( price > Global._allCherryCount )
		            {
		                TopUIManager.instance.OpenCherryEmpty();
		                return;
		            }
		        }
			}			
        }
        
        bSelect = !bSelect; 
                                
        if( bSelect )
        {
            if( _type == ItemType.eFriend )
            {
                // The FP help popup appears only once, guarded by the HelpFp PlayerPrefs key.
                if( PlayerPrefs.HasKey( "HelpFp" ) == false )
                {
                    PlayerPrefs.SetInt( "HelpFp", 1 );
                    PopupHelp tmpHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
                    tmpHelp._textData = EString.eHelp_FP;
                    tmpHelp._imageData = "Texture/helpFP";
                }
            }
        }

        // The choice is saved before SetState so that Start can restore it the next time the shop
        // opens.
        PopupItemShop._select[ _itemIdx ] = bSelect;
        SetState();
	}

    void OnDestroy()
    {
    }
}
