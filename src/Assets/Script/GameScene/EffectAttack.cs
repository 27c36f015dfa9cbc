/*
 * Pooled projectile that flies from a start point to the first enemy in EnemyManager's target
 * list, then applies damage and score there. Play starts a scale tween from zero and a position
 * tween whose length grows with distance, and Update re-aims that tween at the moving target every
 * frame. When the position tween finishes it calls OnEnd, which deals the hit and then hands the
 * object back to its pool through End. Star mode skips the particle trail and curves the flight
 * sideways; EffectAttackBase holds the per-shot data the caller fills in before Play.
 */
using UnityEngine;

public class EffectAttack : EffectAttackBase {
	[System.NonSerialized]
	public CGameObjectPool<EffectAttack> pool = null;
	private bool isPlay = false;
	public TweenPosition _tweenPos;
	public AudioClip _audioEnd = null;
	public UITexture sprite;
	public UITexture spriteBall;
	private bool audioFlyPlay;
	public TweenScale tweenScale;
	public Vector3 _size = Vector3.one;
	float _timerSpeed = 300;


	void Start () {
		if (! starMode) {
			particleSystem.Stop ();
			particleSystem.loop = false;
		}
	}

	/// <summary>
	/// Shared by every instance, so the end sound plays at most once per 0.05 s however many
	/// projectiles land together.
	/// </summary>
	static float audioTimer = 0;

	void OnEnd () {
		if (_audioEnd != null && Time.time - audioTimer > 0.05f) {
			audioTimer = Time.time;
			Global.AudioPlay (_audioEnd);
		}

		// In star mode only the shot with starIndex 0 spawns the hit particle, so a volley of star
		// shots makes one burst.
		if (starMode && starIndex > 0) {
		} else {
			GameObject Start_obj = Instantiate (EnemyManager.instanse._objEffectDamage0, _transform.position + Vector3.forward * -0.2f, Quaternion.identity) as GameObject;
			Start_obj.GetComponent<ParticleSystem>().Play();
		}

		if (EnemyManager.instanse._targetEnemy.Count > 0) {
			if (EnemyManager.instanse._poisoned) {
				// Raises _damage itself, so the score below uses the boosted value; e.g. damage
				// 100 with a ratio of 0.5 becomes 150.
				_damage += _damage * Global.damageRatioByPoisoned;
			}

			float score = _damage * Global._blockAttackScore;
			Global._debugBlockAttackScore += (int)score;
			Global._score += (int)score;
			EnemyManager.instanse._targetEnemy [0].OnDamage (_damage, score);
		}

		sprite.enabled = false;

		if (! starMode) {
			particleSystem.Stop ();
			particleSystem.loop = false;
			// The half-second wait before pooling lets the stopped particle trail fade out on
			// screen.
			Invoke ("End", 0.5f);
		} else {
			End ();
		}
	}


	void Update () {
		if (! isPlay) {
			return;
		}
		_tweenPos.cachedTransform.localRotation = Quaternion.Euler (new Vector3 (30, 0, Time.time * _timerSpeed));

		if (EnemyManager.instanse._targetEnemy.Count > 0) {
			EnemyManager.instanse._targetEnemy [0].GetTargetPos (ref _tweenPos.to);
			if (starMode) {
				if (starIndex == 1) {
					// The sideways bend follows sin(factor·π): zero at both ends and the full 450
					// at mid-flight, so shot 1 and the other star shots arc to opposite sides.
					_tweenPos.to += Vector3.right * Mathf.Sin (_tweenPos.mFactor * Mathf.PI) * -450;
				} else {
					_tweenPos.to += Vector3.right * Mathf.Sin (_tweenPos.mFactor * Mathf.PI) * 450;
				}
			}
		}

		if (audioFlyPlay && _tweenPos.mFactor > 0.4f) {
			audioFlyPlay = false;
			Global.AudioPlay (BlockManager.instanse.audio_ItemStar);
		}
	}

	public void Play () {
			_allCount ++;
		sprite.enabled = true;
		if (! starMode) {
			sprite.mainTexture = BlockManager.instanse.textureThrow;
		}
		_transform.localScale = Vector3.one * 70;
		tweenScale.to = _transform.localScale;
		_transform.localScale = Vector3.zero;
		tweenScale.Play (true);

		_tweenPos.from = _startPos;
		if (EnemyManager.instanse._targetEnemy.Count > 0) {
			EnemyManager.instanse._targetEnemy [0].GetTargetPos (ref _tweenPos.to);
		}

		if (starMode) {
			// Duration scales with distance, e.g. 500 units gives 0.5 s here and about 0.47 s in
			// star mode.
			_tweenPos.duration = (_tweenPos.from - _tweenPos.to).magnitude * 0.00093f;
		} else {
			_tweenPos.duration = (_tweenPos.from - _tweenPos.to).magnitude * 0.001f;
		}
		_tweenPos.eventReceiver = gameObject;
		_tweenPos.callWhenFinished = "OnEnd";
		_tweenPos.Reset ();
		_tweenPos.delay = 0.3f + _delayStar * 2;
		_tweenPos.Play (true);

		_timerSpeed = Random.Range (450f, 500f);

		if (starMode && starIndex == 0) {
			audioFlyPlay = true;
		}
		if (! starMode) {
			particleSystem.Play ();
			particleSystem.loop = true;
		}

		isPlay = true;
		gameObject.SetActive (true);
	}

	public void End () {
			_allCount --;
		isPlay = false;
		pool.push(this);
		gameObject.SetActive (false);
	}
}
public abstract class EffectAttackBase : MonoBehaviour {
	[System.NonSerialized]
	public Transform _transform;
	[System.NonSerialized]
	public Vector3 _startPos;
	[System.NonSerialized]
	public float _damage;

	[System.NonSerialized]
	public bool starMode;
	[System.NonSerialized]
	public float _delayStar;
	[System.NonSerialized]
	public int starIndex;

	public static int _allCount = 0;

	void Awake () {
		_transform = transform;
	}

	void Start () {
	}


	void OnDestroy () {
	}
}
