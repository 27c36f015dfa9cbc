/*
 * Shows one boss's name and attack description, picked by _index, which the opener sets before
 * Start. The background texture loaded in Start is unloaded in OnDestroy.
 */
using UnityEngine;

public class PopupMonsterDetail : PopupBase 
{
	public UISysFontLabel _description;
	public UITexture _texture;
	public UITexture _textureBg;
	public UILabel _title;
	public UILabel _animalName;
	[System.NonSerialized]
	public int _index = 0;
	
	private Texture _bg;
	
	void OnDestroy () {
		Resources.UnloadAsset(_bg);
	}
	
	// Use this for initialization
	void Start () {
		_bg = Resources.Load("Texture/Public/monsterBg") as Texture;
		_textureBg.mainTexture = _bg;
		if(Global.systemLanguage == SystemLanguage.Japanese){
			_title.font = Global.instanse._titleFont_j;
			_title.text = "モンスター";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-20,236,-2);
			_animalName.font = Global.instanse._shadowFont_j;
		}
		// Boss names are consecutive EString values from eBoss, so _index 2 reads eBoss + 2.
		_animalName.text = Global.instanse.GetString((EString)(EString.eBoss + _index));

		BossData _bossData = Global.instanse._bossData[_index];
		// Stone is checked first, so a boss with both stone and ice attacks shows only the stone
		// text. "[0]" becomes the damage ratio as a truncated percentage, so 0.5 shows 50. "[1]"
		// gets the attack value.
		if(_bossData._attackStone>0){
			string tempText = Global.instanse.GetString(EString.eEnemyInfo_Stone);
			tempText = tempText.Replace("[0]",((int)(_bossData._attackByDamageRatio*100)).ToString());
			tempText = tempText.Replace("[1]",_bossData._attackStone.ToString());
			_description.Text = tempText;
		}
		else if(_bossData._attackIce>0){
			string tempText = Global.instanse.GetString(EString.eEnemyInfo_Ice);
			tempText = tempText.Replace("[0]",((int)(_bossData._attackByDamageRatio*100)).ToString());
			tempText = tempText.Replace("[1]",_bossData._attackIce.ToString());
			_description.Text = tempText;
		}
		else{
			string tempText = Global.instanse.GetString(EString.eEnemyInfo_Normal);
			tempText = tempText.Replace("[0]",((int)(_bossData._attackByDamageRatio*100)).ToString());
			_description.Text = tempText;
		}
		PopupBaseStart(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void BtnClose () {
		PopupBaseDestroy(false);
	}
}
