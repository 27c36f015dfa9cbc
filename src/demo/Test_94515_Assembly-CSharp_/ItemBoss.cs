/*
 * Boss icon in the result window that slides the window's drag panel in step with its rotation
 * tween and, when it carries a score, shows a floating score label. Update shifts the panel by the
 * change in tween factor times _move; e.g. factor 0.2 to 0.5 with _move 100 moves it 30 left.
 * ShowScore runs 0.4 s after the rotation delay, adds the score to the window and spawns a label
 * that rises 60 units.
 */
using UnityEngine;

public class ItemBoss : MonoBehaviour
{
	public UITexture			_spriteBoss;
	public UISprite				_spriteNew;
	public TweenRotation		_tweenRot;
	public TweenPosition		_tweenPos;

	[System.NonSerialized]
	public PopupResult			_window;

	[System.NonSerialized]
	public float 				_move;

	[System.NonSerialized]
	public int					_score;

	private float				mFactor = 0f;
	
	// Use this for initialization
	void Start ()
	{
		if( _score > 0 )
		{			
			Invoke( "ShowScore", _tweenRot.delay + 0.4f );
		}
	}
		
	// Update is called once per frame
	void Update ()
	{
		float deltaFactor = _tweenRot.mFactor - mFactor;
		mFactor = _tweenRot.mFactor;
		if( deltaFactor != 0 )
		{
			_window._dragPanel.MoveRelative( Vector3.left * deltaFactor * _move );
		}
	}

	void ShowScore()
	{
		_window.AddScore(_score);
		
		GameObject prefab = Resources.Load("Prefab/ScoreText") as GameObject;
		GameObject text = NGUITools.AddChild( _window.gameObject, prefab );
		
		text.transform.localScale = Vector3.one * 60.0f;
		
		text.GetComponent<UILabel>().text = _score.ToString();
		
		TweenPosition tweenPos = text.GetComponent<TweenPosition>();
		tweenPos.delay = 0.0f;
		// Sums the local positions of this object, its parent and its grandparent, then offsets
		// the label up 40 and -30 on z.
		tweenPos.from = transform.parent.parent.localPosition + transform.parent.localPosition + transform.localPosition + new Vector3( 0.0f, 40.0f, -30.0f );
		tweenPos.to = tweenPos.from + Vector3.up * 60.0f;
		
		TweenColor tweenCol = text.GetComponent<TweenColor>();
		tweenCol.delay = 0.0f;
	}
}
