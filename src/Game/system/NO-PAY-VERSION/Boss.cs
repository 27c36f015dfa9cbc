/*
 * Controls one boss enemy as a state machine: _state names the phase, each phase is a coroutine
 * that starts the next, and StopAllCoroutines lets damage, death or a queue shift cut in.
 * EnemyManager._targetEnemy orders the enemies, and only index 0 gets the gauge and may attack.
 * OnDamage lowers _energy and switches to the damage reaction or, at zero, to death, after which
 * the others step forward. Attacks rewrite one board block and adjust BlockManager's counters. In
 * boss stages Start also runs a one-time change that swaps the model and widens the gauge.
 */
using UnityEngine;
using System;
using System.Collections;

public class Boss : MonoBehaviour
{
	/// <summary>
	/// Number of live Boss instances, raised in Awake and lowered in OnDestroy.
	/// </summary>
	public static int	bossCount = 0;

	[NonSerialized]
	public Transform	_transform;
	[NonSerialized]
	public Rigidbody	_rigidbody;
	[NonSerialized]
	public bool			_autoAppear = false;
	[NonSerialized]
	public EnemyState	_state = EnemyState.eAppear;
	[NonSerialized]
	public AudioClip	_audioDamage;

	public TweenPosition	_tweenPos;
	public Animation		_animation;

	[NonSerialized]
	public float		_energy = 99999f;
	[NonSerialized]
	public int			_attackStone = 0;
	[NonSerialized]
	public int			_attackIce = 0;
	
	/// <summary>
	/// Seconds left before the idle loop starts an attack; it can go negative while this boss is
	/// not the front target.
	/// </summary>
	private float		_attackDelta;

	/// <summary>
	/// Slot index in the target queue, which ActionMoveFront uses to place the boss.
	/// </summary>
	[NonSerialized]
	public int			_frontPos = 0;

	public GameObject	_model;
	[NonSerialized]
	public Mesh			_meshBossBase;
	[NonSerialized]
	public Mesh			_meshBossM;
	[NonSerialized]
	public Texture		_textureBossBase;
	[NonSerialized]
	public Texture		_textureBossM;
	[NonSerialized]
	public BossData		data;

	/// <summary>
	/// True while the boss change sequence runs; OnDamage still lowers energy during it but skips
	/// death and damage reactions.
	/// </summary>
	private bool bossChangeing = false;
	/// <summary>
	/// Set when death starts and cleared once every cherry has spawned.
	/// </summary>
	public bool wait_cherry = false;

	/// <summary>
	/// Rest position for the shake and sink tweens on GameManager._bossTPos.
	/// </summary>
	Vector3				bossPos = new Vector3(-0.33f,4.3f,12.0f);
	
	void Awake()
	{
		bossCount++;

		_transform = transform;
		// The rigidbody comes from the child model, so _model must be assigned before Awake.
		_rigidbody = _model.rigidbody;
	}
	
	void OnDestroy()
	{
		bossCount--;
	}

	void Start()
	{
		if( Global.IsBossStage() )
		{
			StartCoroutine( ActionIBossChange() );
		}
	}

	public void GetTargetPos( ref Vector3 in_pos )
	{
		// A dead boss leaves in_pos unchanged, so the caller keeps its previous value.
		if( _state == EnemyState.eDead )
		{
			return;
		}
		// The offset is the collider's top z bound scaled by 30, applied along the up axis.
		in_pos = _transform.localPosition + Vector3.up * _rigidbody.collider.bounds.max.z * 30f;
	}

	public void OnDamage( float in_damage, float in_score )
	{
		if( _state == EnemyState.eDead )
		{
			return;
		}
		_energy -= in_damage;
		// Energy is clamped at 0 so the gauge ratio never goes negative.
		if( _energy < 0f )
		{
			_energy = 0f;
		}

		if( Global.IsBossStage() ) {
			Global._bossHP = (int) _energy;
		}
		
		// ダメージ表現
		UIManager.instanse.ShowDamage( Mathf.FloorToInt(in_damage),
			_transform.position + new Vector3( UnityEngine.Random.Range(-0.3f,0.3f), UnityEngine.Random.Range(0.3f,0.6f), -0.5f ) );

		if( EnemyManager.instanse._targetEnemy.Count > 0 )
		{
			// 敵のゲージを減らす
			if( EnemyManager.instanse._targetEnemy[0] == this )
			{
				// The gauge shows the fraction of data._startEnergy that is left; for example, 250
				// of 1000 gives 0.25.
				EnemyManager.instanse.UpdataGauge( _energy/data._startEnergy );
	        }
		}

		// During the boss change even lethal damage is only recorded, and death is handled only by
		// a later hit after bossChangeing clears.
		if( bossChangeing )
		{
			return;
		}
		// A small threshold instead of zero catches leftover fractions from float damage.
		if( _energy <= 0.1f )
		{
			if(_state != EnemyState.eDead)
			{
				wait_cherry = true;

				// Stops whatever phase was running before death takes over.
				StopAllCoroutines();
				
				_state = EnemyState.eDead;
				
				EnemyManager.instanse.DeadEnemy(this);
				
				StartCoroutine( ActionDead() );
				
				// 後続を前に進める
				foreach( Boss eachEnemy in EnemyManager.instanse._targetEnemy )
				{
					// Every other enemy recomputes its queue slot and walks forward if the slot
					// changed.
					if( eachEnemy != this )
					{
						eachEnemy.RefleshMoveFront();
					}
				}

				// ボスステージの場合はここで終了
				if( Global.IsBossStage() )
				{
					Global._leftGameTime = 1;
				}
			}
		}
		else
		{
			// Bosses that are appearing or repositioning take the damage without interrupting
			// their animation.
			if( _state != EnemyState.eAppear )
			{
				if( _state != EnemyState.eMoveFront )
				{
					if( _state != EnemyState.eDamage )
					{
						// ダメージアニメーション
						StopAllCoroutines();
						StartCoroutine( ActionDamage() );
					}
					else if( _state == EnemyState.eDamage )
					{
						// 重ねてダメージアニメーション
						_animation.PlayQueued("boss damage", QueueMode.PlayNow);
					}
				}
			}
		}
	}

	public void RefleshMoveFront()
	{
		if( _state != EnemyState.eDead )
		{
			if( _state != EnemyState.eAppear )
			{
				if( _state != EnemyState.eMoveFront )
				{
					// Counts the enemies ahead of this one; if this boss is not in the list, the
					// count ends at the list size.
					int frontCount = 0;
					foreach( Boss eachEnemy in EnemyManager.instanse._targetEnemy )
					{
						if(eachEnemy == this)
						{
							break;
						}
						++frontCount;
					}
					
					// Movement restarts only when the slot changed; otherwise the current phase
					// keeps running.
					if( _frontPos != frontCount )
					{
						_frontPos = frontCount;
						StopAllCoroutines();
						_state = EnemyState.eMoveFront;
						StartCoroutine( ActionMoveFront() );
					}
				}
			}
		}
	}

	public void OnAppear()
	{
		_state = EnemyState.eAppear;
		StartCoroutine( ActionAppear() );
	}

	public void SetColor( Color in_color )
	{
		_model.renderer.material.color = in_color;
	}

	private IEnumerator ActionMoveFront()
	{
		_state = EnemyState.eMoveFront;

		_animation.Play("boss walk");

		// 1 , 2 , 3 で で乗るように配置
		// 1は遠くへ
		_tweenPos.from = _transform.localPosition;
		// Each slot is offset by (130, 15, 30) from slot 0 at (150, 702, 368), so slot 1 sits at
		// (280, 717, 398).
		_tweenPos.to = new Vector3(150f+(130f*_frontPos),702f+(15f*_frontPos),368f+(30*_frontPos));

		_tweenPos.Reset();
		_tweenPos.Play(true);
		// Waits until the tween component is disabled, which marks the walk as finished.
		while(_tweenPos.enabled)
		{
			yield return null;
		}
		if( EnemyManager.instanse._targetEnemy.Count > 0 )
		{
			// ターゲットの場合はゲージ表示
			if( EnemyManager.instanse._targetEnemy[0] == this )
			{
				EnemyManager.instanse.ShowGauge();
				EnemyManager.instanse.UpdataGauge( _energy/data._startEnergy );
			}
		}
		// The idle phase is a new coroutine on this component, so a later StopAllCoroutines stops
		// it too.
		StartCoroutine(ActionIdle());
		yield return null;
	}

	private IEnumerator ActionAppear()
	{
		_state = EnemyState.eAppear;

		_animation.Play("boss appear");

		AnimationState animationState = _animation["boss appear"];
		bool smokeMake = false;

		while(true)
		{
			if( !_animation.isPlaying )
			{
				// ターゲットの場合はゲージ表示
				if( EnemyManager.instanse._targetEnemy.Count > 0 )
				{
					if( EnemyManager.instanse._targetEnemy[0] == this )
					{
						EnemyManager.instanse.ShowGauge();
					}
				}
				// Called whether or not this boss is the target.
				EnemyManager.instanse.UpdataGauge( _energy/data._startEnergy );
				StartCoroutine(ActionIdle());
				break;
			}
			else
			{
				// Once the appear animation passes 0.4 s, the landing effects fire a single time:
				// smoke, a shake on both panels and, if enabled, vibration.
				if( !smokeMake && animationState.time > 0.4f )
				{
					Instantiate( EnemyManager.instanse._effectSmokeBurst, _transform.position, Quaternion.identity );
					smokeMake = true;

					{
						TweenNoise noise = EnemyManager.instanse._panelGame.GetComponent<TweenNoise>();
						noise.Play(true);
						noise.Reset();
					}
					{
						TweenNoise noise = BlockManager.instanse._panelBlock.GetComponent<TweenNoise>();
						noise.Play(true);
						noise.Reset();
					}

					// バイブ
					if( Global._vibrate )
					{
						Handheld.Vibrate();
					}
				}
			}
			yield return null;
		}
	}

	private IEnumerator ActionIBossChange()
	{
		bossChangeing = true;
		// Starts the gauge from Global._bossHP over Global._bossHPMax instead of this boss's
		// energy.
		EnemyManager.instanse.UpdataGauge( (float)Global._bossHP/ (float)Global._bossHPMax );
		
		while(true)
		{
			// _state starts as eAppear, so this waits until the appear sequence hands over to
			// another phase.
			if( _state != EnemyState.eAppear )
			{
				break;
			}
			yield return null;
		}
		
		yield return new WaitForSeconds(2f);
		
		AudioClip au = Resources.Load("Audio/boss change") as AudioClip;
		Global.AudioPlay(au);
		
		float time = 0f;
		Vector3 scale = _transform.localScale;
		CameraFade.StartAlphaFade( new Color(1,1,1,0.8f), true, 0.3f, 0f, null );

		// モデルチェンジ
		_model.renderer.material.mainTexture = _textureBossM;
		_model.GetComponent<MeshFilter>().mesh = _meshBossM;
		_model.renderer.material.color = Color.red;

		// The gauge's first child stretches toward an x scale of 500, and the gauge moves to x
		// -78, while the bar grows to 478 by 23.
		Transform gaugeT = EnemyManager.instanse._enemyGauge.transform.GetChild(0);
		Vector3 gaugeS = gaugeT.localScale;
		Vector3 gaugeST = gaugeT.localScale;
		gaugeST.x = 500;

		Vector3 tempP = EnemyManager.instanse._enemyGauge.transform.localPosition;
		tempP.x = -78;
		EnemyManager.instanse._enemyGauge.transform.localPosition = tempP;

		Vector2 fullSizeS = EnemyManager.instanse._enemyGauge.fullSize;
		{
			TweenNoise noise = EnemyManager.instanse._panelGame.GetComponent<TweenNoise>();
			noise.Play(true);
			noise.Reset();
		}

		// A looping 0.15 s tween between bossPos and a point 0.2 below it shakes the boss during
		// the change.
		GameManager.instanse._bossTPos.style = UITweener.Style.Loop;
		GameManager.instanse._bossTPos.method = UITweener.Method.Linear;
		GameManager.instanse._bossTPos.delay = 0f;
		GameManager.instanse._bossTPos.duration = 0.15f;
		GameManager.instanse._bossTPos.from = bossPos;
		GameManager.instanse._bossTPos.to = bossPos + Vector3.down * 0.2f;
		GameManager.instanse._bossTPos.Reset();
		GameManager.instanse._bossTPos.Play(true);

		while(true)
		{
			// time runs at 1.5 times game speed, so the sequence ends after about 0.67 s.
			time += Global._deltaTime * 1.5f;

			// The tint flips every 0.1 of time, which is about every 0.067 s.
			if( ((int)(time * 10f))%2 == 1 )
			{
				_model.renderer.material.color = Color.red;
			}
			else
			{
				_model.renderer.material.color = Color.white;
			}

			// Scale grows linearly to about 1.2 times the original as time reaches 1.
			_transform.localScale = scale * (1f + time * 0.2f);
			// Lerp clamps time above 1, so the gauge stops exactly at its target size.
			gaugeT.localScale = Vector3.Lerp( gaugeS, gaugeST, time );

			EnemyManager.instanse._enemyGauge.fullSize = (Vector3)Vector3.Lerp( fullSizeS, new Vector2( 478f, 23f ), time );
			EnemyManager.instanse._enemyGauge.ForceUpdate();

			if( time > 1f )
			{
				break;
			}
			yield return null;
		}
		GameManager.instanse._bossTPos.enabled = false;
		_model.renderer.material.color = Color.white;

		// Invoke counts scaled time, so the sink starts 1.5 s of game time later.
		Invoke("BossDisappear", 1.5f );
		bossChangeing = false;

		yield return null;
	}

	void BossDisappear()
	{
		// Reuses the shake tween as a single 3 s move 2 units down from bossPos.
		GameManager.instanse._bossTPos.style = UITweener.Style.Once;
		GameManager.instanse._bossTPos.method = UITweener.Method.Linear;
		GameManager.instanse._bossTPos.delay = 0f;
		GameManager.instanse._bossTPos.duration = 3f;
		GameManager.instanse._bossTPos.from = bossPos;
		GameManager.instanse._bossTPos.to = bossPos + Vector3.down * 2f;
		GameManager.instanse._bossTPos.Reset();
		GameManager.instanse._bossTPos.Play(true);

	}

	private IEnumerator ActionIdle()
	{
		_state = EnemyState.eIdle;

		_animation.CrossFade("boss idle", 0.3f);
		// Random delay between data._attackDeltaMin and data._attackDeltaMax before the next
		// attack.
		_attackDelta = UnityEngine.Random.Range(data._attackDeltaMin, data._attackDeltaMax);

		while(true)
		{
			// Yielding first gives the idle crossfade one frame before any attack check.
			yield return null;

			if( LevelManager._tutorial == false )
			{
				if( GameManager.instanse.State == GameState.ePlay )
				{
					// 攻撃管理
					_attackDelta -= Global._deltaTime;
					if( _state != EnemyState.eAttack )
					{
						// Attacks when the delay has run out, or early when no recount is pending,
						// _canPangCount is at most 1 and _canPangAllBlockCount is at most 6.
						if( _attackDelta <= 0f ||  ( BlockManager.instanse.call_UpdataCanPangCount == 0 && BlockManager.instanse._canPangCount <= 1 && BlockManager.instanse._canPangAllBlockCount <= 6 ))
						{
							if( EnemyManager.instanse._targetEnemy.Count > 0 )
							{
								// Only the front target attacks; the others keep counting down and
								// attack as soon as they reach the front.
								if( EnemyManager.instanse._targetEnemy[0] == this )
								{
									StartCoroutine( ActionAttack() );
									break;
								}
							}
						}
					}
				}
			}
		}
	}
	
	private IEnumerator ActionAttackTu( int in_x, int in_y )
	{
		_state = EnemyState.eAttack;
		
		_animation.CrossFade("boss attack", 0.2f);
		AnimationState animationState = _animation["boss attack"];
		animationState.speed = 1.3f;

		bool attack = false;
		
		while(true)
		{
			if( !_animation.isPlaying )
			{
				StartCoroutine(ActionIdle());
				break;
			}
			// At 0.6 s into the animation the given cell is retyped once.
			if( !attack && animationState.time > 0.6f)
			{
				if( GameManager.instanse.State == GameState.ePlay )
				{
					Global.AudioPlay(Global.instanse._audioEnemyHit0);

					Block block = BlockManager.instanse._block[in_x][in_y];
					// Integer Random.Range excludes its upper bound, so this picks 1 to 4; a pick
					// equal to the current type moves to the next value, so the block always
					// changes type.
					BlockType type = (BlockType)UnityEngine.Random.Range( 1, 5 );
					if( type == block.Type )
					{
						int tt = (int)type;
						tt++;
						type = (BlockType)tt;
						if( tt >= 6 )
						{
							type =  (BlockType)UnityEngine.Random.Range( 1, 4 );
						}
					}
					block.Type = type;
					attack = true;

					if( block != null )
					{
						EffectEnemyAttack obj = GameObject.Instantiate( EnemyManager.instanse._objEffectAttack ) as EffectEnemyAttack;
						obj._startEnemy = this;
						obj._targetBlock = block;
					}
				}
			}
			yield return null;
		}
	}

	private IEnumerator ActionAttack()
	{
		_state = EnemyState.eAttack;
		
		_animation.CrossFade("boss attack", 0.2f);
		AnimationState animationState = _animation["boss attack"];
		animationState.speed = 1.3f;

		bool attack = false;
		
		while(true)
		{
			if( animationState.time >= animationState.length )
			{
				StartCoroutine(ActionIdle());
				break;
			}

			// The hit waits until call_UpdataCanPangCount is 0 and lands at most once per attack.
			if( BlockManager.instanse.call_UpdataCanPangCount == 0 && !attack && animationState.time > 0.6f)
			{
				if( GameManager.instanse.State == GameState.ePlay )
				{
					Global.AudioPlay(Global.instanse._audioEnemyHit0);

					Block block = null;
					
					// With _canPangCount at 1 or less, FindAttaktBlock_forPang chooses the block,
					// and on success _canPangCount and _canPangAllBlockCount grow by 1 and 3.
					if( BlockManager.instanse._canPangCount <= 1 )
					{
						// ピンチ用攻撃
						block = BlockManager.instanse.FindAttaktBlock_forPang();
						if( block != null )
						{
							BlockManager.instanse._canPangCount ++;
							BlockManager.instanse._canPangAllBlockCount += 3;
						}
					}
					else
					{
						if( BlockManager.instanse._canPangCount <= 2 && BlockManager.instanse._canPangAllBlockCount <= 6 )
						{
							// 3マッチできる所以外
							block = BlockManager.instanse.FindAttaktBlock(true);
						}
						else
						{
							block = BlockManager.instanse.FindAttaktBlock(false);
						}
						if( block != null )
						{
							// Order of choice: a stone while fewer than 2 are on the board and
							// stone attacks remain, then ice under the same rule, then a retype.
							if( EnemyManager._stoneCount < 2 && _attackStone > 0 )
							{
								block.Type = BlockType.blockStone;
								EnemyManager._stoneCount ++;
								// A changed block that had _canPangFlag set takes 1 from
								// _canPangCount and 3 from _canPangAllBlockCount.
								if( block._canPangFlag > 0 )
								{
									BlockManager.instanse._canPangCount -= 1;
									BlockManager.instanse._canPangAllBlockCount -= 3;
								}
								_attackStone --;
							}
							else
							if( EnemyManager._iceCount < 2 && _attackIce > 0 )
							{
								block.SetIce();
								if( block._canPangFlag > 0 )
								{
									BlockManager.instanse._canPangCount -= 1;
									BlockManager.instanse._canPangAllBlockCount -= 3;
								}
								_attackIce --;
							}
							else
							{
								// Picks 1 to 4, or 1 to 3 when _itemRemoveColor or craditGame is
								// set; a pick equal to the current type moves to the next value,
								// so 2 becomes 3.
								BlockType type = (BlockType)UnityEngine.Random.Range( 1, 5 );
								if( Global._itemRemoveColor || Global.craditGame )
								{
									type = (BlockType)UnityEngine.Random.Range( 1, 4 );
								}

								if( type == block.Type )
								{
									int tt = (int)type;
									tt++;
									if( Global._itemRemoveColor || Global.craditGame )
									{
										if( tt >= 5 )
										{
											type = BlockType.blockA;
										}
										else
										{
											type = (BlockType)tt;
										}
									}
									else
									if( tt >= 6 )
									{
										type = BlockType.blockA;
									}
									else
									{
										type = (BlockType)tt;
									}
								}
								block.Type = type;
								if( block._canPangFlag > 0 )
								{
									BlockManager.instanse._canPangCount -= 1;
									BlockManager.instanse._canPangAllBlockCount -= 3;
								}

								// Setting this to 2 holds off further attack hits and the idle
								// shortcut until it returns to 0.
								BlockManager.instanse.call_UpdataCanPangCount = 2;
							}
						}
					}
					if( block != null )
					{
						EffectEnemyAttack obj =  null;
						// 石の場合はさらに落ちる音
						if( block.Type == BlockType.blockStone || block._blockIce != null )
						{
							obj = GameObject.Instantiate( EnemyManager.instanse._objEffectAttackB ) as EffectEnemyAttack;
							
							if( block.Type == BlockType.blockStone )
							{
								obj.checkHelpStone = true;
							}
							else if( block._blockIce != null )
							{
								obj.checkHelpIce = true;
							}
						}
						else
						{
							obj = GameObject.Instantiate( EnemyManager.instanse._objEffectAttack ) as EffectEnemyAttack;
						}
						obj._startEnemy = this;
						obj._targetBlock = block;
					}
					attack = true;
				}
			}
			yield return null;
		}
	}


	public void PlayAttackTu( int in_x, int in_y )
	{
		StartCoroutine( ActionAttackTu( in_x, in_y ) );
	}

	private IEnumerator ActionDamage()
	{
		_state = EnemyState.eDamage;
		
		_animation.Play("boss damage");

		while(true)
		{
			if( !_animation.isPlaying )
			{
				if( LevelManager._tutorial )
				{
					StartCoroutine(ActionIdle());
				}
				else
				// ここだけ例外
				if( ( GameManager.instanse.State == GameState.ePlay && LevelManager._tutorial == false && data._attackByDamageRatio > UnityEngine.Random.value) || BlockManager.instanse._canPangCount <= 1 )
				{
					// Counter-attacks after damage with probability data._attackByDamageRatio
					// while in play, or always when _canPangCount is 1 or less.
					StartCoroutine( ActionAttack() );
				}
				else
				{
					StartCoroutine(ActionIdle());
				}
				break;
			}
			yield return null;
		}
	}

	private IEnumerator ActionDead()
	{
		_state = EnemyState.eDead;
		_animation.Stop();
		_rigidbody.isKinematic = false;

		// 死亡音
		if( _audioDamage != null )
		{
			Global.AudioPlay(_audioDamage);
		}		
		if( Global.instanse._soundEffect )
		{
			EnemyManager.instanse.audio.Play();
		}

		Global._debugMonsterScore += data._score;
		Global._bossKillCount++;
		// The kill count never exceeds the number of entries in _bossData.
		Global._bossKillCount = Mathf.Clamp( Global._bossKillCount,0,Global.instanse._bossData.Count );

		UIManager.instanse.AddScore( data._score, _transform.position + new Vector3( -0.3f,-0.4f,-2.2f ), 70 );
		
		// The spin direction is a coin flip, with a torque of 1 to 2 about the z axis.
		if( UnityEngine.Random.value > 0.5f )
		{
			_rigidbody.AddTorque( Vector3.forward * UnityEngine.Random.Range(1f, 2f ) );
		}
		else
		{
			_rigidbody.AddTorque( -Vector3.forward * UnityEngine.Random.Range(1f, 2f ) );
		}
		
		_rigidbody.AddForce(new Vector3( 0, 5f, -4f ) );
		
		int makeCherry = data._cherry;
		float timer = 1f;

		// Destroy is scheduled 4 s out regardless of the cherry loop below.
		Destroy (gameObject, 4f);

		while(true)
		{
			// Uses unscaled time: the first cherry comes 1 s after death and the rest every 0.1 s,
			// so a data._cherry of 3 spawns them at about 1.0, 1.1 and 1.2 s.
			timer -= Global._deltaTimeNoScale;
			if( makeCherry > 0 && timer <= 0f )
			{
				timer = 0.1f;
				makeCherry--;
				GameObject objItemCherry =
					NGUITools.AddChild( BlockManager.instanse._panelBlock.gameObject,
					                   BlockManager.instanse._objItemCherry.gameObject );
				ItemCherry itemCherry = objItemCherry.GetComponent<ItemCherry>();
				itemCherry._transform.position = _rigidbody.transform.position + Vector3.up * 0.4f;
				itemCherry._bigCherry = true;
				// The new cherry gets one frame before OnPang is called on it.
				yield return null;
				
				itemCherry.OnPang();
			}
			// The loop ends only when every cherry has spawned and the body has fallen below y =
			// -3.
			if( _rigidbody.transform.position.y < -3f && makeCherry <= 0 )
			{
				Destroy (gameObject, 1f);
				break;
			}
			yield return null;
		}
		wait_cherry = false;
	}
}
