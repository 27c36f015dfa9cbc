/*
 * Drives one attacking animal from its arrival to its removal. Start registers it, works out its
 * power from its info and level (or a selected friend's level), and picks its mesh, texture and
 * rotation. It then plays the appear and idle animations and waits until StartAttack or
 * StartFriendPowerAttack sets _attack; after the attack clip it asks AnimalManager for the next
 * animal and destroys itself. While idle, UpdateAnimal can fire ActionPassiveSkill on a timer to
 * turn a board block into an item. Each boss hit in OnTriggerEnter spends part of the remaining
 * _power, adds score, may spawn thunder, reward and property items, and starts the slow-motion
 * CoAttack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Animal : MonoBehaviour {
    //---------------------------------------------------------------------
    // 静的メンバ変数
    //---------------------------------------------------------------------
	
	public static Animal _currentAnimal = null;
	
    /// <summary>
    /// Holds each Animal from its Start, which adds it, until OnDestroy, which removes it.
    /// </summary>
    public static List<Animal> _animalList = new List<Animal>();
	
	//---------------------------------------------------------------------
    // 公開メンバ変数
    //---------------------------------------------------------------------
	
	[System.NonSerialized] public Transform _transform;
	
	[System.NonSerialized] public Vector3 _startPos = Vector3.zero;

    public int _cherry = 3;
	
	GameObject _animalModel;

    [System.NonSerialized]
    public AnimalInfo _info;
	
	[System.NonSerialized]
    public bool _friendBy = false;

    [System.NonSerialized]
    public int _friendsAnimalLevel = 0;
	
	[System.NonSerialized]
    public bool _attack = false;
	
	/// <summary>
	/// Remaining damage this animal can deal. It is set in Start, scaled once in StartAttack, and
	/// reduced by each boss hit in OnTriggerEnter; hits stop counting when it reaches zero.
	/// </summary>
	float _power;
	
	/// <summary>
	/// Read by StartAttack and by AnimalBlock; the double-attack ratio applies only when this is
	/// above zero.
	/// </summary>
	[System.NonSerialized]
    public int attackedCount = 0;
	
	/// <summary>
	/// Set only by StartFriendPowerAttack. A friend animal skips reward items, property effects,
	/// passive skills and CallNextAnimal, and flags GameManager when destroyed.
	/// </summary>
	bool _friendAnimal = false;
	
	/// <summary>
	/// Three meshes per animal kind, chosen in Start by level. The first kind switches to its
	/// second mesh at level 5 and its third at 15; the other kinds switch at 5 and 10.
	/// </summary>
	public Mesh _hunashi1;
    public Mesh _hunashi2;
    public Mesh _hunashi3;
	
	public Mesh _banana1;
    public Mesh _banana2;
    public Mesh _banana3;
	
	public Mesh _summerBear1;
    public Mesh _summerBear2;
    public Mesh _summerBear3;

    public Mesh _lineCony1;
    public Mesh _lineCony2;
    public Mesh _lineCony3;
	
	public Mesh _lineBrown1;
    public Mesh _lineBrown2;
    public Mesh _lineBrown3;

    public Mesh _SailorMoon1;
    public Mesh _SailorMoon2;
    public Mesh _SailorMoon3;

    public Mesh _kanahei1;
    public Mesh _kanahei2;
    public Mesh _kanahei3;
	
	//---------------------------------------------------------------------
    // 非公開メンバ変数
    //---------------------------------------------------------------------
	
	Vector3 _center = new Vector3(-207.0f, 674.0f, -25.0f);
    Vector3 _groundPos = new Vector3(-238.0f, 678.0f, 295.0f);
	
	/// <summary>
	/// Seconds gathered toward the next passive skill, and the index into
	/// Global.intervalsOfPassiveItem of the interval being waited for.
	/// </summary>
	float _secondPassiveItem = 0.0f;
    int _secondPassiveItemNo = 0;
	
	/// <summary>
	/// Latch so the property items are made on the first counted hit and not again on later boss
	/// hits.
	/// </summary>
	bool useProperty = false;
	
	//---------------------------------------------------------------------
    // 初期化
    //---------------------------------------------------------------------

    void Awake() {
        // Each new animal becomes the current one as soon as it awakes, before its Start runs.
        _currentAnimal = this;
        _transform = this.transform;
        // The mesh, texture, scale and rotation changes below all go to this child, so the prefab
        // needs a child with exactly this name.
        _animalModel = _transform.FindChild("animal model").gameObject;
        _animalModel.transform.localScale = Vector3.one * 800.0f;
        BoxCollider _collider = GetComponent<BoxCollider>();
        // The box is 100 wide and 200 tall and deep, with its centre offset so it spans 0 to 200
        // on both y and z.
        _collider.center = new Vector3(0.0f, 100.0f, 100.0f);
        _collider.size = new Vector3(100.0f, 200.0f, 200.0f);
    }
	
	//---------------------------------------------------------------------
	// 解放時
	//---------------------------------------------------------------------

    void OnDestroy() {
        // Restoring the time scale here keeps the game from staying at 0.05 if the object is
        // destroyed while CoAttack's slow motion is still running.
        _animalList.Remove(this);
        Time.timeScale = 1.0f;
		
		if(_friendAnimal == true){
			GameManager.instanse.endFriendAnimalAttack = true;
		}
    }
	
	/// <summary>
	/// AnimalBlock calls this when its block reaches the end of its path. Setting _attack releases
	/// Start into the attack clip, and _power is adjusted once. A double-attack property on either
	/// slot scales power only when attackedCount is above zero: power 1 uses the LOW ratio, 2 the
	/// MED ratio, and any other value the ADV ratio. The first slot wins when both hold the
	/// property.
	/// </summary>
	public void StartAttack() {
        AnimalManager.instanse.effectCall.gameObject.SetActiveRecursively(false);
        _attack = true;
		
		if(_info._property == AnimalProperty.DOUBLEATTACK && attackedCount > 0){
			if(_info._propertyPower == 1){
				_power = _power * Global.damageRatioByDoubleAttackLOW;
			}
			else if(_info._propertyPower == 2){
				_power = _power * Global.damageRatioByDoubleAttackMED;
			}
			else{
				_power = _power * Global.damageRatioByDoubleAttackADV;
			}
		}
		else if(_info._property2 == AnimalProperty.DOUBLEATTACK && attackedCount > 0){
			if(_info._propertyPower2 == 1){
				_power = _power * Global.damageRatioByDoubleAttackLOW;
			}
			else if(_info._propertyPower2 == 2){
				_power = _power * Global.damageRatioByDoubleAttackMED;
			}
			else{
				_power = _power * Global.damageRatioByDoubleAttackADV;
			}
		}
		
		// Poison adds a fraction of the already scaled power; with a ratio of 0.25, a power of 200
		// becomes 250.
		if(EnemyManager.instanse._poisoned == true){
			_power = _power + (_power * Global.damageRatioByPoisoned);
		}
    }
	
	/// <summary>
	/// Marks a friend animal and releases its attack at once. Start reads _friendAnimal only once,
	/// so the friend mesh and texture apply only if this runs before Start.
	/// </summary>
	public void StartFriendPowerAttack() {
        _friendAnimal = true;
		_attack = true;
    }
	
	void OnTriggerEnter(Collider other) {
        // The Boss component is looked for two levels above the collider that was touched.
        Boss boss = other.transform.parent.parent.GetComponent<Boss>();
        // Hits are ignored once this animal's power is spent or the boss has no energy left.
        if(boss != null && _power > 0 && boss._energy > 0){
            Global.AudioPlay(Global.instanse._audioAnimalCrash);
			
			//ダメージ量　ボスのエネルギーを超えた場合はダメージを減らす
			float damage = _power;
			// Damage is capped at the boss's energy and then subtracted from _power, so leftover
			// power carries on. Power 300 against energy 120 deals 120 and keeps 180, which a
			// 500-energy boss then takes in full.
			if(boss._energy < damage){
				damage = boss._energy;
			}
			
			_power -= damage;
			
            //獲得スコア
            float score = (int)(damage * Global._animalAttackScore);
			
			Global._debugAnimalScore += (int)score;
	        
			Global._score += (int)score;
			
			//ダメージとスコアとキャラクター名
            boss.OnDamage(damage, score);
			
			
			
			//スコアアタック
			if(Global.IsBossStage() == true){
	            // The thunder count is read one slot ahead of _bossThunderMakeCount, which stops
	            // at 8. The table is therefore read up to index 9, and every later hit repeats
	            // that last entry.
	            for(int i = 0; i < Global._bossThunderMake[Global._bossThunderMakeCount+1]; i ++){
					BlockManager.instanse.MakeThunder();
	            }
	            
				if(Global._bossThunderMake[Global._bossThunderMakeCount+1] > 0){
					Global.AudioPlay(Global.instanse._audioBlockRainbowGet);
					
				}
				
				Global._bossThunderMakeCount ++;
	            if(Global._bossThunderMakeCount > 8){
					Global._bossThunderMakeCount = 8;
	            }
			}
            
            //ブロック生成
            if(Global.IsBossStage() == true && _friendAnimal == false){
				//ボスステージだけ
	            Global._callAnimalCount ++;
	            BlockManager.instanse.MakeRewardItem();
	           
			}
            
            // Properties apply once per animal and never for friend animals. Each of the two slots
            // is checked on its own, so an animal with two properties gets both effects.
            if(useProperty == false && _friendAnimal == false){
                useProperty = true;
                
				//プロパティ１
                if(_info._property == AnimalProperty.BOMB){
                    //あまい虹を作る
                    for(int i = 0; i < _info._propertyPower; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.BOMB);
                    }
                }
                else if(_info._property == AnimalProperty.CHERRY){
                    //チェリーを作る
                    for(int i = 0; i < _info._propertyPower; i ++){
                        // Each cherry is added under the block panel, starts just above the
                        // animal, and has its tween delayed 0.1 s per index, so power 3 releases
                        // cherries at 0, 0.1 and 0.2 s.
                        ItemCherry cherry = ((GameObject)NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemCherry.gameObject)).GetComponent<ItemCherry>();
                        cherry._transform.position = _transform.position + (Vector3.up * 0.2f);
                        cherry._bigCherry = true;
                        cherry._twPosition.delay = 0.1f * i;
                        cherry._bigCherry = true;
                        cherry.OnPang();
                    }
                }
                else if(_info._property == AnimalProperty.POISON){
                    //毒を作る
                    GameObject obj = Instantiate(AnimalManager.instanse._effectPoison) as GameObject;
                    obj.transform.position = new Vector3(0.55f, 1.56f, 5.51f);
                    obj.GetComponent<ItemPoison>().damage = _info._propertyPower;
                }
                else if(_info._property == AnimalProperty.RAINBOW){
                    //虹を作る
                    for(int i = 0; i < _info._propertyPower; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.RAINBOW);
                    }
                }
				else if(_info._property == AnimalProperty.DRAINBOW){
                    //ダブル虹を作る
                    for(int i = 0; i < _info._propertyPower; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.DRAINBOW);
                    }
                }
				else if(_info._property == AnimalProperty.SUPERBOMB){
                    //超爆弾を作る
                    for(int i = 0; i < _info._propertyPower; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.SUPERBOMB);
                    }
                }
				else if(_info._property == AnimalProperty.TIME){
                    //時間を作る
                    for(int i = 0; i < _info._propertyPower; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.TIME);
                    }
                }
                
				//プロパティ２
                if(_info._property2 == AnimalProperty.BOMB){
                    //あまい虹を作る
                    for(int i = 0; i < _info._propertyPower2; i ++){
                        BlockManager.instanse.MakeItemByAnimal(AnimalProperty.BOMB);
                    }
                }
                else if(_info._property2 == AnimalProperty.CHERRY){
                    //チェリーを作る
                    for(int i = 0; i < _info._propertyPower2; i ++){
                        ItemCherry cherry = ((GameObject)NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemCherry.gameObject)).GetComponent<ItemCherry>();
                        cherry._transform.position = _transform.position + (Vector3.up * 0.2f);
                        cherry._bigCherry = true;
                        cherry._twPosition.delay = 0.1f * i;
                        cherry._bigCherry = true;
                        cherry.OnPang();
                    }
                }
                else if(_info._property2 == AnimalProperty.POISON){
                    //毒を作る
                    GameObject obj = Instantiate(AnimalManager.instanse._effectPoison) as GameObject;
                    obj.transform.position = new Vector3(0.55f, 1.56f, 5.51f);
                    obj.GetComponent<ItemPoison>().damage = _info._propertyPower2;
                }
                else if(_info._property2 == AnimalProperty.RAINBOW){
                    //虹を作る
                    for(int i = 0; i < _info._propertyPower2; i ++){
                        BlockManager.instanse.MakeItemByAnimal(AnimalProperty.RAINBOW);
                    }
                }
				else if(_info._property2 == AnimalProperty.DRAINBOW){
                    //ダブル虹を作る
                    for(int i = 0; i < _info._propertyPower2; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.DRAINBOW);
                    }
                }
				else if(_info._property2 == AnimalProperty.SUPERBOMB){
                    //超爆弾を作る
                    for(int i = 0; i < _info._propertyPower2; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.SUPERBOMB);
                    }
                }
				else if(_info._property2 == AnimalProperty.TIME){
                    //時間を作る
                    for(int i = 0; i < _info._propertyPower2; i ++){
						BlockManager.instanse.MakeItemByAnimal(AnimalProperty.TIME);
                    }
                }
            }
            
            // Started on every counted hit, so each boss touched gets its own flash and slow
            // motion.
            StartCoroutine(CoAttack(boss._transform.position));
        }
    }

    /// <summary>
    /// 敵と一緒にアニメーション
    /// </summary>
    IEnumerator CoAttack(Vector3 in_bossPos) {
        // A white flash, a particle burst and a screen shake accompany each hit.
        CameraFade.StartAlphaFade(new Color(1, 1, 1, 0.7f), true, 0.2f, 0.0f);
        
        //エフェクトの生成
       	GameObject ef = Instantiate(AnimalManager.instanse._effectAttack) as GameObject;
        ef.GetComponent<ParticleSystem>().Play();
        // The effect sits at the midpoint between boss and animal, shifted by 0.4 on y and -0.2 on
        // z.
        ef.transform.position = (in_bossPos + _transform.position) * 0.5f + new Vector3(0.0f, 0.4f, -0.2f);
        
		//画面のゆらゆらを生成
        TweenNoise noise = EnemyManager.instanse._panelGame.GetComponent<TweenNoise>();
        noise.Play(true);
        noise.Reset();

        //モーションスローを開始する
        Time.timeScale = 0.05f;

        //スロー中はUpdateの影響を受けず、時間が0になりました。
        float timer = 0.0f;
        while(true){
            // The wait adds Global._deltaTimeNoScale, so 0.3 real seconds pass at the 0.05 time
            // scale; a scaled delta would stretch the pause to about 6 seconds.
            timer += Global._deltaTimeNoScale;
            if(timer >= 0.3f){
                break;
            }
            yield return null;
        }

        //モーションスローを終了する
        Time.timeScale = 1.0f;

        yield return null;
    }
	
	/// <summary>
	/// アニマルの削除
	/// </summary>
	public void AnimalDestroy() {
        // Rewinds the appear clip and keeps the object for one second before destroying it;
        // OnDestroy then unregisters it.
        animation.Rewind("animal appear");
        Destroy(gameObject, 1.0f);
    }
	
	 //---------------------------------------------------------------------
    // 開始処理
    //---------------------------------------------------------------------

    IEnumerator Start() {
 		//基本情報の設定
        _animalList.Add(this);
        // The animal's own level is used by default. When _friendBy is set and a friend is
        // selected, the friend's best-animal level replaces it and is kept in _friendsAnimalLevel
        // for the model choice below.
        int upgrade = _info._upgrade;
        if(_friendBy == true && PopupItemShopN._selectFriend != null){
            upgrade = PopupItemShopN._selectFriend._bestAnimalLevel;
            _friendsAnimalLevel = upgrade;
        }
        _power = Global.GetAnimalPower(_info, upgrade);
		
		// _friendsAnimalLevel stays 0 unless _friendBy was set, and level 0 gives the first mesh.
		if(_friendAnimal == true){
			//フレンドアニマルの場合最強動物の強さを取得するので
            //そのレベルでモデルとテクスチャの設定を行う
			
			if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockHoonnasi){
				// Level 12, for example, gives the second mesh for this kind but the third mesh
				// for the kinds below.
				if(_friendsAnimalLevel < 5){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _hunashi1;
	             }
	             else if(_friendsAnimalLevel < 15){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _hunashi2;
	             }
	             else if(_friendsAnimalLevel >= 15){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _hunashi3;
	             }
			}
			else if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockBanana){
				if(_friendsAnimalLevel < 5){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _banana1;
	             }
	             else if(_friendsAnimalLevel < 10){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _banana2;
	             }
	             else if(_friendsAnimalLevel >= 10){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _banana3;
	             }
			}
			else if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockSummerBear){
				if(_friendsAnimalLevel < 5){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _summerBear1;
	             }
	             else if(_friendsAnimalLevel < 10){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _summerBear2;
	             }
	             else if(_friendsAnimalLevel >= 10){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _summerBear3;
	             }
			}
            else if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockLineCony){
                if(_friendsAnimalLevel < 5){
                     _animalModel.GetComponent<MeshFilter>().mesh = _lineCony1;
                 }
                 else if(_friendsAnimalLevel < 10){
                     _animalModel.GetComponent<MeshFilter>().mesh = _lineCony2;
                 }
                 else if(_friendsAnimalLevel >= 10){
                     _animalModel.GetComponent<MeshFilter>().mesh = _lineCony3;
                 }
            }
			else if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockLineBrown){
				if(_friendsAnimalLevel < 5){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _lineBrown1;
	             }
	             else if(_friendsAnimalLevel < 10){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _lineBrown2;
	             }
	             else if(_friendsAnimalLevel >= 10){
	                 _animalModel.GetComponent<MeshFilter>().mesh = _lineBrown3;
	             }
			}
            else if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockSailorMoon){
                if(_friendsAnimalLevel < 5){
                     _animalModel.GetComponent<MeshFilter>().mesh = _SailorMoon1;
                 }
                 else if(_friendsAnimalLevel < 10){
                     _animalModel.GetComponent<MeshFilter>().mesh = _SailorMoon2;
                 }
                 else if(_friendsAnimalLevel >= 10){
                     _animalModel.GetComponent<MeshFilter>().mesh = _SailorMoon3;
                 }
            }
            else if(PopupItemShopN._selectFriend._bestAnimal == BlockType.blockKanaheiTransform){
                if(_friendsAnimalLevel < 5){
                     _animalModel.GetComponent<MeshFilter>().mesh = _kanahei1;
                 }
                 else if(_friendsAnimalLevel < 10){
                     _animalModel.GetComponent<MeshFilter>().mesh = _kanahei2;
                 }
                 else if(_friendsAnimalLevel >= 10){
                     _animalModel.GetComponent<MeshFilter>().mesh = _kanahei3;
                 }
            }
	        //それ以外は１のレベルとして表示
			else{
		        _animalModel.GetComponent<MeshFilter>().mesh = _info._mesh;
			}
		}
		else if(_info._type == BlockType.blockHoonnasi){
			if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _hunashi1;
             }
             else if(_info._upgrade < 15){
                 _animalModel.GetComponent<MeshFilter>().mesh = _hunashi2;
             }
             else if(_info._upgrade >= 15){
                 _animalModel.GetComponent<MeshFilter>().mesh = _hunashi3;
             }
		}
		else if(_info._type == BlockType.blockBanana){
			if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _banana1;
             }
             else if(_info._upgrade < 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _banana2;
             }
             else if(_info._upgrade >= 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _banana3;
             }
		}
		else if(_info._type == BlockType.blockSummerBear){
			if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _summerBear1;
             }
             else if(_info._upgrade < 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _summerBear2;
             }
             else if(_info._upgrade >= 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _summerBear3;
             }
		}
        else if(_info._type == BlockType.blockLineCony){
            if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _lineCony1;
             }
             else if(_info._upgrade < 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _lineCony2;
             }
             else if(_info._upgrade >= 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _lineCony3;
             }
        }
		else if(_info._type == BlockType.blockLineBrown){
			if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _lineBrown1;
             }
             else if(_info._upgrade < 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _lineBrown2;
             }
             else if(_info._upgrade >= 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _lineBrown3;
             }
		}
        else if(_info._type == BlockType.blockSailorMoon){
            if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _SailorMoon1;
             }
             else if(_info._upgrade < 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _SailorMoon2;
             }
             else if(_info._upgrade >= 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _SailorMoon3;
             }
        }
        else if(_info._type == BlockType.blockKanaheiTransform){
            if(_info._upgrade < 5){
                 _animalModel.GetComponent<MeshFilter>().mesh = _kanahei1;
             }
             else if(_info._upgrade < 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _kanahei2;
             }
             else if(_info._upgrade >= 10){
                 _animalModel.GetComponent<MeshFilter>().mesh = _kanahei3;
             }
        }
        else{
	        _animalModel.GetComponent<MeshFilter>().mesh = _info._mesh;
		}
		
        
		//テンポラリーモンスターはボスのテクスチャを使う
        if(_info._tempMonster == true){
            // Temporary monsters are drawn at 720 instead of 800 and use the current boss's
            // texture.
            _animalModel.transform.localScale = Vector3.one * 720f;
            
            // Global._bossSlot is used 1-based. With no data index (-1), the texture is picked by
            // slot, so slot 7 loads Texture/Boss/m007. Otherwise index + 1 is padded to three
            // digits, so index 4 loads Texture/Boss/005.
            int index = Global.instanse._monsterData[Global._bossSlot - 1]._index;
            if(index == -1){
                _animalModel.renderer.material.mainTexture = Resources.Load("Texture/Boss/m" + string.Format("{0:D3}", Global._bossSlot)) as Texture;
            }
            else{
                _animalModel.renderer.material.mainTexture = Resources.Load("Texture/Boss/" + string.Format("{0:D3}", index + 1)) as Texture;
            }
        }
		
		//フレンドアニマルは変身できる動物ならフレンドのレベルでテクスチャを変化させる
		else if(_friendAnimal == true){
			// For a friend, transformable best animals use the friend's level; otherwise the
			// texture follows this animal's own type and upgrade.
			if(Global.instanse.IsTransformableAnimal(PopupItemShopN._selectFriend._bestAnimal) == true){
				_animalModel.renderer.material.mainTexture = Global.instanse.GetAnimalTexture(PopupItemShopN._selectFriend._bestAnimal, _friendsAnimalLevel);
			}
			else{
				_animalModel.renderer.material.mainTexture = Global.instanse.GetAnimalTexture(_info._type, _info._upgrade);
			}
		}
		
		//通常のアニマルは、アニマルブロックの動物の種類に応じてテクスチャ変更
		else{
			_animalModel.renderer.material.mainTexture = Global.instanse.GetAnimalTexture(_info._type, _info._upgrade);
		}
		
        // This runs after the texture choice, so for this type at level 10 or above it replaces
        // whatever texture was set above and sets the model's rotation to (270, 180, 0).
        if(_info._type == BlockType.blockSailorMoon && _info._upgrade >= 10){
            _animalModel.transform.localEulerAngles = new Vector3(270.0f, 180.0f, 0.0f);
            _animalModel.renderer.material.mainTexture = Resources.Load("Texture/Animal/blockSailorMoon3_1") as Texture;
        }

        // These types get the same rotation but keep the texture chosen above.
        if(_info._type == BlockType.blockMars || _info._type == BlockType.blockJupiter){
            _animalModel.transform.localEulerAngles = new Vector3(270.0f, 180.0f, 0.0f);
        }
        if(_info._type == BlockType.blockKanahei || _info._type == BlockType.blockKanaheiMotion || _info._type == BlockType.blockKanaheiTransform){
            _animalModel.transform.localEulerAngles = new Vector3(270.0f, 180.0f, 0.0f);
        }
        
		//動物の出現アニメーション
        animation.Play("animal appear");
        // Idling waits until the appear clip ends; the attack clip below is waited on the same
        // way.
        while(animation.isPlaying){
            yield return null;
        }
		
		//通常アニメーションのスタート
        animation.Play("animal idle");
        // Passive skills can fire only during the wait below, because UpdateAnimal's loop ends
        // once _attack is set.
        StartCoroutine(UpdateAnimal());
		
		//攻撃開始待ち
        while(_attack == false){
            yield return null;
        }
		
		//動物の攻撃アニメーションのスタート
        animation.Play("animal attack");
        while(animation.isPlaying){
            yield return null;
        }
		
		//終了処理
        yield return null;
		
		//敵の前の判定をリセットする
        foreach(Boss boss in EnemyManager.instanse._targetEnemy){
            // Every target boss has its front check reset once the attack clip has finished.
            boss.RefleshMoveFront();
        }
		
		//ふれんどあにまるでなかったら新たな動物を出現
        if(_friendAnimal == false){
            // Only non-friend animals hand over to the next animal; a friend instead signals
            // GameManager from OnDestroy.
            AnimalManager.instanse.CallNextAnimal();
        }
        
		//自分自身を破壊
        Destroy(gameObject);

        yield return null;
    }
	
	public void SetColor(Color in_color) {
        // Tints the model through renderer.material.
        _animalModel.renderer.material.color = in_color;
    }
	
	IEnumerator UpdateAnimal() {
		//ゲームの開始を待つ
		while(GameManager.instanse.State == GameState.eReady){
            yield return null;
        }

		// Runs until the attack starts. The timer does not advance for friend animals, during the
		// tutorial, or without a passive-item property, but the loop still yields each frame.
		while(_attack == false){
			if(_info._property == AnimalProperty.PASSIVEITEM || _info._property2 == AnimalProperty.PASSIVEITEM){
				if(_friendAnimal == false && LevelManager._tutorial == false){
                    // The timer uses scaled delta time and resets to 0 when it fires, which drops
                    // any overshoot. The index then stops at the last entry, so intervals {5, 3,
                    // 2} fire at 5, 8, 10, 12 and every 2 s after.
                    _secondPassiveItem += Global._deltaTime;
                    if(_secondPassiveItem >= Global.intervalsOfPassiveItem[_secondPassiveItemNo]){
                        _secondPassiveItem = 0.0f;
                        StartCoroutine(ActionPassiveSkill());
                        _secondPassiveItemNo ++;
                        if(_secondPassiveItemNo >= Global.intervalsOfPassiveItem.Length){
                            _secondPassiveItemNo --;
                        }
                    }
				}
			}

			yield return null;
		}
		
		yield return null;
	}

    IEnumerator ActionPassiveSkill() {
        // Does nothing if the game is not in play or the attack has already begun when the
        // coroutine starts.
        if(GameManager.instanse.State == GameState.ePlay && _attack == false){
            //アニメーションの再生開始
            animation.CrossFade("animal passive skill", 0.2f);
            animation["animal passive skill"].speed = 1.3f;
            // WaitForSeconds follows Time.timeScale, so both 0.6 s waits stretch if time is
            // slowed.
            yield return new WaitForSeconds(0.6f);

            //めくる音
            Global.AudioPlay(Global.instanse._audioEnemyHit0);

            //めくる処理
            Block block = BlockManager.instanse.FindAttaktBlock(false);
            // A block that still counted as poppable has that count removed here because it is
            // about to change; call_UpdataCanPangCount is set to 2 whether or not it counted.
            if(block != null){
                //ここでめくるため、パンフラグを一つ潰しておく
                if(block._canPangFlag > 0){
                    BlockManager.instanse._canPangCount --;
                    BlockManager.instanse._canPangAllBlockCount -= 3;
                }
                BlockManager.instanse.call_UpdataCanPangCount = 2;

                //エフェクト作成
                EffectPassiveSkill obj = Instantiate(AnimalManager.instanse._effectPassiveSkill) as EffectPassiveSkill;
                obj._startObj = this;
                obj._targetBlock = block;

                //パッシブアイテムの種類に応じてブロックを変化させる
                if(((_info._property == AnimalProperty.PASSIVEITEM && _info._propertyPower == 1) ||
                    (_info._property2 == AnimalProperty.PASSIVEITEM && _info._propertyPower2 == 1))){
                    block.Type = BlockType.blockBomb;
                }
                else if(((_info._property == AnimalProperty.PASSIVEITEM && _info._propertyPower == 4) ||
                        (_info._property2 == AnimalProperty.PASSIVEITEM && _info._propertyPower2 == 4))){
                    block.Type = BlockType.blockRainbow;
                }
                else if(((_info._property == AnimalProperty.PASSIVEITEM && _info._propertyPower == 5) ||
                            (_info._property2 == AnimalProperty.PASSIVEITEM && _info._propertyPower2 == 5))){
                    block.Type = BlockType.blockRainbowDouble;
                }
                else if(((_info._property == AnimalProperty.PASSIVEITEM && _info._propertyPower == 6) ||
                            (_info._property2 == AnimalProperty.PASSIVEITEM && _info._propertyPower2 == 6))){
                    block.Type = BlockType.blockBombSuper;
                }
				else if(((_info._property == AnimalProperty.PASSIVEITEM && _info._propertyPower == 7) ||
                            (_info._property2 == AnimalProperty.PASSIVEITEM && _info._propertyPower2 == 7))){
                    block.SetItemByAnimal();
                }
            }
			
            yield return new WaitForSeconds(0.6f);
			// The clip returns to idle only if the attack has not begun during the waits, so the
			// attack clip is not replaced.
			if(_attack == false){
				animation.CrossFade("animal idle", 0.2f);
			}
        }

        yield return null;
    }
}
