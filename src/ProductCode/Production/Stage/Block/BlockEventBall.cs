using UnityEngine;

/// <summary>
/// Holds the texture and cached transform. Block sets its image and size.
/// </summary>
public class BlockEventBall : MonoBehaviour
{
	public UITexture _texture = null;
	
	[System.NonSerialized]
	public Transform _transform;
	// Use this for initialization
	void Awake()
	{
		_transform = transform;
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
