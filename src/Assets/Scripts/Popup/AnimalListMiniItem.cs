using UnityEngine;
using System.Collections;

// One animal (or monster, or "NONE") of PopupAnimalListMini: clicking it puts it in the slot
// PopupUpgradeShopN._slotIndex (the monster slot for monsters), as PopupEquip and PopupAnimalDetail do.
public class AnimalListMiniItem : MonoBehaviour
{
	public UILabel _animalName;
	public UITexture _animalTexture;
	public UISprite _bg;
	public UILabel _powerCount;
	public UISprite _used;
	public UISprite _textBg;

	[System.NonSerialized]
	public int _index;
	[System.NonSerialized]
	public int _indexAnimal;
	[System.NonSerialized]
	public bool _monster = false;
	[System.NonSerialized]
	public bool _select = false;

	void OnClick()
	{
		if(_select)
			return;

		if(_monster)
		{
			CommandManager.instanse.AddCommend("slotboss.php", "," + (_indexAnimal + 1), CommandDelegate_Slot, true);
			return;
		}

		int slot = PopupUpgradeShopN._slotIndex;
		int before = Global.instanse._animalSlotData[slot]._index;
		string data = "," + (int)(_indexAnimal < 0 ? BlockType.none : Global.instanse._animalLevelData[_indexAnimal]._type) + "," + slot;
		if(before >= 0 && _indexAnimal >= 0)
			CommandManager.instanse.AddCommend("slotswapanib.php", data + "," + (int)Global.instanse._animalLevelData[before]._type, CommandDelegate_Slot, true);
		else
			CommandManager.instanse.AddCommend("slotanib.php", data, CommandDelegate_Slot, true);
	}

	IEnumerator CommandDelegate_Slot(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			if(_monster)
			{
				Global._bossSlot = _indexAnimal + 1;
			}
			else
			{
				int slot = PopupUpgradeShopN._slotIndex;
				int before = Global.instanse._animalSlotData[slot]._index;
				if(before >= 0)
					Global.instanse._animalLevelData[before]._slot = -1;
				if(_indexAnimal >= 0)
				{
					if(Global.instanse._animalLevelData[_indexAnimal]._slot >= 0)
						Global.instanse._animalSlotData[Global.instanse._animalLevelData[_indexAnimal]._slot]._index = -1;
					Global.instanse._animalLevelData[_indexAnimal]._slot = slot;
				}
				Global.instanse._animalSlotData[slot]._index = _indexAnimal;
			}
			PopupUpgradeShopN._instance.RefleshAnimal();
		}

		Global.AudioPlay(Global.instanse._audioGetCherry);
		PopupAnimalListMini._instance.BtnClose();
		yield return null;
	}
}
