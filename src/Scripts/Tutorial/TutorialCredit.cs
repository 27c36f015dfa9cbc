/*
 * Runs a one-shot tutorial window over the game board. It loads its rabbit and language-specific
 * OK textures, waits two seconds, greys out and locks every random block, and slides in a help
 * message. Start then polls btnClick, which only BtnOk sets. After that it hides its own children,
 * plays a 3, 2, 1, GO countdown, restarts the music, unlocks the blocks and asks TopUIManager to
 * destroy the window. LevelManager._tutorial is raised in Awake and lowered both at the end of
 * Start and in OnDestroy; callDestroy keeps OnDestroy from repeating the teardown Start already
 * requested.
 */
using UnityEngine;
using System.Collections;

public class TutorialCredit : MonoBehaviour
{
	public UITexture _spriteRabbit;
	public UISysFontLabel _textInfo;
	public TweenPosition _twWindowPosition;
	public AudioClip _audio;
	
	/// <summary>
	/// Loaded in Start and released in OnDestroy; the null checks there cover destruction before
	/// Start ran.
	/// </summary>
	Texture _rabbitTexture;
	Texture _okTexture;
	public UIButtonPoko _buttonOk;
	
	public static TutorialCredit instanse = null;
	
	void Awake()
	{
		instanse = null;
		LevelManager._tutorial = true;
		// The window stays inactive until the two-second delay in Start has passed.
		_twWindowPosition.gameObject.SetActiveRecursively(false);
	}
	
	bool callDestroy = false;
	
	void OnDestroy()
	{
		if (callDestroy == false)
			TopUIManager.instance.DestoryWindow(gameObject, true);
		
		LevelManager._tutorial = false;
		
		if (_rabbitTexture != null)	Resources.UnloadAsset(_rabbitTexture);
		if (_okTexture != null)	Resources.UnloadAsset(_okTexture);
	}
	
	Vector3 offsetY = Vector3.up * 50;
	
	IEnumerator Start ()
	{
		_rabbitTexture = Resources.Load("Texture/Tutorial/rabbit") as Texture;
		
		// Japanese gets btnOk_j; every other language falls back to btnOk_e.
		if(Global.systemLanguage == SystemLanguage.Japanese)
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_j") as Texture;
		else
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_e") as Texture;
		
		_spriteRabbit.mainTexture = _rabbitTexture;
		
		// The OK label is the UITexture on the button's first child, so that child order must
		// hold.
		_buttonOk.transform.GetChild(0).GetComponent<UITexture>().mainTexture = _okTexture;
		
		yield return new WaitForSeconds(2);
		
		AllBlockHide();
		
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		// Reset before Play restarts the slide-in from its first frame.
		_twWindowPosition.Reset();	_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eCreditHelp);
		
		Global.AudioPlay(_audio);
		{	// set button scale
			_buttonOk._scale = 0.08f;	_buttonOk._scaleSpeed = 10;
		}
		btnClick = false;
		
		while(btnClick == false)
			yield return null;
		
		yield return new WaitForSeconds(0.5f);
		
		// Deactivating every child, the window included, clears the tutorial UI before the
		// countdown appears.
		for(int i=0; i<transform.GetChildCount(); ++i)
		{
			transform.GetChild(i).gameObject.SetActiveRecursively(false);
		}
		
		GameManager.instanse.audio.Stop();
		
		Global.AudioPlay(Global.instanse._audioStageReady);
		{
			// Each countdown step adds a new child to the UI panel from GameManager's text prefab
			// at 100x scale; with 0.5s between steps, GO appears 1.5s after 3.
			GameObject o = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, GameManager.instanse._objText);
			o.transform.localScale = Vector3.one * 100;
			o.GetComponent<UILabel>().text = "3";
		}
		yield return new WaitForSeconds(0.5f);
		{
			GameObject o = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, GameManager.instanse._objText);
			o.transform.localScale = Vector3.one * 100;
			o.GetComponent<UILabel>().text = "2";
		}
		yield return new WaitForSeconds(0.5f);
		{
			GameObject o = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, GameManager.instanse._objText);
			o.transform.localScale = Vector3.one * 100;
			o.GetComponent<UILabel>().text = "1";
		}
		yield return new WaitForSeconds(0.5f);
		
		Global.AudioPlay(Global.instanse._audioStageGO);
		{
			GameObject o = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, GameManager.instanse._objText);
			o.transform.localScale = Vector3.one * 100;
			o.GetComponent<UILabel>().text = "GO!";
		}
		
		GameManager.instanse.PlayBGM();
		
		LevelManager._tutorial = false;
		AllBlockShow();
		
		// Set before DestoryWindow so that OnDestroy, if this request destroys the object, skips a
		// second request.
		callDestroy = true;
		TopUIManager.instance.DestoryWindow(gameObject, true);
		PopupOption.tutorial_play = false;
	}
	
	void AllBlockShow()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; ++i)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b._spriteBody.color = Color.white;	b.canSelect = true;
		}
	}
	
	void AllBlockCantSelect()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; ++i)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b.canSelect = false;
		}
		
		Global._comboTimer = -1;
		Global._feverUpgradeStepTimer = -1;
	}
	
	void AllBlockHide()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; ++i)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			// Half-grey marks a block as locked; AllBlockShow reverses both the tint and
			// canSelect.
			b._spriteBody.color = new Color(0.5f, 0.5f, 0.5f);
			b.canSelect = false;
		}
		
		Global._comboTimer = -1;
		Global._feverUpgradeStepTimer = -1;
	}
	
	bool btnClick = false;
	
	void BtnOk()
	{
		btnClick = true;
	}
}
