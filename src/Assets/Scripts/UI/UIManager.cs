/*
 * Drives the NGUI in-game HUD. Each frame, Update copies the score, remaining time, rainbow
 * progress and cherry count from Global into labels and sliders, and flashes a hurry-up rabbit in
 * the last five seconds. Other code calls the public methods to spawn floating score, damage,
 * combo and lucky labels as children of panels. Awake publishes the component through instanse,
 * and Start then Reflesh choose the top-bar layout for credit, bonus, boss or normal stages.
 * ShowNowScore and AddScore also write Global._score.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public UILabel ScoreCount;
	public TweenScale ScoreTweenScale;
	
	public UILabel SwipeCount;
	public TweenPosition tweenSwipeCount;
	
	public UITexture _menuBack;
	
	public UILabel _cherryCount;
	public UISlider RainbowBar;
	
	public UIPanel _uiPanel;
	Texture _textureTopUIBgNight;
	public UIPanel _panelBlock;
	public UIPanel _panelBlockBack;
	
	public GameObject _objScore;
	public GameObject _objScoreF;
	public GameObject _objDamage;
	public UISprite _uiRenderQueue;
	public GameObject _objCombo;
	public GameObject _objLucky;
	public GameObject _objBlueberry;
	public GameObject _uiCherryIcon;

	GameObject _combo;
	public UITexture _hurryUp;
	public GameObject _objRainbowBar;
	
	public GameObject _objMountain;
	public GameObject _objGrass;
	
	public UIPanel _uiPanelTimer;
	public UISlider _timeBar;
	public UISlicedSprite _timeBarColor;
	public UISprite _rainbowIcon;
	
	public Texture[] _hurryRabbit;
	
	public UISprite _eventBlueberry;
	
	GameObject _scoreNow;
	
	public UITexture _bossImg;
	public GameObject _objComboLabelEffectX2;
	public GameObject _objComboLabelEffectX3;
	GameObject _comboLabelEffectX2;
	GameObject _comboLabelEffectX3;
	public GameObject _btnEsc;

	bool showHurryUp;
	int rabbitIndex;

	public UIManager ()
	{
	}
	
	/// <summary>
	/// Set in Awake, so it is usable only after this component has woken; a later instance
	/// overwrites it.
	/// </summary>
	public static UIManager instanse = null;
	void Awake()
	{
		// _btnEsc is kept only when Global.instanse.koreaTest is true.
		if(!Global.instanse.koreaTest) Destroy(_btnEsc);
		instanse = this;
	}

	void Start ()
	{
		// Queue 2997 sits just below Unity's Transparent queue (3000), so the scenery draws behind
		// the 3002 background and the 3004 hurry-up banner set below.
		_objMountain.renderer.material.renderQueue = 2997;
		_objGrass.renderer.material.renderQueue = 2997;
		if(!Global._gameEventBlueberry)
		{
			Destroy(_eventBlueberry.gameObject);
		}else
		{
			// In bonus stages both ends of the blueberry badge's tween move 410 units right, so it
			// animates along the same path shifted sideways.
			if(Global.instanse._bonusStage)
			{
				TweenPosition a = _eventBlueberry.GetComponent<TweenPosition>();
				a.from += 410f * Vector3.right;
				a.to += 410f * Vector3.right;
			}
		}
		Reflesh();
	}

	/// <summary>
	/// Picks one top-bar layout. A credit game hides timer, score, rainbow bar and cherries and
	/// shows the logo at 0.4 scale. A bonus stage swaps the background and moves the cherries 413
	/// units right. A boss stage shows a language-specific image. Any other stage shows the score.
	/// The bonus shift is relative, so each extra call moves the cherries another 413 units.
	/// </summary>
	public void Reflesh ()
	{
		_menuBack.material.renderQueue = 3002;
		if(Global.craditGame)
		{
			_uiPanelTimer.gameObject.SetActiveRecursively(false);
			ScoreCount.gameObject.SetActiveRecursively(false);
			_objRainbowBar.SetActiveRecursively(false);
			_uiCherryIcon.gameObject.SetActiveRecursively(false);
			_cherryCount.gameObject.SetActiveRecursively(false);
			
			// The loaded texture is kept in _textureTopUIBgNight so OnDestroy can unload it.
			_textureTopUIBgNight  = Resources.Load("companyLogo") as Texture;
			_menuBack.mainTexture = _textureTopUIBgNight;
			_menuBack.MakePixelPerfect();
			_menuBack.cachedTransform.localScale *= 0.4f;
			_menuBack.cachedTransform.localPosition = new Vector3(-174, 470,0);
		}else 
		{
			if(Global.instanse._bonusStage)
			{
				ScoreCount.gameObject.SetActiveRecursively(false);
				_textureTopUIBgNight  = Resources.Load ("Texture/bonusTopUIBg") as Texture;
				_menuBack.mainTexture = _textureTopUIBgNight;
				_menuBack.MakePixelPerfect();
				
				_objRainbowBar.SetActiveRecursively(false);
				_uiCherryIcon.transform.localPosition += Vector3.right * 413;
				_cherryCount.transform.localPosition += Vector3.right * 413;
			}else if(Global.IsBossStage())
			{
				_bossImg.material = null;
				// Japanese gets the _j texture; every other language gets _e.
				if(Global.systemLanguage == SystemLanguage.Japanese)
				{
					_bossImg.mainTexture = Resources.Load("Texture/btnBossBattle_j")as Texture2D;
				}else
				{
					_bossImg.mainTexture = Resources.Load("Texture/btnBossBattle_e")as Texture2D;
				}
				_bossImg.gameObject.SetActive(true);
				ScoreCount.gameObject.SetActive(false);
			}else
			{
				ScoreCount.gameObject.SetActiveRecursively(true);
			}
		}
	}
	
	public void HideHurryUp()
	{
		TweenPosition a = _hurryUp.GetComponent<TweenPosition>();
		a.Play(false);
	}
	
	public void HideByResultPopup()
	{
		_uiPanel.gameObject.SetActiveRecursively(false);
		_panelBlock.gameObject.SetActiveRecursively(false);
		_panelBlockBack.gameObject.SetActiveRecursively(false);
	}

	void OnDestroy ()
	{
		// Only the background loaded in Reflesh is released; the field is null on boss and normal
		// stages, so nothing is unloaded there.
		if(_textureTopUIBgNight != null)
			Resources.UnloadAsset(_textureTopUIBgNight);
	}

	void Update ()
	{
		// Bonus stages skip the score label, which Reflesh hid.
		if(!Global.instanse._bonusStage)
		{
			SetScore(Global._score);
		}
		SetTimeProgress ();
		SetRainbowProgress ();
		SetCherry(Global._cherryCount);
		if(Global._leftGameTime <= 5)
		{
			// (int)(Time.time*5)%2 flips between 0 and 1 every 0.2 s and picks one of the first
			// two _hurryRabbit textures, e.g. Time.time 3.1 gives 15 % 2 = 1.
			int hurryIndex = (int)(Time.time*5)%2;
			// On the first frame in the hurry window the banner is activated and given queue 3004,
			// above the 3002 background; showHurryUp is never reset in this class, so this runs
			// once.
			if(!showHurryUp)
			{
				showHurryUp = true;
				_hurryUp.gameObject.SetActiveRecursively(true);
				rabbitIndex = hurryIndex;
				_hurryUp.mainTexture = _hurryRabbit[hurryIndex];
				_hurryUp.MakePixelPerfect();
				_hurryUp.material.renderQueue = 3004;
			}
			// The texture and size are refreshed only when the index flips, not on every frame.
			if(rabbitIndex != hurryIndex)
			{
				rabbitIndex = hurryIndex;
				_hurryUp.mainTexture = _hurryRabbit[hurryIndex];
				_hurryUp.MakePixelPerfect();
			}
		}
	}
	
	public void ShowDamage (int in_damage, Vector3 in_pos)
	{
		// The label is parented to BlockManager's block panel and placed at the world position;
		// the tween start is read after placement, so the rise of 30 local units begins where it
		// was put.
		GameObject label = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, _objDamage);
		label.transform.position = in_pos;
		label.GetComponent<UILabel>().text = in_damage.ToString();
		TweenPosition b = label.GetComponent<TweenPosition>();
		b.from = label.transform.localPosition;
		b.to = b.from + Vector3.up*30;
	}
	
	public void HideNowScore ()
	{
		// Starts the colour tween on the pending score label and drops the reference, so the next
		// ShowNowScore creates a new label.
		if(_scoreNow != null)
		{
			TweenColor b = _scoreNow.GetComponent<TweenColor>();
			b.Reset();
			b.Play(true);
			_scoreNow = null;
		}
	}
	
	/// <summary>
	/// While in_end is false, one pending label is reused: its text changes and its scale and rise
	/// tweens restart. With in_end true, it grows to 50 instead of 40, in_score is banked and the
	/// label is released after its colour tween starts.
	/// </summary>
	public void ShowNowScore (int in_score, Vector3 in_pos, int in_kind, bool in_end)
	{
		if(Global.instanse._bonusStage || Global.craditGame) return;
		
		if (_scoreNow == null)
		{
			GameObject label = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, _objScoreF);
			_scoreNow = label;
		
		}
		_scoreNow.transform.position = in_pos;
		_scoreNow.GetComponent<UILabel>().text = in_score.ToString();
		TweenScale a = _scoreNow.GetComponent<TweenScale>();
		if(!in_end)
		{
			// The scale tween holds x at 40 and grows y from 0.1, so the label unfolds vertically.
			a.from = new Vector3(40, 0.1f, 0.1f);
			a.to = new Vector3(40, 40, 0.1f);
		}else 
		{
			a.from = new Vector3(50, 0.1f, 0.1f);
			a.to = new Vector3(50, 50, 0.1f);
		}
		TweenPosition b = _scoreNow.GetComponent<TweenPosition>();
		// The rise starts 90 units above the label's current local position and ends 30 units
		// higher.
		b.from = _scoreNow.transform.localPosition + Vector3.up*90;
		b.to = b.from + Vector3.up*30;
		b.Reset();
		b.Play(true);
		a.Reset();
		a.Play(true);
		beforeScore = in_score;
		if(in_end)
		{
			// The score is added only on the final call; earlier calls just display it.
			Global._score += in_score;
			TweenColor c = _scoreNow.GetComponent<TweenColor>();
			c.Reset();
			c.Play(true);
			_scoreNow = null;
		}
	}

	int beforeScore;
	
	/// <summary>
	/// Unlike ShowNowScore, this adds to Global._score at once and spawns a new label on each call;
	/// in_scale (default 50) is the final uniform scale, grown from a flat 0.01 height.
	/// </summary>
	public void AddScore (int in_score, Vector3 in_pos, float in_scale = 50)
	{
		if(Global.instanse._bonusStage || Global.craditGame) return;
		Global._score += in_score;
		GameObject label = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, _objScore);
		label.transform.position = in_pos;
		label.GetComponent<UILabel>().text = in_score.ToString();
		TweenScale a = label.GetComponent<TweenScale>();
		a.from = new Vector3(in_scale, 0.01f, 0.01f);
		a.to = new Vector3(in_scale, in_scale, in_scale);
		TweenPosition b = label.GetComponent<TweenPosition>();
		b.from = label.transform.localPosition;
		b.to = b.from + Vector3.up*30;
	}
	
	public void ShowCombo ()
	{
		// Destroying the previous label first keeps at most one combo label on screen.
		if(_combo != null)
		{
			Destroy(_combo);
			_combo = null;
		}
		_combo = NGUITools.AddChild(_uiPanel.gameObject, _objCombo);
		_combo.transform.position = new Vector3(-2.5f,180,0);
		_combo.transform.localScale = Vector3.one * 52;
		
		// NGUI colour tags draw the count in white before COMBOS, e.g. a count of 7 gives
		// [FFFFFF]7[-]COMBOS.
		_combo.GetComponent<UILabel>().text = "[FFFFFF]" + Global._comboCount.ToString() +"[-]COMBOS";
		
		// Badges appear only with fever upgrades on a basic stage. Grade 2 replaces the x2 badge.
		// Grade 3 removes any x2 badge and replaces the x3 badge. Other grades leave existing
		// badges in place.
		if(Global._enableFeverUpgrade && Global.instanse.isBasicStage())
		{
			if(Global._feverGrade == 2)
			{
				if(_comboLabelEffectX2 != null)
				{
					Destroy(_comboLabelEffectX2);
					_comboLabelEffectX2 = null;
				}
				
				_comboLabelEffectX2 = NGUITools.AddChild(_uiPanel.gameObject, _objComboLabelEffectX2);
				_comboLabelEffectX2.transform.position = new Vector3(-243,154,1);
				_comboLabelEffectX2.transform.localScale = Vector3.one * 256;
				
			}
			else if(Global._feverGrade == 3)
			{
				if(_comboLabelEffectX2 != null)
				{
					Destroy(_comboLabelEffectX2);
					_comboLabelEffectX2 = null;
				}
				if(_comboLabelEffectX3 != null)
				{
					Destroy(_comboLabelEffectX3);
					_comboLabelEffectX3 = null;
				}
				_comboLabelEffectX3 = NGUITools.AddChild(_uiPanel.gameObject, _objComboLabelEffectX3);
				_comboLabelEffectX3.transform.position = new Vector3(-243,154,1);
				_comboLabelEffectX3.transform.localScale = Vector3.one * 256;
			}
		}
	}
	
	public void ShowLucky (Vector3 in_pos)
	{
		GameObject label = NGUITools.AddChild(_uiPanel.gameObject, _objLucky);
		label.transform.position = in_pos;
		
		// The label rises 100 local units from where it was placed and is then sized to its
		// texture.
		TweenPosition move = label.GetComponent<TweenPosition>();
		move.from = label.transform.localPosition;
		move.to = label.transform.localPosition + Vector3.up*100;
		label.GetComponent<UITexture>().MakePixelPerfect();
	}
	
	public void ShowBlueberry(Vector3 in_pos)
	{
		GameObject label = NGUITools.AddChild(_uiPanelTimer.gameObject, _objBlueberry);
	}
	
	void SetScore (int in_score)
	{
		// Comparing with _tempScore means the text and pulse tween update only on change; N0 adds
		// group separators, e.g. 12345 becomes 12,345 under an English culture.
		if(_tempScore != in_score)
		{
			_tempScore = in_score;
			ScoreCount.text = string.Format("{0:N0}", in_score);
			ScoreTweenScale.Reset();
			ScoreTweenScale.Play(true);
		}
	}

	void SetCherry (int in_count)
	{
		_cherryCount.text = in_count.ToString();
	}
	
	void SetRainbowProgress ()
	{
		// The fill is points over a threshold that grows by _rainbowMakeAddScore per rainbow made,
		// e.g. 150 points, base 300, 2 rainbows and a step of 100 give 150/500 = 0.3.
		RainbowBar.sliderValue = (float)Global._rainbowPoint / (float)(Global._rainbowMakeScore + Global._rainbowCount * Global._rainbowMakeAddScore);
	}
	
	int _tempScore;
	int _tempSwipeCount;
	void SetTimeProgress ()
	{
		// Seconds are rounded up, so 4.2 s shows 5.
		int time = Mathf.CeilToInt(Global._leftGameTime);
		if (Global._leftGameTime <= 5)
		{
			// (int)(t*10)%2 flips every 0.1 s of remaining time, alternating a white label with a
			// red bar and a red label with a yellow bar.
			if ((int)(Global._leftGameTime*10)%2 == 0)
			{
				SwipeCount.color = Color.white;
				_timeBarColor.color = new Color(1,0.3f,0.3f);
			}
			else
			{
				SwipeCount.color = new Color(1,0.3f,0.3f);
				_timeBarColor.color = new Color(1,0.84f,0.1f);
			}
		}
		// The label and its tween update only when the displayed second changes.
		if(_tempSwipeCount != time)
		{
			_tempSwipeCount = time;
			SwipeCount.text = time.ToString();
			tweenSwipeCount.Reset();
			tweenSwipeCount.Play(true);
		}
		// Bonus stages measure the bar against their own length.
		if(Global.instanse._bonusStage)
		{
            _timeBar.sliderValue = Global._leftGameTime/Global._bonusGameTime;

        }else 
		{

            _timeBar.sliderValue = Global._leftGameTime/Global._gameTime;

        }
	}

	public void OnPause()
	{
		// The pause popup opens only during play with more than one second left.
		if(GameManager.instanse.State == GameState.ePlay && Global._leftGameTime > 1)
			TopUIManager.instance.OpenPausePopup();
	}
	
	void OnRestart()
	{
		Application.LoadLevel("Game");
	}
	
	public void OnGameStart()
	{
	}
	
	public void OnGameEnd()
	{
	}
	
	void BtnEsc()
	{
		// Drops the remaining time to 1 s, which also puts the HUD into its hurry-up state.
		Global._leftGameTime = 1;
	}
}
