/*
 * Runs a hexagonal match board: the player drags a path through touching blocks of one type, and
 * releasing three or more pops them, scores them, attacks the enemy and refills the columns.
 * EndBlockSelect and the bomb, rainbow, thunder, lucky and item coroutines mark blocks ePang and
 * then call BlockUpdata. BlockUpdata moves popped blocks to the top of their column, spawns
 * rainbows, animals and items, and schedules a recount of matchable groups. Update drives the
 * star, fever and combo timers and the idle hint. Most of these coroutines clear the static
 * _canSelectBlock while they run and set it again when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockManager : MonoBehaviour {
	/// <summary>
	/// Set to the live board in Awake; the pool factories and the coroutines reach the board
	/// through this static reference.
	/// </summary>
	public static BlockManager instanse = null;
	/// <summary>
	/// Gate for player input: StartBlockSelect, EndBlockSelect and DragBlockSelect refuse to start,
	/// end or extend a path while it is false. The star-mode, fever and animal timers in Update
	/// only count down while it is true, so running effects pause them.
	/// </summary>
	public static bool _canSelectBlock = false;
	/// <summary>
	/// Type per cell, indexed [row, column], the reverse of _block[column][row]. BlockUpdata writes
	/// each column's types here after recycling, and its last loop copies the entry into any block
	/// still of type none, so the refill comes from whatever this array holds at that point.
	/// </summary>
	public static BlockType[,] _blockType = new BlockType[Global._blockHeightCount, Global._blockWidthCount];
	public static BlockAttribute1[,] _blockAttr1 = new BlockAttribute1[Global._blockHeightCount, Global._blockWidthCount];
	public static BlockAttribute2[,] _blockAttr2 = new BlockAttribute2[Global._blockHeightCount, Global._blockWidthCount];
	/// <summary>
	/// Minimum path length that pops. EndBlockSelect also uses pangRule - 1 as the index of the
	/// block that launches the attack, and blocks past this count get staggered pops.
	/// </summary>
	public static int pangRule = 3;
	
	/// <summary>
	/// Number of matchable groups found by UpdataCanPangCount, each rainbow or bomb counting as its
	/// own group; GetHintNew offers no hint while it is zero.
	/// </summary>
	[System.NonSerialized] public int _canPangCount = 0;
	/// <summary>
	/// Total blocks inside those groups, each rainbow or bomb counting once.
	/// </summary>
	[System.NonSerialized] public int _canPangAllBlockCount = 0;
	/// <summary>
	/// Frame countdown for the deferred recount. BlockUpdata sets it to 2, and on the next playing
	/// frame Update lowers it to 1, sees 1, zeroes it and calls UpdataCanPangCount. A 1 set
	/// directly would be lowered to 0 first and never trigger. GetHintNew refuses to run while it
	/// is non-zero, because the group numbers are stale then.
	/// </summary>
	[System.NonSerialized] public int call_UpdataCanPangCount = 0;

	public Block 		_objBlock;
	public UISprite 	_objBlockConnect;
	public BlockBack	_objBlockBack;
	public UITexture 	_blockBackGround;
	public UITexture 	_blockCombo;
	public UITexture 	_blockComboBack;
	public UIPanel 		_panelBlock;
	public UIPanel 		_panelGame;
	public UIPanel 		_panelBack;
	public Camera 		_blockCamera;

	public EffectAttack _objEffectAttackNormal;
	public EffectAttack _objEffectAttackStar;
	public EffectLuckyAttack _objLuckyEffect;
	public EffectSprite	_objEffectPangNormal;
	public GameObject 	_objEffectPangKey;
	public GameObject 	_objEffectEventBall;
	public GameObject 	_objThunderboltPang;
	public GameObject 	_objRewardCherry;
	public GameObject 	_objRewardKey;
	public GameObject 	_objRewardAnimalTicket;
	public GameObject 	_objRewardGem;
	public GameObject 	_objBlockStone;
	public BlockAnimalIcon 	_objBlockAnimalIcon;
	public ItemCherry _objItemCherry;
	public ItemItem _objItemItem;
	public GameObject _objLuckyBlock;
	public Rainbow _objRainbow;

	public GameObject _objExitBlockGuide;
	public GameObject _objIceBreakEffect;
	
	/// <summary>
	/// Every block of the grid in a shuffled order built in Start. Code that wants a random block
	/// starts at a random index and walks forward with wrap-around, so each block is reached once
	/// per pass.
	/// </summary>
	[System.NonSerialized] public Block[] 	_randomBlocks;
	/// <summary>
	/// While true, Update runs down _timerAnimalAdd, and BlockUpdata places an animal once that
	/// timer is below zero, clearing this flag.
	/// </summary>
	[System.NonSerialized] public bool 		_requestAnimalBlock;
	
	public CGameObjectPool<EffectSprite> effectPangNormalPool;
	public CGameObjectPool<EffectAttack> effectAttackNormalPool;
	public CGameObjectPool<EffectAttack> effectAttackStarPool;

	/// <summary>
	/// One list per column, with index 0 as the bottom row. List order is the vertical order:
	/// BlockUpdata removes popped blocks and appends them at the end, then rewrites _indexY, which
	/// GetCloseBlock depends on.
	/// </summary>
	[System.NonSerialized] public List<Block>[] 	_block = new List<Block>[Global._blockWidthCount];
	/// <summary>
	/// Six combo bar textures, one per bar entry; Start fills slots 1 to 5 with clones of
	/// _blockCombo stacked upward.
	/// </summary>
	List<UITexture> 				_blockComboList = new List<UITexture>(new UITexture[6]);
	List<UITexture> 				_blockComboBackList = new List<UITexture>(new UITexture[6]);
	/// <summary>
	/// Blocks on the current drag path in order. Index 0 fixes the type the path must match, and
	/// the last entry is where the next block must touch.
	/// </summary>
	[System.NonSerialized] public 	List<Block>	_selectBlocks = new List<Block>();
	/// <summary>
	/// Connector lines between path blocks, destroyed whenever a path ends or is cancelled.
	/// </summary>
	List<GameObject> 				_blockConnect = new List<GameObject>();
	/// <summary>
	/// Widgets tinted by SetColor. It is filled once in Start from _panelBlock, so widgets added to
	/// the panel later are not tinted.
	/// </summary>
	List<UIWidget> 					_listWidget = new List<UIWidget>();

	public BlockEventBall 			_objBlockEventBall;

	// 아이템_순번
	int			makeSpinItem_paint = 0;
	/// <summary>
	/// Spin item state armed in Start: makeSpinItem_paint counts paint items still to place (2 when
	/// armed), and the star and blueberry flags each stand for a single item.
	/// </summary>
	bool 		makeSpinItem_star = false;
	bool 		makeSpinItem_bluetime = false;

	/// <summary>
	/// Seconds until the next spin item may appear; Update lowers it during play and BlockUpdata
	/// places the item once it is negative.
	/// </summary>
	float 			timeSpinItem;

	/// <summary>
	/// Seconds before a requested animal may appear; BlockUpdata resets it to 3, or 1 on boss
	/// stages, after placing one.
	/// </summary>
	float 			_timerAnimalAdd = 1.0f;
	float			 _selectBlockAudioTimer = 0;
	public GameObject _objIceBlock;

	
	/// <summary>
	/// Queue of selection sounds. Update plays the head clip at most once every 0.07 unscaled
	/// seconds, so a fast drag does not stack several sounds in one frame.
	/// </summary>
	[System.NonSerialized] public List<AudioClip> 	_selectBlockAudio = new List<AudioClip>();
	[System.NonSerialized] public Texture textureThrow = null;
	//시간보너스
	bool makeTimeBonusItem0 = false;
	/// <summary>
	/// Armed together by SetTimeBonusItem. BlockUpdata spends them one at a time, in the order 0,
	/// 1, 2, as the time left drops under 30, 20 and 10 seconds.
	/// </summary>
	bool makeTimeBonusItem1 = false;
	bool makeTimeBonusItem2 = false;
	
	public AudioSource		bgmStarMode = null;
	public AudioClip 		audio_ItemSelect = null;
	public AudioClip 		audio_ItemPaint = null;
	public AudioClip 		audio_ItemStar = null;

	/// <summary>
	/// Decided in Start: only on non-boss, non-bonus stages from level 20, and then only when
	/// _dailyPlayCount is even.
	/// </summary>
	[System.NonSerialized] public bool makeBossKey = false;
	[System.NonSerialized] public bool getBossKey = false;

	public UITexture comboFeverSideEffect1;
	public UITexture comboFeverSideEffect2;
	public Texture comboFeverGradeTexture2;
	public Texture comboFeverGradeTexture3;
	public GameObject objComboFeverCenterEffect;
	public GameObject objComboFeverTopEffect;
	public GameObject aa;
	public Texture2D[] _pokoItem;
	public UITexture __pokoItem;

	RaycastHit _lastHitBlock;

	#region 루키 블럭 만들기 관련
	/// <summary>
	/// Static, so it carries over from stage to stage: the number of eligible stages left before
	/// lucky blocks are scheduled again. -1 means it has not been rolled yet.
	/// </summary>
	static int 	luckyMakeStageCount			= -1;
	/// <summary>
	/// Lucky blocks still to make this stage: 0, 1 or 2.
	/// </summary>
	int			luckyMakeNum				= 0;
	/// <summary>
	/// Once _leftGameTime falls below this value, DragBlockSelect starts counting selected blocks
	/// toward the next lucky block.
	/// </summary>
	float		luckyMakeMakeTime			= 0.0f;
	/// <summary>
	/// Selected blocks still needed before the block just added becomes lucky.
	/// </summary>
	int			luckyMakeBlockCount			= 0;
	#endregion


	/// <summary>
	/// Sets instanse first, because the pang pool factory reaches the panel through it. Clears the
	/// static per-cell arrays, which outlive any one BlockManager, and creates the three effect
	/// pools. The attack-effect factories deactivate each new effect so pooled effects start
	/// hidden.
	/// </summary>
	void Awake()
	{
		instanse = this;
		
		for(int h=0; h<Global._blockHeightCount; ++h)
		{
			for(int w=0; w<Global._blockWidthCount; ++w)
			{
				_blockType[h,w] = BlockType.none;
				_blockAttr1[h,w] = BlockAttribute1.eNone;
				_blockAttr2[h,w] = BlockAttribute2.eNone;
			}
		}

		effectPangNormalPool = new CGameObjectPool<EffectSprite>( 42, delegate() { 
			EffectSprite blockEffectPang = NGUITools.AddChild(instanse._panelBlock.gameObject, instanse._objEffectPangNormal.gameObject).GetComponent<EffectSprite>();
			return blockEffectPang;
		});
		effectAttackNormalPool = new CGameObjectPool<EffectAttack>( 42, delegate() { 
			EffectAttack effect = NGUITools.AddChild(_panelGame.gameObject, _objEffectAttackNormal.gameObject).GetComponent<EffectAttack>();
			effect.gameObject.SetActive(false);
			return effect;
		});
		effectAttackStarPool = new CGameObjectPool<EffectAttack>( 100, delegate() { 
			EffectAttack effect = NGUITools.AddChild(_panelGame.gameObject, _objEffectAttackStar.gameObject).GetComponent<EffectAttack>();
			effect.starMode = true;
			effect.gameObject.SetActive(false);
			return effect;
		});
	}
	public Thunderbolt _objThunderbolt;

	float _makeStartX = 0.0f;
	/// <summary>
	/// Largest 0.8 + Reposition result seen by BlockUpdata; this class only ever raises it.
	/// </summary>
	[System.NonSerialized] public float _daltaBlockReposition = 0.0f;

	/// <summary>
	/// Builds the board and the per-stage state. The order matters: the columns must exist before
	/// _randomBlocks is filled, MakeWidgetList and UpdataCanPangCount need the blocks in place, and
	/// the combo clones copy _blockCombo before the bar is hidden.
	/// </summary>
	void Start ()
	{
		this.comboFeverSideEffect1.gameObject.transform.parent.gameObject.SetActive(false);
		this.comboFeverSideEffect2.gameObject.transform.parent.gameObject.SetActive(false);

		// Example: level 25 on a normal stage with a daily play count of 4 sets makeBossKey; a
		// count of 5 leaves it false.
		if(!Global.IsBossStage() && Global._level >= 20 && !Global.instanse._bonusStage)
		{
			if(Global._dailyPlayCount % 2 == 0)
			{
				makeBossKey = true;
			}
			Debug.Log(makeBossKey);
		}

		Block._objLucky = null;

		LevelManager.instanse.RequestStartBlock();

		if(Global.IsBossStage())
		{
			// The number is zero-padded to three digits, so boss level 7 loads
			// Texture/ThrowShop/m007. The normal branch builds Texture/Throw/007 the same way from
			// _userUpgrade.
			textureThrow = Resources.Load("Texture/ThrowShop/m" + string.Format("{0:D3}", Global._bossBlockLevel)) as Texture;
			this.audio.clip = Resources.Load("Audio/feverBgmBoss") as AudioClip;
		}
		else
		{
			textureThrow = Resources.Load("Texture/Throw/" + string.Format("{0:D3}", Global._userUpgrade)) as Texture;
		}
		
		// Half the total width, used to centre the columns. With 7 columns and an X offset of 100
		// it is 300, giving columns at -300, -200 … 300.
		_makeStartX = (Global._blockWidthCount - 1) * 0.5f * Global._blockOffsetX;
		
		int idx = 0;
		for( int w = 0; w < Global._blockWidthCount; ++w )
		{
			float offset = 0.0f;
			// Even columns get an extra half cell of height. This matches GetCloseBlock, where an
			// even column's diagonal neighbours are on the same row and one row lower.
			if( w % 2 == 0 )
			{
				offset = Global._blockOffsetY * 0.5f;
			}
			
			_block[w] = new List<Block>();
			for( int h = 0; h < Global._blockHeightCount; ++h )
			{
				GameObject objBlock = NGUITools.AddChild(_panelBlock.gameObject, _objBlock.gameObject);
					
				Block blockCom = objBlock.GetComponent<Block>();
				// Create gets the row and column, which must match the block's place in _block[w].
				blockCom.Create(h, w);
				_block[w].Add(blockCom);
				
				// Each block is placed _blockHeightCount row heights above its own row position,
				// and BlockStart later calls Reposition on each one.
				float pos_z = Global._blockStartY + Global._blockOffsetY * (Global._blockHeightCount + h + 0.5f) + offset;
				objBlock.transform.localPosition = new Vector3(-_makeStartX + Global._blockOffsetX * w,	pos_z, -3.0f);
				blockCom._firstPosX = -_makeStartX + Global._blockOffsetX * w;

				++idx;
			}
		}
		// Shuffle every block into _randomBlocks. Each block tries a random slot and, if it is
		// taken, steps forward with wrap-around to the next free one. The probe loop runs at most
		// idx times, which always finds a free slot because fewer than idx slots are filled at
		// that point.
		_randomBlocks = new Block[idx];
		for(int i=0; i<idx; ++i)
		{
			_randomBlocks[i] = null;
		}

		for( int w = 0; w < Global._blockWidthCount; ++w )
		{
			for( int h = 0; h < Global._blockHeightCount; ++h )
			{
				int findIdx = Random.Range(0, idx);
				for(int i=0; i<idx; ++i)
				{
					if(_randomBlocks[findIdx] == null)
					{
						_randomBlocks[findIdx] = _block[w][h];
						break;
					}
					else
					{
						++findIdx;
						if(findIdx >= idx)
							findIdx = 0;
					}
				}
			}
		}

		// Collected after the blocks exist, so that SetColor can tint them.
		MakeWidgetList(_panelBlock.gameObject);

		// First count of matchable groups, so hints work from the first frame.
		UpdataCanPangCount();



		_blockComboList[0] = _blockCombo;
		// Slot 0 is the scene texture; slots 1 to 5 are clones placed one _blockOffsetY apart
		// above it.
		for(int cc=1; cc<_blockComboList.Count; ++cc)
		{
			GameObject obj = Instantiate(_blockCombo.gameObject) as GameObject;
			obj.transform.parent = this._blockCombo.transform.parent;
			obj.transform.localPosition = this._blockCombo.transform.localPosition + Vector3.up * Global._blockOffsetY * cc;
			obj.transform.localScale = this._blockCombo.transform.localScale;
			_blockComboList[cc] = obj.GetComponent<UITexture>();
		}
		_blockComboBack.gameObject.active = false;

		// Outside bonus stages the bar starts hidden; fever, star mode and combos switch its
		// entries on.
		if(Global.instanse._bonusStage == false)
		{
			for(int cc=0; cc<_blockComboList.Count; ++cc)
			{
				_blockComboList[cc].gameObject.active = false;
			}
		}
	
		// Seeds Unity's generator from Global.GetTime after the board shuffle; the lucky and spin
		// rolls below use the new seed.
		Random.seed = Global.GetTime();

		// The first time Start runs, the countdown is rolled from 0 to _luckBlockMakeMax - 1. On
		// eligible stages (not bonus, not a credit game, level 5 or more), a countdown at or below
		// zero schedules lucky blocks for this stage and rerolls the countdown in
		// [_luckBlockMakeMin, _luckBlockMakeMax). Otherwise the countdown is lowered by one.
		// Integer Random.Range excludes the upper bound.
		if(luckyMakeStageCount == -1)
		{
			luckyMakeStageCount = Random.Range(0,  Global._luckBlockMakeMax);
		}
		if(!Global.instanse._bonusStage && !Global.craditGame && Global._level >= 5)
		{

			if(luckyMakeStageCount <= 0)
			{
			luckyMakeStageCount = Random.Range(Global._luckBlockMakeMin,  Global._luckBlockMakeMax);
			// One lucky block, or two with a 1 in 3 chance. The first needs 4 to 9 selected
			// blocks, and counting starts once 20 to 30 seconds of game time remain.
			luckyMakeNum = 1;
				if(Random.Range(0, 3) == 0)
				{
					luckyMakeNum = 2;
				}
				luckyMakeBlockCount = Random.Range(4, 10);
				luckyMakeMakeTime = Random.Range(20.0f, 30.0f);
				
			}
			else
			{
				--luckyMakeStageCount;
			}
		}

		makeSpinItem_paint = 0;
		makeSpinItem_star  = false;
		makeSpinItem_bluetime = false;


		// Only one spin item kind is armed per stage, checked in the order paint, star, blueberry.
		// Paint is armed with a count of 2, so it can appear twice.
		if(Global._itemSpin_paint == true)
		{
			timeSpinItem = Random.Range(10.0f, 20.0f);
			makeSpinItem_paint = 2;
		}
		else if(Global._itemSpin_star == true)
		{
			timeSpinItem = Random.Range(10.0f, 30.0f);
			makeSpinItem_star = true;
		}
		else if(Global._itemSpin_blueberry == true)
		{
			timeSpinItem =Random.Range(10.0f, 15.0f);
			makeSpinItem_bluetime = true;
		}
	}
	/// <summary>
	/// Calls Reposition on every block with 1.0 + 0.12 × row, so row 0 gets 1.0 and row 5 gets 1.6.
	/// </summary>
	public void BlockStart()
	{
		for(int w=0; w<Global._blockWidthCount; ++w)
		{
			for(int h=0; h<Global._blockHeightCount; ++h)
			{
				_block[w][h].Reposition(1.0f + h * 0.12f);
			}
		}
	}

	/// <summary>
	/// Pausing the application drops any drag in progress and returns the selected blocks to idle.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			CancleBlockSelect();
		}
	}

	#region 블럭 새로운 힌트
	float _hintTimer = 0.0f;
	bool _hintShow = false;
	/// <summary>
	/// Overwrites the idle time that Update compares with LevelManager.instanse._hintTime. Setting
	/// 0 hides a shown hint on the next playing frame.
	/// </summary>
	public void setHintTimer(float in_timer)
	{
		_hintTimer = in_timer;
	}

	#endregion

	/// <summary>
	/// The selection sound queue runs in every state. Everything else runs only in ePlay and never
	/// in the tutorial. The star mode, fever and combo-timeout branches are exclusive, so a combo
	/// only times out outside star mode and fever.
	/// </summary>
	void Update () 
	{
		_selectBlockAudioTimer -= Global._deltaTimeNoScale;
		if(_selectBlockAudioTimer <= 0)
		{
			if(_selectBlockAudio.Count > 0)
			{
				_selectBlockAudioTimer = 0.07f;
				Global.AudioPlay(_selectBlockAudio[0]);
				_selectBlockAudio.RemoveAt(0);
			}
		}

		if(LevelManager._tutorial)
		{
			return;
		}
		if(GameManager.instanse.State == GameState.ePlay)
		{
			timeSpinItem -= Global._deltaTime;
			
			#region 스타모드 처리 Bgm
			if(Global._starMode)
			{
				// Star time only runs while blocks can be selected, so effects in progress do not
				// use it up.
				if(_canSelectBlock)
				{
					Global._starModeTimer -= Global._deltaTime;
				}

				for(int i=0; i<_blockComboList.Count; ++i)
				{
					// Each bar entry blinks with a phase shifted by its index.
					_blockComboList[i].color = new Color(1,1,1, Mathf.Cos((i + Time.time) * 10) * 0.5f + 0.5f);
				}

				if(Global._starModeTimer <= 0.0f)
				{
					EndStarMode();
				}
			}
			#endregion
			#region 피버상태 처리 Bgm
			else if(Global._fever)
			{
				if(_canSelectBlock)
				{
					Global._feverTimer -= Global._deltaTime;
				}
				// In upgrade mode the bar shows fever upgrade steps. When the step timer has run
				// out below grade 3 and at least one step exists, the steps drop to 0 and the bar
				// hides. Otherwise each entry is coloured by grade and index, with a pulsing alpha
				// kept at 0.2 or more.
				if(Global._enableFeverUpgrade && Global.instanse.isBasicStage())
				{
					if(Global._feverGrade < 3 && Global._feverUpgradeStep >= 1 && Global._feverUpgradeStepTimer < 0)
					{
						Global._feverUpgradeStep = 0;
						
						for(int i=0; i<_blockComboList.Count; ++i)
						{
							_blockComboList[i].gameObject.active = false;
						}
					}
					else
					{
						float a = Mathf.Abs(Mathf.Cos(Time.time * 2));
						if(a < 0.2f) a = 0.2f;

						for(int i=0; i<_blockComboList.Count; ++i)
						{
							_blockComboList[i].color = getcomboFeverBackColor(Global._feverGrade, i, a);
						}
					}
				}
				else
				{
					float a = Mathf.Abs(Mathf.Cos(Time.time * 7));		
					for(int i=0; i<_blockComboList.Count; ++i)
					{
						_blockComboList[i].color = new Color(1,1,1, a);
					}
				}

				if(Global._feverTimer <= 0.0f)
				{
					EndFever();
				}
			}
			#endregion
			#region 콤보 타임 체크
			else if(Global._comboCount >= 1 && Global._comboTimer < 0.0f)
			{
				// An expired combo resets both the combo and fever counts and hides the bar.
				Global._comboCount = 0;
				Global._feverCount = 0;

				for(int i=0; i<_blockComboList.Count; ++i)
				{
					_blockComboList[i].gameObject.active = false;
				}
			}
			else if(Global.instanse._bonusStage)
			{
				for(int i=0; i<_blockComboList.Count; ++i)
				{
					_blockComboList[i].color = new Color(1,1,1, Mathf.Abs(Mathf.Cos(Time.time * 4)));
				}
			}
			#endregion

			#region 가능한 팡 갯수 업데이트
			// 2 becomes 1 here and triggers the recount on the same frame; see
			// call_UpdataCanPangCount.
			if(call_UpdataCanPangCount != 0)
			{
				--call_UpdataCanPangCount;
			}
			if(call_UpdataCanPangCount == 1)
			{
				call_UpdataCanPangCount = 0;
				UpdataCanPangCount();
			}
			#endregion

			#region 동물 타이머 체크
			if(_canSelectBlock)
			{
				if(_requestAnimalBlock)
				{
					_timerAnimalAdd -= Global._deltaTime;
				}
			}
			#endregion

			#region 새로운 힌트 시간 체크
			// Idle time only grows while the screen is not touched; StartBlockSelect and
			// EndBlockSelect reset it.
			if(Global._touching == false)
			{
				_hintTimer += Global._deltaTime;
			}
			if(_hintTimer >= LevelManager.instanse._hintTime)
			{
				// _hintShow is set even when GetHintNew finds nothing, so the search is not
				// retried every frame. It only runs again after the timer has been reset below
				// _hintTime.
				if(_hintShow == false)
				{
					_hintShow = true;
					if(GetHintNew())
					{
						foreach(Block block in _hintBlock)
						{
							block.HintShow();
						}
					}
				}
			}
			else if(_hintShow == true)
			{
				// The timer was reset below the threshold while a hint was up, so the hint is
				// hidden.
				foreach(Block block in _hintBlock)
				{
					block.HintHide();
				}
				_hintShow = false;
			}
			#endregion

		}
	}

	/// <summary>
	/// Toggles every block's body sprite through _randomBlocks, which holds all blocks.
	/// </summary>
	public void ShowAllBlocks()
	{
		foreach(Block block in _randomBlocks)
		{
			block._spriteBody.active = true;
		}
	}
	public void HideAllBlocks()
	{
		foreach(Block block in _randomBlocks)
		{
			block._spriteBody.active = false;
		}
	}
	
	/// <summary>
	/// Tints every widget collected in _listWidget; the effect coroutines use grey tints while they
	/// run and white to restore.
	/// </summary>
	public void SetColor(Color in_color)
	{
		foreach(UIWidget target in _listWidget)
			target.color = in_color;
	}
	/// <summary>
	/// Depth-first walk of in_obj and all its descendants, adding each UIWidget found.
	/// </summary>
	public void MakeWidgetList(GameObject in_obj)
	{
		UIWidget widget = in_obj.GetComponent<UIWidget>();
		if(widget != null)
		{
			_listWidget.Add(widget);
		}
		
		for(int i=0; i<in_obj.transform.childCount; ++i)
		{
			MakeWidgetList(in_obj.transform.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// Turns a block into a rainbow that starts at the rainbow bar. The block keeps its own z,
	/// RepositionRainbow is called from that point, and the rainbow points restart from 0.
	/// </summary>
	public void MakeRainbow(Block in_block)
	{
		Vector3 poolPos = UIManager.instanse.RainbowBar.transform.position;
		poolPos.z = in_block._transform.position.z;
		in_block._transform.position = poolPos;
		
		in_block.Type = BlockType.blockRainbow;
		Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
		in_block.RepositionRainbow();
		Global._rainbowPoint = 0;
	}
	/// <summary>
	/// Turns a random idle block of a normal type (between none and special_begin) into a thunder
	/// block, moves it to a fixed local point and calls RepositionRainbow from there. The walk
	/// starts at a random index of _randomBlocks and checks up to Length + 1 blocks, the first one
	/// twice. If none qualifies, nothing changes.
	/// </summary>
	public void MakeThunder()
	{
		int searchIndex = _randomBlocks.Length;
		int index = Random.Range(0, _randomBlocks.Length);
		
		while(true)
		{
			if((int)_randomBlocks[index].Type > (int)BlockType.none
				&& (int)_randomBlocks[index].Type < (int)BlockType.special_begin
				&& _randomBlocks[index].State == BlockState.eIdle)
			{
				Vector3 calPos = _randomBlocks[index]._transform.localPosition;
				calPos.x = 93.0f;
				calPos.y = 757.0f;

				_randomBlocks[index].Type = BlockType.blockThunder;
				_randomBlocks[index]._transform.localPosition = calPos;
				_randomBlocks[index].RepositionRainbow();
				break;
			}
			++index;
			if(index >= _randomBlocks.Length)
				index = 0;
			
			--searchIndex;
			if(searchIndex < 0)
				break;
		}
	}
	
	/// <summary>
	/// Makes a reward block on animal calls 2, 4 and 6 only. Call 2 gives a cherry. Call 4 picks
	/// cherry, key or ticket with equal odds. Call 6 picks among those three and a gem. Example: on
	/// call 4, Random.Range(0,3) returning 1 gives a key. Placement uses the same random walk as
	/// MakeThunder and is skipped when one second or less of game time is left.
	/// </summary>
	public void MakeRewardItem()
	{
		bool find = false;
		BlockType type = BlockType.none;
		if(Global._callAnimalCount == 2 || Global._callAnimalCount == 4 || Global._callAnimalCount == 6)
		{
			find = true;
			if(Global._callAnimalCount == 2)
			{
				type = BlockType.blockRewardCherry;
			}
			else if(Global._callAnimalCount == 4)
			{
				int subType = Random.Range(0,3);
				if(subType == 0)
				{
					type = BlockType.blockRewardCherry;
				}
				else if(subType == 1)
				{
					type = BlockType.blockRewardKey;
				}
				else if(subType == 2)
				{
					type = BlockType.blockRewardAnimalTicket;
				}
			}
			else if(Global._callAnimalCount == 6)
			{
				int subType = Random.Range(0,4);
				if(subType == 0)
				{
					type = BlockType.blockRewardCherry;
				}
				else if(subType == 1)
				{
					type = BlockType.blockRewardKey;
				}
				else if(subType == 2)
				{
					type = BlockType.blockRewardAnimalTicket;
				}
				else if(subType == 3)
				{
					type = BlockType.blockRewardGem;
				}
			}

			if(Global._leftGameTime > 1)
			{
				int searchIndex = _randomBlocks.Length;
				int index = Random.Range(0, _randomBlocks.Length);
				
				while(true)
				{
					if((int)_randomBlocks[index].Type > (int)BlockType.none
						&& (int)_randomBlocks[index].Type < (int)BlockType.special_begin
						&& _randomBlocks[index].State == BlockState.eIdle)
					{
						Vector3 calPos = _randomBlocks[index]._transform.localPosition;
						calPos.x = 93.0f;
						calPos.y = 757.0f;
						
						Debug.Log(type);
						_randomBlocks[index].Type = type;
						_randomBlocks[index]._transform.localPosition = calPos;
						_randomBlocks[index].RepositionRainbow();
						break;
					}
					++index;
					if(index >= _randomBlocks.Length)
						index = 0;
					
					--searchIndex;
					if(searchIndex < 0)
						break;
				}
			}
		}
	}
	/// <summary>
	/// Applies an animal effect to a random idle block of normal type. TIME attaches an item
	/// through SetItemByAnimal and needs a block without one. The other properties change the
	/// block's type (BOMB, RAINBOW, DRAINBOW, SUPERBOMB) and restart it from the fixed point.
	/// Thunder, boss key and ball blocks are skipped in both branches. For any other property the
	/// chosen block keeps its type but is still moved, with the sound played.
	/// </summary>
	public void MakeItemByAnimal(AnimalProperty in_type)
	{
		if(in_type == AnimalProperty.TIME)
		{
			int searchIndex = _randomBlocks.Length;
			int index = Random.Range(0, _randomBlocks.Length);
			
			while(true)
			{
				if((int)_randomBlocks[index].Type > (int)BlockType.none
					&& (int)_randomBlocks[index].Type < (int)BlockType.special_begin
					&& _randomBlocks[index].Type != BlockType.blockThunder
					&& _randomBlocks[index].Type != BlockType.blockKeyBoss
					&& _randomBlocks[index].Type != BlockType.blockBall
					&& _randomBlocks[index].State == BlockState.eIdle
					&& _randomBlocks[index].itemItem == null)
				{
					Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
					_randomBlocks[index].SetItemByAnimal();
					break;
				}
				++index;
				if(index >= _randomBlocks.Length)
					index = 0;
				
				--searchIndex;
				if(searchIndex < 0)
					break;
			}
		}
		else
		{
			int searchIndex = _randomBlocks.Length;
			int index = Random.Range(0, _randomBlocks.Length);
			
			while(true)
			{
				if((int)_randomBlocks[index].Type > (int)BlockType.none
					&& (int)_randomBlocks[index].Type < (int)BlockType.special_begin
					&& _randomBlocks[index].State == BlockState.eIdle
					&& _randomBlocks[index].Type != BlockType.blockThunder
					&& _randomBlocks[index].Type != BlockType.blockKeyBoss
					&& _randomBlocks[index].Type != BlockType.blockBall)
				{
					Vector3 calPos = _randomBlocks[index]._transform.localPosition;
					calPos.x = 93.0f;
					calPos.y = 757.0f;
					if(in_type == AnimalProperty.BOMB)
					{
						_randomBlocks[index].Type = BlockType.blockBomb;
					}
					else if(in_type == AnimalProperty.RAINBOW)
					{
						_randomBlocks[index].Type = BlockType.blockRainbow;
					}
					else if(in_type == AnimalProperty.DRAINBOW)
					{
						_randomBlocks[index].Type = BlockType.blockRainbowDouble;
					}
					else if(in_type == AnimalProperty.SUPERBOMB)
					{
						_randomBlocks[index].Type = BlockType.blockBombSuper;
					}
					Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
					_randomBlocks[index]._transform.localPosition = calPos;
					_randomBlocks[index].RepositionRainbow();
					break;
				}
				++index;
				if(index >= _randomBlocks.Length)
					index = 0;
				
				--searchIndex;
				if(searchIndex < 0)
					break;
			}
		}
	}

	
	/// <summary>
	/// Starts a drag on in_block. The old path is cleared and the hint timer is reset before the
	/// _canSelectBlock check, so a touch during an effect still drops them. Bombs, thunder, super
	/// bombs, paint, star, blueberry and rainbows are given their matching state instead of
	/// starting a path. Stone blocks and type values above 100 do nothing. Only an idle block
	/// starts a path, becoming its first, eSelected entry.
	/// </summary>
	public void StartBlockSelect(Block in_block)
	{
		_hintTimer = 0;
		
		_selectBlocks.Clear();
		if(_canSelectBlock == false)
			return;
		
		if(in_block.Type == BlockType.blockBomb)
		{
			in_block.State = BlockState.eBomb;
			return;
		}
		else if(in_block.Type == BlockType.blockThunder)
		{
			in_block.State = BlockState.eThunder;
			return;
		}
		else if(in_block.Type == BlockType.blockBombSuper)
		{
			in_block.State = BlockState.eBombSuper;
			return;
		}
		else if(in_block.Type == BlockType.itemPaint)
		{
			in_block.State = BlockState.ePaint;
			return;
		}
		else if(in_block.Type == BlockType.itemStar)
		{
			in_block.State = BlockState.eStarMode;
			return;
		}
		else if(in_block.Type == BlockType.itemBlueberry)
		{
			in_block.State = BlockState.eBlueberry;
			return;
		}
		else if(in_block.Type == BlockType.blockRainbow || in_block.Type == BlockType.blockRainbowDouble)
		{
			in_block.State = BlockState.eRainbow;
			return;
		}
		else if(in_block.Type == BlockType.blockStone)
		{
			return;
		}
		else if((int)in_block.Type > 100)
		{
			return;
		}
		
		if(in_block.State == BlockState.eIdle)
		{
			_selectBlocks.Add(in_block);
			in_block.State = BlockState.eSelected;
		}
	}
	
	/// <summary>
	/// Sets in_type on the first idle normal-type block found from a random start. Columns are
	/// visited from one past a random column, with wrap-around, for up to width + 1 columns, so the
	/// first column is seen twice. Inside each column the same scheme covers up to Count + 1 rows.
	/// Example with 7 columns: a start of 6 visits columns 0, 1 … 6, 0. If no block qualifies,
	/// nothing changes.
	/// </summary>
	public void SetTypeRandomBlock(BlockType in_type)
	{
		int find_x 		= Random.Range(0, Global._blockWidthCount);
		int count_x 	= 0;
		
		int find_y 		= 0;
		int count_y		= 0;
		
		while(true)
		{
			++find_x;
			++count_x;
			if(find_x >= Global._blockWidthCount)
				find_x = 0;
			
			find_y = Random.Range(0, _block[find_x].Count);
			count_y = 0;
			while(true)
			{
				++find_y;
				++count_y;
				if(find_y >= _block[find_x].Count)
					find_y = 0;
				
				if(_block[find_x][find_y].State == BlockState.eIdle)
				{
					if((int)_block[find_x][find_y].Type > (int)BlockType.none
						&& (int)_block[find_x][find_y].Type < (int)BlockType.special_begin)
					{
						_block[find_x][find_y].Type = in_type;
						return;
					}
				}
				
				if(count_y > _block[find_x].Count)
					break;
			}
			
			if(count_x > Global._blockWidthCount)
				break;
		}
	}
	
	/// <summary>
	/// Star mode replaces fever: a running fever is ended first and the fever timer is zeroed. The
	/// bar is forced on only when fever upgrades are off on a basic stage. The star timer starts at
	/// _starModeLen. With BGM on, the game music stops and bgmStarMode plays until EndStarMode
	/// swaps them back.
	/// </summary>
	public void StartStarMode()
	{
		if(Global._fever == true)
			EndFever();
		
		if(Global._enableFeverUpgrade == false && Global.instanse.isBasicStage())
		{
			for(int ii=0; ii<_blockComboList.Count; ++ii)
			{
				_blockComboList[ii].gameObject.active = true;
			}
		}

		Global._feverTimer = 0.0f;
		Global._starMode = true;
		Global._starModeTimer = Global._starModeLen;
		if(Global.instanse._soundBgm == true)
		{
			GameManager.instanse.audio.Stop();
			bgmStarMode.Play();
		}
	}

	public void EndStarMode()
	{
		for(int i=0; i<_blockComboList.Count; ++i)
		{
			_blockComboList[i].gameObject.active = false;
		}
		Global._starMode = false;

		if(Global.instanse._soundBgm == true)
		{
			GameManager.instanse.audio.Play();
			bgmStarMode.Stop();
		}
	}

	/// <summary>
	/// Fever lasts LevelManager.instanse._feverDelta, plus 2 seconds with the fever-time item. The
	/// fever music plays on this object's audio source while the GameManager music stops. In
	/// upgrade mode the bar starts empty because ScoreUpdata lights it step by step; otherwise
	/// every entry shows. Every fever begins at grade 1 with a fresh upgrade step.
	/// </summary>
	public void StartFever()
	{
		Global._fever = true;
		Global._feverTimer = LevelManager.instanse._feverDelta;
		
		if(Global._itemfeverTime == true)
		{
			Global._feverTimer += 2.0f;
		}
		
		GameManager.museum_fever++;
		
		Global.AudioPlay(Global.instanse._audioFeverStart);
		if(Global.instanse._soundBgm == true)
		{
			this.audio.clip = Global.instanse._audioFeverBgm1;
			this.audio.Play();
			GameManager.instanse.audio.Stop();
		}
		
		if(Global._enableFeverUpgrade && Global.instanse.isBasicStage())
		{
			for(int ii=0; ii<_blockComboList.Count; ++ii)
			{
				_blockComboList[ii].gameObject.active = false;
			}
		}
		else
		{
			for(int ii=0; ii<_blockComboList.Count; ++ii)
			{
				_blockComboList[ii].gameObject.active = true;
			}
		}
		Global._feverGrade = 1;
		Global._feverUpgradeStep = 0;
		Global._feverUpgradeStepTimer = 0;
	}
	
	/// <summary>
	/// Undoes StartFever: the music is swapped back, the bar hidden, the fever count, grade and
	/// upgrade step cleared, and in upgrade mode the side effect objects hidden.
	/// </summary>
	public void EndFever()
	{
		if(Global.instanse._soundBgm == true)
		{
			this.audio.Stop();
			GameManager.instanse.audio.Play();
		}
		
		for(int i=0; i<_blockComboList.Count; ++i)
		{
			_blockComboList[i].gameObject.active = false;
		}
		Global._fever = false;
		Global._feverCount = 0;
		Global._feverGrade = 0;
		Global._feverUpgradeStep = 0;
		Global._feverUpgradeStepTimer = 0;
		
		if(Global._enableFeverUpgrade && Global.instanse.isBasicStage())
		{
		this.comboFeverSideEffect1.transform.parent.gameObject.gameObject.SetActive(false);
		this.comboFeverSideEffect2.transform.parent.gameObject.gameObject.SetActive(false);

		}
	}
	
	/// <summary>
	/// Score preview for a path of in_pangNum blocks, without the combo bonus, shown while
	/// dragging.
	/// </summary>
	int ScoreNow(int in_pangNum)
	{
		return (int)((float)LevelManager.instanse.GetPangScore(in_pangNum));
	}

	/// <summary>
	/// Scores a pop of in_pangNum blocks and advances combo and fever. Combo and fever state only
	/// change in ePlay outside bonus stages and the tutorial; outside ePlay only the combo timer is
	/// reset. The returned score is GetPangScore(in_pangNum) × (1 + combo × _comboScore), using the
	/// combo after this pop has been counted.
	/// </summary>
	public int ScoreUpdata(int in_pangNum)
	{
		if(Global.instanse._bonusStage == false)
		{
			if(LevelManager._tutorial == false)
			{
				if(GameManager.instanse.State == GameState.ePlay)
				{
					if(Global._enableFeverUpgrade && Global.instanse.isBasicStage())
					{
						// Fever upgrade: every pop during fever adds a step, and steps 1 to 7 (mod
						// 8) play the matching combo sound when that many clips exist.
						if(Global._fever == true)
						{
							++Global._feverUpgradeStep;

							int signCount = Global._feverUpgradeStep % 8;
							if(signCount >= 1 && signCount <= Global.instanse._audioCombo.Length)
							{
								Global.AudioPlay(Global.instanse._audioCombo[signCount - 1]);
							}

							// Step 7 raises the grade. Grade 2 adds 5 seconds. Grade 3 adds 3
							// seconds and parks the step at 6, and at grade 3 the step is put back
							// to 6 each time it reaches 7, so six entries stay lit. Example: at
							// grade 1, the seventh pop of the fever makes grade 2 with step 0.
							if(Global._feverUpgradeStep % 8 == 7)
							{
								if(Global._feverGrade < 3)
								{
									Global._feverGrade++;
									Global._feverUpgradeStep = 0;
									if(Global._feverGrade == 2)
									{
										if(Global.instanse._soundBgm == true)
										{
									        Global.AudioPlay(Global.instanse._audioFeverStart2);
											audio.Stop();
											audio.clip = Global.instanse._audioFeverBgm2;
											audio.Play();
										}

										Global._feverTimer += 5.0f;

										GameObject objFCE = Instantiate(this.objComboFeverCenterEffect) as GameObject;
										objFCE.transform.parent = instanse._panelBack.gameObject.transform;
										objFCE.transform.localScale = new Vector3(50.0f, 50.0f, 1f);
										objFCE.transform.localPosition = new Vector3(0.0f, 330.0f, 0.0f);
										objFCE.GetComponent<ComboFeverCenterEffect>().init(2);
									}
									else if(Global._feverGrade == 3)
									{
										if(Global.instanse._soundBgm == true)
										{
											Global.AudioPlay(Global.instanse._audioFeverStart3);
											audio.Stop();
											audio.clip = Global.instanse._audioFeverBgm3;
											audio.Play();
										}

										Global._feverTimer += 3.0f;
										Global._feverUpgradeStep = 6;

										GameObject objFCE = Instantiate(this.objComboFeverCenterEffect) as GameObject;
										objFCE.transform.parent = instanse._panelBack.gameObject.transform;
										objFCE.transform.localScale = new Vector3(50.0f, 50.0f, 1f);
										objFCE.transform.localPosition = new Vector3(0.0f, 330.0f, 0.0f);
										objFCE.GetComponent<ComboFeverCenterEffect>().init(3);
									}
								}
								else
								{
									Global._feverUpgradeStep = 6;
								}
							}
							
							// Lights the first _feverUpgradeStep bar entries and hides the rest.
							for(int i=0; i<_blockComboList.Count; ++i)
							{
								if(i < Global._feverUpgradeStep)
								{
									_blockComboList[i].active = true;
								}
								else
								{
									_blockComboList[i].active = false;
								}
							}
						}
						// Each pop refills the upgrade-step timer with the delay for the current
						// grade. Grade 3 leaves the timer alone, and the reset in Update only
						// applies below grade 3.
						if(Global._feverGrade == 1)
						{
							Global._feverUpgradeStepTimer = LevelManager.instanse._feverUpgradeDelta1;
						}
						else if(Global._feverGrade == 2)
						{
							Global._feverUpgradeStepTimer = LevelManager.instanse._feverUpgradeDelta2;
						}
					}
					
					// A pop while the combo timer is still running continues the combo: +1
					// normally, +2 at fever grade 2 and +3 at grade 3. A pop after the timer ran
					// out starts over with both counts at 0.
					if(Global._comboTimer > 0.0f)
					{
						if(Global._feverGrade == 2)
						{
							Global._comboCount += 2;
						}
						else if(Global._feverGrade == 3)
						{
							Global._comboCount += 3;
						}
						else
						{
							++Global._comboCount;
						}
						if(Global._comboCount > Global._maxComboCount)
							Global._maxComboCount = Global._comboCount;
						
						// Fever charge only builds outside fever and star mode.
						if(Global._fever == false && Global._starMode == false)
						{
							++Global._feverCount;
						}
						
						UIManager.instanse.ShowCombo();
						
						// The seventh charge in each cycle of 8 starts a fever. Example:
						// feverCount going from 6 to 7 starts fever, and the bar update below is
						// then skipped because _fever is already true.
						if(Global._fever == false && (Global._feverCount % 8) == 7)
						{
							StartFever();
						}
						
						if(Global._fever == false)
						{
							// Outside fever, one bar entry per charge in the current cycle of 8 is
							// lit white, and the matching combo sound plays.
							int feverCount = Global._feverCount % 8;
							for(int i=0; i<feverCount; ++i)
							{
								_blockComboList[i].active = true;
								_blockComboList[i].color = Color.white;
							}

			
							if(feverCount >= 1 && feverCount <= Global.instanse._audioCombo.Length)
							{
								Global.AudioPlay(Global.instanse._audioCombo[feverCount - 1]);
							}
						}
					}
					else
					{
						Global._comboCount = 0;
						Global._feverCount = 0;
					}
				}
				// The combo window restarts on every scored pop outside bonus stages and the
				// tutorial.
				Global._comboTimer = LevelManager.instanse._comboDelta;

			}
		}
		
		// Example: GetPangScore 300, combo 4 and _comboScore 0.1 give 300 × 1.4 = 420. A negative
		// combo counts as 0.
		int score = (int)(LevelManager.instanse.GetPangScore(in_pangNum) * (1.0f + Mathf.Max(0, Global._comboCount) * Global._comboScore));

		return score;
	}
	/// <summary>
	/// Sends attack effects from in_block and does nothing on bonus stages. Every call adds one
	/// rainbow point, so the rainbow threshold in BlockUpdata counts attacks, not blocks. Effects
	/// come from the pools and are handed their pool back. Damage is
	/// Global.instanse.GetBlockPower(), multiplied by _starModePower in star mode.
	/// </summary>
	public void AttackEnemy(Block in_block, float in_damage)
	{
		if(Global.instanse._bonusStage)
		{
			return;
		}
		
		++Global._debugBlockAttackCount;

		++Global._rainbowPoint;
		if(Global._starMode)
		{
			// Star mode fires three effects from x offsets -30, 0 and +30, each delayed 0.1 s more
			// than the one before.
			for(int i=0; i<3; ++i)
			{
				EffectAttack effect = effectAttackStarPool.pop();
				effect.gameObject.transform.position = in_block._transform.position;
				effect.pool = effectAttackStarPool;
				effect._startPos = effect.gameObject.transform.localPosition + Vector3.up * Global._blockSize * 0.8f  + new Vector3(30.0f * (i - 1), 30.0f, 0);
				effect._transform.localPosition = Vector3.zero ;
				
				effect._damage = Global.instanse.GetBlockPower() * Global._starModePower;
				effect.starMode = true;
				effect._delayStar = 0.1f * i;
				effect.starIndex = i;
				effect.Play();
			}
		}
		else
		{
			EffectAttack effect = effectAttackNormalPool.pop();
			effect.gameObject.transform.position = in_block._transform.position;
			effect.pool = effectAttackNormalPool;
			effect._startPos = effect.gameObject.transform.localPosition + Vector3.up * Global._blockSize * 0.8f;
			effect._transform.localPosition = Vector3.zero ;
			
			effect._damage = Global.instanse.GetBlockPower();
			effect.Play();
		}
	}
	
	/// <summary>
	/// Finds one unclaimed, idle, ice-free block of in_type next to in_block. It checks up, then
	/// down when in_checkDown is set, then right-up and right-down. The first hit is marked with
	/// _tempFindFlag, so later checks in the same pass do not count it again, and true is returned.
	/// </summary>
	bool GetCanPangCountHelp(Block in_block, BlockType in_type, bool in_checkDown)
	{
		Block targetBlock = GetCloseBlock(in_block, CloseBlock.eUp);
		if(targetBlock != null)
		{
			if(targetBlock.State == BlockState.eIdle
				&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false 
				&& targetBlock._blockIce == null)
			{
				targetBlock._tempFindFlag = true;
				return true;
			}
		}
		
		if(in_checkDown == true)
		{
			targetBlock = GetCloseBlock(in_block, CloseBlock.eDown);
			if(targetBlock != null)
			{
				if(targetBlock.State == BlockState.eIdle
					&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false 
					&& targetBlock._blockIce == null)
				{
					targetBlock._tempFindFlag = true;
					return true;
				}
			}
		}
		
		targetBlock = GetCloseBlock(in_block, CloseBlock.eRightUp);
		if(targetBlock != null)
		{
			if(targetBlock.State == BlockState.eIdle
				&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false 
				&& targetBlock._blockIce == null)
			{
				targetBlock._tempFindFlag = true;
				return true;
			}
		}
		
		targetBlock = GetCloseBlock(in_block, CloseBlock.eRightDown);
		if(targetBlock != null)
		{
			if(targetBlock.State == BlockState.eIdle
				&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false 
				&& targetBlock._blockIce == null)
			{
				targetBlock._tempFindFlag = true;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same search as GetCanPangCountHelp, but it returns the block found and does not look at ice.
	/// </summary>
	Block GetCanPangCountHelpBlock(Block in_block, BlockType in_type, bool in_checkDown)
	{
		Block targetBlock = GetCloseBlock(in_block, CloseBlock.eUp);
		if(targetBlock != null)
		{
			if(targetBlock.State == BlockState.eIdle
				&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false)
			{
				targetBlock._tempFindFlag = true;
				return targetBlock;
			}
		}
		
		if(in_checkDown == true)
		{
			targetBlock = GetCloseBlock(in_block, CloseBlock.eDown);
			if(targetBlock != null)
			{
				if(targetBlock.State == BlockState.eIdle
					&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false)
				{
					targetBlock._tempFindFlag = true;
					return targetBlock;
				}
			}
		}
		
		targetBlock = GetCloseBlock(in_block, CloseBlock.eRightUp);
		if(targetBlock != null)
		{
			if(targetBlock.State == BlockState.eIdle
				&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false)
			{
				targetBlock._tempFindFlag = true;
				return targetBlock;
			}
		}
		
		targetBlock = GetCloseBlock(in_block, CloseBlock.eRightDown);
		if(targetBlock != null)
		{
			if(targetBlock.State == BlockState.eIdle
				&& targetBlock.Type == in_type && targetBlock._tempFindFlag == false)
			{
				targetBlock._tempFindFlag = true;
				return targetBlock;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Recursive flood fill: adds in_block to _hintBlock, marks it, and recurses into every idle,
	/// ice-free, unmarked neighbour of in_type in each direction below CloseBlock.max. Marking
	/// before recursing stops cycles. It always returns false; callers read _hintBlock.
	/// </summary>
	public bool HintHelp(Block in_block, BlockType in_type)
	{
		_hintBlock.Add(in_block);
		in_block._tempFindFlag = true;


        for (int i=0; i<(int)CloseBlock.max; ++i)
        {
            Block nB = GetCloseBlock(in_block, (CloseBlock)i);
            if (nB != null)
            {
                if (nB.State == BlockState.eIdle
                    && nB.Type == in_type
                    && nB._tempFindFlag == false
                    && nB._blockIce == null)
                {
                    HintHelp(nB, in_type);
                }
            }
        }
		return false;
	}
	
	/// <summary>
	/// _hintBlock holds the blocks Update shows as the hint; tempHintList is scratch space shared
	/// by GetHint and UpdataCanPangCount.
	/// </summary>
	List<Block> _hintBlock = new List<Block>();
	List<Block> tempHintList = new List<Block>();

	/// <summary>
	/// Builds the hint from the group numbers UpdataCanPangCount stored, so it gives up while a
	/// recount is pending or no group exists. A rainbow or bomb, the first one in column order, is
	/// the hint on its own. Otherwise, starting at a random index of _randomBlocks, the first block
	/// with a positive _canPangFlag picks the group, and every block with that same number joins
	/// it. Example: with group 2 of three blocks and group 5 of four, the random start decides
	/// which group is shown.
	/// </summary>
	public bool GetHintNew()
	{
		//힌트 체크
        bool bRst = false;
		if(call_UpdataCanPangCount == 0)
		{
			if(_canPangCount > 0)
			{
				_hintBlock.Clear();
                
                for(int i=0; i<Global._blockWidthCount; ++i)
                {
                    for(int ii=0; ii<Global._blockHeightCount; ++ii)
                    {
                        if(_block[i][ii].Type == BlockType.blockRainbow || _block[i][ii].Type == BlockType.blockBomb)
                        {
                            _hintBlock.Add(_block[i][ii]);
                            return true;
                        }
                    }
                }
                
                				
				int findHint = 0;
				int startIndex = Random.Range(0, _randomBlocks.Length);
				
				for(int i=0; i<_randomBlocks.Length; ++i)
				{
						Block startBlock = _randomBlocks[startIndex];
						if(findHint == 0)
						{
							if(startBlock._canPangFlag > 0)
								{
									findHint = startBlock._canPangFlag;
									_hintBlock.Add(startBlock);
                                    bRst = true;
								}
						}
						else
						{
							if(startBlock._canPangFlag == findHint)
								{
								_hintBlock.Add(startBlock);
								}
						}
						++startIndex;
						if(startIndex >= _randomBlocks.Length)
							startIndex = 0;
				}
			}
		}
        return bRst;
	}

	/// <summary>
	/// Hint search that floods from each candidate with HintHelp instead of reading stored group
	/// numbers. _tempFindFlag is cleared once at the top and not between candidates, so each
	/// connected region is explored only once. A random rainbow or bomb wins outright; otherwise
	/// the first region of 3 or more reached by the random column scan is returned.
	/// </summary>
	public bool GetHint()
	{
		tempHintList.Clear();
		for(int i=0; i<Global._blockWidthCount; ++i)
		{
			for(int ii=0; ii<Global._blockHeightCount; ++ii)
			{
				if(_block[i][ii].Type == BlockType.blockRainbow || _block[i][ii].Type == BlockType.blockBomb)
				{
					tempHintList.Add(_block[i][ii]);
				}
				_block[i][ii]._tempFindFlag = false;
			}
		}
		
		if(tempHintList.Count > 0)
		{
			_hintBlock.Clear();
			_hintBlock.Add(tempHintList[ Random.Range(0, tempHintList.Count)]);
			return true;
		}
		
		int find_x 		= Random.Range(0, Global._blockWidthCount);
		int count_x 	= 0;
		
		int find_y 		= 0;
		int count_y		= 0;
		
		while(true)
		{
			++find_x;
			++count_x;
			if(find_x >= Global._blockWidthCount)
				find_x = 0;
			
			find_y = Random.Range(0, _block[find_x].Count);
			count_y = 0;
			while(true)
			{
				++find_y;
				++count_y;
				if(find_y >= _block[find_x].Count)
					find_y = 0;
				
				Block checkBlock = _block[find_x][find_y];
				
				if(	checkBlock.State == BlockState.eIdle
					&& checkBlock.Type != BlockType.none
				    && checkBlock.Type < BlockType.special_begin
					&& checkBlock._tempFindFlag == false
				   && checkBlock._blockIce == null)
				{
					_hintBlock.Clear();
					HintHelp(checkBlock, checkBlock.Type);
					if(_hintBlock.Count >= 3)
						return true;
				}
				
				if(count_y > _block[find_x].Count)
					break;
			}
			
			if(count_x > Global._blockWidthCount)
				break;
		}
		
		return false;
	}

	/// <summary>
	/// Flood fill for UpdataCanPangCount: adds every idle, ice-free, same-type neighbour not yet in
	/// a group to tempHintList, then recurses. _canPangCheckCount is stamped with the current pass
	/// number on every neighbour looked at, so a block joins the list at most once per start block.
	/// </summary>
	void UpdataCanPangCountHelp(Block in_block, int in_check)
	{
		for(int i=0; i<(int)CloseBlock.max; ++i)
		{
			Block nB = GetCloseBlock( in_block, (CloseBlock)i);
			if(nB != null)
			{
				if(nB.State == BlockState.eIdle
					&& nB.Type == in_block.Type
					&& nB._canPangFlag == 0
				   && nB._blockIce == null
				   &&  nB._canPangCheckCount != in_check)
				{
					nB._canPangCheckCount = in_check;
					tempHintList.Add(nB);
					UpdataCanPangCountHelp(nB, in_check);
				}
				else
				{
					nB._canPangCheckCount = in_check;
				}
			}
		}
	}
	/// <summary>
	/// Numbers every matchable group. The first pass sets all flags to 0 and gives each rainbow or
	/// bomb its own group number. The second pass floods the same-type region of each unflagged
	/// idle normal block without ice. Regions of three or more (the start plus at least two found)
	/// get the next group number, and smaller ones get -1. Afterwards every block holds a group
	/// number or -1. Example: four touching blue blocks form one group, adding 1 to _canPangCount
	/// and 4 to _canPangAllBlockCount.
	/// </summary>
	void UpdataCanPangCount()
	{
		_canPangAllBlockCount = 0;
		_canPangCount = 0;
		for(int i=0; i<Global._blockWidthCount; ++i)
		{
			for(int ii=0; ii<Global._blockHeightCount; ++ii)
			{
				Block checkBlock = _block[i][ii];
				checkBlock._canPangFlag = 0;
				if(checkBlock.Type == BlockType.blockRainbow || checkBlock.Type == BlockType.blockBomb)
				{
					++_canPangCount;
					checkBlock._canPangFlag = _canPangCount;
					++_canPangAllBlockCount;
				}
			}
		}
		
		// checkCount gives each cell its own pass number, so the stamps left by one flood never
		// block the next one.
		int checkCount = 0;
		for(int i=0; i<Global._blockWidthCount; ++i)
		{
			for(int ii=0; ii<Global._blockHeightCount; ++ii)
			{
				Block checkBlock = _block[i][ii];
				++checkCount;
				checkBlock._canPangCheckCount = checkCount;
				
				if(checkBlock.State == BlockState.eIdle
					&& checkBlock.Type != BlockType.none
					&& checkBlock.Type < BlockType.special_begin
					 && checkBlock._canPangFlag == 0 && checkBlock._blockIce == null)
				{
					checkBlock._canPangFlag = -1;
					tempHintList.Clear();
					UpdataCanPangCountHelp(checkBlock, checkCount);
					
					
					// tempHintList excludes the start block, so 2 found means a region of 3.
					if(tempHintList.Count >= 2)
					{
						++_canPangAllBlockCount;
						++_canPangCount;
						checkBlock._canPangFlag = _canPangCount;
						foreach(Block nB in tempHintList)
						{
							nB._canPangFlag = _canPangCount;
							++_canPangAllBlockCount;
						}
						
					}
					else
					{
						foreach(Block nB in tempHintList)
						{
							nB._canPangFlag = -1;
						}
					}
				}
				else
				{
					if(checkBlock._canPangFlag == 0)
						checkBlock._canPangFlag = -1;
				}
			}
		}
	}


	/// <summary>
	/// Rough check for at least three possible moves. Any rainbow or bomb returns 10 at once.
	/// Otherwise, for each idle, normal, ice-free block, each same-type neighbour up, right-up or
	/// right-down counts as a move if it has another unclaimed same-type neighbour. If two or more
	/// neighbours have none, those two and the block count as one move. The scan stops as soon as 3
	/// is reached.
	/// </summary>
	public int GetCanPangCount()
	{
		int ret = 0;
		for(int i=0; i<Global._blockWidthCount; ++i)
		{
			for(int ii=0; ii<Global._blockHeightCount; ++ii)
			{
				Block checkBlock = _block[i][ii];
				checkBlock._tempFindFlag = false;
				checkBlock._canPangFlag = 0;
				// This loop zeroes _tempFindFlag and _canPangFlag on each block it passes, so the
				// groups from UpdataCanPangCount are gone until the next recount.
				if(checkBlock.Type == BlockType.blockRainbow || checkBlock.Type == BlockType.blockBomb)
				{
					return 10;
				}
			}
		}
		
		for(int i=0; i<Global._blockWidthCount; ++i)
		{
			for(int ii=0; ii<Global._blockHeightCount; ++ii)
			{
				Block checkBlock = _block[i][ii];
				if(checkBlock.State == BlockState.eIdle
					&& checkBlock.Type != BlockType.none
					&& checkBlock.Type < BlockType.special_begin
				   	&& checkBlock._tempFindFlag == false
				   && checkBlock._blockIce == null)
				{
					int canNot = 0;
					Block cB = GetCloseBlock( checkBlock, CloseBlock.eUp);
					if(cB != null)
					{
						if(	cB.State == BlockState.eIdle
							&& cB.Type == checkBlock.Type && cB._blockIce == null)
						{
							if(GetCanPangCountHelp(cB, cB.Type, false))
							{
								cB._tempFindFlag = true;
								++ret;
							}
							else
								++canNot;
						}
					}
					cB = GetCloseBlock( checkBlock, CloseBlock.eRightUp);
					if(cB != null)
					{
						if(	cB.State == BlockState.eIdle
							&& cB.Type == checkBlock.Type && cB._blockIce == null)
						{
							if(GetCanPangCountHelp(cB, cB.Type, false))
							{
								cB._tempFindFlag = true;
								++ret;
							}
							else
								++canNot;
						}
					}
					cB = GetCloseBlock( checkBlock, CloseBlock.eRightDown);
					if(cB != null)
					{
						if(	cB.State == BlockState.eIdle
							&& cB.Type == checkBlock.Type && cB._blockIce == null)
						{
							if(GetCanPangCountHelp(cB, cB.Type, true))
							{
								cB._tempFindFlag = true;
								++ret;
							}
							else
								++canNot;
						}
					}
					if(canNot >= 2)
					{
						++ret;
					}
				}
				
				if(ret >= 3)
					return ret;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Random-start walk over _randomBlocks for an idle normal block above row 1 that is not hinted
	/// and has no ice. With in_skipCanPang, blocks already in a matchable group are passed over.
	/// Returns null if no block qualifies.
	/// </summary>
	public Block FindAttaktBlock(bool in_skipCanPang)
	{
		int startIndex = Random.Range(0, _randomBlocks.Length);
		
		for(int i=0; i<_randomBlocks.Length; ++i)
		{
			Block startBlock = _randomBlocks[startIndex];
			if(in_skipCanPang)
			{
				if(startBlock._canPangFlag > 0)
				{
					++startIndex;
					if(startIndex >= _randomBlocks.Length)
						startIndex = 0;
					continue;
				}
			}
			
			if(	startBlock.State == BlockState.eIdle
				&& 	startBlock.Type != BlockType.none
				&& 	startBlock.Type < BlockType.special_begin
				&& startBlock._indexY > 1 && startBlock._bHint == false
			   && startBlock._blockIce == null)
			{
				return startBlock;
			}

			++startIndex;
			if(startIndex >= _randomBlocks.Length)
				startIndex = 0;
		}
		return null;
	}
	/// <summary>
	/// Returns the first neighbour, in direction order, whose type differs from in_block's and
	/// whose type value is below 6, or null.
	/// </summary>
	Block FindDifferentBlock(Block in_block)
	{
		int findIndex = Random.Range(0, (int)CloseBlock.max);
		for(int i=0; i<(int)CloseBlock.max; ++i)
		{
			Block targetBlock = GetCloseBlock( in_block, (CloseBlock)i);
			if(targetBlock && in_block.Type != targetBlock.Type && (int)targetBlock.Type < 6)
			{
				return targetBlock;
			}
			
			++findIndex;
			if(findIndex >= (int)CloseBlock.max)
				findIndex = 0;
		}
		return null;
	}
	/// <summary>
	/// True when in_block has two idle same-type neighbours, or one such neighbour that touches a
	/// further idle same-type block other than in_block. It clears _tempFindFlag on the whole board
	/// first.
	/// </summary>
	bool CanPang(Block in_block)
	{
		for(int i=0; i<Global._blockWidthCount; ++i)
		{
			for(int ii=0; ii<Global._blockHeightCount; ++ii)
			{
				Block checkBlock = _block[i][ii];
				checkBlock._tempFindFlag = false;
			}
		}
		
		in_block._tempFindFlag = true;
		
		int findCount = 0;
		for(int i=0; i<(int)CloseBlock.max; ++i)
		{
			Block targetBlock = GetCloseBlock(in_block, (CloseBlock)i);
			if(targetBlock && targetBlock.State == BlockState.eIdle && targetBlock.Type == in_block.Type && targetBlock._tempFindFlag == false)
			{
				targetBlock._tempFindFlag = true;
				++findCount;
				
				if(findCount >= 2)
					return true;
				
				for(int pp=0; pp<(int)CloseBlock.max; ++pp)
				{
					Block targetBlock2 = GetCloseBlock(targetBlock, (CloseBlock)pp);
					if(targetBlock2
						&& targetBlock2.State == BlockState.eIdle
						&& targetBlock2.Type == in_block.Type 
						&& targetBlock2._tempFindFlag == false)
					{
						return true;
					}
				}
			}

		}
		
		if(findCount >= 2)
			return true;
		
		return false;
	}

	/// <summary>
	/// Makes a match of three by repainting one block. Pass 1: for a start block, it finds a
	/// neighbour that touches another block of the start's type (not the start) and gives that
	/// neighbour the start's type, so three line up. Pass 2, used only if pass 1 finds nothing: it
	/// finds two touching same-type blocks and paints a differing neighbour of the second. Hinted
	/// and iced blocks are not repainted. Returns the repainted block or null.
	/// </summary>
	public Block FindAttaktBlock_forPang()
	{
		int startIndex = Random.Range(0, _randomBlocks.Length);

		for(int i=0; i<_randomBlocks.Length; ++i)
		{
			Block startBlock = _randomBlocks[startIndex];
			
			if(	startBlock.State == BlockState.eIdle
				&& 	startBlock.Type != BlockType.none
				&& 	startBlock.Type < BlockType.special_begin)
			{
				for(int p=0; p<(int)CloseBlock.max; ++p)
				{
					Block targetBlock = GetCloseBlock(startBlock, (CloseBlock)p);
					if(targetBlock && targetBlock.State == BlockState.eIdle
						&& targetBlock.Type != BlockType.none
						&& targetBlock.Type < BlockType.special_begin
						&& targetBlock._bHint == false && targetBlock._blockIce == null)
					{
						for(int ii=0; ii<(int)CloseBlock.max; ++ii)
						{
							Block findBlock = GetCloseBlock(targetBlock, (CloseBlock)ii);
							if(findBlock && findBlock.State == BlockState.eIdle
								&& findBlock.Type == startBlock.Type && findBlock != startBlock
								&& findBlock._bHint == false && findBlock._blockIce == null)
							{
								targetBlock.Type = startBlock.Type;
								return targetBlock;
							}
						}
									
					}
				}
			}

			++startIndex;
			if(startIndex >= _randomBlocks.Length)
				startIndex = 0;
		}
		
		startIndex = Random.Range(0, _randomBlocks.Length);
		
		for(int i=0; i<_randomBlocks.Length; ++i)
		{
			Block startBlock = _randomBlocks[startIndex];
			if(	startBlock.State == BlockState.eIdle
				&& 	startBlock.Type != BlockType.none
				&& 	startBlock.Type < BlockType.special_begin
				&& startBlock._bHint == false && startBlock._blockIce == null)
			{
				for(int c=0; c<(int)CloseBlock.max; ++c)
				{
					Block targetBlock = GetCloseBlock(startBlock, (CloseBlock)c);
					if(targetBlock && targetBlock.State == BlockState.eIdle
						&& targetBlock.Type == startBlock.Type
						&& targetBlock._bHint == false && targetBlock._blockIce == null)
					{
						Block differentBlock = FindDifferentBlock(targetBlock);
						if(differentBlock && differentBlock._bHint == false && differentBlock._blockIce == null)
						{
							differentBlock.Type = targetBlock.Type;
							return differentBlock;
						}	
					}
				}
			}
			
			++startIndex;
			if(startIndex >= _randomBlocks.Length)
				startIndex = 0;
		}
		
		return null;
	}
	
	public Block FindAttaktBlock_forRandom()
	{
		return null;
	}

	/// <summary>
	/// Neighbour lookup on the hex grid, where even columns sit half a cell higher. Up and down
	/// stay in the column. For an even column, left-up and right-up are the same row in the next
	/// column and the down sides are one row lower. For an odd column, the up sides are one row
	/// higher and the down sides are the same row. Example: (2,3) has right-up (3,3) and right-down
	/// (3,2); (3,3) has right-up (4,4) and right-down (4,3). Off-board gives null.
	/// </summary>
	public Block GetCloseBlock(Block in_block, CloseBlock in_pos)
	{
		// A null start gives null, which lets CoBombBlock keep stepping a ray after it has left
		// the board.
		if(in_block == null)
            return null;

		if(in_pos == CloseBlock.eUp)
		{
			if(in_block._indexY + 1 < Global._blockHeightCount)
			{
				return _block[in_block._indexX][in_block._indexY + 1];
			}
		}
		else if(in_pos == CloseBlock.eDown)
		{
			if(in_block._indexY - 1 >= 0)
			{
				return _block[in_block._indexX][in_block._indexY - 1];
			}
		}
		else if(in_pos == CloseBlock.eLeftUp)
		{
			if(in_block._indexX % 2 == 0)
			{
				if(in_block._indexX - 1 >= 0)
				{
					return _block[in_block._indexX - 1][in_block._indexY];
				}
			}
			else
			{
				if(in_block._indexX - 1 >= 0 && in_block._indexY + 1 < Global._blockHeightCount)
				{
					return _block[in_block._indexX - 1][in_block._indexY + 1];
				}
			}
		}
		else if(in_pos == CloseBlock.eLeftDown)
		{
			if(in_block._indexX % 2 == 0)
			{
				if(in_block._indexX - 1 >= 0 && in_block._indexY - 1 >= 0)
				{
					return _block[in_block._indexX - 1][in_block._indexY - 1];
				}
			}
			else
			{
				if(in_block._indexX - 1 >= 0)
				{
					return _block[in_block._indexX - 1][in_block._indexY];
				}
			}
		}
		else if(in_pos == CloseBlock.eRightUp)
		{
			if(in_block._indexX % 2 == 0)
			{
				if(in_block._indexX + 1 < Global._blockWidthCount)
				{
					return _block[in_block._indexX + 1][in_block._indexY];
				}
			}
			else
			{
				if(in_block._indexX + 1 < Global._blockWidthCount && in_block._indexY + 1 < Global._blockHeightCount)
				{
					return _block[in_block._indexX + 1][in_block._indexY + 1];
				}
			}
		}
		else if(in_pos == CloseBlock.eRightDown)
		{
			if(in_block._indexX % 2 == 0)
			{
				if(in_block._indexX + 1 < Global._blockWidthCount && in_block._indexY - 1 >= 0)
				{
					return _block[in_block._indexX + 1][in_block._indexY - 1];
				}
			}
			else
			{
				if(in_block._indexX + 1 < Global._blockWidthCount)
				{
					return _block[in_block._indexX + 1][in_block._indexY];
				}
			}
		}
		return null;
	}
	
	public bool AllBlockIdle()
	{
		for(int i=0; i<_randomBlocks.Length; ++i)
		{
			if(_randomBlocks[i].State != BlockState.eIdle)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Drops the drag: the score preview is hidden, connector lines destroyed, cherries removed
	/// outside bonus stages, and selected blocks set back to idle. _selectBlocks itself stays
	/// filled; StartBlockSelect clears it.
	/// </summary>
	public void CancleBlockSelect()
	{
		UIManager.instanse.HideNowScore();
		foreach(GameObject cBlock in _blockConnect)
		{
			Destroy(cBlock);
		}
		_blockConnect.Clear();
		
		foreach(Block bClock in _selectBlocks)
		{
			if(Global.instanse._bonusStage == false)
				bClock.RemoveCherry();
			if(bClock.State == BlockState.eSelected)
			{
				bClock.State = BlockState.eIdle;
			}
		}
	}

	/// <summary>
	/// Ends a drag. A path shorter than pangRule, or shorter than Tutorial.maxBlock in the tutorial
	/// block step, is released back to idle. A longer path pops, with its last block becoming a
	/// bomb or super bomb when the path is long enough. It then breaks neighbouring ice, attacks
	/// and scores, and either hands over to FeverPangBlock or runs the lucky effect and
	/// BlockUpdata.
	/// </summary>
	public void EndBlockSelect()
	{
		_hintTimer = 0;

		if(_canSelectBlock == false)
			return;
		
		if(_selectBlocks.Count <= 0)
			return;
		
		foreach(GameObject cBlock in _blockConnect)
		{
			Destroy(cBlock);
		}
		_blockConnect.Clear();
		
		if(LevelManager._tutorial == true)
		{
			if(LevelManager._tutorialBlock == true
			   && _selectBlocks.Count < Tutorial.maxBlock)
			{
				foreach(Block bClock in _selectBlocks)
				{
					bClock.State = BlockState.eIdle;
				}
				return;
			}
		}

		if(_selectBlocks.Count < pangRule)
		{
			foreach(Block bClock in _selectBlocks)
			{
				bClock.State = BlockState.eIdle;
			}
			// A short path also removes a pending lucky object.
			if(Block._objLucky != null)
			{
				RemoveLuckyBlock();
			}
		}
		else
		{
			Vector3 pos = Vector3.zero;
			
			int iii = 0;
			foreach(Block bClock in _selectBlocks)
			{
				++iii;
				
				// iii is the 1-based position in the path. Only the last block can become special,
				// and it is set back to idle so BlockUpdata keeps it on the board. Ten or more
				// blocks make a super bomb outside bonus stages. Otherwise _bombMake or more make
				// a bomb, or a super bomb with the super-bomb item outside bonus stages.
				int bombRule = LevelManager.instanse._bombMake;
				if(_selectBlocks.Count >= 10 && _selectBlocks.Count == iii && Global.instanse._bonusStage == false)
				{
					Global.AudioPlay(Global.instanse._audioBlockBombGet);
					bClock.Type = BlockType.blockBombSuper;
					bClock.State = BlockState.eIdle;
					
					GameManager.museum_superBomb++;
				}
				
				else if(_selectBlocks.Count >= bombRule && _selectBlocks.Count == iii)
				{
					Global.AudioPlay(Global.instanse._audioBlockBombGet);
					if(Global._itemSuperBomb == true && Global.instanse._bonusStage == false)
					{
						bClock.Type = BlockType.blockBombSuper;
						GameManager.museum_superBomb++;
					}
					else
					{
						bClock.Type = BlockType.blockBomb;
						GameManager.museum_bomb++;
					}
					bClock.State = BlockState.eIdle;
				}
				else if(iii > pangRule
				   && Global._fever == false 
				   && Block._objLucky == null)
				{
					// Outside fever and without a lucky object, blocks past the third pop after a
					// delay: block 4 after _pangFirstDelay, block 5 after that plus
					// _pangLeftDelay, block 6 plus two _pangLeftDelay, and so on.
					bClock.State = BlockState.eDeltaPang;
					bClock._deltaPangTimer = Global._pangFirstDelay + Global._pangLeftDelay * (iii - 4);
				}
				else
				{
					bClock.State = BlockState.ePang;
				}

				pos += bClock._transform.position;
			}
			
			
			// Any idle iced neighbour of a path block loses its ice.
			foreach(Block bClock in _selectBlocks)
			{
				for(int i=0; i<(int)CloseBlock.max; ++i)
				{
					Block targetBlock = GetCloseBlock(bClock, (CloseBlock)i);
					if(targetBlock && targetBlock.State == BlockState.eIdle && targetBlock._blockIce != null)
					{
						targetBlock.PangIce();
					}
				}
			}

			
			// One attack per path, launched from the third block.
			AttackEnemy(_selectBlocks[pangRule - 1], Global.instanse.GetBlockPower());
			
			int ssCount = _selectBlocks.Count;
			
			pos /= _selectBlocks.Count;
			int score = ScoreUpdata(ssCount);
			
			Global._debugBlockPangScore += score;
			UIManager.instanse.ShowNowScore(score, _selectBlocks[_selectBlocks.Count - 1]._transform.position, 0, true);
			
			
			// In fever or star mode the path stays in _selectBlocks for CoFeverPang, which also
			// pops the neighbours and calls BlockUpdata itself.
			if(Global._fever || Global._starMode)
			{
				FeverPangBlock();
			}
			else
			{
				if(Block._objLucky != null)
				{
					// The lucky strikes get the path length. ActionLuckyBlock disables selection
					// before BlockUpdata runs below.
					ActionLuckyBlock(Block._objLucky.transform.position, _selectBlocks.Count);
				}
				
				BlockUpdata();
				_selectBlocks.Clear();
			}
		}	
	}

	public void FeverPangBlock()
	{
		StartCoroutine(CoFeverPang());
	}

	/// <summary>
	/// After 0.1 unscaled seconds, every idle normal neighbour of each path block pops, with every
	/// second one attacking. After 0.2 more seconds BlockUpdata recycles them all. Selection stays
	/// off for the whole run.
	/// </summary>
	IEnumerator CoFeverPang()
	{
		_canSelectBlock = false;

		int pangCount = 0;
		float damage = Global.instanse.GetBlockPower();
		
		{
			float delay_timer = 0.0f;
			while(delay_timer <= 0.1f)
			{
				delay_timer += Global._deltaTimeNoScale;
				yield return null;
			}
		}

		foreach(Block bl in _selectBlocks)
		{
			for(int s=0; s<6; ++s)
			{
				Block sb = GetCloseBlock(bl, (CloseBlock)s);
				if(sb && sb.State == BlockState.eIdle && sb.Type > BlockType.none && sb.Type < BlockType.special_begin)
				{
					++pangCount;
					sb.State = BlockState.ePang;
					if(pangCount % 2 == 0)
					{
						AttackEnemy(sb, damage);
					}
				}
			}
		}
		
		{
			float delay_timer = 0.0f;
			while(delay_timer <= 0.2f)
			{
				delay_timer += Global._deltaTimeNoScale;
				yield return null;
			}
		}
		BlockUpdata();
		
		_canSelectBlock = true;
		yield return null;
	}

	/// <summary>
	/// Moves popped blocks to the top of their columns and refills them. For each column it first
	/// pops collectible blocks resting on a run of popping blocks, then recycles every ePang block
	/// as an empty block above the board and repositions the column. After that it may turn one
	/// recycled block into a rainbow and put an animal, a time bonus item or a spin item into empty
	/// cells. Finally it fills the remaining empty cells from _blockType and schedules a recount.
	/// </summary>
	public void BlockUpdata()
	{
		int pangCount = 0;
		int bossCheck = 0;
		int pangCountTemp = 0;
		bool makeEventBall = false;
		
		// Enough rainbow points make a rainbow in this update. Example: _rainbowMakeScore 30,
		// _rainbowMakeAddScore 10 and two rainbows so far need more than 50 points. In a credit
		// game the count and points still move on, but no rainbow is placed.
		if(Global._rainbowPoint > Global._rainbowMakeScore + Global._rainbowCount * Global._rainbowMakeAddScore)
		{
			++Global._rainbowCount;
			Global._rainbowPoint = 0;
			makeEventBall = true;
			_tempBlock.Clear();
			GameManager.museum_rainbow++;

            if (Global.craditGame)
            {
                makeEventBall = false;
            }
		}
		
		for(int cc = 0; cc<Global._blockWidthCount; ++cc)
		{
			// With makeIndex at 0, the loops below cover every row.
			int makeIndex = 0;
			// Reward, ball, boss key and stone blocks on the bottom row pop, as do blocks whose
			// type value is in the range handed to MakeBlockAnimal; stones and animals also spawn
			// their effect. The loop below carries this up the column: while the block at ii pops,
			// such a block at ii + 1 pops too, so these blocks leave once everything under them is
			// gone.
			if(_block[cc][0].Type == BlockType.blockRewardCherry
				|| _block[cc][0].Type == BlockType.blockRewardKey 
				|| _block[cc][0].Type == BlockType.blockRewardAnimalTicket
				|| _block[cc][0].Type == BlockType.blockRewardGem)
			{
				_block[cc][0].State = BlockState.ePang;
				++pangCountTemp;
			}
			if(_block[cc][0].Type == BlockType.blockBall)
			{
				_block[cc][0].State = BlockState.ePang;
				++pangCountTemp;
			}
			if(_block[cc][0].Type == BlockType.blockKeyBoss)
			{
				_block[cc][0].State = BlockState.ePang;
				++pangCountTemp;
			}
			else if(_block[cc][0].Type == BlockType.blockStone)
			{
				_block[cc][0].State = BlockState.ePang;
				MakeBlockStone(_block[cc][0]);
				++bossCheck;				
				++pangCountTemp;
			}
			else if((int)_block[cc][0].Type > 0x17 && (int)_block[cc][0].Type <= 0x12f )
			{
				_block[cc][0].State = BlockState.ePang;
				MakeBlockAnimal(_block[cc][0]);
				++pangCountTemp;
			}

			for(int ii=0; ii<Global._blockHeightCount - makeIndex - 1; ++ii)
			{
				if(_block[cc][ii].State == BlockState.ePang)
				{
					if(_block[cc][ii+1].Type == BlockType.blockRewardCherry
					   || _block[cc][ii+1].Type == BlockType.blockRewardKey 
					   || _block[cc][ii+1].Type == BlockType.blockRewardAnimalTicket
					   || _block[cc][ii+1].Type == BlockType.blockRewardGem)
					{
						_block[cc][ii+1].State = BlockState.ePang;
						++pangCountTemp;
					}
					if(_block[cc][ii+1].Type == BlockType.blockBall)
					{
						_block[cc][ii+1].State = BlockState.ePang;
						++pangCountTemp;
					}
					if(_block[cc][ii+1].Type == BlockType.blockKeyBoss)
					{
						_block[cc][ii+1].State = BlockState.ePang;
						++pangCountTemp;
					}
					else if(_block[cc][ii+1].Type == BlockType.blockStone)
					{
						_block[cc][ii+1].State = BlockState.ePang;
						MakeBlockStone(_block[cc][ii+1]);
						++bossCheck;
						++pangCountTemp;
					}
					else if((int)_block[cc][ii+1].Type > 0x17 && (int)_block[cc][ii+1].Type <= 0x12f )
					{
						_block[cc][ii+1].State = BlockState.ePang;
						MakeBlockAnimal(_block[cc][ii+1]);
						++pangCountTemp;
					}
				}
				else
				{
					break;
				}
			}
			
			
			// Recycled blocks in odd columns get a half-cell vertical offset at their new start
			// position.
			float rr = 0.0f;
			if(cc % 2 == 1)
				rr = Global._blockOffsetY * 0.5f;
			
			int idx = 0;
			bool bPang = false;
			
			// Each popped block is reset to an idle empty block, placed above the board at the
			// next free slot (idx counts them), and moved to the end of the list. --hh rechecks
			// the index that now holds the next block.
			for(int hh=0; hh<Global._blockHeightCount - makeIndex; ++hh)
			{
				if(_block[cc][hh].State == BlockState.ePang)
				{
					bPang = true;
					++idx;
					Block rBlock = _block[cc][hh];
					
					Vector3 rPos = rBlock._transform.localPosition;
					rPos.y = Global._blockStartY + Global._blockOffsetY * (Global._blockHeightCount + idx - 1) + rr;
					if(makeEventBall == true)
						_tempBlock.Add(rBlock);
					rBlock._transform.localPosition = rPos;
					rBlock.State = BlockState.eIdle;
					rBlock.Type = BlockType.none;
					
					_block[cc].RemoveAt(hh);
					_block[cc].Add(rBlock);
					
					--hh;
					++pangCountTemp;
				}
			}
			
			// Rewrites _indexY to match the new list order, which GetCloseBlock relies on, records
			// each type in _blockType, and calls Reposition.
			idx = 0;
			if(bPang == true)
			{
				float tempLenth = 0.0f;
				foreach(Block cBlock in _block[cc])
				{
					cBlock._indexY = idx + makeIndex;
					float delta = cBlock.Reposition(0.0f);
					tempLenth = 0.8f + delta;
					_blockType[idx,cc] = cBlock.Type;
					++idx;
				}
				if(tempLenth > _daltaBlockReposition)
					_daltaBlockReposition = tempLenth;
			}
		}
		
		
		Block makeRainbowBlock = null;
		{
			// One recycled block is picked at random to become the rainbow. Its type is set only
			// after RequestBlock, and because it is no longer none, the refill loop leaves it
			// alone.
			if(_tempBlock.Count > 0)
			{
				if(makeEventBall == true)
				{
					int find = Random.Range(0, _tempBlock.Count);
					makeRainbowBlock = _tempBlock[find];
					
					Vector3 poolPos = UIManager.instanse.RainbowBar.transform.position;
					poolPos.z = makeRainbowBlock._transform.position.z;
					makeRainbowBlock._transform.position = poolPos;
					makeRainbowBlock.RepositionRainbow();
					_tempBlock.Remove(makeRainbowBlock);
				}
			}
		}
		
		if(pangCountTemp > 0)
		{
			// RequestBlock runs whenever something was recycled, before the refill loop reads
			// _blockType.
			LevelManager.instanse.RequestBlock();
			if(makeRainbowBlock != null)
			{
				if(Global._specialDoubleRainbow == true)
					makeRainbowBlock.Type = BlockType.blockRainbowDouble;
				else
					makeRainbowBlock.Type = BlockType.blockRainbow;
				Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
			}
		}
		
		if(pangCountTemp > 0)
		{
			if(_requestAnimalBlock)
			{
				if(Global.instanse._bonusStage == false)
				{
					// Animals go into an empty recycled cell, scanning from the top row down to
					// row 3 and from a random inner column with wrap-around. count_x is shared
					// across rows, so at most _blockWidthCount cells are tried in total. Setting h
					// to 0 and breaking ends both loops.
					if(_timerAnimalAdd < 0.0f)
					{
						int rand_x;
						int count_x = 0;
						
						bool bfind = false;
						for(int h = Global._blockHeightCount - 1; h >= 3; --h)
						{
							rand_x = Random.Range(1, Global._blockWidthCount - 1);
							while(count_x < Global._blockWidthCount)
							{
								if(_block[rand_x][h].Type == BlockType.none)
								{
									// If GetRandomAnimal returns none, the cell is skipped and the
									// request stays open.
									BlockType type = LevelManager.instanse.GetRandomAnimal();
									if(type != BlockType.none)
									{
										_block[rand_x][h].Type = type;
										h = 0;
										bfind = true;
										_timerAnimalAdd = 3.0f;
										if(Global.IsBossStage())
										{
											_timerAnimalAdd = 1.0f;
										}
										
										_requestAnimalBlock = false;
										break;
									}
								}
								++count_x;
								++rand_x;
								if(rand_x >= Global._blockWidthCount)
									rand_x = 0;
							}
							if(bfind == true)
								break;
						}
					}
				}
			}
		}
		

        #region 타임보너스 블럭 생성
        
        // Time bonus items: when any armed flag's threshold has passed, the earliest flag still
        // armed is spent. Example: with all three armed at 25 seconds left, flag 0 is spent and
        // flag 1 waits until under 20. The flag is spent even if no empty cell without an item is
        // found.
        if(Global.instanse._bonusStage == false)
        {
                if ( (makeTimeBonusItem0 && Global._leftGameTime < 30.0f)
                    || (makeTimeBonusItem1 && Global._leftGameTime < 20.0f)
                    || (makeTimeBonusItem2 && Global._leftGameTime < 10.0f)
                    )
                {
                    if (makeTimeBonusItem0)
                    {
                        makeTimeBonusItem0 = false;
                    } else
                    {
                        if (makeTimeBonusItem1)
                        {
                            makeTimeBonusItem1 = false;
                        }
                        else
                        {
                            if (makeTimeBonusItem2)
                            {
                                makeTimeBonusItem2 = false;
                            }
                        }
                    }
                    int rand_x;
                    int count_x = 0;

                    bool bfind = false;
                    for (int h = Global._blockHeightCount - 1; h >= 3; --h)
                    {
                        rand_x = Random.Range(1, Global._blockWidthCount - 1);
                        while (count_x < Global._blockWidthCount)
                        {
                            if (_block[rand_x][h].Type == BlockType.none && _block[rand_x][h].itemItem == null)
                            {
                                _block[rand_x][h].SetItem();
                                bfind = true;
                                break;
                            }
                            ++count_x;
                            ++rand_x;
                            if (rand_x >= Global._blockWidthCount)
                                rand_x = 0;
                        }
                        if (bfind == true)
                            break;
                    }
                }
        }

        #endregion

		
		// Once timeSpinItem is negative, the spin item type is written into an empty cell at row 3
		// or higher. Paint resets the timer to 10–20 seconds for its second item; star and
		// blueberry appear once.
		if(Global.instanse._bonusStage == false)
		{
			if(timeSpinItem < 0 )
			{
				if(makeSpinItem_paint > 0
				   || makeSpinItem_star  == true
				   || makeSpinItem_bluetime)
				{
					int rand_x;
					int count_x = 0;
					
					bool bfind = false;
					for(int h = Global._blockHeightCount - 1; h >= 3; --h)
					{
						rand_x = Random.Range(1, Global._blockWidthCount - 1);
						while(count_x < Global._blockWidthCount)
						{
							if(_block[rand_x][h].Type == BlockType.none)
							{
								if(makeSpinItem_paint > 0)
								{
									timeSpinItem = Random.Range(10.0f, 20.0f);
				
									_block[rand_x][h].Type = BlockType.itemPaint;
								}
								
								//스타모드
								if(makeSpinItem_star  == true)
								{
									_block[rand_x][h].Type = BlockType.itemStar;
								}					
								else if(makeSpinItem_bluetime == true)
								{
									_block[rand_x][h].Type = BlockType.itemBlueberry;
								}						
								bfind = true;
								
								// The paint count drops by one on every placement, and the star
								// and blueberry flags clear.
								makeSpinItem_paint	= makeSpinItem_paint - 1;
								makeSpinItem_star 	= false;
								makeSpinItem_bluetime = false;
								
								h = 0;
								break;
							}
							++count_x;
							++rand_x;
							if(rand_x >= Global._blockWidthCount)
								rand_x = 0;
						}
						if(bfind == true)
							break;
					}
				}
			}
		}
		
		
		
		// Refill: every block still of type none takes the type stored for its cell in _blockType.
		for(int w=0; w<Global._blockWidthCount; ++w)
		{
			int makeCount = 0;
			
			for(int h=0; h<Global._blockHeightCount - makeCount; ++h)
			{
				if(_block[w][h].Type == BlockType.none)
				{
					_block[w][h].Type = _blockType[h,w];
				}
			}
		}
		
		// Requests the deferred recount; see call_UpdataCanPangCount.
		if(pangCountTemp > 0)
		{
			call_UpdataCanPangCount = 2;
		}
	}
	void MakeBlockStone(int in_count)
	{
	}
	/// <summary>
	/// Lowers EnemyManager._stoneCount and spawns the stone effect on the game panel at the popped
	/// block's position.
	/// </summary>
	void MakeBlockStone(Block in_block)
	{
		--EnemyManager._stoneCount;
		
		GameObject obj = Instantiate(this._objBlockStone) as GameObject;
		obj.transform.parent = instanse._panelGame.gameObject.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.position = in_block._transform.position;
	}

	/// <summary>
	/// Counts the summon and hands the block to AnimalManager.
	/// </summary>
	void MakeBlockAnimal(Block in_block)
	{
		GameManager.museum_summonAnimal++;
		AnimalManager.instanse.CallAnimalBlock(in_block);
	}
	

	/// <summary>
	/// Extends the path to the nearest suitable block under the pointer. A sphere cast of radius
	/// _blockSelecterSize finds candidates. A candidate must be idle (path blocks are eSelected, so
	/// the path cannot reuse them), ice-free, not the last block, and of the path's type. The
	/// nearest is taken only if it is within 1.2 × _blockOffsetX of the last block, about one cell
	/// step. Example: with an offset of 100, a match 130 away is rejected.
	/// </summary>
	public void DragBlockSelect()
	{
		if(_canSelectBlock == false)
			return;
		
		if(_selectBlocks.Count <= 0)
			return;
		
		Ray ray = _blockCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.SphereCastAll(ray, LevelManager.instanse._blockSelecterSize, 100.0f);
		
		Block findConBlock = null;
		float findConValue= 100000.0f;
		foreach(RaycastHit hitTemp in hit)
		{
			Block bT = hitTemp.collider.gameObject.GetComponent<Block>();
			if(bT != null)
			{
				if(bT.State == BlockState.eIdle 
				   && bT._blockIce == null
				   && bT != _selectBlocks[_selectBlocks.Count  - 1] 
				   && bT.Type == _selectBlocks[0].Type)
				{
					float dfFind = (_selectBlocks[_selectBlocks.Count  - 1]._transform.localPosition - bT._transform.localPosition).magnitude;
					if(dfFind < findConValue)
					{
						findConValue = dfFind;
						findConBlock = bT;
					}
				}
			}
		}
		if(findConBlock != null && findConValue <= Global._blockOffsetX*1.2f)
		{
			Vector3 v3Connect = _objBlockConnect.transform.localScale;
			
			GameObject effConnect = NGUITools.AddChild(_panelBlock.gameObject, _objBlockConnect.gameObject);
			BlockConnect effectConnect = effConnect.GetComponent<BlockConnect>();
			effectConnect._blockA = findConBlock;
			effectConnect._blockB = _selectBlocks[_selectBlocks.Count  - 1];
			effConnect.transform.localScale = v3Connect;
			
			_blockConnect.Add(effConnect);
			_selectBlocks.Add(findConBlock);
			
			// Lucky counting runs only with lucky blocks left, outside fever and star mode, below
			// 6 charges in the fever cycle, and after _leftGameTime has dropped under
			// luckyMakeMakeTime. The second block counts only if it has an idle, ice-free
			// neighbour of the same type; from the third on, every block counts. At zero the block
			// just added becomes lucky, and a second one is scheduled 5–10 seconds later with a
			// new count of 4–9.
			if(luckyMakeNum > 0 && !Global._fever && !Global._starMode && Global._feverCount % 8 < 6 && luckyMakeMakeTime > Global._leftGameTime)
			{
				if(_selectBlocks.Count >= 2)
				{
					if(_selectBlocks.Count == 2)
					{
						bool ff = false;
						
						for(int i=0; i<(int)CloseBlock.max; ++i)
						{
							Block targetBlock = GetCloseBlock(findConBlock, (CloseBlock)i);
							if(targetBlock && targetBlock.State == BlockState.eIdle && targetBlock._blockIce == null && findConBlock._type == targetBlock._type)
							{
								ff = true;
							}
						}
						if(ff)
						{
							--luckyMakeBlockCount;
						}
					}
					else
					{
						--luckyMakeBlockCount;
					}
					
					if (luckyMakeBlockCount <= 0)
					{
						findConBlock._luckyBlock = true;
						--luckyMakeNum;
						
						if(luckyMakeNum > 0)
						{
							luckyMakeMakeTime = Global._leftGameTime - Random.Range(5.0f, 10.0f);
							luckyMakeBlockCount = Random.Range(4, 10);
						}
					}
				}
			}
			
			findConBlock.State	= BlockState.eSelected;
			
			#region 콤보시간보정
			// Above a combo of 4, each added block extends the combo timer by _comboDeltaAdd.
			if(Global._comboCount > 4)
			{
				Global._comboTimer += LevelManager.instanse._comboDeltaAdd;
			}
			#endregion

			#region 피버업그레이드
			// During fever in upgrade mode, each added block extends the upgrade step timer.
			if(Global._enableFeverUpgrade && Global.instanse.isBasicStage())
			{
				if(Global._fever == true)
				{
					Global._feverUpgradeStepTimer += LevelManager.instanse._feverUpgradeDeltaAdd;
				}
			}
			#endregion

			// The score preview appears from three blocks, the shortest path that pops.
			if(_selectBlocks.Count >= 3)
			{
				UIManager.instanse.ShowNowScore(ScoreNow(_selectBlocks.Count), findConBlock._transform.position, 0, false);
			}
		}
		
		// Cherry marks go on the last path block and are updated on every call, even when no block
		// was added. The blueberry event always calls SetCherry(true). On bonus stages, 10 seconds
		// left starts that event and raises the music pitch, and otherwise true needs
		// makeBigCherryBS blocks. Elsewhere a cherry needs more than _blockCherryBonus blocks, and
		// true needs makeBigCherry.
		if(Global.craditGame == false)
		{
			#region BestReward
			if(Global._gameEventBlueberry == true && Global._checkItemBlueBerry == true)
			{
				_selectBlocks[_selectBlocks.Count - 1].SetCherry(true);
			}
			else if(Global.instanse._bonusStage == true)
			{
				if(Global._leftGameTime <= 10.0f)
				{
					Global._gameEventBlueberry = true;
					GameManager.instanse.audio.pitch = 1.2f;
				}
				if(_selectBlocks.Count >= Global.makeBigCherryBS)
				{
					_selectBlocks[_selectBlocks.Count - 1].SetCherry(true);
				}
				else
				{
					_selectBlocks[_selectBlocks.Count - 1].SetCherry(false);
				}
			}
			else if(_selectBlocks.Count > LevelManager.instanse._blockCherryBonus)
			{
				if(_selectBlocks.Count >= Global.makeBigCherry)
				{
					_selectBlocks[_selectBlocks.Count - 1].SetCherry(true);
				}
				else
				{
					_selectBlocks[_selectBlocks.Count - 1].SetCherry(false);
				}
			}
			#endregion

		}
	}
	
	public void BossBonusBlock()
	{
		StartCoroutine(CoBonusBlock());
	}

	/// <summary>
	/// Clears rows 1, 3 and 5 column by column. Selection is turned off, any drag cancelled and the
	/// board greyed. In each column, the idle normal blocks in those rows pop, it waits _bombDelta,
	/// then attacks from one of the three rows in turn: column 0 row 1, column 1 row 3, column 2
	/// row 5, and so on. pangCount grows by 3 per column whether or not the rows popped. The board
	/// needs at least six rows.
	/// </summary>
	IEnumerator CoBonusBlock()
	{
		_canSelectBlock = false;
		
		CancleBlockSelect();
		SetColor(new Color(0.7f, 0.7f, 0.7f));
		
		int pangCount = 0;
		Block block = null;
		float damage = Global.instanse.GetBlockPower();
		for(int w=0; w<Global._blockWidthCount; ++w)
		{
			block = _block[w][1];
			if(block.State == BlockState.eIdle && block.Type != BlockType.none && block.Type < BlockType.special_begin)
			{
				block.State = BlockState.ePang;
			}
			block = _block[w][3];
			if(block.State == BlockState.eIdle && block.Type != BlockType.none && block.Type < BlockType.special_begin)
			{
				block.State = BlockState.ePang;
			}
			block = _block[w][5];
			if(block.State == BlockState.eIdle && block.Type != BlockType.none && block.Type < BlockType.special_begin)
			{
				block.State = BlockState.ePang;
			}
			
			pangCount += 3;
			{
				float delay_timer = 0.0f;
				while(delay_timer <= Global._bombDelta)
				{
					delay_timer += Global._deltaTimeNoScale; 
					yield return null;
				}
			}
			if(w % 3 == 0)
			{
				instanse.AttackEnemy(_block[w][1], damage);
			}
			else if(w % 3 == 1)
			{
				instanse.AttackEnemy(_block[w][3], damage);
			}
			else if(w % 3 == 2)
			{
				instanse.AttackEnemy(_block[w][5], damage);
			}
		}
		int score = ScoreUpdata(pangCount);
		
		SetColor(Color.white);
		_canSelectBlock = true;

		BlockUpdata();

		yield return null;
	}
	
	public void BombSuperBlock(Block in_block)
	{
		StartCoroutine(CoBombSuperBlock(in_block));
	}
	
	/// <summary>
	/// Super bomb over three rings. A HashSet starting with the bomb builds ring 1 from its
	/// neighbours, ring 2 from ring 1's and ring 3 from ring 2's, so no block is in two rings.
	/// Blocks that are not idle or not of a normal type are then dropped. Three timers pull each
	/// ring toward the bomb and back; the bomb pops when the first timer passes 0.8π, and each ring
	/// pops when its timer reaches π.
	/// </summary>
	IEnumerator CoBombSuperBlock(Block in_block)
	{
		_canSelectBlock = false;
		int pangCount = 0;
		int pangCountAttack = 0;
		
		HashSet<Block> _set = new HashSet<Block>();
		List<Block> _list1 = new List<Block>();
		List<Block> _list2 = new List<Block>();
		List<Block> _list3 = new List<Block>();
		
		Global.AudioPlay(Global.instanse._audioBigBombShuu);
		_set.Add(in_block);
		for(int pp=0; pp<(int)CloseBlock.max; ++pp)
		{
			Block cBlock = GetCloseBlock(in_block, (CloseBlock)((int)CloseBlock.eUp + pp));
			if(cBlock != null)
			{
				if(_set.Add(cBlock) == true)
				{
					_list1.Add(cBlock);
				}
			}
		}
		
		foreach(Block bl in _list1)
		{
			for(int pp=0; pp<(int)CloseBlock.max; ++pp)
			{
				Block cBlock = GetCloseBlock(bl, (CloseBlock)((int)CloseBlock.eUp + pp));
				if(cBlock != null)
				{
					if(_set.Add(cBlock) == true)
					{
						_list2.Add(cBlock);
					}
				}
			}
		}
		
		foreach(Block bl in _list2)
		{
			for(int pp=0; pp<(int)CloseBlock.max; ++pp)
			{
				Block cBlock = GetCloseBlock(bl, (CloseBlock)((int)CloseBlock.eUp + pp));
				if(cBlock != null)
				{
					if(_set.Add(cBlock) == true)
					{
						_list3.Add(cBlock);
					}
				}
			}
		}
		
		// Removing while iterating: pi-- revisits the index that the next item moved into.
		for(int pi=0; pi<_list1.Count; pi++)
		{
			if(	_list1[pi]._state != BlockState.eIdle 
			   || _list1[pi].Type <= BlockType.none
			   || _list1[pi].Type >= BlockType.special_begin)
			{
				_list1.RemoveAt(pi);
				pi--;
			}
		}
		
		for(int pi=0; pi<_list2.Count; pi++)
		{
			if(	_list2[pi]._state != BlockState.eIdle 
			   || _list2[pi].Type <= BlockType.none
			   || _list2[pi].Type >= BlockType.special_begin)
			{
				_list2.RemoveAt(pi);
				pi--;
			}
		}
		
		for(int pi=0; pi<_list3.Count; pi++)
		{
			if(	_list3[pi]._state != BlockState.eIdle 
			   || _list3[pi].Type <= BlockType.none
			   || _list3[pi].Type >= BlockType.special_begin)
			{
				_list3.RemoveAt(pi);
				pi--;
			}
		}
		
		float damage = Global.instanse.GetBlockPower();
		
		
		Vector3 center = in_block._transform.localPosition;
		
		// Timers run along the sine curve: fast (7, 6.5 and 6 per second) up to π/2, slower (4,
		// 3.5 and 3) after, clamped at π. Rings 2 and 3 start 0.2 and 0.4 behind. Example: ring 1
		// takes about 1.571/7 + 1.571/4 ≈ 0.62 seconds, and ring 3 ends the loop after about
		// 1.971/6 + 1.571/3 ≈ 0.85 seconds.
		float timer0 = 0.0f;
		float timer1 = 0.0f- 0.2f;
		float timer2 = 0.0f- 0.4f;
		
		bool bomb = false;
		bool bomb0 = false;
		bool bomb1 = false;
		bool bomb2 = false;
		
		while(true)
		{
			if(timer0 < Mathf.PI/2)
			{
				timer0 += Global._deltaTimeNoScale * 7;
			}
			else
			{
				timer0 += Global._deltaTimeNoScale * 4;
			}
			
			if(timer1 < Mathf.PI/2)
			{
				timer1 += Global._deltaTimeNoScale * 6.5f;
			}
			else
			{
				timer1 += Global._deltaTimeNoScale * 3.5f;
			}
			
			if(timer2 < Mathf.PI/2)
			{
				timer2 += Global._deltaTimeNoScale * 6f;
			}
			else
			{
				timer2 += Global._deltaTimeNoScale * 3f;
			}
			
			// Clamping to exactly π is what lets the ring tests below use ==.
			if(timer0 > Mathf.PI)
			{
				timer0 = Mathf.PI;
			}
			if(timer1 > Mathf.PI)
			{
				timer1 = Mathf.PI;
			}
			if(timer2 > Mathf.PI)
			{
				timer2 = Mathf.PI;
			}
			
			float l0 = Mathf.Sin(timer0);
			float l1 = Mathf.Sin(timer1);
			float l2 = Mathf.Sin(timer2);
			
			if(bomb == false)
			{
				if(timer0 > Mathf.PI * 0.8f)
				{
					bomb = true;
					
					in_block.State = BlockState.ePang;
					++pangCount;
					++pangCountAttack;
					{
						if(pangCountAttack % 2 == 0)
						{
							instanse.AttackEnemy(in_block, damage);
						}
					}
					
					Global.AudioPlay(Global.instanse._audioBigBomb);
				}
			}
			foreach(Block bl in _list1)
			{
				// Ring 1 is pulled from its tween target toward the centre by at most 45%; rings 2
				// and 3 use 35% and 25%.
				bl._transform.localPosition = Vector3.Lerp(bl._tweenPos.to, center, l0 * 0.45f);
			}
			
			if(bomb0 == false)
			{
				if(timer0 == Mathf.PI)
				{
					bomb0 = true;
					
					foreach(Block bl in _list1)
					{
						if(bl._blockIce != null)
							bl.PangIce();
						else
						{
							if(bl._state == BlockState.eIdle 
							   && bl.Type > BlockType.none
							   && bl.Type < BlockType.special_begin)
							{
								// pangCount grows by one per block until 15. At 15 it steps once
								// to 16 and then stays, so a super bomb scores at most 16 blocks.
								// Attacks follow pangCountAttack, one per second pop.
								if(pangCount < 15)
								{
									++pangCount;
								}
								else if(pangCount >= 15)
								{
									if(pangCount % 2 == 1)
									{
										++pangCount;
									}
								}
								bl.State = BlockState.ePang;
								++pangCountAttack;
								{
									if(pangCountAttack % 2 == 0)
									{
										instanse.AttackEnemy(bl, damage);
									}
								}

								for(int p=0; p<(int)CloseBlock.max; ++p)
								{
									Block sb = GetCloseBlock(bl, (CloseBlock)p);
									if(sb && sb.State == BlockState.eIdle && sb._blockIce != null)
									{
										sb.PangIce();
									}
								}
							}
						}
					}				
					if(_list1.Count > 0)
					{
						Global.AudioPlay(Global.instanse._audioBigBomb);
					}
				}
			}
			
			// Rings 2 and 3 only move once their timer is positive, because a negative timer gives
			// a negative sine and would push them outward.
			if(timer1 > 0.0f)
			{
				foreach(Block bl in _list2)
				{
					bl._transform.localPosition = Vector3.Lerp(bl._tweenPos.to, center, l1 * 0.35f);
				}
			}
			
			if(bomb1 == false)
			{
				if(timer1 == Mathf.PI)
				{
					bomb1 = true;
					
					foreach(Block bl in _list2)
					{
						if(bl._blockIce != null)
							bl.PangIce();
						else
						{
							if(bl._state == BlockState.eIdle  
							   && bl.Type > BlockType.none
							   && bl.Type < BlockType.special_begin)
							{
								if(pangCount < 15)
								{
									++pangCount;
								}
								else if(pangCount >= 15)
								{
									if(pangCount % 2 == 1)
									{
										++pangCount;
									}
								}
								bl.State = BlockState.ePang;
								++pangCountAttack;
								{
									if(pangCountAttack % 2 == 0)
									{
										instanse.AttackEnemy(bl, damage);
									}
								}

								for(int p=0; p<(int)CloseBlock.max; ++p)
								{
									Block sb = GetCloseBlock(bl, (CloseBlock)p);
									if(sb && sb.State == BlockState.eIdle && sb._blockIce != null)
									{
										sb.PangIce();
									}
								}
							}
						}
					}
					if(_list2.Count > 0)
					{
						Global.AudioPlay(Global.instanse._audioBigBomb);
					}
				}
			}
			if(timer2 > 0.0f)
			{
				foreach(Block bl in _list3)
				{
					bl._transform.localPosition = Vector3.Lerp(bl._tweenPos.to, center, l2 * 0.25f);
				}
			}
			
			if(bomb2 == false)
			{
				if(timer2 == Mathf.PI)
				{
					bomb2 = true;
					
					foreach(Block bl in _list3)
					{
						if(bl._blockIce != null)
							bl.PangIce();
						else
						{
							if(bl._state == BlockState.eIdle 
							   && bl.Type > BlockType.none
							   && bl.Type < BlockType.special_begin)
							{
								if(pangCount < 15)
								{
									++pangCount;
								}
								else if(pangCount >= 15)
								{
									if(pangCount % 2 == 1)
									{
										++pangCount;
									}
								}
								bl.State = BlockState.ePang;
								++pangCountAttack;
								{
									if(pangCountAttack % 2 == 0)
									{
										instanse.AttackEnemy(bl, damage);
									}
								}
								
								for(int p=0; p<(int)CloseBlock.max; ++p)
								{
									Block sb = GetCloseBlock(bl, (CloseBlock)p);
									if(sb && sb.State == BlockState.eIdle && sb._blockIce != null)
									{
										sb.PangIce();
									}
								}
							}
						}
					}
					if(_list3.Count > 0)
					{
						Global.AudioPlay(Global.instanse._audioBigBomb);
					}
				}
			}
			
			if(timer2 >= Mathf.PI)
			{
				break;
			}
			
			yield return null;
		}
		// A short wait lets the last pops play before scoring and recycling.
		yield return new WaitForSeconds(0.3f);
		_canSelectBlock = true;

		int score = ScoreUpdata(pangCount);
		
		Global._debugBlockPangScore += score;
		UIManager.instanse.AddScore(score, in_block._transform.position, 50.0f);
		
		BlockUpdata();
		yield return null;
	}
	
	#region 연출용 스핀 아이템 관련
	/// <summary>
	/// Star item: star mode starts, the item block pops and BlockUpdata recycles it.
	/// </summary>
	public void SpinItem_StarMode(Block in_block)
	{
		Global.AudioPlay(audio_ItemSelect);
		
		StartStarMode();
		in_block.State	= BlockState.ePang;
		
		BlockUpdata();
	}
	
	/// <summary>
	/// _checkItemBlueBerry is set after the coroutine starts. The coroutine does not yield before
	/// its end, so it has already popped the block and run BlockUpdata by then.
	/// </summary>
	public void SpinItem_Blueberry(Block in_block)
	{
		Global.AudioPlay(audio_ItemSelect);
		StartCoroutine(CoSpinItem_BlueberryBlock(in_block));
		Global._checkItemBlueBerry = true;
	}
	
	public void SpinItem_PaintBlock(Block in_block)
	{
		Global.AudioPlay(audio_ItemSelect);
		StartCoroutine(CoSpinItem_PaintBlock(in_block));
	}

	IEnumerator CoSpinItem_BlueberryBlock(Block in_block)
	{
		_canSelectBlock = false;
		
		{
			in_block.State	= BlockState.ePang;
			Global.AudioPlay(Global.instanse._audioBlueberryStart);
			UIManager.instanse.ShowBlueberry(in_block._transform.position);
		}
		
		_canSelectBlock = true;

		BlockUpdata();
		yield return null;
	}

	
	/// <summary>
	/// Repaints fixed cell patterns. One of three layouts is picked; listB cells become blockA and
	/// listA cells become blockB, sweeping one column every 0.1 seconds. The item block shrinks in
	/// and after 0.3 seconds becomes an idle blockC. Only normal-type cells are repainted. The
	/// layouts name columns 0–6 and rows 0–5, so the board needs at least 7 columns and 6 rows.
	/// </summary>
	IEnumerator CoSpinItem_PaintBlock(Block in_block)
	{
		_canSelectBlock = false;
		List<Block> listA = new List<Block>();
		List<Block> listB = new List<Block>();
		
		// Integer RandomRange excludes 3, so the layout is 0, 1 or 2.
		int type = Random.RandomRange(0,3);
		if(type == 0)
		{
			listA.Add(_block[0][2]);
			listA.Add(_block[0][3]);
			listA.Add(_block[0][4]);
			listA.Add(_block[1][1]);
			listA.Add(_block[1][4]);
			listA.Add(_block[2][1]);
			listA.Add(_block[2][4]);
			listA.Add(_block[3][0]);
			listA.Add(_block[3][3]);
			listA.Add(_block[4][1]);
			listA.Add(_block[4][4]);
			listA.Add(_block[5][1]);
			listA.Add(_block[5][4]);
			listA.Add(_block[6][2]);
			listA.Add(_block[6][3]);
			listA.Add(_block[6][4]);
			
			listB.Add(_block[1][2]);
			listB.Add(_block[1][3]);
			listB.Add(_block[2][2]);
			listB.Add(_block[2][3]);
			listB.Add(_block[3][1]);
			listB.Add(_block[3][2]);
			listB.Add(_block[4][2]);
			listB.Add(_block[4][3]);
			listB.Add(_block[5][2]);
			listB.Add(_block[5][3]);
		}
		else if(type == 1)
		{
			listB.Add(_block[0][1]);
			listB.Add(_block[0][2]);
			listB.Add(_block[0][4]);
			listB.Add(_block[0][5]);
			
			listB.Add(_block[1][0]);
			listB.Add(_block[1][1]);
			
			listB.Add(_block[1][2]);
			listB.Add(_block[1][3]);
			listB.Add(_block[1][4]);
			listB.Add(_block[1][5]);
			
			listB.Add(_block[2][1]);
			listB.Add(_block[2][2]);
			listB.Add(_block[2][4]);
			listB.Add(_block[2][5]);
			
			
			listA.Add(_block[4][1]);
			listA.Add(_block[4][2]);
			listA.Add(_block[4][4]);
			listA.Add(_block[4][5]);
			
			listA.Add(_block[5][0]);
			listA.Add(_block[5][1]);
			
			listA.Add(_block[5][2]);
			listA.Add(_block[5][3]);
			listA.Add(_block[5][4]);
			listA.Add(_block[5][5]);
			
			listA.Add(_block[6][1]);
			listA.Add(_block[6][2]);
			listA.Add(_block[6][4]);
			listA.Add(_block[6][5]);
		}
		else if(type == 2)
		{
			listB.Add(_block[1][2]);
			listB.Add(_block[1][3]);
			listB.Add(_block[2][2]);
			listB.Add(_block[2][4]);
			listB.Add(_block[3][1]);
			listB.Add(_block[3][4]);
			listB.Add(_block[4][2]);
			listB.Add(_block[4][4]);
			listB.Add(_block[5][2]);
			listB.Add(_block[5][3]);
			
			listA.Add(_block[0][2]);
			listA.Add(_block[0][3]);
			listA.Add(_block[0][4]);
			listA.Add(_block[1][1]);
			listA.Add(_block[1][4]);
			listA.Add(_block[2][1]);
			listA.Add(_block[2][5]);
			listA.Add(_block[3][0]);
			listA.Add(_block[3][5]);
			listA.Add(_block[4][1]);
			listA.Add(_block[4][5]);
			listA.Add(_block[5][1]);
			listA.Add(_block[5][4]);
			listA.Add(_block[6][2]);
			listA.Add(_block[6][3]);
			listA.Add(_block[6][4]);
			listA.Add(_block[2][3]);
			listA.Add(_block[3][2]);
			listA.Add(_block[3][3]);
			listA.Add(_block[4][3]);
		}
		
		in_block._tweenScale.from = Vector3.one * 0.7f;
		in_block._tweenScale.to = Vector3.one;
		in_block._tweenScale.Reset();
		in_block._tweenScale.Play(true);
		
		yield return new WaitForSeconds(0.3f);
		
		in_block.Type = BlockType.blockC;
		in_block.State = BlockState.eIdle;
		Global.AudioPlay(audio_ItemPaint);

		// Step i paints the cells of column i in both lists.
		for(int i=0; i<7; ++i)
		{
			foreach(Block bl in listB)
			{
				if(i == bl._indexX && bl.Type > BlockType.none && bl.Type < BlockType.special_begin)
				{
					bl.Type = BlockType.blockA;
					bl._tweenScale.from = Vector3.one * 0.1f;
					bl._tweenScale.to = Vector3.one;
					bl._tweenScale.Reset();
					bl._tweenScale.Play(true);
				}
				
			}
			foreach(Block bl in listA)
			{
				if(i == bl._indexX && bl.Type > BlockType.none && bl.Type < BlockType.special_begin)
				{
					bl.Type = BlockType.blockB;
					bl._tweenScale.from = Vector3.one * 0.1f;
					bl._tweenScale.to = Vector3.one;
					bl._tweenScale.Reset();
					bl._tweenScale.Play(true);
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}

		_canSelectBlock = true;

		BlockUpdata();
		yield return null;
		
		yield return null;
	}
	#endregion
	
	public void ThunderBlock(Block in_block)
	{
		StartCoroutine(CoThunderBlock(in_block));
	}

	/// <summary>
	/// Thunder pop. If an enemy is targeted, it scores like a one-block pop plus damage ×
	/// _blockAttackScore, adds that to Global._score and damages the first target. A bolt sprite
	/// then flies from the block up to y 1200, both panels shake and the screen flashes white;
	/// BlockUpdata runs at once.
	/// </summary>
	IEnumerator CoThunderBlock(Block in_block)
	{
		in_block.State = BlockState.ePang;

		if(EnemyManager.instanse._targetEnemy.Count > 0)
		{
			int score = ScoreUpdata(1);
						
			float damage = Global._bossThunderPower;
			
			if(EnemyManager.instanse._poisoned)
			{
				// Poison boosts damage by its ratio: 100 with a ratio of 0.5 becomes 150.
				damage += damage * Global.damageRatioByPoisoned;
			}
			
			score += (int)(damage * (int)Global._blockAttackScore);
			UIManager.instanse.AddScore(score, in_block._transform.position, 50.0f);
			Global._score += score;

			EnemyManager.instanse._targetEnemy[0].OnDamage(damage, score);
		}
		
		GameObject obj = NGUITools.AddChild(_panelBlock.gameObject, _objThunderboltPang);
		obj.transform.localPosition = in_block._transform.localPosition;
		TweenPosition tPos = obj.GetComponent<TweenPosition>();
		tPos.from = obj.transform.localPosition;
		tPos.to = obj.transform.localPosition + Vector3.up * (1200.0f - obj.transform.localPosition.y);
		// Flight time grows with the start height: y 500 gives 0.3 + 0.1 = 0.4 seconds.
		tPos.duration = 0.3f + (obj.transform.localPosition.y * 0.0002f);
		tPos.eventReceiver = this.gameObject;
		// The tween calls ThunderboltEffect by name on this object when it finishes, so that
		// method name must stay as it is.
		tPos.callWhenFinished = "ThunderboltEffect";
		TweenScale tScale = obj.GetComponent<TweenScale>();
		tScale.to = tScale.from * 1.3f;
		UISprite body = obj.GetComponent<UISprite>();
		body.depth = 2;
		
		
		{
			TweenNoise noise = EnemyManager.instanse._panelGame.GetComponent<TweenNoise>();
			noise.Play(true);
			noise.Reset();
		}
		
		CameraFade.StartAlphaFade(new Color(1,1,1,0.8f), true, 0.3f);
		
		{
			TweenNoise noise = instanse._panelBlock.GetComponent<TweenNoise>();
			noise.Play(true);
			noise.Reset();
		}

		BlockUpdata();
		yield return null;
	}
	
	void ThunderboltEffect()
	{
		Thunderbolt thunder = NGUITools.AddChild(_panelGame.gameObject, _objThunderbolt.gameObject).GetComponent<Thunderbolt>();
		Global.AudioPlay(Global.instanse._audioThunderbolt);
	}
	
	public void BombBlock(Block in_block)
	{
		StartCoroutine(CoBombBlock(in_block));
	}
	
	/// <summary>
	/// Bomb pop along six rays. Every _bombList entry starts at the bomb and moves one cell per
	/// step in its own direction, for up to 8 steps. Idle normal blocks on the rays pop (iced ones
	/// only lose their ice), with every second one attacking. Popped blocks break ice around them,
	/// and on bonus stages each one also pops a cherry item. Each step waits _bombDelta. The run
	/// ends early after a step that popped nothing once every ray has left the board.
	/// </summary>
	IEnumerator CoBombBlock(Block in_block)
	{
		_canSelectBlock = false;
		
		SetColor(new Color(0.7f, 0.7f, 0.7f));
		
		int pangCount = 0;
		Global.AudioPlay(Global.instanse._audioBlockBomb);
		
		in_block.State = BlockState.ePang;

		for(int a=0; a<6; ++a)
		{
			_bombList[a] = in_block;
		}
	
		float damage = Global.instanse.GetBlockPower();
		for(int i=0; i<8; ++i)
		{
			bool bBomb = false;
			for(int p=0; p<(int)CloseBlock.max; ++p)
			{
				// _bombList[p] becomes null once ray p leaves the board, and it stays null because
				// GetCloseBlock returns null for a null start.
				_bombList[p] =  GetCloseBlock(_bombList[p], (CloseBlock)((int)CloseBlock.eUp + p));
				if(_bombList[p] != null
					&& _bombList[p].State == BlockState.eIdle
					&& _bombList[p].Type > BlockType.none
					&& _bombList[p].Type < BlockType.special_begin)
				{
					if(_bombList[p]._blockIce != null)
					{
						_bombList[p].PangIce();
					}
					else
					{
						++pangCount;
						_bombList[p].State = BlockState.ePang;
						bBomb = true;

						if(pangCount % 2 == 0)
						{
							instanse.AttackEnemy(_bombList[p], damage);
						}
						
						for(int timm=0; timm<(int)CloseBlock.max; ++timm)
						{
							Block sb = GetCloseBlock(_bombList[p], (CloseBlock)timm);
							if(sb && sb.State == BlockState.eIdle && sb._blockIce != null)
							{
								sb.PangIce();
							}
						}
						
						if(Global.instanse._bonusStage)
						{
							ItemCherry item_cherry = NGUITools.AddChild(instanse._panelBlock.gameObject, instanse._objItemCherry.gameObject).GetComponent<ItemCherry>();
							item_cherry._transform.position = _bombList[p]._transform.position;
							item_cherry.OnPang();
						}
					}
				}
			}
			
			{
				float delay_timer = 0.0f;
				while(delay_timer <= Global._bombDelta)
				{
					delay_timer += Global._deltaTimeNoScale;
					yield return null;
				}
			}
			
			if(bBomb == false)
			{
				if(_bombList[0] == null && _bombList[1] == null && _bombList[2] == null && _bombList[3] == null && _bombList[4] == null && _bombList[5] == null)
					break;
			}
		}

		SetColor(Color.white);
		_canSelectBlock = true;

		int score = ScoreUpdata(pangCount);
		Global._debugBlockPangScore += score;
		UIManager.instanse.AddScore(score, in_block._transform.position, 50.0f);
		
		BlockUpdata();
		yield return null;
	}

	public void ActionLuckyBlock(Vector3 startPos, int in_count)
	{
		GameManager.museum_luckyBomb++;
		
		_canSelectBlock = false;
		StartCoroutine(CoLuckyBlock(startPos, in_count));
	}
	
	/// <summary>
	/// Lucky strikes, one per block of the path (in_count). After pauses of 0.1 and 0.3 seconds,
	/// each strike pops a random idle normal block, attacks from it, and pops its idle normal
	/// neighbours, with every second neighbour attacking. It shows a falling score:
	/// _luckBlockScore, then 1000 less each strike, never under 1000. Example: a start of 4000
	/// gives 4000, 3000, 2000, 1000, 1000. A search that finds no block still uses up a strike, so
	/// the loop always ends.
	/// </summary>
	IEnumerator CoLuckyBlock(Vector3 startPos, int in_count)
	{
		SetColor(new Color(0.7f, 0.7f, 0.7f));
		float damage = Global.instanse.GetBlockPower();
		
		int pangCount = 0;
		{
			float timer = 0.1f;
			while(true)
			{
				timer -= Global._deltaTimeNoScale;
				if(timer <= 0.0f)
					break;
				yield return null;
			}
		}
		Global.AudioPlay(Global.instanse._audioLuckyYam);
		{
			float timer = 0.3f;
			while(true)
			{
				timer -= Global._deltaTimeNoScale;
				if(timer <= 0.0f)
					break;
				yield return null;
			}
		}

        int startScore = Global._luckBlockScore;
		while(true)
		{
			int count = _randomBlocks.Length;
			int startIndex = Random.Range(0, _randomBlocks.Length);
			while(true)
			{
				if(	_randomBlocks[startIndex].State == BlockState.eIdle
				   && _randomBlocks[startIndex].Type != BlockType.none
				   && _randomBlocks[startIndex].Type < BlockType.special_begin)
				{
					in_count--;
					_randomBlocks[startIndex].State = BlockState.ePang;
					UIManager.instanse.AddScore(startScore, _randomBlocks[startIndex]._transform.position, 50.0f);
					startScore -= 1000;
					
					if(startScore < 1000)
						startScore = 1000;
					


					Global.AudioPlay(Global.instanse._audioBlockBomb);
					AttackEnemy(_randomBlocks[startIndex], damage);
					
					EffectLuckyAttack effect = Instantiate(_objLuckyEffect) as EffectLuckyAttack;
					effect._startPos = startPos;
					effect._targetPos = _randomBlocks[startIndex]._transform.position;

                    for (int i = 0; i < (int) CloseBlock.max; ++i)
					{
						Block sb = GetCloseBlock( _randomBlocks[startIndex], (CloseBlock)i);
						if(sb && sb.State == BlockState.eIdle 
							&& sb.Type > BlockType.none
							&& sb.Type < BlockType.special_begin)
						{
							++pangCount;
							sb.State = BlockState.ePang;

                            if (pangCount % 2 == 0)
							{
								AttackEnemy(sb, damage);
							}
						}
					}

                    {
                        float timer = 0.2f;
                        while(true)
                        {
                            timer -= Global._deltaTimeNoScale;
                            if(timer <= 0.0f)
                                break;
                            yield return null;
                        }
                    
				}
                    break;
				}
				++startIndex;
				if(startIndex >= _randomBlocks.Length)
					startIndex = 0;
					
                // count allows Length + 1 checks before this strike is given up.
                count--; 
				if(count < 0)
				{
					--in_count;
					break;
				}
			}
			
			if(in_count <= 0)
			{
				break;
			}

			yield return null;
		}
		
        // The lucky object goes once the strikes are done, and the board is restored after another
        // 0.4 seconds.
        if (Block._objLucky != null)
        {
            RemoveLuckyBlock();
        }

        {
            float timer = 0.4f;
            while (true)
            {
                timer -= Global._deltaTimeNoScale;
                if (timer <= 0.0f)
                    break;
                yield return null;
            }
        }
        SetColor(Color.white);
        _canSelectBlock = true;

		BlockUpdata();
		yield return null;
	}
	
	/// <summary>
	/// Shrinks the lucky object over 0.3 seconds and destroys it after 0.5. The static reference is
	/// cleared at once, so EndBlockSelect and the rest of this class see no lucky block from then
	/// on.
	/// </summary>
	void RemoveLuckyBlock()
	{
		TweenScale ts = Block._objLucky.GetComponent<TweenScale>();
		ts.from = Vector3.one;
		ts.to = Vector3.zero;
		ts.duration = 0.3f;
		ts.Reset();
		ts.Play(true);
		Destroy(Block._objLucky, 0.5f);
		Block._objLucky = null;
	}
	
	public void RainbowBlock(Block in_block, BlockType in_selectType1, BlockType in_selectType2)
	{
		StartCoroutine(CoRainbowBlock(in_block, in_selectType1, in_selectType2));
	}
	
	/// <summary>
	/// Rainbow pop of every idle block of either selected type. The targets stay lit while the
	/// board dims, and a beam goes from the rainbow to each one. After 0.6 seconds they pop (iced
	/// ones only lose their ice), breaking ice around them and giving cherries on bonus stages.
	/// Passing the same type twice clears a single type. The rainbow block itself pops last, after
	/// the others are counted.
	/// </summary>
	IEnumerator CoRainbowBlock(Block in_block, BlockType in_selectType1, BlockType in_selectType2)
	{
		_canSelectBlock = false;
		SetColor(new Color(0.4f, 0.4f, 0.4f));
		in_block._spriteBody.color = Color.white;

		for(int w=0; w<Global._blockWidthCount; ++w)
		{
			for(int h=0; h<Global._blockHeightCount; ++h)
			{
				if(_block[w][h].State == BlockState.eIdle)
				{
					if(_block[w][h].Type == in_selectType1 || _block[w][h].Type == in_selectType2)
					{
						_block[w][h]._spriteBody.color = Color.white;
						
						GameObject obj = NGUITools.AddChild(_panelGame.gameObject, _objRainbow.gameObject);
						Rainbow rainbow = obj.GetComponent<Rainbow>();
						rainbow._blockStart = in_block;
						rainbow._blockEnd = _block[w][h];
					}
				}
			}
		}
		
		{
			float delay_timer = 0.0f;
			while(delay_timer <= 0.6f)
			{
				delay_timer += Global._deltaTimeNoScale;
				yield return null;
			}
		}
		
		float damage = Global.instanse.GetBlockPower();
		int pangCount = 0;
		for(int w=0; w<Global._blockWidthCount; ++w)
		{
			for(int h=0; h<Global._blockHeightCount; ++h)
			{
				Block block = _block[w][h];
				if(block.State == BlockState.eIdle)
				{
					if(block.Type == in_selectType1 || block.Type == in_selectType2)
					{
						if(block._blockIce != null)
						{
							block.PangIce();
						}
						else
						{
							// The attack is checked before counting, so the 1st, 3rd, 5th … pops
							// attack.
							if(pangCount % 2 == 0)
								instanse.AttackEnemy(block, damage);
							++pangCount;
							block.State = BlockState.ePang;
							for(int timm=0; timm<(int)CloseBlock.max; ++timm)
							{
								Block sb = GetCloseBlock(block, (CloseBlock)timm);
								if(sb && sb.State == BlockState.eIdle && sb._blockIce != null)
								{
									sb.PangIce();
								}
							}
							
							if(Global.instanse._bonusStage)
							{
								ItemCherry item_cherry = NGUITools.AddChild(instanse._panelBlock.gameObject, instanse._objItemCherry.gameObject).GetComponent<ItemCherry>();
								item_cherry._transform.position = block._transform.position;
								item_cherry.OnPang();
							}
						}
					}
				}
			}
		}
		
		in_block.State = BlockState.ePang;
		int score = ScoreUpdata(pangCount);
		Global._debugBlockPangScore += score;
		UIManager.instanse.AddScore(score, in_block._transform.position, 50.0f);

		SetColor(Color.white);
		_canSelectBlock = true;

		BlockUpdata();
		yield return null;
	}
	/// <summary>
	/// Repaints every normal-type block by column: A, B, B, C, D, D, A for columns 0 to 6. Any
	/// further columns are unchanged.
	/// </summary>
	public void UseItemPaint()
	{
		for(int w=0; w<Global._blockWidthCount; ++w)
		{
			for(int h=0; h<Global._blockHeightCount; ++h)
			{
				if((int)_block[w][h].Type > (int)BlockType.none && (int)_block[w][h].Type < (int)BlockType.special_begin)
				{
					if(w == 0)
						_block[w][h].Type = BlockType.blockA;
					else if(w == 1)
						_block[w][h].Type = BlockType.blockB;
					else if(w == 2)
						_block[w][h].Type = BlockType.blockB;
					else if(w == 3)
						_block[w][h].Type = BlockType.blockC;
					else if(w == 4)
						_block[w][h].Type = BlockType.blockD;
					else if(w == 5)
						_block[w][h].Type = BlockType.blockD;
					else if(w == 6)
						_block[w][h].Type = BlockType.blockA;

				}
			}
		}	
	}
	
	/// <summary>
	/// Six times over, turns a random idle normal-type block into a rainbow, using the same Length
	/// + 1 random walk as MakeThunder.
	/// </summary>
	public void UseItemRainbowParty()
	{
		for(int ii=0; ii<6; ++ii)
		{
			int findIndex = Random.Range(0, _randomBlocks.Length);
			int searchIndex = _randomBlocks.Length;
			while(true)
			{
				if(_randomBlocks[findIndex].Type > BlockType.none
				   && _randomBlocks[findIndex].Type < BlockType.special_begin
				   && _randomBlocks[findIndex].State == BlockState.eIdle)
				{
					_randomBlocks[findIndex].Type = BlockType.blockRainbow;
					break;
				}
				++findIndex;
				if(findIndex >= _randomBlocks.Length)
					findIndex = 0;
					
				--searchIndex;
				if(searchIndex < 0)
					break;
			}
		}
		Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
	}

	
	/// <summary>
	/// Arms the three time-bonus flags that BlockUpdata spends at 30, 20 and 10 seconds left. It
	/// also gives items right away to up to three random idle normal blocks that have none,
	/// skipping boss keys, balls and thunder.
	/// </summary>
	public void SetTimeBonusItem()
		{
        makeTimeBonusItem0 = true;
        makeTimeBonusItem1 = true;
        makeTimeBonusItem2 = true;

        for (int ii=0; ii<3; ++ii)
        {
            int findIndex = Random.Range(0, _randomBlocks.Length);
            int searchIndex = _randomBlocks.Length;
            while(true)
            {
                if(_randomBlocks[findIndex].Type > BlockType.none
                    && _randomBlocks[findIndex].Type < BlockType.special_begin
                   && _randomBlocks[findIndex].Type != BlockType.blockKeyBoss
                   && _randomBlocks[findIndex].Type != BlockType.blockBall       
                        && _randomBlocks[findIndex].Type != BlockType.blockThunder
                   && _randomBlocks[findIndex].itemItem == null
                   && _randomBlocks[findIndex].State == BlockState.eIdle)
                {
                    _randomBlocks[findIndex].SetItem();
                    break;
                }
                    ++findIndex;
                if(findIndex >= _randomBlocks.Length)
                    findIndex = 0;
                
                    --searchIndex;
                if(searchIndex < 0)
                    break;
            }
        }
            Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
        }
	
	/// <summary>
	/// Shows the boss key help only once: the PlayerPrefs key checkHelpKey is set before the popup
	/// opens, and the game is paused behind it.
	/// </summary>
	public void HelpKey()
	{
		if(PlayerPrefs.HasKey("checkHelpKey") == false)
		{
			PlayerPrefs.SetInt("checkHelpKey", 1);
			PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
			popupHelp._textData = EString.eHelpBossKey;
			popupHelp._imageData = "Texture/helpBoss";

			GameManager.instanse.GamePause();
		}
	}

	/// <summary>
	/// Recycled blocks from which BlockUpdata picks the new rainbow.
	/// </summary>
	List<Block> _tempBlock = new List<Block>();
	/// <summary>
	/// Six ray cursors for CoBombBlock, one per direction.
	/// </summary>
	Block[] _bombList = new Block[6];


    /// <summary>
    /// Bar colour for a fever grade and bar index (floor): grade 1 is green, 2 blue and 3 red, pure
    /// at floor 0 and paler higher up. Example: grade 1, floor 3 gives (0.6, 1, 0.6). Any other
    /// grade, or a floor above 5, gives white; the alpha is always _a.
    /// </summary>
    private Color getcomboFeverBackColor(int feverGrade, int floor, float _a = 1f)
    {
        float r = 1f;
        float g = 1f;
        float b = 1f;
        float a = _a;
        if (feverGrade == 1)
        {
            //초록
            g = 1f;
            if (floor == 0)
            {
                r = 0f;
                b = 0f;
            }
            else if (floor == 1)
            {
                r = 0.25f;
                b = 0.25f;
            }
            else if (floor == 2)
            {
                r = 0.45f;
                b = 0.45f;
            }
            else if (floor == 3)
            {
                r = 0.6f;
                b = 0.6f;
            }
            else if (floor == 4)
            {
                r = 0.7f;
                b = 0.7f;
            }
            else if (floor == 5)
            {
                r = 0.8f;
                b = 0.8f;
            }
        }
        else if (feverGrade == 2)
        {
            //파랑
            b = 1f;
            if (floor == 0)
            {
                r = 0f;
                g = 0f;
            }
            else if (floor == 1)
            {
                r = 0.15f;
                g = 0.15f;
            }
            else if (floor == 2)
            {
                r = 0.3f;
                g = 0.3f;
            }
            else if (floor == 3)
            {
                r = 0.45f;
                g = 0.45f;
            }
            else if (floor == 4)
            {
                r = 0.6f;
                g = 0.6f;
            }
            else if (floor == 5)
            {
                r = 0.75f;
                g = 0.75f;
            }
        }
        else if (feverGrade == 3)
        {
            //빨강
            r = 1f;
            if (floor == 0)
            {
                b = 0f;
                g = 0f;
            }
            else if (floor == 1)
            {
                b = 0.15f;
                g = 0.15f;
            }
            else if (floor == 2)
            {
                b = 0.3f;
                g = 0.3f;
            }
            else if (floor == 3)
            {
                b = 0.45f;
                g = 0.45f;
            }
            else if (floor == 4)
            {
                b = 0.6f;
                g = 0.6f;
            }
            else if (floor == 5)
            {
                b = 0.75f;
                g = 0.75f;
            }
        }
        return new Color(r, g, b, a);

    }
}
