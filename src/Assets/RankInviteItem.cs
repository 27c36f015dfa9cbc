/*
 * Shows the invite prompt text. On a press it plays the button sound and opens the invite window,
 * or the login window instead when the player is logged in as a guest.
 */
using UnityEngine;

public class RankInviteItem : MonoBehaviour {
	public UISysFontLabel _lblContents;
	void Start () {
		_lblContents.Text = Global.instanse.GetString(EString.eInvite_Comment);
	}
	void BtnInvite()
	{
		Global.AudioPlayButton();
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			TopUIManager.instance.OpenInviteWindow();
		}
	}
}
