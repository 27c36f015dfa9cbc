/*
 * Animates a reward icon (cherry, experience or clover) along an NGUI position tween and applies
 * its effect in End. Start picks the texture, sound and path from _type. For a clover, Start also
 * spends one clover, builds a comma-separated query and sends the game-start command. It then
 * polls each frame until End has set arriveClover and a successful reply has set sendClover, and
 * only then loads the Game scene.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// JSON shape of one entry in the start-game reply; etype selects which game event evalue applies
/// to.
/// </summary>
public class Protocol_StartEvent
{
	public int etype;
	public float evalue;
}

public class Protocol_Start
{
	public Protocol_StartEvent[] type;
}

public class FlyItem : MonoBehaviour {

	public enum FlyItemType
	{
		eCherry,
		eExp,
		eClover,
	}

	public Texture				_textureCherry;
	public Texture				_textureExp;
	public Texture				_textureClover;
	[System.NonSerialized]
	public FlyItemType			_type;
	[System.NonSerialized]
	public int 					_count;
	public AudioClip _audio;

	private TweenColor	tweenColor;
	private TweenPosition tweenPosition;
	private TweenScale tweenScale;
	private UITexture	sprite;
	[System.NonSerialized]
	public Transform _startPos;
	[System.NonSerialized]
	public Transform _targetPos;

	/// <summary>
	/// arriveClover is set by End, and sendClover by a successful start reply; the clover path
	/// waits for both.
	/// </summary>
	private bool arriveClover = false;
	private bool sendClover = false;


	void Awake()
	{
		tweenColor = GetComponent<TweenColor>();
		
		tweenPosition = GetComponent<TweenPosition>();
		
		tweenScale = GetComponent<TweenScale>();
		
		sprite = GetComponent<UITexture>();
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		if (_type == FlyItemType.eCherry)
		{
			tweenPosition.from = new Vector3( -200,-687,-100 );
			tweenPosition.to = new Vector3( -68,1,-100 );

			sprite.mainTexture = _textureCherry;

			Global.AudioPlay(_audio);
		}

		else if (_type == FlyItemType.eExp)
		{
			tweenPosition.from = new Vector3( -182,-630,-100 );
			tweenPosition.to = new Vector3( 144,1,-100 );

			sprite.mainTexture = _textureExp;

			Global.AudioPlay(_audio);
		}

		else if (_type == FlyItemType.eClover)
		{
			// Moves this transform onto each anchor and reads localPosition to turn world
			// positions into local ones. The start anchor comes last, so the icon is left there.
			// Both ends are offset by -100 on z.
			transform.position = _targetPos.position;
			tweenPosition.to = transform.localPosition + Vector3.back * 100;
			transform.position = _startPos.position;
			tweenPosition.from = transform.localPosition+ Vector3.back * 100;

			Global._cloverCount --;
			// The reload timer starts only when the count lands exactly on 4, e.g. going from 5 to
			// 4; going from 4 to 3 leaves it alone.
			if (Global._cloverCount == 4)
			{
				Global._cloverTimer = Global.GetTime() + Global.cloverReloadDelta;
			}

			Global.AudioPlay(_audio);

			sprite.mainTexture = _textureClover;
		}
		
		tweenPosition.Reset();
		tweenPosition.Play(true);

		sprite.MakePixelPerfect();
		
		if (_type == FlyItemType.eClover) 
		{
			UICamera.LockInput();

			// Fields, each with a leading comma: coin item, point item, 2 or 0 from the same
			// count-of-4 check, new story progress or 0, free items used, paid items used; e.g.
			// ",c,f,0,0,1|3,2".
			string query_string = string.Empty;
			query_string += "," + Global._itemCoin;
			query_string += "," + Global._itemFPoint;
			if (Global._cloverCount == 4)
			{
				query_string += "," + 2;
			}
			else
			{
				query_string += "," + 0;
			}
			
			// The page index is clamped into the array; the piece index is _storyBookPiece minus
			// 1, floored at 0.
			XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage,0,Global._storyBookData._pages.Length -1)];
			XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece -1,0)];
			int addProgress = Global._storyBookProgress;
			
			// Progress grows only while story time remains and a piece is active: type 1 counts
			// item slot 0 once, and type 2 adds one for each used slot from 1 upward.
			if(Global.LeftTime(Global._storyBookTime) > 0)
			{
				if(piece._type == 1 && Global._storyBookPiece > 0)
				{
					if(Global._ItemUseTemp[0] || Global._freeItemUseTemp[0])
					{
						addProgress+=1;
					}
				}
				else if(piece._type == 2 && Global._storyBookPiece > 0)
				{
					for(int i = 1; i < Global._ItemUseTemp.Length;i++)
					{
						if(Global._ItemUseTemp[i] || Global._freeItemUseTemp[i])
						{
							addProgress+=1;
						}
					}
				}
			}
			
			// Progress is stored and sent only when it changed; otherwise 0 is sent.
			if(Global._storyBookProgress != addProgress)
			{
				Global._storyBookProgress = addProgress;
				query_string += "," + Global._storyBookProgress;
			}
			else
			{
				query_string += "," + 0;
			}
			bool first =true;
			// Each used free item is deducted now, before any reply. Indices are sent 1-based and
			// joined by '|'; if none were used, a bare comma keeps the field count fixed.
			for(int i = 0;i<Global._freeItemUseTemp.Length;i++)
			{
				if(Global._freeItemUseTemp[i])
				{
					Global._freeItem[i] -=1;
					if(first)
					{
						first = false;
						query_string += "," + (i+1).ToString();
					}
					else
					{
						query_string += "|" + (i+1).ToString();
					}
				}
			}
			if(first)
			{
				query_string += ",";
			}
			first = true;
			for(int i =0; i<Global._ItemUseTemp.Length;i++)
			{
				if(Global._ItemUseTemp[i])
				{
					if(first)
					{
						first = false;
						query_string += "," + (i+1).ToString();
					}
					else
					{
						query_string += "|" + (i+1).ToString();
					}
				}
			}
			
			// Input stays locked from LockInput above until both flags are set.
			CommandManager.instanse.AddCommend("startgame_1127.php",query_string,CommandDelegate_GameStart, true);
			while(true)
			{
				if(arriveClover && sendClover)
				{
					yield return null;

					UICamera.UnlockInput();
					
					Global.LoadingScene("Game");

					Destroy(gameObject);

					TopUIManager.instance.HideAll();
				}

				yield return null;
			}
		}

		yield return null;
	}

	IEnumerator CommandDelegate_GameStart(int in_result, string in_data)
	{
		// These are reset before parsing, so a failed reply leaves defaults of 1, 1 and false.
		Global._gameEventCherry = 1.0f;
		Global._gameEventEx = 1.0f;
		Global._gameEventBlueberry = false;
		if(in_result == (int)CommandManager.CommandResult.RESULT_SUCCESS)
		{
			Global._gameStartEvent = JsonReader.Deserialize<Protocol_Start>(in_data);
			// etype 1 sets the cherry multiplier, 2 the experience one, and 3 turns on blueberry;
			// other types are ignored, and a later entry of the same type overwrites an earlier
			// one.
			foreach(Protocol_StartEvent itemE in Global._gameStartEvent.type)
			{
				if(itemE.etype==1)
				{
					Global._gameEventCherry = itemE.evalue;
				}
				else if(itemE.etype==2)
				{
					Global._gameEventEx = itemE.evalue;
				}
				else if(itemE.etype==3)
				{
					Global._gameEventBlueberry = true;
				}
			}

			sendClover = true;
		}
		yield return null;
	}

	void EndMove()
	{
     	if (PopupItemShopN._instance != null)
		{
			// One past the play count, clamped to the free count; e.g. play count 2 with 5 free
			// gives 3, shown as 3/5 = 0.6.
			int spinCount =	Mathf.Clamp(Global._spinItem_playCount+1,0,Global._spinItem_playCountFree);
			PopupItemShopN._instance.UpdateSPoint((float)spinCount/Global._spinItem_playCountFree);
		}

		tweenColor.Reset();
		tweenColor.Play(true);
		
		tweenScale.from = transform.localScale;
		// Grows to 1.5 times whatever scale the icon has at this moment.
		tweenScale.to = tweenScale.from * 1.5f;
		
		tweenScale.Reset();
		tweenScale.Play(true);
	}

	void End()
	{
		if (_type == FlyItemType.eCherry)
		{
			Global._allCherryCount += _count;

			PopupResult.instanse.arriveCherry = true;

			Destroy(gameObject);
		}

		else if (_type == FlyItemType.eExp)
		{
			Global._userExp += _count;
			// Reaching the GetExData threshold resets experience to 0 and adds one level; e.g. 90
			// + 20 = 110 against 100 gives 0 and level + 1.
			if (Global._userExp >= Global.instanse.GetExData())
			{
				Global._userExp = 0;
				Global._level ++;
			}

			PopupResult.instanse.arriveExp = true;

			Destroy(gameObject);
		}

		else if (_type == FlyItemType.eClover)
		{
			// A clover is not destroyed here; Start's wait loop destroys it once the scene load
			// begins.
			arriveClover = true;
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
