/*
 * Pops a center effect: it scales to 350 with a bounce over 0.5 s, fades over 0.3 s, and then
 * destroys itself a second later.
 */
using UnityEngine;
using System.Collections;

public class ComboFeverCenterEffect : MonoBehaviour
{
	public Texture grade2;
	public Texture grade3;

	public UITexture	texture;

	// Use this for initialization
	IEnumerator Start ()
	{
		iTween.ScaleTo( gameObject, iTween.Hash("x", 350, "y", 350, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce) );
		yield return new WaitForSeconds(0.5f);

		TweenAlpha.Begin(gameObject,0.3f,0f);
		yield return new WaitForSeconds(1.0f);

		Destroy (gameObject);
		yield return null;
	}

	/// <summary>
	/// Grades other than 2 or 3 keep whatever texture is already assigned.
	/// </summary>
	public void init(int grade)
	{
		if( grade == 2)
		{
			texture.mainTexture = grade2;
		}
		else if( grade == 3)
		{
			texture.mainTexture = grade3;
		}
	}
}
