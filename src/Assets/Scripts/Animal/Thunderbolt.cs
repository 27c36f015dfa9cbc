/*
 * Flashes lightning at a random x, showing a random third of its texture each frame, and destroys
 * itself after 0.8 s of Global._deltaTime.
 */
using UnityEngine;

public class Thunderbolt : MonoBehaviour
{	
	void Start ()
	{
		transform.localPosition = new Vector3( 145 + Random.Range( -60f, 50f ), 623, 267 );
		transform.localScale = new Vector3( 178, 534, 1 );
	}
	
	float _timer;
	
	public UITexture _texture;
	
	void Update ()
	{		
		_timer += Global._deltaTime;
		
		float offsetX = Random.Range( 0, 3 ) * 0.33f;
		_texture.uvRect = new Rect( offsetX, 0, 0.33f, 1 );
		
		if( _timer > 0.8f )
		{
			Destroy( gameObject );
		}
	}
}
