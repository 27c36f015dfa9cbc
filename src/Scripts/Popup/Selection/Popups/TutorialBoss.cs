/*
 * Shows one or two tutorial messages over a dimmed, locked board, then hands the board back. Start
 * loads the textures, waits two seconds and shows the text for the static _stringIndex, then waits
 * for OK. Only when that index is eTutorialKey1 does a second message, eTutorialKey11, follow with
 * its own OK wait. Finally it relights the board and requests its own destruction with callDestroy
 * set, so OnDestroy only clears the flags and unloads the textures.
 */
using UnityEngine;
using System.Collections;

public class TutorialBoss : MonoBehaviour 
{
	public static TutorialBoss instanse = null;
	public UITexture _spriteFinger;
	public UITexture _spriteRabbit;
	public UISysFontLabel _textInfo;
	public TweenPosition _twWindowPosition;
	public AudioClip _audio;
	
	private Texture _fingerTexture;
	private Texture _fingerTexture_;
	private Texture _rabbitTexture;
	private Texture _okTexture;
	public UIButtonPoko _buttonOk;

	/// <summary>
	/// Static, so the value assigned before this popup starts picks the first message. Its default,
	/// eTutorialKey1, is the only value that adds a second message.
	/// </summary>
	public static EString _stringIndex = EString.eTutorialKey1;

	bool callDestroy;

	bool startOptionTutorial;

	void Awake()
	{
		instanse = null;
		LevelManager._tutorial = true;
		LevelManager._tutorialBlock = true;
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(false);

		startOptionTutorial = PopupOption.tutorial_play;
	}

	void OnDestroy()
	{
		if(!callDestroy)
		{
			TopUIManager.instance.DestoryWindow(gameObject,true);
		}
		LevelManager._tutorial = false;
		LevelManager._tutorialBlock = false;
		if (_fingerTexture != null) {
			Resources.UnloadAsset (_fingerTexture);
		}
		if (_fingerTexture_ != null) {
			Resources.UnloadAsset (_fingerTexture_);
		}
		if (_rabbitTexture != null) {
			Resources.UnloadAsset (_rabbitTexture);
		}
		if (_okTexture != null) {
			Resources.UnloadAsset (_okTexture);
		}
	}

	// Use this for initialization
	IEnumerator Start()
	{
		_fingerTexture = Resources.Load("Texture/Tutorial/finger") as Texture;
		_fingerTexture_ = Resources.Load("Texture/Tutorial/finger_") as Texture;
		_rabbitTexture = Resources.Load("Texture/Tutorial/rabbit") as Texture;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_j") as Texture;
		else
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_e") as Texture;
		
		_spriteRabbit.mainTexture = _rabbitTexture;
		_buttonOk.transform.GetChild(0).GetComponent<UITexture>().mainTexture = _okTexture;
		
		yield return new WaitForSeconds(2.0f);
		
		AllBlockHide();

		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(_stringIndex);
		Global.AudioPlay(_audio);

		_buttonOk._scale = 0.08f;
		_buttonOk._scaleSpeed = 10.0f;
		
		// Cleared before waiting so an earlier click cannot skip the message; BtnOk sets it.
		btnClick = false;
		while(true)
		{
			if(btnClick)
				break;
			
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);

		if(_stringIndex == EString.eTutorialKey1)
		{
			_twWindowPosition.gameObject.SetActiveRecursively(true);
			_twWindowPosition.Reset();
			_twWindowPosition.Play(true);
			_textInfo.Text = Global.instanse.GetString(EString.eTutorialKey11);
			Global.AudioPlay(_audio);

			_buttonOk._scale = 0.08f;
			_buttonOk._scaleSpeed = 10.0f;
			
			btnClick = false;
			while(true)
			{
				if(btnClick)
					break;
				
				yield return null;
			}
			yield return new WaitForSeconds(0.1f);

		}

		
		// Only _tutorial is cleared here; _tutorialBlock is cleared in OnDestroy, which the window
		// teardown triggers.
		LevelManager._tutorial = false;
		AllBlockShow();

		callDestroy = true;
		TopUIManager.instance.DestoryWindow(gameObject,true);

		// Clears the options flag so that a later tutorial does not start in options mode.
		PopupOption.tutorial_play = false;
	}


	void AllBlockShow()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; i++)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b._spriteBody.color = Color.white;
			b.canSelect = true;
		}
	}
	
	void AllBlockCantSelect()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; i++)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b.canSelect = false;
		}
		Global._comboTimer = -1.0f;
		Global._feverUpgradeStepTimer = -1.0f;
	}
	
	void AllBlockHide()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; i++)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b._spriteBody.color = new Color(0.5f,0.5f,0.5f);
			b.canSelect = false;
		}
		Global._comboTimer = -1.0f;
		Global._feverUpgradeStepTimer = -1.0f;
	}

	
	bool btnClick;
	void BtnOk()
	{
		btnClick = true;
	}
	
	
	// Update is called once per frame
	void Update()
	{
		// Rabbit sway of ±5 degrees, repeating about every 2.5 seconds.
		_spriteRabbit.cachedTransform.rotation = Quaternion.Euler(new Vector3(0,0,Mathf.Sin(Time.time * 2.5f) * 5.0f));
	}
	
	Vector3 offsetY = Vector3.up * 50;
}
