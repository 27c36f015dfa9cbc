using UnityEngine;

public class PrologueUIManager : MonoBehaviour {
	void Awake()
	{
		// Fades in from black over one second as soon as the object wakes.
		CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, OnFadeFinish);
	}
	void OnFadeFinish(){}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{

	}
}
