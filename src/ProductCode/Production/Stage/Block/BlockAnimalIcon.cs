using UnityEngine;

public class BlockAnimalIcon : MonoBehaviour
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
		// Sways ±8 degrees, with one cycle about every 0.63 s.
		_transform.rotation = Quaternion.Euler( 0, 0, Mathf.Sin( Time.time * 10.0f ) * 8 );
	}
}
