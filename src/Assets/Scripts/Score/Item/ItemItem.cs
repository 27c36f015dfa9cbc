/*
 * Animates a time-bonus item. OnMake flies it in from a fixed local point to its placed position,
 * and Start plays the animal-drop tween from _fromPos. OnPang sends it to the swipe counter, where
 * OnReach may add game time and then refreshes the panel and destroys the item.
 */
using UnityEngine;

public class ItemItem : MonoBehaviour 
{
	[System.NonSerialized]
	public Transform _transform;
	
	UISprite _sprite;
	bool _getItem;
	
	[System.NonSerialized]
	public TweenPosition _twPosition;
	
	[System.NonSerialized]
	public bool _byAnimal = false;	
	
	[System.NonSerialized]
	public Vector3 _fromPos = Vector3.zero;
	
	void Awake()
	{
		_transform = transform;
		_sprite = GetComponent<UISprite>();
		_twPosition = GetComponent<TweenPosition>();
	}
	
	public void OnMake()
	{
		_twPosition.from = new Vector3( 150, 144, _transform.localPosition.z);
		_twPosition.duration = 0.4f;
		_twPosition.to = _transform.localPosition;
		_transform.localPosition = _twPosition.from;
		_twPosition.callWhenFinished = string.Empty;
		_twPosition.Reset();
		_twPosition.Play(true);		
	}
	
	public void OnPang ()
	{
		_transform.parent = BlockManager.instanse._panelBlock.transform;
		_twPosition.from = _transform.localPosition;
		_twPosition.duration = 0.50f;
		// Jumps to the counter's world position only to read its local equivalent, then restores
		// the start point.
		_transform.position = UIManager.instanse.SwipeCount.transform.position;
		_twPosition.to = _transform.localPosition;
		_transform.localPosition = _twPosition.from;
		_twPosition.callWhenFinished = "OnReach";
		_twPosition.Reset();
		_twPosition.Play(true);
	}
	
	
	void OnReach ()
	{
		// Adds two seconds only during play with more than 0.5 seconds left, so an item landing at
		// the very end does not extend the game.
		if( GameManager.instanse._state == GameState.ePlay && Global._leftGameTime > 0.5f )
		{
			Global._leftGameTime += 2f;
		}
		
		
		UIManager.instanse._uiPanel.Refresh();
		Destroy(gameObject);
	}
	
		
	void Start()
	{
		if(_byAnimal == true){
			_twPosition.callWhenFinished = null;
			_twPosition.from = _fromPos;
			_twPosition.to = Vector3.back;
			_twPosition.Reset();
			_twPosition.Play(true);
		}
	}	
}
