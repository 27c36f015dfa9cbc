/*
 * Short beam from an animal to a target block. Start fixes both ends, places the end balls and
 * destroys the object after 0.5 s, and Update animates it. Only the thunderbolt type shrinks
 * toward the block and scrolls its texture at random; every type flickers its balls every 0.05 s.
 */
using UnityEngine;

public class EffectPassiveSkill : MonoBehaviour {
	public EffectPassiveSkillType _type = EffectPassiveSkillType.eThunderbolt;
	
	[System.NonSerialized]
	public Block _targetBlock;
	[System.NonSerialized]
	public Animal _startObj = null;
	
	public GameObject _ballStart;
	public GameObject _ballEnd;
	
	private LineRenderer _lineRenderer;
	private Material _material;
	
	Vector3 startPos;
	Vector3 endPos;

	void Start () {
		_lineRenderer = GetComponent<LineRenderer> ();
		_material = renderer.material;
		
		startPos = _startObj._transform.position;
		endPos = _targetBlock._transform.position;
		
		_lineRenderer.SetPosition (0, startPos);
		_lineRenderer.SetPosition (1, endPos);
		
		Vector3 diff = startPos - endPos;
		float dist = diff.sqrMagnitude;
		
		if (_type == EffectPassiveSkillType.eThunderbolt) {
			// Tiling uses squared length, e.g. a beam 8 units long repeats 64/8 = 8 times.
			_material.mainTextureScale = new Vector2 (dist / 8, 1);
		}
		if (_ballStart) {
			_ballStart.renderer.material.renderQueue = Global._renderQueueEffect + 1;
			_ballStart.transform.position = startPos;
			diff.z = 0;
			_ballStart.transform.rotation = Quaternion.FromToRotation (Vector3.up, diff.normalized);
		}
		_ballEnd.renderer.material.renderQueue = Global._renderQueueEffect + 1;
		_ballEnd.transform.position = endPos;
		Destroy (gameObject, 0.5f);
	}

	float _timer = 1.0f;
	float _offsetTimer;
	bool _offsetSwitch;
	void Update () {
		if (_type == EffectPassiveSkillType.eThunderbolt) {
			_timer -= Global._deltaTimeNoScale * 2;
			// _timer reaches 0 after 0.5 unscaled seconds; Lerp clamps any further drop, keeping
			// the start point on the block.
			_lineRenderer.SetPosition (0, Vector3.Lerp (endPos, startPos, _timer));
		}
		
		_offsetTimer -= Global._deltaTime;
		if (_offsetTimer < 0) {
			_offsetTimer = 0.05f;
			
			if (_type == EffectPassiveSkillType.eThunderbolt) {
				_material.mainTextureOffset = Vector2.right * Random.value;
			}
			
			_offsetSwitch = ! _offsetSwitch;
			if (_offsetSwitch) {
				if (_ballStart) {
					_ballStart.renderer.material.mainTextureOffset = new Vector2 (0.5f, 0);
				}
				_ballEnd.renderer.material.mainTextureOffset = new Vector2 (0.5f, 0);
			} else {
				if (_ballStart) {
					_ballStart.renderer.material.mainTextureOffset = Vector2.zero;
				}
				_ballEnd.renderer.material.mainTextureOffset = Vector2.zero;
			}
		}
		
	}
}
