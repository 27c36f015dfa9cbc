using UnityEngine;

// One reward of the collection event (PopupWorldCup): its picture, count and the balls it needs.
public class CEventItem : MonoBehaviour
{
	public UITexture _itemTex;
	public UISprite _bg;
	public UILabel _lblCount;
	public UILabel _lblBallPrice;

	[System.NonSerialized]
	public int _count;
	[System.NonSerialized]
	public int _ballPrice;

	void Start()
	{
		_lblCount.text = _count.ToString();
		_lblBallPrice.text = _ballPrice.ToString();
	}
}
