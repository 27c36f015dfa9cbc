/*
 * Lists friends to recommend as a lazily filled scroll grid. ActionLoad copies the friend profiles
 * into a queue. Update then creates rows from the front of that queue as the grid scrolls down,
 * and reactivates hidden rows once they come near the centre. RemoveItem deletes a row, re-lays
 * out the grid, tops it up from the queue and switches to the empty state when nothing remains.
 * The static instance lets row objects reach the popup while it exists.
 */
using UnityEngine;

public class PopupRecommend : PopupBase 
{
	public static PopupRecommend instance = null;
	public UISysFontLabel _description;
	public Transform _gridTransform;
	public GameObject _item;
	public UIGrid _grid;
	int _showItemCount = 0;
	UIDraggablePanel dragPanel;
	System.Collections.Generic.List<UserProfile> _friendList = new System.Collections.Generic.List<UserProfile>();
	/// <summary>
	/// Rows that are kept inactive until their world y falls within ±1.9, where Update reactivates
	/// them.
	/// </summary>
	public System.Collections.Generic.HashSet<GameObject> _itemHideSet = new System.Collections.Generic.HashSet<GameObject>();
	public UILabel _title;
	public UISysFontLabel _textInfo;
	
	public GameObject _yellowBg;
	public GameObject _noBg;
	
	public static int selectIetm;
	void Awake()
	{
		instance = this;
		_yellowBg.SetActiveRecursively(false);
	}
	
	void Start () 
	{		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "推薦友だちにプレゼント";
			_title.transform.localScale = new Vector3(55,55,1);
		}
		
		_textInfo.Text = Global.instanse.GetString(EString.eRecommendInfo);
		
		_description.gameObject.SetActiveRecursively(false);
		PopupBaseStart(false);
		
		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	void ActionLoad()
	{
		foreach(UserProfile _player in DataManager._instance._friendsProfileList)
		{
			_friendList.Add(_player);
		}
			 
		if(_friendList.Count > 0)
		{
			_yellowBg.SetActiveRecursively(true);
			_noBg.SetActive(false);
			_grid.Reposition();
		}
		else
		{
			SetStateEmpty();
		}
	}
	
	void SetStateEmpty()
	{
		_yellowBg.SetActiveRecursively(false);
		_noBg.SetActiveRecursively(true);
		_description.Text = Global.instanse.GetString(EString.eRequestNobody);
	}
	
	public void RemoveItem(GameObject in_item)
	{
		// Hidden rows are switched on only while Reposition runs, so the grid lays them out too,
		// then switched off again.
		foreach(GameObject _go in _itemHideSet)
		{
			_go.active = true;
		}
		DestroyImmediate(in_item);
		_grid.Reposition();
		foreach(GameObject _go in _itemHideSet)
		{
			_go.active = false;
		}
		// One row is added to replace the removed one. With the queue empty, the panel is nudged
		// instead.
		if(_friendList.Count > 0)
			AddItem();
		else
			dragPanel.Scroll(-0.005f);
		
		if(_grid.transform.GetChildCount() <= 0)
			SetStateEmpty();
	}
	
	int nameCount;
	void AddItem()
	{
		GameObject _go = NGUITools.AddChild(_grid.gameObject, _item);
		RecommendItem _recommendItem = _go.GetComponent<RecommendItem>();
		_recommendItem._nickName.Text = _friendList[0]._displayName;
		
		
		_recommendItem._url = _friendList[0]._photoURL;
		_recommendItem._user = _friendList[0];
		// Rows stack 120 units apart by child index. The first child sits at 0 and the third at
		// -240.
		_recommendItem.transform.localPosition = Vector3.down * 120 * (_grid.transform.GetChildCount()-1);
		_friendList.RemoveAt(0);
	}
	
	void Update()
	{
		if(_friendList.Count > 0)
		{
			// Keeps roughly five rows beyond the scroll offset. For example, y = 250 gives
			// ceil(2.08) + 5 = 8 rows, so 8 minus the rows already shown are added.
			int _count = Mathf.CeilToInt(_gridTransform.localPosition.y / 120f) + 5;
			if(_count > _showItemCount)
			{
				for(int i = 0 ; i < _count - _showItemCount; i++)
				{
					if(_friendList.Count > 0)
						AddItem();
				}
				_showItemCount = _count;
			}
		}
		
		System.Collections.Generic.List<GameObject> _removeSet = new System.Collections.Generic.List<GameObject>();
		
		foreach(GameObject _go in _itemHideSet)
		{
			// World-space position, not local, decides when a hidden row comes back.
			if(_go.transform.position.y <= 1.9f)
			{
				if(_go.transform.position.y >= -1.9f)
				{
					_removeSet.Add(_go);
				}
			}
		}
		foreach(GameObject _go in _removeSet)
		{
			_itemHideSet.Remove(_go);
			_go.SetActiveRecursively(true);
		}
	}
	
	public void BtnCloseBy()
	{
		TopUIManager.instance.DestoryWindow(this.gameObject, false);
	}
	
	public void BtnClose()
	{
		PopupMessage _msg = TopUIManager.instance.OpenPopupMessage(
		"INFO",
		Global.instanse.GetString(EString.eRecommend_Warning),
				BoxType.eAllText_OK,string.Empty,true,false);
		_msg.receiveObj = this.gameObject;
		// Closing goes through a warning dialog. Its OK button calls BtnCloseBy on this object,
		// which closes the window.
		_msg.functionYes = "BtnCloseBy";
	}
	
}
