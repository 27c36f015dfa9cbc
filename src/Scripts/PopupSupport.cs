/*
 * Runs the forest-helper draw popup, where a paid or free request returns three animals that are
 * then revealed one by one. Start moves the popup into place after 0.6, shows sale badges when
 * current prices are below the defaults, and either opens the free tutorial or spawns the idle
 * animation. BtnSpecial and BtnLegendary check the balance, then Gacha queues the server command
 * and waits for CommandDelegate_Gacha, which fills the static selectId slots and the balances.
 * Gacha then flashes the magic texture, spawns the reveal objects from selectId and leaves only
 * _btn[2] enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reply of the draw command: coin and jewel replace the local cherry and gem totals, and data
/// lists the drawn animals by position.
/// </summary>
public class Protocol_Support
{
	public int coin;
	public int jewel;
	public Protocol_AnimalList_[] data;
}

public class PopupSupport : PopupBase
{
	public UIButtonPoko[] _btn;
	public UITexture	_btnTexture;
	public UISprite _btnSpecialName;
	public UISprite _btnLegendaryName;
	public UILabel _title;
	public UILabel _lblSpecial;
	public UILabel _lblLegendary;
	public UISysFontLabel _lblDes;
	[System.NonSerialized] public int specialPrice;
	[System.NonSerialized] public int legendaryPrice;
	public GameObject _item;
	public TweenNoise _noise;
	public UITexture _magic;
	public AudioClip _effectA;
	public UISprite _nSummonsale;
	public UISprite _pSummonsale;

	public GameObject _clippanel;
	public GameObject _animalanimation;
	public GameObject _animalItem;

	[System.NonSerialized] public bool _instanceState = true;

	private GameObject animation;

	public static PopupSupport instance = null;

	[System.NonSerialized]
	public static bool _isEndPopup = false;

	/// <summary>
	/// Alpha of the magic texture during the draw flash, where -1 leaves Update on its idle pulse;
	/// Gacha never sets it back, so the last flash value stays after a draw.
	/// </summary>
	private float magicA = -1;
	/// <summary>
	/// Indexes into Global.instanse._animalLevelData for the three drawn animals, -1 when unset;
	/// reset in Awake and filled by CommandDelegate_Gacha.
	/// </summary>
	public static int[] selectId = {-1,-1,-1};
	/// <summary>
	/// Cleared by CommandDelegate_Gacha on success; Gacha waits on it before the reveal.
	/// </summary>
	private bool waitCommend = true;

	void Awake ()
	{
		instance = this;

		selectId[0] = -1;
		selectId[1] = -1;
		selectId[2] = -1;
	}

	IEnumerator Start ()
	{
		// Parked far below for 0.6 before moving to its place.
		this.transform.localPosition = new Vector3(0, -1500.0f,550.0f);
		specialPrice = Global._vsBossSuppCherry;
		legendaryPrice = Global._vsBossSuppJewel;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			this._title.font = Global.instanse._titleFont_j;
			this._title.text = "森のお助け動物";
			this._title.MakePixelPerfect();
			this._title.SpacingX = -5;

			this._btnSpecialName.spriteName = "special_j";
			this._btnLegendaryName.spriteName = "legendary_j";

			this._btnSpecialName.MakePixelPerfect();
			this._btnLegendaryName.MakePixelPerfect();

			this._btnTexture.mainTexture = Resources.Load("Texture/btnBossBattle_j") as Texture;
		}

		this._lblDes.Text = Global.instanse.GetString(EString.eForestHelperDes);
		this._lblSpecial.text = specialPrice.ToString();
		this._lblLegendary.text = legendaryPrice.ToString();
		
		yield return new WaitForSeconds(0.6f);
		this.transform.localPosition = new Vector3(0, 0, 550.0f);

		this.PopupBaseStart(true);

		if(Global._vsBossSuppCherry < Global._default_vsBossSuppCherry)
		{
			this._nSummonsale.gameObject.SetActive(true);
		}
		if(Global._vsBossSuppJewel < Global._default_vsBossSuppJewel)
		{
			this._pSummonsale.gameObject.SetActive(true);
		}

		// With a free draw pending, the tutorial opens instead of the animation, so animation is
		// not created on that path.
		if(Global._isSuppFree)
		{
			TopUIManager.instance.OpenPopupTutorial("TutorialSupportFree");
		}
		else
		{
			animation = NGUITools.AddChild(null, _animalanimation);
			
			animation.SetActive(true);
		}

		yield return null;
	}

	/// <summary>
	/// Used for the free draw: disables every button, then re-enables only _btn[1] labelled FREE.
	/// </summary>
	public IEnumerator Tutorial()
	{
		BtnEnable(false,false);
		_lblLegendary.text = "FREE";
		_lblLegendary.color = Color.white;
		_btn[1].color = Color.white;
		_btn[1].collider.enabled = true;
		
		yield return null;
	}

			
	void BtnSpecial()
	{	
		if(Global._allCherryCount >= Global._vsBossSuppCherry)
		{
			base.StartCoroutine(Gacha(1, specialPrice));
			BtnEnable(false,false);
		}
		else
		{
			// Too few cherries hides the animal animation and opens the cherry-empty popup instead
			// of drawing.
			ActiveFalse();
			TopUIManager.instance.OpenCherryEmpty();
		}
	}

	void BtnLegendary()
	{
		if(Global._isSuppFree)
		{
			// The free flag is cleared before Gacha starts, so the draw sends price 0 and Gacha
			// later skips the SupportAnimation wait.
			Global._isSuppFree = false;
			TutorialSupport.instanse.BtnOk();
			base.StartCoroutine(Gacha(2,0));
			BtnEnable(false,false);
		}
		else if(Global._gemCount >= Global._vsBossSuppJewel)
		{
			base.StartCoroutine(Gacha(2, legendaryPrice));
			BtnEnable(false,false);
		}
		else
		{
			ActiveFalse();
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	IEnumerator Gacha(int in_no, int in_price)
	{
		string retParam = string.Empty;
		// Fields are the draw number twice, the price, the language number and the platform flag;
		// a legendary draw priced 50 with language 1 on iPhone sends ",2,2,50,1,J0".
		retParam += "," + in_no +"," +in_no+"," +in_price + "," + (int)Global.currLang;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			retParam += ",J0";
		else
			retParam += ",J1";
		
		CommandManager.instanse.AddCommend("setforestsupport.php", retParam, CommandDelegate_Gacha, true);
		
		while(this.waitCommend == true)
			yield return null;

		// For paid draws, sets SupportAnimation.instance.btnState every frame until that instance
		// becomes null.
		if(Global._isSuppFree == false)
			while(true)
			{
				if(SupportAnimation.instance == null)
					break;

				SupportAnimation.instance.btnState = true;

				yield return null;
			}

		
		Global.AudioPlay(this._effectA);

		float timer = 0.0f;
		while(true)
		{
			timer += Global._deltaTime;
			// Factor 40 over 0.3 gives 12 radians, about two flashes between alpha 0 and 1.
			this.magicA = Mathf.Sin(timer * 40.0f) * 0.5f + 0.5f;	//smooth pulse
			
			if(timer >= 0.3f)
				break;
			
			yield return null;
		}
		// One reveal object per selectId slot, about 0.4 apart, with the noise tween replayed for
		// each.
		for (int i = 0; i < 3; i++)
		{
			GameObject obj = NGUITools.AddChild(this._clippanel, this._item);

			SupportAnimal item = obj.GetComponent<SupportAnimal>();
			item.order = i;
			item.idx = selectId[i];

			yield return new WaitForSeconds(.3f);
			_noise.Reset();
			_noise.Play(true);

			yield return new WaitForSeconds(.1f);
		}

		for (int i = 0; i < 3; i++)
		{
			GameObject _obj = NGUITools.AddChild(this._clippanel, this._animalItem); 
			SupportAnimalItem _item = _obj.GetComponent<SupportAnimalItem>();
			
			_item.idx = selectId[i];	

			// Slots 0 to 2 go to x -160, -15 and 130, all at scale 0.7.
			if(i == 0)
			{
				_item.transform.localPosition = new Vector3(-160.0f, -20.0f, 0.0f);
				_item.transform.localScale = new Vector3(.7f, .7f, .7f);
			}
			else if(i == 1)
			{
				_item.transform.localPosition = new Vector3(-15.0f, 0.00f, 0.0f);
				_item.transform.localScale = new Vector3(.7f, .7f, .7f);
			}
			else
			{
				_item.transform.localPosition = new Vector3(130.0f, -20.0f, 0.0f);
				_item.transform.localScale = new Vector3(.7f, .7f, .7f);
			}
			yield return new WaitForSeconds(.4f);
			yield return null;
		}
		BtnEnable(false,true);
		
		yield return null;
	}

	IEnumerator CommandDelegate_Gacha(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Protocol_Support reqMsg = JsonFx.Json.JsonReader.Deserialize<Protocol_Support>(in_data);
			
			// Each returned animal is matched by type against the level table, and entry i fills
			// selectId[i]; if several entries match the last one wins, and no match leaves -1.
			for(int i = 0 ; i < reqMsg.data.Length ; i++) 
			{
				for(int j = 0 ; j < Global.instanse._animalLevelData.Length ; j++) 
				{	
					if( (int)Global.instanse._animalLevelData[j]._type == reqMsg.data[i].ano )
						selectId[i] = j;
				}
			}

			Global._allCherryCount = reqMsg.coin;
			Global._gemCount = reqMsg.jewel;
			
			this.waitCommend = false;
		}
		
		yield return null;
	}
	
	void OnDestroy ()
	{
		instance = null;
		
		TopUIManager.instance.HideAll();
	}
	
	void BtnClose()
	{
		BtnEnable(false,false);
		GameObject.Destroy(animation);
		// Static flag raised on close; nothing in this class lowers it again.
		_isEndPopup = true;
		this.PopupBaseDestroy(false);
	}

	/// <summary>
	/// With in_isEnable all buttons turn white and clickable, otherwise grey 0.7 and unclickable;
	/// in_startEnable then re-enables _btn[2] alone.
	/// </summary>
	public void BtnEnable(bool in_isEnable,bool in_startEnable)
	{
		if(in_isEnable == true)
		{
			for(int i = 0 ; i < this._btn.Length ; i ++)
			{
				SetButtonColor(this._btn[i].gameObject, new Color(1,1,1));
				this._btn[i].collider.enabled = true;
			}
		}
		else
		{
			for(int i = 0 ; i < this._btn.Length ; i ++)
			{
				SetButtonColor(this._btn[i].gameObject, new Color(0.7f,0.7f,0.7f));
				this._btn[i].collider.enabled = false;
			}
		}
		if(in_startEnable)
		{
			SetButtonColor(this._btn[2].gameObject, new Color(1,1,1));
			_btn[2].collider.enabled = true;
		}
	}
	
	/// <summary>
	/// Recursively tints the object and every descendant that has a UIWidget.
	/// </summary>
	void SetButtonColor(GameObject in_button, Color in_color)
	{
		UIWidget widget = in_button.GetComponent<UIWidget>();
		
		if(widget != null)
			widget.color = in_color;
		
		for(int i = 0; i < in_button.transform.childCount; i++)
		{
			SetButtonColor(in_button.transform.GetChild(i).gameObject, in_color);
		}
	}

	public void ActiveFalse()
	{
		this.animation.SetActive(false);
	}

	/// <summary>
	/// 0 shows the animation now, 1 shows it after 0.2 through Invoke, and any other value hides
	/// it.
	/// </summary>
	public void InvokeSuppot(int _index)
	{
		if(_index == 0)
		{
			ActiveTrue();
		}
		else if(_index == 1)
		{
			this.Invoke("ActiveTrue", 0.2f);
		}
		else
		{
			ActiveFalse();
		}
		
	}

	void ActiveTrue()
	{
		this.animation.SetActive(true);
	}
	
	public void SetActiveAnimation()
	{
		this.animation.SetActive(_instanceState);
	}
	void Update ()
	{
		// Idle alpha pulses between 0.1 and 0.7; once magicA is non-negative it takes over.
		Color retColor = new Color(1.0f, 1.0f, 1.0f, Mathf.Sin(Time.time * 6) * 0.3f + 0.4f);

		if(this.magicA >= 0)
			retColor = new Color(1.0f, 1.0f, 1.0f, this.magicA);

		this._magic.color = retColor;
	}
}
