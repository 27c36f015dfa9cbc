/*
 * Friend row in the gem-gift list. It loads the friend's photo and hides itself after staying
 * outside y -2..2 for over 0.5 s, in the same way as the other friend rows. On press it stores the
 * friend as the static gift target of PopupJewelryShop and then buys item _buyNo.
 */
using UnityEngine;
using System.Collections;

public class GiftGemItem : MonoBehaviour {

	public UITexture _photo;
	public UISysFontLabel _nickName;
	[System.NonSerialized]
	public string _url;
	[System.NonSerialized]
	public UserProfile _user;
	public UIButtonPoko	 _button;
	Texture _photoTexture;

	public UISprite _btnBackground;
	[System.NonSerialized]
	public int _buyNo;
	[System.NonSerialized]
	public int _buyGemCount;

	// Use this for initialization
	void Awake ()
	{
		if (Global.systemLanguage == SystemLanguage.Japanese )
		{
			_btnBackground.spriteName = "btnGift_j";
			_btnBackground.MakePixelPerfect();
		}
	}
	
	IEnumerator Start () {
		
		IEnumerator e = DataManager.WWW_LoadImage(_url);
		while (e.MoveNext()) {
			yield return e.Current;
		}
		if (e.Current != null) {
			_photoTexture = e.Current as Texture;
			
			_photo.material = null;
			_photo.mainTexture = _photoTexture as Texture2D;
			_photo.color = Color.white;
		}
	}

	/// <summary>
	/// Seconds spent continuously outside the visible band; reset to 0 on return.
	/// </summary>
	float hideTimer;
	// Update is called once per frame
	void Update ()
	{
		if( transform.position.y > 2.0f)
		{
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f)
			{
				if( PopupGiftGem.instance._itemHideSet.Add(gameObject) )
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
		else if( transform.position.y < -2.0f)
		{
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f)
			{
				if( PopupGiftGem.instance._itemHideSet.Add(gameObject) )
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
		else
		{
			hideTimer = 0.0f;
		}
	}
	
	void OnDestroy()
	{
		if (_photoTexture != null) {
			Destroy(_photoTexture);
		}
	}

	PopupMessage _popup;

	void BtnGift()
	{
		// Target member number and mid are set before BtnBuy so they are already in place when it
		// runs.
		PopupJewelryShop._giftFriendsNo = _user._memberNo;
		PopupJewelryShop._giftFriendsMid = _user._mid;
		PopupJewelryShop.instance.BtnBuy(_buyNo);
	}
}
