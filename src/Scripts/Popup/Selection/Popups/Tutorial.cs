/*
 * Runs a scripted in-game lesson as one coroutine. It dims the board and lights only the blocks
 * the player may touch, then shows a tweened message window and an animated pointing finger. Each
 * step advances when the OK button is pressed, or when attack effects appear on the board and then
 * clear. Awake raises LevelManager's tutorial flags, and OnDestroy clears both of them. The three
 * AllBlock helpers change the tint and selectability of every block in BlockManager's
 * _randomBlocks. The callDestroy flag stops OnDestroy from asking TopUIManager for a second window
 * teardown after Start has already requested one.
 */
using UnityEngine;
using System.Collections;

public class Tutorial : MonoBehaviour 
{
	public static Tutorial instanse = null;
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
	/// Set to 3 for the first drag step and to 7 for the second, matching the number of blocks lit
	/// in each step; it is public and static, so other code can read it.
	/// </summary>
	public static int maxBlock = 3;

	/// <summary>
	/// Set just before Start asks TopUIManager to destroy the window, so OnDestroy does not send
	/// the same request again.
	/// </summary>
	bool callDestroy;

	/// <summary>
	/// Copy of PopupOption.tutorial_play taken in Awake. Start clears that flag before its last
	/// check, so this copy decides between the countdown and the return to the Menu scene.
	/// </summary>
	bool startOptionTutorial;

	/// <summary>
	/// Raises the tutorial flags and hides the window and finger before the first frame, so nothing
	/// shows during the two-second delay at the top of Start.
	/// </summary>
	void Awake()
	{
		instanse = null;
		LevelManager._tutorial = true;
		LevelManager._tutorialBlock = true;
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(false);

		startOptionTutorial = PopupOption.tutorial_play;
	}

	/// <summary>
	/// Runs after a normal finish and also on early teardown. The null checks cover destruction
	/// before Start has loaded the textures.
	/// </summary>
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
		// _fingerTexture_ is shown while the finger moves and _fingerTexture while it rests 15
		// units lower. Each animation loop swaps the texture and calls MakePixelPerfect only when
		// the texture actually changes.
		_fingerTexture = Resources.Load("Texture/Tutorial/finger") as Texture;
		_fingerTexture_ = Resources.Load("Texture/Tutorial/finger_") as Texture;
		_rabbitTexture = Resources.Load("Texture/Tutorial/rabbit") as Texture;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_j") as Texture;
		else
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_e") as Texture;

		_spriteRabbit.mainTexture = _rabbitTexture;
		// The OK button's artwork lives on its first child's UITexture, not on the button itself.
		_buttonOk.transform.GetChild(0).GetComponent<UITexture>().mainTexture = _okTexture;

		yield return new WaitForSeconds(2.0f);
		
		AllBlockHide();
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame01);
		Global.AudioPlay(_audio);

		_buttonOk._scale = 0.08f;
		_buttonOk._scaleSpeed = 10.0f;

		// Cleared before each wait so an earlier click cannot skip this message; BtnOk sets it.
		btnClick = false;
		while(true)
		{
			if(btnClick)
				break;

			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

		// First drag step: only the blocks at grid (0,4), (1,4) and (2,5) stay white and
		// selectable, and every other block is tinted half grey and locked.
		maxBlock = 3;
		for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			if((b._indexX == 0 && b._indexY == 4) ||
			   (b._indexX == 1 && b._indexY == 4) ||
			   (b._indexX == 2 && b._indexY == 5))
			{
				b._spriteBody.color = Color.white;
				b.canSelect = true;
			}
			else
			{
				b._spriteBody.color = new Color(0.5f,0.5f,0.5f);
				b.canSelect = false;
			}
		}

		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame02);
		Global.AudioPlay(_audio);
		_buttonOk.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(true);

		// Finger loop: while timer < 1 it rises at 0.7 per second and the finger slides from pos00
		// to pos01. From 1 to 2 it rises at 2 per second with the finger resting 15 units below
		// pos00, then it wraps to 0. For example, pos00 = (-246,456)+(65,-604) = (-181,-148), and
		// it is drawn at y -98 after offsetY. The timer advances only in ePlay, so the hint
		// freezes while the game is paused.
		float timer = 0.0f;
		Vector3 offset = new Vector3(65,-604,0);
		Vector3 pos00 = new Vector3(-246,456,0) + offset;
		Vector3 pos01 = new Vector3(-82,550,0) + offset;
		
		while(true)
		{
			if(timer<1.0f)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 0.7f;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{
					_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}

				_spriteFinger.cachedTransform.localPosition = Vector3.Lerp(pos00,pos01,timer) + offsetY;
			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 2.0f;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{
					_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				
				_spriteFinger.cachedTransform.localPosition = pos00 - Vector3.up * 15.0f + offsetY;

				if(timer>2.0f)
				{
					timer = 0.0f;
				}
			}

			// The step ends as soon as any attack effect exists, that is, once the player's drag
			// has produced an attack.
			if(EffectAttackBase._allCount>0)
				break;

			yield return null;
		}
		
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(false);
		// The board is locked until every effect has finished, so the next message does not appear
		// mid-attack.
		AllBlockHide();

		while (true)
		{
			if(EffectAttackBase._allCount==0)
				break;

			yield return null;
		}

		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame03);
		Global.AudioPlay(_audio);

		_spriteFinger.gameObject.SetActiveRecursively(true);
		_buttonOk.gameObject.SetActiveRecursively(false);

		// Slots are filled by grid position, not scan order. Slot 0 is (2,3), the only block
		// selectable at first. Slots 3 and 4 hold (6,5) and (5,4).
		Block[] blockList = new Block[7];
		maxBlock = 7;
		for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			if(b._indexX == 2 && b._indexY == 3)
			{
				b._spriteBody.color = Color.white;
				b.canSelect = true;
				blockList[0] = b;
			}
			else if (b._indexX == 3 && b._indexY == 3)
			{
				b._spriteBody.color = Color.white;
				blockList[1] = b;
			}
			else if (b._indexX == 4 && b._indexY == 4)
			{
				b._spriteBody.color = Color.white;
				blockList[2] = b;
			}
			else if (b._indexX == 5 && b._indexY == 4)
			{
				b._spriteBody.color = Color.white;
				blockList[4] = b;
			}
			else if (b._indexX == 6 && b._indexY == 5)
			{
				b._spriteBody.color = Color.white;
				blockList[3] = b;
			}
			else if (b._indexX == 6 && b._indexY == 4)
			{
				b._spriteBody.color = Color.white;
				blockList[5] = b;
			}
			else if (b._indexX == 6 && b._indexY == 3)
			{
				b._spriteBody.color = Color.white;
				blockList[6] = b;
			}
		}

		// Two-leg path: while timer < 0.5 the finger goes pos10→pos11 using timer*2, then
		// pos11→pos12 using timer*2-1. At 0.5 per second the whole path takes 2 seconds; for
		// example, timer 0.75 gives the midpoint of pos11 and pos12.
		Vector3 pos10 = new Vector3(-82,362,0) + offset;
		Vector3 pos11 = new Vector3(246,550,0) + offset;
		Vector3 pos12 = new Vector3(246,362,0) + offset;
		
		// Starting at 1 shows the resting pose at pos10 first, before the finger begins to move.
		timer = 1.0f;
		while(true)
		{
			if(timer<1.0f)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 0.5f;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{
					_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}

				if(timer<0.5f)
					_spriteFinger.cachedTransform.localPosition = Vector3.Lerp(pos10,pos11,timer * 2) + offsetY;
				else
					_spriteFinger.cachedTransform.localPosition = Vector3.Lerp(pos11,pos12,timer * 2 - 1.0f) + offsetY;
			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 2.0f;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{
					_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				
				_spriteFinger.cachedTransform.localPosition = pos10 - Vector3.up * 15.0f + offsetY;

				if(timer>2.0f)
				{
					timer = 0.0f;
				}
			}

			// Selecting the start block unlocks the other six blocks. If the start block returns
			// to eNormal, they are locked again and those still in eNormal have their cherry
			// removed. Any other state of the start block leaves them unchanged.
			if(blockList[0]._state == BlockState.eSelected)
			{
				for(int i=1; i<blockList.Length; i++)
				{
					blockList[i].canSelect = true;
				}
			}
			else if(blockList[0]._state == BlockState.eNormal)
			{
				for(int i=1; i<blockList.Length; i++)
				{
					blockList[i].canSelect = false;
				}
				for(int i=1; i<blockList.Length; i++)
				{
					if(blockList[i]._state == BlockState.eNormal)
						blockList[i].RemoveCherry();
				}
			}
			if(EffectAttackBase._allCount>0)
				break;

			yield return null;
		}
		
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(false);
		AllBlockHide();

		while (true)
		{
			if(EffectAttackBase._allCount==0)
				break;

			yield return null;
		}

		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame04);
		Global.AudioPlay(_audio);

		_buttonOk.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(true);

		// Only the first bomb found is lit and made selectable; the loop stops there.
		for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			if(b._type == BlockType.blockBomb)
			{
				b._spriteBody.color = Color.white;
				b.canSelect = true;
				break;
			}
		}
		
		// Blink in place over pos12: raised with _fingerTexture_ for 0.5 seconds, lowered for 0.5
		// seconds, and the timer resets once it passes 1.
		timer = 0.0f;
		while(true)
		{
			if(timer<0.5f)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{
					_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}

				_spriteFinger.cachedTransform.localPosition = pos12 + offsetY;

			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{
					_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				
				_spriteFinger.cachedTransform.localPosition = pos12 - Vector3.up * 15.0f + offsetY;

				if(timer>1.0f)
				{
					timer = 0.0f;
				}
			}

			if(EffectAttackBase._allCount>0)
				break;

			yield return null;
		}
		
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(false);
		
		while (true)
		{
			if(EffectAttackBase._allCount==0)
				break;
			
			yield return null;
		}
		
		AllBlockHide();
		
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame05);

		// Turns the block at (3,4) into a rainbow block. It stays locked until the player
		// dismisses this message.
		Block blockRainbow = null;
		for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++)
		{
			blockRainbow = BlockManager.instanse._randomBlocks[i];
			if(blockRainbow._indexX == 3 && blockRainbow._indexY == 4)
			{
				blockRainbow._spriteBody.color = Color.white;
				BlockManager.instanse.MakeRainbow(blockRainbow);
				blockRainbow.canSelect = false;
				break;
			}
		}

		
		btnClick = false;
		while(true)
		{
			if(btnClick)
				break;
			
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);


		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);
		
		_spriteFinger.gameObject.SetActiveRecursively(true);
		_buttonOk.gameObject.SetActiveRecursively(false);
		
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame06);

		blockRainbow.canSelect = true;

		timer = 0.0f;

		blockRainbow.canSelect = true;

		// No offset is added here, unlike the earlier finger positions; only offsetY applies.
		Vector3 pos13 = new Vector3(55,-110,0);
		while(true)
		{
			if(timer<0.5f)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{
					_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}
				
				_spriteFinger.cachedTransform.localPosition = pos13 + offsetY;
				
			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{
					_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				
				_spriteFinger.cachedTransform.localPosition = pos13 - Vector3.up * 15.0f + offsetY;
				
				if(timer>1.0f)
				{
					timer = 0.0f;
				}
			}
			
			// Any state other than eNormal means the player has touched the rainbow block.
			if(blockRainbow._state != BlockState.eNormal)
				break;

			yield return null;
		}
		
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		_spriteFinger.gameObject.SetActiveRecursively(false);

		yield return new WaitForSeconds(1.0f);

		while (true)
		{
			if(EffectAttackBase._allCount==0)
				break;
			
			yield return null;
		}

		// Locks the board before the scripted enemy attacks. Each attack checks for an empty
		// target list and a null first target.
		AllBlockCantSelect();

		yield return new WaitForSeconds(0.5f);


		if(EnemyManager.instanse._targetEnemy.Count > 0 && EnemyManager.instanse._targetEnemy[0] != null)
			EnemyManager.instanse._targetEnemy[0].PlayAttackTu(3,3);

		yield return new WaitForSeconds(1.0f);

		if(EnemyManager.instanse._targetEnemy.Count > 0 && EnemyManager.instanse._targetEnemy[0] != null)
			EnemyManager.instanse._targetEnemy[0].PlayAttackTu(1,2);

		yield return new WaitForSeconds(1.5f);

		AllBlockHide();


		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);

		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame06_);

		btnClick = false;
		while(true)
		{
			if(btnClick)
				break;
			
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);

		_textInfo.Text = Global.instanse.GetString(EString.eToturialGame06__);

		btnClick = false;
		while(true)
		{
			if(btnClick)
				break;
			
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();
		_twWindowPosition.Play(true);

		if(PopupOption.tutorial_play)
		{
			_textInfo.Text = Global.instanse.GetString(EString.eToturialGame07Tu);
		}
		else
		{
			_textInfo.Text = Global.instanse.GetString(EString.eToturialGame07);
		}
		Global.AudioPlay(_audio);

		// Grants 200 cherries when the final message appears.
		Global._cherryCount += 200;

		timer = 0.0f;
		
		btnClick = false;
		while(true)
		{
			// Unlike the earlier waits, this one also requires ePlay, so a click while paused is
			// held until play resumes.
			if(GameManager.instanse.State == GameState.ePlay && btnClick)
				break;
			
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

		// Only for a tutorial not started from the options: hides this popup's children and
		// switches from game audio to the stage-ready sound. Then it spawns "3", "2", "1" and
		// "GO!" labels at 0.5 second intervals, scaled by 100, and starts the BGM.
		if(!startOptionTutorial)
		{
			for(int i=0;i<transform.GetChildCount();i++)
			{
				transform.GetChild(i).gameObject.SetActiveRecursively(false);
			}
			
			GameManager.instanse.audio.Stop();
			Global.AudioPlay(Global.instanse._audioStageReady);
			GameObject obj1 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,GameManager.instanse._objText);
			obj1.transform.localScale = Vector3.one * 100.0f;
			obj1.GetComponent<UILabel>().text = "3";
			yield return new WaitForSeconds(0.5f);
			
			GameObject obj2 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,GameManager.instanse._objText);
			obj2.transform.localScale = Vector3.one * 100.0f;
			obj2.GetComponent<UILabel>().text = "2";
			yield return new WaitForSeconds(0.5f);
			
			GameObject obj3 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,GameManager.instanse._objText);
			obj3.transform.localScale = Vector3.one * 100.0f;
			obj3.GetComponent<UILabel>().text = "1";
			
			yield return new WaitForSeconds(0.5f);
			Global.AudioPlay(Global.instanse._audioStageGO);
			
			GameObject obj4 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,GameManager.instanse._objText);
			obj4.transform.localScale = Vector3.one * 100.0f;
			obj4.GetComponent<UILabel>().text = "GO!";
			
			GameManager.instanse.PlayBGM();
		}
		
		// Relights the board and unlocks it. callDestroy must be set before DestoryWindow so that
		// the OnDestroy it triggers skips its own request.
		LevelManager._tutorial = false;
		AllBlockShow();

		callDestroy = true;
		TopUIManager.instance.DestoryWindow(gameObject,true);

		PopupOption.tutorial_play = false;

		// From the options menu, time scale is restored and the game returns to the Menu scene
		// instead of continuing the level.
		if(startOptionTutorial)
		{
			Time.timeScale = 1.0f;
			Global.LoadingScene("Menu");
		}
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

	/// <summary>
	/// Locks every block but keeps its tint. Like AllBlockHide, it sets the combo and fever upgrade
	/// timers to -1.
	/// </summary>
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

	/// <summary>
	/// Dims every block to half grey and locks it.
	/// </summary>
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
	/// <summary>
	/// Sets the flag that every OK wait polls; each wait clears it before it starts.
	/// </summary>
	void BtnOk()
	{
		btnClick = true;
	}

	
	// Update is called once per frame
	void Update()
	{
		// Rabbit sway of ±5 degrees; sin(time*2.5) repeats about every 2.5 seconds.
		_spriteRabbit.cachedTransform.rotation = Quaternion.Euler(new Vector3(0,0,Mathf.Sin(Time.time * 2.5f) * 5.0f));
	}

	/// <summary>
	/// Added to every finger position, which lifts the finger 50 units.
	/// </summary>
	Vector3 offsetY = Vector3.up * 50;
}
