/*
 * Spawns and tracks the bosses the player fights. EnemyManager is a scene singleton whose
 * _targetEnemy list holds the live bosses, with index 0 being the one attacks go to. MakeBoss
 * builds the next boss from Global's boss, monster or credit tables and appends it, and DeadEnemy
 * removes a beaten boss and calls MakeBoss once the list is empty. BossData and MonsterData carry
 * the per-boss stats and meshes those tables hold, and the manager also drives the boss HP slider
 * and totals the bonus score for bosses killed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BossData {

	public Mesh	_mesh = null;
	public Mesh	_meshBoss = null;

	[NonSerialized]
	public int	_score;
	[NonSerialized]
	public int	_cherry;
	[NonSerialized]
	public int	_upg;
	[NonSerialized]
	public int	_attackStone;
	[NonSerialized]
	public int	_attackIce;

	[NonSerialized]
	public int	_startEnergy = 3000;

	[NonSerialized]
	public float	_attackByDamageRatio = 0.5f;
	
	[NonSerialized]
	public float	_attackDeltaMin = 3;
	[NonSerialized]
	public float	_attackDeltaMax = 5;
}

public class MonsterData {
	public BossData _bossData;
	public int _power;

	public int _property;
	public float _propertyPower;
	public int _property2;
	public float _propertyPower2;

	public int _local;
	public string _name;
	public string _nameJ;
	public int _upgrade;
	public int _attackStone;
	public int _attackIce;
	public int _energy = 100000;
	public int _key = 5;
	public int _index = -1;

	public float				_attackByDamageRatio = 0.5f;
	
	public float				_attackDeltaMin = 3;
	public float				_attackDeltaMax = 5;
}
public class EnemyManager : MonoBehaviour {

	public UIPanel _panelGame;
	public Boss	objEnemy;

	public AudioClip audioMonsterDown = null;

	public EffectEnemyAttack _objEffectAttack;
	public EffectEnemyAttack _objEffectAttackB;

	public GameObject	_objEffectDamage0;

	public static EnemyManager instanse = null;

	[NonSerialized]
	public Boss	_nextEnemy;

	public UISlider			_enemyGauge;

	Vector3 _enemySize = Vector3.one;

	[NonSerialized]
	public List <Boss> _targetEnemy = new List <Boss> ();

	public GameObject		_effectSmokeBurst;


	// for score
	public int GetBossBonusScore () {
		int score = 0;

		for (int i = 0; i < Global._bossKillCount; i ++) {
			// Adds each killed boss's bonus in table order, truncating per boss; e.g. scores 1000
			// and 2000 with a bonus factor of 1.5 give 1500 + 3000.
			score += (int)(Global.instanse._bossData [i]._score * Global._bossBonusScore);
		}
		return score;
	}



	void Awake () {
		instanse = this;
		_enemySize = objEnemy.transform.localScale;
		_enemyGauge.gameObject.SetActiveRecursively (false);
	}

	[NonSerialized]
	public int		indexCount;

	[NonSerialized]
	public bool stopMakeBoss;

	public static int		_stoneCount = 0;
	public static int		_iceCount = 0;

	[NonSerialized]
	public bool _poisoned = false;

	/// <summary>
	/// These counts are static and outlive a scene, so each new scene sets them back to zero here.
	/// </summary>
	void Start () {
		_stoneCount = 0;
		_iceCount = 0;
		_poisoned = false;
	}


	public void DeadEnemy (Boss in_boss) {
		_targetEnemy.Remove (in_boss);
		_enemyGauge.gameObject.SetActiveRecursively (false);
		if (_targetEnemy.Count < 1) {
			if (! stopMakeBoss) {
				MakeBoss ();
			}
		}
	}


	public void UpdataGauge (float in_gauge) {
		_enemyGauge.sliderValue = in_gauge;
	}

	public UISlicedSprite _hpBar;
	public void ShowGauge () {
		if (! Global.IsBossStage ()) {
			_hpBar.color = new Color (255, 255, 255, 255);
		}
		_enemyGauge.sliderValue = 1;
		_enemyGauge.gameObject.SetActiveRecursively (true);
	}

	public void MakeBoss () {
		if (! Global.craditGame) {
			if (Global.IsBossStage ()) {
				// Outside the credit game a boss stage spawns a single boss: once indexCount has
				// counted one, further calls do nothing.
				if (indexCount >= 1) {
					return;
				}
			}
		}

		bool isAtkTmp = false;
		if (! Global.craditGame) {
			if (Global.IsBossStage ()) {
				isAtkTmp = true;
			}
		}

		indexCount ++;
		if(Global.craditGame){
			// In the credit game, running past the last credit entry ends that game instead of
			// spawning another boss.
			if (indexCount > Global.instanse._creditData.Length) {
				GameManager.instanse.EndCrerditGame();
				return;
			}

			indexCount = Mathf.Min(indexCount, Global.instanse._creditData.Length);
		}else{
			// Clamping makes every boss after the last table entry reuse it, e.g. with 10 entries
			// the 11th call still loads entry 10.
			indexCount = Mathf.Min(indexCount, Global.instanse._bossData.Count);
		}

		Boss _enemy = Instantiate (objEnemy) as Boss;
		Transform _transform = _enemy.transform;
		
		_transform.parent = _panelGame.gameObject.transform;
		_transform.localPosition = Vector3.zero;
		_transform.localRotation = Quaternion.identity;
		_transform.localScale = Vector3.one;

		string indexFormat = string.Format("{0:D3}", indexCount);
	
		// Boss stage: stats come from the monster entry at Global._bossAtkTmp, with HP from
		// Global. When that entry's _index is -1, its own boss mesh and "m" texture serve as the
		// base; otherwise the boss-table entry at _index supplies them.
		if (isAtkTmp) {
			BossData _bossData = new BossData();
			_bossData._startEnergy = Global._bossHPMax;
			_bossData._attackByDamageRatio = Global.instanse._monsterData [Global._bossAtkTmp]._attackByDamageRatio;
			_bossData._attackIce = Global.instanse._monsterData [Global._bossAtkTmp]._attackIce;
			_bossData._attackStone = Global.instanse._monsterData [Global._bossAtkTmp]._attackStone;
			_enemy.data = _bossData;

			if (Global.instanse._monsterData [Global._bossAtkTmp]._index == -1){
				_enemy._meshBossBase = Global.instanse._bossData [Global._bossAtkTmp]._meshBoss;
			} else {
				_enemy._meshBossBase = Global.instanse._bossData [Global.instanse._monsterData [Global._bossAtkTmp]._index]._mesh;
			}
			_enemy._meshBossM = Global.instanse._bossData [Global._bossAtkTmp]._meshBoss;
			_enemy._textureBossM = Resources.Load ("Texture/Boss/m" + string.Format("{0:D3}", (Global._bossAtkTmp + 1))) as Texture;

			if (Global.instanse._monsterData [Global._bossAtkTmp]._index == -1){
				_enemy._textureBossBase = Resources.Load ("Texture/Boss/m" + string.Format("{0:D3}", (Global._bossAtkTmp + 1))) as Texture;
			} else {
				_enemy._textureBossBase = Resources.Load ("Texture/Boss/" + string.Format("{0:D3}", (Global.instanse._monsterData [Global._bossAtkTmp]._index + 1))) as Texture;
			}

			_enemy._model.renderer.material.mainTexture = _enemy._textureBossBase;
			_enemy._model.GetComponent<MeshFilter>().mesh = _enemy._meshBossBase;

			_enemy._energy = Global._bossHP;
		} else {
			// Regular and credit bosses read entry indexCount-1 and a texture named by the 3-digit
			// index, e.g. index 7 loads "Texture/Boss/007", or "c007" in the credit game.
			BossData _bossData = Global.instanse._bossData [indexCount - 1];
			if(Global.craditGame){
				_bossData = Global.instanse._creditData [indexCount - 1];
				indexFormat = "c" + indexFormat;
			}
			_enemy.data = _bossData;

			_enemy._model.GetComponent<MeshFilter>().mesh = _bossData._mesh;
			_enemy._model.renderer.material.mainTexture = Resources.Load ("Texture/Boss/" + indexFormat) as Texture;

			_enemy._energy = _enemy.data._startEnergy;
		}

		_enemy._attackStone = _enemy.data._attackStone;
		_enemy._attackIce = _enemy.data._attackIce;

		// Each boss already in the list pushes the new one 130 right, 15 up and 30 deeper: the
		// first spawns at (150,702,368) and a second at (280,717,398).
		_enemy._transform.localPosition = new Vector3 (150 + 130 * _targetEnemy.Count, 702 + 15 * _targetEnemy.Count, 368 + 30 * _targetEnemy.Count);
		_enemy._frontPos = _targetEnemy.Count;

		_targetEnemy.Add (_enemy);
		_enemy.OnAppear ();

		if(Global.craditGame){
			_enemy._audioDamage = Resources.Load ("Audio/credit/p" + indexCount) as AudioClip;
		}
	}

	public void CallFirstBoss () {
		MakeBoss ();
	}

}
