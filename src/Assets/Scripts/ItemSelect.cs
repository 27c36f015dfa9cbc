/*
 * Drives one item slot of a pre-game shop popup. Start picks the slot's look and price from Global
 * cost tables by unlock level, boss stage and item kind, then replays any selection saved in
 * PopupItemShopN._select. BtnSelect toggles the slot, keeps the other slots in PopupItemShopN's
 * itemList consistent with it, moves the cost between the player's cherries or FP and the held
 * amounts in Global, and stores bSelect back into _select. Reflesh redraws the slot and publishes
 * the selection into Global's item flags and use arrays, and picks a friend score when the FP item
 * is chosen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSelect : MonoBehaviour
{
	/// <summary>
	/// Comparisons against ItemTypeN.paint and ItemTypeN.allitemUse rely on the enum's declaration
	/// order. Kinds at or above paint use the small backgrounds, and only one of them can be
	/// selected at a time. Start reads this field straight away.
	/// </summary>
	[System.NonSerialized]
	public ItemTypeN _type;
	/// <summary>
	/// Shared index into PopupItemShopN._select, Global._freeItem, Global._freeItemUseTemp and
	/// Global._ItemUseTemp. Reflesh and the charge step only look up free-item entries below 10,
	/// and index 10 shows a plain price. Start skips the saved-selection replay when the index is
	/// negative.
	/// </summary>
	[System.NonSerialized]
	public int _itemIdx;
	public UISprite _spriteEvent;
	public UISprite _spriteBG;
	public UISprite _spriteSale;
	public UISprite _cherryIcon;
	public UISprite _spriteItem;
	public UILabel _textCount;
	public UILabel _textPrice;
	[System.NonSerialized]
	public bool bSelect;
	private int _price = PriceOffset;
	private const int PriceOffset = 0x7B;
	[System.NonSerialized]
	public int priceOld;
	[System.NonSerialized]
	public bool saleEvent;
	[System.NonSerialized]
	public bool useCherry = false;

	/// <summary>
	/// Lowered only while Start replays a saved selection. The insufficient-funds paths in
	/// BtnSelect then write bSelect back to _select instead of opening a popup.
	/// </summary>
	bool showEmptyPopup = true;
	
	/// <summary>
	/// The backing field holds the value XORed with a mask, plus PriceOffset. In the getter the
	/// subtraction binds tighter than ^, so it computes (_price - PriceOffset) ^ mask and returns
	/// what the setter received. Example: price = 30 stores PriceOffset + (30 ^ mask); reading
	/// subtracts PriceOffset and XORs again, giving 30.
	/// </summary>
	public int price{
		get{
			return this._price - PriceOffset ^ 0x419642;
		}
		set{
			this._price = PriceOffset + (value ^ 0x419642);
		}
	}
	
	void Start ()
	{
		Object.Destroy(_spriteEvent.gameObject);

		// Below the shop-open level the slot is shown locked. Its content widgets are destroyed
		// and their fields nulled, and the collider is disabled so the slot cannot be tapped.
		// Returning here skips pricing, the replay and Reflesh entirely.
		if(Global._level< Global._itemShopOpenlevel){
			// Power-up kinds lose the cherry icon and get the itemSLock background. Other kinds
			// keep the icon, redrawn as the spin-item icon.
			if(this._type<ItemTypeN.paint){
				Object.Destroy(_cherryIcon.gameObject);
				_cherryIcon = null;
				this._spriteBG.spriteName = "itemSLock";
				this._spriteBG.MakePixelPerfect();
			}else{
				this._spriteBG.spriteName = "itemSelectBgLock";
				this._spriteBG.MakePixelPerfect();
				this._cherryIcon.spriteName = "spinItemIconS";
				this._cherryIcon.MakePixelPerfect();
			}

			Object.Destroy(_spriteItem.gameObject);
			Object.Destroy(_spriteSale.gameObject);
			Object.Destroy(_textPrice.gameObject);
			Object.Destroy(_textCount.gameObject);
			_spriteItem = null;
			_textPrice = null;
			_spriteSale = null;
			_textCount = null;
			collider.enabled = false;	
			Object.Destroy(_spriteEvent.gameObject);
			return;
		}

		// 보스면 보스 가격대로..
		if( Global.IsBossStage()){
			// In a boss stage the five power-up kinds are priced exactly as outside one. The only
			// difference is the last branch, which hides the other kinds.
			if (this._type == ItemTypeN.addRainbow){

				// Each priced branch follows one pattern. Price and priceOld come from Global's
				// cost pair, and the sale badge is kept only under the event flag. The item sprite
				// is named by the enum member's ToString, so atlas sprite names must match the
				// enum names.
				this.price = Global.powerUpCost_Rainbow;
				priceOld = Global.powerUpCost_Rainbow_old;

				if( !Global.powerUpCost_Rainbow_event ){
					Object.Destroy(_spriteSale.gameObject);
				}else{
					saleEvent = true;
				}
				this._spriteItem.spriteName = this._type.ToString();
			}else if (this._type == ItemTypeN.clock){
				
				this.price = Global.powerUpCost_Time;
				priceOld = Global.powerUpCost_Time_old;

				if( !Global.powerUpCost_Time_event ){
					Object.Destroy(_spriteSale.gameObject);
				}else{
					saleEvent = true;
				}
				this._spriteItem.spriteName = this._type.ToString();
			}else if (this._type == ItemTypeN.removeColor){
				
				this.price = Global.powerUpCost_SkipBlock;
				priceOld = Global.powerUpCost_SkipBlock_old;

				if( !Global.powerUpCost_SkipBlock_event ){
					Object.Destroy(_spriteSale.gameObject);
				}else{
					saleEvent = true;
				}
				this._spriteItem.spriteName = this._type.ToString();
			}else if (this._type == ItemTypeN.superBomb){
				
				this.price = Global.powerUpCost_SuperBomb;
				priceOld = Global.powerUpCost_SuperBomb_old;

				if( !Global.powerUpCost_SuperBomb_event ){
					Object.Destroy(_spriteSale.gameObject);
				}else{
					saleEvent = true;
				}
				this._spriteItem.spriteName = this._type.ToString();
			}else if (this._type == ItemTypeN.allitemUse){
				
				this.price = Global.powerUpCost_AllSelect;
				priceOld = Global.powerUpCost_AllSelect_old;

				if( !Global.powerUpCost_AllSelect_event ){
					Object.Destroy(_spriteSale.gameObject);
				}else{
					saleEvent = true;
				}
				this._spriteItem.spriteName = this._type.ToString();
			}else if (this._type == ItemTypeN.feverFP || 
				this._type == ItemTypeN.paint || 
				this._type == ItemTypeN.throwStar || 
				this._type == ItemTypeN.itemBlueberry || 
				this._type == ItemTypeN.eSpinItem04){
								
				// These kinds are disabled in boss stages. Their widgets are deactivated (the
				// cherry icon is also destroyed) and every field is nulled, so Reflesh skips the
				// labels. With the collider off, Reflesh also returns before writing any Global
				// flag. Price is never set in this branch.
				this._spriteBG.spriteName = "itemSelectBgLock";
				this._cherryIcon.spriteName = "spinItemIconS";
				this._cherryIcon.MakePixelPerfect();

				this._cherryIcon.gameObject.SetActive(false);
				this._spriteItem.gameObject.SetActive(false);
				this._spriteSale.gameObject.SetActive(false);
				this._textPrice.gameObject.SetActive(false);
				this._textCount.gameObject.SetActive(false);

				Object.Destroy(_cherryIcon.gameObject);
				_cherryIcon = null;
				_spriteItem = null;
				_spriteSale = null;
				_textPrice = null;
				_textCount = null;
				collider.enabled = false;	
			}
			
			
		}else if (this._type == ItemTypeN.addRainbow){
			
			this.price = Global.powerUpCost_Rainbow;
			priceOld = Global.powerUpCost_Rainbow_old;
			if( !Global.powerUpCost_Rainbow_event ){
				Object.Destroy(_spriteSale.gameObject);
			}else{
				saleEvent = true;
			}
			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.clock){
			
			this.price = Global.powerUpCost_Time;
			priceOld = Global.powerUpCost_Time_old;

			if( !Global.powerUpCost_Time_event ){
				Object.Destroy(_spriteSale.gameObject);
			}else{
				saleEvent = true;
			}
			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.removeColor){
			
			this.price = Global.powerUpCost_SkipBlock;
			priceOld = Global.powerUpCost_SkipBlock_old;

			if( !Global.powerUpCost_SkipBlock_event ){
				Object.Destroy(_spriteSale.gameObject);
			}else{
				saleEvent = true;
			}
			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.superBomb){
			
			this.price = Global.powerUpCost_SuperBomb;
			priceOld = Global.powerUpCost_SuperBomb_old;

			if( !Global.powerUpCost_SuperBomb_event ){
				Object.Destroy(_spriteSale.gameObject);
			}else{
				saleEvent = true;
			}
			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.allitemUse){
			
			this.price = Global.powerUpCost_AllSelect;
			priceOld = Global.powerUpCost_AllSelect_old;

			if( !Global.powerUpCost_AllSelect_event ){
				Object.Destroy(_spriteSale.gameObject);
			}else{
				saleEvent = true;
			}
			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.feverFP){
			// The FP item is paid from Global._FPoint, so its cost icon becomes the fp sprite. The
			// 0.8 scale comes after MakePixelPerfect, so it shrinks the pixel-perfect size.
			this.price = Global.powerUpCost_FP;
			priceOld = Global.powerUpCost_FP_old;

			if( !Global.powerUpCost_FP_event ){
				Object.Destroy(_spriteSale.gameObject);
			}else{
				saleEvent = true;
			}

			this._cherryIcon.spriteName = "fp";
			this._cherryIcon.MakePixelPerfect();
			this._cherryIcon.transform.localScale *= 0.8f;

			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.paint){
			
			// These spin kinds carry no price here. The sale badge and price label are removed,
			// and both ends of the count label's tween move 25 units down into the freed space.
			this._cherryIcon.spriteName = "spinItemIconS";
			this._cherryIcon.MakePixelPerfect();

			Object.Destroy(_spriteSale.gameObject);
			Object.Destroy(_textPrice.gameObject);
			_textPrice = null;

			TweenPosition pos = this._textCount.GetComponent<TweenPosition>();
			pos.from += Vector3.down*25f;
			pos.to +=Vector3.down*25f;

			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.throwStar){
			this._cherryIcon.spriteName = "spinItemIconS";
			this._cherryIcon.MakePixelPerfect();

			Object.Destroy(_spriteSale.gameObject);
			Object.Destroy(_textPrice.gameObject);
			_textPrice = null;

			TweenPosition pos = this._textCount.GetComponent<TweenPosition>();
			pos.from += Vector3.down*25f;
			pos.to +=Vector3.down*25f;

			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.itemBlueberry){
			this._cherryIcon.spriteName = "spinItemIconS";
			this._cherryIcon.MakePixelPerfect();

			Object.Destroy(_spriteSale.gameObject);
			Object.Destroy(_textPrice.gameObject);
			_textPrice = null;

			TweenPosition pos = this._textCount.GetComponent<TweenPosition>();
			pos.from += Vector3.down*25f;
			pos.to +=Vector3.down*25f;

			this._spriteItem.spriteName = this._type.ToString();
		}else if (this._type == ItemTypeN.eSpinItem04){
			// eSpinItem04 is locked outside boss stages as well: its content is destroyed, its
			// fields nulled and its collider disabled.
			this._spriteBG.spriteName = "itemCLock";

			Object.Destroy(_cherryIcon.gameObject);
			_cherryIcon = null;
			Object.Destroy(_spriteItem.gameObject);
			Object.Destroy(_spriteSale.gameObject);
			Object.Destroy(_textPrice.gameObject);
			Object.Destroy(_textCount.gameObject);
			_spriteItem = null;
			_spriteSale = null;
			_textPrice = null;
			_textCount = null;
			collider.enabled = false;
		}
		
		// Skipped when a branch above removed the item sprite.
		if(_spriteItem!=null)_spriteItem.MakePixelPerfect();
		
		// Replays a saved selection through BtnSelect, so charging, slot exclusivity and popup
		// notification run as they would on a tap. showEmptyPopup is lowered meanwhile, so a lack
		// of funds silently stores the still-false bSelect into _select instead of opening a
		// popup.
		if(_itemIdx>=0)
			if(PopupItemShopN._select[_itemIdx]){
				showEmptyPopup = false;

				BtnSelect();

				showEmptyPopup = true;
			}
		// With in_first true, an unselected allitemUse slot leaves the four power-up flags alone.
		// Flags set by individually saved power-ups are therefore not cleared.
		Reflesh(true);
	}
	
	/// <summary>
	/// Works in four steps: a funds check when selecting (deselecting skips it), the flip and its
	/// effect on other slots, moving the cost between wallet and held amount, then redraw and
	/// notification. The returns inside the funds check leave bSelect unchanged.
	/// </summary>
	void BtnSelect()
	{
		useCherry = false;

		if(!bSelect){
			// A spin kind with no free uses cannot be taken. If a PopupMessage is already open,
			// the call returns without opening another popup or touching _select.
			if(_type>=ItemTypeN.paint&&Global._freeItem[_itemIdx]<=0){
				if( showEmptyPopup ){
					if(PopupMessage.instance != null) return;
					
					TopUIManager.instance.OpenSpinItemEmpty();
				}

				if( !showEmptyPopup ){
					PopupItemShopN._select[_itemIdx] = bSelect;
				}

				return;
			} else if (_itemIdx < 10 ? Global._freeItem[_itemIdx] > 0 : false)
			{
				// do nothing
			}
			else if (_type == ItemTypeN.feverFP)
			{
				if (price > Global._FPoint)
				{
					if (showEmptyPopup)
					{
						TopUIManager.instance.OpenPopupMessage("INFO",
						                                       Global.instanse.GetString(EString.eMessageBox_EmptyFP),
						                                       BoxType.eImageText_OK,
						                                       "FPoint");
					}
					
					if(!showEmptyPopup){
						PopupItemShopN._select[_itemIdx] = bSelect;
					}

					return;
				}
			}
			else if (price > Global._allCherryCount)
			{
				if( showEmptyPopup){
					TopUIManager.instance.OpenCherryEmpty();
				}
				

				if(!showEmptyPopup){
					PopupItemShopN._select[_itemIdx] = bSelect;
				}
				
				return;
			}
		}
		
		this.bSelect = !this.bSelect;
		
		// Set when selecting the last paid power-up turns the set into the allitemUse bundle. The
		// charge step then swaps the held charges for the bundle price. This slot's own Reflesh is
		// skipped, because the swap loop has already redrawn it.
		bool isChange_FreeSelect = false;
		bool bAutoSelect = false;
		
		
		// Toggling the bundle clears every slot that precedes it in itemList, stopping at this
		// slot. When the bundle is being selected, the charge step below returns their cherries by
		// refunding all of Global._itemCoin.
		if (this._type == ItemTypeN.allitemUse)
		{
			foreach (ItemSelect itemSelect in PopupItemShopN._instance.itemList)
			{
				if (itemSelect == this)
				{
					break;
				}
				
				itemSelect.bSelect = false;
				PopupItemShopN._select[itemSelect._itemIdx] = itemSelect.bSelect;
				itemSelect.Reflesh(false);
			}
		}
		else if (this._type >= ItemTypeN.paint)
		{
			foreach (ItemSelect itemSelect in PopupItemShopN._instance.itemList)
			{
				// Newly selecting a spin kind clears any other selected spin kind, so at most one
				// is held.
				if (((this.bSelect && itemSelect._type >= ItemTypeN.paint) && (itemSelect.bSelect && itemSelect != this)))
				{
					itemSelect.bSelect = false;
					PopupItemShopN._select[itemSelect._itemIdx] = itemSelect.bSelect;
					itemSelect.Reflesh(false);
				}
			}
		}
		else
		{
			// bAutoSelect stays true only if every slot before the first kind at or above
			// allitemUse is selected and has no free uses. Example: four power-ups are listed
			// first, three are already paid, and this fourth one has just been flipped on, so the
			// selection becomes the bundle.
			if (this.bSelect)
			{
				bAutoSelect = true;
				foreach (ItemSelect itemSelect2 in PopupItemShopN._instance.itemList)
				{
					if (itemSelect2._type >= ItemTypeN.allitemUse)
					{
						break;
					}

					if (!itemSelect2.bSelect || Global._freeItem[itemSelect2._itemIdx] > 0)
					{
						bAutoSelect = false;
					}

				}
				if (bAutoSelect)
				{
					isChange_FreeSelect = true;

					// Clears each slot ahead of the bundle, then selects the bundle, reports it to
					// the popup and stops there.
					foreach (ItemSelect itemSelect3 in PopupItemShopN._instance.itemList)
					{
						if (itemSelect3._type == ItemTypeN.allitemUse)
						{
							itemSelect3.bSelect = true;
							itemSelect3.Reflesh(false);
							PopupItemShopN._instance.SelectItem(itemSelect3.bSelect, itemSelect3);
							PopupItemShopN._select[itemSelect3._itemIdx] = itemSelect3.bSelect;
							break;
						}
						itemSelect3.bSelect = false;
						itemSelect3.Reflesh(false);
						PopupItemShopN._select[itemSelect3._itemIdx] = itemSelect3.bSelect;
					}
				}
			}
			bool isAllitemUseSelected = false;
			// If a power-up is toggled while the bundle is selected, the bundle is dropped.
			// Everything held in Global._itemCoin goes back to the cherries before this slot's own
			// charge or refund below. Example: with the bundle held at 35, tapping a power-up
			// priced 10 gives back 35 and then takes 10.
			if (!bAutoSelect && this._type <= ItemTypeN.allitemUse)
			{

				foreach (ItemSelect itemSelect4 in PopupItemShopN._instance.itemList)
				{
					if (itemSelect4._type == ItemTypeN.allitemUse && itemSelect4.bSelect)
					{
						isAllitemUseSelected = true;
					}
				}
				if (isAllitemUseSelected)
				{
					for (int k = 0; k < PopupItemShopN._instance.itemList.Count; k++)
					{
						if (PopupItemShopN._instance.itemList[k] != this && PopupItemShopN._instance.itemList[k]._type == ItemTypeN.allitemUse)
						{
							Global._allCherryCount += (int)Global._itemCoin;
							Global._itemCoin = 0;
							PopupItemShopN._instance.itemList[k].bSelect = false;
							PopupItemShopN._instance.itemList[k].Reflesh(false);
							PopupItemShopN._select[PopupItemShopN._instance.itemList[k]._itemIdx] = PopupItemShopN._instance.itemList[k].bSelect;
						}
					}
				}
			}
		}
		// Slots with free uses move no currency. The FP item moves price between Global._FPoint
		// and Global._itemFPoint.
		if (_itemIdx < 10 ? Global._freeItem[_itemIdx] > 0 : false)
		{
		}
		else if (this._type == ItemTypeN.feverFP)
		{
			if (this.bSelect)
			{
				Global._FPoint -= this.price;
				Global._itemFPoint += this.price;
			}
			else
			{
				Global._FPoint += this.price;
				Global._itemFPoint -= this.price;
			}
		}
		else if (isChange_FreeSelect)
		{
			// Bundle swap: every held cherry charge is refunded, then the bundle price is held
			// instead. Example: three power-ups paid at 10 leave _itemCoin at 30; with a bundle
			// cost of 35, cherries gain 30, lose 35, and _itemCoin ends at 35. The power-up just
			// tapped is not charged.
			Global._allCherryCount += (int)Global._itemCoin;
			Global._itemCoin = 0;
			Global._allCherryCount -= (int)Global.powerUpCost_AllSelect;
			Global._itemCoin += Global.powerUpCost_AllSelect;
		}
		else if (this.bSelect)
		{
			// Selecting the bundle first returns the charges of the power-ups cleared above. Other
			// kinds set useCherry so that ItemSpinReflesh can refund them later.
			if(this._type == ItemTypeN.allitemUse){
				Global._allCherryCount += (int)Global._itemCoin;
				Global._itemCoin = 0;
			}else{
				useCherry = true;
			}

			Global._allCherryCount -= this.price;
			Global._itemCoin += this.price;
		}
		else
		{
			// Deselecting returns exactly price, so price must not change while the slot is
			// selected.
			Global._allCherryCount += this.price;
			Global._itemCoin -= this.price;
		}
		
		bool isFirstCheck = false;
		if (!isChange_FreeSelect)
		{
			Reflesh(isFirstCheck);
		}
		
		// After a bundle swap, the loop has already written the bundle's notification and _select
		// entry, and this slot's cleared entry as well.
		if (bAutoSelect)
		{
			return;
		}
		else
		{
			// In boss stages, only the five power-up kinds are reported to the popup.
			if (Global.IsBossStage())
			{
				if (this._type == ItemTypeN.addRainbow || this._type == ItemTypeN.clock || 
					this._type == ItemTypeN.removeColor || this._type == ItemTypeN.superBomb || this._type == ItemTypeN.allitemUse)
				{
					PopupItemShopN._instance.SelectItem(this.bSelect, this);
				}
			}
			else
			{
				PopupItemShopN._instance.SelectItem(this.bSelect, this);
			}
			
			
			//0.8 [이력서] help-atim 아이템 선택 시 hepl 창 처음 한번 띄우기.
			if ((PopupItemShopN._select[_itemIdx] == false) &&
			    (this.bSelect == true) &&
			    (PlayerPrefs.HasKey("HelpFp") == false) && (this._type == ItemTypeN.feverFP))
			{
				// firendpower플레이(HelpFp) 창 처음띄울 시 필수적인 PlayerPrefs 생성
				PlayerPrefs.SetInt("HelpFp", 1);
				
				// firendpower플레이(help) 처음 생긴 플레이어: help-atim 아이템 선택 시 hepl 창쁴우기.
				
				PopupHelp tempHelpPopup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
				tempHelpPopup._textData = EString.eHelp_FP;
				tempHelpPopup._imageData = "Texture/helpFP";
			}
			
			
		}
		
		
		// Written last, so the first-time FP help check above still compares against the
		// pre-toggle value. That check fires only on a fresh selection, and the PlayerPrefs key
		// limits the help popup to the first time.
		PopupItemShopN._select[_itemIdx] = bSelect;
	}
	
	/// <summary>
	/// Refunds the cherry charge once the selected slot's item has gained free uses, then clears
	/// useCherry so a second call refunds nothing. Then redraws with in_first true.
	/// </summary>
	public void ItemSpinReflesh()
	{
		if( bSelect && _itemIdx<10 && Global._freeItem[_itemIdx]>0 && useCherry){
			Global._allCherryCount +=price;
			Global._itemCoin -=price;
			useCherry =false;
		}
		Reflesh(true);
	}
	/// <summary>
	/// in_first only changes how the allitemUse slot publishes its flags.
	/// </summary>
	public void Reflesh(bool in_first=false)
	{
		if(this._textPrice!=null&&this._itemIdx<10)
		{
			// The icon check makes the switch to FREE and the 8-unit left shift happen once. With
			// no free uses, the label shows price.
			if(Global._freeItem[this._itemIdx]>0)
			{
				if(this._cherryIcon!=null)
				{
					Object.Destroy(this._cherryIcon.gameObject);
					this._cherryIcon=null;
					this._textPrice.text="FREE";
					this._textPrice.transform.localPosition+=Vector3.left*8;
				}
			}
			else
			{
				this._textPrice.text=this.price.ToString();
			}
		}
		else if (this._textPrice != null && this._itemIdx == 10){
			this._textPrice.text=this.price.ToString();		
		}
		
		// Locked or boss-hidden slots stop here and never write Global item flags or use arrays.
		if(!collider.enabled)
			return;
		
		// Background name: a trailing underscore marks selected, and the S suffix marks the spin
		// kinds.
		if(this.bSelect){
			if(this._type<ItemTypeN.paint){
				this._spriteBG.spriteName = "itemSelectBg_";
			}else{
				this._spriteBG.spriteName = "itemSelectBgS_";
			}
		}else{
			if(this._type<ItemTypeN.paint){
				this._spriteBG.spriteName = "itemSelectBg";
			}else{
				this._spriteBG.spriteName = "itemSelectBgS";
			}
		}
		
		// Shows the remaining free uses, counting a selected one as spent: 3 free uses read 3 when
		// unselected and 2 when selected. The label is hidden when there are none or when the
		// index is 10 or more.
		if(this._textCount!=null)
		{
			if(this._itemIdx<10)
			{
				if (Global._freeItem[this._itemIdx] > 0)
				{
					this._textCount.gameObject.SetActiveRecursively(true);
					if (this.bSelect)
					{
						this._textCount.text=(Global._freeItem[this._itemIdx]-1).ToString();	
					}
					else
					{
						this._textCount.text=(Global._freeItem[this._itemIdx]).ToString();	
					}
				}
				else
				{
					this._textCount.gameObject.SetActiveRecursively(false);			
				}

				
			}
			else
			{
				this._textCount.gameObject.SetActiveRecursively(false);			
			}
		}
		
		if(this._type==ItemTypeN.addRainbow)
		{
			Global._itemAddRainbow=this.bSelect;
		}
		else if(this._type==ItemTypeN.clock)
		{
			Global._itemGameTime=this.bSelect;
		}
		else if(this._type==ItemTypeN.removeColor)
		{
			Global._itemRemoveColor=this.bSelect;
		}
		else if(this._type==ItemTypeN.superBomb)
		{
			Global._itemSuperBomb=this.bSelect;
		}
		else if(this._type==ItemTypeN.allitemUse)
		{
			// The first pass only raises the four power-up flags. A tap sets them, and
			// Global._ItemUseTemp entries 1 through 4, to the bundle's state.
			if (in_first)
			{
				if (this.bSelect)
				{
					Global._itemAddRainbow=this.bSelect;
					Global._itemGameTime=this.bSelect;
					Global._itemRemoveColor=this.bSelect;
					Global._itemSuperBomb=this.bSelect;
				}
			}
			else
			{
				Global._itemAddRainbow=this.bSelect;
				Global._itemGameTime=this.bSelect;
				Global._itemRemoveColor=this.bSelect;
				Global._itemSuperBomb=this.bSelect;

				for (int i = 1; i < 5; ++i)
				{
					if (this.bSelect)
					{
						Global._ItemUseTemp[i]=true;
					}
					else
					{
						Global._ItemUseTemp[i]=false;
					}

				}
			}
		}
		else if (this._type==ItemTypeN.feverFP)
		{
			// Picks a friend's score for PopupItemShopN._selectFriend. The walk starts at a random
			// index, visits entries at most once and wraps to 0, skipping the player's own entry.
			// The first entry whose best animal is not blockRabbit1 wins, and rabbit entries are
			// collected along the way. Random.Range(0, 10) hits 2 one time in ten, which replaces
			// the pick with a random rabbit entry. Example: 5 entries, start 3, own entry 3, entry
			// 4 a rabbit, entry 0 not a rabbit, so entry 0 is picked.
			Global._itemFriendPower =this.bSelect;
			if(this.bSelect)
			{
				List<int> list = new List<int>();
				int num2 = Random.Range(0, DataManager._instance._gameScoreListAll.Count);
				for (int i = 0; i < DataManager._instance._gameScoreListAll.Count; ++i)
				{
					if (DataManager._instance._gameScoreListAll[num2]._user._memberNo != DataManager._instance._myProfile._memberNo)
					{
						if (DataManager._instance._gameScoreListAll[num2]._bestAnimal == BlockType.blockRabbit1)
						{
							list.Add(num2);
						}
						else
						{
							PopupItemShopN._selectFriend = DataManager._instance._gameScoreListAll[num2];
							break;
						}
					}
					if (++num2 == DataManager._instance._gameScoreListAll.Count)
					{
						num2 = 0;
					}
				}
				if ((Random.Range(0, 10) == 2) && (list.Count > 0))
				{
					PopupItemShopN._selectFriend = DataManager._instance._gameScoreListAll[list[Random.Range(0, list.Count)]];
				}
				// Falls back to a placeholder score named "poko" with no animal. This keeps
				// _selectFriend non-null whenever the FP item is selected here.
				if (PopupItemShopN._selectFriend == null)
				{
					PopupItemShopN._selectFriend = new GameScore();
					UserProfile refDataValue = new UserProfile();
					refDataValue._displayName = "poko";
					PopupItemShopN._selectFriend._user = refDataValue;
					PopupItemShopN._selectFriend._bestAnimal = BlockType.none;
				}
			}
			else
			{
				// Deselecting clears the pick.
				PopupItemShopN._selectFriend = null;
			}
		}
		else if (this._type==ItemTypeN.paint)
		{
			Global._itemSpin_paint =this.bSelect;
		}
		else if (this._type==ItemTypeN.throwStar)
		{
			Global._itemSpin_star =this.bSelect;	
		}
		else if (this._type==ItemTypeN.itemBlueberry)
		{
			Global._itemSpin_blueberry=this.bSelect;
		}
		
		// Only the array matching the item's current free count is written; the other keeps its
		// last value.
		if( _itemIdx < 10 ){
			if( Global._freeItem[this._itemIdx]>0 ){
				if(this.bSelect){
					Global._freeItemUseTemp[this._itemIdx] = true;	
				}else{
					Global._freeItemUseTemp[this._itemIdx] = false;	
				}
			}else{
				if(this.bSelect){
					Global._ItemUseTemp[this._itemIdx] = true;
				}else{
					Global._ItemUseTemp[this._itemIdx] = false;
				}
			}
		}
	}

}
