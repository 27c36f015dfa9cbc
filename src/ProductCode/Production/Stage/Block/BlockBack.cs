/*
 * Glow sprite behind a selected block; Block.ActionSelected creates and parents it, and Start sets
 * its name, pixel-perfect size enlarged 10% and position.
 */
using UnityEngine;

public class BlockBack : MonoBehaviour 
{
	[System.NonSerialized]
	public Transform _transform;
	public UISprite _sprite;
	
	[System.NonSerialized]
	public Block _block;
	
	[System.NonSerialized]
	public Vector3 _basePos;
	Vector3 _offsetPos = Vector3.zero;
	
	string _spriteName = "blockB";
	
	void Awake()
	{
		_transform = transform;
	}
	
	// Use this for initialization
	void Start () {
		SetSpriteByIndex();
		
		_sprite.spriteName = _spriteName + "G";
		_sprite.MakePixelPerfect();
		_sprite.cachedTransform.localScale *= 1.1f;
		
		_transform.localPosition = _basePos + _offsetPos;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void SetSpriteByIndex() {
		
		// Appends once, so Start ends with blockB6G.
		_spriteName += "6";
		
		
	}
}
