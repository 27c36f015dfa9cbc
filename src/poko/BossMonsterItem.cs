using UnityEngine;

// One monster of the boss battle list (PopupBossBattle): clicking it picks that monster to fight
// and opens the item shop in boss mode, where the battle starts.
public class BossMonsterItem : MonoBehaviour
{
	public UITexture _monsterImg;
	public UILabel _monsterName;
	public UILabel _monsterPower;
	public UILabel _keyCount;

	[System.NonSerialized]
	public int _index;
	[System.NonSerialized]
	public int _upg;
	[System.NonSerialized]
	public int _monsterKey;

	void OnClick()
	{
		Global._bossAtkTmp = _index;
		Global._currBossKey = _monsterKey;
		Global._currBossHp = Global._bossHPMax;
		if(_index != Global._bossAtk || Global._bossHP <= 0)
		{
			Global._bossHP = Global._bossHPMax;
			Global._bossPrevHp = -1;
		}
		Global._isBossStage = true;
		TopUIManager.instance.OpenItemShopWindow();
		PopupBossBattle.instance.BtnClose();
	}
}
