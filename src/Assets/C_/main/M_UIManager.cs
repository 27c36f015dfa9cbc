/*
 * Drives the main menu scene. Awake publishes the instance in the static _instance field, and
 * OnDestroy clears it. Start hides the top UI, polls until the DataManager reports its info
 * loaded, and then plays the BGM if sound is enabled. Button handlers open TopUIManager windows.
 * BtnStart waits for the same data flag before it opens the item shop.
 */
using UnityEngine;
using System.Collections;

public class M_UIManager : MonoBehaviour
{

	public static M_UIManager _instance = null;
	public UIRoot _root;
	[System.NonSerialized]
	public bool _isRankViewRotation = false;
	
	// Use this for initialization
	void Awake ()
	{
		_instance = this;
	}
	
	void OnDestroy ()
	{
		_instance = null;
	}

	IEnumerator Start ()
	{
		TopUIManager.instance.ShowAll (false);
		while (true) {
			if (DataManager._instance._isDataManagerInfoLoaded)
				break;
			yield return
			null;
		}
		if (Global.instanse._soundBgm)
			audio.Play();
		
		yield return null;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	//オプション画面
	void BtnOption ()
	{
		TopUIManager.instance.OpenOptionWindow ();
	}
	
	void BtnPowerUp ()
	{
	}
	
	void BtnCloverShop ()
	{
		TopUIManager.instance.OpenCloverShopWindow ();
	}
	
	void BtnClose ()
	{
		_isRankViewRotation = true;
	}
	
	//ページ遷移
	void BtnStart ()
	{
		StartCoroutine ("StartClick");
	}
	
	//ステージ開始（ロビーと同じくアイテムショップから）
	IEnumerator StartClick ()
	{
		while (!DataManager._instance._isDataManagerInfoLoaded)
			yield return null;
		// The start is dropped when any popup is open, which sDepthCount shows as nonzero.
		if (PopupBase.sDepthCount != 0)
			yield break;
		Global._isBossStage = false;
		TopUIManager.instance.OpenItemShopWindow ();
	}
}
