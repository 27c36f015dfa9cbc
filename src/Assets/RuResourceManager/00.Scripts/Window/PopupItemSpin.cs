using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


[System.Serializable]
public class JewelryItem {
	public UILabel _cherryCount;
	public UILabel _priceCount;
	public UILabel _bonusCount;
}

public class PopupItemSpin : PopupBase {
	public UISysFontLabel _text;
	public GameObject _ballObj;
	[System.NonSerialized]
	public EString _textData;
	
	public static float _power = 0f;
	public UISprite btnGemSpinText;
	public UISprite[] _lights, _lightS;
	public TweenPosition _scaleBody;
	public UIButtonPoko btnClose;
	public UIButtonPoko btnSpin;
	public UISprite btnSpinText;
	public UIButtonPoko btnSpinDai;
	public	UILabel	btnDaiCount;
	public UITexture selectLight, _body;
	private Texture _bodyTexture;
	public AudioClip audioSpin;
	public GameObject _sale;

	
	[System.NonSerialized]
	public string _imageData = string.Empty;

	
	private List<ItemBall> _balls = new List<ItemBall>();
	
	private Vector3 itemShopPos = Vector3.zero;
	private Color disableColor = new Color(0.4f, 0.4f, 0.4f);
	private bool freeSpin = false;
	private ItemBall.EItemBall selectItemType = ItemBall.EItemBall.summonN1;
	private int selectItem_index = 0;
	private int selectItem_count = 0;
	
	private int state = 0;
	private bool sendMessage = false;
	
	public static PopupItemSpin instance = null;
	void Awake() {
		instance = this;
		
		if (Global.systemLanguage == SystemLanguage.Japanese) {
			btnGemSpinText.spriteName = "spin_j";
			btnGemSpinText.MakePixelPerfect();

			btnSpinText.spriteName = "spin_j";
			btnSpinText.MakePixelPerfect();
			
			if( this._text != null ) {
				this._text.MakePixelPerfect();
			}
		}
		
		base.Awake();
		
		if (Global._spinItem_playCount >= Global._spinItem_playCountFree) {
			freeSpin = true;
			_bodyTexture = Resources.Load("Texture/ItemSpin/body") as Texture;
		} else {
			_bodyTexture = Resources.Load("Texture/ItemSpin/body_vip") as Texture;
		}
		_body.material = null;
		_body.mainTexture = _bodyTexture;


		this.btnDaiCount.text = Global._spinItemCost.ToString();
		
		selectLight.active = false;
		
		if (Global.instanse._soundBgm) {
			if (M_UIManager._instance != null)
				M_UIManager._instance.audio.Stop();
			audio.Play(1ul);
		}
	}

	
	void Start() {
		if (freeSpin == false) {
			btnSpin.gameObject.SetActiveRecursively(false);
		} else {
			btnSpinDai.gameObject.SetActiveRecursively(false);
		}
		if (Global._spinItemCost_old <= Global._spinItemCost) {
			DestroyImmediate(_sale);
		}
		

		transform.localPosition = new Vector3(0f, 0f, 650f);
		PopupBaseStart(true);
	}
	
	
	void ActionLoad() {
		StartCoroutine(CoLight());

		List<Vector3> list01 = new List<Vector3>();
		list01.Add(new Vector3(26f, -54f, -50f));
		list01.Add(new Vector3(-71f, 102f, -50f));
		list01.Add(new Vector3(-60f, -43f, -50f));
		list01.Add(new Vector3(14f, 130f, -50f));
		list01.Add(new Vector3(100f, -6f, -50f));
		list01.Add(new Vector3(93f, 78f, -50f));
		list01.Add(new Vector3(-106f, 25f, -50f));
		list01.Add(new Vector3(0f, 33f, -50f));

		for (int i = 0; i < 8; i ++) {
			GameObject obj = Instantiate(_ballObj) as GameObject;
			obj.transform.parent = transform;
			int r = UnityEngine.Random.Range(0, list01.Count);
			obj.transform.localPosition = list01[r] + new Vector3(UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f, 0f);
			obj.transform.localScale = Vector3.one;
			list01.RemoveAt(r);
			
			ItemBall _itemball = obj.GetComponent<ItemBall>();
			_itemball.itemType = (ItemBall.EItemBall)i;
			_balls.Add(_itemball);
		}
		
		BallReflesh();
		
		if(PopupItemShopN._instance != null) {
			this.itemShopPos = PopupItemShopN._instance.transform.localPosition;
			PopupItemShopN._instance.transform.localPosition = new Vector3(3000f, -38f, 900f);
		}
		
		if (freeSpin == false && !PlayerPrefs.HasKey("SpinItemInfo_nnn")) {
			PlayerPrefs.SetInt("SpinItemInfo_nnn", 1);
			string textData = Global.instanse.GetString(EString.eMessageBox_SpinItemInfo);
			textData = textData.Replace("[0]", Global._spinItem_playCountFree.ToString());
			PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", textData, BoxType.eImageText_OK, "SpinItem", false, false);
			popup._imageScale = 1.4f;
		}
	}
	void BallReflesh() {
		int n = 0;
		foreach (ItemBall obj in _balls) {
			obj.texture.material = null;

			if (freeSpin) {
				if (n == 0) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball13") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball13;
				} else if (n == 1) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball31") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball31;
				} else if (n == 2) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball32") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball32;
				} else if (n == 3) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball32") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball32;
				} else if (n == 4) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball21") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball21;
				} else if (n == 5) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball22") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball22;
				} else if (n == 6) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball22") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball22;
				} else if (n == 7) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball41") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball41;
				}
			} else {
				if (n == 0) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball22") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball22;
				} else if (n == 1) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball41") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball41;
				} else if (n == 2) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball23") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball23;
				} else if (n == 3) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball32") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball32;
				} else if (n == 4) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/summonN2") as Texture;
					obj.itemType = ItemBall.EItemBall.summonN2;
				} else if (n == 5) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball33") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball33;
				} else if (n == 6) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/itemball42") as Texture;
					obj.itemType = ItemBall.EItemBall.itemball42;
				} else if (n == 7) {
					obj.texture.mainTexture = Resources.Load("Texture/ItemSpin/summonN1") as Texture;
					obj.itemType = ItemBall.EItemBall.summonN1;
				}
			}
			n ++;
		}
	}
	
	void BtnSpin() {
		btnClose.color = disableColor;
		btnClose.collider.enabled = false;
		btnSpin.color = disableColor;
		btnSpin.collider.enabled = false;
		StartCoroutine(CoRunSpin());
	}

	void BtnSpinDai() {
		if (Global._gemCount >= Global._spinItemCost) {
			btnClose.color = disableColor;
			btnClose.collider.enabled = false;
			btnSpinDai.color = disableColor;
			btnSpinDai.collider.enabled = false;
			
			if (freeSpin == false)
				Global._gemCount -= Global._spinItemCost;
			
			StartCoroutine(CoRunSpin());
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	IEnumerator CommandDelegate_ItemSpin(int in_result, string in_data) {
		if (in_result == 1) {
			if (freeSpin == false ) {
			} else {
				PopupItemShopN._instance.SpinItemReflesh();
			}
			
			if (selectItemType == ItemBall.EItemBall.summonN1 || selectItemType == ItemBall.EItemBall.summonP1) {
				Global._messagCount += 1;
			} else if (selectItemType == ItemBall.EItemBall.summonN2 || selectItemType == ItemBall.EItemBall.summonP2) {
				Global._messagCount += 1;
				Global._messagCount += 1;
			} else if (selectItemType == ItemBall.EItemBall.summonN3 || selectItemType == ItemBall.EItemBall.summonP3) {
				Global._messagCount += 1;
				Global._messagCount += 1;
				Global._messagCount += 1;
			} else {
				Global._freeItem[selectItem_index] += selectItem_count;
			}
			
			sendMessage = true;
			foreach (ItemSelect obj in PopupItemShopN._instance.itemList) {
				obj.ItemSpinReflesh();
			}
		}
		yield return null;
	}
	
	void BtnOk() {
		state = 3;
	}

	IEnumerator CoLight() {
		float timer = 0f;
		float timer2 = 0f;
		while (true) {
			if (state == 0 || state == 1) {
				for (int i = 0; i < _lights.Length; i ++) {
					if (i == Mathf.FloorToInt(timer)) {
						_lights[i].color = Color.white;
					} else {
						float a = _lights[i].color.a;
						a -= Global._deltaTime * 5f;
						a = Mathf.Clamp01(a);
						_lights[i].color = new Color(1f, 1f, 1f, a);
					}
				}
			} else {
				for (int i = 0; i < _lights.Length; i ++) {
					if (Mathf.FloorToInt(timer) % 2 == 1) {
						_lights[i].color = Color.white;
					} else {
						float a = _lights[i].color.a;
						a -= Global._deltaTime * 5f;
						a = Mathf.Clamp01(a);
						_lights[i].color = new Color(1f, 1f, 1f, a);
					}
				}
			}
			
			
			for (int i = 0; i < _lightS.Length; i ++) {
				if (Mathf.FloorToInt(timer2) % 2 == 1) {
					if (i % 2 == 0) {
						_lightS[i].color = Color.white;
					} else {
						float a = _lightS[i].color.a;
						a -= Global._deltaTime * 5f;
						a = Mathf.Clamp01(a);
						_lightS[i].color = new Color(1f, 1f, 1f, a);
					}
				} else {
					if (i % 2 == 1) {
						_lightS[i].color = Color.white;
					} else {
						float a = _lightS[i].color.a;
						a -= Global._deltaTime * 5f;
						a = Mathf.Clamp01(a);
						_lightS[i].color = new Color(1f, 1f, 1f, a);
					}
				}
			}
			
			if (state == 0) {
				timer += Global._deltaTime * 3f;
				timer2 += Global._deltaTime * 3f;
			} else if (state == 1) {
				timer += Global._deltaTime * 10f;
				timer2 += Global._deltaTime * 10f;
			} else {
				timer += Global._deltaTime * 6f;
				timer2 += Global._deltaTime * 6f;
			}
			
			if (timer > 5f)
				timer -= 5f;
			
			if (timer2 > 4f)
				timer2 -= 4f;
			
			yield return null;
		}
	}
	
	IEnumerator CoRunSpinAudio() {
		for (int i = 0; i < 6; i ++) {
			Global.AudioPlay(audioSpin);
			yield return new WaitForSeconds(0.5f);
		}
		yield return null;
	}
	IEnumerator CoRunSpin() {
		state = 1;
		_power = 2f;

		btnSpinDai.color = disableColor;
		yield return new WaitForSeconds(0.1f);
		btnSpinDai.color = disableColor;
		yield return new WaitForSeconds(0.3f);
		btnSpinDai.color = disableColor;
			
		
		StartCoroutine(CoRunSpinAudio());
		
		_power = 1f;
		yield return new WaitForSeconds(1f);
		
		btnSpinDai.color = disableColor;
		
		float timer = 2f;
		while (timer > 1f) {
			timer -= Global._deltaTime * 2f;
			_power = timer * 0.5f;
			yield return null;
		}
		
		timer = 2f;
		while (timer > 0f) {
			timer -= Global._deltaTime;
			
			_power -= Global._deltaTime * 0.5f;
			if (_power < 0f)
				_power = 0f;
			
			yield return null;
		}
		_power = 0f;
		
		
		
		
		ItemBall selectBall = null;
		while (true) {
			selectBall = null;
			foreach (ItemBall obj in _balls) {
				if (selectBall == null) {
					selectBall = obj;
				} else {
					if (obj.transform.localPosition.y < selectBall.transform.localPosition.y) {
						selectBall = obj;
					}	
				}
			}
			
			if (selectBall.rigidbody.velocity.magnitude < 0.2F)
				break;
			
			yield return null;
		}
		
		_power = 0f;
		selectItemType = selectBall.itemType;
		
		if (selectBall.itemType == ItemBall.EItemBall.itemball11 || selectBall.itemType == ItemBall.EItemBall.itemball12 || selectBall.itemType == ItemBall.EItemBall.itemball13) {
			selectItem_index = 0;
		} else if (selectBall.itemType == ItemBall.EItemBall.itemball21 || selectBall.itemType == ItemBall.EItemBall.itemball22 || selectBall.itemType == ItemBall.EItemBall.itemball23) {
			selectItem_index = 5;
		} else if (selectBall.itemType == ItemBall.EItemBall.itemball31 || selectBall.itemType == ItemBall.EItemBall.itemball32 || selectBall.itemType == ItemBall.EItemBall.itemball33) {
			selectItem_index = 6;
		} else if (selectBall.itemType == ItemBall.EItemBall.itemball41 || selectBall.itemType == ItemBall.EItemBall.itemball42 || selectBall.itemType == ItemBall.EItemBall.itemball43) {
			selectItem_index = 7;
		} else if (selectBall.itemType == ItemBall.EItemBall.summonN1 || selectBall.itemType == ItemBall.EItemBall.summonN2 || selectBall.itemType == ItemBall.EItemBall.summonN3) {
			selectItem_index = 10;
		} else if (selectBall.itemType == ItemBall.EItemBall.summonP1 || selectBall.itemType == ItemBall.EItemBall.summonP2 || selectBall.itemType == ItemBall.EItemBall.summonP3) {
			selectItem_index = 11;
		} else {
			selectItem_index = 6;
		}
		
		selectItem_count = 1;
		if (selectBall.itemType == ItemBall.EItemBall.itemball12
			|| selectBall.itemType == ItemBall.EItemBall.itemball22
			|| selectBall.itemType == ItemBall.EItemBall.itemball32
			|| selectBall.itemType == ItemBall.EItemBall.itemball42
			|| selectBall.itemType == ItemBall.EItemBall.summonN2
			|| selectBall.itemType == ItemBall.EItemBall.summonP2
		) {
			selectItem_count = 2;
		} else if (selectBall.itemType == ItemBall.EItemBall.itemball13
			|| selectBall.itemType == ItemBall.EItemBall.itemball23
			|| selectBall.itemType == ItemBall.EItemBall.itemball33
			|| selectBall.itemType == ItemBall.EItemBall.itemball43
			|| selectBall.itemType == ItemBall.EItemBall.summonN3
			|| selectBall.itemType == ItemBall.EItemBall.summonP3
		) {
			selectItem_count = 3;
		}
		
		
		
		//SERVER MESSAGE - ITEM SPIN
		sendMessage = false;
		string data = string.Empty;
		if (freeSpin) {
			data += ",0";
		} else {
			data += "," + Global._spinItemCost;
		}
		
		for (int i = 0; i < 11; i ++) {
			if (i == selectItem_index) {
				data += "," + selectItem_count;
			} else {
				data += ",0";
			}
		}

		if (Application.platform == RuntimePlatform.Android) {
			data += ",J0";
		} else {
			data += ",J1";
		}
		
		CommandManager.instanse.AddCommend( "additemspin_v204.php", data, CommandDelegate_ItemSpin, true );

		
		
		state = 2;
		selectBall.rigidbody.isKinematic = true;
		selectBall.collider.enabled = false;
		TweenPosition tPos = selectBall.GetComponent<TweenPosition>();
		tPos.from = selectBall.transform.localPosition;
		tPos.Reset();
		tPos.Play(true);
		
		yield return new WaitForSeconds(1f);
		
		timer = 0f;
		AudioClip fanfare_S = Resources.Load("Audio/fanfare_S") as AudioClip;
		Global.AudioPlay(fanfare_S);
		
		Vector3 startP = selectBall.transform.localPosition + Vector3.back * 30f;
		Vector3 endP = new Vector3(0f, 125f, -100f);
		Vector3 startS = selectBall.transform.localScale;
		Vector3 endS = selectBall.transform.localScale * 1.6f;
		selectLight.active = true;
		while (true) {
			timer += Global._deltaTime * 1.3f;
			if (timer > 1f)
				timer = 1f;
			
			selectBall.transform.localPosition = Vector3.Lerp(startP, endP, timer);
			selectBall.transform.localScale = Vector3.Lerp(startS, endS, timer);
			selectLight.color = new Color(1f, 1f, 1f, timer);
			selectLight.transform.Rotate(Vector3.forward * Global._deltaTime * 200f);
			selectLight.transform.localPosition = selectBall.transform.localPosition + Vector3.forward * 5f;
			selectLight.transform.localScale = selectBall.transform.localScale * 300f;
			
			if (timer == 1f)
				break;
			
			yield return null;
		}
		
		btnSpinDai.gameObject.SetActiveRecursively(false);
		btnSpin.gameObject.SetActiveRecursively(true);
		btnSpin.color = Color.white;
		btnSpin.collider.enabled = true;
		if (Global.systemLanguage == SystemLanguage.Japanese) {
			btnSpinText.spriteName = "ok_j";
		} else {
			btnSpinText.spriteName = "ok_e";
		} 
		btnSpinText.MakePixelPerfect();
		
		btnSpin.functionName = "BtnOk";
		
		if (selectBall.itemType == ItemBall.EItemBall.itemball21
			|| selectBall.itemType == ItemBall.EItemBall.itemball22
			|| selectBall.itemType == ItemBall.EItemBall.itemball23
		) {
			if (!PlayerPrefs.HasKey("HelpSpinItem01")) {
				PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SpinItemPaintInfo), BoxType.eImageText_OK, selectBall.itemType.ToString(), false, false);
				popup._imageDir = "Texture/ItemSpin/";
				popup._imageScale = 1.5f;
				PlayerPrefs.SetInt("HelpSpinItem01", 1);
			}
		} else if (selectBall.itemType == ItemBall.EItemBall.itemball31
			|| selectBall.itemType == ItemBall.EItemBall.itemball32
			|| selectBall.itemType == ItemBall.EItemBall.itemball33
		) {
			
			if (!PlayerPrefs.HasKey("HelpSpinItem02")) {
				PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SpinItemStarModeInfo), BoxType.eImageText_OK, selectBall.itemType.ToString(), false, false);
				popup._imageDir = "Texture/ItemSpin/";
				popup._imageScale = 1.5f;
				PlayerPrefs.SetInt("HelpSpinItem02", 1);
			}
		} else if (selectBall.itemType == ItemBall.EItemBall.itemball41
			|| selectBall.itemType == ItemBall.EItemBall.itemball42
			|| selectBall.itemType == ItemBall.EItemBall.itemball43
		) {
			if (!PlayerPrefs.HasKey("HelpSpinItem03")) {
				PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eItemBlueberryPopup), BoxType.eImageText_OK, selectBall.itemType.ToString(), false, false);
				popup._imageDir = "Texture/ItemSpin/";
				popup._imageScale = 1.5f;
				PlayerPrefs.SetInt("HelpSpinItem03", 1);
			}
		} else if (selectBall.itemType >= ItemBall.EItemBall.summonN1 && selectBall.itemType <= ItemBall.EItemBall.summonP3 ) {
			if (!PlayerPrefs.HasKey("HelpSpinSummon")) {
				PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eItemSummonGiftPopup), BoxType.eImageText_OK, selectBall.itemType.ToString(), false, false);
				popup._imageDir = "Texture/ItemSpin/";
				popup._imageScale = 1.5f;
				PlayerPrefs.SetInt("HelpSpinSummon", 1);
			}
		} 
		
		
		
		while (true) {
			selectLight.transform.Rotate(Vector3.forward * Global._deltaTime * 200f);
			
			if (state == 3 && sendMessage == true)
				break;
			
			yield return null;
		}
		
		selectLight.active = false;
		selectBall.transform.localScale = startS;
		selectBall.transform.localPosition = new Vector3(0f, 100f, -50f);
		selectBall.rigidbody.isKinematic = false;
		selectBall.collider.enabled = true;
		
		if (freeSpin) {
			_scaleBody.Play(true);
			Resources.UnloadAsset(_bodyTexture);
			_bodyTexture = Resources.Load("Texture/ItemSpin/body_vip") as Texture;
			_body.material = null;
			_body.mainTexture = _bodyTexture;
		}
		freeSpin = false;
		
		btnSpin.gameObject.SetActiveRecursively(false);
		btnSpinDai.gameObject.SetActiveRecursively(true);
		btnSpinDai.color = Color.white;
		btnSpinDai.collider.enabled = true;
		btnClose.color = Color.white;
		btnClose.collider.enabled = true;

		state = 0;
		BallReflesh();
		yield return null;
	}
	void BtnClose() {
		PopupBaseDestroy(false);
		
		foreach (ItemBall obj in _balls) {
			Destroy(obj.gameObject);
		}
		
		_balls.Clear();
		if(PopupItemShopN._instance != null) {
			PopupItemShopN._instance.transform.localPosition = this.itemShopPos;
		}
	}
	
	void OnDestroy() {
		instance = null;
		
		Resources.UnloadAsset(_bodyTexture);
		
		if (Global.instanse._soundBgm && M_UIManager._instance != null)
			M_UIManager._instance.audio.Play();
	}
}
