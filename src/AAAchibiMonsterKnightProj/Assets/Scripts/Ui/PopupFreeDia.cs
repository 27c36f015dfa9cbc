/*
 * Lists friends the player can ask for gems, with friends still inside a request cooldown shown
 * greyed out after the available ones. ActionLoad sorts the friends into a queue. Update turns
 * queued entries into grid rows only as the list scrolls, keeping five rows ahead of the scrolled
 * position. RemoveItem deletes a row, re-lays out the grid and pulls the next queued friend in its
 * place, switching to the empty state when no rows remain. While the popup is open the ranking
 * view is moved off screen, and BtnClose puts it back.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class PopupFreeDia : PopupBase {

    public UISysFontLabel _description;

    public Transform _gridTransform;
    public GameObject _item;
    public UIGrid _grid;

    /// <summary>
    /// Number of rows Update has requested so far, compared each frame with the target derived from
    /// the scroll position.
    /// </summary>
    private int _showItemCount = 0;
    
    private UIDraggablePanel dragPanel;
    public UILabel _title;
    public GameObject _yellowBg;
    public GameObject _noBg;
    

    public static PopupFreeDia instance = null;

    private void Awake () {
        instance = this;
        _yellowBg.SetActiveRecursively(false);
    }

	private void Start () {
        _description.gameObject.SetActiveRecursively(false);
        PopupBaseStart(false);
        
        // The draggable panel is expected on the grid's parent; RemoveItem scrolls it when the
        // queue is empty.
        dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();
        
        if (Global.systemLanguage == SystemLanguage.Japanese) {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "ダイヤおねだり";
            _title.SpacingX = -5;
            _title.MakePixelPerfect();
        }
    }

    private void OnDestroy () {
        instance = null;
    }
    
    private int nameCount = 0;
    /// <summary>
    /// Queue of friends that do not have a row yet; AddItem always takes and removes the head.
    /// </summary>
    private List<UserProfile> _friendList = new List<UserProfile>();
    void ActionLoad () {
        List<UserProfile> yellowList = new List<UserProfile>();
        List<UserProfile> redList = new List<UserProfile>();
        foreach (UserProfile tProfile in DataManager._instance._friendsProfileList) {
            // A stored value of 0, or no key at all, means the friend is available. A nonzero
            // value goes to Global.LeftTime, and while that is positive the friend is still in
            // cooldown.
            int remainTime = PlayerPrefs.GetInt("RequestGem_" + tProfile._memberNo, 0);
            if (remainTime == 0) {
                // _temp carries availability into AddItem, which greys out and disables the rows
                // where it is false.
                tProfile._temp = true;
                yellowList.Add(tProfile);
            } else if (Global.LeftTime(remainTime) > 0) {
                tProfile._temp = false;
                redList.Add(tProfile);
            } else {
                PlayerPrefs.DeleteKey("RequestGem_" + tProfile._memberNo);
                tProfile._temp = true;
                yellowList.Add(tProfile);
            }
        }

        // Available friends are queued first, so they take the top rows.
        foreach (UserProfile tProfile in yellowList) {
            _friendList.Add(tProfile);
        }
        foreach (UserProfile tProfile in redList) {
            _friendList.Add(tProfile);
        }

        // No rows are created here; Update fills the grid on the following frames.
        if (_friendList.Count > 0) {
            _yellowBg.SetActiveRecursively(true);
            _noBg.SetActive(false);
            _grid.Reposition();
        } else {
            SetStateEmpty ();
        }

        if (ViewRank._instance != null) {
            // Moves the ranking view far off screen while this popup is open; BtnClose sets its x
            // back to 0.
            ViewRank._instance.transform.localPosition = new Vector3(3000.0f, -38.0f, 0.0f);
        }
    }
    
    void SetStateEmpty () {
        _yellowBg.SetActiveRecursively(false);
        _noBg.SetActiveRecursively(true);
        _description.Text = Global.instanse.GetString(EString.eRequestNobody);
    }

    /// <summary>
    /// Rows that are currently deactivated. Update reactivates each one once its world y lies
    /// between -1.9 and 1.9.
    /// </summary>
    public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();

    /// <summary>
    /// Hidden rows are activated briefly so Reposition lays them out together with the visible
    /// ones, then hidden again. DestroyImmediate removes the row at once, so the relayout and the
    /// child count below no longer include it.
    /// </summary>
    public void RemoveItem (GameObject in_item) {
        foreach (GameObject tItem in _itemHideSet) {
            tItem.active = true;
        }
        DestroyImmediate(in_item);
        _grid.Reposition();
        foreach (GameObject tItem in _itemHideSet) {
            tItem.active = false;
        }
        
        // One queued friend replaces the removed row. When the queue is empty, the panel is nudged
        // by a small scroll instead.
        if (_friendList.Count > 0) {
            AddItem();
        } else {
            dragPanel.Scroll(-0.005f);
        }

        if (_grid.transform.GetChildCount () <= 0) {
            SetStateEmpty ();
        }
    }

    void AddItem () {
        FreeGiftItem tItem = NGUITools.AddChild(_grid.gameObject, _item).GetComponent<FreeGiftItem>();
        tItem._nickName.Text = _friendList[0]._displayName;
        tItem._url = _friendList[0]._photoURL;
        tItem._user = _friendList[0];
        // Rows are stacked 120 units apart from the grid origin, so the third child lands at y =
        // -120 * 2 = -240.
        tItem.transform.localPosition = Vector3.down * 120 * (_grid.transform.GetChildCount () - 1);
        // Friends still in cooldown get a grey button with its collider switched off.
        if (_friendList[0]._temp == false) {
            tItem._button.color = new Color (0.6f, 0.6f, 0.6f);
            tItem._button.collider.enabled = false;
        }
        _friendList.RemoveAt(0);
    }

    private void Update () {
        if (_friendList.Count > 0) {
            // The target is the number of 120-unit rows scrolled past, rounded up, plus 5.
            // Example: a grid y of 250 gives ceil(2.08) + 5 = 8, so after 5 earlier rows, 3 more
            // are added. The first frame, at y 0, creates 5 rows.
            int showItemCount = Mathf.CeilToInt(_gridTransform.localPosition.y / 120) + 5;
            if (showItemCount > _showItemCount) {
                for (int i = 0; i < showItemCount - _showItemCount; i++) {
                    // The queue can run out part way through this loop.
                    if (_friendList.Count > 0) {
                        AddItem();
                    }
                }
                _showItemCount = showItemCount;
            }
        }
        
        // Matching rows are collected first and removed afterwards, because the set cannot change
        // while it is being enumerated.
        List<GameObject> deleteList = new List<GameObject>();
        foreach (GameObject tItem in _itemHideSet) {
            if (tItem.transform.position.y <= 1.9f && tItem.transform.position.y >= -1.9f) {
                deleteList.Add(tItem);
            }
        }
        
        foreach (GameObject tItem in deleteList) {
            _itemHideSet.Remove(tItem);
            tItem.SetActiveRecursively(true);
        }
    }
    
    private void BtnClose () {
        if (ViewRank._instance != null) {
            ViewRank._instance.transform.localPosition = new Vector3(0.0f, -38.0f, 0.0f);
        }
        PopupBaseDestroy(false);
    }
}
