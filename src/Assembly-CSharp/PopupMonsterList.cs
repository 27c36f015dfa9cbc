/*
 * Builds a scrollable table with one MonsterItem per entry in Global.instanse._bossData, loading
 * art only for bosses already beaten. ActionLoad moves ViewRank and PopupResult aside, and
 * BtnClose moves them back.
 */
using System.Collections;
using UnityEngine;

public class PopupMonsterList : PopupBase {

	public UITable _grid;
	public UIDraggablePanel _clippedPanel;
	public UnityEngine.GameObject _objItem;
	
	public UILabel _title;
	
	void Awake() {
		if(Global.systemLanguage == SystemLanguage.Japanese){
			_title.font = Global.instanse._titleFont_j;
			_title.text = "モンスターリスト";
		}
	}
	
	// Use this for initialization
	IEnumerator Start () {
		
		PopupBaseStart(false);
		
		yield return null; // 1フレーム待つ
		
		for (int i = 0; i < Global.instanse._bossData.Count; i++) {
			UnityEngine.GameObject go = NGUITools.AddChild(_grid.gameObject,_objItem);
			MonsterItem _item = go.GetComponent<MonsterItem>();
			
			if(Global.systemLanguage == SystemLanguage.Japanese){
				_item._animalName.font = Global.instanse._shadowFont_j;
			}
			
			// Zero-padded to three digits counting from 1, so i 4 gives "005". This forms the name
			// of the boss texture.
			string indexString = string.Format("{0:D3}",i + 1);
			
			_item._animalName.text = Global.instanse.GetString((EString)(EString.eBoss + i));
			_item._index = i;
			
			// Indices below Global._bossKillLevel are unlocked, so a level of 3 unlocks indices 0
			// to 2. Locked items get _index -1 and no texture.
			if(Global._bossKillLevel > i){
				_item._textureUp.mainTexture = Resources.Load("Texture/Boss/" + indexString) as Texture;
				_item._textureUp.color = Color.white;
				_item._textureUp.transform.localScale = UnityEngine.Vector3.one*128;
			} else {
				_item._index = -1;
			}

		}
		
		// Runs once after every item is added, so the table lays them all out together.
		_grid.Reposition();
		
	}
	
	/// <summary>
	/// Parks both views at x 3000 and keeps their other coordinates. BtnClose puts x back to 0.
	/// </summary>
	void ActionLoad () {
		if(ViewRank._instance != null){
			ViewRank._instance.transform.localPosition = new UnityEngine.Vector3(3000,-38,0);
		}
		if(PopupResult.instanse != null){
			PopupResult.instanse.transform.localPosition = new UnityEngine.Vector3(3000,0,900);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void BtnClose () {
		
		PopupBaseDestroy(false);
		
		if(ViewRank._instance != null){
			ViewRank._instance.transform.localPosition = new UnityEngine.Vector3(0,-38,0);
		}
		
		if(PopupResult.instanse != null){
			PopupResult.instanse.transform.localPosition = new UnityEngine.Vector3(0,0,900);
		}
		
	}

}
