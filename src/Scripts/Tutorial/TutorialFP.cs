/*
 * Scripts a guided tutorial on the board. After two seconds it greys and locks every random block,
 * lights the block at (3,5) and shows two messages, each held until BtnOk sets btnClick. Three
 * guided steps follow: each enables three blocks picked by grid index and animates a finger
 * between two points. A step ends once EffectAttackBase._allCount rises above zero, after which
 * its blocks are locked again and Start waits for the count to fall back to zero. Start then waits
 * until no blockRabbit1 animal remains, shows a final message, clears the tutorial flag, unlocks
 * input and loads the "Game" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialFP : MonoBehaviour
{
	public static TutorialFP instanse;
	public static int maxBlock = 3;
	
	public UITexture _spriteFinger;
	public UITexture _spriteRabbit;
	public UISysFontLabel _textInfo;
	public TweenPosition _twWindowPosition;
	public AudioClip _audio;
	
	Texture _fingerTexture;
	/// <summary>
	/// _fingerTexture_ is shown while the finger slides, _fingerTexture while it presses.
	/// </summary>
	Texture _fingerTexture_;
	Texture _rabbitTexture;
	Texture _okTexture;
	public UIButtonPoko _buttonOk;
	
	void Awake()
	{
		instanse = null;
		LevelManager._tutorial = true;
		// Set true both here and at the end of Start; nothing in this class sets it false.
		LevelManager._tutorialBlockExit = true;
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		// The finger stays hidden until the first guided step.
		_spriteFinger.gameObject.SetActiveRecursively(false);
	}
	
	bool callDestroy = false;
	
	void OnDestroy()
	{
		// callDestroy is only set just before the scene load, so any earlier destruction still
		// asks TopUIManager to tear the window down.
		if (callDestroy == false)
			TopUIManager.instance.DestoryWindow(gameObject, true);
		
		LevelManager._tutorial = false;
		
		if (_fingerTexture != null)	Resources.UnloadAsset(_fingerTexture);
		if (_fingerTexture_ != null)	Resources.UnloadAsset(_fingerTexture_);
		if (_rabbitTexture != null)	Resources.UnloadAsset(_rabbitTexture);
		if (_okTexture != null)	Resources.UnloadAsset(_okTexture);
	}
	
	/// <summary>
	/// Lifts every finger position by 40 units.
	/// </summary>
	Vector3 offsetY = Vector3.up * 40;
	/// <summary>
	/// Dims locked blocks; highlighted blocks are restored with Color.white.
	/// </summary>
	Color hideColor = new Color(0.5f, 0.5f, 0.5f);
	
	IEnumerator Start ()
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
		
		yield return new WaitForSeconds(2);
		
		AllBlockHide();
		
		Block animalBlock = null;
		// The layout must contain a block at (3,5): with none, animalBlock stays null and the line
		// after the loop throws.
		foreach(Block block in BlockManager.instanse._randomBlocks)
		{
			if(block._indexX == 3 && block._indexY == 5)
			{
				animalBlock = block;
				break;
			}
		}
		// Only the tint is restored; canSelect stays false from AllBlockHide, so the block is
		// shown but cannot be picked.
		animalBlock._spriteBody.color = Color.white;
		
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();	_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGameFP01);
		
		Global.AudioPlay(_audio);
		{	// set button scale
			_buttonOk._scale = 0.08f;	_buttonOk._scaleSpeed = 10;
		}
		btnClick = false;
		
		while(btnClick == false)
			yield return null;
		
		yield return new WaitForSeconds(0.5f);
		
		// The second message reuses the same window, replaying its slide-in.
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();	_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGameFP02);
		
		Global.AudioPlay(_audio);
		{	// set button scale
			_buttonOk._scale = 0.08f;	_buttonOk._scaleSpeed = 10;
		}
		btnClick = false;
		
		while(btnClick == false)
			yield return null;
		
		_twWindowPosition.gameObject.SetActiveRecursively(false);
		// Collects (3,2), (3,3) and (3,4); list order follows _randomBlocks, not the row order.
		List<Block> selectBlock = new List<Block>();
		foreach(Block block in BlockManager.instanse._randomBlocks)
		{
			if(block._indexX == 3 && block._indexY == 2)	selectBlock.Add(block);
			if(block._indexX == 3 && block._indexY == 3)	selectBlock.Add(block);
			if(block._indexX == 3 && block._indexY == 4)	selectBlock.Add(block);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		foreach(Block block in selectBlock)
		{
			block._spriteBody.color = Color.white;
			block.canSelect = true;
		}
		
		// offset moves every anchor: pos00 becomes (55, -69.75) and pos01 becomes (55, -288.75),
		// and offsetY adds 40 to each y when the finger is drawn.
		Vector3 offset = new Vector3(65, -604, 0);
		float timer = 0;
		Vector3 pos00 = new Vector3(-10, 534.25f, 0) + offset;
		Vector3 pos01 = new Vector3(-10, 315.25f, 0) + offset;
		
		_spriteFinger.gameObject.SetActiveRecursively(true);
		// One cycle: timer climbs from 0 to 1 at 0.7 per second, about 1.43s, while the open
		// finger slides from pos00 to pos01. It then climbs from 1 to 2 at 2 per second, 0.5s,
		// with the pressing finger held 15 units below pos00, and past 2 it restarts. Outside
		// GameState.ePlay the timer does not advance, so the finger freezes in place.
		while(true)
		{
			if(timer < 1)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 0.7f;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{	_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = Vector3.Lerp(pos00,pos01, timer) + offsetY;
			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 2;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{	_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = pos00 - Vector3.up * 15 + offsetY;
				
				if(timer > 2)
				{
					timer = 0;
				}
			}
			
			// Checked after the finger update, so the loop ends on the first frame any attack
			// effect exists.
			if(EffectAttackBase._allCount > 0)
				break;
			
			yield return null;
		}
		
		// The step's blocks are re-greyed and locked before waiting for their effects.
		foreach(Block block in selectBlock)
		{
			block._spriteBody.color = hideColor;
			block.canSelect = false;
		}
		_spriteFinger.gameObject.SetActiveRecursively(false);
		// Holds the next step back until _allCount is back to zero.
		while(true)
		{
			if(EffectAttackBase._allCount == 0)
				break;
			
			yield return null;
		}
		
		selectBlock.Clear();
		// Second step: (1,2), (2,2) and (3,1), with the finger sliding from (-164, 315.25) to
		// (-10, 220.75) before offset.
		foreach(Block block in BlockManager.instanse._randomBlocks)
		{
			if(block._indexX == 1 && block._indexY == 2)	selectBlock.Add(block);
			if(block._indexX == 2 && block._indexY == 2)	selectBlock.Add(block);
			if(block._indexX == 3 && block._indexY == 1)	selectBlock.Add(block);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		foreach(Block block in selectBlock)
		{
			block._spriteBody.color = Color.white;
			block.canSelect = true;
		}
		
		timer = 0;
		pos00 = new Vector3(-164, 315.25f, 0) + offset;
		pos01 = new Vector3(-10, 220.75f, 0) + offset;
		
		_spriteFinger.gameObject.SetActiveRecursively(true);
		while(true)
		{
			if(timer < 1)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 0.7f;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{	_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = Vector3.Lerp(pos00,pos01, timer) + offsetY;
			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 2;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{	_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = pos00 - Vector3.up * 15 + offsetY;
				
				if(timer > 2)
				{
					timer = 0;
				}
			}
			
			if(EffectAttackBase._allCount > 0)
				break;
			
			yield return null;
		}
		
		foreach(Block block in selectBlock)
		{
			block._spriteBody.color = hideColor;
			block.canSelect = false;
		}
		_spriteFinger.gameObject.SetActiveRecursively(false);
		while(true)
		{
			if(EffectAttackBase._allCount == 0)
				break;
			
			yield return null;
		}
		
		selectBlock.Clear();
		// Third step: (2,0), (3,0) and (4,1), with the finger from (-82, 79) to (82, 173.5) before
		// offset.
		foreach(Block block in BlockManager.instanse._randomBlocks)
		{
			if(block._indexX == 2 && block._indexY == 0)	selectBlock.Add(block);
			if(block._indexX == 3 && block._indexY == 0)	selectBlock.Add(block);
			if(block._indexX == 4 && block._indexY == 1)	selectBlock.Add(block);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		foreach(Block block in selectBlock)
		{
			block._spriteBody.color = Color.white;
			block.canSelect = true;
		}
		
		timer = 0;
		pos00 = new Vector3(-82, 79, 0) + offset;
		pos01 = new Vector3(82, 173.5f, 0) + offset;
		
		_spriteFinger.gameObject.SetActiveRecursively(true);
		while(true)
		{
			if(timer < 1)
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 0.7f;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{	_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = Vector3.Lerp(pos00,pos01, timer) + offsetY;
			}
			else
			{
				if(GameManager.instanse.State == GameState.ePlay)
					timer += Global._deltaTime * 2;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{	_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = pos00 - Vector3.up * 15 + offsetY;
				
				if(timer > 2)
				{
					timer = 0;
				}
			}
			
			if(EffectAttackBase._allCount > 0)
				break;
			
			yield return null;
		}
		
		foreach(Block block in selectBlock)
		{
			block._spriteBody.color = hideColor;
			block.canSelect = false;
		}
		_spriteFinger.gameObject.SetActiveRecursively(false);
		// After the third step every block is locked again, not just the three used.
		AllBlockHide();
		while(true)
		{
			if(EffectAttackBase._allCount == 0)
				break;
			
			yield return null;
		}
		
		// Scans Animal._animalList each frame until no entry has type blockRabbit1; an empty list
		// ends the wait at once.
		while(true)
		{
			bool haveRabbit = false;
			for(int i=0; i<Animal._animalList.Count; ++i)
			{
				if(Animal._animalList[i]._info._type == BlockType.blockRabbit1)
				{
					haveRabbit = true;
					break;
				}
			}
			
			if(haveRabbit == false)
				break;
			
			yield return null;
		}
		
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();	_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eToturialGameFP03);
		
		Global.AudioPlay(_audio);
		{	// set button scale
			_buttonOk._scale = 0.08f;	_buttonOk._scaleSpeed = 10;
		}
		btnClick = false;
		
		while(btnClick == false)
			yield return null;
		
		yield return new WaitForSeconds(0.5f);
		
		LevelManager._tutorial = false;
		LevelManager._tutorialBlockExit = true;
		
		// With callDestroy true, the OnDestroy run caused by Destroy below skips DestoryWindow;
		// HideAll clears the top UI instead.
		callDestroy = true;
		
		// Input is unlocked before Global.LoadingScene starts the "Game" scene.
		UICamera.UnlockInput();
		Global.LoadingScene("Game");
		Destroy(gameObject);
		TopUIManager.instance.HideAll();
	}
	
	void AllBlockShow()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; ++i)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b._spriteBody.color = Color.white;	b.canSelect = true;
		}
	}
	
	void AllBlockHide()
	{
		for(int i=0; i<BlockManager.instanse._randomBlocks.Length; ++i)
		{
			Block b = BlockManager.instanse._randomBlocks[i];
			b._spriteBody.color = hideColor;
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

	void Update ()
	{
		// Rocks the rabbit ±5 degrees about z; sin(time×2.5) repeats every 2π/2.5, about 2.5s.
		_spriteRabbit.cachedTransform.rotation = Quaternion.Euler(
			new Vector3(0, 0,
				Mathf.Sin(Time.time * 2.5f) * 5
			)
		);
	}
}
