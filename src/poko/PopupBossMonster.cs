/*
 * Shows the result of a boss battle for the monster at Global._bossAtkTmp in _monsterData,
 * choosing the win or loss layout from Global._bossClear. Start also applies the rewards it
 * displays: gems go to _gemCount, cherries to _allCherryCount, and a win raises the monster's
 * _upgrade. BtnClose removes the win particle, resets the boss flags and loads the Menu scene
 * before destroying the popup.
 */
using UnityEngine;

/// <summary>
/// ボス戦のモンスター詳細
/// </summary>
public class PopupBossMonster : PopupBase 
{
	public UITexture 	_bg;
	public UITexture	_monsterTexture;
	public GameObject   _monsterFace;
	public UITexture	_simbol;
	public UISprite		_btnName;
	public UILabel		_title;
	public UILabel		_monsterName;
	public UILabel		_info;
	public UILabel		_cherry;
	public UILabel		_key;
	public UILabel		_jewel;
	public UILabel		_animal;
	public UISlider		_vsMonsterValue;
	private GameObject	particle;

	public AudioClip			_audioFail;			// ボスに負けた時のSE
	public AudioClip			_audioSuccess;		// 勝った時のSE

	//静的インスタンス化
	public static PopupBossMonster	instance = null;
	void Awake()
	{
		//静的インスタンス化
		instance = this;
		
		// Japanese fonts and sprites are swapped only when _title is assigned; the other labels
		// are then used without a check.
		if(Global.systemLanguage == SystemLanguage.Japanese && _title != null)
		{
			_title.font				= Global.instanse._titleFont_j;
			_title.text				= "ボスモンスター";
			_title.SpacingX			= -5;
			_title.MakePixelPerfect();
			
			_monsterName.font		= Global.instanse._shadowFont_j;
			_info.font				= Global.instanse._shadowFont_j;
			_info.text				= "モンスター獲得\n";
			_info.SpacingX			= -5;
			_btnName.spriteName		= "close_j";
			_btnName.MakePixelPerfect();
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		bool win = false;
		
		int count	= Global._bossCount;

		win = Global._bossClear;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_monsterName.text = Global.instanse._monsterData[Global._bossAtkTmp]._nameJ;
		}else
		{
			_monsterName.text = Global.instanse._monsterData[Global._bossAtkTmp]._name;
		}

		// モンスターのイメージ
		if(Global.instanse._monsterData[Global._bossAtkTmp]._index == -1)
		{
			// Same naming as the boss list: no _index gives Texture/Boss/m plus the 1-based
			// position, e.g. _bossAtkTmp 2 gives m003.
			_monsterTexture.mainTexture	= Resources.Load("Texture/Boss/m" + string.Format("{0:D3}", Global._bossAtkTmp + 1))as Texture;
		}else
		{
			_monsterTexture.mainTexture	= Resources.Load("Texture/Boss/" + string.Format("{0:D3}", Global.instanse._monsterData[Global._bossAtkTmp]._index + 1))as Texture;
		}

		// The icon is chosen by position alone, e.g. _bossAtkTmp 2 loads AnimalIcon/003.
		_simbol.mainTexture				= Resources.Load("AnimalIcon/" + string.Format("{0:D3}",Global._bossAtkTmp + 1)) as Texture;
		_simbol.MakePixelPerfect();



		// チェリー
		_cherry.text	= Global._cherryCount.ToString();
		
		// キー
		int key			= Global._rewardItemKeyCount + 1;
		// Shows one more than _rewardItemKeyCount; this value is only displayed, not added to any
		// count here.
		_key.text		= key.ToString();

		// エサガチャ
		_animal.text	= Global._rewardItemAnimalTicketCount.ToString();

		/// 背景 + モンスターの名前
		if(win)
		{
			_bg.mainTexture	= null;
			_bg.material 	= null;
			_bg.mainTexture = Resources.Load("Texture/bossClear") as Texture;

			_info.gameObject.SetActive(true);
			_monsterFace.gameObject.SetActive(true);
			_vsMonsterValue.gameObject.SetActive(false);

			// particle生成
			GameObject obj	= Resources.Load("Prefab/Particle") as GameObject;
			// Kept in a field so BtnClose can destroy it; it is not parented to the popup.
			particle		= Instantiate(obj) as GameObject;
			particle.transform.position	= new Vector3(0, 2.5f, 2.4f);

			// SE
			if(_audioSuccess != null)
			{
				Global.AudioPlay(_audioSuccess);
			}

			// チャンス＋		
			Global.instanse._monsterData[Global._bossAtkTmp]._upgrade++;
			
			// ジュエル
			int jewel;
			
			// 初めて倒した時はジュエルが＋でる
			if(Global.instanse._monsterData[Global._bossAtkTmp]._upgrade == 1)
			{
				// _upgrade was just incremented, so 1 marks the first win: with
				// _rewardItemGemCount 3 the first win pays 5 gems and later wins pay 3.
				jewel		= Global._rewardItemGemCount + 2;
			}else
			{
				jewel		= Global._rewardItemGemCount;
			}

			_jewel.text		= jewel.ToString();
			// Gems are credited when the result is shown, not when the popup closes.
			Global._gemCount	+= jewel;

		}else
		{
			_bg.mainTexture	= null;
			_bg.material 	= null;
			_bg.mainTexture = Resources.Load("Texture/bossIng") as Texture;
			
			_vsMonsterValue.gameObject.SetActive(true);
			_monsterFace.gameObject.SetActive(false);
			_info.gameObject.SetActive(false);
			
			// ジュエル
			int jewel		= Global._rewardItemGemCount;
			_jewel.text		= jewel.ToString();
			Global._gemCount	+= jewel;
			
			// ボスのHPゲージ(今回のバトルでつかったHP)
			_vsMonsterValue.sliderValue = (float)Global._bossHP / (float)Global._bossHPMax;
			
			// SE
			if(_audioFail != null)
			{
				Global.AudioPlay(_audioFail);
			}
		}
		
		// 累計チェリーゲット数
		Global._allCherryCount += Global._cherryCount;

		// In both outcomes this battle's cherries are added to the running total before the popup
		// opens.
		PopupBaseStart(false);
	}

	/* 閉じる */
	void BtnClose()
	{
		// パーティクルの消去
		if(particle != null)
		{
			Destroy(particle);
		}
		
		// Both boss flags are reset before the Menu scene is loaded.
		Global._bossClear		= false;
		Global._isBossStage		= false;
		
		// ボスがマップにのこってしまうので、一旦リセット
		Global.LoadingScene("Menu");

		PopupBaseDestroy(false);
	}

	void OnDestroy()
	{
		instance = null;
	}
}
