/*
 * BtnOk starts callNotice, which walks DataManager notices in order. It skips a notice whose count
 * field for the current language is below 1. It also filters by player level and shows only
 * notices whose start and end times strictly enclose the current time. Each notice shown opens a
 * PopupNotice, and the walk waits until PopupNotice.instance is null, so notices appear one at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessageDesItem : MonoBehaviour
{
	public UISysFontLabel _lblDescription;
	public UISprite _btnImg;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void BtnOk ()
	{
		StartCoroutine (callNotice ());
	}
	
	IEnumerator callNotice ()
	{
		List<XML_NoticeItem> present_List = new List<XML_NoticeItem> ();
		foreach (XML_Notice notice in DataManager._instance.notice) {
			if (Global.currLang == CurrLang.eJapan) {
				if (notice.co_ja < 1)
					continue;
			} else if (Global.currLang == CurrLang.eTaiwan) {
				if (notice.co_ta < 1)
					continue;
			} else if (Global.currLang == CurrLang.eThailand) {
				if (notice.co_th < 1)
					continue;
			} else if (Global.currLang == CurrLang.eIndonesian) {
				if (notice.co_in < 1)
					continue;
			} else {
				if (notice.co_en < 1)
					continue;
			}
			
			// Players at level 3 or above skip the notice with id "notice0527_e". Lower levels
			// skip every notice that carries items.
			if (Global._level >= 3) {
				if (notice.id == "notice0527_e")
					continue;
			}
			else {
				if (notice.item != null && notice.item.Count > 0)
					continue;
			}
			if ( Global.GetTime() > notice.startTime && Global.GetTime() < notice.endTime) {
				if (notice.item != null && notice.item.Count > 0) {
					foreach (XML_NoticeItem item in notice.item) {
						// An item is collected while the current time lies in [item.time,
						// item.time + 86400).
						if (item.time <= Global.GetTime() && item.time + 86400 > Global.GetTime()) {
							present_List.Add (item);
						}
					}
				}
				PopupNotice popup = TopUIManager.instance.OpenPopupNotice ();
				popup._notice = notice;
				while (true) {
					if (PopupNotice.instance == null)
						break;
					yield return null;
				}
			}
		}
	}
}
