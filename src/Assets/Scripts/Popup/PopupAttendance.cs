/*
 * Builds the login-bonus popup: a progress gauge, a text line for today's streak reward, seven
 * attendance items, and a scrolling scene of four background segments that each show up to three
 * reward days. Awake derives the animation speed and duration from the consecutive-login count.
 * Start uses these to dim the reward days already passed and to set the target positions of the
 * parallax tweens. StartRunAniamtion enables those tweens on all four segments. While
 * `Global._attendCheckState` is set, the close button is disabled and the tweens wait 2 seconds.
 * BtnClose clears that flag.
 */
using UnityEngine;
using System.Collections;

public class PopupAttendance : PopupBase {
	
	public GameObject _attendGroup;
    public GameObject _attendItem;
    public UISysFontLabel _attendText;
	public UISysFontLabel _attendText2;

	public UILabel _title;
	
	public BoxCollider _btnClose;

	public GameObject _grid;
	public GameObject _bg;
	public UISlider _attendGage;
	public GameObject _git;

	public Texture[] _item;
	public GameObject _textBubble;
	public UISysFontLabel _lbltext;
	public UILabel _lblConsecutive;

	int speed = 2;
	
	[System.NonSerialized]
	public float _duration = 0.4f;
	
	GameObject[] _obj = new GameObject[4];

	[System.NonSerialized]
	public bool _closeWindowState = true;

	public static PopupAttendance _instance = null;

	void Awake()
	{
		_instance = this;
		// `speed` is the consecutive-login count. For example, a count of 3 gives a duration of
		// 0.6*3 = 1.8 seconds, and a count of 0 falls back to 0.4.
		speed = Global.continuecount;
		_duration = 0.6f * speed;
		if(speed == 0)
			_duration = 0.4f;
	}
	
	// Use this for initialization
	void Start () {

		if(Global._attendCheckState)
		{
			_closeWindowState = false;
		}

		// Closing is blocked while the attendance check is in progress.
		_btnClose.enabled = _closeWindowState;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "ログインボーナス";

			_lblConsecutive.font = Global.instanse._titleFont_j;
			_lblConsecutive.text = "連続ログインボーナス";
		}



        _attendText.Text = Global.instanse.GetString(EString.eAttendanceGuideText);
        // Fraction of the streak reached, for example 3/7 = 0.43.
        _attendGage.sliderValue = (float)Global.continuecount / (float)Global.continuelimit;

		if(Global.continuecount == 0)
		{
			_lbltext.Text = Global.instanse.GetString(EString.eAttendanceStartContinue);
		}
		else
		{
		 	// Fills the template: [0] is `_realContinuecount+1`, [1] is the reward amount for the
		 	// latest day (index `continuecount-1`), and [2] is the localized currency name.
		 	// "Cherry" is the fallback when the reward type is neither currency.
		 	string temp_text = (string)Global.instanse.GetString(EString.eAttendanceGetContinueItem);
			temp_text = temp_text.Replace("[0]", (Global._realContinuecount + 1).ToString());
			temp_text = temp_text.Replace("[1]", Global._attendBonusData[Global.continuecount - 1].crwdcnt.ToString());

			string tempCurrencyType = "Cherry";

			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				if(Global._attendBonusData[Global.continuecount - 1].crwd == (int)PreRewardManager.RewardType.GD)
				{
					tempCurrencyType = "ダイヤ";
				}
				else if(Global._attendBonusData[Global.continuecount - 1].crwd == (int)PreRewardManager.RewardType.Cherry)
				{
					tempCurrencyType = "チェリー";
				}
			}
			else
			{
				if(Global._attendBonusData[Global.continuecount - 1].crwd == (int)PreRewardManager.RewardType.GD)
				{
					tempCurrencyType = "Gem";
				}
				else if(Global._attendBonusData[Global.continuecount - 1].crwd == (int)PreRewardManager.RewardType.Cherry)
				{
					tempCurrencyType = "Cherry";
				}
			}

			temp_text = temp_text.Replace("[2]", tempCurrencyType);

			_lbltext.Text = temp_text;
		}

		// One gauge marker per streak day, 85 units apart from x=-175. A check is shown for each
		// day already reached.
		for (int i = 0; i < Global.continuelimit; i++) {
			GameObject obj = NGUITools.AddChild(_window, _git);
			obj.transform.localPosition = new Vector3(-175 + 85 * i, -480, -13);
			AttendGageSign temp = obj.GetComponent<AttendGageSign>();
			temp._git.MakePixelPerfect();
			temp._check.MakePixelPerfect();
			if(i < Global.continuecount)
			{
				temp._check.gameObject.SetActive(true);
			}
		}

        // Seven items laid out as four on the top row (y 65) and three below (y -115), each 140
        // units apart.
        for (int i = 0; i < 7; i++)
        {
            if (i < 4)
            {
                GameObject temp = NGUITools.AddChild(_attendGroup, _attendItem);
                temp.transform.localPosition = new Vector3(-215 + 140 * i, 65, 0);                
                temp.GetComponent<AttendItem>()._idx = i;
            }
            else
            {
                GameObject temp = NGUITools.AddChild(_attendGroup, _attendItem);
                temp.transform.localPosition = new Vector3(-215 + 140 * (i - 4), -115, 0);
                temp.GetComponent<AttendItem>()._idx = i;
            }
        }


		for(int i = 0; i < 4; i ++)	_obj[i] = NGUITools.AddChild(_grid, _bg);

		int count = 0;


		// Segment 0 shows only the start sign. Segments 1 to 3 each show three consecutive days,
		// and days beyond `continuelimit` stay hidden.
		for(int i = 0; i < 4; i ++)
		{
			AttendAnimation grid = _obj[i].GetComponent<AttendAnimation>();

			if (i > 0)
			{

				for(int k = 0; k < 3; k++)
				{
					if( count < Global.continuelimit )
					{ 
                        if(Global._attendBonusData[count].crwd == (int)PreRewardManager.RewardType.GD)
                        {
							UITexture temp_texture = grid._item[k].GetComponent<UITexture>();
							temp_texture.material = null;
                            temp_texture.mainTexture = _item[1];
                        }
                        else if(Global._attendBonusData[count].crwd == (int)PreRewardManager.RewardType.Cherry)
                        {
							UITexture temp_texture = grid._item[k].GetComponent<UITexture>();
							temp_texture.material = null;
                            temp_texture.mainTexture = _item[0];
                        }

						grid._shortTree[k].SetActive(true);
						grid._item[k].SetActive(true);


						// `count+1` is added before the string is joined, so day index 0 prints
						// "1ST" and index 3 prints "4TH".
						if(count == 0)
							grid._day[k].text = count+1 + "ST";
						else if(count == 1)
							grid._day[k].text = count+1 + "ND";
						else if(count == 2)
							grid._day[k].text = count+1 + "RD";
						else
							grid._day[k].text = count+1 + "TH";


						grid._price[k].text = Global._attendBonusData[count].crwdcnt.ToString();
						
						grid._day[k].gameObject.SetActive(true);
						grid._price[k].gameObject.SetActive(true);
					}

					// Days before the current streak day are dimmed. With speed 3, days 1 and 2
					// are dimmed.
					if( count < (speed-1) ) 
					{
						SetButtonColor(grid._item[k], new Color(0.5f,0.5f,0.5f));

						SetButtonColor(grid._shortTree[k], new Color(0.5f,0.5f,0.5f));
						SetButtonColor(grid._day[k].gameObject, new Color(0.5f,0.5f,0.5f));
						SetButtonColor(grid._price[k].gameObject, new Color(0.5f,0.5f,0.5f));
					}

					count ++;
				}

			}
			else	grid._startSign.SetActive(true);


			float new_duration = _duration + 0.24f;

			grid._grass.duration = new_duration;
			grid._deco.duration = new_duration;
			grid._forest.duration = new_duration;
			grid._cloud.duration = new_duration;
			grid._tree.duration = new_duration;


			if(Global._attendCheckState)
			{
				grid._grass.delay = 2f;
				grid._deco.delay = 2f;
				grid._forest.delay = 2f;
				grid._cloud.delay = 2f;
				grid._tree.delay = 2f;
			}


			// Targets move further left as the streak grows. Grass also depends on `count`, which
			// is 0 for segment 0 and 3 per filled segment after it. For example, speed 3 in
			// segment 1 gives -130 + (-183)*2 = -496.
			grid._grass.to = new Vector3(-130 + (-180-count)*(speed-1), -67.5f, 0);
			grid._deco.to = new Vector3(-130 + (-230)*(speed-1), -0.5f, -15);
			grid._forest.to = new Vector3(-130 + (-100-(speed-1)), -24, -10);
			grid._cloud.to = new Vector3(-130 + (-10-(speed-1)), 45, -6);
			grid._tree.to = new Vector3(-130 + (-50-(speed-1)), 0, -7);

		}
		
		// Called last with automatic positioning skipped, so the opening tween starts after all
		// content exists.
		PopupBaseStart(true);
	}


	/// <summary>
	/// Recursively tints every UIWidget in the object and all its descendants.
	/// </summary>
	void SetButtonColor(GameObject in_button, Color in_color)
	{
		UIWidget widget = in_button.GetComponent<UIWidget>();

		if(widget != null)
		{
			widget.color = in_color;
		}

		for(int i = 0; i < in_button.transform.childCount; i++)
		{
			SetButtonColor(in_button.transform.GetChild(i).gameObject, in_color);
		}
	}

	// Update is called once per frame
	void Update () {
	}


	/// <summary>
	/// Enables the prepared tweens on all four segments so the scene scrolls to the targets set in
	/// Start.
	/// </summary>
	public void StartRunAniamtion()
	{
		for(int i = 0; i < _obj.Length; i ++)
		{
			AttendAnimation grid = _obj[i].GetComponent<AttendAnimation>();



			grid._forest.enabled = true;
			grid._deco.enabled = true;
			grid._cloud.enabled = true;
			grid._grass.enabled = true;
			grid._mountain.enabled = true;
		}
	}

	private IEnumerator StartAttendanceRunAnimation()
	{
		yield return null;
	}
        
    /// <summary>
    /// Clearing the flag lets a later opening of this popup enable its close button.
    /// </summary>
    void BtnClose()
	{
		Global._attendCheckState = false;
		PopupBaseDestroy();
	}
}
