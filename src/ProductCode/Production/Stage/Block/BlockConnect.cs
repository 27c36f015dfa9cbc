/*
 * Stretches a connector between _blockA and _blockB: each frame it sits at their world midpoint,
 * turned so its up points from B to A. Both blocks must be set before Start.
 */
using UnityEngine;

public class BlockConnect : MonoBehaviour 
{
	[System.NonSerialized]
	public Block _blockA, _blockB;
	
	Transform _transform;
	
	void Awake()
	{
		_transform = transform;
	}
	
	// Use this for initialization
	void Start () {
		_transform.localScale = new Vector3( 39, 126, 1 ) * 1.1f;
		Reflesh();
	}
	
	// Update is called once per frame
	void Update () {
		Reflesh();
	}
	
	void Reflesh() {
		Vector3 dir = (_blockA._transform.localPosition - _blockB._transform.localPosition).normalized;
		_transform.position = (_blockA._transform.position + _blockB._transform.position) * 0.5f;
		_transform.localRotation = Quaternion.FromToRotation( Vector3.up, dir );
	}
}
