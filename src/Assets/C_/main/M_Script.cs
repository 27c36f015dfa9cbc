using UnityEngine;

public class M_Script : MonoBehaviour
{

	void Awake ()
	{
		// This runs in Awake, so the menu UI exists before any Start runs.
		GameObject _object = Resources.Load ("Prefab/MenuUIRoot") as GameObject;
		NGUITools.AddChild (this.gameObject, _object);
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
