using UnityEngine;

// One reward of the collection event (PopupWorldCup): its picture, count and the balls it needs.
public class CEventItem : MonoBehaviour
{
	public UITexture _itemTex;
	public UISprite _bg;

	[System.NonSerialized]
	public int _count;
	[System.NonSerialized]
	public int _ballPrice;
}
