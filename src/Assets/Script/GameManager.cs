/*
 * Runs one stage of the block game from scene setup to the result screen. Awake picks the scenery
 * and tutorial and resets per-stage static state. Start launches CoStageStart, which works through
 * the pre-game popups and the countdown and then sets State to ePlay. Update counts the timer
 * down, and when it reaches zero it sets eEnd and starts CoStageEnd. CoStageEnd waits for the
 * board to settle, may offer extra time, fires leftover special blocks, reports the score and
 * posts the result to the server. Server replies reach CommandDelegate_Result and
 * CommandDelegate_Sendclover, which set state_result and sendClover; the end coroutine polls those
 * two fields to move on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Filled by JsonFx from the server's JSON reply to a normal-stage result post, so the field names
/// have to match the reply's keys exactly.
/// </summary>
public class Protocol_Result
{
	/// <summary>
	/// Copied into ViewRank.levelUpBonus by CommandDelegate_Result.
	/// </summary>
	public int rew;
	/// <summary>
	/// Copied into Global._resultEventType by CommandDelegate_Result.
	/// </summary>
	public int type;
}

/// <summary>
/// Filled by JsonFx from the reply to a boss-stage result post. CommandDelegate_Result copies every
/// field into the matching Global boss value.
/// </summary>
public class Protocol_ResultBoss
{
	/// <summary>
	/// Becomes Global._bossCount. A value of 0 or 1 decides which boss tutorial is shown after the
	/// result.
	/// </summary>
	public int bossnumcnt;
	public int bossatk;
	public int bosskey;
	/// <summary>
	/// Becomes Global._bossHP and Global._bossPrevHp. A value of 0 or less marks the boss as
	/// cleared.
	/// </summary>
	public int bosshp;
}

/// <summary>
/// Also acts as the HSPRanking report callback, so OnRankingReport is called with the outcome of
/// each ReportRankingScore call made in CoStageEnd.
/// </summary>
public class GameManager : MonoBehaviour, HSPRanking.HSPReportRankingCB {
	/// <summary>
	/// Static handle to the live manager. Awake sets it and OnDestroy clears it, so other scripts
	/// only see it while the stage scene exists.
	/// </summary>
	public static GameManager instanse = null;
	/// <summary>
	/// Every write goes through this setter so that Global._gamePause stays in step: it is true
	/// only in eStop and false in every other state, including eEnd.
	/// </summary>
	public GameState State {
		get { return _state; }
		set {
			_state = value;
			if(_state == GameState.eStop)
				Global._gamePause = true;
			else
				Global._gamePause = false;
		}
	}
	/// <summary>
	/// Backing field for State. Writing it directly skips the pause-flag update.
	/// </summary>
	[System.NonSerialized] public GameState _state = GameState.eNone;
	public GameObject _objText;
	public GameObject _5second;
	///////////////////////////////////////////
	public GameObject _meshAll;
	public GameObject _meshGround;
	public GameObject _meshPlant;
	public GameObject _meshMountain;
	public GameObject _meshSky;
	public GameObject _meshTree;
	public GameObject _meshBoss;
	///////////////////////////////////////////
	public AudioClip _audioBonusResult;
	public AudioClip _audioBossLand;
	public TweenPosition _bossTPos;
	/// <summary>
	/// Runs before Start. It resets the scene-wide statics here so that CoStageStart and Update
	/// begin from a clean stage.
	/// </summary>
	void Awake() {
		instanse = this;
		State = GameState.eStart;
		Global._fromGameStage = false;
		// Clears static data left over from the previous stage, but only when the Global object
		// exists.
		if (Global.instanse != null) Global.instanse.ResetStaticData();
		
		// Only one tutorial can open. The credit game comes first, then a player's very first play
		// (level 1 with 0 exp) or a tutorial forced from the options, then the one-shot
		// animal-purchase tutorial, whose flag is cleared here so it shows only once.
		if (Global.craditGame) {
			TopUIManager.instance.OpenPopupTutorial("TutorialCredit");
		} else if ((Global._level == 1 && Global._userExp == 0) || PopupOption.tutorial_play) {
			TopUIManager.instance.OpenPopupTutorial("Tutorial");
		} else if (Global.instanse._tutorialAnimalBuy_Use) {
			Global.instanse._tutorialAnimalBuy_Use = false;
			TopUIManager.instance.OpenPopupTutorial("TutorialFP");
		}
		// Sets up the background meshes for the stage type before any gameplay object appears.
		Reflesh();
		// These lists are static, so they would keep entries from the last scene. GameEnd treats
		// any leftover entry as work still in progress, so without this clear the stage could
		// never finish.
		Animal._animalList.Clear();
		AnimalBlock._animalBlockList.Clear();
		BlockStone._stoneList.Clear();
		
		// Per-stage tallies that start from zero here. Only Awake and CoStageEnd touch them in
		// this class, and the storybook progress step reads them.
		museum_summonAnimal = 0;
		museum_blockDelete = 0;
		museum_newMonster = 0;
		museum_bomb = 0;
		museum_rainbow = 0;
		museum_superBomb = 0;
		museum_luckyBomb = 0;
		museum_fever = 0;
	}
	/// <summary>
	/// Static so that other gameplay scripts can add to them. CoStageEnd maps storybook piece types
	/// 3 to 10 onto these counters.
	/// </summary>
	public static int museum_summonAnimal;
	public static int museum_blockDelete;
	public static int museum_newMonster;
	public static int museum_bomb;
	public static int museum_rainbow;
	public static int museum_superBomb;
	public static int museum_luckyBomb;
	public static int museum_fever;
	/// <summary>
	/// Set when the first-boss tutorial is shown at stage start. CommandDelegate_Result requires it
	/// before it sets _bossFirstFailHelp.
	/// </summary>
	private bool _bossFirstHelp = false;
	private bool _bossFirstClearHelp = false;
	private bool _bossFirstFailHelp = false;
	public Light _light;
	/// <summary>
	/// Set once the extra-time offer has been shown. When extra time runs out, Update starts
	/// CoStageEnd again, and this flag stops the offer from appearing a second time.
	/// </summary>
	private bool _showGameEndItemPopup;
	public static int _startBossHp;
	/// <summary>
	/// Set true just before a random-item popup opens. CoStageStart then waits, frame by frame,
	/// until something clears it.
	/// </summary>
	public static bool bShowRandomItem;
	/// <summary>
	/// Holds the friend-power effect created at stage start and parked off screen. CoStageEnd calls
	/// StartCall on it once the friend's animal attack begins.
	/// </summary>
	private FriendPower fpObj;
	/// <summary>
	/// Must be set to true by the friend-animal attack. CoStageEnd waits on it before it continues
	/// to scoring.
	/// </summary>
	[System.NonSerialized] public bool endFriendAnimalAttack;
	private PopupMessage _popup;
	/// <summary>
	/// Handshake flag for the clover popup. The coroutine waits until either button handler or the
	/// send callback sets it.
	/// </summary>
	private bool sendClover;
	/// <summary>
	/// Worked out in CoStageEnd before the result post and added to the daily mission count when
	/// the reply succeeds.
	/// </summary>
	private int dailyCount;
	/// <summary>
	/// Starts at 0. The result callbacks set it to the server's result code, and CoStageEnd waits
	/// while it is still 0.
	/// </summary>
	private int state_result;
	/// <summary>
	/// Chooses scenery by stage type. A boss stage that is not a bonus stage keeps the boss mesh
	/// and loads its textures. A bonus stage, boss or not, hides every mesh except ground, plant,
	/// sky and mountain and destroys the boss mesh. A normal stage only swaps the tree texture and
	/// destroys the boss mesh.
	/// </summary>
	public void Reflesh() {
		if (Global.IsBossStage()) {
			if (!Global.instanse._bonusStage) {
				// Set Images
				_meshMountain.transform.localPosition = new Vector3(0.09849788f, 4.00983f, 11.3823f);
				// sharedMaterial changes the material asset that every renderer using it shares,
				// unlike the .material calls below, which give this renderer its own copy.
				_meshTree.renderer.sharedMaterial.mainTexture = Resources.Load("Texture/ObjectsM") as Texture;
				
				// Reset Transfrom
				_meshMountain.transform.localScale = Vector3.one;
				
				// Set Images
				_meshSky.renderer.material.mainTexture = Resources.Load("Texture/SkyM") as Texture;
				_meshMountain.renderer.material.mainTexture = Resources.Load("Texture/MountainM") as Texture;
				_meshGround.renderer.material.mainTexture = Resources.Load("Texture/GroundM") as Texture;
				_meshPlant.renderer.material.mainTexture = Resources.Load("Texture/GroundPlant") as Texture;
				
				// Reset Transfrom
				_meshMountain.transform.localPosition = new Vector3(0.09849788f, 4.00983f, 11.3823f);
				_meshMountain.transform.localScale = Vector3.one;
				
				// Sets a fixed render queue on the boss's own material instance, which changes its
				// draw order among the transparent objects.
				_meshBoss.renderer.material.renderQueue = 2997;
			} else {
				// Set mesh
				_meshAll.SetActiveRecursively(false);
				// SetActiveRecursively(false) switched off the root and all its children, so the
				// root and the four scenery meshes are switched back on one at a time.
				_meshAll.active = true;
				_meshGround.active = true;
				_meshPlant.active = true;
				_meshSky.active = true;
				_meshMountain.active = true;
				
				// Set Images
				_meshSky.renderer.material.mainTexture = Resources.Load("Texture/SkyN") as Texture;
				_meshMountain.renderer.material.mainTexture = Resources.Load("Texture/MountainN") as Texture;
				_meshGround.renderer.material.mainTexture = Resources.Load("Texture/GroundN") as Texture;
				_meshPlant.renderer.material.mainTexture = Resources.Load("Texture/GroundPlantN") as Texture;
				
				// Reset Transfrom
				_meshMountain.transform.localPosition = new Vector3(0.09849788f, 5f, 11.3823f);
				_meshMountain.transform.localScale = new Vector3(1f, 1f, 1.65f);
				
				// The boss mesh is not needed on bonus stages, so it is removed. Later code that
				// uses _meshBoss cannot run on these stages.
				Destroy(_meshBoss.gameObject);
			}
		} else if (Global.instanse._bonusStage) {
			// Set mesh
			_meshAll.SetActiveRecursively(false);
			// Same setup as the bonus branch of a boss stage: only the ground, plant, sky and
			// mountain stay visible.
			_meshAll.active = true;
			_meshGround.active = true;
			_meshPlant.active = true;
			_meshSky.active = true;
			_meshMountain.active = true;
			
			// Set Images
			_meshSky.renderer.material.mainTexture = Resources.Load("Texture/SkyN") as Texture;
			_meshMountain.renderer.material.mainTexture = Resources.Load("Texture/MountainN") as Texture;
			_meshGround.renderer.material.mainTexture = Resources.Load("Texture/GroundN") as Texture;
			_meshPlant.renderer.material.mainTexture = Resources.Load("Texture/GroundPlantN") as Texture;
			
			// Reset Transfrom
			_meshMountain.transform.localPosition = new Vector3(0.09849788f, 5f, 11.3823f);
			_meshMountain.transform.localScale = new Vector3(1f, 1f, 1.65f);
			
			Destroy(_meshBoss.gameObject);
		} else {
			// Set Position
			_meshMountain.transform.localPosition = new Vector3(0.09849788f, 4.00983f, 11.3823f);
			
			// Set Images
			_meshTree.renderer.sharedMaterial.mainTexture = Resources.Load("Texture/Objects") as Texture;

			// Reset Transfrom
			_meshMountain.transform.localScale = Vector3.one;
			
			Destroy(_meshBoss.gameObject);
		}
	}
	/// <summary>
	/// On bonus stages, turns the game panel's entry tween into a bob. It starts from the tween's
	/// old end position and moves 20 units up and back, taking a third of a second each way.
	/// Clearing eventReceiver stops the tween from sending its finish callback again.
	/// </summary>
	private void EndGroundPosition() {
		TweenPosition tPosGame = EnemyManager.instanse._panelGame.GetComponent<TweenPosition>();
		tPosGame.eventReceiver = null;
		
		if (Global.instanse._bonusStage) {
			tPosGame.style = UITweener.Style.PingPong;
			// Must be set before 'to' changes. Otherwise the bob would start from the already
			// raised point.
			tPosGame.from = tPosGame.to;
			tPosGame.to += Vector3.up * 20f;
			tPosGame.duration = 1f/3f;
			tPosGame.Play(true);
			tPosGame.Reset();
		}
	}
	// Use this for initialization
	void Start () {
		// Runs once. The whole start sequence happens over many frames inside the coroutine.
		StartCoroutine(CoStageStart());
	}
	/// <summary>
	/// Cancels any drag in progress and hides the blocks so they cannot be seen or changed while
	/// paused. It then pauses whichever music is playing: star-mode music first, then fever music,
	/// then the stage BGM.
	/// </summary>
	public void GamePause() {
		instanse.State = GameState.eStop;
		
		BlockManager.instanse.CancleBlockSelect();
		BlockManager.instanse.HideAllBlocks();
		
		if(Global._starMode)
			BlockManager.instanse.bgmStarMode.Pause();
		else if(Global._fever)
			BlockManager.instanse.audio.Pause();
		else
			instanse.PauseBGM();
	}
	/// <summary>
	/// Undoes GamePause. It restores timeScale, shows the blocks, sets ePlay and resumes the music
	/// source that GamePause chose, but only when BGM is switched on.
	/// </summary>
	public void GamePlay() {
		Time.timeScale = 1f;
		BlockManager.instanse.ShowAllBlocks();
		instanse.State = GameState.ePlay;
		if(Global._starMode) {
			if(Global.instanse._soundBgm) 
				BlockManager.instanse.bgmStarMode.Play();
		} else if(Global._fever) {
			if(Global.instanse._soundBgm) 
				BlockManager.instanse.audio.Play();
		} else
			instanse.PlayBGM();
	}
	/// <summary>
	/// Clears the bonus-stage flag and the static handle so that the next scene does not inherit
	/// either.
	/// </summary>
	void OnDestroy() {
		Global.instanse._bonusStage = false;
		instanse = null;
	}
	/// <summary>
	/// The ePlay check lets only one end coroutine start, even if this is called again or Update
	/// reaches zero time in the same frame.
	/// </summary>
	public void EndCrerditGame() {
		if (State == GameState.ePlay) {
			State = GameState.eEnd;
			StartCoroutine(CoStageEnd());
		}
	}
	// Update is called once per frame
	void Update () {
		// While a tutorial runs, the timer, the combo timer and the warning effects all stop.
		if (LevelManager._tutorial)
			return;
		if (State == GameState.ePlay) {
			// Time only runs while the board accepts input, so the clock stands still during block
			// animations and bonus pauses. Credit games never lose time.
			if(BlockManager._canSelectBlock) {
				if(!Global.craditGame) Global._leftGameTime -= Global._deltaTime;
				Global._comboTimer -= Global._deltaTime;
				if(Global._enableFeverUpgrade && Global.instanse.isBasicStage() && Global._fever) {
					Global._feverUpgradeStepTimer -= Global._deltaTime;
				}
			}
			// State changes to eEnd before the coroutine starts, so this branch cannot run again
			// next frame and start a second CoStageEnd.
			if(Global._leftGameTime <= 0f) {
				Global._leftGameTime = 0f;
				State = GameState.eEnd;
				StartCoroutine(CoStageEnd());
			}
			// In the last five seconds a warning sound loops and the light pulses.
			if(Global._leftGameTime <= 5f) {
				if(Global.instanse._soundEffect && !_5second.audio.isPlaying)
					_5second.audio.Play();
				// Brightness follows a sine wave with a one-second period, cut off at 0.6. At 4.25
				// s left: sin(8.5π)=1, b=1-0.6=0.4, the darkest point. At 4.75 s: sin(9.5π)=-1,
				// clamped to 0, b=1, full brightness.
				float b = 1.0f - Mathf.Clamp01(Mathf.Sin(Global._leftGameTime * Mathf.PI * 2f) * 0.6f);
				_light.color = new Color(b,b,b);
				if(!Global._fever) BlockManager.instanse._blockBackGround.color = _light.color;
			}
		}
	}
	/// <summary>
	/// Unity calls this with pause=false when the app returns to the foreground. The pause UI opens
	/// only when Global.GetTime() is positive and DataManager is not rebooting.
	/// </summary>
	private void OnApplicationPause(bool pause) {
		if (!pause) {
			if (Global.GetTime() > 0 && !DataManager.reboot) {
				UIManager.instanse.OnPause();
			}
		}
	}
	/// <summary>
	/// Chooses the music for the stage: bonus first, then boss, then the normal stage track.
	/// Nothing plays when BGM is off.
	/// </summary>
	public void PlayBGM() {
		if (Global.instanse._soundBgm) {
			if (Global.instanse._bonusStage)
				audio.clip = Resources.Load("Audio/bonusBgm") as AudioClip;
			else if (Global.IsBossStage())
				audio.clip = Resources.Load("Audio/bossBgm") as AudioClip;
			else
				audio.clip = Resources.Load("Audio/stageBgm") as AudioClip;
			audio.Play();
		}
	}
	/// <summary>
	/// Pauses the stage BGM and the five-second warning. GamePlay resumes the BGM through PlayBGM,
	/// which restarts the chosen clip.
	/// </summary>
	public void PauseBGM() {
		if (Global.instanse._soundBgm)
			audio.Pause();
		if(Global.instanse._soundEffect) {
			if(_5second.audio.isPlaying)
				_5second.audio.Pause();
		}
	}
	/// <summary>
	/// Pre-game sequence. Bonus props come first, then the one-time recommend popup, the support,
	/// friend-power and random-item popups, then the intro and countdown. It ends by setting ePlay
	/// and allowing block selection. Each popup step waits on a static flag that the popup itself
	/// resets.
	/// </summary>
	IEnumerator CoStageStart() {
		State = GameState.eStart;
		// Bonus stages add their board prop under the game panel and a UI overlay placed at a
		// fixed local position.
		if (Global.instanse._bonusStage) {
			GameObject resource = Resources.Load("BonusStage") as GameObject;
			NGUITools.AddChild(BlockManager.instanse._panelGame.gameObject, resource);
			
			GameObject resourceUI = Resources.Load("BonusStage up") as GameObject;
			GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, resourceUI);
			obj.transform.localPosition = new Vector3(0f, -377f, 156f);
		}
		if(LevelManager._tutorial && Global._level == 1) {
			// The PlayerPrefs key makes the recommend popup appear only once per install, and only
			// when the first-level tutorial runs and the player has friends.
			if(!PlayerPrefs.HasKey("_showRecommend__") && DataManager._instance._friendsProfileList.Count > 0) {
				PlayerPrefs.SetInt("_showRecommend__", 1);
				TopUIManager.instance.OpenPopupRecommend();
				while (PopupRecommend.instance != null) yield return null;
			}
		}

		// Waits one frame so that objects created above can initialise before the popups open.
		yield return null;

		// Bonus stages and credit games skip every pre-game popup.
		if (!Global.instanse._bonusStage && !Global.craditGame) {
			if (Global.IsBossStage()) {
				PopupSupport suppPopup = TopUIManager.instance.OpenPopupSupport().GetComponent<PopupSupport>();
				// The flag is reset after the popup opens, and the loop waits until the popup sets
				// it to true again when it closes.
				PopupSupport._isEndPopup = false;
				while (!PopupSupport._isEndPopup) {
					yield return null;
				}
			}
			if (PopupItemShopN._selectFriend != null) {
				PopupFriendPoint pfPopup = TopUIManager.instance.OpenPopupFriendPower().GetComponent<PopupFriendPoint>();
				PopupFriendPoint._sEndPopup = false;
				while (!PopupFriendPoint._sEndPopup) {
					yield return null;
				}
			}
			// Random item offers start at level 4 and are skipped during tutorials and the
			// animal-purchase tutorial.
			if (Global._level >= 4 && !LevelManager._tutorial && !Global.instanse._tutorialAnimalBuy) {
				// The int overload of Random.Range leaves out the upper bound, so the +1 makes
				// index run from 0 to randomItemPro inclusive.
				int index = UnityEngine.Random.Range(0, Global.randomItemPro+1);
				// When a friend was chosen, the range depends on the class of the friend's best
				// animal: class 3 or higher gives 0..5, otherwise 0..10. If the animal is not
				// found, entry 0 is used.
				if (PopupItemShopN._selectFriend != null) {
					int animalIndex = 0;
					for(int i=0;i<Global.instanse._animalLevelData.Length;i++) {
						if(PopupItemShopN._selectFriend._bestAnimal == Global.instanse._animalLevelData[i]._type) {
							animalIndex = i;
							break;
						}
					}
					if(Global.instanse._animalLevelData[animalIndex]._class >= 3) {
						index = UnityEngine.Random.Range(0,6);
					} else {
						index = UnityEngine.Random.Range(0,11);
					}
				}
				
				// For a first play of an odd level of 15 or more, the free item turns in a cycle
				// of four.
				if (Global._level >= 15 && Global._level%2 == 1 && Global._userExp == 0) {
					if ((Global._level+1)%2 == 0) {
						yield return new WaitForSeconds(0.5f);
						// Example: level 15 gives 16/2=8, 8%4=0, time plus. Level 17 gives 9%4=1,
						// rainbow party. Level 19 gives 2, painter. Level 21 gives 3, double
						// rainbow.
						int ii = Mathf.FloorToInt((Global._level+1)/2) % 4;
						if (ii == 0) {
							if(!Global.IsBossStage()) PopupTimeBonus._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupTimePlus();
						} else if (ii == 1) {
							if(!Global.IsBossStage()) PopupRainbowParty._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupRainbowParty();
						} else if (ii == 2) {
							if(!Global.IsBossStage()) PopupimaPainter._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupImaPainter();
						} else {
							if(!Global.IsBossStage()) PopupDoubleRainbow._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupDoubleRainbow();
						}
					}
				} else {
					// Below that range, a first play of levels 4 to 7 and 8 to 11 makes one item
					// free, in the same order. Otherwise the random index may offer a paid item;
					// each item unlocks at level 5, 6 or 7, and time plus is skipped while
					// _itemGameTime is set.
					if ((Global._level == 4 || Global._level == 8) && Global._userExp == 0) {
						PopupTimeBonus._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupTimePlus();
					} else if ((Global._level == 5 || Global._level == 9) && Global._userExp == 0) {
						PopupRainbowParty._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupRainbowParty();
					} else if ((Global._level == 6 || Global._level == 10) && Global._userExp == 0) {
						PopupimaPainter._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupImaPainter();
					} else if ((Global._level == 7 || Global._level == 11) && Global._userExp == 0) {
						PopupDoubleRainbow._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupDoubleRainbow();
					} else if (index == 1 && !Global._itemGameTime) {
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupTimePlus();
					} else if (Global._level >= 5 && index == 2) {
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupRainbowParty();
					} else if (Global._level >= 6 && index == 3) {
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupImaPainter();
					} else if (Global._level >= 7 && index == 4) {
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupDoubleRainbow();
					}
				}

				while(bShowRandomItem) yield return null;
			}
			
			// The friend-power effect is created early but placed 2000 units to the left so that
			// it stays out of view until CoStageEnd calls StartCall.
			if (PopupItemShopN._selectFriend != null) {
				GameObject resource = Resources.Load("FriendPower") as GameObject;
				fpObj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, resource).GetComponent<FriendPower>();
				fpObj.transform.localPosition = Vector3.right * -2000;
			}
		}
		
		// Boss intro: the panel slides in, the boss and the first animal appear, the boss tween
		// runs, blocks start, the first-boss tutorial may show, and then comes the 3-2-1-GO
		// countdown. Blocks are started before the countdown, but input only opens at the end.
		if (Global.IsBossStage() && !Global.instanse._bonusStage) {
			TweenPosition tPosGame = EnemyManager.instanse._panelGame.GetComponent<TweenPosition>();
			tPosGame.Play(true);
			tPosGame.Reset();
			// Waits 1.5 s so the panel slide can finish before the boss lands.
			yield return new WaitForSeconds(1.5f);
			
			Global.AudioPlay(_audioBossLand);
			EnemyManager.instanse.CallFirstBoss();
			AnimalManager.instanse.CallFirstAnimal();
			yield return new WaitForSeconds(0.5f);
			
			// Enables the boss display tween; its delay of 0.8 s takes effect once it plays.
			_bossTPos.gameObject.SetActiveRecursively(true);
			_bossTPos.delay = 0.8f;
			
			// 소환된 애니멀이 있을 수 있으니 시간을 약간 준다.
			yield return new WaitForSeconds(1);
			AudioClip au = Resources.Load("Audio/boss_appear") as AudioClip;
			Global.AudioPlay(au);
			yield return new WaitForSeconds(3);
			
			// 보스의 모습이 나오고 가능 시켜준다.(팅기는 현상때문에 약간 막음)
			BlockManager.instanse.BlockStart();
			
			// The boss tutorial appears only on the first boss, and only while its HP is full.
			// _bossFirstHelp is recorded so the result callback can later choose the failure
			// tutorial.
			if(Global._bossCount == 0 && Global._bossHP == Global._bossHPMax) {
				_bossFirstHelp = true;
				TutorialBoss._stringIndex = EString.eTutorialKey1;
				TopUIManager.instance.OpenPopupTutorial("TutorialBoss");
				while (LevelManager._tutorial)
					yield return null;
			}
			// Each countdown step creates a separate label from _objText at 100x scale, 0.5 s
			// apart.
			yield return new WaitForSeconds(0.5f);
			Global.AudioPlay(Global.instanse._audioStageReady);
			{
				GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
				obj.transform.localScale = Vector3.one * 100f;
				obj.GetComponent<UILabel>().text = "3";
			}
			yield return new WaitForSeconds(0.5f);
			{
				GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
				obj.transform.localScale = Vector3.one * 100f;
				obj.GetComponent<UILabel>().text = "2";
			}
			yield return new WaitForSeconds(0.5f);
			{
				GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
				obj.transform.localScale = Vector3.one * 100f;
				obj.GetComponent<UILabel>().text = "1";
			}
			yield return new WaitForSeconds(0.5f);
			Global.AudioPlay(Global.instanse._audioStageGO);
			{
				GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
				obj.transform.localScale = Vector3.one * 100f;
				obj.GetComponent<UILabel>().text = "GO!";
			}
			PlayBGM();
			State = GameState.ePlay;
			// Only now can Update count time down and the player pick blocks.
			BlockManager._canSelectBlock = true;
		} else {
			// Normal and bonus stages: the panel slides in and blocks start at once. The countdown
			// is replaced by a plain 1.5 s wait during tutorials, which matches the countdown's 3
			// x 0.5 s.
			TweenPosition tPosGame = EnemyManager.instanse._panelGame.GetComponent<TweenPosition>();
			tPosGame.Play(true);
			tPosGame.Reset();
			
			BlockManager.instanse.BlockStart();
			yield return new WaitForSeconds(0.5f);
			if(!LevelManager._tutorial) {
				Global.AudioPlay(Global.instanse._audioStageReady);
				{
					GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
					obj.transform.localScale = Vector3.one * 100f;
					obj.GetComponent<UILabel>().text = "3";
				}
				yield return new WaitForSeconds(0.5f);
				{
					GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
					obj.transform.localScale = Vector3.one * 100f;
					obj.GetComponent<UILabel>().text = "2";
				}
				yield return new WaitForSeconds(0.5f);
				{
					GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
					obj.transform.localScale = Vector3.one * 100f;
					obj.GetComponent<UILabel>().text = "1";
				}
				yield return new WaitForSeconds(0.5f);
				Global.AudioPlay(Global.instanse._audioStageGO);
				{
					GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
					obj.transform.localScale = Vector3.one * 100f;
					obj.GetComponent<UILabel>().text = "GO!";
				}
			}
			else
			{
				yield return new WaitForSeconds(1.5f);
			}
			PlayBGM();
			State = GameState.ePlay;
			// Unlike the boss path, play starts before the boss and the first animal are called.
			BlockManager._canSelectBlock = true;
			
			_bossTPos.gameObject.SetActiveRecursively(true);
			_bossTPos.delay = 0.8f;
			
			// Bonus stages have no boss or animals.
			if(!Global.instanse._bonusStage) {
				EnemyManager.instanse.CallFirstBoss();
				AnimalManager.instanse.CallFirstAnimal();
			}
		}
		yield return null;
	}
	/// <summary>
	/// True only when the board is completely quiet. That means no animal blocks, cherries,
	/// attacking animals, bosses waiting for cherries or stones remain, every block is idle and no
	/// attack effect is alive. CoStageEnd checks it repeatedly before scoring, so points from late
	/// effects are counted.
	/// </summary>
	bool GameEnd() {
		if(AnimalBlock._animalBlockList.Count > 0)
			return false;
		if(ItemCherry._cherryCount > 0) return false;
		foreach(Animal ani in Animal._animalList){
			if(ani._attack) return false;
		}
		
		// A boss still waiting for a cherry counts as unfinished work.
		foreach(Boss boss in EnemyManager.instanse._targetEnemy) {
			if(boss.wait_cherry) return false;
		}
		if(BlockStone._stoneList.Count > 0)
			return false;
		if(BlockManager.instanse.AllBlockIdle() && EffectAttackBase._allCount == 0)
			return true;
		return false;
	}
	/// <summary>
	/// HSPRanking callback. It turns the async report into a three-state flag that CoStageEnd
	/// polls: 1 for success, -1 for failure, 0 while waiting.
	/// </summary>
	public void OnRankingReport(HSPResult result)
	{
		Debug.Log("______OnRankingReport" + result.IsSuccess());
		if (result.IsSuccess()) {
			bOnRankingReport = 1;
		} else {
			bOnRankingReport = -1;
			Global.Log(" HSP OnRankingReport   "+result.GetDetail() + " " + Global.GetTime()%360);
		}
	}
	/// <summary>
	/// Reset to 0 before every retry. It is left at 1 after success, so this instance never waits
	/// for a second report.
	/// </summary>
	int bOnRankingReport = 0;
	/// <summary>
	/// End-of-stage sequence. It runs over many frames and returns early for the credit game, for
	/// extra time taken from the magic-seconds offer, and for bonus stages. Otherwise it reports
	/// the ranking, posts the result, handles the clover thanks and opens the result or boss
	/// window.
	/// </summary>
	System.Collections.IEnumerator CoStageEnd() {
		BlockManager.instanse.EndFever();
		BlockManager.instanse.EndStarMode();
		BlockManager.instanse.CancleBlockSelect();
		
		// Stops the stage BGM. Fever and star music were already ended by the EndFever and
		// EndStarMode calls.
		audio.Stop();
		
		UIManager.instanse.HideHurryUp();
		
		yield return null;

		_5second.audio.Stop();
		
		Global.AudioPlay(Global.instanse._audioTimesUpBGM);
		yield return new WaitForSeconds(0.1f);
		
		// The credit game never reaches scoring. It shows a credits help popup, clears its own
		// flag and loads the menu once the popup closes.
		if(Global.craditGame) {
			yield return new WaitForSeconds(1.0f);
			
			PopupHelp help = TopUIManager.instance.OpenPopupCredit().GetComponent<PopupHelp>();
			help._textData = EString.eHelp_BlockUpgrade;
			help._imageData = "Texture/helpCredits";
			Global.craditGame = false;
			while (PopupHelp.instance != null)
				yield return null;
			Time.timeScale = 1f;
			Global.LoadingScene("Menu");
			yield break;
		}
		
		//// timesup end code ////
		if(Global.IsBossStage() && Global._bossHP <= 0) {
			// A killed boss skips the times-up popup, so popupEnd is set here by hand; the wait
			// further down would otherwise never finish.
			TimesUp.popupEnd = true;
		} else {
			TimesUp timesUp = TopUIManager.instance.OpenPopupTimesUp().GetComponent<TimesUp>();
			Global.AudioPlay(Global.instanse._audioTimesUp);
		}
		
		//// wait game end...
		while(GameEnd() == false)
			yield return null;
		/// wait game 1.5sec end...
		yield return new WaitForSeconds(1.5f);
		
		// The times-up popup sets this when its display ends.
		while (TimesUp.popupEnd == false)
			yield return null;
		/// ////////////////////// ///
		
		// 히든 아이템 (게임시간 추가나 스테이지 50%에 도달하면 실행)
		if (Global.instanse._bonusStage == false && _showGameEndItemPopup == false && Global._level > 3) {
			// Score estimate for the extra-time offer: stage score plus level, boss and museum
			// bonuses.
			int score = Global._score + PopupResult.GetLevelBunusScore() + EnemyManager.instanse.GetBossBonusScore() + PopupResult.GetMuseumBunusScore();
			int index = UnityEngine.Random.Range(0, Global.bonusItemPro);
			bool MonsterStage = false;
			if(Global.IsBossStage() && Global._bossHP > 0) {
				MonsterStage = true;
			}
			// Boss stages force index to 1, so the random score path can never fire there. A boss
			// stage offers extra time only while the boss is still alive.
			if(Global.IsBossStage()) {
				index = 1;
			}
			// && binds tighter than ||, so the offer opens either when score is within the
			// best-score percentage but below the best score and index is 0, or for a boss still
			// alive. Example: best 100000 at 0.5 qualifies scores from 50000 to 99999.
			if (Global._bestScore * Global._gameEndItemShowPercentage <= score && Global._bestScore > score && index == 0 || MonsterStage) {
				// The popup moves _state away from 0 when it closes; 2 means extra time was
				// accepted.
				PopupMagicSeconds._state = 0;
				_showGameEndItemPopup = true;
				PopupMagicSeconds objPop = TopUIManager.instance.OpenPopupMagicSeconds().GetComponent<PopupMagicSeconds>();
				objPop.score = score;
				
				while (PopupMagicSeconds._state == 0)
					yield return null;
				if (PopupMagicSeconds._state == 2) {
					// Taking extra time sets the clock to a fixed number of seconds, counts down
					// again and then ends this coroutine. When that time runs out, Update starts a
					// new CoStageEnd, and _showGameEndItemPopup stops the offer repeating.
					Global._leftGameTime = LevelManager._gameEndTime_ItemSecond;
					yield return new WaitForSeconds(0.5f);
					Global.AudioPlay(Global.instanse._audioStageReady);
					{
						GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
						obj.transform.localScale = Vector3.one * 100f;
						obj.GetComponent<UILabel>().text = "3";
					}
					yield return new WaitForSeconds(0.5f);
					{
						GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
						obj.transform.localScale = Vector3.one * 100f;
						obj.GetComponent<UILabel>().text = "2";
					}
					yield return new WaitForSeconds(0.5f);
					{
						GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
						obj.transform.localScale = Vector3.one * 100f;
						obj.GetComponent<UILabel>().text = "1";
					}
					yield return new WaitForSeconds(0.5f);
					Global.AudioPlay(Global.instanse._audioStageGO);
					{
						GameObject obj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
						obj.transform.localScale = Vector3.one * 100f;
						obj.GetComponent<UILabel>().text = "GO!";
					}
					// Items picked in the popup are applied only when the feature switch is 1, and
					// the list is cleared so they are not used twice.
					if (Global._magicSecondsOnOff == 1) {
						for(int i = 0; i < PopupMagicSeconds._itemType.Count; i++) {
							ItemStart(PopupMagicSeconds._itemType[i]);
						}
						PopupMagicSeconds._itemType.Clear();
					}
					// Setting ePlay lets Update count down again, and _state is reset so the next
					// popup starts clean.
					State = GameState.ePlay;
					PlayBGM();
					PopupMagicSeconds._state = 0;
					yield break;
				}
			}
			// Reset on every path that declines or skips the offer.
			PopupMagicSeconds._state = 0;
		}
		// 히든 아이템 끝... //
		
		
		bool haveBonus = false;
		// Leftover idle bomb, super bomb, rainbow or double rainbow blocks trigger a bonus-time
		// round.
		foreach(Block block in BlockManager.instanse._randomBlocks) {
			if(block.Type == BlockType.blockRainbow || block.Type == BlockType.blockBomb || block.Type == BlockType.blockRainbowDouble || block.Type == BlockType.blockBombSuper) {
				if (block.State == BlockState.eIdle) {
					haveBonus = true;
					break;
				}
			}
		}
		// A killed boss cancels bonus time, so the result goes out at once.
		yield return null;
		
		// 보스에서 조건 충족하면 룩 빼주기...
		if(Global.IsBossStage() && Global._bossHP <= 0)
			haveBonus = false;
		
		// Bonus time fires leftover blocks one at a time: bombs first, then super bombs, then
		// rainbows. After each trigger it waits until the board accepts input again plus
		// _blockMoveMax+0.1 s, so each blast settles before the next one.
		if(haveBonus) {
			TimesUp timesUp = TopUIManager.instance.OpenPopupTimesUp().GetComponent<TimesUp>();
			timesUp.showBonusTime = true;
			Global.AudioPlay(Global.instanse._audioBonuseTime);
			yield return new WaitForSeconds(2f);
			// Combo is reset so that bonus blasts do not build on the player's combo.
			Global._comboCount = 0;
			for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
				Block block = BlockManager.instanse._randomBlocks[i];
				if(block.Type == BlockType.blockBomb && block.State == BlockState.eIdle) {
					block.State = BlockState.eBomb;
					yield return null;
					while(BlockManager._canSelectBlock == false)
						yield return null;
					yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
				}
			}
			// Runs after every plain bomb has been triggered, so super-bomb blasts start from a
			// board with no idle plain bombs.
			for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
				Block block = BlockManager.instanse._randomBlocks[i];
				if(block.Type == BlockType.blockBombSuper && block.State == BlockState.eIdle) {
					block.State = BlockState.eBombSuper;
					yield return null;
					while(BlockManager._canSelectBlock == false)
						yield return null;
					yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
				}
			}
			for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
				Block block = BlockManager.instanse._randomBlocks[i];
				if(block.Type == BlockType.blockRainbow || block.Type == BlockType.blockRainbowDouble) {
					if(block.State == BlockState.eIdle) {
						block.State = BlockState.eRainbow;
						yield return null;
						while(BlockManager._canSelectBlock == false)
							yield return null;
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
			}
			// Another rainbow pass catches rainbow blocks that became idle while the passes above
			// were running.
			for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
				Block block = BlockManager.instanse._randomBlocks[i];
				if(block.Type == BlockType.blockRainbow || block.Type == BlockType.blockRainbowDouble) {
					if(block.State == BlockState.eIdle) {
						block.State = BlockState.eRainbow;
						yield return null;
						while(BlockManager._canSelectBlock == false)
							yield return null;
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
			}
			// Blasts can create new idle special blocks, so the scan repeats until a full pass
			// fires nothing and GameEnd reports a quiet board. This loop scans bombs, super bombs
			// and plain rainbow blocks.
			while(true) {
				bool haveItem = false;
				for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
					Block block = BlockManager.instanse._randomBlocks[i];
					if(block.Type == BlockType.blockBomb && block.State == BlockState.eIdle) {
						haveItem = true;
						block.State = BlockState.eBomb;
						yield return null;
						while(BlockManager._canSelectBlock == false)
							yield return null;
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
				for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
					Block block = BlockManager.instanse._randomBlocks[i];
					if(block.Type == BlockType.blockBombSuper && block.State == BlockState.eIdle) {
						haveItem = true;
						block.State = BlockState.eBombSuper;
						yield return null;
						while(BlockManager._canSelectBlock == false)
							yield return null;
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
				for(int i=0;i<BlockManager.instanse._randomBlocks.Length;i++) {
					Block block = BlockManager.instanse._randomBlocks[i];
					if(block.Type == BlockType.blockRainbow && block.State == BlockState.eIdle) {
						haveItem = true;
						block.State = BlockState.eRainbow;
						yield return null;
						while(BlockManager._canSelectBlock == false)
							yield return null;
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
				// After at least one trigger, waits a frame and scans again even when the board is
				// already quiet.
				if (haveItem)
					yield return null;
				else {
					if(GameEnd() == false)
						yield return null;
					else
						break;
				}
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		while(GameEnd() == false) yield return null;
		
		// Bonus stages end at the spin window. No ranking report or result post happens in this
		// coroutine.
		if(Global.instanse._bonusStage) {
			Global.AudioPlay(_audioBonusResult);
			Global.instanse._bonusStage = false;
			TopUIManager.instance.OpenSpinWindow();
			yield break;
		}
		
		// 친구가 파워를 사용한게 있으면 쏜다!!!
		if (PopupItemShopN._selectFriend != null) {
			// Before the friend power, all of the player's animals and their icons are removed so
			// that the friend's animal attacks alone.
			foreach(Animal ani in Animal._animalList) {
				ani.AnimalDestroy();
			}
			AnimalManager.instanse.RemoveAllICon();
			
			yield return new WaitForSeconds(1);
			
			if (fpObj != null) fpObj.StartCall();
			
			Global.AudioPlay(Global.instanse._audioFriendPower);
			
			// Stops new bosses appearing while the friend's animal attacks.
			EnemyManager.instanse.stopMakeBoss = true;
			
			BlockType selectAnimal = PopupItemShopN._selectFriend._bestAnimal;
			// A friend with no best animal recorded (the enum default) falls back to blockRabbit1.
			if(selectAnimal == default(BlockType)) selectAnimal = BlockType.blockRabbit1;
			
			AnimalManager.instanse.CallFriendAnimal(selectAnimal);
			while(GameEnd() == false)
				yield return null;
			while(endFriendAnimalAttack == false)
				yield return null;
			// If the friend's attack cleared every target, a new boss is made so that a target
			// exists after the attack.
			if(EnemyManager.instanse._targetEnemy.Count <= 0) {
				EnemyManager.instanse.MakeBoss();
			}
		}
		
		// set Exp
		if (Global._level == 1 || Global._level == 2) {
			if (Global._userExp == 0) {
				// Exp is score times the event multiplier, divided by 1000 in integer steps, with
				// a minimum of 1. On a first play of level 1 or 2 it is also capped at
				// GetExData()-1, so that play cannot cause a level up. Example: score 25300 at 1.0
				// gives 25; score 500 gives 0, raised to 1.
				Global._exp = Mathf.Min(Mathf.Max(1, (int)(Global._score * Global._gameEventEx) / 1000), Global.instanse.GetExData() - 1);
			} else {
				Global._exp = Mathf.Max(1, (int)(Global._score * Global._gameEventEx) / 1000);
			}
		} else {
			Global._exp = Mathf.Max(1, (int)(Global._score * Global._gameEventEx) / 1000);
		}
		
		// set user exp and level
		Global.scene_levelUp = false;
		// Level-up is worked out only on non-boss stages. nowLevel is only changed here.
		int nowLevel = Global._level;
		if(!Global.IsBossStage()) {
			if (Global._level >= Global._maxLevel) {
				// At the top level, exp is cut so the total stops one short of the threshold.
				// Example: threshold 100 and userExp 90 give _exp=9, total 99.
				if (Global._userExp + Global._exp >= Global.instanse.GetExData()) {
					Global._exp = Global.instanse.GetExData() - Global._userExp - 1;
				}
			} else {
				// Below the top level, reaching the threshold sets scene_levelUp. Example: 90+15
				// >= 100.
				if (Global._userExp + Global._exp >= Global.instanse.GetExData()) {
					nowLevel++;
					Global.scene_levelUp = true;
				}
			}
		}
		
		// 로그인 하였다면, 자기자신을 포함한 랭킹데이터를 받아오고,
		if (DataManager._instance._isMyLogin) {
			// Ranking flow, only for logged-in players. It records the player's current grade,
			// makes sure the ranking session is authenticated, reports the score with retries,
			// reloads the ranking and compares the grades.
			Global._rankingUp = false;
			
			// If the player has no entry yet, beforeRanking stays 0, and the comparison at the end
			// can never flag a rank-up.
			int beforeRanking = 0;
			int afterRanking = 0;
			for(int i=0; i<DataManager._instance._gameScoreList.Count; i++) {
				if(DataManager._instance._gameScoreList[i]._user._memberNo == DataManager._instance._myProfile._memberNo) {
					beforeRanking = DataManager._instance._gameScoreList[i]._grade;
					ViewRankUp.beforeRanking = beforeRanking;
					break;
				}
			}
			
			DataManager._instance.ShowLoading(1.0f);

			// When the ranking service is not authenticated, a login starts and the coroutine
			// waits for _isMyLogin with no time limit.
			if (HSPCore.GetInstance().GetState() != HSPCore.HSPState.HSP_APP_AUTHED)
			{
				// 랭킹서버 로그인 플로우, 계정정보 체크
				DataManager._instance.StartLogin();
				while (true)
				{
					if (DataManager._instance._isMyLogin)
						break;

					yield return null;
				}
			}
			// The kill count sent is the higher of this stage's kills and the stored kill level.
			if(Global._bossKillCount > Global._bossKillLevel) {
				DataManager._instance._myGameScore._enemyKillCount = Global._bossKillCount;
			} else {
				DataManager._instance._myGameScore._enemyKillCount = Global._bossKillLevel;
			}
			
			// 점수 보고
			if(!Global.IsBossStage())
				HSPRanking.ReportRankingScore((double)PopupResult.TotalGetScore(), 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
			else
				HSPRanking.ReportRankingScore(0, 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
			
			// Boss stages report a score of 0. Each failure resends the report. From the third
			// failure on, because retryCount is never reset, each failure first hides the loading
			// view and waits for the network-retry popup to close.
			int retryCount = 0;
			while (true)
			{
				if (bOnRankingReport > 0)
				{
					break;
				}
				else if (bOnRankingReport < 0)
				{
					retryCount++;
					if(retryCount > 2) {
						DataManager._instance.HideLoading();

						CommandManager.instanse.OpenPopupNetworkErrorRetry();
						while(CommandManager._networkErrorRetry)
							yield return null;
						
						DataManager._instance.ShowLoading(1.0f);
					}
					// Cleared before resending so the loop waits for the new callback rather than
					// reading the old failure.
					bOnRankingReport = 0;
					
					if(!Global.IsBossStage())
						HSPRanking.ReportRankingScore((double)PopupResult.TotalGetScore(), 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
					else
						HSPRanking.ReportRankingScore(0, 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
				}

				yield return null;
			}

			// Waits two frames before asking for fresh ranking data.
			yield return null;
			yield return null;
			
			DataManager._instance.ReloadRankingData_All();
			float reloadTimer = 0f;
			// Waits until the reload finishes. reloadTimer adds up the time waited but is never
			// read.
			while(DataManager._instance._isRankingLoaded == false) { reloadTimer += Global._deltaTime; yield return null; }
			// The new grade is read before SortRanking runs on the list.
			for(int i=0; i<DataManager._instance._gameScoreList.Count; i++) {
				if(DataManager._instance._gameScoreList[i]._user._memberNo == DataManager._instance._myProfile._memberNo) {
					afterRanking = DataManager._instance._gameScoreList[i]._grade;
					break;
				}
			}
			
			// After sorting, the player's entry becomes _myGameScore, and the player's entry in
			// the full list is raised to the new score if that is higher.
			DataManager._instance.SortRanking();
			foreach(GameScore score in DataManager._instance._gameScoreList) {
				if(score._user._memberNo == DataManager._instance._myProfile._memberNo) {
					DataManager._instance._myGameScore = score;
					
					// Friend State 유지를 위하여...
					if(DataManager._instance._gameScoreListAll != null) {
						foreach(GameScore tScore in DataManager._instance._gameScoreListAll) {
							if(tScore._user._memberNo == DataManager._instance._myProfile._memberNo) {
								if(score._score > tScore._score)
									tScore._score = score._score;
								break;
							}
						}
					}
					break;
				}
			}
			
			DataManager._instance.HideLoading();

			// A smaller grade number after the report counts as a rank-up. Example: grade 5 before
			// and 3 after sets _rankingUp. An after value of 0 (not found) is ignored.
			if (beforeRanking > afterRanking && afterRanking != 0) {
				Global._rankingUp = true;
			}
		} else {
			yield return new WaitForSeconds(0.5f);
		}
		

		// Saved now because the server reply can change boss state, and the code below still needs
		// to know what stage was played.
		bool beforeBossStage = Global.IsBossStage();
		if (beforeBossStage) {
			// Boss result waits for the board to be quiet twice, with a 0.5 s gap, so late effects
			// finish before HP is sent.
			yield return new WaitForSeconds(0.5f);
			
			while(GameEnd() == false) yield return null;
			yield return new WaitForSeconds(0.5f);
			
			while(GameEnd() == false) yield return null;
			// Boss result fields in this order, each after a comma: cherries after the flat 300
			// bonus, gems, keys, a boss attack value, animal tickets, boss HP or -1 when it is 0
			// or less, and J0 on IPhonePlayer or J1 otherwise.
			string data = ",";
			// Every boss stage adds 300 cherries before the result is sent.
			Global._cherryCount += 300;
			data += Global._cherryCount;
			data += "," + Global._rewardItemGemCount;
			data += "," + Global._rewardItemKeyCount;
			data += "," + Global._bossAtkTmp;
			data += "," + Global._rewardItemAnimalTicketCount;
			if(Global._bossHP <= 0) {
				// 보스 죽을때 피가 0 이하로 떨어지면 이끔질이 난다.
				data += ",-1";
			} else {
				data += "," + Global._bossHP;
			}
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				data += ",J0";
			} else {
				data += ",J1";
			}
			// The reply comes to CommandDelegate_Result, which sets state_result. The coroutine
			// does not move on while that value is still 0.
			CommandManager.instanse.AddCommend("setresult_boss.php"
				, data
				, new CommandDelegate(CommandDelegate_Result)
				, true);
			while(state_result == 0) yield return null;
		} else {
			yield return new WaitForSeconds(0.5f);
			
			while(GameEnd() == false) yield return null;
			
			// daily...
			dailyCount = 0;
			
			// Daily mission value: type 0 sends total score, type 1 sends boss kills, and types of
			// 10 and up send 1 when kills reach type/10 (type 30 needs 3 kills). Any other type
			// sends 0.
			if(Global._dailyMissionType == 0) {
				dailyCount = PopupResult.TotalGetScore();
			} else if(Global._dailyMissionType == 1) {
				dailyCount = Global._bossKillCount;
			} else if(Global._dailyMissionType >= 10) {
				if(Global._dailyMissionType / 10 <= Global._bossKillCount) {
					dailyCount = 1;
				} else {
					dailyCount = 0;
				}
			}
			
			// New monsters counts only kills above the stored kill level and is never negative.
			museum_newMonster = Mathf.Max(Global._bossKillCount - Global._bossKillLevel, 0);
			
			// Normal result fields in this order, each after a comma: exp (0 on a level up),
			// cherries, daily value, kill level, level-up flag, clover flag, platform tag,
			// storybook progress, boss key flag, and then three level-up event values.
			string data = string.Empty;
			if (Global.scene_levelUp) {
                data += "," + 0;
            } else {
                data += "," + Global._exp;
            }
			// The cherry event multiplier is applied in place and cut to an integer, and the local
			// count keeps the scaled value.
			Global._cherryCount = (int)(Global._cherryCount * Global._gameEventCherry);
			data += ","+Global._cherryCount;
			data += "," + dailyCount;
			if(Global._bossKillLevel < Global._bossKillCount) {
				data += "," + Global._bossKillCount;
			} else {
				data += "," + Global._bossKillLevel;
			}
            if (Global.scene_levelUp) {
                data += "," + 1;
            } else {
                data += "," + 0;
            }
			// Sends 1 when the player holds fewer than 5 clovers.
			if (Global._cloverCount < 5) {
				data += ",1";
			} else {
				data += ",0";
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				data += ",J0";
			} else {
				data += ",J1";
			}
			// Page and piece indexes are kept inside the arrays: the page is clamped to the valid
			// range and the piece index is one less than the piece number, never below 0.
			XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
			XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)];
			// Storybook progress is sent only while its timer runs and a piece is active, and any
			// other case sends 0. Piece type 0 adds one per play; types 3 to 10 add the matching
			// museum counter. Example: type 6 with 4 bombs turns progress 10 into 14.
			if(Global.LeftTime(Global._storyBookTime) > 0 && Global._storyBookPiece > 0) {
				if(piece._type == 0) {
					++Global._storyBookProgress;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 3) {
					Global._storyBookProgress += museum_summonAnimal;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 4) {
					Global._storyBookProgress += museum_blockDelete;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 5) {
					Global._storyBookProgress += museum_newMonster;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 6) {
					Global._storyBookProgress += museum_bomb;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 7) {
					Global._storyBookProgress += museum_rainbow;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 8) {
					Global._storyBookProgress += museum_superBomb;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 9) {
					Global._storyBookProgress += museum_luckyBomb;
					data += "," + Global._storyBookProgress;
				} else if(piece._type == 10) {
					Global._storyBookProgress += museum_fever;
					data += "," + Global._storyBookProgress;
				} else {
					data += ",0";
				}
			} else {
				data += ",0";
			}
			
			// A boss key found in this stage sends 1, and the local key count goes up by one,
			// never past 50.
			if(BlockManager.instanse.getBossKey) {
				data += ",1";
				if(Global._bossKeyCount < 50)
					++Global._bossKeyCount;
			} else {
				data += ",0";
			}
			
			// Uses the level after any level up, so the event check targets the level just
			// reached.
			int level = Global._level;
			if(Global.scene_levelUp)
				level++;

			// Event reward values are sent only when a level up reaches the event's target level;
			// otherwise three zeros keep the field count fixed.
			if (Global.instanse.checkTargetLevelOfLevelUpEvent(level) && Global.scene_levelUp)
			{
				data += "," + (int)Global._lvUpEventRewardType + "," + Global._lvUpEventRewardValue + "," + Global._lvUpEventLvTarget;
			}
			else
			{
				data += "," + 0 + "," + 0 + "," + 0;
			}
			
			CommandManager.instanse.AddCommend("setresult__20140923.php"
                , data
                , new CommandDelegate(CommandDelegate_Result)
                , true);
			 
			while (state_result == 0)
				yield return null;
		}
		
		// 클로버를 보냈나, 보내지 않았나~~~
		if (PopupItemShopN._selectFriend != null && PopupItemShopN._selectFriend._user._memberNo > 0) {
			// When a real friend (member number above 0) lent power, a thanks popup offers to send
			// a clover. Its buttons call PopupSendClover or PopupDontSendClover on this object by
			// name.
			string str = Global.instanse.GetString(EString.eMessageBox_FPThankClover);
			str = str.Replace("[0]", PopupItemShopN._selectFriend._user._displayName);
			_popup = TopUIManager.instance.OpenPopupMessage("INFO",
			                                        str,
			                                        BoxType.eImageText_OK, "Clover", true, false);
			// The popup is not destroyed automatically on yes, so it stays open while the send
			// request runs; the send callback calls ActionEnd on it.
			_popup._autoYesDestroy = false;
			
			_popup.receiveObj = gameObject;
			_popup.functionYes = "PopupSendClover";
			_popup.functionClose = "PopupDontSendClover";
			
			// Reset before waiting. Either handler path sets it back to true.
			sendClover = false;
			while(!sendClover) {
				// 대기한다.
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
		}

		// 보스전일 경우...
		if(beforeBossStage) {
			// After a boss stage, a first clear takes priority over a first failure when choosing
			// which tutorial to show. The boss monster window opens afterwards either way.
			if(_bossFirstClearHelp) {
				TutorialBoss._stringIndex = EString.eTutorialKey3;
				TopUIManager.instance.OpenPopupTutorial("TutorialBoss");
				while (LevelManager._tutorial)
					yield return null;
			} else if(_bossFirstFailHelp) {
				TutorialBoss._stringIndex = EString.eTutorialKey2;
				TopUIManager.instance.OpenPopupTutorial("TutorialBoss");
				while (LevelManager._tutorial)
					yield return null;
			}
				
			TopUIManager.instance.OpenBossMonsterWindow();
		} else {
			TopUIManager.instance.OpenResultWindow();
		}
		
		yield return null;
		// Waits one frame so the result window can open before the stage UI is hidden.
		UIManager.instanse.HideByResultPopup();
		yield return null;
	}
	/// <summary>
	/// Close handler for the clover popup. It only releases the wait in CoStageEnd.
	/// </summary>
	void PopupDontSendClover() {
		sendClover = true;
	}
	/// <summary>
	/// Yes handler for the clover popup. It posts the friend's member number and a count of 1.
	/// sendClover stays false until the reply reaches CommandDelegate_Sendclover.
	/// </summary>
	void PopupSendClover() {
		string data = string.Empty;
		data += "," + PopupItemShopN._selectFriend._user._memberNo;
		data += "," + 1;

		CommandManager.instanse.AddCommend("sendclover.php",
                                   data,
                                   new CommandDelegate(CommandDelegate_Sendclover),
                                   true);
	}
	/// <summary>
	/// Handles the clover send reply. It always ends the popup action and always sets sendClover,
	/// so CoStageEnd continues even if the send fails.
	/// </summary>
	IEnumerator CommandDelegate_Sendclover(int in_result, string in_data)
	{
		_popup.ActionEnd();
		
		// Only a result code of 1 applies the reply's friend points and clover count. It also
		// sends an app message to the friend when DataManager allows messaging that friend.
		if (in_result == 1)
		{
			Protocol_CloverSend data = JsonFx.Json.JsonReader.Deserialize<Protocol_CloverSend>(in_data);
            if (DataManager._instance.CanSendMessage(PopupItemShopN._selectFriend._user._mid))
            {
                List<string> receiverMidList = new List<string>();
                receiverMidList.Add(PopupItemShopN._selectFriend._user._mid);
				string _message = Global.instanse.GetString(EString.eLineMessage_SendCloverFP);
				_message = _message.Replace("[0]", DataManager._instance._myProfile._displayName);
				string _sub = Global.instanse.GetString(EString.eLineMessageSub_SendCloverFP);
				string _alt = Global.instanse.GetString(EString.eLineMessageAlt_SendCloverFP);
				_alt = _alt.Replace("[0]", DataManager._instance._myProfile._displayName);
                HSPLine.SendAppLinkMessageWithMid(receiverMidList, _message, "", _sub, _alt, "", "", "", null);
            }
            Global._FPoint = data.fp;
            Global.instanse.CloverSet(data.clover);
		}
		
		// Set on every result code so the waiting coroutine is released.
		sendClover = true;
		yield return null;
	}
	/// <summary>
	/// Handles the result post reply. state_result is written first, so CoStageEnd moves on
	/// whatever the code is, but the JSON is parsed only when the code is 1.
	/// </summary>
	IEnumerator CommandDelegate_Result(int in_result, string in_data) {
		state_result = in_result;
        if (in_result == 1)
        {
			// The stage type is checked again here, and it decides which reply shape is parsed.
			bool isBossStage = Global.IsBossStage();
			if(isBossStage) {
				Protocol_ResultBoss data = JsonFx.Json.JsonReader.Deserialize<Protocol_ResultBoss>(in_data);
				Global._bossCount = data.bossnumcnt;
				Global._bossAtk = data.bossatk;
				Global._bossKeyCount = data.bosskey;
				Global._bossHP = data.bosshp;
                Global._bossPrevHp = Global._bossHP;
				// Chooses the tutorial for after the result. The failure tutorial needs a first
				// boss still alive and the intro tutorial shown this stage; the clear tutorial
				// needs a count of 1 and HP of exactly -1.
				if(Global._bossCount == 0 && Global._bossHP > 0 && _bossFirstHelp) {
					_bossFirstFailHelp = true;
				}else if(Global._bossCount == 1 && Global._bossHP == -1) {
					_bossFirstClearHelp = true;
				}
				// HP of 0 or less marks the boss as cleared.
				if(Global._bossHP <= 0) {
					Global._bossClear = true;
				}
			} else {
				// The old daily count is kept before adding this play's value, and the play
				// counters each go up by one.
				Protocol_Result data = JsonFx.Json.JsonReader.Deserialize<Protocol_Result>(in_data);
                Global._dailyMissionCountOld = Global._dailyMissionCount;
				Global._dailyMissionCount += dailyCount;
				ViewRank.levelUpBonus = data.rew;
				Global._resultEventType = data.type;
				Global._spinItem_playCount++;
				Global._dailyPlayCount++;
			}
        }
		yield return null;
	}
	/// <summary>
	/// Reply handler for bonus-stage results. It closes the daily mission with -1 and adds this
	/// stage's cherries to the total. CoStageEnd never registers it; the bonus path there ends at
	/// the spin window.
	/// </summary>
	IEnumerator CommandDelegate_BonusStageResult(int in_result, string in_data) {
		state_result = in_result;
        if (in_result == 1) {
			Global._dailyMissionType = -1;
			Global._allCherryCount += Global._cherryCount;
        }
		yield return null;
	}
	/// <summary>
	/// Sends the player back to the menu scene.
	/// </summary>
	private void PopupEndBonusStage() {
		Global.LoadingScene("Menu");
	}
	/// <summary>
	/// Converts exactly one random ordinary animal block, one whose type lies from blockRabbit1 up
	/// to but not including blockNull. Type 5 gives a bomb, 6 a super bomb, 7 SetItem, 8 a rainbow
	/// and 9 a double rainbow. Each changed block is moved to the fixed x/y point before
	/// RepositionRainbow.
	/// </summary>
	IEnumerator __RandomItem(int _type)
	{
		int randomX = 0;
		int randomY = 0;
		int count = 0;
		
		int randomCount = UnityEngine.Random.Range(0, 5);
		int EndCount = UnityEngine.Random.Range(0, 3);
		
		List<int> item = new List<int>();
		
		count = 0;
		// Draws one cell per frame until it hits an ordinary block, and keeps trying while none is
		// hit. The count check runs after the draw, so the loop stops on the pass after the first
		// conversion.
		while(true)
		{
			randomX = UnityEngine.Random.Range(0, Global._blockWidthCount);
			randomY = UnityEngine.Random.Range(0, Global._blockHeightCount);
			
			if(count > 0)
				break;
			if(BlockManager.instanse._block[randomX][randomY].Type >= BlockType.blockRabbit1 && BlockManager.instanse._block[randomX][randomY].Type < BlockType.blockNull)
			{
				// A _type outside 5 to 9 changes nothing, but it still counts as done and ends the
				// loop.
				if(_type == 6)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockBombSuper;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(_type == 8)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockRainbow;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(_type == 9)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockRainbowDouble;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(_type == 5)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockBomb;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(_type == 7)
				{
					BlockManager.instanse._block[randomX][randomY].SetItem();
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}

				count++;
			}
			yield return null;
		}
		
		yield return null;
	}
	/// <summary>
	/// Used by ItemStart for item types 5 and up.
	/// </summary>
	public void RandomItem2(int _type)
	{
		StartCoroutine(__RandomItem(_type));
	}
	/// <summary>
	/// Gives three different special blocks to three random ordinary blocks. It first picks three
	/// distinct values from 0 to 4, one draw per frame, and then converts one qualifying cell per
	/// frame using those values.
	/// </summary>
	IEnumerator _RandomItem()
	{
		int randomX = 0;
		int randomY = 0;
		int count = 0;
		
		int randomCount = UnityEngine.Random.Range(0, 5);
		
		List<int> item = new List<int>();
		
		while(true)
		{
			int randomidx = UnityEngine.Random.Range(0, 5);
			bool random = true;
			// The loop stops once count reaches 3. Example: draws of 2, 2, 0, 4 skip the repeated
			// 2 and leave item = [2, 0, 4].
			if(count > 2)
				break;
			if(item == null)
			{
				item.Add(randomidx);
			}
			else
			{
				// A value already in the list is rejected and drawn again on the next frame.
				for(int i = 0; i < item.Count; i++)
				{
					if(item[i] == randomidx)
					{
						random = false;
					}
				}
				if(random == true)
				{
					item.Add(randomidx);
					count++;
				}
			}
			yield return null;	
		}
		
		count = 0;
		while(true)
		{
			randomX = UnityEngine.Random.Range(0, Global._blockWidthCount);
			randomY = UnityEngine.Random.Range(0, Global._blockHeightCount);
			
			// The count check runs before the cell test, so exactly three conversions happen and
			// item[count] always stays within the three entries.
			if(count > 2)
				break;
			
			if(BlockManager.instanse._block[randomX][randomY].Type >= BlockType.blockRabbit1 && BlockManager.instanse._block[randomX][randomY].Type < BlockType.blockNull)
			{
				// 0 gives a super bomb, 1 a rainbow, 2 a double rainbow, 3 a bomb and 4 goes to
				// SetItem.
				if(item[count] == 0)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockBombSuper;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(item[count] == 1)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockRainbow;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(item[count] == 2)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockRainbowDouble;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(item[count] == 3)
				{
					BlockManager.instanse._block[randomX][randomY].Type = BlockType.blockBomb;
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				else if(item[count] == 4)
				{
					BlockManager.instanse._block[randomX][randomY].SetItem();
					Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
					temp.x = 93;
					temp.y = 757;
					BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
					BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				}
				
				count++;
			}
			
			yield return null;
		}
		
		yield return null;
	}
	/// <summary>
	/// Used by ItemStart for item type 3.
	/// </summary>
	public void RandomItem()
	{
		StartCoroutine(_RandomItem());
	}
	/// <summary>
	/// Repaints the board row by row, 0.1 s per row. Ordinary animal blocks take a fixed color for
	/// their row: rows 0 and 4 blockA, 1 and 5 blockB, 2 and 6 blockC, and 3 blockD. Each repainted
	/// block scales up from 0.1 to 1.
	/// </summary>
	IEnumerator MagicPaint()
	{
		// Blocks in row 7 and above keep their old type but still play the scale tween.
		for(int j = 0; j < Global._blockHeightCount; j++)
		{
			int random = UnityEngine.Random.Range(1, 6);
			for(int i = 0; i < Global._blockWidthCount; i++)
			{
				// 한줄 칠해주며...
				if(BlockManager.instanse._block[i][j].Type >= BlockType.blockRabbit1 && BlockManager.instanse._block[i][j].Type < BlockType.blockNull)
				{
					if(j == 0)
						BlockManager.instanse._block[i][j].Type = BlockType.blockA;
					else if(j == 1)
						BlockManager.instanse._block[i][j].Type = BlockType.blockB;
					else if(j == 2)
						BlockManager.instanse._block[i][j].Type = BlockType.blockC;
					else if(j == 3)
						BlockManager.instanse._block[i][j].Type = BlockType.blockD;
					else if(j == 4)
						BlockManager.instanse._block[i][j].Type = BlockType.blockA;
					else if(j == 5)
						BlockManager.instanse._block[i][j].Type = BlockType.blockB;
					else if(j == 6)
						BlockManager.instanse._block[i][j].Type = BlockType.blockC;
					
					// Reset before Play restarts the tween from 'from', so a tween that is already
					// running begins again from small.
					BlockManager.instanse._block[i][j]._tweenScale.from = new Vector3(0.1f, 0.1f, 0.1f);
					BlockManager.instanse._block[i][j]._tweenScale.to = new Vector3(1.0f, 1.0f, 1.0f);
					BlockManager.instanse._block[i][j]._tweenScale.Reset();
					BlockManager.instanse._block[i][j]._tweenScale.Play(true);
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return null;
	}
	/// <summary>
	/// Used by ItemStart for item type 2.
	/// </summary>
	public void PaintLine()
	{
		StartCoroutine(MagicPaint());
	}
	/// <summary>
	/// Applies one item chosen in the extra-time popup: 1 brings animals back, 2 paints rows, 3
	/// makes three special blocks, 4 makes one star block. Any other value goes to RandomItem2,
	/// which acts only on 5 to 9.
	/// </summary>
	private void ItemStart(int _type)
	{
		if(_type == 1)
			AnimalManager.instanse.ComeBackAnimal();
		else if(_type == 2)
			PaintLine();
		else if(_type == 3)
			RandomItem();
		else if (_type == 4)
			StarFeverItem();
		else
		 	RandomItem2(_type);
	}
	/// <summary>
	/// Turns one ordinary animal block into a star item, all in the same frame. It draws random
	/// cells until one qualifies, but only while _randomBlocks still holds at least one ordinary
	/// animal block.
	/// </summary>
	private void StarFeverItem()
	{
		while(System.Array.Exists(BlockManager.instanse._randomBlocks, b => b.Type >= BlockType.blockRabbit1 && b.Type < BlockType.blockNull))
		{
			int randomX = UnityEngine.Random.Range(0, Global._blockWidthCount);
			int randomY = UnityEngine.Random.Range(0, Global._blockHeightCount);
			
			// The same type range as the other item helpers. The break ends the loop after the
			// first conversion.
			if(BlockManager.instanse._block[randomX][randomY].Type >= BlockType.blockRabbit1 && BlockManager.instanse._block[randomX][randomY].Type < BlockType.blockNull)
			{
				BlockManager.instanse._block[randomX][randomY].Type = BlockType.itemStar;
				Vector3 temp = BlockManager.instanse._block[randomX][randomY]._transform.localPosition;
				temp.x = 93;
				temp.y = 757;
				BlockManager.instanse._block[randomX][randomY]._transform.localPosition = temp;
				BlockManager.instanse._block[randomX][randomY].RepositionRainbow();
				break;
			}
		}
	}
}
