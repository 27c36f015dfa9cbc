/*
 * Shows the boss list popup. Start sets localized text and the key count, then adds one grid item
 * per entry of Global.instanse._monsterData with its texture, power text, name and key cost.
 * Update and UpdateFreeKey share freeKeyLefttime and switch between the free-key button and a
 * countdown, re-checking when the countdown runs out. Awake and OnDestroy keep the static instance
 * in step with the live popup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ポップアップ　ボス一覧
/// </summary>
public class PopupBossBattle : PopupBase
{
	public UILabel 			_title;
	public UILabel			_userkey;
	public UISysFontLabel 	_lblDescription;
	public GameObject		_monsterItem;
	public UIGrid			_grid;
	public UITexture		_bg;

	// 無料バトルキー表示
	public GameObject		_btnFreeKey;
	public UILabel			_lbTextLeftTimeFreeKey;		// 無料バトルキーのタイム表示用テキスト
	public UILabel			_lbLeftTimeFreeKey;			// 無料バトルキーのタイム表示
	public GameObject		_imgFreeKey;				// 無料バトルキーの画像
	/// <summary>
	/// Seconds until the free key is available, as returned by Global.LeftTime; UpdateFreeKey
	/// treats a negative value as available and zero or more as still counting down.
	/// </summary>
	private int				freeKeyLefttime			= 0;
	/// <summary>
	/// Reused by Update each frame to build the countdown text.
	/// </summary>
	private string			tmpText					= string.Empty;		// 一時保存用

	
	//静的インスタンス化
	public static PopupBossBattle	instance = null;
	/// <summary>
	/// The last popup to wake becomes instance, and OnDestroy clears it again.
	/// </summary>
	void Awake()
	{
		//静的インスタンス化
		instance = this;
	}

	IEnumerator Start () 
	{
		// 日本語の場合、フォントと文字を入れ替える
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font				= Global.instanse._titleFont_j;
			_title.text				= "ボスバトル";
			_title.SpacingX			= -5;
			_title.MakePixelPerfect();
			_lbTextLeftTimeFreeKey.text	= "TIME";
		}
		
		// 説明文
		_lblDescription.Text	= Global.instanse.GetString(EString.eBossBattleDescription);
		
		// 背景画像
		_bg.mainTexture = Resources.Load("Texture/bossbattleBg") as Texture;
		
		// キーの残数
		_userkey.text = Global._bossKeyCount + "/50";

		// 無料のバトルキーを購入可能か
		UpdateFreeKey();
		
		// キーの数にあわせて位置の場所をかえる 
		if(Global._bossKeyCount < 10)
		{
			// Fewer than 10 keys means a one-digit count, so the free-key group sits at x -22;
			// from 10 keys up it moves to x -7.
			_btnFreeKey.transform.parent.localPosition = new Vector3(-22f, 163f, -10f);
		}else
		{
			_btnFreeKey.transform.parent.localPosition = new Vector3(-7f, 163f, -10f);
		}
		
		// 表示モンスター一覧
		int count = 0;
		// count follows the loop position, so each item's _index and fallback texture number match
		// the entry's position in _monsterData.
		foreach(MonsterData mInfo in Global.instanse._monsterData)
		{
			GameObject obj = NGUITools.AddChild(_grid.gameObject, _monsterItem);
			BossMonsterItem	item = obj.GetComponent<BossMonsterItem>();
			
			int index = Global.instanse._monsterData[count]._index;

			// With no _index the texture is named by position with an m prefix, e.g. count 0 gives
			// Texture/Boss/m001; otherwise _index 4 gives Texture/Boss/005.
			if(index == -1)
			{
				item._monsterImg.mainTexture = Resources.Load("Texture/Boss/m" + string.Format("{0:D3}", count + 1)) as Texture;
			}else
			{
				item._monsterImg.mainTexture = Resources.Load("Texture/Boss/" + string.Format("{0:D3}",index + 1)) as Texture;
			}

			// A temporary AnimalInfo carries the monster's power, properties and upgrade into
			// PopupUpgradeShopN.GetAnimalInfoString, which produces the item's power text.
			AnimalInfo info			= new AnimalInfo();
			info._tempMonster		= true;
			info._power				= mInfo._power;
			info._property			= (AnimalProperty)mInfo._property;
			info._property2			= (AnimalProperty)mInfo._property2;
			info._propertyPower		= (int)mInfo._propertyPower;
			info._propertyPower2	= (int)mInfo._propertyPower2;
			info._upgrade			= mInfo._upgrade;

			item._monsterPower.text	= PopupUpgradeShopN.GetAnimalInfoString(info,false);

			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				item._monsterName.text	= mInfo._nameJ;
			}else
			{
				item._monsterName.text	= mInfo._name;
			}
			
			item._upg				= mInfo._upgrade;
			item._monsterKey		= mInfo._key;
			item._keyCount.text		= mInfo._key.ToString();
			item._index				= count;
			
			count ++;
		}
		
		// Lays out the children added above in grid order.
		_grid.Reposition();
		
		PopupBaseStart();
		
		yield return null;
	}

	void Update () 
	{
		// The countdown only ticks while its label is shown, which UpdateFreeKey enables while the
		// free key is not yet available.
		if(_lbLeftTimeFreeKey.gameObject.activeInHierarchy)
		{
			// 1分以上はMM:SS、1分以内はSS
			freeKeyLefttime	= Global.LeftTime(Global._freeBossKeyTimer);
			// At zero or below UpdateFreeKey re-checks; if LeftTime returns exactly 0 the labels
			// stay visible and the re-check repeats every frame until the value turns negative.
			if(freeKeyLefttime > 0)
			{
				// Minutes come from integer division and seconds from the remainder: 125 s gives
				// 2:05, 45 s gives 0:45.
				if(freeKeyLefttime / 60 > 0)
				{
					tmpText = string.Format("{0:D1}", freeKeyLefttime / 60) + ":"; // 分数
				}else
				{
					tmpText	= "0:";
				}

				tmpText += string.Format("{0:D2}", freeKeyLefttime % 60);		// 秒数
				
				_lbLeftTimeFreeKey.text	= tmpText;
			}else
			{
				// 無料アイテム購入表示更新
				UpdateFreeKey();
			}
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/* 閉じる */
	public void BtnClose()
	{
		PopupBaseDestroy(false);
	}
	
	/* 無料バトルキー */
	public void BtnFreeKey()
	{
		TopUIManager.instance.OpenFreeBossKeyWindow();
		// The popup closes right after TopUIManager is asked to open the free-key window.
		BtnClose();
	}
	
	/* 無料バトルキー表示更新 */
	public void UpdateFreeKey()
	{
		// 無料のバトルキーを購入可能か
		freeKeyLefttime	= Global.LeftTime(Global._freeBossKeyTimer);
		
		// The button and its image appear only when free keys are on sale and the timer has run
		// out (negative); every other case hides both.
		if(Global._sellFreeBossKey)
		{
			if(freeKeyLefttime < 0)
			{
				_btnFreeKey.SetActive(true);
				_imgFreeKey.SetActive(true);
			}else
			{
				_btnFreeKey.SetActive(false);
				_imgFreeKey.SetActive(false);
			}
		}else
		{
			_btnFreeKey.SetActive(false);
			_imgFreeKey.SetActive(false);
		}
		
		// 無料バトルキーを購入できるまでの残り時間
		// 0以上ならアイテム購入できない
		if(freeKeyLefttime >= 0)
		{
			// The countdown labels depend on the timer alone, not on _sellFreeBossKey, so they can
			// show while the button stays hidden.
			_lbTextLeftTimeFreeKey.gameObject.SetActive(true);
			_lbLeftTimeFreeKey.gameObject.SetActive(true);
		}else
		{
			_lbTextLeftTimeFreeKey.gameObject.SetActive(false);
			_lbLeftTimeFreeKey.gameObject.SetActive(false);
		}
	}
}
