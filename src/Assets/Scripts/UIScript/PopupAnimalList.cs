/*
 * Builds a grid of cells for each animal that is open or owned, in the order of
 * _animalLevelDataOrder, and keeps their look in step with the shared animal table. ActionLoad
 * creates the cells, ties each one to an animal index, calls Reflesh, and moves the upgrade shop
 * popup off screen; BtnClose puts it back. The summon button shows the cherry price or, during a
 * free summon, a swaying free icon cloned from the cherry sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupAnimalList : PopupBase
{
	public UIGrid _grid;
	public UILabel _title;
	
	public UILabel _cherryPrice;
	public UISprite _btnText;
	public UISprite _btnEvent;
	
	public UISprite _summonsCherry;
	/// <summary>
	/// The clone made by RefleshEventSummon; null whenever no free summon is active.
	/// </summary>
	UISprite _summonsFreeIcon;
	
	[System.NonSerialized]
	public List<AnimalListItem> _itemList_ = new List<AnimalListItem>();
	
    /// <summary>
    /// Upgrade shop position saved by ActionLoad and restored by BtnClose.
    /// </summary>
    Vector3 temp_shop = Vector3.zero;
	
	static public PopupAnimalList _instance = null;
	void Awake()
	{
		_instance = this;
		
		
		
		_cherryPrice.text = Global._summonsPrice.ToString();
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Creates the free icon only once and blanks the price while a free summon is available.
	/// Otherwise it destroys the icon and shows the price again.
	/// </summary>
	public void RefleshEventSummon()
	{
		if(PopupUpgradeShopN.freeSummon)
		{
			if(_summonsFreeIcon == null)
			{
				//なかったら生成するよ
				GameObject work = Instantiate(_summonsCherry.gameObject) as GameObject;
				_summonsFreeIcon = work.GetComponent<UISprite>();
				_summonsFreeIcon.transform.parent = _summonsCherry.transform.parent;
				Vector3 temp = _summonsCherry.transform.localPosition;
				temp.x = 0f;
				_summonsFreeIcon.transform.localPosition = temp;
				
				if(Global.systemLanguage == SystemLanguage.Japanese)
				{
					_summonsFreeIcon.spriteName = "free_j";
				}
				else
				{
					_summonsFreeIcon.spriteName = "free_e";
				}
				
				_summonsFreeIcon.MakePixelPerfect();
			}
			
			_cherryPrice.text = string.Empty;
		}
		else
		{
			if(_summonsFreeIcon != null)
			{
				Destroy(_summonsFreeIcon.gameObject);
				_summonsFreeIcon = null;
			}
			
			_cherryPrice.text = Global._summonsPrice.ToString();
		}
	}
	
	void Start()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnText.spriteName = "summons_j";
			_btnText.MakePixelPerfect();
			_title.font = Global.instanse._titleFont_j;
			_title.text = "アニマルリスト";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(0,346,-24);
			
			// The event button is kept only while a price event or a free summon is running.
			if(Global._summonsPriceEvent == false && PopupUpgradeShopN.freeSummon == false)
			{
				Destroy(_btnEvent.gameObject);
			}
		}
		else
		{
			if(Global._summonsPriceEvent == false && PopupUpgradeShopN.freeSummon == false)
			{
				Destroy(_btnEvent.gameObject);
			}
		}

		RefleshEventSummon();
		transform.localPosition = new Vector3(0,0,700);
		
		PopupBaseStart(true);		
	}
	
	/// <summary>
	/// Each cell's _index points into _animalLevelData. Unowned animals become dark silhouettes,
	/// and the upgrade badge shows only above level 1.
	/// </summary>
	public void Reflesh()
	{
		foreach(AnimalListItem temp in _itemList_)
		{
			AnimalInfo data = Global.instanse._animalLevelData[temp._index];
			
			if(data._upgrade <= 0)
			{
				temp._animalTexture.color = new Color(0,0,0,0.5f);
			}
			else
			{
				temp._animalTexture.color = Color.white;
			}
			
			if(data._upgrade > 1)
			{
				temp._upgrade.active = true;
				temp._upgrade.text = data._upgrade.ToString();
			}
			else
			{
				temp._upgrade.active = false;
			}
		}
	}
	
	void ActionLoad()
	{
		//生成
		GameObject itemBase = (GameObject)Resources.Load("Prefab/AnimalListItem");
		
		int ree = 0;
		foreach(AnimalInfo data in Global.instanse._animalLevelDataOrder)
		{
			if(data._open || data._upgrade > 0)
			{
				ree++;
			}
		}
		int amount = ree;
		
		// There are at most five rows. Each row's first cell is the prefab's Line1 child, and up
		// to eleven more are cloned from it, so at most 60 cells. The clone at j goes to column
		// j%4 and row j/4; for example, j=5 lands at x -70, y 44. _waitFrame holds the row number.
		for(int i = 0; i < 5; i++)
		{
			if(amount <= 0)break;

			GameObject line = NGUITools.AddChild(_grid.gameObject,itemBase);
			AnimalListItem temp = line.transform.FindChild("Line"+1).GetComponent<AnimalListItem>();
			temp._waitFrame = i;
			
			_itemList_.Add(temp);
			amount--;
			
			for(int j = 1;j < 12; j++)
			{
				if(amount <= 0)break;
				
				AnimalListItem item = NGUITools.AddChild(line.gameObject,temp.gameObject).GetComponent<AnimalListItem>();
				_itemList_.Add(item);
				item.transform.localPosition = new Vector3(-210+140*(j%4),240-196*(j/4),0);
				item._waitFrame = i;
				amount--;
			}
		}
		
		//必要なアニマルでアイテムのインデックスを合わせる
		int i2 = 0;
		// This pass walks the same order with the same filter as the count, so the n-th visible
		// animal fills the n-th cell.
		foreach(AnimalInfo data in Global.instanse._animalLevelDataOrder)
		{
			if(data._open || data._upgrade > 0)
			{
				_itemList_[i2]._index = data._orderHelpIndex;
				
				if(data._class == 4)
				{
					_itemList_[i2]._bg.spriteName = "animalListBg"+data._class;
				}
				else
				{
					_itemList_[i2]._bg.spriteName = "animalListBg"+data._class;
				}
				_itemList_[i2]._bg.MakePixelPerfect();
				_itemList_[i2]._animalName.text = Global.instanse.GetString((EString)218+data._orderHelpIndex);
				
				// The gem icon is removed for free animals; the gift icon is always removed.
				if(data._cost <= 0) 
				{
					GameObject.DestroyImmediate(_itemList_[i2]._gem);
				}
				
				GameObject.DestroyImmediate(_itemList_[i2]._gift);
				i2++;
			}
		}
		
		Reflesh();
		_grid.Reposition();
		
        // Needs the upgrade shop popup to be open. It is moved to x 3000, keeping its z.
        temp_shop = PopupUpgradeShopN._instance.transform.localPosition;
		PopupUpgradeShopN._instance.transform.localPosition = new Vector3(3000,0,temp_shop.z);
	}
	
	void Update()
	{
		if(_summonsFreeIcon != null)
		{
			Vector3 temp = _summonsFreeIcon.cachedTransform.localPosition;
			// The free icon sways on x between -3 and 3 following a sine of time.
			temp.x = Mathf.Sin(Time.time*10)*3;
			_summonsFreeIcon.cachedTransform.localPosition = temp;
		}
	}
	
	public void BtnClose()
	{
		PopupUpgradeShopN._instance.transform.localPosition = temp_shop;
		
		PopupBaseDestroy(false);
	}
	
	void BtnSummons()
	{
		// Summoning is allowed when the cherries cover the price or a free summon is available;
		// otherwise the cherry-shortage popup opens.
		if(Global._allCherryCount >= Global._summonsPrice || PopupUpgradeShopN.freeSummon)
		{
			//召喚して良し
			TopUIManager.instance.OpenAniSummWindow();
		}
		else
		{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}
}
