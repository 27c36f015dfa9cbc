/*
 * Runs a three-box pick sequence. StartAnimation draws three item ids, shuffles them onto the
 * boxes, drops each item into its box, closes the lids and plays a shuffle with a drum roll,
 * screen shake and background dimming, and then enables the box colliders. While _shakeState is
 * set and no pick is in progress, Update wiggles a random closed box. SelectBox resolves a pick
 * through ItemSelect, which chooses the picked item by chance from the ids left in sort and moves
 * the rest into _noSelectItem; it then opens the picked box, reveals the other closed boxes with
 * the leftover ids and flies the picked item to a slot before handing control back to
 * PopupMagicSeconds. OneMoreSelect and LastSelect continue the sequence for later picks, and the
 * shared fields idx, sort, _noSelectItem, _shakeState and _clickState carry what each coroutine
 * leaves for the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Box_g : MonoBehaviour 
{
	/// <summary>
	/// Boxes are addressed by index 0 to 2 throughout, in the shuffles, the _pos slot array and
	/// OneMoreSelect. sortIdx gives box i the item sort[i], so there must be no more boxes than the
	/// three ids SetRandItem produces.
	/// </summary>
	public Box[] _box;

	private bool revert;

	/// <summary>
	/// Seconds each lid sprite frame is held in CloseAnimation and the open animations; three
	/// frames are shown, so a lid change takes 3 × delay.
	/// </summary>
	public float delay;
	public UITexture _grandfather;
	public TweenPosition _bg;
	public GameObject _magicGroup;

	/// <summary>
	/// idx collects the drawn item ids: one below 5, then two distinct ids from 5 to 9. sort holds
	/// the same ids in random order, and ItemSelect removes each picked id from sort, so it shrinks
	/// from three entries to two across picks.
	/// </summary>
	private List<int> idx = new List<int>();
	private List<int> sort = new List<int>();

	/// <summary>
	/// Item id that ItemSelect chose for the box being opened; SelectBox writes it onto that box
	/// and into PopupMagicSeconds._itemType.
	/// </summary>
	private int _selectItem;

	/// <summary>
	/// Raised from 0 to 1 on the first pick only, so the bubble text changes once.
	/// </summary>
	[System.NonSerialized]
	public int ClickCount;

	/// <summary>
	/// _shakeState lets Update start a box wiggle, and _clickState blocks wiggling while a pick is
	/// being resolved. _ShakeBox sets _shakeState back to true when it ends, so it is _clickState
	/// that keeps shaking off during a pick.
	/// </summary>
	[System.NonSerialized]
	private bool _shakeState;
	[System.NonSerialized]
	private bool _clickState;

	private bool OnemoreState = true;

	/// <summary>
	/// Filled by GetFatherText with up to four loaded textures; any slot whose load fails stays
	/// null.
	/// </summary>
	private Texture[] cdnTexture = new Texture[4];

	public GameObject _bg1;
	public GameObject _bg2;

	/// <summary>
	/// Ids not given to the clicked box; SelectBox deals them at random to the closed boxes and
	/// clears the list when done.
	/// </summary>
	private List<int> _noSelectItem = new List<int>();

	/// <summary>
	/// Gate for the ItemSelect loop in SelectBox; ItemSelect sets it to false on every call, and
	/// SelectBox sets it back to true at the end.
	/// </summary>
	private bool randState = true;

	public AudioClip _drum;
	public AudioClip _initem;
	public AudioClip _effect1;
	public AudioClip _effect2;
	public AudioClip _effect3;
	public AudioClip _effect4;
	public AudioClip _close;

	/// <summary>
	/// Source used by FadeOutSound for the drum roll; FadeOutSound changes its volume and pitch and
	/// then resets both to 1.
	/// </summary>
	public AudioSource _AudioSource;

	private int testsel = 2;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () 
	{
		// Records each box's array index on the box; SelectBox later uses it to index both _box
		// and the _pos slot array.
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			_box[i]._boxPos = i;
		}
	}

	public void _StartAnimation()
	{
		StartCoroutine(StartAnimation());
	}

	private IEnumerator StartAnimation()
	{
		// Items are chosen and assigned before the drop animation, so each box's sprite already
		// shows its item.
		SetRandItem();
		
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			InItem(_box[i]._item.gameObject);
		}

		// InItem starts the fall at 1 s, so the sound plays just before the drop; the lids close
		// at 1.6 s, when the 0.6 s drop has finished.
		yield return new WaitForSeconds (0.9f);
		Global.AudioPlay(_initem);
		yield return new WaitForSeconds (0.7f);

		for ( int i = 0; i < _box.Length ; i ++ )
		{
			_CloseAnimation(_box[i].gameObject);
		}

		// The shuffle starts 1 s after the lids begin closing, while CloseAnimation itself runs
		// for 3 × delay + 0.8 s.
		yield return new WaitForSeconds (1f);

		StartCoroutine(_SuffleBox());
		yield return null;
	}

	void Update()
	{

		// Runs every frame while allowed. _ShakeBox clears _shakeState at once, so only one wiggle
		// runs at a time and the next can begin about 1.1 s later.
		if ( _shakeState && ! _clickState )
		{
			List<GameObject> objts = new List<GameObject>();
			for ( int i = 0; i < _box.Length ; i ++ )
			{
				// Only closed boxes are candidates; when every box is open, nothing is shaken.
				if ( _box[i]._openState == false )
				{
					objts.Add(_box[i].gameObject);
				}
			}
			if ( objts.Count > 0 )
			{
				ShakeBox(objts[Random.Range(0, objts.Count)]);
			}
		}
		
	}

	/// <summary>
	/// Drops an item sprite into its box. The item starts at y 170 and moves to y -30 over 0.6 s
	/// after a 1 s delay. It grows from its pixel-perfect scale to 45 after 0.9 s and fades from 1
	/// to 0 after 1 s, so it vanishes inside the box.
	/// </summary>
	private void InItem(GameObject _item)
	{
		TweenPosition tp = _item.GetComponent<TweenPosition> ();
		tp.Reset ();
		tp.cachedTransform.localPosition = new Vector3 (0f, 170f, 0f);
		tp.from = tp.cachedTransform.localPosition;
		tp.to = new Vector3 (0f, -30f, 0f);
		tp.delay = 1f;
		tp.duration = 0.6f;
		tp.enabled = true;

		TweenScale ts = _item.GetComponent<TweenScale> ();
		ts.Reset ();
		// Scale is read after MakePixelPerfect, so the tween starts from whatever scale
		// MakePixelPerfect sets.
		_item.GetComponent<UISprite> ().MakePixelPerfect ();
		Vector3 _v = _item.transform.localScale;
		ts.from = _v;
		ts.to = new Vector3 (45f, 45f, 1f);
		ts.delay = 0.9f;
		ts.duration = 0.5f;
		ts.enabled = true;

		TweenAlpha ta = _item.GetComponent<TweenAlpha> ();
		ta.Reset ();
		ta.alpha = 1f;
		ta.from = 1f;
		ta.to = 0f;
		ta.delay = 1f;
		ta.duration = 0.7f;
		ta.enabled = true;
	}

	/// <summary>
	/// Same drop as InItem, with the delays cut to 0.1 s for position and 0 for scale and fade;
	/// ReStartAnimation uses it to replay only the closed boxes.
	/// </summary>
	private void InItem2(GameObject _item)
	{
		TweenPosition tp = _item.GetComponent<TweenPosition> ();
		tp.Reset ();
		tp.cachedTransform.localPosition = new Vector3 (0f, 170f, 0f);
		tp.from = tp.cachedTransform.localPosition;
		tp.to = new Vector3 (0f, -30f, 0f);
		tp.delay = 0.1f;
		tp.duration = 0.6f;
		tp.enabled = true;
		
		TweenScale ts = _item.GetComponent<TweenScale> ();
		ts.Reset ();
		_item.GetComponent<UISprite> ().MakePixelPerfect ();
		Vector3 _v = _item.transform.localScale;
		ts.from = _v;
		ts.to = new Vector3 (45f, 45f, 1f);
		ts.delay = 0f;
		ts.duration = 0.5f;
		ts.enabled = true;
		
		TweenAlpha ta = _item.GetComponent<TweenAlpha> ();
		ta.Reset ();
		ta.alpha = 1f;
		ta.from = 1f;
		ta.to = 0f;
		ta.delay = 0f;
		ta.duration = 0.7f;
		ta.enabled = true;
	}

	/// <summary>
	/// Reverse of InItem for an opened box. The item starts at the origin at scale 45 and alpha
	/// 0.3. It rises to y 170 after 0.4 s, shrinks back to its pixel-perfect scale after 0.5 s and
	/// fades up to alpha 1.
	/// </summary>
	private void OutItem(GameObject _item)
	{
		TweenPosition tp = _item.GetComponent<TweenPosition> ();
		tp.Reset ();
		tp.cachedTransform.localPosition = new Vector3 (0f, 0f, 0f);
		tp.from = tp.cachedTransform.localPosition;
		tp.to = new Vector3 (0f, 170f, 0f);
		tp.delay = 0.4f;
		tp.duration = 0.3f;
		tp.enabled = true;
		// Clears any callback name left on the tween, so none is called when the rise ends.
		tp.callWhenFinished = string.Empty;
		
		TweenScale ts = _item.GetComponent<TweenScale> ();
		ts.Reset ();
		_item.GetComponent<UISprite> ().MakePixelPerfect ();
		Vector3 _v = _item.transform.localScale;
		ts.cachedTransform.localScale = new Vector3 (45f, 45f, 1f);
		ts.from = ts.cachedTransform.localScale;
		ts.to = _v;
		ts.delay = 0.5f;
		ts.duration = 0.3f;
		ts.enabled = true;
		
		TweenAlpha ta = _item.GetComponent<TweenAlpha> ();
		ta.Reset ();
		ta.alpha = 0.3f;
		ta.from = 0.3f;
		ta.to = 1f;
		ta.delay = 0.4f;
		ta.duration = 0.5f;
		ta.enabled = true;
	}

	private void _CloseAnimation(GameObject _item)
	{
		StartCoroutine(CloseAnimation(_item));
	}

	/// <summary>
	/// Pulses the box scale in ping-pong while stepping the lid sprite through Box_up3, Box_up2 and
	/// Box_up1, one frame per delay seconds, then plays the close sound.
	/// </summary>
	private IEnumerator CloseAnimation(GameObject _box)
	{
		_box.GetComponent<TweenScale> ().style = UITweener.Style.PingPong;
		_box.GetComponent<TweenScale> ().enabled = true;

		for ( int i = 3; i > 0; i --)
		{
			UISprite us = _box.GetComponent<Box>()._up.GetComponent<UISprite>();
			us.spriteName = "Box_up" + i;
			us.MakePixelPerfect();	

			yield return new WaitForSeconds (delay);
		}

		revert = false;
		Global.AudioPlay(_close);

		yield return new WaitForSeconds (0.3f);
		// Switching to Once lets the pulse finish its current pass; 0.1 s later the scale is
		// snapped back to the tween's from value, so the box ends at its rest size.
		_box.GetComponent<TweenScale> ().style = UITweener.Style.Once;
		yield return new WaitForSeconds (0.1f);
		_box.transform.localScale = _box.GetComponent<TweenScale> ().from;
		yield return new WaitForSeconds (0.4f);

		yield return null;
	}

	/// <summary>
	/// Stacks boxes 1 and 2 onto the local origin and shakes this object and the background with a
	/// drum roll for 1 s. Both boxes are then sent back to their saved positions, and all colliders
	/// are enabled for picking.
	/// </summary>
	private IEnumerator _SuffleBox()
	{
		TweenPosition tp = _box[1].GetComponent<TweenPosition>();
		tp.Reset();
		tp.duration = 0.3f;
		tp.delay = 0.3f;
		// Start positions are saved before tweening so the same boxes can be returned to them
		// later.
		Vector3 temp = _box[1].transform.localPosition;
		tp.from = _box[1].transform.localPosition;
		tp.to = Vector3.zero;
		tp.enabled = true;
		TweenPosition tp2 = _box[2].GetComponent<TweenPosition>();
		tp2.Reset();
		tp2.duration = 0.3f;
		tp2.delay = 0.3f;
		Vector3 temp2 = _box[2].transform.localPosition;
		tp2.from = _box[2].transform.localPosition;
		tp2.to = Vector3.zero;
		tp2.enabled = true;
		yield return new WaitForSeconds(0.8f);
		BgColor (false);
		OnShakeAnimation ();
		// The drum starts now; FadeOutSound waits 0.9 s before it lowers the volume.
		StartCoroutine(FadeOutSound(_AudioSource,_drum,0.9f,0.9f,1));
		// This object's own tween jitters it between x 0 and x 20 at y -65 every 0.07 s during the
		// 1 s wait.
		TweenPosition _ct1 = GetComponent<TweenPosition>();
		_ct1.Reset();
		_ct1.duration = 0.07f;			
		_ct1.style = UITweener.Style.PingPong;
		_ct1.from = new Vector3(0,-65, -10);
		_ct1.to = new Vector3(20, -65, -10);
		_ct1.enabled = true;

		yield return new WaitForSeconds(1f);

			_ct1.Reset ();
		
			// Ends the jitter by tweening once from wherever it stopped back to x 0 and also
			// snapping there, so the rest position does not depend on where the ping-pong stopped.
			_ct1.from = _ct1.cachedTransform.localPosition;
			_ct1.to = new Vector3 (0, -65, -10);
			_ct1.style = UITweener.Style.Once;
			_ct1.Play (true);
		
			_ct1.cachedTransform.localPosition = new Vector3 (0, -65, -10);

		OffShakeAnimation ();
		BgColor (true);

		yield return new WaitForSeconds(0.5f);
		tp.Reset();	
		_box[1].transform.localPosition = Vector3.zero;
		tp.from = _box[1].transform.localPosition;
		tp.to = temp;
		tp.duration = 0.3f;
		tp.delay = 0.3f;
		tp.enabled = true;
		tp2.Reset();
		_box[2].transform.localPosition = Vector3.zero;
		tp2.from = _box[2].transform.localPosition;
		tp2.to = temp2;
		tp2.duration = 0.3f;
		tp2.delay = 0.3f;
		tp2.enabled = true;

		// Colliders are enabled only 0.6 s later, after the 0.3 s delay plus the 0.3 s return
		// tween, so no pick can land mid-shuffle.
		PopupMagicSeconds.instance.ShowSelectBubble (1);
		yield return new WaitForSeconds(0.6f);
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			_box[i].gameObject.GetComponent<BoxCollider>().enabled = true;
		}

		yield return new WaitForSeconds(0.5f);
		// 쉐이킹 true
		_shakeState = true;
		yield return null;
	}

	/// <summary>
	/// Draws the first id from 1 to 4 by a weighted roll and then two distinct ids from 5 to 9,
	/// appends them to idx and shuffles them onto the boxes.
	/// </summary>
	private void SetRandItem()
	{
		int r = 0;
		
		if ( Global._isBossStage == false )
		{
			// The roll range decides which first ids can occur: 0-18 gives 4, 19-45 gives 2, 46-72
			// gives 3, and 73-99 gives 1. Outside boss stages r is 0-72, so 4 has 19/73 odds, and
			// 1 can occur only when the comeback list is non-empty, which widens r to 0-99. Boss
			// stages start the roll at 19, which rules out 4.
			r = Random.Range (0, 73);
			if (AnimalManager.instanse != null && AnimalManager.instanse._comebackAnimalList.Count >= 1) 
			{
				r = Random.Range(0, 100);
			}
		}
		else
		{
			r = Random.Range (19, 73);
			if (AnimalManager.instanse != null && AnimalManager.instanse._comebackAnimalList.Count >= 1 )
			{
				r = Random.Range(19, 100);
			}
		}

		if ( 0 <= r && r < 19 ) 
		{
			idx.Add(4);
		}
		else if ( 19 <= r && r < 46 )
		{
			idx.Add(2);
		}
		else if ( 46 <= r && r < 73 )
		{
			idx.Add(3);
		}
		else if ( 73 <= r )
		{
			idx.Add(1);
		}
		// Random.Range(5, 10) on ints yields 5 to 9. A value is added only if it differs from
		// every id drawn after idx[0], and the loop ends once idx holds three entries.
		while ( true )
		{
			bool ss = true;
			r = Random.Range (5, 10);
			if ( idx.Count > 2 )
			{
				break;
			}
			for ( int i = 1; i < idx.Count ; i ++ )
			{
				if ( idx[i] == r )
				{
					ss = false;
				}
			}
			if ( ss == true )
			{
				idx.Add (r);
			}
		}
		sortIdx();
	}

	/// <summary>
	/// Starts the looping shake look. The background ping-pongs to x -10, the _grandfather texture
	/// ping-pongs toward (-40, -80, -3), every TweenAlpha under _magicGroup flickers between 0.5
	/// and 1 every 0.05 s, and the frame animation plays forward.
	/// </summary>
	public void OnShakeAnimation()
	{
		_bg.Reset();
		_bg.from = Vector3.zero;
		_bg.to = new Vector3(-10f,0f,0f);		
		_bg.style = UITweener.Style.PingPong;
		_bg.enabled = true;

		TweenPosition tp = _grandfather.GetComponent<TweenPosition>();
		tp.Reset();
		tp.from = tp.cachedTransform.localPosition;
		tp.to = new Vector3(-40f,-80f,-3f);
		tp.style = UITweener.Style.PingPong;
		tp.enabled = true;

		TweenAlpha[] ta = _magicGroup.GetComponentsInChildren<TweenAlpha>();

		for( int i = 0; i < ta.Length; i ++ )
		{
			ta[i].Reset();
			ta[i].style = UITweener.Style.PingPong;
			ta[i].from = 0.5f;
			ta[i].to = 1f;
			ta[i].duration = 0.05f;
			ta[i].enabled = true;
		}

		OnFatherAniamtion();
	}

	/// <summary>
	/// Stops the shake by retargeting each ping-pong tween to a single pass. The background returns
	/// to 0, the _magicGroup alphas fade from 1 to 0 over 0.5 s, _grandfather moves to (-50, -80,
	/// -3), and the frames play in reverse.
	/// </summary>
	public void OffShakeAnimation()
	{
		_bg.Reset();
		_bg.from = _bg.cachedTransform.localPosition;
		_bg.to = new Vector3(0f,0f,0f);		
		_bg.style = UITweener.Style.Once;
		_bg.enabled = true;

		TweenAlpha[] ta = _magicGroup.GetComponentsInChildren<TweenAlpha>();
		
		for( int i = 0; i < ta.Length; i ++ )
		{
			ta[i].Reset();
			ta[i].style = UITweener.Style.Once;
			ta[i].from = 1f;
			ta[i].to = 0f;
			ta[i].duration = 0.5f;
			ta[i].enabled = true;
		}

		TweenPosition tp = _grandfather.GetComponent<TweenPosition>();
		tp.Reset();
		tp.from = tp.cachedTransform.localPosition;
		tp.to = new Vector3(-50f,-80f,-3f);
		tp.style = UITweener.Style.Once;
		tp.enabled = true;

		OffFatherAniamtion();
	}

	public void OnFatherAniamtion()
	{
		StartCoroutine(_FatherAniamtion());
	}

	public void OffFatherAniamtion()
	{
		StartCoroutine(__FatherAniamtion());
	}

	public void ScoreFatherAnimation()
	{
		StartCoroutine(_ScoreFatherAnimation());
	}

	/// <summary>
	/// After 0.5 s, switches _grandfather between frames 1 and 0 twice, 0.1 s apart;
	/// Global._magicSecondsGrandFather needs at least two entries.
	/// </summary>
	private IEnumerator _ScoreFatherAnimation()
	{
		yield return new WaitForSeconds(0.5f);

		for ( int i =0; i < 2 ;i ++ )
		{
			yield return new WaitForSeconds(0.1f);
			_grandfather.material = null;
			_grandfather.mainTexture = Global._magicSecondsGrandFather[1];
			yield return new WaitForSeconds(0.1f);
			_grandfather.material = null;
			_grandfather.mainTexture = Global._magicSecondsGrandFather[0];
			yield return new WaitForSeconds(0.1f);
		}

		yield return null;
	}

	/// <summary>
	/// Plays the frames from last to first at 0.1 s each, ending on frame 0.
	/// </summary>
	private IEnumerator __FatherAniamtion()
	{
		for ( int i = Global._magicSecondsGrandFather.Length - 1; i > -1 ; i -- )
		{
			_grandfather.material = null;
			_grandfather.mainTexture = Global._magicSecondsGrandFather[i];
			yield return new WaitForSeconds(0.1f);
		}
		yield return null;
	}

	/// <summary>
	/// Plays the frames from first to last at 0.05 s each, ending on the last frame; each step
	/// clears material before setting mainTexture.
	/// </summary>
	private IEnumerator _FatherAniamtion()
	{
		for ( int i = 0; i < Global._magicSecondsGrandFather.Length ; i ++ )
		{
			_grandfather.material = null;
			_grandfather.mainTexture = Global._magicSecondsGrandFather[i];
			yield return new WaitForSeconds(0.05f);
		}
		yield return null;
	}

	/// <summary>
	/// Loads GrandFather0.png to GrandFather3.png from Global.localPath in turn. A texture is kept
	/// only when the request has no error, returns a texture and has non-empty text. Slot 0 is
	/// shown afterwards even if it stayed null.
	/// </summary>
	private IEnumerator GetFatherText()
	{
		for ( int i = 0; i < 4 ; i ++ )
		{
			string localPath = Global.localPath + "GrandFather"+i+".png";
			string url = Global.cdnAddress + "global Cdn 주소인자" + i + ".png";
			Debug.Log(localPath);
			WWW www = new WWW(localPath);
			yield return www;
			if( www.error == null && www.texture != null)
			{
				if(www.text.Length > 0)
				{
					cdnTexture[i] = www.texture;
				}
			}
		}
		_grandfather.mainTexture = cdnTexture[0];
		Debug.Log(cdnTexture.Length);
		yield return null;
	}

	private void _SelectBox(int _boxPos)
	{
		StartCoroutine(SelectBox(_boxPos));
	}

	/// <summary>
	/// Resolves a click on box _boxPos. It chooses the box's item and opens the box with effects,
	/// reveals the other closed boxes with the leftover ids and flies the chosen item to its slot.
	/// It then tells PopupMagicSeconds either to continue or to show the seconds button.
	/// </summary>
	private IEnumerator SelectBox(int _boxPos)
	{

		_clickState = true;
		_shakeState = false;
		if ( ClickCount == 0)
		{
			PopupMagicSeconds.instance.ChangeBubbleTalk();
			ClickCount ++;
		}

		// ItemSelect sets randState to false in every branch, so this loop runs it exactly once
		// per pick.
		while ( randState )
		{
			if ( randState == false )
			{
				break;
			}
			ItemSelect ();
		}


		// Every box loses its collider, so no second click can start another SelectBox; closed
		// boxes are dimmed to half brightness, and the picked box is set back to full brightness.
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			if ( _box[i]._openState == false )
			{
				_box[i]._up.color = new Color(0.5f,0.5f,0.5f);
				_box[i]._down.color = new Color(0.5f,0.5f,0.5f);

			}
			_box[i].gameObject.GetComponent<BoxCollider>().enabled = false;
		}

		_box[_boxPos]._up.color = new Color(1f,1f,1f);
		_box[_boxPos]._down.color = new Color(1f,1f,1f);

		// The box's id and sprite are overwritten with the chosen id, so what the box reveals is
		// decided at click time, not by the earlier shuffle.
		_box [_boxPos]._itemtype = _selectItem;
		_box [_boxPos]._item.spriteName = "item" + _selectItem;

		StartCoroutine (_RareEffect (_box [_boxPos]));

		PopupMagicSeconds._itemType.Add (_selectItem);
		StartCoroutine(OpenAniamtion(_box[_boxPos]));

		yield return new WaitForSeconds(1f);

		int Cnt = 0;

		
		// Each still-closed box gets a random leftover id, which is removed from _noSelectItem so
		// no id repeats. Cnt counts how many boxes were revealed this way, and that count chooses
		// the slot layout below.
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			if ( _box[i]._openState == false && _noSelectItem.Count > 0)
			{
				int ran = Random.Range (0, _noSelectItem.Count);
				_box [i]._itemtype = _noSelectItem [ran];
				_box [i]._item.spriteName = "item" + _noSelectItem [ran];
				_noSelectItem.RemoveAt (ran);

				_box[i]._up.color = new Color(0.5f,0.5f,0.5f);
				_box[i]._down.color = new Color(0.5f,0.5f,0.5f);
				_box[i].gameObject.GetComponent<BoxCollider>().enabled = false;
				StartCoroutine(NoSelectOpenAniamtion(_box[i]));

				Cnt++;
			}
		}


		// _pos holds one flight target per box index, and only _pos[_boxPos] is used. Example:
		// with _magicSecondsSelectCount 3 and two boxes revealed, picking box 1 sends the item to
		// (286, 334). In the other layouts, the target for box 0 depends on which side of centre
		// the picked box sits.
		Vector3[] _pos = new Vector3[3];
		if (Global._magicSecondsSelectCount == 3) 
		{
			if (Cnt == 2)
			{
				_pos[0] = new Vector3 (120, 334f, 0);
				_pos[1] = new Vector3 (286, 334f, 0);
				_pos[2] = new Vector3 (-49, 334f, 0);
		} 
		else 
		{
			if (_box[_boxPos].transform.localPosition.x > 0) 
			{
				_pos [0] = new Vector3 (85, 334f, 0);
			} 
			else 
			{
				_pos [0] = new Vector3 (300, 334f, 0);
			}
				_pos[1] = new Vector3 (300, 334f, 0);
				_pos[2] = new Vector3 (85, 334f, 0);

			}
		}
		else if (Global._magicSecondsSelectCount == 2)
		{
			if (Cnt == 2)
			{
				_pos[0] = new Vector3 (150, 334f, 0);
				_pos[1] = new Vector3 (318, 334f, 0);
				_pos[2] = new Vector3 (-20f, 334f, 0);
			} 
			else 
			{
				if (_box[_boxPos].transform.localPosition.x > 0) 
				{
					_pos [0] = new Vector3 (130f, 334f, 0f);
				} 
				else 
				{
					_pos [0] = new Vector3 (350f, 334f, 0f);
				}
				_pos[1] = new Vector3 (350f, 334f, 0f);
				_pos[2] = new Vector3 (130, 334f, 0);

			}
		}
		else 
		{
			_pos[0] = new Vector3 (194, 334f, 0);
			_pos[1] = new Vector3 (360, 334f, 0);
			_pos[2] = new Vector3 (20, 334f, 0);
		}
		
		yield return new WaitForSeconds(0.5f);
		// The item is first snapped to the end of its last tween, the raised spot from OutItem, so
		// the flight starts from there; it then eases to the slot over 0.5 s.
		TweenPosition tp = _box [_boxPos]._item.GetComponent<TweenPosition> ();
		tp.cachedTransform.localPosition = tp.to;
		tp.from = tp.to;
		tp.Reset ();
		tp.to = _pos[_boxPos];
		tp.duration = 0.5f;
		tp.method = UITweener.Method.EaseInOut;
		tp.enabled = true;

		// tween scale도
		TweenScale ts = _box [_boxPos]._item.GetComponent<TweenScale> ();
		// Shrinks the item to 70% of its current scale after 0.4 s, near the end of the 0.5 s
		// flight.
		ts.from = ts.to;
		ts.Reset ();
		ts.delay = 0.4f;
		ts.duration = 0.3f;
		ts.from = ts.cachedTransform.localScale;
		ts.to = ts.cachedTransform.localScale * 0.7f;
		ts.enabled = true;
		
		// Ids below 5 carry two highlight sprites, which travel and shrink with the item.
		if (_box [_boxPos]._itemtype < 5) 
		{
			TweenPosition tp2 = _box [_boxPos]._highlight1.GetComponent<TweenPosition> ();
			tp2.cachedTransform.localPosition = tp2.to;
			tp2.from = tp2.to;
			tp2.Reset ();
			tp2.to = _pos[_boxPos];
			tp2.duration = 0.5f;
			tp2.method = UITweener.Method.EaseInOut;
			tp2.enabled = true;
			
			TweenPosition tp3 = _box [_boxPos]._highlight2.GetComponent<TweenPosition> ();
			tp3.cachedTransform.localPosition = tp3.to;
			tp3.from = tp3.to;
			tp3.Reset ();
			tp3.to = _pos[_boxPos];
			tp3.duration = 0.5f;
			tp3.method = UITweener.Method.EaseInOut;
			tp3.enabled = true;

			// 하이라이트도
			TweenScale ts2 = _box [_boxPos]._highlight1.GetComponent<TweenScale> ();
			ts2.to = ts2.cachedTransform.localScale * 0.7f;
			ts2.enabled = true;
			
			TweenScale ts3 = _box [_boxPos]._highlight2.GetComponent<TweenScale> ();
			ts3.to = ts2.cachedTransform.localScale * 0.7f;
			ts3.enabled = true;
		}
		

		yield return new WaitForSeconds(0.8f);
		
		// With a count of 1, the game starts after 1 s. With a count of 2, it starts after 1 s
		// only when Cnt is 1, and otherwise the seconds button is shown. Any other count shows the
		// button.
		if ( Global._magicSecondsSelectCount == 1 )
		{
			yield return new WaitForSeconds(1f);
			PopupMagicSeconds.instance.StartMagicSeconds();

		}
		else if ( Global._magicSecondsSelectCount == 2 )
		{
			if ( Cnt == 1)
			{
				yield return new WaitForSeconds(1f);
				PopupMagicSeconds.instance.StartMagicSeconds();
			}
			else
			{
				PopupMagicSeconds.instance.SecondsButtonOn();
			}
		}
		else
		{
			PopupMagicSeconds.instance.SecondsButtonOn();
		}

		// Resets the pick state so the next SelectBox runs ItemSelect again with an empty leftover
		// list.
		randState = true;

		_noSelectItem.Clear ();

		yield return null;
	}

	/// <summary>
	/// Replays the drop and close for the closed boxes only. It keeps the index of the last opened
	/// box in a local idx and passes it to _SuffleBox2, so that box stays out of the shuffle.
	/// </summary>
	private IEnumerator ReStartAnimation()
	{
		int idx = 0;

		for ( int i = 0; i < _box.Length ; i ++ )
		{
			if ( _box[i]._openState == false )
			{
				InItem2(_box[i]._item.gameObject);
			}	
			else
			{
				idx = i;
			}
		}

		Global.AudioPlay(_initem);
		yield return new WaitForSeconds (0.8f);

		for ( int i = 0; i < _box.Length ; i ++ )
		{
			if ( _box[i]._openState == false )
			{
				StartCoroutine(CloseAnimation(_box[i].gameObject));
			}	
		}
		
		yield return new WaitForSeconds (1f);
		
		StartCoroutine(_SuffleBox2(idx));
		yield return null;
	}

	/// <summary>
	/// Opens a lid with frames Box_up1 to Box_up3, the reverse order of CloseAnimation. It then
	/// shows the light, raises the item and, for ids 4 or below, shows the highlight.
	/// </summary>
	private IEnumerator OpenAniamtion(Box _box)
	{
		yield return new WaitForSeconds(0.1f);

		for ( int i = 1; i < 4 ; i ++)
		{
			UISprite us = _box._up.GetComponent<UISprite>();
			us.spriteName = "Box_up" + i;
			us.MakePixelPerfect();	
			
			yield return new WaitForSeconds (delay);
		}
		
		revert = true;
		_box._light.SetActive(true);
		OutItem(_box._item.gameObject);
		if ( _box._itemtype <= 4 )
		{
			_box._highlight.SetActive(true);
		}
		yield return null;
	}

	/// <summary>
	/// Same lid opening for boxes revealed without a click, without the light or the highlight.
	/// </summary>
	private IEnumerator NoSelectOpenAniamtion(Box _box)
	{
		yield return new WaitForSeconds(0.1f);
		
		for ( int i = 1; i < 4 ; i ++)
		{
			UISprite us = _box._up.GetComponent<UISprite>();
			us.spriteName = "Box_up" + i;
			us.MakePixelPerfect();	
			
			yield return new WaitForSeconds (delay);
		}
		
		revert = true;
		OutItem(_box._item.gameObject);
		yield return null;
	}

	/// <summary>
	/// Restores the draw order. NGUI draws higher depth on top, so the item (3) sits over the lid
	/// (2) and under the base (4).
	/// </summary>
	private void ResetDepth(Box _box)
	{
		_box._up.GetComponent<UISprite>().depth = 2;
		_box._down.GetComponent<UISprite>().depth = 4;
		_box._item.GetComponent<UISprite>().depth = 3;
	}

	/// <summary>
	/// Fades an object from its current alpha to 0 over 0.5 s with no delay.
	/// </summary>
	private void DisappearObject(GameObject _obj)
	{
		TweenAlpha ta = _obj.GetComponent<TweenAlpha>();
		ta.Reset();
		ta.from = ta.alpha;
		ta.to = 0f;
		ta.duration = 0.5f;
		ta.delay = 0f;
		ta.style = UITweener.Style.Once;
		ta.enabled = true;
	}

	/// <summary>
	/// Sets alpha to 0 first and then fades it to 1 over 0.5 s, so the object always fades in from
	/// invisible.
	/// </summary>
	private void UnDisappearObject(GameObject _obj)
	{
		TweenAlpha ta = _obj.GetComponent<TweenAlpha>();
		ta.Reset();
		ta.alpha = 0f;
		ta.from = 0f;
		ta.to = 1f;
		ta.duration = 0.5f;
		ta.enabled = true;
	}

	public void _LastSelect()
	{
		StartCoroutine(LastSelect());
	}

	/// <summary>
	/// Finishes the round. Every opened and still-active box fades out and is disabled. Each closed
	/// box then gets its colour back, has its id recorded in PopupMagicSeconds._itemType and flies
	/// its item to (158, 334) or (379, 334) depending on its side. The game starts 2 s later.
	/// </summary>
	private IEnumerator LastSelect()
	{
		// 나머지 사라짐
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			// Clearing _active means a box already faded here is skipped by this check on a later
			// call.
			if ( _box[i]._openState == true && _box[i]._active == true)
			{
				DisappearObject(_box[i]._up.gameObject);
				DisappearObject(_box[i]._down.gameObject);
				DisappearObject(_box[i]._light1.gameObject);
				DisappearObject(_box[i]._light2.gameObject);
				
				_box[i].gameObject.GetComponent<BoxCollider>().enabled = false;
				_box[i]._active = false;
			}
		}
		yield return new WaitForSeconds(0.5f);
		// 고른 아이템 활성화
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			if ( _box[i]._openState == false )
			{
				Box _BoxAni = _box[i].gameObject.GetComponent<Box>();
				_BoxAni._up.GetComponent<UISprite>().color = new Color(1f,1f,1f);
				_BoxAni._down.GetComponent<UISprite>().color = new Color(1f,1f,1f);
				PopupMagicSeconds._itemType.Add (_box[i]._itemtype);
				yield return new WaitForSeconds(0.5f);
				Vector3[] _pos = new Vector3[3];

				if (_box[i].transform.localPosition.x > 0) 
				{
					_pos [0] = new Vector3 (158f, 334f, 0f);
				} 
				else 
				{
					_pos [0] = new Vector3 (379f, 334f, 0f);
				}

				TweenPosition tp = _box [i]._item.GetComponent<TweenPosition> ();
				tp.cachedTransform.localPosition = tp.to;
				tp.from = tp.to;
				tp.Reset ();
				tp.to = _pos [0];
				tp.duration = 0.5f;
				tp.method = UITweener.Method.EaseInOut;
				tp.enabled = true;
				
				// tween scale도
				TweenScale ts = _box [i]._item.GetComponent<TweenScale> ();
				ts.from = ts.to;
				ts.Reset ();
				ts.delay = 0.4f;
				ts.duration = 0.3f;
				ts.from = ts.cachedTransform.localScale;
				ts.to = ts.cachedTransform.localScale * 0.7f;
				ts.enabled = true;
				yield return new WaitForSeconds (0.3f);

			}
		}

		// next
		yield return new WaitForSeconds(2f);
		PopupMagicSeconds.instance.StartMagicSeconds();
		yield return null;
		
	}

	public void _OneMoreSelect()
	{
		StartCoroutine(OneMoreSelect());
	}

	/// <summary>
	/// Prepares another pick. Each opened box fades out with its item, lights and highlights and
	/// loses its collider, and the two other boxes slide to x -110 and x 110 at full colour. After
	/// 1 s, ReStartAnimation refills and reshuffles them.
	/// </summary>
	private IEnumerator OneMoreSelect()
	{
		_clickState = false;
		_shakeState = false;
		for( int i = 0; i < _box.Length ; i ++) 
		{
			if ( _box[i]._openState == true )
			{
				DisappearObject(_box[i]._up.gameObject);
				DisappearObject(_box[i]._down.gameObject);
				if ( _box[i]._itemtype < 5 )
				{
					DisappearObject(_box[i]._highlight1.gameObject);
					DisappearObject(_box[i]._highlight2.gameObject);
				}
				DisappearObject(_box[i]._light1.gameObject);
				DisappearObject(_box[i]._light2.gameObject);
				DisappearObject(_box[i]._item.gameObject);

				_box[i].gameObject.GetComponent<BoxCollider>().enabled = false;
				_box[i]._active = false;
				// The 0.5 s wait matches the fade length, so the boxes move only after the opened
				// one has vanished.
				yield return new WaitForSeconds(0.5f);

				int selectIdx = i;

				// Branches on which box was opened: 0 moves boxes 1 and 2, 1 moves boxes 0 and 2,
				// and any other index moves boxes 1 and 0.
				if (selectIdx == 0) {
					TweenPosition tp1 = _box[1].GetComponent<TweenPosition>();
					Vector3 temp = _box[1].transform.localPosition;
					tp1.Reset();
					_box[1].transform.localPosition = temp;
					tp1.from = _box[1].transform.localPosition;
					tp1.to = new Vector3(-110,0, 0);
					tp1.enabled = true;
					TweenPosition tp21 = _box[2].GetComponent<TweenPosition>();
					Vector3 temp2 = _box[2].transform.localPosition;
					tp21.Reset();
					_box[2].transform.localPosition = temp2;
					tp21.from = _box[2].transform.localPosition;
					tp21.to = new Vector3(110,0,0);
					tp21.enabled = true;
					Box _BoxAni_1 = _box[1].GetComponent<Box> ();
					Box _BoxAni_2 = _box[2].GetComponent<Box> ();
					_BoxAni_1._up.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
					_BoxAni_1._down.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);	
					_BoxAni_2._up.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
					_BoxAni_2._down.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
				}
				else if (selectIdx == 1) {
					TweenPosition tp1 = _box[0].GetComponent<TweenPosition>();
					Vector3 temp = _box[0].transform.localPosition;
					tp1.Reset();
					_box[0].transform.localPosition = temp;
					tp1.to = new Vector3(-110,0, 0);
					tp1.enabled = true;
					TweenPosition tp21 = _box[2].GetComponent<TweenPosition>();
					Vector3 temp2 = _box[2].transform.localPosition;
					tp21.from = temp2;
					tp21.Reset();
					_box[2].transform.localPosition = temp2;
					tp21.to = new Vector3(110,0,0);
					tp21.enabled = true;

					Box _BoxAni_1 = _box[0].GetComponent<Box> ();
					Box _BoxAni_2 = _box[2].GetComponent<Box> ();
					_BoxAni_1._up.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
					_BoxAni_1._down.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);	
					_BoxAni_2._up.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
					_BoxAni_2._down.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);					
				}
				else 
				{
					_clickState = false;
					_shakeState = false;
					TweenPosition tp1 = _box[1].GetComponent<TweenPosition>();
					Vector3 temp = _box[1].transform.localPosition;
					tp1.from = temp;
					tp1.Reset();
					_box[1].transform.localPosition = temp;
					tp1.to = new Vector3(-110,0, 0);
					tp1.enabled = true;
					TweenPosition tp21 = _box[0].GetComponent<TweenPosition>();
					Vector3 temp2 = _box[0].transform.localPosition;
					tp21.from = temp2;
					tp21.Reset();
					_box[0].transform.localPosition = temp2;
					tp21.to = new Vector3(110,0,0);
					tp21.enabled = true;

					Box _BoxAni_1 = _box[0].GetComponent<Box> ();
					Box _BoxAni_2 = _box[1].GetComponent<Box> ();
					_BoxAni_1._up.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
					_BoxAni_1._down.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);	
					_BoxAni_2._up.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
					_BoxAni_2._down.GetComponent<UISprite> ().color = new Color (1f, 1f, 1f);
				}
			}
		}
		yield return new WaitForSeconds(1f);
		StartCoroutine(ReStartAnimation());
		yield return null;
	}
	
	/// <summary>
	/// Same shuffle as _SuffleBox, but only for the two boxes other than _boxType. They are stacked
	/// at the origin, returned to their saved places and made clickable again, and only these two
	/// colliders are enabled.
	/// </summary>
	private IEnumerator _SuffleBox2(int _boxType)
	{
		GameObject _box1;
		GameObject _box2;

		// Any _boxType other than 0 or 1 is handled like 2.
		if (_boxType == 0) 
		{
			_box1 = _box[1].gameObject;
			_box2 = _box[2].gameObject;
		} 
		else if (_boxType == 1)
		{
			_box1 = _box[0].gameObject;
			_box2 = _box[2].gameObject;
		} 
		else 
		{
			_box1 = _box[1].gameObject;
			_box2 = _box[0].gameObject;
		}

		TweenPosition tp =  _box1.GetComponent<TweenPosition>();
		tp.from = _box1.transform.localPosition;
		tp.Reset();
		tp.duration = 0.3f;
		
		tp.delay = 0.3f;
		Vector3 temp = _box1.transform.localPosition;
		tp.from = _box1.transform.localPosition;
		tp.to = Vector3.zero;
		tp.enabled = true;
		
		TweenPosition tp2 = _box2.GetComponent<TweenPosition>();
		tp2.from = _box2.transform.localPosition;
		tp2.Reset();
		tp2.duration = 0.3f;
		tp2.delay = 0.3f;
		Vector3 temp2 = _box2.transform.localPosition;
		tp2.from = _box2.transform.localPosition;
		tp2.to = Vector3.zero;
		tp2.enabled = true;
		yield return new WaitForSeconds(0.8f);
		BgColor (false);

		// 사운드!
		StartCoroutine(FadeOutSound(_AudioSource,_drum,0.9f,0.9f,1));
		OnShakeAnimation ();
		TweenPosition _ct1 = GetComponent<TweenPosition>();
		_ct1.Reset();
		_ct1.duration = 0.07f;			
		_ct1.style = UITweener.Style.PingPong;
		_ct1.from = new Vector3(0,-65, -10);
		_ct1.to = new Vector3(20, -65, -10);
		_ct1.enabled = true;
		
		yield return new WaitForSeconds(1f);
		
		_ct1.Reset ();
		
		_ct1.from = _ct1.cachedTransform.localPosition;
		_ct1.to = new Vector3 (0, -65, -10);
		_ct1.style = UITweener.Style.Once;
		_ct1.Play (true);
		
		_ct1.cachedTransform.localPosition = new Vector3 (0, -65, -10);

		OffShakeAnimation ();

		BgColor (true);
		yield return new WaitForSeconds(0.5f);
		tp.Reset();	
		_box1.transform.localPosition = Vector3.zero;
		tp.from = _box1.transform.localPosition;
		tp.to = temp;
		tp.duration = 0.3f;
		tp.delay = 0.3f;
		tp.enabled = true;
		tp2.Reset();
		_box2.transform.localPosition = Vector3.zero;
		tp2.from = _box2.transform.localPosition;
		tp2.to = temp2;
		tp2.duration = 0.3f;
		tp2.delay = 0.3f;
		tp2.enabled = true;
		
		PopupMagicSeconds.instance.ShowSelectBubble (0);
		yield return new WaitForSeconds(0.6f);

		_box1.GetComponent<BoxCollider>().enabled = true;
		_box2.GetComponent<BoxCollider>().enabled = true;
		// 쉐이킹 true
		yield return new WaitForSeconds(0.5f);
		_shakeState = true;
		yield return null;
	}

	// 랜덤 정렬
	private void sortIdx()
	{
		// Builds sort as a random ordering of idx by rejection. It draws an index and appends that
		// id unless sort already has it, until sort has as many entries as idx. The ids
		// SetRandItem draws are distinct, so each appears once. Box i then gets sort[i].
		int rand = (int)Random.Range(0,idx.Count);
		sort.Add(idx[rand]);
		while ( true )
		{
			bool ss = true;
			
			rand = (int)Random.Range(0,idx.Count);
			
			if ( sort.Count > idx.Count - 1)
			{
				break;
			}
			
			for ( int i = 0; i < sort.Count ; i ++ )
			{
				if ( sort[i] == idx[rand] )
				{
					ss = false;
				}
			}
			if ( ss == true )
			{
				sort.Add(idx[rand]);
			}
		}
		
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			_box[i]._itemtype = sort[i];
			_box[i]._item.spriteName = "item" + sort[i];
		}
	}
	
	/// <summary>
	/// Chooses _selectItem from sort, adds the ids not chosen to _noSelectItem and removes the
	/// chosen id from sort. With three ids, a roll below Global._magicSecondsFirstSelect takes the
	/// id under 5, and otherwise one id above 4 is taken at random. Example: sort [7, 2, 5],
	/// threshold 30, roll 50 and random pick 5 give _noSelectItem [7, 2] and sort [7, 2].
	/// </summary>
	private void ItemSelect()
	{
		// 조건 -----
		
		// 1. 첫번째 랜덤 픽에서는 레어아이템에 퍼센테이지가 적용된다 (전체 아이템 5개에서 레어 아이템 2개를 뽑을 확률 파라메타 적용 int) 레어를 뽑으면 노멀 선택 확률은 0
		// 2. 한개더 픽에서도 레어아이템에 퍼센테이지가 적용된다 (전체 아이템 3개에서 레어 아이템 1개를 뽑을 확률 파라메타 적용 int) 레어를 뽑으면 노멀 선택 확률은 0
		// 3. 마지막 픽에서는 레어 아이템에서는 상관 없이 노멀 아이템 하나를 랜덤으로 픽한다
		// 4. 마지막 픽에서는 레어 아이템이 있다면 노멀 아이템을 뽑을 확률이 발생한다 (레어를 1개 뽑았을 시) (레어 2개를 뽑앗을 시 마지막 픽 확률은 0)
		
		
		// 5. 파라메타는 단계별로 조정할 수 있다.
		
		
		
		// 각 채용단계 마다 _selectItem 에 어떤 아이템이 랜덤으로 선택이 돼는지 확률을 이렇게 얻는다
		// 5,6,7,8 은 제외 // 1,2,3,4
		int rand = (int)Random.Range(0, 100);
		// exp ends up as the index of the last id below 5 in sort.
		int exp = 0;
		
		if ( sort.Count > 2) // 세개의 아이템이 할당됐을 때 5 6 7 8 레어아이템이 있는지 찾을 것이고 레어 아이템이 하나도없다면 레어 아이템을 선택하여 그것이 선택될 확률은 0
		{
			if ( rand < Global._magicSecondsFirstSelect )
			{
				for ( int i = 0; i < sort.Count ; i ++ )
				{
					if ( sort[i] < 5 )
					{
						_selectItem = sort[i];
						exp = i;
					}
					else
					{
						_noSelectItem.Add(sort[i]);
					}
				}
			}
			else
			{
				List<int> rareItems = new List<int>();
				for ( int i = 0; i < sort.Count ; i ++ )
				{
					if ( sort[i] > 4 )
					{
						rareItems.Add(sort[i]);
					}
					else
					{
						exp = i;
					}
				}
				// If no id above 4 is present, nothing is chosen, and _selectItem keeps its
				// previous value.
				if ( rareItems.Count > 0 )
				{
					int ran = (int)Random.Range(0,rareItems.Count);
					_selectItem = rareItems[ran];
					if ( rareItems.Count > 1 )
					{
						rareItems.RemoveAt(ran);
						_noSelectItem.Add(rareItems[0]);
					}
					_noSelectItem.Add(sort[exp]);
				}
			}
			// Ids in sort are distinct, so at most one entry matches and is removed.
			for ( int i = 0; i < sort.Count ; i ++ )
			{
				if ( sort[i] == _selectItem)
				{
					sort.RemoveAt(i);
				}
			}
			
			randState = false;
		}
		else // 아이템 두개가 할당 됐을 때 5 6 7 8 레어아이템이 있는지 찾을 것이고 있다면 레어 아이템이 선택될 확룰을 적용하고 있다면 픽한다.
		{
			// Two-id case. When an id under 5 remains, a roll below
			// Global._magicSecondsSecondSelect takes it, and otherwise the id above 4 is taken.
			// When both ids are above 4, one is taken at random with even odds.
			int flieset = Global._magicSecondsSecondSelect;
			bool hasNormal = false;
			for ( int i = 0; i < sort.Count ; i ++ )
			{
				if ( sort[i] < 5 )
				{
					hasNormal = true;
				}
			}
			if ( hasNormal )
			{
				flieset = Global._magicSecondsSecondSelect;
			}
			else
			{
				flieset = 50;
			} 
			
			if ( hasNormal )
			{
				if ( rand < flieset )
				{
					for ( int i = 0; i < sort.Count ; i ++ )
					{
						if ( sort[i] < 5 )
						{
							_selectItem = sort[i];
							exp = i;
						}
						else
						{
							_noSelectItem.Add(sort[i]);
						}
					}
				}
				else
				{
					for ( int i = 0; i < sort.Count ; i ++ )
					{
						if ( sort[i] > 4 )
						{
							_selectItem = sort[i];
						}
						else
						{
							_noSelectItem.Add(sort[i]);
						}
					}
				}
			}
			else
			{
				if ( sort.Count > 1 )
				{
					int ran = Random.Range(0, sort.Count);
					_selectItem = sort[ran];
					sort.RemoveAt(ran);
					_noSelectItem.Add(sort[0]);
				}
			}
			for ( int i = 0; i < sort.Count ; i ++ )
			{
				if ( sort[i] == _selectItem)
				{
					sort.RemoveAt(i);
				}
			}
			randState = false;
		}
	}

	/// <summary>
	/// With true, both background textures are set to half grey and tween up to white; with false,
	/// both tween down to half grey. In both cases each tween takes its start colour from _bg1.
	/// </summary>
	public void BgColor(bool _onoff)
	{
		if ( _onoff == true )
		{
			TweenColor tc = _bg1.GetComponent<TweenColor> ();
			tc.Reset ();
			_bg1.GetComponent<UITexture> ().color = new Color (0.5f, 0.5f, 0.5f);
			tc.from = _bg1.GetComponent<UITexture> ().color;
			tc.to = new Color (1f, 1f, 1f);
			tc.enabled = true;

			TweenColor tc2 = _bg2.GetComponent<TweenColor> ();
			tc2.Reset ();
			_bg2.GetComponent<UITexture> ().color = new Color (0.5f, 0.5f, 0.5f);
			tc2.from = _bg1.GetComponent<UITexture> ().color;
			tc2.to = new Color (1f, 1f, 1f);
			tc2.enabled = true;
		}
		else
		{
			TweenColor tc = _bg1.GetComponent<TweenColor> ();
			tc.Reset ();
			tc.from = _bg1.GetComponent<UITexture> ().color;
			tc.to = new Color (0.5f, 0.5f, 0.5f);
			tc.enabled = true;
			
			TweenColor tc2 = _bg2.GetComponent<TweenColor> ();
			tc2.Reset ();
			tc2.from = _bg1.GetComponent<UITexture> ().color;
			tc2.to = new Color (0.5f, 0.5f, 0.5f);
			tc2.enabled = true;
		}
	}

	/// <summary>
	/// For ids 4 or below, it plays effect1, dims and shakes the scene and runs five frames of the
	/// two rare-effect texture sequences at 0.07 s each (0.35 s), so both sequences need at least
	/// five entries. It then undoes the dim and shake, hides both effect objects and plays effect2
	/// and effect3 0.2 s and 1.2 s later. Other ids get only effect4 and, 0.3 s later, the item
	/// sound.
	/// </summary>
	private IEnumerator _RareEffect(Box _box)
	{
		if ( _box._itemtype <= 4 )
		{
			Global.AudioPlay(_effect1);
			BgColor(false);
			OnShakeAnimation();

			for ( int i = 0; i < 5 ; i ++)
			{
				_box._rareEffect.material = null;
				_box._rareEffect.mainTexture = Global._magicSecondsRareEffect1[i];
				_box._rareEffect.MakePixelPerfect();

				_box._rare2.material = null;
				_box._rare2.mainTexture = Global._magicSecondsRareEffect01[i];
				_box._rare2.MakePixelPerfect();

				yield return new WaitForSeconds(0.07f);
			}
			BgColor(true);
			OffShakeAnimation();
			_box._rareEffect.gameObject.SetActive(false);
			_box._rare2.gameObject.SetActive(false);

			yield return new WaitForSeconds(0.2f);
			Global.AudioPlay(_effect2);
			yield return new WaitForSeconds(1f);
			Global.AudioPlay(_effect3);
		}
		else
		{
			Global.AudioPlay(_effect4);
			yield return new WaitForSeconds(0.3f);
			Global.AudioPlay(_initem);
			yield return new WaitForSeconds(0.4f);
		}
		yield return null;
	}

	/// <summary>
	/// Fades back in the item on every opened box, plus the highlights for ids under 5, undoing the
	/// fade that OneMoreSelect applies.
	/// </summary>
	public void ShowSelectBox()
	{
		for ( int i = 0; i < _box.Length ; i ++ )
		{
			if ( _box[i]._openState == true) 
			{
				UnDisappearObject(_box[i]._item.gameObject);
				
				if ( _box[i]._itemtype < 5 )
				{
					UnDisappearObject(_box[i]._highlight1.gameObject);
					UnDisappearObject(_box[i]._highlight2.gameObject);
				}
			}
		}		
	}

	private void pingpongLight(GameObject _obj)
	{


	}

	/// <summary>
	/// Plays a clip once at the world origin after _delay seconds.
	/// </summary>
	private IEnumerator PlaySound(AudioClip _clip, float _delay )
	{
		yield return new WaitForSeconds(_delay);
		AudioSource.PlayClipAtPoint(_clip,Vector3.zero);
		yield return null;
	}

	private void ShakeBox(GameObject _box)
	{
		StartCoroutine(_ShakeBox(_box));
	}

	/// <summary>
	/// Wiggles a box's z rotation between -3 and 3 degrees every 0.1 s for 0.5 s and lets the last
	/// pass finish. It then zeroes the rotation and allows shaking again 0.5 s later, about 1.1 s
	/// in all.
	/// </summary>
	private IEnumerator _ShakeBox(GameObject _box)
	{
		_shakeState = false;
		TweenRotation tr = _box.GetComponent<TweenRotation>();
		tr.Reset();
		Vector3 temp = tr.to;
		tr.cachedTransform.localRotation = Quaternion.Euler(Vector3.zero);
		tr.duration = 0.1f;			
		tr.style = UITweener.Style.PingPong;
		tr.from = new Vector3(0,0, -3);
		tr.to = new Vector3(0, 0, 3);
		tr.enabled = true;
		
		yield return new WaitForSeconds(0.5f);
		
		tr.style = UITweener.Style.Once;
		yield return new WaitForSeconds(0.1f);

		tr.cachedTransform.localRotation = Quaternion.Euler(Vector3.zero);

		yield return new WaitForSeconds(0.5f);

		_shakeState = true;

		yield return null;
	}

	/// <summary>
	/// Works only when Global.instanse._soundEffect is true. It starts the clip and waits _delay,
	/// then, in steps _duration/40 apart, lowers volume by 0.025 and raises pitch by 0.01 until the
	/// summed Time.deltaTime of the steps exceeds _duration. Volume and pitch are then reset to 1.
	/// Forty steps would take volume from 1 to 0 and pitch from 1 to 1.4.
	/// </summary>
	private IEnumerator FadeOutSound(AudioSource _source, AudioClip _clip, float _duration, float _delay = 0, float _volume = 1)
	{
		if(Global.instanse._soundEffect == true)
		{
			_source.clip = _clip;
			_source.Play ();
			
			yield return new WaitForSeconds (_delay);
			
			float _time = 0;
			Debug.Log ("sourceVolume===="+_source.volume);
			while (true) {
				if (_time > _duration)
					break;
				_time += Time.deltaTime;
				
				_source.volume = _source.volume - 0.025f;
				_source.pitch = _source.pitch +0.01f;
				
				yield return new WaitForSeconds (_duration / 40);
			}
			_source.volume = 1;
			_source.pitch = 1;
			yield return null;
		}
	}
}
