/*
 * Runs a cherry pickup from spawn to reward. Awake caches components and raises a shared live
 * count that OnDestroy lowers. Start sizes the scale tween and, for cherries dropped by an animal,
 * tweens them in from _fromPos. OnPang reparents the cherry to the block panel and tweens it to
 * the cherry icon. OnReach then adds the big or normal reward to the global total and destroys the
 * cherry.
 */
using UnityEngine;

public class ItemCherry : MonoBehaviour 
{
	/// <summary>
	/// Static, so it counts every live cherry across all instances.
	/// </summary>
	public static int _cherryCount = 0;
	
	[System.NonSerialized]
	public Transform _transform;
	
	UISprite _sprite;
	bool _getItem;
	
	[System.NonSerialized]
	public bool _byAnimal = false;
	
	[System.NonSerialized]
	public bool _bigCherry = false;
	
	[System.NonSerialized]
	public TweenPosition _twPosition;
		
	[System.NonSerialized]
	public Vector3 _fromPos = Vector3.zero;

	
	void Awake()
	{
		_transform = transform;
		_sprite = GetComponent<UISprite>();	
		
		_twPosition = GetComponent<TweenPosition>();
		
		_cherryCount++;
	}
	
	
	public void OnRemove()
	{
		Destroy(gameObject);
	}
	
	void OnDestroy()
	{
		_cherryCount--;
	}
	
	
	public void OnPang ()
	{
		_transform.parent = BlockManager.instanse._panelBlock.transform;
	

		// Jumps to the icon's world position only to read the matching local position under the
		// new parent, then restores the start point before the tween plays.
		_twPosition.from = _transform.localPosition;
		_transform.position = UIManager.instanse._uiCherryIcon.transform.position;
		_twPosition.to = _transform.localPosition;
		_transform.localPosition = _twPosition.from;
		_twPosition.callWhenFinished = "OnReach";
		_twPosition.Reset();
		_twPosition.Play(true);
		_sprite.color = Color.white;
	}
	
	
	void OnReach ()
	{
		if(_bigCherry){
			Global._cherryCount += Global._getBlueberryCount;
		}else {
			Global._cherryCount += Global._getCherryCount;
		}
		Destroy(gameObject);
	}
	
		
	void Start()
	{
	
		if(_bigCherry){
			_sprite.spriteName = "cherryBig";
			GetComponent<TweenScale>().to  = new Vector3(50f, 50f, 1f)*0.9f;
		}else{
			GetComponent<TweenScale>().to  = new Vector3(43f, 37f, 1f)*0.8f;
		}
		
		
		if(_byAnimal == true){
			_twPosition.callWhenFinished = null;
			_twPosition.from = _fromPos;
			_twPosition.to = Vector3.back;
			_twPosition.Reset();
			_twPosition.Play(true);
		}
	}	
}
