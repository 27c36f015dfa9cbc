using UnityEngine;

public class ItemBall : MonoBehaviour {


	/// <summary>
	/// Declaration order sets the values: itemball11 is 0 and summonP3 is 17.
	/// </summary>
	public enum EItemBall
	{
		itemball11,
		itemball12,
		itemball13,
		
		itemball21,
		itemball22,
		itemball23,
		
		itemball31,
		itemball32,
		itemball33,
		
		itemball41,
		itemball42,
		itemball43,
		
		summonN1,
		summonN2,
		summonN3,
		
		summonP1,
		summonP2,
		summonP3,
	}
	[System.NonSerialized]
	public EItemBall itemType;
	public UITexture texture;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
