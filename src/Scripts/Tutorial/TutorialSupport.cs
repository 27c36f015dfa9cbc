/*
 * Works like TutorialFpFree but with the eTutorialSupport message. It loads its textures, destroys
 * its own OK button, slides in the window and starts PopupSupport.instance.Tutorial() as a
 * coroutine on this object. A finger pulses at a fixed spot until the public BtnOk sets btnClick;
 * then the object is destroyed and OnDestroy unloads the textures. Awake stores the instance in
 * the static instanse.
 */
using UnityEngine;
using System.Collections;

public class TutorialSupport : MonoBehaviour
{
	public static TutorialSupport instanse = null;
	
	public UITexture _spriteFinger;
	public UITexture _spriteRabbit;
	public UISysFontLabel _textInfo;
	public TweenPosition _twWindowPosition;
	public AudioClip _audio;
	
	Texture _fingerTexture;
	Texture _fingerTexture_;
	Texture _rabbitTexture;
	Texture _okTexture;
	public UIButtonPoko _buttonOk;
	/// <summary>
	/// Takes the OK texture, since _buttonOk is removed in Start.
	/// </summary>
	public UITexture _buttonTextureOk;
	
	void Awake()
	{
		instanse = this;
	}
	
	bool callDestroy = false;
	
	void OnDestroy()
	{
		if (_fingerTexture != null)	Resources.UnloadAsset(_fingerTexture);
		if (_fingerTexture_ != null)	Resources.UnloadAsset(_fingerTexture_);
		if (_rabbitTexture != null)	Resources.UnloadAsset(_rabbitTexture);
		if (_okTexture != null)	Resources.UnloadAsset(_okTexture);
	}
	
	Vector3 offsetY = Vector3.up * 40;
	
	IEnumerator Start ()
	{
		_fingerTexture = Resources.Load("Texture/Tutorial/finger") as Texture;
		_fingerTexture_ = Resources.Load("Texture/Tutorial/finger_") as Texture;
		_rabbitTexture = Resources.Load("Texture/Tutorial/rabbit") as Texture;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_j") as Texture;
		else
			_okTexture = Resources.Load("Texture/Tutorial/btnOk_e") as Texture;
		
		_spriteRabbit.mainTexture = _rabbitTexture;
		_buttonTextureOk.mainTexture = _okTexture;
		
		// DestroyImmediate removes the button within this frame; _buttonOk must not be used
		// afterwards.
		DestroyImmediate(_buttonOk.gameObject);
		
		_twWindowPosition.gameObject.SetActiveRecursively(true);
		_twWindowPosition.Reset();	_twWindowPosition.Play(true);
		_textInfo.Text = Global.instanse.GetString(EString.eTutorialSupport);
		
		Global.AudioPlay(_audio);

		btnClick = false;
		
		float timer = 0;
		Vector3 pos00 = new Vector3(126, -270, -70);
		
		// Runs through this object's StartCoroutine, so Unity stops PopupSupport's Tutorial
		// coroutine when this object is destroyed.
		StartCoroutine(PopupSupport.instance.Tutorial());
		// Press cycle: about 1.43s at pos00, whose z is -70, with the open finger, then 0.5s 15
		// units lower pressing; game state does not pause it.
		while(btnClick == false)
		{
			if(timer < 1)
			{
				timer += Global._deltaTime * 0.7f;
				
				if(_spriteFinger.mainTexture != _fingerTexture_)
				{	_spriteFinger.mainTexture = _fingerTexture_;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = pos00;
			}
			else
			{
				timer += Global._deltaTime * 2;
				
				if(_spriteFinger.mainTexture != _fingerTexture)
				{	_spriteFinger.mainTexture = _fingerTexture;
					_spriteFinger.MakePixelPerfect();
				}
				_spriteFinger.cachedTransform.localPosition = pos00 - Vector3.up * 15;
				
				if(timer > 2)
				{
					timer = 0;
				}
			}
			
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	bool btnClick = false;
	
	public void BtnOk()
	{
		btnClick = true;
	}

	void Update ()
	{
		_spriteRabbit.cachedTransform.rotation = Quaternion.Euler(
			new Vector3(0, 0,
				Mathf.Sin(Time.time * 2.5f) * 5
			)
		);
	}
}
