/*
 * Runs a lucky-spin popup: the player's cherries plus a level bonus go to a server, and the server
 * replies with a coin total and a multiplier that decide where a wheel stops. BtnSpin or the
 * confirmed cancel path starts CoSpinPlay, which queues a request and waits until
 * CommandDelegate_BonusStageResult sets state_result. It then turns the wheel to the angle from
 * GetTargetAngle and offers a retry priced in gems. BtnRetry starts CoSpinPlay2, which follows the
 * same wait-then-spin pattern with its own request, delegate and GetTargetAngle2, then offers
 * sharing through BtnShare. Update blinks the rim lights based on flags the coroutines set, and
 * OnDestroy unloads the textures that Start and the coroutines loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Reply fields that JsonReader fills: coin becomes resultCherry and multi becomes result, while
/// jewel is applied only by the retry delegate, where it replaces the gem count.
/// </summary>
public class Protocol_Spin
{
	public int coin;
	public float multi;
	public int jewel;
}

public class PopupLuckySpin : PopupBase, HSPLine.HSPRegisterLineTimelineActivityCB
{
    /// <summary>
    /// Assigned in Awake to the popup that woke most recently.
    /// </summary>
    public static PopupLuckySpin _instance = null;
	
	public UILabel _title;
	public UILabel _currCherryCount;
	public UILabel _levelBonusTitle;
	public UILabel _levelBonus;
	public UILabel _selectCount;
	public UILabel _totalCherry;
	public Transform _spinPlane;
	public UISysFontLabel _infoR;
	public UISysFontLabel _infoL;
	public UIButtonPoko _buttonR;
	public UIButtonPoko _buttonL;
	public UISlicedSprite _buttonLbg;
	public UIButtonPoko _buttonDiamond;
	public UISprite _buttonTextR;
	public UISprite _buttonTextL;
	public UILabel _price;
	public TweenPosition _spinPos;
	public UITexture _rabbit;
	public UITexture _cherryIcon;
	public UITexture _spinBg;
	public UITexture _spin;
	public UITexture _bb;
	
	/// <summary>
	/// Holds the latest deserialized reply; both result delegates overwrite it.
	/// </summary>
	Protocol_Spin _result;
	
	public UISprite[] _light;
	/// <summary>
	/// Holds scaled time summed in Update; the parity of (int)(lightTimer * 2) picks which light
	/// pattern is shown.
	/// </summary>
	float lightTimer = 0f;
	
	public UISprite _btnSpin;
	public UISprite _btnSpinBg;
	
	/// <summary>
	/// The two frames the win animation alternates between, loaded for each outcome; OnDestroy
	/// unloads whichever of them are set.
	/// </summary>
	Texture[] rabbit = new Texture[2];
	
	bool coSpinStart2 = false;
	/// <summary>
	/// Once the first spin or the cancel has begun, BtnClose and BtnSpin stop starting requests and
	/// can only end the popup.
	/// </summary>
	bool coSpinStart = false;
	/// <summary>
	/// Switches Update to the blink where all lights turn on and off together once a wheel has
	/// stopped.
	/// </summary>
	bool playSpinEnd = false;
	/// <summary>
	/// Each coroutine polls its own flag until its delegate has parsed a reply whose result code is
	/// 1.
	/// </summary>
	bool state_result = false;
	bool state_result2 = false;
	/// <summary>
	/// Lets BtnClose and BtnSpin call End; it is set after the first spin's retry offer is shown,
	/// or when the cancel path finishes.
	/// </summary>
	bool playAllEnd = false;
	
	/// <summary>
	/// resultCherry and result carry the server's coin total and multiplier; levelBonus is computed
	/// once in Start.
	/// </summary>
	int resultCherry = 0;
	float result = 0f;
	int levelBonus = 0;

    /// <summary>
    /// Retry price in gems; it starts at 5 and is recomputed from resultCherry after the first
    /// spin.
    /// </summary>
    int gemCost = 5;
	
	Texture _textureCherry;
	Texture _textureRabbit;
	Texture _textureSpinBg;
	Texture _textureSpin;
	AudioClip audioSpinEnd;
    AudioClip audioSpinEndRain;
    /// <summary>
    /// Set by BtnRetry; it ends the first spin's frame loop and keeps Update on the fast blink
    /// rate.
    /// </summary>
    bool bTryRetrySpin = false;
	
	private PopupMessage _popupShare;
	
	/// <summary>
	/// Holds Global._allCherryCount as it was before the first spin's coins were added, so a retry
	/// replaces that gain instead of adding to it.
	/// </summary>
	int saveAllCherryCount;
	
	GameObject particle;
	
	/// <summary>
	/// Before any spin starts, asks for confirmation and routes Yes to OnCancleSpin; after that,
	/// the button only calls End once playAllEnd is set.
	/// </summary>
	void BtnClose()
	{
		if(coSpinStart)
		{
			if(playAllEnd)
			{
				End ();
			}
		}
		else
		{
			PopupMessage popupMessage = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSpinCancle), BoxType.eImageText_OK, "Cherry", false, false);
			popupMessage.receiveObj = gameObject;
			popupMessage.functionYes = "OnCancleSpin";
		}
	}
	
	/// <summary>
	/// Sets coSpinStart first so that neither button can start a second request; CoSpinPlay(false)
	/// reports the no-spin choice and then calls End.
	/// </summary>
	void OnCancleSpin()
	{
		coSpinStart = true;
		StartCoroutine(CoSpinPlay(false));
	}

    /// <summary>
    /// Tints the widget and then recurses depth-first through every child, so labels and
    /// backgrounds nested under the button dim together.
    /// </summary>
    void SetButtonColor(GameObject in_button, Color in_color)
    {
        UIWidget widget = in_button.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = in_color;
        }

        for (int i = 0; i < in_button.transform.childCount; i++)
        {
            SetButtonColor(in_button.transform.GetChild(i).gameObject, in_color);
        }
    }
	
	/// <summary>
	/// Dims and disables both the spin button and the no-spin button before the coroutine starts,
	/// so a second tap cannot queue another request.
	/// </summary>
	void BtnSpin()
	{
		if(coSpinStart)
		{
			if(playAllEnd)
			{
				End ();
			}
		}
		else
		{
			// The clickable collider sits on the sprite's grandparent.
			_btnSpin.transform.parent.parent.collider.enabled = false;
			_btnSpin.color = new Color(0.7f, 0.7f, 0.7f);
            _btnSpinBg.color = new Color(0.7f, 0.7f, 0.7f);

            SetButtonColor(_buttonL.gameObject, new Color(0.7f, 0.7f, 0.7f));
			_buttonTextL.transform.parent.parent.collider.enabled = false;

                coSpinStart = true;
                StartCoroutine(CoSpinPlay(true));
		}
	}
	
	void End()
	{
		PopupBaseDestroy(false);
		Global.LoadingScene("Menu");
	}
	
	/// <summary>
	/// Starts the retry only if the gem count is at least gemCost; no gems are deducted here, and
	/// the retry reply's jewel field later sets the count.
	/// </summary>
	void BtnRetry()
	{
        if (Global._gemCount >= gemCost)
        {
            bTryRetrySpin = true;
            StartCoroutine(CoSpinPlay2());
        }
        else
        {
            TopUIManager.instance.OpenGemEmpty();
        }
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start ()
	{
        // Keeps these textures in fields so OnDestroy can unload them; the coroutines also swap
        // two of them out.
        _textureCherry = Resources.Load("Texture/LuckySpin/cherryIcon") as Texture;
        _textureSpinBg = Resources.Load("Texture/LuckySpin/spinM") as Texture;
        _textureSpin = Resources.Load("Texture/LuckySpin/spinBg") as Texture;
        audioSpinEnd = Resources.Load("Audio/spin_result") as AudioClip;
        audioSpinEndRain = Resources.Load("Audio/cherry rain") as AudioClip;

		rabbit[0] = null;
		rabbit[1] = null;
		
		_cherryIcon.mainTexture = _textureCherry;
		_spinBg.mainTexture = _textureSpinBg;
		_spin.mainTexture = _textureSpin;
		
		if(Global.systemLanguage == SystemLanguage.Japanese) 
		{
			_levelBonusTitle.font = Global.instanse._shadowFont_j;
			_levelBonusTitle.text = "レベルボーナス";
			
			_title.font = Global.instanse._titleFont_j;
			_title.text = "ラッキールーレット";
			_title.SpacingX = -5;

            _btnSpin.spriteName = "spin_j";
            _btnSpin.MakePixelPerfect();
		}

		_buttonL.functionName = "BtnClose";
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_buttonTextL.spriteName = "noSpin_j";
		}
		else
		{
			_buttonTextL.spriteName = "noSpin_e";
		}
		
		transform.localPosition = new Vector3(0f, 0f, 550f);

		PopupBaseStart(true);
		
		_currCherryCount.text = string.Format("{0:N0}", Global._cherryCount);
		
		// Bonus rate example: with _bunusScore1 0.1, _level 2 and _bunusScore2 0.05, a = (0.1 +
		// 0.1) * 2 = 0.4, so 100 cherries earn a bonus of 40; the int cast truncates.
		float a = ( Global._bunusScore1 + Global._level * Global._bunusScore2 ) * 2f;
		
		levelBonus = (int)(Global._cherryCount * a);
		
		_levelBonus.text = "+" + levelBonus;
		
		string message = Global.instanse.GetString(EString.eMessageBox_SpinJustEat);
		
		// Replaces [0] in the localized text with cherries plus bonus, the same total that
		// CoSpinPlay later sends to the server.
		message = message.Replace("[0]", (Global._cherryCount + levelBonus).ToString());
		
		_infoL.Text = message;
		
		string message2 = Global.instanse.GetString(EString.eMessageBox_SpinTry);
		message2 = message2.Replace("[0]", (Global._cherryCount + levelBonus).ToString());
		// Replaces [1] with five times that total.
		message2 = message2.Replace("[1]", ((Global._cherryCount + levelBonus) * 5).ToString());
		
		_infoR.Text = message2;
		
		_buttonTextL.MakePixelPerfect();
	}
	
	/// <summary>
	/// Guests are sent to the login popup; everyone else gets a confirmation popup that stays open
	/// because _autoYesDestroy is false, until PopupSendYes closes it.
	/// </summary>
	void BtnShare()
	{
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			_popupShare = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eTimeLine_Send), BoxType.eImageText_OK, "Happy", false, false);
			_popupShare._autoYesDestroy = false;
			_popupShare.receiveObj = gameObject;
			_popupShare.functionYes = "PopupSendYes";
		}
	}
	
	/// <summary>
	/// Shows loading, posts a timeline activity to an empty target list with the won cherry count
	/// as its object text, and closes the confirmation popup; the reply arrives in
	/// OnLineTimelineActivityRegistered.
	/// </summary>
	void PopupSendYes()
	{
		DataManager._instance.ShowLoading(1f);
		
		List<long> targets = new List<long>();
		Dictionary<string, string> args = new Dictionary<string, string>();
	
		string text = string.Format("{0:N0}", resultCherry) + "CHERRIES";
		
		if(Global.systemLanguage == SystemLanguage.Japanese) 
		{
			text = string.Format("{0:N0}", resultCherry) + "チェリー";
		}
		
		args.Add("object", text);
		
		string image = Global.timeLineAddress + ("Pokopang_201.png");
		
		HSPLine.RegisterLineTimelineActivity(7000048L, targets, args, Global.instanse.GetString(EString.eLineTitle), Global.instanse.GetString(EString.eLineText), Global.instanse.GetString(EString.eLineSubText), string.Empty, string.Empty, string.Empty, string.Empty, image, 200, 200, this);
		
		_popupShare.ActionEnd();
	}

    /// <summary>
    /// Success greys out and disables the share button so the same result is not posted again;
    /// loading is hidden in both cases.
    /// </summary>
    public void OnLineTimelineActivityRegistered(HSPResult result)
    {
        if (result.IsSuccess())
        {
            TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eTimeLine_SendSuccess), BoxType.eImageText_OK, "Ok", false, false);
            _buttonR.collider.enabled = false;
            SetButtonColor(_buttonR.gameObject, new Color(0.7f, 0.7f, 0.7f));
        }
        else
        {
            TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eTimeLine_SendFail), BoxType.eImageText_OK, "Error", false, false);
        }
        DataManager._instance.HideLoading();
    }

	/// <summary>
	/// Re-spins the first spin's coins; it reuses the wheel, lights and buttons and ends by
	/// offering to share the new total.
	/// </summary>
	IEnumerator CoSpinPlay2()
	{
		// Clearing playSpinEnd puts Update back on the alternating pattern while the wheel turns
		// again.
		playSpinEnd = false;
		
		// Removes the effect spawned by the first spin before a new one may be created.
		if(particle != null) 
		{
			GameObject.Destroy(particle);
			particle = null;
		}
		
		_rabbit.mainTexture = Resources.Load("Texture/LuckySpin/rb1") as Texture;
		_rabbit.MakePixelPerfect();
		
		_bb.gameObject.SetActive(false);
		
		SetButtonColor(_buttonL.gameObject, new Color(0.7f, 0.7f, 0.7f));
		_buttonL.collider.enabled = false;
		SetButtonColor(_buttonDiamond.gameObject, new Color(0.7f, 0.7f, 0.7f));
		_buttonDiamond.collider.enabled = false;
		// Shows the first spin's coins, which is the amount being re-spun; the bonus no longer
		// applies.
		_currCherryCount.text = string.Format("{0:N0}", resultCherry);
		_levelBonus.text = "+0";
		_totalCherry.text = "?";
		_selectCount.text = "?";
		
		_selectCount.transform.localScale = new Vector3(90, 90, 0);
		
		string value = string.Empty;
		
		// The payload starts with a comma: ",coins,J0" on iPhone and ",coins,J1" on any other
		// platform.
		value = value + "," + resultCherry;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			value = value + ",J0";
		}
		else
		{
			value = value + ",J1";
		}

        CommandManager.instanse.AddCommend("setdmresult2_1120.php", value, CommandDelegate_BonusStageResult2, true);
		
		// Waits one frame at a time until CommandDelegate_BonusStageResult2 accepts a reply.
		while(true)
		{
			if(state_result2) break;
			
			yield return null;
		}
		
		float angle = 0f;
		float targetAngle = GetTargetAngle2();
		float timer = 0f;
		
		float leftS = 720f;
		
		// The wheel turns at a constant speed until 720 degrees remain, then eases out. Example:
		// for a target of 2385, speed = (2385 - 720) / 3 = 555 degrees per second, so the constant
		// phase covers 1665 degrees in 3 seconds.
		float speed = (targetAngle - leftS) / 3f;
		
		// ss starts at speed / 720 (about 0.77 in that example), scales how fast timer advances,
		// and falls by 0.2 per second down to a floor of 0.2.
		float ss = speed / leftS;
		
		float tAngle = 0f;
		float tAngleDelta = 0f;
		
		float audioAngle = 0f;
		
		while(true)
		{
			// angle stops updating at this point, so tAngle follows Lerp(angle, target,
			// sin(timer)); timer is capped at pi/2, where sin is 1, so the wheel lands exactly on
			// targetAngle and the loop breaks.
			if(targetAngle - angle < leftS)
			{
				ss = ss - Time.deltaTime * 0.2f;
				if(ss < 0.2f) ss = 0.2f;
				
				timer += Time.deltaTime * ss;
				
				if(timer >= Mathf.PI * 0.5f) timer = Mathf.PI * 0.5f;
				
				tAngleDelta = Mathf.Lerp( angle, targetAngle, Mathf.Sin(timer) ) - tAngle;
				
				tAngle += tAngleDelta;
				
				_spinPlane.rotation = Quaternion.Euler(Vector3.forward * tAngle);
				
				if(timer >= Mathf.PI * 0.5f)
				{
					break;
				}
			}
			else
			{
				tAngleDelta = Time.deltaTime * speed;
				angle += tAngleDelta;
				tAngle = angle;
				
				_spinPlane.rotation = Quaternion.Euler(Vector3.forward * tAngle);
			}
			
			// Plays a tick after more than 80 degrees of travel once the previous tick has
			// finished; until then audioAngle keeps growing.
			audioAngle += tAngleDelta;
			
			if(audioAngle > 80f)
			{
				if(Global.instanse._soundEffect && audio.isPlaying == false)
				{
					audioAngle = 0f;
					
					audio.Play();
				}
			}
			
			yield return null;
		}
		
		_selectCount.text = result.ToString();
		
		// A result below 1 gets a smaller label scale.
		if(result < 1f)
		{
			_selectCount.transform.localScale = new Vector3(50, 50, 0);
		}
		else
		{
			_selectCount.transform.localScale = new Vector3(90, 90, 0);
		}
		
		_totalCherry.text = resultCherry.ToString();
		
		_buttonR.gameObject.SetActiveRecursively(true);
		_buttonR.functionName = "BtnShare";
		
		if(Global.systemLanguage == SystemLanguage.Japanese) 
		{
			_buttonTextR.spriteName = "share_j";
		}
		else
		{
			_buttonTextR.spriteName = "share_e";
		}
		
		_buttonTextR.MakePixelPerfect();
		
		_buttonR.collider.enabled = true;
	
		SetButtonColor(_buttonR.gameObject, Color.white);
		
		_buttonDiamond.gameObject.SetActiveRecursively(false);
		
		_buttonL.gameObject.SetActiveRecursively(true);
		_buttonL.collider.enabled = true;
		if(Global.systemLanguage == SystemLanguage.Japanese) 
		{
			_buttonTextL.spriteName = "close_j";
		}
		else
		{
			_buttonTextL.spriteName = "close_e";
		}
	
		_buttonLbg.spriteName = "nemo3";
		_buttonTextL.MakePixelPerfect();
		
		SetButtonColor(_buttonL.gameObject, Color.white);
		
		// Replaces the first spin's gain with the saved total plus the retry's coins.
		Global._allCherryCount = resultCherry + saveAllCherryCount;
		
		if(result == 6f)
		{
			Global.AudioPlay(audioSpinEndRain);
		}
		else
		{
			Global.AudioPlay(audioSpinEnd);
		}
		
		string message = Global.instanse.GetString(EString.eMessageBox_SpinJustEat);
		
		message = message.Replace("[0]", resultCherry.ToString());
		
		_infoL.Text = message;
		
		_infoR.Text = Global.instanse.GetString(EString.eMessageBox_SpinShare);
		
		playSpinEnd = true;
		
		// Multipliers up to 3, exactly 4 and exactly 6 each pick a different second frame; any
		// other value leaves rabbit unchanged.
		if(result <= 3f)
		{
			rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
			rabbit[1] = Resources.Load("Texture/LuckySpin/rb6") as Texture;
		}
		else if(result == 4f)
		{
			rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
			rabbit[1] = Resources.Load("Texture/LuckySpin/rb2") as Texture;
		}
		else if(result == 6f)
		{
			rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
			rabbit[1] = Resources.Load("Texture/LuckySpin/rb3") as Texture;
		}
		
		// A multiplier of 6 spawns the cherry particle prefab, and any multiplier above 1 spawns
		// the plain one; both appear at the same position.
		if(result > 1f)
		{
			if(result == 6f)
			{
				GameObject obj = Resources.Load("Prefab/Particle Cherry") as GameObject;
				particle = null;
				particle = Instantiate(obj) as GameObject;
				particle.transform.position = new Vector3(0, 2.5f, 2.3f);
			}
			else
			{
				GameObject obj = Resources.Load("Prefab/Particle") as GameObject;
				particle = null;
				particle = Instantiate(obj) as GameObject;
				particle.transform.position = new Vector3(0, 2.5f, 2.3f);
			}
		}
		
		int index = 0;
		
		if(result <= 1f)
		{
			_bb.gameObject.SetActive(true);
		}
		else
		{
			// Alternates the two frames every half second for as long as the popup exists.
			while(true)
			{
				_rabbit.mainTexture = rabbit[index % 2];
				_rabbit.MakePixelPerfect();
					
				index++;
				
				yield return new WaitForSeconds(0.5f);
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Starts at 2160 degrees (six full turns) and adds an offset chosen by the retry multiplier.
	/// Branches cover below 1, 2, 3, 4 and 6, using the same offsets GetTargetAngle uses for below
	/// 1, 1, 2, 3 and 5; any other value stops at exactly 2160.
	/// </summary>
	float GetTargetAngle2()
	{
		float targetAngle = 2160f;
		
		//실패
		if(result < 1f)
		{
			targetAngle += Random.Range(157.5f, 202.5f);
		}
		//2배
		else if(result == 2f)
		{
			// The integer overload of Random.Range excludes its maximum, so index is 0, 1 or 2.
			int index = Random.Range(0, 3);
			
			if(index == 0)
			{
				targetAngle = targetAngle;
			}
			else if(index == 1)
			{
				targetAngle += Random.Range(90f, 112.5f);
			}
			else if(index == 2)
			{
				targetAngle += Random.Range(270f, 247.5f);
			}
		}
		//3배
		else if(result == 3f)
		{
			int index = Random.Range(0, 2);
				
			if(index == 0)
			{
				targetAngle += Random.Range(45f, 67.5f);
			}
			else if(index == 1)
			{
				targetAngle += Random.Range(315f, 337.5f);
			}
		}
		//4배
		else if(result == 4f)
		{
			int index = Random.Range(0, 3);
			
			if(index == 0)
			{
				targetAngle += 22.5f;
			}
			else if(index == 1)
			{
				targetAngle += 135f;
			}
			else if(index == 2)
			{
				targetAngle += 292.5f;
			}
		}
		//6배
		else if(result == 6f)
		{
			targetAngle += 225f;
		}
		
		return targetAngle;
	}
	
	/// <summary>
	/// Same six-turn base as GetTargetAngle2, with branches for below 1, 1, 2, 3 and 5. Example: a
	/// multiplier of 5 always lands at 2160 + 225 = 2385.
	/// </summary>
	float GetTargetAngle()
	{
		float targetAngle = 2160f;
		
		//실패
		if(result < 1f)
		{
			targetAngle += Random.Range(157.5f, 202.5f);
		}
		//1배
		else if(result == 1f)
		{
			int index = Random.Range(0, 3);
			
			if(index == 0)
			{
				targetAngle = targetAngle;
			}
			else if(index == 1)
			{
				targetAngle += Random.Range(90f, 112.5f);
			}
			else if(index == 2)
			{
				targetAngle += Random.Range(270f, 247.5f);
			}
		}
		//2배
		else if(result == 2f)
		{
			int index = Random.Range(0, 2);
			
			if(index == 0)
			{
				targetAngle += Random.Range(45f, 67.5f);
			}
			else if(index == 1)
			{
				targetAngle += Random.Range(315f, 337.5f);
			}
		}
		//3배
		else if(result == 3f)
		{
			int index = Random.Range(0, 3);
			
			if(index == 0)
			{
				targetAngle += 22.5f;
			}
			else if(index == 1)
			{
				targetAngle += 135f;
			}
			else if(index == 2)
			{
				targetAngle += 292.5f;
			}
		}
		//5배
		else if(result == 5f)
		{
			targetAngle += 225f;
		}
		
		return targetAngle;
	}
	
	/// <summary>
	/// With in_spin true, sends ",total,1" and animates the wheel; with false, sends ",total,0",
	/// adds the returned coins without animating and calls End.
	/// </summary>
	IEnumerator CoSpinPlay(bool in_spin)
	{
		string value = string.Empty;
		
		// The amount sent is cherries plus levelBonus, matching the figure shown in Start.
		value = value + "," + (Global._cherryCount + levelBonus);
		
		if(in_spin)
		{
			value = value + ",1";
		}
		else
		{
			value = value + ",0";
		}

        CommandManager.instanse.AddCommend("setdmresult.php", value, CommandDelegate_BonusStageResult, true);
		
		while(true)
		{
			if(state_result) break;
			
			yield return null;
		}
		
		float angle = 0f;
		float targetAngle = GetTargetAngle();
		float timer = 0f;
		
		float leftS = 720f;
		
		float speed = (targetAngle - leftS) / 3f;
		
		float ss = speed / leftS;
		
		float tAngle = 0f;
		float tAngleDelta = 0f;
		
		float audioAngle = 0f;
		
		if(in_spin)
		{
			if(Global.instanse._soundEffect) audio.Play();
			
			while(true)
			{
				if(targetAngle - angle < leftS)
				{
					ss = ss - Time.deltaTime * 0.2f;
					if(ss < 0.2f) ss = 0.2f;
					
					timer += Time.deltaTime * ss;
					
					if(timer >= Mathf.PI * 0.5f) timer = Mathf.PI * 0.5f;
					
					tAngleDelta = Mathf.Lerp( angle, targetAngle, Mathf.Sin(timer) ) - tAngle;
				
					tAngle += tAngleDelta;
					
					_spinPlane.rotation = Quaternion.Euler(Vector3.forward * tAngle);
					
					if(timer >= Mathf.PI * 0.5f)
					{
						break;
					}
				}
				else
				{
					tAngleDelta = Time.deltaTime * speed;
					angle += tAngleDelta;
					tAngle = angle;
					
					_spinPlane.rotation = Quaternion.Euler(Vector3.forward * tAngle);
				}
				
				audioAngle += tAngleDelta;
				
				if(audioAngle > 80f)
				{
					if(Global.instanse._soundEffect && audio.isPlaying == false)
					{
						audioAngle = 0f;
						
						audio.Play();
					}
				}
				
				yield return null;
			}
			
			_selectCount.text = result.ToString();
			
			if(result < 1f)
			{
				_selectCount.transform.localScale = new Vector3(50, 50, 0);
			}
			else
			{
				_selectCount.transform.localScale = new Vector3(90, 90, 0);
			}
			
			_totalCherry.text = resultCherry.ToString();
			
			playSpinEnd = true;
			
			// Saved before adding the winnings so that CoSpinPlay2 can later replace this gain.
			saveAllCherryCount = Global._allCherryCount;
			
			Global._allCherryCount += resultCherry;
			
			// A multiplier of 5 plays the rain sound here, where the retry uses 6.
			if(result == 5f)
			{
				Global.AudioPlay(audioSpinEndRain);
			}
			else
			{
				Global.AudioPlay(audioSpinEnd);
			}
        }
		else
		{
			Global._allCherryCount += resultCherry;
			
			End ();
		}
		
		if(in_spin)
		{
			if(result <= 1f)
			{
			}
			else if(result == 2f)
			{
				rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
				rabbit[1] = Resources.Load("Texture/LuckySpin/rb6") as Texture;
			}
			else if(result == 3f)
			{
				rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
				rabbit[1] = Resources.Load("Texture/LuckySpin/rb2") as Texture;
			}
			else if(result == 5f)
			{
				rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
				rabbit[1] = Resources.Load("Texture/LuckySpin/rb3") as Texture;
			}
			
			if(result > 1f)
			{
				if(result == 5f)
				{
					GameObject obj = Resources.Load("Prefab/Particle Cherry") as GameObject;
					particle = null;
					particle = Instantiate(obj) as GameObject;
					particle.transform.position = new Vector3(0, 2.5f, 2.3f);
				}
				else
				{
					GameObject obj = Resources.Load("Prefab/Particle") as GameObject;
					particle = null;
					particle = Instantiate(obj) as GameObject;
					particle.transform.position = new Vector3(0, 2.5f, 2.3f);
				}
			}
			
			if(result <= 1f)
			{
				_bb.gameObject.SetActive(true);
			}
			else
			{
				_rabbit.mainTexture = rabbit[1];
				_rabbit.MakePixelPerfect();
			}
			
			yield return new WaitForSeconds(2f);//연출 기다리는 시간

            // Example retry price: 1000 coins give FloorToInt(2.5) + 1 = 3 gems, and anything
            // under 400 costs 1.
            gemCost = Mathf.FloorToInt(resultCherry / 400f) + 1;
			
			// Hides the right button and shows the gem-priced retry button in its place, pulsing
			// it twice as fast.
			_buttonR.gameObject.SetActiveRecursively(false);
			
			_buttonDiamond.gameObject.SetActiveRecursively(true);

            _buttonDiamond._scaleSpeed *= 2f;
			
			_price.text = gemCost.ToString();

            SetButtonColor(_buttonL.gameObject, Color.white);

			_buttonTextL.transform.parent.parent.collider.enabled = true;
			string message = Global.instanse.GetString(EString.eMessageBox_SpinJustEat);

			message = message.Replace("[0]", resultCherry.ToString());
			
			_infoL.Text = message;
			
			string message2 = Global.instanse.GetString(EString.eMessageBox_SpinTry);
			message2 = message2.Replace("[0]", resultCherry.ToString());
			// Here [1] shows six times the coins, where Start showed five times the cherries plus
			// bonus.
			message2 = message2.Replace("[1]", (resultCherry * 6).ToString());
			
			_infoR.Text = message2;

            Global.AudioPlay(Global.instanse._audioGetCherry);
			
			_spinPos.Reset();
			_spinPos.Play(true);
			
			// Unloads the first wheel's textures before loading the retry versions, so OnDestroy
			// later unloads the ones currently in the fields.
			Resources.UnloadAsset(_textureSpinBg);
			Resources.UnloadAsset(_textureSpin);
			_textureSpinBg = Resources.Load("Texture/LuckySpin/spinM2") as Texture;
			_textureSpin = Resources.Load("Texture/LuckySpin/spinBg2") as Texture;
			
			_spinBg.mainTexture = _textureSpinBg;
			_spin.mainTexture = _textureSpin;
			
			playAllEnd = true;
			
			int index = 0;
			
			if(result <= 1f)
			{
			}
			else
			{
				// Checks bTryRetrySpin after each half-second wait, so the loop stops within one
				// frame interval after BtnRetry sets it.
				while(true)
				{
					_rabbit.mainTexture = rabbit[index % 2];
					_rabbit.MakePixelPerfect();
					
					index++;
					
					yield return new WaitForSeconds(0.5f);
					
					if(bTryRetrySpin)
					{
						break;
					}
				}
			}
        }

		playAllEnd = true;

        yield return null;
	}
	
	/// <summary>
	/// If CheckJson returns true, the delegate stops without applying the reply; a result code
	/// other than 1 leaves state_result false, so CoSpinPlay keeps polling.
	/// </summary>
	IEnumerator CommandDelegate_BonusStageResult(int in_result, string in_data)
	{
		if(CommandManager.CheckJson<Protocol_Spin>(in_data)) yield break;
		
		if(in_result == 1)
		{
			_result = JsonReader.Deserialize<Protocol_Spin>(in_data);
			
			resultCherry = _result.coin;
			result = _result.multi;
			
			// On success, sets _dailyMissionType to -1 and calls CloverAdd(1) as well as storing
			// coins and multiplier.
			Global._dailyMissionType = -1;
			
			state_result = true;

            Global.instanse.CloverAdd(1);
        }
		
		yield return null;
	}
	
	IEnumerator CommandDelegate_BonusStageResult2(int in_result, string in_data)
	{
		if(CommandManager.CheckJson<Protocol_Spin>(in_data)) yield break;
		
		if(in_result == 1)
		{			
			_result = JsonReader.Deserialize<Protocol_Spin>(in_data);
			
			resultCherry = _result.coin;
			result = _result.multi;
			
			// Takes the server's gem count as is; this is where the retry's gem cost shows up on
			// the client.
			Global._gemCount = _result.jewel;
			
			state_result2 = true;
        }
		
		yield return null;
	}
	
	/// <summary>
	/// With rate 2, (int)(lightTimer * 2) changes every quarter second, and with rate 0.5 every
	/// second. After a stop, all lights switch together; otherwise even and odd lights are in
	/// opposite states.
	/// </summary>
	void Update()
	{
		if(playSpinEnd)
		{
			lightTimer += Time.deltaTime * 2f;
			
			for(int i = 0;i < _light.Length;i++)
			{
				if((int)(lightTimer * 2f) % 2 == 1)
				{
					_light[i].spriteName = "spinLightOff";
					_light[i].MakePixelPerfect();
				}
				else
				{
					_light[i].spriteName = "spinLightOn";
					_light[i].MakePixelPerfect();
				}
			}
		}
		else
		{
			// A retry or a started spin blinks four times as fast as the idle rate.
			if(bTryRetrySpin)
			{
				lightTimer += Time.deltaTime * 2f;
			}
			else if(coSpinStart)
			{
				lightTimer += Time.deltaTime * 2f;
			}
			else
			{
				lightTimer += Time.deltaTime * 0.5f;
			}
			
			for(int i = 0;i < _light.Length;i++)
			{
				if( (int)(lightTimer * 2f) % 2 == 1)
				{
					if(i % 2 == 1)
					{
						_light[i].spriteName = "spinLightOff";
					}
					else
					{
						_light[i].spriteName = "spinLightOn";
					}
					
					_light[i].MakePixelPerfect();
				}
				else
				{
					if(i % 2 == 0)
					{
						_light[i].spriteName = "spinLightOff";
					}
					else
					{
						_light[i].spriteName = "spinLightOn";
					}
					
					_light[i].MakePixelPerfect();
				}
			}
		}
	}
	
	/// <summary>
	/// Unloads the cherry texture, the current wheel textures and any rabbit frames that were
	/// loaded; prefabs and audio are left loaded.
	/// </summary>
	void OnDestroy() 
	{
		Resources.UnloadAsset(_textureCherry);
		Resources.UnloadAsset(_textureSpin);
		Resources.UnloadAsset(_textureSpinBg);
		
		if(rabbit[0] != null)Resources.UnloadAsset(rabbit[0]);
		if(rabbit[1] != null)Resources.UnloadAsset(rabbit[1]);
	}
}
