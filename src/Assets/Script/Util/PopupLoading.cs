/*
 * Loading overlay: it puts its two collider objects on the Menu and Default layers, moves itself
 * to world z -2, and each frame shows "LOADING" followed by zero to three dots.
 */
using UnityEngine;

public class PopupLoading : MonoBehaviour {

    public TweenColor _rabbitColor;
    public TweenColor _blockColor;
    public TweenColor _sphereColor;
    public TweenColor _boxColor;
    public TweenColor _textColor;

    public GameObject colliderDefault;      // Default colider
    public GameObject colliderMenu;         // Menu colider

    public UILabel			_text;
	
	void Start () {

        colliderMenu.layer = LayerMask.NameToLayer("Menu");
        colliderDefault.layer = LayerMask.NameToLayer("Default");

		transform.position = Vector3.back * 2f;
	}
	

    void Update () {
	    string message = "LOADING";

        // PingPong at five times the clock runs from 0 to 3 and back, and rounding yields whole
        // dot counts. For example, time 0.4 gives 2.0, which shows two dots.
        int count = Mathf.RoundToInt( Mathf.PingPong(Time.time * 5f, 3f) );
        for( int i = 0; i < count; ++i )
        {
            message += ".";
        }

        _text.text = message;
	}
}
