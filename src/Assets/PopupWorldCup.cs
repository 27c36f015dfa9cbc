/*
 * Builds the collection-event popup. On Start it shows the event ball icon, the localized title
 * and description, and the player's current ball count. It then spawns ten reward items from the
 * _item template under _grid, each filled from the matching entry of
 * Global.instanse._collectionEventpry. Items the player has already reached get a highlighted
 * background. BtnClose tears the popup down through PopupBase.
 */
using UnityEngine;

public class PopupWorldCup : PopupBase
{
	public UITexture _titleBg;
	public UILabel _title;
	public GameObject _item;
	public UISysFontLabel _descriptionInfo;
	public UILabel _ballCount;
	public GameObject _grid;
	public UITexture _texture;
	/// <summary>
	/// Set in Awake so other code can reach the live popup; each new instance overwrites it.
	/// </summary>
	static public PopupWorldCup _instance = null;
	Vector3 pos = new Vector3(-227, -155, 0);

	void Awake()
	{
		_instance = this;
	}
	void Start ()
	{
		_texture.material = null;
		_texture.mainTexture = Global._blockBallImageSmall;
		_texture.MakePixelPerfect();
		_texture.gameObject.transform.localScale = Vector2.one * 30f;
		_descriptionInfo.Text = Global.instanse.GetString(EString.eDescription_Event);
		_ballCount.text = Global._cEventCount.ToString();
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "コレクションイベント";
		}
		else
		{
			_title.text = "COLLECTION EVENT";
		}
		_titleBg.mainTexture = Global._collectionEventBgImage;
		_title.MakePixelPerfect();

		// Reads entries 0 to 9 of _collectionEventpry, so that array needs at least ten entries.
		// Items sit in two rows of five, 110 apart, the second row 125 lower; for example i = 7
		// lands at (-227 + 2*110, -155 - 125) = (-7, -280).
		for(int i = 0; i < 10; ++i)
		{
			GameObject item = NGUITools.AddChild(_grid.gameObject, _item);
			CEventItem component = item.GetComponent<CEventItem>();

			if(i < 5)
			{
				item.transform.localPosition = pos;
				item.transform.localPosition += new Vector3(i * 110f, 0, 0);
			}
			else
			{
				item.transform.localPosition = pos;
				item.transform.localPosition += new Vector3((i - 5) * 110f, -125f, 0);
			}
		
			component._itemTex.mainTexture = Resources.Load("Texture/EventDream/" + Global.instanse._collectionEventpry[i].ceventrewardtype) as Texture;
			component._bg.spriteName = "itemSelectBg";
			component._count = Global.instanse._collectionEventpry[i].ceventrewarevalues;
			component._ballPrice = Global.instanse._collectionEventpry[i].ceventendpoint;
		
			// An item counts as reached when its ball price is at or below the current event ball
			// count.
			if(component._ballPrice <= Global._cEventCount)
			{
				component._bg.spriteName = "itemSelectBg_";
			}
		    
		}
		PopupBaseStart(false);
	}
	
	
	
	void Update () {
	
	}
	
	void BtnClose()
	{
		PopupBaseDestroy(false);
	}

}
