/*
 * Short-lived beam from a boss to a block. Start fixes both end points once, draws a two-point
 * LineRenderer between them and schedules its own destruction after 0.5 s. For the thunderbolt
 * type, Update pulls the beam's start toward the block and scrolls its texture at random, while
 * the two end balls flicker by flipping their texture offset. If it is destroyed during play, it
 * may open a one-time help popup about ice or stone attacks and pause the game.
 */
using UnityEngine;

public class EffectEnemyAttack : MonoBehaviour {
	public EffectEnemyAttackType _type = EffectEnemyAttackType.eThunderbolt;

	[System.NonSerialized]
	public Block _targetBlock;
	[System.NonSerialized]
	public Boss _startEnemy = null;

	public GameObject _ballStart;
	public GameObject _ballEnd;

	private LineRenderer _lineRenderer;
	private Material _material;

	Vector3 startPos;
	Vector3 endPos;

	public bool checkHelpIce = false;
	public bool checkHelpStone = false;
	public static bool check_checkHelpIce = false;
	public static bool check_checkHelpStone = false;

	void Start () {
		_lineRenderer = GetComponent<LineRenderer> ();
		_material = renderer.material;

		// The start point sits 20% of the boss collider's width to the left and 40% of its height
		// above the boss's position.
		Vector3 offset = new Vector3(_startEnemy._rigidbody.collider.bounds.size.x * -0.2f, _startEnemy._rigidbody.collider.bounds.size.y * 0.4f, 0);
		startPos = _startEnemy._transform.position + offset;
		endPos = _targetBlock._transform.position;
		
		_lineRenderer.SetPosition (0, startPos);
		_lineRenderer.SetPosition (1, endPos);

		Vector3 diff = startPos - endPos;
		float dist = diff.sqrMagnitude;

		if (_type == EffectEnemyAttackType.eThunderbolt) {
			// Uses squared distance, so tiling grows quadratically: a length of 4 gives 16/8 = 2
			// repeats.
			_material.mainTextureScale = new Vector2 (dist / 8, 1);
		}
		if (_ballStart) {
			_ballStart.renderer.material.renderQueue = Global._renderQueueEffect + 1;
			_ballStart.transform.position = startPos;
			diff.z = 0;
			// Depth is dropped so the ball turns only in the screen plane to face along the beam.
			_ballStart.transform.rotation = Quaternion.FromToRotation (Vector3.up, diff.normalized);
		}
		_ballEnd.renderer.material.renderQueue = Global._renderQueueEffect + 1;
		_ballEnd.transform.position = endPos;
		Destroy (gameObject, 0.5f);
	}

	void OnDestroy () {
		if (GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay) {
			if (checkHelpIce) {
				// The static flag stops later instances from checking again, and the PlayerPrefs
				// key keeps the popup from showing in a later session; ice is checked before
				// stone.
				if (! check_checkHelpIce) {
					check_checkHelpIce = true;
					if (! PlayerPrefs.HasKey ("checkHelpIce")) {
						PlayerPrefs.SetInt ("checkHelpIce", 1);
						PopupHelp _PopupHelp = TopUIManager.instance.OpenPopupHelp ().GetComponent<PopupHelp>();
						_PopupHelp._textData = EString.eHelp_Ice;
						_PopupHelp._imageData = "Texture/helpIceDes";
						GameManager.instanse.GamePause ();
					}
				}
			} else if (checkHelpStone) {
				if (! check_checkHelpStone) {
					check_checkHelpStone = true;
					if (! PlayerPrefs.HasKey ("checkHelpStone")) {
						PlayerPrefs.SetInt ("checkHelpStone", 1);
						PopupHelp _PopupHelp = TopUIManager.instance.OpenPopupHelp ().GetComponent<PopupHelp>();
						_PopupHelp._textData = EString.eHelp_Stone;
						_PopupHelp._imageData = "Texture/helpStoneDes";
						GameManager.instanse.GamePause ();
					}
				}
			}
		}
	}
	
	float _timer = 1.0f;
	float _offsetTimer;
	bool _offsetSwitch;
	void Update () {
		if (_type == EffectEnemyAttackType.eThunderbolt) {
			_timer -= Global._deltaTimeNoScale * 2;
			// _timer falls from 1 at 2 per unscaled second, so the start point reaches the block
			// in 0.5 s; Lerp clamps t below 0, so the point then stays on the block.
			_lineRenderer.SetPosition (0, Vector3.Lerp (endPos, startPos, _timer));
		}

		_offsetTimer -= Global._deltaTime;
		if (_offsetTimer < 0) {
			_offsetTimer = 0.05f;
			if (_type == EffectEnemyAttackType.eThunderbolt) {
				_material.mainTextureOffset = Vector2.right * Random.value;
			}

			_offsetSwitch = ! _offsetSwitch;
			if (_offsetSwitch) {
				if (_ballStart) {
					_ballStart.renderer.material.mainTextureOffset = new Vector2 (0.5f, 0);
				}
				_ballEnd.renderer.material.mainTextureOffset = new Vector2 (0.5f, 0);
                }
                else
                {
                    if (_ballStart) {
                        _ballStart.renderer.material.mainTextureOffset = Vector2.zero;
                    }
                    _ballEnd.renderer.material.mainTextureOffset = Vector2.zero;
                }
        }

	}
}
