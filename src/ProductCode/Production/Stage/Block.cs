/*
 * Drives one board block. The Type setter picks the sprite, depth, collider, scale and child
 * objects (animal icon, event ball, exit guide) from the block type. The State setter keeps the
 * previous state, zeroes the sprite offset and calls an Action method, and most of those hand the
 * block to BlockManager. Update runs only in ePlay or eEnd: it cycles bomb and rainbow frames,
 * counts down a delayed pang and pulses the hint, while LateUpdate sets candyRatio from the
 * block's height. Input, tween repositioning and the cherry, item and ice children all work around
 * the cell in _indexX, _indexY and _firstPosX.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
	public UIBlockSprite _spriteBody = null;

	public TweenPosition _tweenPos = null;
	public TweenScale _tweenScale = null;
	
	/// <summary>
	/// Set by the State setter to the state being replaced; BlockState.count means no state has
	/// been set through the setter yet.
	/// </summary>
	BlockState _stateBefore = BlockState.count;
	/// <summary>
	/// Writing _state directly, as Create does, runs none of the State setter's actions; assign
	/// State to trigger them.
	/// </summary>
	public BlockState _state = BlockState.count;
	
	/// <summary>
	/// Read once on selection: ActionSelected clears it and spawns the lucky effect, but only while
	/// the shared _objLucky is null.
	/// </summary>
	[System.NonSerialized]
	public bool _luckyBlock = false;
	
	[System.NonSerialized]
	public Transform _transform;
	[System.NonSerialized]
	public bool canSelect = true;
	
	[SerializeField] public BlockType _type = BlockType.blockA;
	
	[System.NonSerialized] public bool _tempFindFlag = false;
	[System.NonSerialized] public int _canPangFlag = 0;
	[System.NonSerialized] public int _canPangCheckCount = 0;
	
	/// <summary>
	/// Unscaled-seconds countdown for eDeltaPang; Update subtracts Global._deltaTimeNoScale each
	/// frame and switches to ePang once it drops below zero.
	/// </summary>
	[System.NonSerialized] public float _deltaPangTimer;
	
	/// <summary>
	/// Grid cell used by Reposition: the target y is _blockStartY + _blockOffsetY * _indexY, raised
	/// by half an offset on odd columns.
	/// </summary>
	public int _indexX = 0;
	public int _indexY = 0;
	
	/// <summary>
	/// Drawn once in Awake so each block's delayed-pang jitter runs out of phase with its
	/// neighbours.
	/// </summary>
	float _randomValue = 0f;
	
	#region 상태-블럭
	/// <summary>
	/// Static, so one lucky object is shared by all blocks; while it is non-null no other selected
	/// block spawns another.
	/// </summary>
	public static GameObject _objLucky = null;
	Vector3 _clliderSize;
	
	/// <summary>
	/// Setting Type rebuilds the look in a fixed order: old icon and ball are destroyed, then
	/// sprite and depth, collider, exit guide and scale are chosen, and bombs finally pop any
	/// cherry and item.
	/// </summary>
	public BlockType Type
	{
		get { return _type; }
		set
		{
			_type = value;
			// Removing the previous children first keeps a block that changes type from carrying
			// an old icon or ball.
			if( _animalIcon != null ) {
				Destroy( _animalIcon.gameObject ); 
				_animalIcon = null;
			}
			if( _eventBall != null ) {
				Destroy( _eventBall.gameObject ); 
				_eventBall = null;
			}
			
			if( _type == BlockType.blockRainbow ) {
				// Random start between 0 and 6; e.g. 5.2 shows rainbow5, and Update and
				// ActionRainbow keep reading the same timer.
				_rainbowIndexTimer = Random.value * 6.0f;
				if( Global._itemRemoveColor ) { _spriteBody.spriteName = "rainbow" + ((int)_rainbowIndexTimer % 8); } 
				else { _spriteBody.spriteName = "rainbow" + ((int)_rainbowIndexTimer % 10); }
				_spriteBody.depth = 2;
			} else if( _type == BlockType.blockRainbowDouble ) {
				_rainbowIndexTimer = Random.value * 5.0f;
				// With _itemRemoveColor only rainbowD2 to rainbowD4 appear: timer 4.1 gives 2 + 4
				// % 3 = rainbowD3, otherwise 4 % 5 = rainbowD4.
				if( Global._itemRemoveColor ) { _spriteBody.spriteName = "rainbowD" + (2 + (int)_rainbowIndexTimer % 3); }
				else { _spriteBody.spriteName = "rainbowD" + ((int)_rainbowIndexTimer % 5); }
				_spriteBody.depth = 2;
			} else if( _type == BlockType.blockBomb ) {
				// Steps through three frames, one every tenth of a second; Update keeps cycling it
				// while the bomb is idle.
				_spriteBody.spriteName = "blockBomb" + ((int)(Time.time * 10.0f) % 3);
				_spriteBody.depth = 2;
			} else if( _type == BlockType.blockBombSuper ) {
				_spriteBody.spriteName = "blockBombS" + ((int)(Time.time * 10.0f) % 3);
				_spriteBody.depth = 2;
			} else if(_type == BlockType.blockThunder ) {
				_spriteBody.spriteName = "blockThunder" + Random.Range(0, 3);
				_spriteBody.depth = 2;
			} else if( _type == BlockType.blockBall ) {
				_spriteBody.spriteName = string.Empty;
				// blockBall hides the body sprite name and shows its image on a child
				// BlockEventBall placed in front at z -2.
				_eventBall = NGUITools.AddChild( gameObject, BlockManager.instanse._objBlockEventBall.gameObject ).GetComponent<BlockEventBall>();
				_eventBall._transform.localPosition = new Vector3( 0, 0, -2 );
				_eventBall._texture.mainTexture = Global._blockBallImage;
				_eventBall._texture.MakePixelPerfect();
				_eventBall._texture.material.renderQueue -= 1;
				
				float size = _eventBall._transform.localScale.x;
				if( _eventBall._transform.localScale.y > size ) { size = _eventBall._transform.localScale.y; }
				// Scales so the longer side becomes 70 with aspect kept; a pixel-perfect 140 x 100
				// texture becomes 70 x 50.
				_eventBall._transform.localScale = _eventBall._transform.localScale / size * 70;
				_spriteBody.depth = 1;
			} else if( (int)_type > 100 ) {//animal
				_animalIcon = NGUITools.AddChild( gameObject, BlockManager.instanse._objBlockAnimalIcon.gameObject ).GetComponent<BlockAnimalIcon>();
				_animalIcon._transform.localPosition = new Vector3( 0, 0, -2 );
				
				_animalIcon._texture.material = null;
				if( _type == BlockType.eMonsterFriend ) {
					// The friend icon is loaded from Resources by the boss slot padded to three
					// digits, so slot 7 loads AnimalIcon/007.
					_animalIcon._texture.mainTexture = Resources.Load("AnimalIcon/" + string.Format("{0:D3}", Global._bossSlot)) as Texture;
				} else if( Global.instanse.IsTransformableAnimal( _type ) ) {
					// Falls back to upgrade 1 when no entry in _animalLevelData matches this type.
					int upgrade = 1;
					foreach( AnimalInfo info in Global.instanse._animalLevelData) {
						if( info._type == _type ) { upgrade = info._upgrade; break; }
					}
					_animalIcon._texture.mainTexture = Global.instanse.GetAnimalIconTexture( _type, upgrade, false );
				} else{
					 _animalIcon._texture.mainTexture = Global.instanse.GetAnimalIconTexture( _type );
				}
				_animalIcon._texture.MakePixelPerfect();
				_animalIcon._texture.material.renderQueue -= 1;
				
				float size = _animalIcon._transform.localScale.x;
				if( _animalIcon._transform.localScale.y > size ) { size = _animalIcon._transform.localScale.y; }
				_animalIcon._transform.localScale = _animalIcon._transform.localScale / size * 70;
				if( _type == BlockType.eMonsterFriend ) {
					_spriteBody.spriteName = "blockM";
				} else {
					// If no entry matches, the body keeps whatever sprite name it had before.
					foreach( AnimalInfo info in Global.instanse._animalLevelData) {
						if( info._type == _type ) { _spriteBody.spriteName = "blockL" + info._class; break; }
					}
				}
				_spriteBody.depth = 1;
			} else {
				_spriteBody.spriteName = _type.ToString();
				_spriteBody.depth = 1;
			}
			
			// Types above 23 and balls get no collider, so presses and drags never reach them.
			if( (int)_type > 23 || _type == BlockType.blockBall ) {//특수블럭
				collider.enabled = false;
			} else {
				collider.enabled = true;
			}
			
			// The guide is destroyed on every type change and recreated only for the animal-sized
			// group below.
			if( exitGuide != null ) {
				Destroy( exitGuide );
				exitGuide = null;
			}
			// Key and reward blocks are checked first and get 132 x 119 scaled by 0.86, about
			// 113.5 x 102.3.
			if( _type == BlockType.blockKeyBoss || _type == BlockType.blockRewardCherry || _type == BlockType.blockRewardKey || _type == BlockType.blockRewardAnimalTicket || _type == BlockType.blockRewardGem ) {
				_spriteBody.cachedTransform.localScale = new Vector2( 132, 119 ) * 0.86f;
			}else if( (int)_type > 23 && (int)_type < 302 ||
				(_type == BlockType.blockStone || _type == BlockType.eMonsterFriend )) {//동물
				_spriteBody.cachedTransform.localScale = Global._blockAnimalSize;
				
				if( exitGuide == null ) {
					exitGuide = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objExitBlockGuide );
					// Reparented to the block so the guide moves with it, 40 units below its
					// centre.
					exitGuide.transform.parent = _transform;
					exitGuide.transform.localPosition = new Vector3( 0, -40, -1 );
					exitGuide.transform.localScale = Vector3.one * 31;
				}
			} else if( _type == BlockType.blockThunder ) {
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize * 1.25f;
			} else if( _type == BlockType.blockBomb || _type == BlockType.blockRainbow ) {
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize;
			} else if( _type == BlockType.blockBombSuper || _type == BlockType.blockRainbowDouble ) {
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize * 1.05f;
			} else if( _type == BlockType.blockBall ) {
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize;
			} else {
				// Ordinary blocks take the row spacing as their size.
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockOffsetY;
			}
			
			// Turning a block into a bomb consumes any cherry and item it carried, firing their
			// pang effects.
			if( _type == BlockType.blockBomb || _type == BlockType.blockBombSuper ) {
				PangCherry();
				PangItem();
			} else if( _type == BlockType.blockRainbow ) {
			
			}
		}
	}
	
	public BlockState State
	{
		get { return _state; }
		set
		{
			_stateBefore = _state;
			_state = value;
			// Resetting the offset clears any jitter left from eDeltaPang before the next action
			// runs.
			_spriteBody.cachedTransform.localPosition = Vector3.zero;
			if( _state == BlockState.eSelected ) {
				ActionSelected();
			} else if( _state == BlockState.eIdle ) {
				ActionIdle();
			} else if( _state == BlockState.ePang ) {
				ActionPang();
			} else if( _state == BlockState.eBomb ) {
				ActionBomb();
			} else if( _state == BlockState.eThunder ) {
				ActionThunder();
			} else if( _state == BlockState.eBombSuper ) {
				ActionBombSuper();
			} else if( _state == BlockState.eRainbow ) {
				ActionRainbow();
			} else if( _state == BlockState.ePaint ){
				ActionPaint();
			} else if( _state == BlockState.eBlueberry ){
				ActionBlueberry();
			} else if( _state == BlockState.eStarMode ){
				ActionStarMode();
			} else if(State == BlockState.eDeltaPang) {
				_pangSaveIndexX = _indexX;
				_pangSaveIndexY = _indexY;
			}
			
			// The selection back sprite lives only while the block is in eSelected.
			if( _state != BlockState.eSelected && objBlockBack != null ) {
				Destroy( objBlockBack );
				objBlockBack = null;
			}
		}
	}

	
	#endregion
	
	/// <summary>
	/// Sets Type from BlockManager._blockType at [y, x] and writes _state directly, so no state
	/// action runs; the indexes are stored after Type.
	/// </summary>
	public Block Create( int in_indexY, int in_indexX ) {
		Type = BlockManager._blockType[in_indexY, in_indexX];
		_state = BlockState.eIdle;
		_indexY = in_indexY;
		_indexX = in_indexX;
		
		return null;
	}
	
	#region Mono	
	void Awake()
	{
		// Cached before any Type or tween call, since the exit guide parenting and all position
		// reads use _transform.
		_transform = transform;
		_randomValue = Random.value;
	}
	

	// Use this for initialization
	void Start () {
	}

	[System.NonSerialized]
	public ItemCherry itemCherry = null;
	
	[System.NonSerialized]
	public ItemItem itemItem = null;
	
	BlockAnimalIcon _animalIcon = null;
	
	[System.NonSerialized]
	public BlockIce _blockIce = null;
	
	BlockEventBall _eventBall = null;
	
	/// <summary>
	/// For types below 6, candyRatio follows the local y against a limit of 551.5 on even columns
	/// and 598.75 on odd ones.
	/// </summary>
	void LateUpdate() {
		if( (int)_type < 6 ) {
			float IceY = 0f;
			if( _indexX % 2 == 0 ) {
				IceY = 551.5f - _transform.localPosition.y;
			} else {
				IceY = 598.75f - _transform.localPosition.y;
			}
			
			// At or below the limit the ratio is 1; above it, overshoot 0 gives -1, half a row
			// gives -0.5, and more than one row gives 0.
			if( IceY < 0f ) {
				if( -IceY > Global._blockOffsetY ) {
					_spriteBody.candyRatio = 0f;
				} else {
					_spriteBody.candyRatio = -(1 - Mathf.Clamp01(-IceY / Global._blockOffsetY));
				}
			} else {
				_spriteBody.candyRatio = 1f;
			}
		} else {
			_spriteBody.candyRatio = 1f;
		}
	}
	
	[System.NonSerialized]
	public bool _bHint = false;
	
	GameObject exitGuide;
	
	// Update is called once per frame
	void Update () {
		// The thunder flicker runs before the game-state check, so it animates in every state.
		if( _type == BlockType.blockThunder ) {
			_spriteBody.spriteName = "blockThunder" + Random.Range(0, 3);
			_spriteBody.depth = 2;
		}
		if( GameManager.instanse.State != GameState.ePlay && GameManager.instanse.State != GameState.eEnd ) { return; }
		if( _state == BlockState.eIdle && _type == BlockType.blockBomb ) {
			_spriteBody.spriteName = "blockBomb" + ((int)(Time.time * 10.0f) % 3);
		} else if( _state == BlockState.eIdle && _type == BlockType.blockBombSuper ) {
			_spriteBody.spriteName = "blockBombS" + ((int)(Time.time * 10.0f) % 3);
		}
		
		// With selection blocked the delayed-pang countdown, rainbow cycling and hint pulse all
		// pause.
		if( !BlockManager._canSelectBlock ) { return; }
		
		#region eSelected
		if( _state == BlockState.eSelected ) {
			
		#endregion	
		#region ePang_Delay
		} else if( _state == BlockState.eDeltaPang ) {
			_deltaPangTimer -= Global._deltaTimeNoScale;
			
			// Jitters the body sprite between -0.04 and 0.04 on each axis at different speeds.
			_spriteBody.cachedTransform.localPosition = new Vector3( Mathf.PingPong( (Time.time + _randomValue) * 4.0f, 0.08f ) - 0.04f, Mathf.PingPong( (Time.time + _randomValue) * 3.0f, 0.08f ) - 0.04f, 0 );
			if( _deltaPangTimer < 0 ) {
				// The state switch plays the pang effect first, then the enemy is attacked with
				// the current block power and the board is updated.
				State = BlockState.ePang;
				BlockManager.instanse.AttackEnemy( this, Global.instanse.GetBlockPower() );
				BlockManager.instanse.BlockUpdata();
			}
		#endregion
		#region eIdle
		} else if( _state == BlockState.eIdle ) {
			if( _type == BlockType.blockRainbow ) {
				// Cycle speed comes from LevelManager, scaled by unscaled frame time.
				_rainbowIndexTimer += Global._deltaTimeNoScale * LevelManager.instanse._rainbowChangeSpeed;
				if( Global._itemRemoveColor ) { _spriteBody.spriteName = "rainbow" + ((int)_rainbowIndexTimer % 8); }
				else { _spriteBody.spriteName = "rainbow" + ((int)_rainbowIndexTimer % 10); }
				
			} else if( _type == BlockType.blockRainbowDouble ) {
				_rainbowIndexTimer += Global._deltaTimeNoScale * LevelManager.instanse._rainbowChangeSpeed;
				
				if( Global._itemRemoveColor ) { _spriteBody.spriteName = "rainbowD" + (2 + (int)_rainbowIndexTimer % 3); }
				else { _spriteBody.spriteName = "rainbowD" + ((int)_rainbowIndexTimer % 5); }
				
			} else if( _type == BlockType.blockBomb ) {
			}
			
			if( _bHint ) {
				// Brightness and alpha pulse between 0.6 and 1.0; HintHide restores plain white.
				_spriteBody.color = Color.white * Mathf.Clamp01( 0.8f + Mathf.Sin( Time.time * 10f ) * 0.2f );
			}
		#endregion
		}
	}
	
	
	/// <summary>
	/// Drag and press are ignored outside ePlay, when canSelect is false, or while ice covers the
	/// block.
	/// </summary>
	void OnDrag( Vector2 delta )
	{
		if( GameManager.instanse.State != GameState.ePlay ) { return; }
		if( !canSelect || _blockIce != null ) { return; }
		BlockManager.instanse.DragBlockSelect();
	}
	
	void OnPress( bool isPressed )
	{
		if( GameManager.instanse.State != GameState.ePlay ) { return; }
		if( !canSelect || _blockIce != null ) { return; }
		if( isPressed ) {
			BlockManager.instanse.StartBlockSelect( this );
		} else {
			BlockManager.instanse.EndBlockSelect();
		}
	}
	#endregion
	
	
	/// <summary>
	/// Same target as Reposition, but always 0.4 seconds with EaseOut.
	/// </summary>
	public void RepositionRainbow() {
		_tweenPos.method = UITweener.Method.EaseOut;
		_tweenPos.from = _transform.localPosition;
		
		float randomX = 0;
		// Odd columns sit half a row higher than even ones.
		if( _indexX % 2 == 1 ) {
			randomX = Global._blockOffsetY * 0.5f;
		}
		
		_tweenPos.duration = 0.4f;
		_tweenPos.to = new Vector3( _firstPosX, Global._blockStartY + Global._blockOffsetY * _indexY + randomX, _tweenPos.from.z );
		_tweenPos.Reset();
		_tweenPos.Play( true );
	}
	
	public void SetItemByAnimal() {
		if( itemItem == null ) {
			itemItem = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemItem.gameObject ).GetComponent<ItemItem>();
			// Parented to the scale tween's transform so the item grows with the selection pop.
			itemItem._transform.parent = _tweenScale.cachedTransform;
			itemItem._transform.localPosition = new Vector3( 20, 20, -2 );
			// Unlike SetItem, this also calls OnMake on the new item.
			itemItem.OnMake();
		}
	}
	
	/// <summary>
	/// Returns the tween duration so callers can wait for the move to finish.
	/// </summary>
	public float Reposition( float in_duration ) {
		float randomX = 0;
		if( _indexX % 2 == 1 ) {
			randomX = Global._blockOffsetY * 0.5f;
		}
		
		// A block whose tween is still running gets EaseOut, one at rest gets EaseInOut.
		if( _tweenPos.enabled ) {
			_tweenPos.method = UITweener.Method.EaseOut;
		} else {
			_tweenPos.method = UITweener.Method.EaseInOut;
		}
		_tweenPos.from = _transform.localPosition;
		_tweenPos.to = new Vector3( _firstPosX, Global._blockStartY + Global._blockOffsetY * _indexY + randomX, _tweenPos.from.z );
		if( in_duration == 0.0f ) {
			// Duration 0 means distance based: a three-row fall lasts 3 * _blockMoveMu, clamped
			// between _blockMoveMin and _blockMoveMax.
			_tweenPos.duration = Mathf.Clamp( Mathf.Abs( _tweenPos.from.y - _tweenPos.to.y ) / Global._blockOffsetY * Global._blockMoveMu, Global._blockMoveMin, Global._blockMoveMax );
		}else {
			_tweenPos.duration = in_duration;
		}
		_tweenPos.Reset();
		_tweenPos.Play( true );
		
		return _tweenPos.duration;
	}
	
	
	void ActionSelected()
	{
		if(_luckyBlock&&_objLucky==null)
		{
			_luckyBlock = false;
			UIManager.instanse.ShowLucky(_transform.position);
			_objLucky = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objLuckyBlock );
			_objLucky.transform.position = _transform.position;
			Global.AudioPlay(Global.instanse._audioLucky);
		}
		// Select sounds cycle through the normal clips: with Count 5 and four clips, index (5 - 1)
		// % 4 = 0.
		int audioIndex = (BlockManager.instanse._selectBlocks.Count - 1) % Global.instanse._audioBlockSelectNormal.Length;
		if(Global._gameEventBlueberry&&Global._checkItemBlueBerry)
		{
			BlockManager.instanse._selectBlockAudio.Add( Global.instanse._audioBlueberryBlock );
		}
		else
		{
			BlockManager.instanse._selectBlockAudio.Add( Global.instanse._audioBlockSelectNormal[audioIndex] );

		}
		
		
		// Ball, key and reward blocks keep their sprite and get no back sprite or scale pop.
		if( _type != BlockType.blockBall && _type != BlockType.blockKeyBoss && _type != BlockType.blockRewardCherry && _type != BlockType.blockRewardKey && _type != BlockType.blockRewardAnimalTicket && _type != BlockType.blockRewardGem) {
			// The name with a trailing underscore selects the selected frame; ActionIdle switches
			// back to the plain name.
			_spriteBody.spriteName = _type.ToString()+"_";
		
			
			
			objBlockBack = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objBlockBack.gameObject );
			BlockBack backSprite = objBlockBack.GetComponent<BlockBack>();
			backSprite._block = this;
			backSprite._transform.parent = _tweenScale.cachedTransform;
			
			// Pops the block from 0.7 to full size.
			_tweenScale.from = Vector3.one * 0.7f;
			_tweenScale.to = Vector3.one;
			_tweenScale.Reset();
			_tweenScale.Play( true );
		}
		
		// A selected block takes no further presses until ActionIdle turns the collider back on.
		collider.enabled = false;
	}
	
	public void HintShow() {
		_bHint = true;
	}
	
	public void HintHide() {
		// Update stops touching the colour once _bHint is false, so the colour has to be reset
		// here.
		_spriteBody.color = Color.white;
		_bHint = false;
	}
	
	void ActionIdle()
	{
		collider.enabled = true;
		if( _type == BlockType.blockBall ) {
			collider.enabled = false;
		}
		_spriteBody.enabled = true;
		// Every type but blockBombSuper gets its plain type-name sprite back, which also undoes
		// the selected frame.
		if( _type != BlockType.blockBombSuper ) {
			_spriteBody.spriteName = _type.ToString();
		}
		
		// In a bonus stage or the blueberry event, an idle block drops its cherry without the pang
		// effect.
		if(Global.instanse._bonusStage || Global._gameEventBlueberry ) {
			RemoveCherry();
		}
	}
	
	/// <summary>
	/// Static, so only one pang sound plays per frame however many blocks pop together.
	/// </summary>
	static int pangAudioFrame = 0;
	void ActionPang()
	{
		if( Type == BlockType.blockRewardCherry || Type == BlockType.blockRewardKey || Type == BlockType.blockRewardAnimalTicket || Type == BlockType.blockRewardGem) {
			Global.AudioPlay( Global.instanse._audioGetCherry );
			GameObject obj = null;
			if( Type == BlockType.blockRewardCherry ) {
				obj = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objRewardCherry );
				// Random.Range with ints excludes the maximum, so the +1 makes it inclusive: min
				// 2, max 5 gives 2 to 5 cherries.
				int cherryCount = Random.Range(Global._bossRdCherryMin, (Global._bossRdCherryMax+1) );
				Global._cherryCount += cherryCount;
			} else if( Type == BlockType.blockRewardKey ) {
				obj = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objRewardKey );
				Global._rewardItemKeyCount++;
			} else if( Type == BlockType.blockRewardAnimalTicket ) {
				obj = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objRewardAnimalTicket );
				Global._rewardItemAnimalTicketCount++;
			} else if( Type == BlockType.blockRewardGem ) {
				obj = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objRewardGem );
				Global._rewardItemGemCount++;
			}
			obj.transform.localPosition = _transform.localPosition;
			TweenPosition tweentPosition = obj.GetComponent<TweenPosition>();
			tweentPosition.from = _transform.localPosition;
			// Each pickup effect rises 50 units while its scale tween grows to 1.3 times its
			// start.
			tweentPosition.to = _transform.localPosition + Vector3.up * 50;
			TweenScale tweenScale = obj.GetComponent<TweenScale>();
			tweenScale.to = tweenScale.from * 1.3f;
			UISprite sprite = obj.GetComponent<UISprite>();
			sprite.depth = 2;
		}
		else if( Type == BlockType.blockBall ) {
			Global.AudioPlay( Global.instanse._audioGetCherry );
			GameObject obj = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objEffectEventBall );
			obj.transform.localScale = new Vector3( 64, 64, 64 );
			obj.transform.localPosition = _transform.localPosition;
			TweenPosition tweentPosition = obj.GetComponent<TweenPosition>();
			tweentPosition.from = _transform.localPosition;
			tweentPosition.to = _transform.localPosition + Vector3.up * 50;
			TweenScale tweenScale = obj.GetComponent<TweenScale>();
			tweenScale.to = tweenScale.from * 1.3f;
			
			Global._cEventCurrCount++;
		}else if( Type == BlockType.blockKeyBoss){
			Global.AudioPlay( Global.instanse._audioGetCherry );
			GameObject obj = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objEffectPangKey);//Key_get
			obj.transform.localPosition = _transform.localPosition;
			TweenPosition tweentPosition = obj.GetComponent<TweenPosition>();
			tweentPosition.from = _transform.localPosition;
			tweentPosition.to = _transform.localPosition + Vector3.up * 50;
			TweenScale tweenScale = obj.GetComponent<TweenScale>();
			tweenScale.to = tweenScale.from * 1.3f;
			UISprite sprite = obj.GetComponent<UISprite>();
			sprite.depth = 2;
			BlockManager.instanse.getBossKey=true;
		} else {
			// Normal blocks hide their sprite, play a pooled effect that knows its pool, and then
			// pop any cherry and item they carried.
			GameManager.museum_blockDelete++;
			_spriteBody.enabled = false;
			EffectSprite eff = BlockManager.instanse.effectPangNormalPool.pop();
			eff.pool = BlockManager.instanse.effectPangNormalPool;
			eff.gameObject.transform.localPosition = _transform.localPosition;
			eff.Play();
			if( pangAudioFrame != Time.frameCount ) {
				pangAudioFrame = Time.frameCount;
				if( Global._fever ) {
					Global.AudioPlay( Global.instanse._audioFeverPang );
				} else {
					Global.AudioPlay( Global.instanse._audioBlockPang );
				}
			}
			PangCherry();
			PangItem();
		}
	}
	
	void ActionBombSuper()
	{
		BlockManager.instanse.BombSuperBlock( this );
	}
	
	void ActionBomb()
	{
		BlockManager.instanse.BombBlock( this );
	}
	void ActionThunder()
	{
		BlockManager.instanse.ThunderBlock(this);
	}
	void ActionBlueberry()
	{
		BlockManager.instanse.SpinItem_Blueberry(this);
	}
	void ActionPaint(){
		BlockManager.instanse.SpinItem_PaintBlock(this);
	}
	void ActionStarMode(){
		BlockManager.instanse.SpinItem_StarMode(this);
	}
	void ActionRainbow()
	{
		if( Type == BlockType.blockRainbowDouble ) {
			// The double rainbow maps its current frame to a colour pair; e.g. frame 2 clears
			// blockD and blockC.
			int blockIndex = (int)_rainbowIndexTimer % 5;
			if( Global._itemRemoveColor ) { blockIndex = 2 + (int)_rainbowIndexTimer % 3;}
			if( blockIndex == 0 )
				BlockManager.instanse.RainbowBlock( this, BlockType.blockB, BlockType.blockE );
			else if( blockIndex == 1 )
				BlockManager.instanse.RainbowBlock( this, BlockType.blockE, BlockType.blockD );
			else if( blockIndex == 2 )
				BlockManager.instanse.RainbowBlock( this, BlockType.blockD, BlockType.blockC );
			else if( blockIndex == 3 )
				BlockManager.instanse.RainbowBlock( this, BlockType.blockC, BlockType.blockA );
			else
				BlockManager.instanse.RainbowBlock( this, BlockType.blockA, BlockType.blockB );
		} else {
			// Two frames share each colour: frame 7 gives 7 / 2 = 3, passed as (BlockType)4; with
			// _itemRemoveColor only types 1 to 4 can come out.
			int blockTypeIndex = (int)_rainbowIndexTimer % 10 / 2;
			if( Global._itemRemoveColor ) { blockTypeIndex = (int)_rainbowIndexTimer % 8 / 2; }
			BlockManager.instanse.RainbowBlock( this, (BlockType)(blockTypeIndex + 1), BlockType.none );
		}
		Global.AudioPlay( Global.instanse._audioBlockRainbow );
	}
	
	#region 아이템
	/// <summary>
	/// The blueberry event forces the bonus cherry; a block that already has a cherry is left as it
	/// is.
	/// </summary>
	public void SetCherry( bool in_bonus = false ) {
		if(Global._gameEventBlueberry) { in_bonus = true; }
		if( itemCherry == null ) {
			itemCherry = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemCherry.gameObject ).GetComponent<ItemCherry>();
			itemCherry._transform.parent = _transform;
			itemCherry._transform.localPosition = new Vector3( 0, 0, -1 );
			
			itemCherry._bigCherry = in_bonus;
			
			
		}
	}
	
	/// <summary>
	/// While _blockIce is set, OnPress and OnDrag ignore the block.
	/// </summary>
	public void SetIce() {
		if( _blockIce == null ) {
			_blockIce = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objIceBlock ).GetComponent<BlockIce>();
			_blockIce.transform.parent = _transform;
			_blockIce.transform.localPosition = new Vector3( 0, 0, -1 );
		}
	}
	
	public void PangIce() {
		if( _blockIce != null ) {
			// OnPang destroys the ice, and clearing the reference makes the block selectable
			// again.
			_blockIce.OnPang();
			_blockIce = null;
		}
	}
	
	public void RemoveCherry() {
		if( itemCherry != null ) {
			// OnRemove clears the cherry without its pang effect, unlike PangCherry.
			itemCherry.OnRemove();
			itemCherry = null;
		}
	}
	
	void PangCherry() {
		if( itemCherry != null ) {
			itemCherry.OnPang();
			itemCherry = null;
		}
	}
	
	public void SetItem() {
		if( itemItem == null ) {
			itemItem = NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemItem.gameObject ).GetComponent<ItemItem>();
			itemItem._transform.parent = _tweenScale.cachedTransform;
			itemItem._transform.localPosition = new Vector3( 20, 20, -2 );
		}
	}

	void PangItem() {
		if( itemItem != null ) {
			itemItem.OnPang();
			itemItem = null;
		}
	}
	
	#endregion 아이템
	
	/// <summary>
	/// Created by ActionSelected and destroyed by the State setter once the state leaves eSelected.
	/// </summary>
	GameObject objBlockBack = null;
	
	private int _pangSaveIndexX = 0;
	private int _pangSaveIndexY = 0;
	
	/// <summary>
	/// Shared by the Type setter, Update and ActionRainbow, so the colour cleared on pang matches
	/// the frame on screen.
	/// </summary>
	float _rainbowIndexTimer;
	
	float _posX = 0;
	/// <summary>
	/// Target x for every reposition tween; nothing in this class writes it.
	/// </summary>
	[System.NonSerialized]
	public float _firstPosX = 0;
	float _rainbowTiemr = 0;
}
