/*
 * Runs a three-lane ladder draw for a story-book page reward. Start lays three to six random rungs
 * down the board and fills the three present slots from the current page's reward type and count
 * pairs, with the light hidden and the OK button disabled. Pressing one of the three animal
 * buttons starts CoStart once: it moves five plants with iTween, walks the chosen animal down the
 * rungs, maps its final lane to a slot and queues that slot's reward through CommandManager.
 * CommandDelegate_Reward credits the reward locally and sets the flag that lets CoStart enable OK,
 * which closes the popup.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class PopupRoadPresent : PopupBase
{
	/// <summary>
	/// Static handle set in Awake to the most recently awoken popup.
	/// </summary>
	public static PopupRoadPresent _instance;

	public UISysFontLabel _textInfo;

	public UIButtonPoko _okButton;
	public UISprite _okText;
	
	/// <summary>
	/// Both arrays are indexed by reward slot 0 to 2, the same value CoStart stores in index from
	/// the animal's final lane: 0 left, 1 middle, 2 right.
	/// </summary>
	public UILabel[] _presentCount;
	public UISprite[] _presentSprite;

	/// <summary>
	/// CoStart moves entries 0 through 4, so at least five textures must be assigned.
	/// </summary>
	public UITexture[] _plants;

	/// <summary>
	/// Indexed by the in_index passed to BtnAnimal; the picked entry is the object walked along the
	/// rungs, and its local x decides which lane it is in.
	/// </summary>
	public UIButtonPoko[] _animaButton;
	
	public UITexture _roadSprite;
	public UITexture _spriteLight;

	/// <summary>
	/// Rungs in creation order; each new rung is placed lower than the last, so CoStart walks them
	/// top to bottom by plain iteration.
	/// </summary>
	private List<UITexture> _listRoad = new List<UITexture>();

	/// <summary>
	/// Slot picked by the walk, 0 to 2, set near the end of CoStart and read only there.
	/// </summary>
	private int index;
	/// <summary>
	/// Set by CommandDelegate_Reward after a successful reply; CoStart polls it before enabling OK.
	/// </summary>
	private bool reward;

	/// <summary>
	/// Reward type and count of the picked slot, filled while the request string is built and
	/// applied later by CommandDelegate_Reward, so they must be set before the command is queued.
	/// </summary>
	private int selectItem_index;
	private int selectItem_count;

	void Awake()
	{
		PopupRoadPresent._instance = this;
		// The light marks the won present and is shown only at the end of CoStart; Update still
		// spins it while hidden.
		this._spriteLight.active = false;
	}

	// Use this for initialization
	void Start () 
	{
		this.PopupBaseStart(false);

		this._textInfo.Text = Global.instanse.GetString( EString.eSBInfoReward );

		// OK stays disabled and grey until CoStart sees the reward confirmed, so that button
		// cannot close the popup mid-draw.
		this._okButton.collider.enabled = false;
		this._okButton.color = new Color( 0.5f, 0.5f, 0.5f );

		// Each pass drops the height by 40 to 80 and stops once it falls below -180, giving three
		// to six rungs; with steps of 60 the heights are 10, -50, -110 and -170, then -230 ends
		// the loop with four rungs.
		float currentHeight = 70.0f;
		while (true)
		{
			currentHeight -= UnityEngine.Random.Range(40.0f, 80.0f);
			if(currentHeight < -180.0f)
				break;

			UITexture cloneObj = null;
			// The first rung is the template _roadSprite itself; later rungs are copies put under
			// the same parent, so all rungs share one local coordinate space.
			if(this._listRoad.Count == 0)
			{
				cloneObj = this._roadSprite;
			}
			else
			{
				GameObject retObj = Instantiate(this._roadSprite.gameObject) as GameObject;
				retObj.transform.parent = this._roadSprite.transform.parent;
				cloneObj = retObj.GetComponent<UITexture>() as UITexture;
				cloneObj.MakePixelPerfect();
			}

			// A coin flip puts the rung at x -92 or 92; CoStart treats negative rungs as reachable
			// from the left and middle lanes and positive ones from the middle and right lanes.
			if(UnityEngine.Random.value > 0.5f)
				cloneObj.cachedTransform.localPosition = new Vector3(-92.0f, currentHeight, -12.0f);
			else
				cloneObj.cachedTransform.localPosition = new Vector3(92.0f, currentHeight, -12.0f);

			this._listRoad.Add(cloneObj);
		}

		// The page number is clamped into the array, so -1 reads page 0 and a number past the end
		// reads the last page.
		XML_Page storyBookPageData = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];

		// Slots 0, 1 and 2 take the _rewardt and _rewardc fields ending in 0, 1 and 2.
		for(int i = 0; i < 3; i++)
		{
			int rewardType = storyBookPageData._rewardt0;
			int rewardCount = storyBookPageData._rewardc0;

			if(i == 1)
			{
				rewardType = storyBookPageData._rewardt1;
				rewardCount = storyBookPageData._rewardc1;
			}
			else if(i == 2)
			{
				rewardType = storyBookPageData._rewardt2;
				rewardCount = storyBookPageData._rewardc2;
			}

			Debug.Log(rewardType);

			// Types 0 to 6 and 10 to 13 pick an atlas sprite; any other type leaves the sprite
			// name unchanged, while the count label is still written.
			if(rewardType == 0)
				this._presentSprite[i].spriteName = "feverFP";
			else if(rewardType == 1)
				this._presentSprite[i].spriteName = "rainbowBlockIcon";
			else if(rewardType == 2)
				this._presentSprite[i].spriteName = "clock";
			else if(rewardType == 3)
				this._presentSprite[i].spriteName = "removeColor";
			else if(rewardType == 4)
				this._presentSprite[i].spriteName = "superBomb";
			else if(rewardType == 5)
				this._presentSprite[i].spriteName = "paint";
			else if(rewardType == 6)
				this._presentSprite[i].spriteName = "throwStar";
			else if(rewardType == 10)
				this._presentSprite[i].spriteName = "cherryAni1";
			else if(rewardType == 11)
				this._presentSprite[i].spriteName = "gemAni1";
            else if (rewardType == 12)
                this._presentSprite[i].spriteName = "messageSummonN";
            else if (rewardType == 13)
                this._presentSprite[i].spriteName = "messageSummonP";

            this._presentCount[i].text = rewardCount.ToString();

			this._presentSprite[i].MakePixelPerfect();
		}
	}

	/// <summary>
	/// Plays the whole draw for animal in_index and runs once per popup, which BtnAnimal enforces
	/// with startAnimal. After the walk it picks the slot, shows the light, queues the reward
	/// command and waits for CommandDelegate_Reward before enabling OK.
	/// </summary>
	private IEnumerator CoStart(int in_index)
	{
		Hashtable table = new Hashtable();
		table.Add("time", 0.7f);    //値の変化に掛ける時間を設定
		table.Add("position", new Vector3(-659.0f, -375.0f, -33.0f));  //移動座標指定
		table.Add("islocal", true);      //ローカル座標かどうか
		table.Add("easetype", iTween.EaseType.easeInBack);
		// The same table serves all five moves with only position changed between them, and each
		// move starts one frame after the previous one.
		iTween.MoveTo(this._plants[0].gameObject, table);
		
		yield return null;

		table["position"] = new Vector3(778.0f, -345.0f, -33.0f);
		iTween.MoveTo(this._plants[1].gameObject, table);
		
		yield return null;

		table["position"] = new Vector3(10.0f, -960.0f, -33.0f);
		iTween.MoveTo(this._plants[2].gameObject, table);
		
		yield return null;

		table["position"] = new Vector3(-756.0f, 364.0f, -33.0f);
		iTween.MoveTo(this._plants[3].gameObject, table);
		
		yield return null;

		table["position"] = new Vector3(822.0f, 405.0f, -33.0f);
		iTween.MoveTo(this._plants[4].gameObject, table);

		yield return null;

		yield return new WaitForSeconds(0.5f);

		
		// Plays the popup's attached audio during the walk when sound effects are on; it is
		// stopped before the fanfare.
		if(Global.instanse._soundEffect)
			audio.Play();
		
		// Vertical legs advance the Lerp factor by speed times 1.3, that is 1.95 per unit of
		// Global._deltaTime, and crossings by 1.5, so a leg ends after about 0.51 of summed delta
		// and a crossing after about 0.67.
		float speed = 1.5f;
		
		foreach(UITexture road in this._listRoad)
		{
			// Lane filter: from the left lane (x below -100) positive rungs are skipped, from the
			// right lane (x above 100) negative rungs are skipped, and from the middle lane every
			// rung is taken.
			if(this._animaButton[in_index].transform.localPosition.x < -100.0f)
			{
				if(road.cachedTransform.localPosition.x > 0.0f)
					continue;
			}
			else if(this._animaButton[in_index].transform.localPosition.x > 100.0f)
			{
				if(road.cachedTransform.localPosition.x < 0.0f)
					continue;
			}
			
			Vector3 targetPos = Vector3.zero;
			Vector3 fromPos = this._animaButton[in_index].transform.localPosition;

			// First leg keeps the animal's x and moves it down to the rung's y at z -15.
			targetPos = new Vector3(this._animaButton[in_index].transform.localPosition.x, road.cachedTransform.localPosition.y, -15.0f);
			
			float timer = 0.0f;
			
			while (true)
			{
				timer += Global._deltaTime * speed * 1.3f;					
				
				this._animaButton[in_index].transform.localPosition = Vector3.Lerp(fromPos, targetPos, timer);
				
				// Vector3.Lerp clamps the factor to 1, so the last frame of each leg puts the
				// animal exactly on the target before the loop ends.
				if(timer >= 1.0f)
					break;
				
				yield return null;
			}
			
			targetPos = Vector3.zero;
			fromPos = this._animaButton[in_index].transform.localPosition;

			// Crossing: an outer lane always moves to x 0, while the middle lane moves to 180 for
			// a positive rung and -180 for a negative one, so the animal ends in the lane on the
			// rung's far side.
			if(fromPos.x < -100.0f)
				targetPos = new Vector3(0.0f, road.cachedTransform.localPosition.y, -15.0f);
			else if(fromPos.x > 100.0f)
				targetPos = new Vector3(0.0f, road.cachedTransform.localPosition.y, -15.0f);
			else if(road.cachedTransform.localPosition.x > 0.0f)
				targetPos = new Vector3(180.0f, road.cachedTransform.localPosition.y, -15.0f);
			else
				targetPos = new Vector3(-180.0f, road.cachedTransform.localPosition.y, -15.0f);
			
			timer = 0.0f;
			
			while (true)
			{
				timer += Global._deltaTime * speed;					
				
				this._animaButton[in_index].transform.localPosition = Vector3.Lerp(fromPos, targetPos, timer);
				
				if(timer >= 1.0f)
					break;
				
				yield return null;
			}
		}


		// After the last rung the animal drops to y -200 in its current lane.
		Vector3 targetPos2 = new Vector3(this._animaButton[in_index].transform.localPosition.x, -200.0f, -15.0f);
		Vector3 fromPos2 = this._animaButton[in_index].transform.localPosition;
		
		float timer2 = 0.0f;
		
		while (true)
		{
			timer2 += Global._deltaTime * speed * 1.3f;					
			
			this._animaButton[in_index].transform.localPosition = Vector3.Lerp(fromPos2, targetPos2, timer2);
			
			if(timer2 >= 1.0f)
				break;
			
			yield return null;
		}

		
		// The ±100 thresholds split the crossing targets -180, 0 and 180 into slots 0, 1 and 2.
		if(this._animaButton[in_index].transform.localPosition.x < -100.0f)
			this.index = 0;
		else if(this._animaButton[in_index].transform.localPosition.x > 100.0f)
			this.index = 2;
		else
			this.index = 1;

		// The light takes the animal's x and the won present's y, two units further along z than
		// the present, and the present and its count are enlarged by 1.2.
		this._spriteLight.cachedTransform.localPosition = new Vector3(this._animaButton[in_index].transform.localPosition.x,
			this._presentSprite[this.index].cachedTransform.localPosition.y, this._presentSprite[this.index].cachedTransform.localPosition.z + 2.0f);
		this._spriteLight.gameObject.SetActiveRecursively(true);
		this._presentSprite[this.index].cachedTransform.localScale *= 1.2f;
		this._presentCount[this.index].cachedTransform.localScale *= 1.2f;

		if(Global.instanse._soundEffect)
			this.audio.Stop();

		AudioClip retSound = Resources.Load("Audio/fanfare_S") as AudioClip;
		Global.AudioPlay(retSound);



		XML_Page storyBookPageData = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];

		string returnParam = string.Empty;

		// For the picked slot, one count field per type 0 to 9 holds the slot's count at its type
		// and 0 elsewhere. Example: slot 0 with type 3 and count 5 on a non-iPhone platform gives
		// ",0,0,0,5" then ten zeros (types 4 to 13), ",J1" and the page number.
		for(int i = 0; i < 10; i++)
		{
			if(this.index == 0)
			{
				if(storyBookPageData._rewardt0 == i)
				{
					this.selectItem_index = i;
					this.selectItem_count = storyBookPageData._rewardc0;
					returnParam += string.Format(",{0}", storyBookPageData._rewardc0);
				}
				else
					returnParam += string.Format(",{0}", 0);
			}
			else if(this.index == 1)
			{
				if(storyBookPageData._rewardt1 == i)
				{
					this.selectItem_index = i;
					this.selectItem_count = storyBookPageData._rewardc1;
					returnParam += string.Format(",{0}", storyBookPageData._rewardc1);
				}
				else
					returnParam += string.Format(",{0}", 0);
			}
			else if(this.index == 2)
			{
				if(storyBookPageData._rewardt2 == i)
				{
					this.selectItem_index = i;
					this.selectItem_count = storyBookPageData._rewardc2;
					returnParam += string.Format(",{0}", storyBookPageData._rewardc2);
				}
				else
					returnParam += string.Format(",{0}", 0);
			}
		}

		// Types 10 to 13 each get their own field after the first ten, so every request carries
		// fourteen count fields whatever the type.
		if(this.index == 0)
		{
			if(storyBookPageData._rewardt0 == 10)
			{
				this.selectItem_index = 10;
				this.selectItem_count = storyBookPageData._rewardc0;
				returnParam += string.Format(",{0}", storyBookPageData._rewardc0);
			}
			else
				returnParam += string.Format(",{0}", 0);

			if(storyBookPageData._rewardt0 == 11)
			{
				this.selectItem_index = 11;
				this.selectItem_count = storyBookPageData._rewardc0;
				returnParam += string.Format(",{0}", storyBookPageData._rewardc0);
			}
			else
				returnParam += string.Format(",{0}", 0);
            
            if (storyBookPageData._rewardt0 == 12)
            {
                this.selectItem_index = 12;
                this.selectItem_count = storyBookPageData._rewardc0;
                returnParam += string.Format(",{0}", storyBookPageData._rewardc0);
            }
            else
                returnParam += string.Format(",{0}", 0);

            if (storyBookPageData._rewardt0 == 13)
            {
                this.selectItem_index = 13;
                this.selectItem_count = storyBookPageData._rewardc0;
                returnParam += string.Format(",{0}", storyBookPageData._rewardc0);
            }
            else
                returnParam += string.Format(",{0}", 0);
        }
		else if(this.index == 1)
		{
			if(storyBookPageData._rewardt1 == 10)
			{
				this.selectItem_index = 10;
				this.selectItem_count = storyBookPageData._rewardc1;
				returnParam += string.Format(",{0}", storyBookPageData._rewardc1);
			}
			else
				returnParam += string.Format(",{0}", 0);

			if(storyBookPageData._rewardt1 == 11)
			{
				this.selectItem_index = 11;
				this.selectItem_count = storyBookPageData._rewardc1;
				returnParam += string.Format(",{0}", storyBookPageData._rewardc1);
			}
			else
				returnParam += string.Format(",{0}", 0);

            if (storyBookPageData._rewardt1 == 12)
            {
                this.selectItem_index = 12;
                this.selectItem_count = storyBookPageData._rewardc1;
                returnParam += string.Format(",{0}", storyBookPageData._rewardc1);
            }
            else
                returnParam += string.Format(",{0}", 0);

            if (storyBookPageData._rewardt1 == 13)
            {
                this.selectItem_index = 13;
                this.selectItem_count = storyBookPageData._rewardc1;
                returnParam += string.Format(",{0}", storyBookPageData._rewardc1);
            }
            else
                returnParam += string.Format(",{0}", 0);
        }
		else if(this.index == 2)
		{
			if(storyBookPageData._rewardt2 == 10)
			{
				this.selectItem_index = 10;
				this.selectItem_count = storyBookPageData._rewardc2;
				returnParam += string.Format(",{0}", storyBookPageData._rewardc2);
			}
			else
				returnParam += string.Format(",{0}", 0);

			if(storyBookPageData._rewardt2 == 11)
			{
				this.selectItem_index = 11;
				this.selectItem_count = storyBookPageData._rewardc2;
				returnParam += string.Format(",{0}", storyBookPageData._rewardc2);
			}
			else
				returnParam += string.Format(",{0}", 0);

            if (storyBookPageData._rewardt2 == 12)
            {
                this.selectItem_index = 12;
                this.selectItem_count = storyBookPageData._rewardc2;
                returnParam += string.Format(",{0}", storyBookPageData._rewardc2);
            }
            else
                returnParam += string.Format(",{0}", 0);

            if (storyBookPageData._rewardt2 == 13)
            {
                this.selectItem_index = 13;
                this.selectItem_count = storyBookPageData._rewardc2;
                returnParam += string.Format(",{0}", storyBookPageData._rewardc2);
            }
            else
                returnParam += string.Format(",{0}", 0);
        }
		
		// J0 on iPhone and J1 on every other platform; the raw Global._storyBookPage goes last,
		// not the clamped index used for the lookup.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			returnParam += ",J0";
		else
			returnParam += ",J1";
		
		returnParam += "," + Global._storyBookPage;
		// CommandManager passes the reply to CommandDelegate_Reward; this coroutine learns of it
		// only through the reward flag below.
		CommandManager.instanse.AddCommend("mpgreward_v204.php", returnParam, CommandDelegate_Reward, true);
		
		// Polls each frame until the callback has credited the reward.
		while(true)
		{
			if(this.reward)
				break;
			
			yield return null;
		}

		this._okButton.collider.enabled = true;
		this._okButton.color = Color.white;

		yield return null;
	}

	/// <summary>
	/// When in_result is 1, credits the picked reward locally: type 10 adds cherries, 11 gems, 12
	/// and 13 both add to the message count, and any other type adds to Global._freeItem at the
	/// type's index. It then sets reward and calls PopupMuseum._instance.FullComplete(); any other
	/// result changes nothing.
	/// </summary>
	IEnumerator CommandDelegate_Reward(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			if(this.selectItem_index == 10)
				Global._allCherryCount += this.selectItem_count;
			else if(this.selectItem_index == 11)
				Global._gemCount += this.selectItem_count;
            else if(this.selectItem_index == 12)
            {
                // Adds one per pass, so the total rises by selectItem_count; a count of zero or
                // below adds nothing.
                for (var i = 0; i < this.selectItem_count; i++)
                    Global._messagCount += 1;
            }
            else if(this.selectItem_index == 13)
            {
                for (var i = 0; i < this.selectItem_count; i++)
                    Global._messagCount += 1;
            }
			else
				Global._freeItem[this.selectItem_index] += this.selectItem_count;

			this.reward = true;
			PopupMuseum._instance.FullComplete();
		}
		
		yield return null;
	}

	// Update is called once per frame
	void Update () 
	{
		// Spins the light about its z axis at 100 degrees per unit of Global._deltaTime, every
		// frame, including while it is hidden.
		this._spriteLight.cachedTransform.Rotate(Vector3.forward * Global._deltaTime * 100);		
	}

	void ActionLoad()
	{
	}
	
	void OnDestroy()
	{
	}

	void BtnOk()
	{
		this.PopupBaseDestroy(false);
	}

	void BtnAnimal(int in_index)
	{
		// startAnimal stops a second press on any animal from starting another draw; nothing
		// resets it, so the draw runs once per popup.
		if(this.startAnimal == false)
		{
			this.startAnimal = true;	
			base.StartCoroutine( this.CoStart(in_index) );
		}
	}

	void BtnAnimal0()
	{
		this.BtnAnimal(0);
	}

	void BtnAnimal1()
	{
		this.BtnAnimal(1);
	}

	void BtnAnimal2()
	{
		this.BtnAnimal(2);
	}

	private bool startAnimal = false;
}
