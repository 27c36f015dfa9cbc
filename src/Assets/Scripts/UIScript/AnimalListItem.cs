using UnityEngine;
using System.Collections;

// One animal (or monster) of the animal lists (PopupAnimalList, PopupUpgradeShopN): shows its picture after
// _waitFrame frames, unless the list gave it one, and opens its detail when clicked.
public class AnimalListItem : MonoBehaviour
{
	public UILabel _animalName;
	public UITexture _animalTexture;
	public UISprite _bg;
	public GameObject _gem;
	public UITexture _gift;
	public UILabel _upgrade;
	public UISprite _used;

	[System.NonSerialized]
	public int _index;
	[System.NonSerialized]
	public bool _monster = false;
	[System.NonSerialized]
	public float _waitFrame;

	IEnumerator Start()
	{
		for(float i = 0; i < _waitFrame; i++)
			yield return null;

		if(_animalTexture.mainTexture != null || GetComponent<AnimalMotion>() != null)
			yield break;

		_animalTexture.material = null;
		if(_monster)
		{
			int index = Global.instanse._monsterData[_index]._index;
			if(index == -1)
				_animalTexture.mainTexture = Resources.Load("Texture/Boss/m" + string.Format("{0:D3}", _index + 1)) as Texture;
			else
				_animalTexture.mainTexture = Resources.Load("Texture/Boss/" + string.Format("{0:D3}", index + 1)) as Texture;
		}
		else
		{
			AnimalInfo info = Global.instanse._animalLevelData[_index];
			_animalTexture.mainTexture = Global.instanse.GetAnimalTexture(info._type, info._upgrade);
		}
		_animalTexture.MakePixelPerfect();
		_animalTexture.cachedTransform.localScale *= 0.6f;
	}

	void OnClick()
	{
		if(PopupAnimalDetail._instance != null)
			return;
		PopupAnimalDetail._selectIndex = _index;
		PopupAnimalDetail._isMonster = _monster;
		TopUIManager.instance.OpenAnimalDetailWindow();
	}
}
