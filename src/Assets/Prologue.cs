/*
 * Plays the five-cut intro sequence. Start loads every audio clip and the first cut's textures,
 * shows cut 0 and hides the next button. Each later cut's textures are loaded only when BtnNext
 * moves to that cut. _currCut is the step counter: the CutNEnd methods set it and reveal the next
 * button, and BtnNext reads it to hide the current cut, show the next one, start a camera fade and
 * play its audio. After the fifth cut the Menu scene loads, and OnDestroy unloads every texture
 * and clip field.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Prologue : MonoBehaviour {
	/// <summary>
	/// Holds which cut has finished. At 0, cut 1 is still playing, so BtnNext ignores a press until
	/// Cut1End raises the value.
	/// </summary>
	[NonSerialized]
	public int _currCut = 0;
	/// <summary>
	/// The five cut roots. Only one is active at a time, starting with index 0.
	/// </summary>
	public GameObject[] _cut;
	public GameObject _btnNext;
	public UISprite _btnText;
	public UITexture[] _cut1;
	public UITexture[] _cut2;
	public UITexture[] _cut3;
	public UITexture[] _cut4;
	public UITexture[] _cut5;
	Texture _devil;
	Texture _proBg1;
	Texture _c;
	Texture _eye;
	Texture _highlight;
	Texture _proBg2;
	Texture _s2;
	Texture _proBg3;
	Texture _proBg4;
	Texture _aniBg4;
	Texture _tt;
	Texture _d;
	Texture _t;
	Texture _block1;
	Texture _block2;
	Texture _block3;
	Texture _block4;
	Texture _block5;
	Texture _block6;
	Texture _block7;
	Texture _block8;
	Texture _block9;
	Texture _root;
	Texture _obj;
	public AudioSource _p1As;
	public AudioSource _p2As_1;
	public AudioSource _p2As_2;
	public AudioSource _p2As_3;
	public AudioSource _p3As;
	public AudioSource _p4As_1;
	public AudioSource _p4As_2;
	public AudioSource _p5As_1;
	public AudioSource _p5As_2;
	public AudioSource _p5As_3;
	AudioClip _p1;
	AudioClip _p1_1;
	AudioClip _p1_rb;
	AudioClip _p1_rb2;
	AudioClip _p1_sh;
	AudioClip _p2;
	AudioClip _p3_1;
	AudioClip _p3_2;
	AudioClip _p4;
	AudioClip _p5;
	AudioClip _tree;
	
	// Use this for initialization
	void Awake () {
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnText.spriteName = "next_j";
			_btnText.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Callback for the opening fade started in Start; plays the first narration clip once the
	/// screen has faded in.
	/// </summary>
	void OnFadeFinish1()
	{
		_p1As.audio.clip = _p1;
		_p1As.Play();
	}
	/// <summary>
	/// Fade callback for the second cut; plays _p1_rb on that cut's first audio source.
	/// </summary>
	void OnFadeFinish2()
	{
		_p2As_1.audio.clip = _p1_rb;
		_p2As_1.PlayDelayed(0.1f);
		_p2As_1.Play();
	}
	void OnFadeFinish3()
	{
		
	}
	void OnFadeFinish4()
	{
		
	}
	void OnFadeFinish5()
	{
		
	}
	/// <summary>
	/// Plays _p1_rb2 on a third source, so it can sound alongside the clips on the other cut-2
	/// sources.
	/// </summary>
	void MoveMonster()
	{
		_p2As_3.audio.clip = _p1_rb2;
		_p2As_3.Play();
	}
	
	void Start () { 
		// Resources.Load is synchronous, so _p1 is already set before this fade can finish and
		// call OnFadeFinish1.
		CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, OnFadeFinish1); 
		
		_p1 = (AudioClip)Resources.Load("Audio/p1");
		_p1_1 = (AudioClip)Resources.Load("Audio/p1_1");
		_p1_rb = (AudioClip)Resources.Load("Audio/p1_rb");
		_p1_rb2 = (AudioClip)Resources.Load("Audio/p1_rb2");
		_p1_sh = (AudioClip)Resources.Load("Audio/p1_sh");
		_p2 = (AudioClip)Resources.Load("Audio/p2");
		_p3_1 = (AudioClip)Resources.Load("Audio/p3_1");
		_p3_2 = (AudioClip)Resources.Load("Audio/p3_2");
		_p4 = (AudioClip)Resources.Load("Audio/p4");
		_p5 = (AudioClip)Resources.Load("Audio/p5");
		_tree = (AudioClip)Resources.Load("Audio/tree");
		
		_devil = (Texture)Resources.Load("Texture/Prologue/devil1");
		_proBg1 = (Texture)Resources.Load("Texture/Prologue/proBg1");
		_c = (Texture)Resources.Load("Texture/Prologue/c");
		
		// Each texture slot has its material cleared before its mainTexture is set, here and in
		// every later cut.
		_cut1[0].material = null;
		_cut1[1].material = null;
		_cut1[2].material = null;

		_cut1[0].mainTexture = _devil;
		_cut1[1].mainTexture = _proBg1;
		_cut1[2].mainTexture = _c;	
		
		_eye = (Texture)Resources.Load("Texture/Prologue/eye");
		
		// Slots 3 to 6 all show the same eye texture, so _cut1 needs at least seven entries.
		for(int i = 3; i < 7; ++i) 
		{
			_cut1[i].material = null;
			_cut1[i].mainTexture = _eye;	
		}
		
		// The next button stays hidden until Cut1End shows it.
		_btnNext.SetActiveRecursively(false);
		_btnText.gameObject.SetActive(false);

		// Only cut 0 starts active; _cut needs five entries.
		for(int i = 0; i < 5; ++i)
		{
			if(i == 0)
			{
				_cut[i].SetActiveRecursively(true);
			}
			else
			{
				_cut[i].SetActiveRecursively(false);
			}
			
		}
	}
	
	/// <summary>
	/// Unloads every texture and clip field, including those that only later cuts load.
	/// </summary>
	void OnDestroy()
	{
		Resources.UnloadAsset(_devil); Resources.UnloadAsset(_proBg1); Resources.UnloadAsset(_c); 
		Resources.UnloadAsset(_eye); Resources.UnloadAsset(_highlight); Resources.UnloadAsset(_proBg2); 
		Resources.UnloadAsset(_s2); Resources.UnloadAsset(_proBg3); Resources.UnloadAsset(_proBg4); 
		Resources.UnloadAsset(_aniBg4); Resources.UnloadAsset(_tt); Resources.UnloadAsset(_d); 
		Resources.UnloadAsset(_t); Resources.UnloadAsset(_block1); Resources.UnloadAsset(_block2); 
		Resources.UnloadAsset(_block3); Resources.UnloadAsset(_block4); Resources.UnloadAsset(_block5); 
		Resources.UnloadAsset(_block6); Resources.UnloadAsset(_block7); Resources.UnloadAsset(_block8); 
		Resources.UnloadAsset(_block9); Resources.UnloadAsset(_root); Resources.UnloadAsset(_obj); 
		Resources.UnloadAsset(_p1); Resources.UnloadAsset(_p1_1); Resources.UnloadAsset(_p1_rb); 
		Resources.UnloadAsset(_p1_rb2); Resources.UnloadAsset(_p1_sh); Resources.UnloadAsset(_p2); Resources.UnloadAsset(_p3_1);
		Resources.UnloadAsset(_p3_2); Resources.UnloadAsset(_p4); Resources.UnloadAsset(_p5); Resources.UnloadAsset(_tree);
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// Advances one cut per press, using _currCut as set by the CutNEnd methods. Each branch hides
	/// the current cut and the next button, activates the following cut, starts a fade with that
	/// cut's callback, loads the new cut's textures and starts its sound. A press while _currCut is
	/// 0 does nothing, and at 5 it loads the Menu scene.
	/// </summary>
	void BtnNext()
	{
		if(_currCut == 1)
		{
			_cut[0].SetActiveRecursively(false);
			_btnNext.SetActiveRecursively(false);
			_btnText.gameObject.SetActive(false);
			_cut[1].SetActiveRecursively(true);
			
			CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, OnFadeFinish2);
			
			_p2As_2.audio.clip = _p1_sh;
			_p2As_2.Play();
			
			// _devil, loaded in Start, is reused in slot 1 of this cut.
			_highlight = (Texture)Resources.Load("Texture/Prologue/highlight");
			_proBg2 = (Texture)Resources.Load("Texture/Prologue/proBg2");
			_s2 = (Texture)Resources.Load("Texture/Prologue/s2");
			
			_cut2[0].material = null;
			_cut2[1].material = null;
			_cut2[2].material = null;
			_cut2[3].material = null;

			_cut2[0].mainTexture = _highlight;
			_cut2[1].mainTexture = _devil;
			_cut2[2].mainTexture = _proBg2;
			_cut2[3].mainTexture = _s2;
		}
		else if(_currCut == 2)
		{
			_cut[1].SetActiveRecursively(false);
			_btnNext.SetActiveRecursively(false);
			_btnText.gameObject.SetActive(false);
			_cut[2].SetActiveRecursively(true);
			CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, OnFadeFinish3);
			
			_highlight = (Texture)Resources.Load("Texture/Prologue/highlight");
			_proBg3 = (Texture)Resources.Load("Texture/Prologue/proBg3");
			
			_cut3[0].material = null;
			_cut3[1].material = null;

			_cut3[0].mainTexture = _highlight;
			_cut3[1].mainTexture = _proBg3;
			
			_p3As.audio.clip = _p2;
			_p3As.Play();
		}
		else if(_currCut == 3)
		{
			_cut[2].SetActiveRecursively(false);
			_btnNext.SetActiveRecursively(false);
			_btnText.gameObject.SetActive(false);
			_cut[3].SetActiveRecursively(true);
			// Only this transition fades from white rather than black.
			CameraFade.StartAlphaFade(Color.white, true, 1f, 0f, OnFadeFinish4);
			
			_proBg4 = (Texture)Resources.Load("Texture/Prologue/proBg4");
			
			_cut4[0].material = null;
			_cut4[1].material = null;

			// Reuses _highlight, which the cut-3 branch loaded.
			_cut4[0].mainTexture = _highlight;
			_cut4[1].mainTexture = _proBg4;
			
			_p4As_1.audio.clip = _p3_1;
			_p4As_1.Play();
			_p4As_2.audio.clip = _p3_2;
			_p4As_2.PlayDelayed(0.2f);
			_p4As_2.Play();
			// Sets _currCut to 4 here, so the next press runs the cut-5 branch whether or not
			// Cut4End has run.
			_currCut = 4;
		}
		else if(_currCut == 4)
		{
			_cut[3].SetActiveRecursively(false);
			_btnNext.SetActiveRecursively(false);
			_btnText.gameObject.SetActive(false);
			_cut[4].SetActiveRecursively(true);
			CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, OnFadeFinish5);
			
			_aniBg4 = (Texture)Resources.Load("Texture/Prologue/aniBg4");
			_tt = (Texture)Resources.Load("Texture/Prologue/tt");
			_d = (Texture)Resources.Load("Texture/Prologue/d");
			_t = (Texture)Resources.Load("Texture/Prologue/t");
			_block1 = (Texture)Resources.Load("Texture/Prologue/block1");
			_block2 = (Texture)Resources.Load("Texture/Prologue/block2");
			_block3 = (Texture)Resources.Load("Texture/Prologue/block3");
			_block4 = (Texture)Resources.Load("Texture/Prologue/block4");
			_block5 = (Texture)Resources.Load("Texture/Prologue/block5");
			_block6 = (Texture)Resources.Load("Texture/Prologue/block6");
			_block7 = (Texture)Resources.Load("Texture/Prologue/block7");
			_block8 = (Texture)Resources.Load("Texture/Prologue/block8");
			_block9 = (Texture)Resources.Load("Texture/Prologue/block9");
			_root = (Texture)Resources.Load("Texture/Prologue/root");
			_obj = (Texture)Resources.Load("Texture/Prologue/obj1");
			
			// _cut5 needs 24 entries; several block textures repeat, for example _block1 fills
			// slots 4, 12, 13 and 20.
			_cut5[0].material = null;
			_cut5[1].material = null;
			_cut5[2].material = null;
			_cut5[3].material = null;
			_cut5[4].material = null;
			_cut5[5].material = null;
			_cut5[6].material = null;
			_cut5[7].material = null;
			_cut5[8].material = null;
			_cut5[9].material = null;
			_cut5[10].material = null;
			_cut5[11].material = null;
			_cut5[12].material = null;
			_cut5[13].material = null;
			_cut5[14].material = null;
			_cut5[15].material = null;
			_cut5[16].material = null;
			_cut5[17].material = null;
			_cut5[18].material = null;
			_cut5[19].material = null;
			_cut5[20].material = null;
			_cut5[21].material = null;
			_cut5[22].material = null;
			_cut5[23].material = null;
			
			_cut5[0].mainTexture = _aniBg4;
			_cut5[1].mainTexture = _tt;
			_cut5[2].mainTexture = _d;
			_cut5[3].mainTexture = _t;
			_cut5[4].mainTexture = _block1;
			_cut5[5].mainTexture = _block2;
			_cut5[6].mainTexture = _block3;
			_cut5[7].mainTexture = _block4;
			_cut5[8].mainTexture = _block5;
			_cut5[9].mainTexture = _block6;
			_cut5[10].mainTexture = _block7;
			_cut5[11].mainTexture = _block8;
			_cut5[12].mainTexture = _block1;
			_cut5[13].mainTexture = _block1;
			_cut5[14].mainTexture = _block8;
			_cut5[15].mainTexture = _block4;
			_cut5[16].mainTexture = _block5;
			_cut5[17].mainTexture = _block6;
			_cut5[18].mainTexture = _block2;
			_cut5[19].mainTexture = _block3;
			_cut5[20].mainTexture = _block1;
			_cut5[21].mainTexture = _block4;
			_cut5[22].mainTexture = _root;
			_cut5[23].mainTexture = _obj;
			
			_p5As_1.audio.clip = _p4;
			_p5As_1.Play();
		}
		else if(_currCut == 5)
		{
			// The final press after Cut5End leaves the prologue for the Menu scene.
			Application.LoadLevel("Menu");
		}
		
	}
	
	/// <summary>
	/// Marks cut 1 as finished: plays the follow-up clip, sets _currCut to 1 and shows the next
	/// button so BtnNext can move on.
	/// </summary>
	void Cut1End()
	{
		_p1As.audio.clip = _p1_1;
		_p1As.Play();
		_currCut = 1;
		_btnNext.SetActiveRecursively(true);
		_btnText.gameObject.SetActive(true);
	}
	void Cut2End()
	{
		_currCut = 2;
		_btnNext.SetActiveRecursively(true);
		_btnText.gameObject.SetActive(true);
	}
	void Cut3End()
	{
		_currCut = 3;
		_btnNext.SetActiveRecursively(true);
		_btnText.gameObject.SetActive(true);
	}
	void Cut4End()
	{
		_currCut = 4;
		_btnNext.SetActiveRecursively(true);
		_btnText.gameObject.SetActive(true);
	}
	/// <summary>
	/// Plays the tree sound on its own source, separate from the block sound that BlockAudio plays.
	/// </summary>
	void Cut5AniEnd()
	{
		_p5As_3.audio.clip = _tree;
		_p5As_3.PlayDelayed(0.5f);
		_p5As_3.Play();
	}
	
	void BlockAudio()
	{
		_p5As_2.audio.clip = _p5;
		_p5As_2.Play();
	}
	
	/// <summary>
	/// Sets the last step, so the next BtnNext press loads Menu.
	/// </summary>
	void Cut5End()
	{
		_currCut = 5;
		_btnNext.SetActiveRecursively(true);
		_btnText.gameObject.SetActive(true);
	}
	
	void OnFadeFinish()
	{
	}
	
	/// <summary>
	/// Starts an asynchronous load of the Game scene. This path is separate from the Menu load in
	/// BtnNext.
	/// </summary>
	void EndPrologue()
	{
		StartCoroutine(end());
	}
	
	IEnumerator end()
	{
		AsyncOperation async = null;
		
		async = Application.LoadLevelAsync("Game");
		
		// Yields one frame at a time until the scene load reports that it is done.
		while (!async.isDone) {
			yield return null;
		}
		yield return null;
	}
}
