/*
 * Shows a loading screen that survives scene changes while it loads the scene named in
 * Global._stageLoadingName. Start first fills a random animal tip, then loads the "Empty" scene,
 * waits for an attendance check before the Menu, and then loads the target scene. For the Game
 * stage it keeps the screen up for a minimum time. Update animates the "LOADING" dots every frame
 * until Start fades the camera in and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour
{

	public UILabel _textLoad;
	public UIAnchor _uiAnchorTip;

	#region GameTip
	public UILabel _info;
	public UITexture _animal;
	public UILabel _name;
	public UITexture _simbol;
	#endregion

	/// <summary>
	/// The tip panel is kept only when the next scene is "Game" and the current stage is not a
	/// bonus stage.
	/// </summary>
	void Awake ()
	{
		if (Global._stageLoadingName != "Game" || Global.instanse._bonusStage) {
			DestroyImmediate (_uiAnchorTip.gameObject);
		}
	}
	
	void Load ()
	{
		// i picks a random entry of _loadingAnimalData, whose values are compared with each
		// animal's type as int. If no animal matches or passes the locale test, the tip widgets
		// keep their current content.
		int i = Random.Range (0, Global._loadingAnimalData.Length);
		foreach (AnimalInfo animal in Global.instanse._animalLevelData) {
			if ((int)animal._type == Global._loadingAnimalData [i]) {
				// An animal qualifies when its _local is 0 or equals the current language.
				if (animal._local == 0 || animal._local == (int)Global.currLang) {
					int[] Data = { 1, 5, 10 };
					// Random.Range with int bounds excludes the maximum, so ii is 0, 1 or 2 and
					// selects a texture variant of 1, 5 or 10.
					int ii = Random.Range (0, 3);
					// Only one animation driver is left on the texture. The motion branch reuses
					// or adds AnimalMotion and removes TweenRotation. The static branch removes
					// AnimalMotion so it cannot overwrite the texture set below.
					if (animal._hasMotion) {
						AnimalMotion am = _animal.gameObject.GetComponent<AnimalMotion> ();
						if (am == null) {
							am = _animal.gameObject.AddComponent<AnimalMotion> ();
						}
						am.Init (_animal, Global.instanse.GetAnimalTextureName (animal._type, Data [ii]), animal._motionCount, animal._pingpong, animal._motionInterval, 2.0f);
						TweenRotation kRotation = _animal.GetComponent<TweenRotation> ();
						if (kRotation != null)
							Destroy (kRotation);
					} else {
						AnimalMotion am = _animal.gameObject.GetComponent<AnimalMotion> ();
						if (am != null)
							Destroy (am);
						_animal.mainTexture = Global.instanse.GetAnimalTexture (animal._type, Data [ii]);
					}
					_animal.MakePixelPerfect ();
					
					if (Global.systemLanguage == SystemLanguage.Japanese) {
						_info.font = Global.instanse._shadowFont_j;
					}
					_info.text = PopupUpgradeShopN.GetAnimalInfoString (animal, false);
					_name.text = Global.instanse.GetString (EString.eAnimalHelper1Name + animal._orderHelpIndex);
					// Classes 1 to 4 map in reverse to lv4 to lv1. Any other class leaves the
					// symbol texture as it was.
					if (animal._class == 1) {
						_simbol.mainTexture = Resources.Load ("Texture/Public/lv4") as Texture;
					} else if (animal._class == 2) {
						_simbol.mainTexture = Resources.Load ("Texture/Public/lv3") as Texture;
					} else if (animal._class == 3) {
						_simbol.mainTexture = Resources.Load ("Texture/Public/lv2") as Texture;
					} else if (animal._class == 4) {
						_simbol.mainTexture = Resources.Load ("Texture/Public/lv1") as Texture;
					}
					_simbol.MakePixelPerfect ();
					// The first matching animal ends the search.
					break;
				}
			}
		}
	}
	
	// Use this for initialization
	IEnumerator Start ()
	{
		Load ();
		// The loader must outlive both scene loads below, so it is kept alive here and removes
		// itself at the end of Start.
		DontDestroyOnLoad (this.gameObject);
		// The timer starts at 0.1 to count the wait on the next line.
		float _timer = .1f;
		yield return new WaitForSeconds (0.1f);
		AsyncOperation async = Application.LoadLevelAsync ("Empty");
		while (!async.isDone) {
			_timer += Global._deltaTime;
			yield return null;
		}
		yield return null;
		yield return null;
		// Example: if the Empty load brings _timer to 0.7, the wait is 1.8 s, so the Game stage
		// shows at least 2.5 s before its own load begins.
		if (Global._stageLoadingName == "Game" && _timer < 2.5f) {
			yield return new WaitForSeconds (2.5f - _timer);
			_timer = 2.5f;
		}
		
		if (Global._stageLoadingName == "Menu") {
			// DataManager._attendCheck is polled and reset to false, so the next check has to set
			// it again.
			if (!Global._attendCheckState && !DataManager._instance._isGuestLogin) {
				DataManager._instance.AttendCheck ();
				while (true) {
					if (DataManager._attendCheck) {
						DataManager._attendCheck = false;
						break;
					}
					yield return null;
				}
			}
		}
		
		async = Application.LoadLevelAsync (Global._stageLoadingName);
		while (!async.isDone) {
			_timer += Time.deltaTime;
			yield return null;
		}
		// The second Game minimum is measured over the whole loader. With _timer at 2.5 after the
		// wait above, a load taking 0.2 s adds a 0.3 s wait.
		if (Global._stageLoadingName == "Game" && _timer < 3.0f) {
			yield return new WaitForSeconds (3.0f - _timer);
		}
		CameraFade.StartAlphaFade (Color.black, true, 1f, 0, null);
		DestroyImmediate (this.gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		string text = "LOADING";
		// PingPong(Time.time*5, 3) rises from 0 to 3 and falls back every 1.2 s. Rounding turns
		// this into 0 to 3 dots.
		int dotCount = Mathf.RoundToInt (Mathf.PingPong (Time.time * 5, 3));
		for (int i = 0; i < dotCount; i++) {
			text += '.';
		}
		_textLoad.text = text;
	}
}
