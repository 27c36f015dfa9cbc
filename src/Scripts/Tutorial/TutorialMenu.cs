using UnityEngine;
using System.Collections;

// The lobby's menu tutorial (TopUIManager.OpenPopupTutorialMenu): tells the pending lesson (item spin, item shop,
// block upgrade or animal summon) in message boxes, then marks it done. The animal lesson keeps its free summon
// until the player has looked at an animal's detail and closed it (_endSummons).
public class TutorialMenu : MonoBehaviour
{
	public static bool _tutorial = false;
	public static bool _endSummons = false;

	IEnumerator Start()
	{
		Global global = Global.instanse;
		_tutorial = true;
		if(global._tutorialSpinItem)
		{
			yield return StartCoroutine(Tell(EString.eToturialSpinItem01, 2));
			global._tutorialSpinItem = false;
		}
		else if(global._tutorialItemShop)
		{
			yield return StartCoroutine(Tell(EString.eToturialMenuItemShop01, 3));
			global._tutorialItemShop = false;
		}
		else if(global._tutorialBlockUpgrade)
		{
			yield return StartCoroutine(Tell(EString.eToturialMenuBlockUpgrade01, 3));
			global._tutorialBlockUpgrade = false;
		}
		else
		{
			yield return StartCoroutine(Tell(EString.eToturialMenuAnimalBuy01, 3));
			_endSummons = false;
			global._tutorialAnimalBuy_Use = true;
			while(!_endSummons)
				yield return null;
			global._tutorialAnimalBuy = false;
		}
		Destroy(gameObject);
	}

	IEnumerator Tell(EString in_first, int in_count)
	{
		for(int i = 0; i < in_count; i++)
		{
			TopUIManager.instance.OpenPopupMessage("TUTORIAL", Global.instanse.GetString(in_first + i), BoxType.eAllText_OK);
			while(PopupMessage.instance != null)
				yield return null;
		}
	}

	void OnDestroy()
	{
		_tutorial = false;
	}
}
