/*
 * Draws a flickering beam between two blocks for half a second. Start picks a texture by the end
 * block's type, with type 1 mapping to texture 0. It pulls both line ends 0.15 units toward each
 * other and tiles the texture twice per unit of length. Update destroys the beam after 0.5 s of
 * unscaled time, shifts the texture offset every 0.05 s and randomly halves the alpha each frame.
 */
using UnityEngine;

public class Rainbow : MonoBehaviour 
{
	LineRenderer _lineRenderer;

	Material _material;
	
	
	[System.NonSerialized]
	public Block _blockStart;
	[System.NonSerialized]
	public Block _blockEnd;
	
	
	public Texture[] _texture;
	
	
	float _offsetTimer = 0;
	
		
	float _timer = 0;
	
	// Use this for initialization
	void Start () 
	{
		_lineRenderer = GetComponent<LineRenderer>();
		_material = renderer.material;
		
		_material.mainTexture = _texture[(int)(_blockEnd.Type)-1];
		
		
		Vector3 v = _blockStart._transform.position - _blockEnd._transform.position;
		v.z = 0;
		float dist = v.magnitude;
		v.Normalize();
		
		_lineRenderer.SetPosition(0, _blockStart._transform.position - v*0.15f);
		_lineRenderer.SetPosition(1, _blockEnd._transform.position + v*0.15f);
		
		_material.mainTextureScale = new Vector2(dist*2, 1);
	}
	
	
	void Update()
	{
			
			_timer+=Global._deltaTimeNoScale;
			if( _timer >= 0.5f )
			{
				Destroy(gameObject);
				return;
			}		
		
		_offsetTimer -= Global._deltaTimeNoScale;
		if( _offsetTimer < 0 )
		{
			_offsetTimer = 0.05f;
			_material.mainTextureOffset = Vector2.right * UnityEngine.Random.value;
		}
		
		float colorAlpha = 1;
		if(UnityEngine.Random.value > 0.5f)
		{
			colorAlpha = 0.5f;
		}
		
		_lineRenderer.SetColors(new Color(1,1,1,colorAlpha), new Color(1,1,1,colorAlpha) );
	}
	
	
}
