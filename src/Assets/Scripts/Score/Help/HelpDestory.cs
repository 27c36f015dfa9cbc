/*
 * Tears down a helper object. CallDestory sends the named message to an optional receiver, spawns
 * an optional prefab under the UI panel at this object's local position, then destroys this
 * object.
 */
using UnityEngine;

public class HelpDestory : MonoBehaviour
{
	public GameObject _objMake;
	
	[System.NonSerialized]
	public GameObject eventReceiver = null;
	[System.NonSerialized]
	public string callWhenFinished = null;
	

	void Start()
	{
	}
	
	
	void CallDestory()
	{
		if(eventReceiver != null && string.IsNullOrEmpty(callWhenFinished) == false )
		{
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		
		if(_objMake != null)
		{
			GameObject target = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objMake);
			target.transform.localPosition = transform.localPosition;
		}
		
		Destroy(gameObject);
	}
}
