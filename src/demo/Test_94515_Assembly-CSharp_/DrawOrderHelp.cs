/*
 * Zeroes its scale at start, then each frame copies the parent's local position with y negated and
 * z set to 100.
 */
using UnityEngine;

public class DrawOrderHelp : MonoBehaviour {

	private Transform _transform;

	void Start ()
	{
		_transform = transform;
		
		_transform.localScale = Vector3.zero;
	}

	void Update ()
	{
		var position = _transform.parent.localPosition;
		position.z = 100;
		position.y = -position.y;
		_transform.localPosition = position;
	}
}
