using UnityEngine;
using System.Collections;

// The "TIME UP" (or "BONUS TIME") sign at the end of a stage (TopUIManager.OpenPopupTimesUp):
// it stays a moment, then goes, and popupEnd tells GameManager it is over.
public class TimesUp : MonoBehaviour
{
	public static bool popupEnd = false;
	[System.NonSerialized]
	public bool showBonusTime = false;
	public UILabel _text;

	void Awake()
	{
		popupEnd = false;
	}

	IEnumerator Start()
	{
		_text.text = showBonusTime ? "BONUS TIME" : "TIME UP";
		yield return new WaitForSeconds(2f);
		popupEnd = true;
		Destroy(gameObject);
	}
}
