/*
 * Decides which block types fill the shared BlockManager grid. Awake queues animal blocks from the
 * slot data, adds a boss-friend block when a boss slot is set, and builds a weighted colour bank
 * on bonus stages. Start adds boss-stage picks once the selection popup closes, or rolls which
 * timed event balls will appear. RequestStartBlock fills a whole new board and places queued
 * animals and specials. RequestBlock refills only empty cells, with luck weighting when it is
 * active, and AvailableBlock reports whether any tested three-cell group of matching types exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour 
{	
	/// <summary>
	/// Assigned in Awake, so the most recently awakened LevelManager is the one reached through it.
	/// </summary>
	public static LevelManager instanse = null;
	

	
	public int _failCount = 0;
	
	public int _level = 1;
	
	float luckTimer = 100f;
	
	
	
	
	
	
	
	public float _comboDelta = 2.00f;
	public float _comboDeltaAdd = 0.40f;
	
	public float _blockSelecterSize = 0.020f;
	
	
	
	
	public int _bombMake = 7;
	
	public int _blockCherryBonus = 3;
	
	public float _rainbowChangeSpeed = 4.0f;
	
	
	public float _feverDelta = 7.0f;
	public float _lockBlockMakeDelay = 0.1f;
	
	public int _feverSwipe = 3;
	
	public float _hintTime = 4.0f;
	
	public float _feverUpgradeDelta1 = 1.2f;
	public float _feverUpgradeDelta2 = 0.7f;
	public float _feverUpgradeDeltaAdd = 0f;
	
	/// <summary>
	/// One flag per ten-second window of remaining time: index 0 covers under 10 s and index 4
	/// covers 40–50 s. RequestBlock drops an event ball when a window's flag is set and clears the
	/// flag either way.
	/// </summary>
	public bool[] _isEdBall;
	
	/// <summary>
	/// Used as a first-in, first-out queue: GetRandomAnimal always takes entry 0, so blocks come
	/// out in the order they were added.
	/// </summary>
	[System.NonSerialized]
	public List<BlockType> _animalMakeBank = new List<BlockType>();
	
	/// <summary>
	/// The weighted bank for bonus-stage colours; duplicates make some colours more likely in a
	/// uniform draw. _bonusStageBank__ is only a scratch pool used while building it.
	/// </summary>
	List<BlockType> _bonusStageBank = new List<BlockType>();
	List<BlockType> _bonusStageBank__ = new List<BlockType>();	
	
	/// <summary>
	/// Static flags that select the fixed layouts in RequestStartBlock.
	/// </summary>
	public static bool _tutorial = false;
	
	public static bool _tutorialBlock = false;
	public static bool _tutorialBlockExit = false;
	
	public static int _gameEndTime_ItemSecond = 12;
	
	/// <summary>
	/// A random ordering of colour types 1–5 built by RequestStartBlock; the luck patterns in
	/// RequestBlock pick from it by index.
	/// </summary>
	List<BlockType> _randBlock = new List<BlockType>();
		
	/// <summary>
	/// luck is rolled once per board in RequestStartBlock, makeBossKey is latched there and
	/// consumed once by RequestBlock, and luckType selects a luck pattern from 0 to 5.
	/// </summary>
	bool luck = false;
	bool makeBossKey = false;
	int luckType = 0;
	
	/// <summary>
	/// Score grows with the square of the count, times an extra scale for 6–8 blocks or another for
	/// 9 and up. For example, 5 blocks give 25 × _pangScore, and 7 blocks give 49 × _pangScore ×
	/// _pangScoreScale1.
	/// </summary>
	public int GetPangScore(int in_count)
	{
		float feverScale = 1.0f;
		if( in_count >= 6 && in_count <= 8 )
		{
			feverScale = Global._pangScoreScale1;
		}
		else if( in_count >= 9 )
		{
			feverScale = Global._pangScoreScale2;
		}
		
		int score = (int)((in_count * in_count) * Global._pangScore * feverScale);
		return score;
	}
	
	
	
	void Awake()
	{
		instanse = this;
		
		
		// Slots with a negative index are empty and queue nothing.
		foreach( AnimalSlotData d in Global.instanse._animalSlotData )
		{
			if( d._index >= 0 )
			{
				AnimalInfo info = Global.instanse._animalLevelData[d._index];
				_animalMakeBank.Add( info._type );
			}
		}
	
		
		// Only a slot number from 1 to _bossCount queues the boss-friend block.
		if( Global._bossSlot > 0 && Global._bossSlot <= Global._bossCount )
		{
			// boss아이템등장
			_animalMakeBank.Add( BlockType.eMonsterFriend );
		}		
		
		
		// Builds the bank from the four basic colours in one of three layouts: rand 0 gives counts
		// 4,4,3,1 (12 entries), rand 1 gives 3,3,3,1 (10) and rand 2 gives 4,4,4,2 (14). Each
		// chosen colour is removed from the pool, so every count goes to a different colour. With
		// rand 2, a colour with 4 entries comes up about 29% of the time per cell, against about
		// 14% for the last one.
		if( Global.instanse._bonusStage )
		{
			_bonusStageBank__.Add( BlockType.blockA );
			_bonusStageBank__.Add( BlockType.blockB );
			_bonusStageBank__.Add( BlockType.blockC );
			_bonusStageBank__.Add( BlockType.blockD );
			
			int rand = Random.Range(0,3);
			if( rand == 0 )
			{
				int sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				
			}
			else if( rand == 1 )
			{
				int sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
			}
			else
			{
				int sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank__.RemoveAt(sel);
				
				sel = Random.Range(0, _bonusStageBank__.Count);
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				_bonusStageBank.Add( _bonusStageBank__[sel] );
				
			}
		}
		
	}
	
	// Use this for initialization
	IEnumerator Start () 
	{
		// Waits three frames and then until the support popup is gone, so selectId holds the final
		// picks before they are queued; a negative id means an empty pick.
		if( Global.IsBossStage() )
		{
			yield return null;
			yield return null;
			yield return null;
			
			while( PopupSupport.instance != null )
			{
				yield return null;
			}
			
			
			for( int i = 0; i < 3; ++i )
			{
				if( PopupSupport.selectId[i] >= 0 )
				{
					_animalMakeBank.Add( Global.instanse._animalLevelData[PopupSupport.selectId[i]]._type );
				}
			}
			
			yield return null;
		}
		else
		{
			// Allocated only on non-boss stages, which are the only stages where RequestBlock
			// reads it.
			_isEdBall = new bool[5];
			
			// During a collection event on a normal stage, windows 0–3 each get a ball half the
			// time, since Random.Range(0,2) yields 0 or 1. Window 4 (40–50 s left) always gets
			// one.
			if( Global._isCevent > 0 && Global.instanse._bonusStage == false )
			{
				for(int i=0; i<4; i++)
				{
					int ii = Random.Range(0,2);
					if(ii == 1)
					{
						_isEdBall[i] = true;
					}
				}
				_isEdBall[4] = true;
			}
		}
	}
	
	void OnDestroy()
	{
		// Static, so it is cleared here to keep the tutorial layout from carrying into a later
		// LevelManager.
		_tutorial = false;
	}
	
	void Update()
	{
	}
	
	
	
	
	
	public void InsertAnimalToMake( BlockType in_blockType  )
	{
		_animalMakeBank.Add( in_blockType );
	}

	/// <summary>
	/// Returns none when the queue is empty; otherwise each call removes and returns the oldest
	/// entry.
	/// </summary>
	public BlockType GetRandomAnimal()
	{
		if( _animalMakeBank.Count <= 0 )
		{
			return BlockType.none;
		}
		
		int sel = 0;
		BlockType retVal = _animalMakeBank[sel];
		_animalMakeBank.RemoveAt(sel);
		
		
		return retVal;
	}
	
	
	
	public void RequestStartBlock()
	{
		// Shuffles colours 1–5 into _randBlock by drawing without replacement; one possible result
		// is 3,1,5,2,4.
		List<int> type = new List<int>(){1,2,3,4,5};
		_randBlock.Clear();
		for(int i=0; i<5; ++i)
		{
			int rand = Random.Range(0,type.Count);
			_randBlock.Add((BlockType)type[rand]);
			type.RemoveAt(rand);
		}
		
		// Tutorial layouts and boss-key latching apply only outside credit games.
		if( Global.craditGame == false  )
		{
			
			if (BlockManager.instanse.makeBossKey == true)
			{
				makeBossKey = true;
			}
			
			// One-shot fixed layout. Colours cycle 2,3,4,5,1,2… across the rows without resetting
			// per row, then chosen cells are overridden and one queued animal goes to row 5,
			// column 3. The early return skips luck, animals and specials.
			if( _tutorialBlockExit == true )
			{
				int type2 = 2;
				for( int h = 0; h < Global._blockHeightCount; ++ h)
				{
					for( int w = 0; w < Global._blockWidthCount; ++ w )
					{
						if( type2 >= 6 )
							type2 = 1;
						BlockManager._blockType[h,w] = (BlockType)type2;
						type2 += 1;
					}
				}
				
				BlockManager._blockType[2,3] = BlockType.blockC;
				BlockManager._blockType[3,3] = BlockType.blockC;
				
				BlockManager._blockType[2,2] = BlockType.blockB;
				
				BlockManager._blockType[0,2] = BlockType.blockE;
				BlockManager._blockType[1,4] = BlockType.blockE;
				
				BlockManager._blockType[2,4] = BlockType.blockD;
				
				BlockType rndBlock = GetRandomAnimal();
				BlockManager._blockType[5,3] = rndBlock;
				
				_tutorialBlockExit = false;
				return;
			}
			
			// Same cycle starting at 1 (1,2,3,4,5,1…) with its own overrides. It returns early
			// and, unlike the exit layout, leaves its flag set.
			if( _tutorial == true )
			{
				int type3 = 1;
				for( int h = 0; h < Global._blockHeightCount; ++ h)
				{
					for( int w = 0; w < Global._blockWidthCount; ++ w )
					{
						if( type3 >= 6 )
							type3 = 1;
						BlockManager._blockType[h,w] = (BlockType)type3;
						type3 += 1;
					}
				}
				
				BlockManager._blockType[4,0] = BlockType.blockE;
				BlockManager._blockType[5,2] = BlockType.blockE;
				
				BlockManager._blockType[3,3] = BlockType.blockD;
				BlockManager._blockType[4,4] = BlockType.blockD;
				BlockManager._blockType[5,6] = BlockType.blockD;
				BlockManager._blockType[4,6] = BlockType.blockD;
				BlockManager._blockType[3,6] = BlockType.blockD;
				
				return;
			}
		}
		
		
		// The integer Random.Range excludes its upper bound. Credit games use types 1–3, the
		// remove-colour item 1–4, and otherwise 1–5; bonus stages draw from the weighted bank.
		for( int h = 0; h < Global._blockHeightCount; ++ h)
		{
			for( int w = 0; w < Global._blockWidthCount; ++ w )
			{
				if( Global.instanse._bonusStage )
				{
					BlockManager._blockType[h,w] = _bonusStageBank[Random.Range(0, _bonusStageBank.Count)];
				}
				else if( Global.craditGame )
				{
					BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 4);
					
				}
				else if( Global._itemRemoveColor )
				{
					BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 5);
				}
				else
				{
					BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 6);
				}
			}
		}
		
		// On normal stages from level 5, stageCount counts boards down. When it reaches zero this
		// board gets luck and the counter is reset to a random value between the configured min
		// and max. Below level 5, luck keeps its previous value.
		if( Global.instanse._bonusStage == false &&
		    Global.craditGame == false )
		{
			if( Global._level >= 5 )
			{			
				Global.stageCount -- ;
				if( Global.stageCount <= 0 )
				{
					luck = true;
					Global.stageCount = UnityEngine.Random.Range(Global._luckLevelBlockMakeMin, Global._luckLevelBlockMakeMax);
					
				}
				else
				{
					luck = false;
				}
			}
		}
		
		if( Global.instanse._bonusStage == false  )
		{
			// Places at most one queued animal, at a column other than the first or last and a row
			// from 3 up, overwriting the colour there.
			BlockType animal = GetRandomAnimal();
			if( animal != BlockType.none )
			{
				int selw = Random.Range(1, Global._blockWidthCount-1);
				int selh = Random.Range(3, Global._blockHeightCount-0);
				BlockManager._blockType[selh,selw] = animal;
			}
			
			// Each loop retries random cells in the same area until it hits a basic colour (types
			// 1–5), so the two double-rainbow blocks never replace the animal or each other.
			if( Global._itemAddRainbow )
			{
				while(true)
				{
					int selw = Random.Range(1, Global._blockWidthCount-1);
					int selh = Random.Range(3, Global._blockHeightCount-0);
					if( BlockManager._blockType[selh,selw] > 0 && BlockManager._blockType[selh,selw] < (BlockType)6 )
					{
						BlockManager._blockType[selh,selw] = BlockType.blockRainbowDouble;
						break;
					}
				}
				
				while(true)
				{
					int selw = Random.Range(1, Global._blockWidthCount-1);
					int selh = Random.Range(3, Global._blockHeightCount-0);
					if( BlockManager._blockType[selh,selw] > 0 && BlockManager._blockType[selh,selw] < (BlockType)6 )
					{
						BlockManager._blockType[selh,selw] = BlockType.blockRainbowDouble;
						break;
					}
				}
			}
			
			// Boss stages add _bossThunderMake[0] thunder blocks by the same retry rule.
			if( Global.IsBossStage() )
			{
				for(int i = 0;i < Global._bossThunderMake[0]; ++ i )
				{
					while(true)
					{
						int selw = Random.Range(1, Global._blockWidthCount-1);
						int selh = Random.Range(3, Global._blockHeightCount-0);
						if( BlockManager._blockType[selh,selw] > 0 && BlockManager._blockType[selh,selw] < (BlockType)6 )
						{
							BlockManager._blockType[selh,selw] = BlockType.blockThunder;
							break;
						}
					}
				}
			}
		}
	}
	
	
	
	public void RequestBlock()
	{
		// Once fewer than 20 seconds remain on a non-boss stage, the pending boss key goes into
		// the first empty cell found. The scan runs rows from the highest index down, left to
		// right; then HelpKey is called and the flag cleared, so the key is placed only once.
		if( Global.IsBossStage() == false && makeBossKey == true && Global._leftGameTime < 20 )
		{
			for(int h=Global._blockHeightCount -1  ;h>=0 ; --h)
			{
				for( int w = 0; w < Global._blockWidthCount; ++ w )
				{
					if( BlockManager._blockType[h,w] == BlockType.none && makeBossKey == true )
					{
						makeBossKey = false;
						BlockManager._blockType[h,w] = BlockType.blockKeyBoss;
						BlockManager.instanse.HelpKey();
						break;
					}
				}
				if( makeBossKey == false ) break;
			}
		}
		
		// Event balls are offered only while the event total stays below the endpoint stored in
		// entry 9 of _collectionEventpry.
		if( Global.IsBossStage() == false && Global._isCevent > 0 && Global.instanse._bonusStage == false
		   && Global._cEventCurrCount + Global._cEventCount < Global.instanse._collectionEventpry[ 9 ].ceventendpoint )
		{
			// Each window's flag is consumed by the first refill inside it. Exact times of 10, 20,
			// 30 and 40 fall in no window, and 50 or more matches none.
			if( Global._leftGameTime < 10 )
			{
				if(_isEdBall[0])
				{
					EventDream();
					_isEdBall[0] = false;
				}
				else
				{
					_isEdBall[0] = false;
				}
			}
			else if( Global._leftGameTime > 10 && Global._leftGameTime < 20  )
			{
				if(_isEdBall[1])
				{
					EventDream();
					_isEdBall[1] = false;
				}
				else
				{
					_isEdBall[1] = false;
				}
			}
			else if( Global._leftGameTime > 20 && Global._leftGameTime < 30  )
			{
				if(_isEdBall[2])
				{
					EventDream();
					_isEdBall[2] = false;
				}
				else
				{
					_isEdBall[2] = false;
				}
			}
			else if( Global._leftGameTime > 30 && Global._leftGameTime < 40  )
			{
				if(_isEdBall[3])
				{
					EventDream();
					_isEdBall[3] = false;
				}
				else
				{
					_isEdBall[3] = false;
				}
			}
			else if( Global._leftGameTime > 40 && Global._leftGameTime < 50  )
			{
				if(_isEdBall[4])
				{
					EventDream();
					_isEdBall[4] = false;
				}
				else
				{
					_isEdBall[4] = false;
				}
			}
		}
		
		for( int h = 0; h < Global._blockHeightCount; ++ h)
		{
			for( int w = 0; w < Global._blockWidthCount; ++ w )
			{
				// Only empty cells are refilled, with the same colour rules as RequestStartBlock
				// plus the luck patterns.
				if( BlockManager._blockType[h,w] == BlockType.none )
				{
					if( Global.instanse._bonusStage )
					{
						BlockManager._blockType[h,w] = _bonusStageBank[Random.Range(0, _bonusStageBank.Count)];
					}
					else if( Global.craditGame )
					{
						BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 4);
					}
					else if( Global._itemRemoveColor )
					{
						BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 5);
					}
					else if( luck )
					{
						// luckTimer starts at 100, so the first lucky refill always picks a
						// pattern. A new one is picked whenever remaining time falls to the timer,
						// which is then set 5–10 s below the current time. For example, at 60 s
						// left the timer might become 52, and the pattern holds until 52 s.
						if (luckTimer >= Global._leftGameTime ){
							luckTimer = Global._leftGameTime - UnityEngine.Random.Range(5f,10f);
							luckType = Random.Range (0, 6);
						}						
						
						
						// Patterns 0–2 give the five _randBlock entries 30%, 30%, 25%, 10% and 5%
						// in different orders: 0 favours indices 0 and 1, 1 favours 4 and 3, and 2
						// favours 2 and 3. Types 3–5 fall back to uniform colours, so half the
						// picks are uniform.
						float rand = UnityEngine.Random.value;
						if(luckType == 0){
							if(rand < 0.3f)
							{
								BlockManager._blockType[h,w] = _randBlock[0];
							}
							
							else if(rand < 0.6f)
							{
								BlockManager._blockType[h,w] = _randBlock[1];
							}
							else if(rand < 0.85f)
							{
								BlockManager._blockType[h,w] = _randBlock[2];
							}
							else if(rand < 0.95f)
							{
								BlockManager._blockType[h,w] = _randBlock[3];
							}
							else 
							{
								BlockManager._blockType[h,w] = _randBlock[4];
							}
						}else if(luckType == 1){
							if(rand < 0.3f)
							{
								BlockManager._blockType[h,w] = _randBlock[4];
							}
							
							else if(rand < 0.6f)
							{
								BlockManager._blockType[h,w] = _randBlock[3];
							}
							else if(rand < 0.85f)
							{
								BlockManager._blockType[h,w] = _randBlock[2];
							}
							else if(rand < 0.95f)
							{
								BlockManager._blockType[h,w] = _randBlock[1];
							}
							else 
							{
								BlockManager._blockType[h,w] = _randBlock[0];
							}
						}else if(luckType == 2){
							if(rand < 0.3f)
							{
								BlockManager._blockType[h,w] = _randBlock[2];
							}
							
							else if(rand < 0.6f)
							{
								BlockManager._blockType[h,w] = _randBlock[3];
							}
							else if(rand < 0.85f)
							{
								BlockManager._blockType[h,w] = _randBlock[4];
							}
							else if(rand < 0.95f)
							{
								BlockManager._blockType[h,w] = _randBlock[0];
							}
							else 
							{
								BlockManager._blockType[h,w] = _randBlock[1];
							}
								
						}else{
							BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 6);
						}
					}
					else
					{
						BlockManager._blockType[h,w] = (BlockType)UnityEngine.Random.Range(1, 6);
					}	
				}
			}
		}
		
	}
	
	
	
	/// <summary>
	/// The unconditional outer break limits the scan to the row with the highest index. Its first
	/// empty cell becomes a ball; if that row has none, no ball is placed.
	/// </summary>
	public void EventDream()
	{
		for(int h=Global._blockHeightCount -1 ; h>=0; h--)
			
		{
			for( int w = 0; w < Global._blockWidthCount; ++ w )
			{
				if( BlockManager._blockType[h,w] == BlockType.none )
				{
					BlockManager._blockType[h,w] = BlockType.blockBall;
					
					break;	
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns true as soon as a non-empty cell and two nearby cells share its type in one of
	/// eleven tested shapes. Even columns set sub to 1, shifting diagonal neighbours one row. For
	/// example, at an even w with h = 2, the first diagonal test compares cells (3, w-1) and (2,
	/// w+1).
	/// </summary>
	public bool AvailableBlock()
	{
		for( int h = 0; h < Global._blockHeightCount; ++ h)
		{
			for( int w = 0; w < Global._blockWidthCount; ++ w )
			{
				if( BlockManager._blockType[h,w] == BlockType.none )
				{
					continue;
				}
				
				int sub = 0;
				if( w % 2 == 0 )
				{
					sub = 1;
				}
				
				// Straight line: the cells directly above and below in the same column.
				if( h > 0 && h < Global._blockHeightCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h-1,w] && BlockManager._blockType[h,w] == BlockManager._blockType[h+1,w] )
				{
					return true;
				}
				
				if( h+sub > 0 && h+sub < Global._blockHeightCount && w > 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w-1] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1+sub,w+1] )
				{
					return true;
				}
				
				if( h+sub > 0 && h+sub < Global._blockHeightCount && w > 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w+1] && BlockManager._blockType[h,w] == BlockManager._blockType[h,w-1] )
				{
					return true;
				}
				
				if( h > 0 && h+sub < Global._blockHeightCount && w >= 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w+1] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1,w] )
				{
					return true;
				}
				
				if( h+sub > 0 && h+1+sub < Global._blockHeightCount-1 && w >= 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+1,w] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1+sub,w+1] )
				{
					return true;
				}
				
				if( h > 0 && h+sub < Global._blockHeightCount && w > 0 && w < Global._blockWidthCount && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w-1] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1,w] )
				{
					return true;
				}
				
				if( h+sub > 0 && h+1+sub < Global._blockHeightCount-1 && w > 0 && w < Global._blockWidthCount && BlockManager._blockType[h,w] == BlockManager._blockType[h+1,w] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1+sub,w-1] )
				{
					return true;
				}
				
				if( h+sub > 0 && h-1+sub < Global._blockHeightCount-1 && w >= 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w+1] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1+sub,w+1] )
				{
					return true;
				}
				
				if( h+sub > 0 && h-1+sub < Global._blockHeightCount-1 && w > 0 && w < Global._blockWidthCount && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w-1] && BlockManager._blockType[h,w] == BlockManager._blockType[h-1+sub,w-1] )
				{
					return true;
				}
				
				if( h+sub > 0 && h < Global._blockHeightCount && w > 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub-1,w+1] && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub-1,w-1] )
				{
					return true;
				}
				
				if( h+sub >= 0 && h+sub < Global._blockHeightCount && w > 0 && w < Global._blockWidthCount-1 && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w+1] && BlockManager._blockType[h,w] == BlockManager._blockType[h+sub,w-1] )
				{
					return true;
				}
				
			}
		}
		
		// No tested shape holds three matching cells.
		return false;
	}
	
	
	
	
}
