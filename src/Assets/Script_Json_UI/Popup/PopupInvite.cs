/*
 * Runs the invite popup: a gauge with three milestones at 10, 30 and 50 invites, and a scrolling
 * list of friends to invite. The invite count comes from the saved key "Invite_List2". On first
 * load it comes instead from a server invite-list command, whose callback stores per-friend
 * timestamps and the count. CoLoadList puts friends not invited recently ahead of recently invited
 * ones. Update then adds grid rows lazily as the list scrolls, and RemoveItem refills a row each
 * time one is removed. Reflesh redraws the gauge, gift box and milestone markers from inviteCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// One entry of the invite-list reply: a friend key and the timestamp of that friend's invite.
/// </summary>
public class Protocol_GetInviteList_
{
	public string fsno;
	public int ts;
}

/// <summary>
/// Root of the JSON reply; the number of entries in data becomes the invite count.
/// </summary>
public class Protocol_GetInviteList
{
	public List<Protocol_GetInviteList_> data;
}

public class PopupInvite : PopupBase
{
    public static PopupInvite    instance;
	public UISysFontLabel		_description;
	public UISysFontLabel		_itemDescription;
    public Transform            _gridTransform;
    public GameObject           _item;
    public GameObject           _yellowBg;
    public GameObject           _helpItem;
    public UIGrid               _grid;
    public UILabel              _title;
    public GameObject           _noBg;
	public UISlider 			_slide;
	public UISysFontLabel 		_slideText;
	public UILabel[]			_animalInfo;
	public UISysFontLabel[]		_animalName;
	public UILabel[]			_animalComplete;
	public UISlicedSprite[] 	_animalBg;
	public UISprite             giftBox;
    private UIDraggablePanel    dragPanel;
    /// <summary>
    /// Number of rows the scroll position called for at the last Update, so only the difference
    /// gets added.
    /// </summary>
    private int                 _showItemCount;
	[System.NonSerialized]
    public int 					inviteCount;
    
    /// <summary>
    /// Set by the server callback on success; CoLoadList polls it once per frame.
    /// </summary>
    private bool                loadList;
    private int                 nameCount;
    /// <summary>
    /// _friendList and _friendTime are parallel: entry i of each describes the same friend, and
    /// AddItem consumes entry 0 of both.
    /// </summary>
    private List<UserProfile>   _friendList   = new List<UserProfile>();
    private List<int>           _friendTime   = new List<int>();
    private List<string>        _skipList     = new List<string>();
    /// <summary>
    /// Objects kept hidden until Update finds them within ±1.90 world units of y. RemoveItem
    /// activates them around its destroy and Reposition, then hides them again.
    /// </summary>
    public  HashSet<GameObject> _itemHideSet  = new HashSet<GameObject>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	void Start()
	{
		_slide.sliderValue = 0;
		_animalComplete[0].gameObject.SetActive(false);
		_animalComplete[1].gameObject.SetActive(false);
		_animalComplete[2].gameObject.SetActive(false);
		
		if( Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "招待";
			_title.MakePixelPerfect();
			
			for(int i=0;i<3;i++)
			{
				_animalInfo[i].font = Global.instanse._shadowFont_j;
				_animalInfo[i].text = "招待";
				_animalComplete[i].font = Global.instanse._shadowFont_j;
			}
		}
		_yellowBg.SetActiveRecursively(false);
		_helpItem.SetActiveRecursively(false);
		
		_animalName[0].Text = Global.instanse.GetString(EString.eInvite_Present01 );
		_animalName[1].Text = Global.instanse.GetString(EString.eInvite_Present02 );
		_animalName[2].Text = Global.instanse.GetString(EString.eInvite_Present03 );
		
		_description.gameObject.SetActiveRecursively(false);
		
		PopupBaseStart(false);
		
		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();
		
		_itemDescription.Text = Global.instanse.GetString(EString.eInvite_Info2);
		
		// With a saved count the gauge is drawn at once; otherwise it waits for CoLoadList to
		// fetch the count.
		if( SaveManager.HasKey("Invite_List2" ) )
		{
			inviteCount = SaveManager.GetInt("Invite_List2" );
			Reflesh();
		}
	}
	/// <summary>
	/// Example: inviteCount 35 shows markers 0 and 1, sets giftBox3 and the text "(35/50)", puts
	/// the slider at 0.7 and marks the third background. Markers are reset first so that a lower
	/// count hides them. For a negative count no gauge branch runs, and the gauge keeps its
	/// previous text.
	/// </summary>
	public void Reflesh()
	{
		_animalBg[0].spriteName = "pt";
		_animalBg[1].spriteName = "pt";
		_animalBg[2].spriteName = "pt";
		
		_animalComplete[0].gameObject.SetActive(false);
		_animalComplete[1].gameObject.SetActive(false);
		_animalComplete[2].gameObject.SetActive(false);
		if(inviteCount >= 10)
		{
			_animalComplete[0].gameObject.SetActive(true);
		}
		if(inviteCount >= 30)
		{
			_animalComplete[1].gameObject.SetActive(true);
		}
		if(inviteCount >= 50)
		{
			_animalComplete[2].gameObject.SetActive(true);
		}
		
		if(inviteCount < 10)
		{
			giftBox.spriteName = "giftBox1";
		}
		else if(inviteCount < 30)
		{
			giftBox.spriteName = "giftBox2";
		}
		else
		{
			giftBox.spriteName = "giftBox3";
		}
		
		if(inviteCount >= 30)
		{
			if(inviteCount < 50)
			{
				string s = Global.instanse.GetString(EString.eInviteGauge);
				s = s.Replace("[0]","("+inviteCount.ToString()+"/50)");
				_slideText.Text = s;
				_slide.sliderValue = inviteCount/50.0f;
			}
			else
			{
				_slideText.Text = Global.instanse.GetString(EString.eInviteGaugeEnd);
				_slide.sliderValue = 1;
			}
			_animalBg[2].spriteName = "blockBg";
		}
		else if(inviteCount >= 10)
		{
			string s = Global.instanse.GetString(EString.eInviteGauge);
			s = s.Replace("[0]","("+inviteCount.ToString()+"/30)");
			_slideText.Text = s;
			_slide.sliderValue = inviteCount/30.0f;
			_animalBg[1].spriteName = "blockBg";
		}
		else if(inviteCount >= 0)
		{
			string s = Global.instanse.GetString(EString.eInviteGauge);
			s = s.Replace("[0]","("+inviteCount.ToString()+"/10)");
			_slideText.Text = s;
			_slide.sliderValue = inviteCount/10.0f;
			_animalBg[0].spriteName = "blockBg";
		}
		// ViewRank is told to redraw its event state from the new count.
		if( ViewRank._instance != null )
			ViewRank._instance.RefleshEventState();
	}
	
	void SetStateEmpty()
	{
		// The help item is destroyed rather than hidden, so the empty state cannot be undone
		// later.
		Destroy(_helpItem);
		_yellowBg.SetActiveRecursively(false);
		_description.gameObject.SetActiveRecursively(true);
		_description.Text = Global.instanse.GetString(EString.eInvite_NoFriend );
		_noBg.SetActive(true);
	}
	
	void ActionLoad()
	{
		StartCoroutine( CoLoadList() );
		if( ViewRank._instance != null )
			ViewRank._instance.transform.localPosition = new Vector3(3000, -38, 0);
	}
	
	IEnumerator CoLoadList()
	{
		bool needReflesh = false;
		// The server is asked only when no count has been saved; the coroutine then waits frame by
		// frame until the callback sets loadList.
		if( !SaveManager.HasKey("Invite_List2" ) )
		{
			string data = string.Empty;
			CommandManager.instanse.AddCommend("listinvite_v204.php", data, CommandDelegate_InviteList, true);
			
			while(true)
			{
				if( loadList )
					break;
				yield return null;
			}
			needReflesh = true;
		}
		List<UserProfile> friendList_New     = new List<UserProfile>();
		List<int        > friendTime_New     = new List<int        >();
		List<UserProfile> friendList_Invited = new List<UserProfile>();
		List<int        > friendTime_Invited = new List<int        >();
		if( DataManager._instance._inviteFriendsProfileList.Count > 0 )
		{
			foreach(var fr in DataManager._instance._inviteFriendsProfileList)
			{
				int time = SaveManager.GetInt("Invite2_" + fr._mid, 0);
				// A friend counts as new when no timestamp is stored (0) or the timestamp plus the
				// invite delay is already past. Example: time 1000, delay 500, now 1600 gives 1500
				// < 1600, so the friend is new.
				if( time == 0 || time + InviteItem.GetInviteDelay() < Global.GetTime() )
				{
					friendTime_New.Add(time);
					friendList_New.Add(fr);
				}
				else
				{
					friendTime_Invited.Add(time);
					friendList_Invited.Add(fr);
				}
			}
		}
		// New friends are appended before invited ones. Times and profiles are added in the same
		// order, so the two lists stay aligned.
		foreach(var fr in friendTime_New)
		{
			_friendTime.Add(fr);
		}
		foreach(var fr in friendList_New)
		{
			_friendList.Add(fr);
		}
		foreach(var fr in friendTime_Invited)
		{
			_friendTime.Add(fr);
		}
		foreach(var fr in friendList_Invited)
		{
			_friendList.Add(fr);
		}
		friendTime_New.Clear();
		friendList_New.Clear();
		friendTime_Invited.Clear();
		friendList_Invited.Clear();
		
		// Reflesh is needed only when the server supplied the count; in the saved case Start has
		// already called it.
		if( needReflesh )
		{
			Reflesh();
		}

		// No rows are created here; Update adds them on its next frame.
		if( _friendList.Count > 0 )
		{
			_helpItem.SetActiveRecursively(true);
			_yellowBg.SetActiveRecursively(true);
			_noBg.SetActive(false);
			_grid.Reposition();
		}
		else
		{
			SetStateEmpty();
		}
		
		yield return null;
	}

	IEnumerator CommandDelegate_InviteList(int in_result, string in_data)
	{
		// A result of 1 marks a successful reply; any other result leaves everything unchanged.
		if( in_result == 1 )
		{
			Protocol_GetInviteList invitelist = JsonReader.Deserialize<Protocol_GetInviteList>(in_data);
			foreach( Protocol_GetInviteList_ mid in invitelist.data)
			{
				// The timestamp is clamped to at least 1, so a stored value is never 0, which
				// CoLoadList reads as never invited.
				int ts = Mathf.Max(mid.ts,1);
				int time = SaveManager.GetInt("Invite2_" + mid.fsno, 0);
				// Keeps the later of the server and local timestamps.
				if(ts > time)
					SaveManager.SetInt("Invite2_" + mid.fsno, ts);
			}
			loadList = true;
			// Saving the count makes later openings skip the server call.
			SaveManager.SetInt("Invite_List2", invitelist.data.Count );
			inviteCount = invitelist.data.Count;
			SaveManager.Save();
		}
		yield return null;
	}
	

    public void RemoveItem(GameObject in_item)
	{
		foreach(var obj in _itemHideSet)
		{
			obj.active = true;
		}
		
		DestroyImmediate(in_item);
		_grid.Reposition();
		
		foreach(var obj in _itemHideSet)
		{
			obj.active = false;
		}

		// A row is replaced from the remaining friends; if none remain, the panel is nudged by
		// -0.005.
		if(_friendList.Count > 0)
		{
			AddItem();
		}
		else
		{
			dragPanel.Scroll(-0.005f);
		}
		
		// One child or fewer left under the grid is treated as an empty list.
		if(_grid.transform.GetChildCount() <= 1)
		{
			SetStateEmpty();
		}
	}
	
	private void AddItem()
	{
        var newItem = NGUITools.AddChild(_grid.gameObject, _item);
        InviteItem inviteItem = newItem.GetComponent<InviteItem>(); 
		
		// Takes the friend at index 0, then removes that friend from both parallel lists.
		inviteItem._nickName.Text = _friendList[0]._displayName;
		inviteItem._url = _friendList[0]._photoURL;
		inviteItem._fsno = _friendList[0]._memberNo;
        inviteItem._mid = _friendList[0]._mid;
	    // Example: after adding, with 3 children under the grid, the row is placed at y = -240.
	    inviteItem.transform.localPosition = Vector3.down * 120f * (_grid.transform.GetChildCount()-1);
		inviteItem._sendTimer = _friendTime[0];
	    _friendList.RemoveAt(0);
	    _friendTime.RemoveAt(0);
	}
    
    void Update()
    {
        if(_friendList.Count > 0)
        {
            // Example: a grid local y of 250 gives ceil(2.08) + 4 = 7 rows. If 5 were shown, up to
            // 2 more are added while friends remain; _showItemCount becomes 7 either way.
            int showItemCount = Mathf.CeilToInt(_gridTransform.localPosition.y / 120f) + 4;
            if(showItemCount > _showItemCount)
            {
                for(int idx= 0;idx < showItemCount-_showItemCount;idx++)
                {
                    if(_friendList.Count > 0)
                    {
                        AddItem();
                    }
                }
                _showItemCount = showItemCount;
            }
        }
        
        // Matches are collected first because the HashSet cannot be changed inside its own
        // foreach.
        List<GameObject> removeTempList = new List<GameObject>();
        foreach(var obj in _itemHideSet)
        {
            float localPositionY = obj.transform.position.y;
            if(localPositionY <= 1.90f && localPositionY >= -1.90f)
            {
                removeTempList.Add(obj);
            }
        }
        foreach(var obj in removeTempList)
        {
            _itemHideSet.Remove(obj);
            obj.SetActiveRecursively(true);
        }
    }
        

    void BtnClose()
    {
		if( ViewRank._instance != null )
			ViewRank._instance.transform.localPosition = new Vector3(0, -38, 0);
		
        PopupBaseDestroy(false);
    }
	void BtnAnimal(int in_index)
	{
		// Opens the detail window for the first animal whose type, cast to int, equals in_index;
		// if none matches, nothing opens.
		for(int i=0;i<Global.instanse._animalLevelData.Length;i++)
		{
			if( (int)Global.instanse._animalLevelData[i]._type == in_index )
			{
				PopupAnimalDetail._selectIndex = i;
				PopupAnimalDetail._isMonster = false;
				TopUIManager.instance.OpenAnimalDetailWindow();
				break;
			}
		}
	}
	void Btn1()
	{
		BtnAnimal(143);
		// Recolors that milestone's marker label after opening its animal.
		_animalComplete[0].color = new Color32(255,204,0,255);
	}
	void Btn2()
	{
		BtnAnimal(144);
		_animalComplete[1].color = new Color(255/255.0f,204/255.0f,0,255/255.0f);
	}
	void Btn3()
	{
		BtnAnimal(145);
		_animalComplete[2].color = new Color(255/255.0f,204/255.0f,0,255/255.0f);
	}
}
