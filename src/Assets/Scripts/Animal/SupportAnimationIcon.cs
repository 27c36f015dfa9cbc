/*
 * Holds one ring icon's symbol and medal textures; AlphaChange enables each one's TweenColor so
 * both start their configured fade.
 */
using UnityEngine;

public class SupportAnimationIcon : MonoBehaviour {
	public UITexture _symbol;
    public UITexture _medal;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AlphaChange(){
    	TweenColor symbole = _symbol.GetComponent<TweenColor>();
        symbole.enabled = true;
        TweenColor medal = _medal.GetComponent<TweenColor>();
        medal.enabled = true;
    }
}
