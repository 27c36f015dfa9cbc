/*
 * Shows the end-of-game score popup and sells an extra item for gems, with an animated mode when
 * Global._magicSecondsOnOff is 1. Each purchase button queues "useitem.php" through
 * CommandManager. Only when its callback gets result 1 does it deduct gems locally, grey out and
 * lock the buttons, and hand the next step to the Box_g component on _boxGroup. Public methods
 * such as SecondsButtonOn and ShowSelectBubble let other components restore buttons and show the
 * talk bubble. Button handlers are rewired by name on UIButtonPoko as the flow advances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;

public class PopupMagicSeconds : PopupBase
{
	
	/// <summary>
	/// Static, so its value survives after the popup is destroyed. Start resets it to 0 and
	/// OnDestroy sets it to 1. StartMagicSeconds, BtnStart and the non-animated purchase path set
	/// it to 2.
	/// </summary>
	public static int _state = 0;
	
	public UILabel _totalScore;
	public UILabel _bestScore;
	public UILabel _price;
	public UISprite _event;
	public UISysFontLabel _description;

	/// <summary>
	/// Filled in by whoever opens the popup, before Start formats it into _totalScore.
	/// </summary>
	[System.NonSerialized]
	public int score;
	
	public UILabel _totalScoreText;
	public UILabel _bestScoreText;
	
	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	
	
	/// <summary>
	/// Set in Awake so other components can reach the open popup.
	/// </summary>
	public static PopupMagicSeconds instance = null;
	
	private Texture _texture1;
	private Texture _texture2;
	
	public GameObject _boxGroup;
	public GameObject btnbuy;
	public GameObject btnclose;
	public GameObject btnOneMore;
	
	public GameObject talkBubble;
	public GameObject talk1;
	public GameObject talk2;
	
	public UITexture[] _bg;
	public UITexture[] _magic;
	public UITexture _grandFather;
	
	public static List<int> _itemType = new List<int>();
	
	public UILabel _morePrice;
	public UISprite _moreEvent;
	
	public UISprite _moreText;
	public UISprite _startText;

	void Awake ()
	{
		instance = this;
		
		// In animated mode the textures from Global replace the scene's own. _bg and _magic need
		// at least as many entries as the Global arrays, or the indexing throws.
		if(Global._magicSecondsOnOff == 1){
			for(int i = 0; i < Global._magicSecondsBg.Length; i++){
				_bg[i].GetComponent<UITexture>().mainTexture = Global._magicSecondsBg[i];
			}
			for(int i = 0; i < Global._magicSecondsMagic.Length; i++){
				_magic[i].GetComponent<UITexture>().mainTexture = Global._magicSecondsMagic[i];
			}
			_grandFather.mainTexture = Global._magicSecondsGrandFather[0];
		}
		
	}

	// Use this for initialization
	void Start () {
		// Japanese swaps fonts, captions and sprite or texture names. MakePixelPerfect after each
		// change resizes the widget to the new image.
		if(Global.systemLanguage == SystemLanguage.Japanese){
			_totalScoreText.font = Global.instanse._shadowFont_j;
			_bestScoreText.font = Global.instanse._shadowFont_j;
			
			_totalScoreText.text = "今回のスコア";
			_bestScoreText.text = "ベストスコア";
			
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
			if(Global._magicSecondsOnOff == 1){
				_startText.spriteName = "resultReady_j";
				_startText.MakePixelPerfect();
				_moreText.spriteName = "onemore_j";
				_moreText.MakePixelPerfect();
				
				UITexture _text;
	
				_text = talk1.GetComponent<UITexture>();
				_text.material = null;
				_text.mainTexture = Resources.Load("Texture/MagicSeconds/text1_j") as Texture2D;
				_text.MakePixelPerfect();
				
				_text = talk2.GetComponent<UITexture>();
				_text.material = null;
				_text.mainTexture = Resources.Load("Texture/MagicSeconds/text2_j") as Texture2D;
				_text.MakePixelPerfect();
			}
		} else {
			_totalScoreText.text = "TOTAL SCORE";
			_bestScoreText.text = "BEST SCORE";
		}
		
		transform.localPosition = new Vector3(0,0,650);
		PopupBaseStart(true);
		// Reset on every opening, so a value left by an earlier popup does not carry over.
		_state = 0;
		
		_price.text = Global._bonusItemCost.ToString();
		
		
		// "{0:N0}" adds group separators and drops decimals. For example, a score of 1234567 shows
		// as 1,234,567 under an English culture.
		_totalScore.text = string.Format("{0:N0}",score);
		_bestScore.text = string.Format("{0:N0}",Global._bestScore);
		
		// On boss stages both scores and their captions are hidden outright, and ScoreAnimation
		// does not fade them in.
		if(Global.IsBossStage()){
			_totalScore.gameObject.SetActiveRecursively(false);	
			_bestScore.gameObject.SetActiveRecursively(false);	

			_totalScoreText.gameObject.SetActiveRecursively(false);
			_bestScoreText.gameObject.SetActiveRecursively(false);
		}
		
		if(Global._magicSecondsOnOff == 1){
			_boxGroup.GetComponent<Box_g>().ScoreFatherAnimation();
		
			StartCoroutine(ScoreAnimation());
		}
		
		string description = Global.instanse.GetString(EString.eRandomItem_MagicSeconds);
		
		// Every "10" in the localized text is replaced, so if LevelManager._gameEndTime_ItemSecond
		// is 15, each 10 reads 15.
		_description.Text = description.Replace("10",LevelManager._gameEndTime_ItemSecond.ToString());
		
		// When the item costs 7 or more, the _event sprite is removed permanently.
		if(Global._bonusItemCost >= 7){
			Destroy(_event.gameObject);
		}

	}

	/// <summary>
	/// Called by name from the button. StartMagicSeconds and BtnStart reuse it after setting _state
	/// to 2.
	/// </summary>
	void BtnClose ()
	{
		PopupBaseDestroy(false);
	}
	
	/// <summary>
	/// Costs a fixed 3 gems. The request string becomes ",3,J0,5" on iPhone and ",3,J1,5"
	/// elsewhere. With fewer than 3 gems, the gem-empty dialog opens and nothing is sent.
	/// </summary>
	void BtnOneMore ()
	{
		
		if(Global._gemCount >= 3){
			string par = string.Empty;
			par += ("," + "3");
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				par += ("," + "J0");
			} else {
				par += ("," + "J1");
			}
			par += ("," + "5");
		
			CommandManager.instanse.AddCommend("useitem.php", par, CommandDelegate_UseItem2, true);
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	/// <summary>
	/// Runs when the server request finishes. On result 1 it subtracts the 3 gems, locks both
	/// buttons and fades out the bubble and the second talk text. It also rewires the one-more
	/// button to BtnLastSelect, so the next press takes the final-selection path. Any other result
	/// changes nothing.
	/// </summary>
	private IEnumerator CommandDelegate_UseItem2(int in_result, string in_data)
	{
		if(in_result == 1){
			Global._gemCount-=3;
			
			TopUIManager.instance.ShopColliderOnOff(false);
			
			SetButtonColor(btnclose,new Color(0.5f,0.5f,0.5f));
			SetButtonColor(btnOneMore,new Color(0.5f,0.5f,0.5f));
			
			btnclose.GetComponent<BoxCollider>().enabled = false;
			btnOneMore.GetComponent<BoxCollider>().enabled = false;
			
			ActiveFalseObject(talkBubble, 0.5f);
			
			ActiveFalseObject(talk2);
			
			_boxGroup.GetComponent<Box_g>()._OneMoreSelect();
			btnOneMore.GetComponent<UIButtonPoko>().functionName = "BtnLastSelect";
		}
		yield return null;
	}
	
	/// <summary>
	/// Same request as BtnOneMore, but with Global._bonusItemCost as the amount. For example, a
	/// cost of 5 gives ",5,J1,5" on non-iPhone platforms.
	/// </summary>
	void BtnBuy () {
		if(Global._gemCount >= Global._bonusItemCost){
			string par = string.Empty;
			par += ("," + Global._bonusItemCost);
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				par += ("," + "J0");
			} else {
				par += ("," + "J1");
			}
			par += ("," + "5");
		
			CommandManager.instanse.AddCommend("useitem.php", par, CommandDelegate_UseItem, true);
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	/// <summary>
	/// In animated mode, success locks buy and close, fades the scores out and rewires close to
	/// StartMagicSeconds before Box_g starts its animation. Otherwise it sets _state to 2 and
	/// closes at once. Gems are subtracted only here, after the server accepted.
	/// </summary>
	private IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
	{
		if(in_result == 1){
			if(Global._magicSecondsOnOff == 1){
				TopUIManager.instance.ShopColliderOnOff(false);
				
				SetButtonColor(btnbuy,new Color(0.5f,0.5f,0.5f));
				SetButtonColor(btnclose,new Color(0.5f,0.5f,0.5f));
				
				btnbuy.GetComponent<BoxCollider>().enabled = false;
				btnclose.GetComponent<BoxCollider>().enabled = false;
				
				Global._gemCount-=Global._bonusItemCost;
				ActiveFalseObject(_totalScore.gameObject);
				ActiveFalseObject(_totalScoreText.gameObject);
				ActiveFalseObject(_bestScore.gameObject);
				ActiveFalseObject(_bestScoreText.gameObject);
				
				if(!Global.IsBossStage()){
					ActiveFalseObject(talkBubble, 0.5f);
				}
				
				btnclose.GetComponent<UIButtonPoko>().functionName = "StartMagicSeconds";
			
				_boxGroup.GetComponent<Box_g>()._StartAnimation();
			} else {
				_state = 2;
				Global._gemCount-=Global._bonusItemCost;
				
				PopupBaseDestroy(false);
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Recursively tints the object and every descendant that has a UIWidget. 0.5 grey marks a
	/// button as disabled and white restores it.
	/// </summary>
	void SetButtonColor(GameObject in_button, Color in_color){
		
		UIWidget widget = in_button.GetComponent<UIWidget>();
		if(widget != null){
			widget.color = in_color;
		}
		
		for(int i = 0 ; i < in_button.transform.childCount;i++ ){
			SetButtonColor(in_button.transform.GetChild(i).gameObject,in_color);
		}
		
	}

	/// <summary>
	/// Hides the top UI and marks _state as 1. Each texture field is unloaded only if it was set.
	/// </summary>
	void OnDestroy () {
		TopUIManager.instance.HideAll();
		_state = 1;
		
		if(_texture1 != null){
			Resources.UnloadAsset(_texture1);
		}
		
		if(_texture2 != null){
			Resources.UnloadAsset(_texture2);
		}
	}
	
	/// <summary>
	/// Marks the bought item for use, then closes. It is wired to the close button after a
	/// successful animated purchase.
	/// </summary>
	public void StartMagicSeconds(){
		_state = 2;
		BtnClose();
	}
	
	/// <summary>
	/// _btn 1 toggles the buy button, and 2 toggles close and one-more together. Any other value
	/// does nothing. Tint, collider and active state all follow _onoff.
	/// </summary>
	public void _OnOffBtn(int _btn,bool _onoff){
		
		if(_btn == 1){
			OnOffBtn(btnbuy,_onoff);
			btnbuy.SetActive(_onoff);
		} else if(_btn == 2){
			OnOffBtn(btnclose,_onoff);
			OnOffBtn(btnOneMore,_onoff);
			btnclose.SetActive(_onoff);
			btnOneMore.SetActive(_onoff);
		}
	}
	
	public void OnOffBtn(GameObject _btn, bool _onoff){
		
		if(_onoff){
			SetButtonColor(_btn,new Color(1f,1f,1f));
			_btn.GetComponent<BoxCollider>().enabled = true;
		} else {
			SetButtonColor(_btn,new Color(0.5f,0.5f,0.5f));
			_btn.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	/// <summary>
	/// Swaps the buy button for close and one-more, re-enables them at full colour and turns the
	/// shop collider back on. This undoes the lock set in CommandDelegate_UseItem.
	/// </summary>
	public void SecondsButtonOn(){
		btnbuy.SetActive(false);
		btnOneMore.SetActive(true);
		btnclose.SetActive(true);
		
		btnclose.GetComponent<BoxCollider>().enabled = true;
		btnOneMore.GetComponent<BoxCollider>().enabled = true;
		
		SetButtonColor(btnclose,new Color(1f,1f,1f));
		SetButtonColor(btnOneMore,new Color(1f,1f,1f));
		
		TopUIManager.instance.ShopColliderOnOff(true);
	}
	
	/// <summary>
	/// Reached once CommandDelegate_UseItem2 rewires the one-more button. It sends the same 3-gem
	/// request, and its callback locks both buttons and calls Box_g._LastSelect.
	/// </summary>
	void BtnLastSelect(){
		
		if(Global._gemCount >= 3){
			string par = string.Empty;
			par += ("," + "3");
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				par += ("," + "J0");
			} else {
				par += ("," + "J1");
			}
			par += ("," + "5");
		
			CommandManager.instanse.AddCommend("useitem.php", par, CommandDelegate_UseItem3, true);
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	private IEnumerator CommandDelegate_UseItem3(int in_result, string in_data)
	{
		if(in_result == 1){
			Global._gemCount-=3;
			
			TopUIManager.instance.ShopColliderOnOff(false);
			
			SetButtonColor(btnclose,new Color(0.5f,0.5f,0.5f));
			SetButtonColor(btnOneMore,new Color(0.5f,0.5f,0.5f));
			
			btnclose.GetComponent<BoxCollider>().enabled = false;
			btnOneMore.GetComponent<BoxCollider>().enabled = false;
			
			_boxGroup.GetComponent<Box_g>()._LastSelect();
		}
		yield return null;
	}
	
	/// <summary>
	/// Fades the object from _alpha down to 0 over 0.5 s. The object must carry a TweenAlpha
	/// component.
	/// </summary>
	private void ActiveFalseObject(GameObject _obj,float _alpha = 1){
		TweenAlpha _tween = _obj.GetComponent<TweenAlpha>() as TweenAlpha;
		_tween.Reset();
		_tween.alpha = _alpha;
		_tween.from  = _alpha;
		_tween.to  = 0f;
		_tween.duration = 0.5f;
		_tween.enabled = true;
	}
	
	/// <summary>
	/// Mirror of ActiveFalseObject: fades from 0 up to _alpha over 0.5 s.
	/// </summary>
	private void ActiveTrueObject(GameObject _obj,float _alpha = 1){
		TweenAlpha _tween = _obj.GetComponent<TweenAlpha>() as TweenAlpha;
		_tween.Reset();
		_tween.alpha = 0f;
		_tween.from  = 0f;
		_tween.to  = _alpha;
		_tween.duration = 0.5f;
		_tween.enabled = true;
	}
	
	/// <summary>
	/// Non-boss timing: bubble at 1 s, best score at 1.5 s, total score at 2.3 s, and buy and close
	/// accept taps at 2.8 s. Boss stages only wait 0.5 s before enabling the two buttons.
	/// </summary>
	private IEnumerator ScoreAnimation(){
		if(!Global.IsBossStage()){
			yield return new WaitForSeconds(1f);
			ActiveTrueObject(talkBubble, 0.5f);
			
			yield return new WaitForSeconds(0.5f);
			ActiveTrueObject(_bestScore.gameObject);
			ActiveTrueObject(_bestScoreText.gameObject);
			yield return new WaitForSeconds(0.8f);
			ActiveTrueObject(_totalScore.gameObject);
			ActiveTrueObject(_totalScoreText.gameObject);
			yield return new WaitForSeconds(0.5f);
			
			btnbuy.GetComponent<BoxCollider>().enabled = true;
			btnclose.GetComponent<BoxCollider>().enabled = true;
			yield return null;
		} else {
			yield return new WaitForSeconds(0.5f);
			btnbuy.GetComponent<BoxCollider>().enabled = true;
			btnclose.GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// _talk 0 shows talk2 and any other value shows talk1, over a half-transparent bubble. Box_g
	/// is then asked to show its selection box.
	/// </summary>
	public void ShowSelectBubble(int _talk){
		ActiveTrueObject(talkBubble, 0.5f);
		if(_talk == 0){
			ActiveTrueObject(talk2);
		} else {
			ActiveTrueObject(talk1);
		}
		_boxGroup.GetComponent<Box_g>().ShowSelectBox();
	}
	
	public void ChangeBubbleTalk(){
		StartCoroutine(_ChangeBubbleTalk());
	}
	
	/// <summary>
	/// talk1 fades out fully before talk2 starts fading in 0.5 s later, so the two texts never
	/// overlap.
	/// </summary>
	private IEnumerator _ChangeBubbleTalk(){
		ActiveFalseObject(talk1);
		
		yield return new WaitForSeconds(0.5f);
		
		ActiveTrueObject(talk2);
		yield return null;
	}
	
	/// <summary>
	/// Same effect as StartMagicSeconds.
	/// </summary>
	void BtnStart(){
		_state = 2;
		BtnClose();
	}
	
}
