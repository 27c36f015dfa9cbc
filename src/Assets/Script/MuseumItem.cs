/*
 * Shows one storybook page as a card in the museum view and runs its mission flow. Start picks the
 * card's state from the global storybook counters. Update waits until the card has stayed near
 * world x = 0 for 0.2 seconds, then StartLoadTexture downloads the background, piece and shadow
 * images and calls StateReflesh, which adds the overlay for the current state. Button handlers
 * send server commands through CommandManager; their delegate coroutines update Global counters
 * and _state, call StateReflesh and PopupMuseum._instance.FleshState, and the mission-success path
 * ends by loading the newly earned piece through AddTexture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MuseumItem : MonoBehaviour
{
	
	/// <summary>
	/// Resized in StartLoadTexture to the background texture's size times the same 1.4285 factor
	/// applied to the image.
	/// </summary>
	public BoxCollider _boxCollider;

	public UILabel _cost;

	public UISprite _textStart;

	/// <summary>
	/// One label reused per state: "LOADING..." in AddTexture, the required level when locked,
	/// "TICKET" when stopped and "MISSION FAIL" when failed; StateReflesh hides it in the other
	/// states.
	/// </summary>
	public UILabel _loading;
	public UISysFontLabel _title;
	public GameObject _titleBg;
	
	/// <summary>
	/// Template image: the background texture goes into it, and every piece, shadow and overlay is
	/// a clone of its GameObject placed under the same parent.
	/// </summary>
	public UITexture _image;
	
	[System.NonSerialized]
	public string text;
	
	[System.NonSerialized]
	public bool titleImage;

	[System.NonSerialized]
	public XML_Page _page;
	
	/// <summary>
	/// Zero-based page number compared with Global._storyBookPage; image file names use _index + 1.
	/// </summary>
	[System.NonSerialized]
	public int _index;
	
	/// <summary>
	/// False while images load, true once StartLoadTexture finishes, or straight away for
	/// eComingSoon.
	/// </summary>
	[System.NonSerialized]
	public bool _endLoad;
	
	public UIButtonPoko _button;
	
	/// <summary>
	/// Set by PopupAllMissionSuccess when the all-mission popup's OK is pressed; the completion
	/// coroutines poll it once per frame.
	/// </summary>
	private bool _allMissionSuccess;
	
	public enum StoryBookState
	{
		eClear,
		eStop,
		ePlay,
		eFail,
		eWaitLock,
		eComingSoon,
	}

	/// <summary>
	/// Either preset to eComingSoon or decided in Start, then changed by the command delegates;
	/// StateReflesh turns it into visible overlays.
	/// </summary>
	public StoryBookState _state;
	/// <summary>
	/// Ensures Update starts StartLoadTexture only once.
	/// </summary>
	private bool startLoad;
	/// <summary>
	/// Every downloaded texture, kept so OnDestroy can destroy them.
	/// </summary>
	private List<Texture2D> textureWWW = new List<Texture2D>();
	
	/// <summary>
	/// Shown textures in the order they were added; after loading, index 0 is _image itself. Fail
	/// dims all of them, continue turns them white, and CommandDelegate_Fail trims the list down to
	/// index 0.
	/// </summary>
	private List<UITexture> _spriteList = new List<UITexture>();
	
	/// <summary>
	/// Overlay objects for eWaitLock, eStop and eFail; null when absent, so StateReflesh can create
	/// each one once and destroy those that no longer match the state.
	/// </summary>
	private GameObject spriteWait;
	private GameObject spriteStop;
	private GameObject spriteFail;
	
	GameObject textFail_Info;
	
	GameObject btnRetryContinue;
	GameObject btnRetryClose;
	
	GameObject textSuccess_Info;

	/// <summary>
	/// Expiry time worked out before a start or continue command; it is copied into
	/// Global._storyBookTime only when the server reply has result 1.
	/// </summary>
	int _endTime;
	
	/// <summary>
	/// Seconds the card must stay centered before loading. It counts down only while centered and
	/// is never reset, so centered time adds up across several passes.
	/// </summary>
	private float loadTimer = 0.2f;

	/// <summary>
	/// Dim tint for the locked or stopped background and for failed pieces.
	/// </summary>
	static Color _disableColor = new Color(0.3f, 0.3f, 0.3f);
	/// <summary>
	/// Picks the state. For the current page, the level gate comes first, then piece 0 gives eStop,
	/// then a finished page gives ePlay, then expired time gives eFail. For example, 3 of 5 pieces
	/// with LeftTime &lt;= 0 gives eFail, while 5 of 5 gives ePlay even after expiry. Earlier pages
	/// are eClear and later pages are eWaitLock.
	/// </summary>
	void Start()
	{
		// Preset cards skip everything. Update also returns early for them, so no images ever
		// load.
		if(_state == StoryBookState.eComingSoon){
			_endLoad = true;
			return;
		}

		if(Global._storyBookPage == _index)
		{
			if(Global._level < _page._level)
			{
				_state = StoryBookState.eWaitLock;
			}
			else if(Global._storyBookPiece == 0)
			{
				_state = StoryBookState.eStop;
			}
			else if(Global._storyBookPiece >= _page._piece.Length)
			{
				_state = StoryBookState.ePlay;
			}
			else if(Global.LeftTime(Global._storyBookTime) <= 0 && Global._storyBookPiece > 0)
			{
				_state = StoryBookState.eFail;
			}
			else
			{
				_state = StoryBookState.ePlay;
			}
		}
		else if(Global._storyBookPage > _index)
		{
			_state = StoryBookState.eClear;
		}
		else
		{
			_state = StoryBookState.eWaitLock;
		}

		// Hidden until StateReflesh shows it for eStop; _endLoad stays false until loading ends.
		_button.gameObject.SetActiveRecursively(false);
		
		_endLoad = false;
	}
	
	/// <summary>
	/// Called after a mission succeeds, when Global._storyBookPiece has already been incremented;
	/// it shows the loading label, then downloads the new piece image.
	/// </summary>
	public void AddTexture()
	{
		_loading.gameObject.active = true;
		_loading.cachedTransform.localPosition = new Vector3(0.0f, 1.0f, -30.0f);
		_loading.color = Color.white;
		_loading.text = "LOADING...";
		StartCoroutine(CoAddTexture());
	}
	
	IEnumerator CoAddTexture()
	{
		// The counter is already advanced, so the newly earned image is counter - 1. Example:
		// _index 0 and the counter moving to 2 give pieceIndex 1 and the file "sb101.png".
		int pieceIndex = (Global._storyBookPiece - 1);
		
		// The host is cdnAddress unless the koreaTest flag picks testDataServer; D2 pads the piece
		// number to two digits.
		string path = Global.cdnAddress + "sb" + (_index + 1) + string.Format("{0:D2}", pieceIndex); if(Global.instanse.koreaTest) path = Global.testDataServer + "sb" + (_index + 1) + string.Format("{0:D2}", pieceIndex);
		path += ".png";
		Debug.Log("MuseumItem path : " + path);
		
		{
			// Runs the loader by hand and forwards each yielded value so this coroutine waits. The
			// loader's last Current is used as the texture, and a null there skips the piece.
			IEnumerator e = DataManager.WWW_LoadImage(path);
			while(e.MoveNext()) yield return e.Current;

			if(e.Current != null)
			{
				Texture2D text = (Texture2D)e.Current;
				text.wrapMode = TextureWrapMode.Clamp;
				textureWWW.Add(text);

				// Clones _image and places the clone at the piece's coordinates from the page
				// data.
				GameObject obj = Instantiate(_image.gameObject) as GameObject;
				obj.transform.parent = _image.cachedTransform.parent;
				obj.transform.localPosition = new Vector3(_page._piece[pieceIndex]._posX, _page._piece[pieceIndex]._posY, _page._piece[pieceIndex]._posZ);
				
				UITexture uiText = obj.GetComponent<UITexture>();
				uiText.material = null;
				uiText.mainTexture = text;
				uiText.MakePixelPerfect();
				// Applied after MakePixelPerfect, the same factor used for the background, so
				// pieces keep their placement relative to it.
				uiText.cachedTransform.localScale *= 1.4285f;
				
				// Starts transparent and fades to white while TweenPosition drops it 30 units from
				// above into place.
				uiText.color = Color.clear;
				
				TweenColor tColor = obj.GetComponent<TweenColor>();
				tColor.to = Color.white;
				tColor.Play(true);
				
				TweenPosition tPos = obj.GetComponent<TweenPosition>();
				tPos.to = obj.transform.localPosition;
				tPos.from = tPos.to + (Vector3.up * 30);
				tPos.Play(true);
				
				_spriteList.Add(uiText);
			}
		}

		// Clamping keeps the index inside the page array; a counter past the last page uses the
		// last page. The completion test uses this page, while positions come from _page.
		XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
		//완성이면 그림자 추가
		if(Global._storyBookPiece >= page._piece.Length)
		{
			// The shadow image number is pieceIndex + 1, which equals the piece count; for
			// example, 5 pieces give "05". It is placed at the page's _shodow coordinates.
			string path2 = Global.cdnAddress + "sb" + (_index + 1) + string.Format("{0:D2}", (pieceIndex+1)); if(Global.instanse.koreaTest) path2 = Global.testDataServer + "sb" + (_index + 1) + string.Format("{0:D2}", (pieceIndex+1));
			path2 += ".png";
			
			IEnumerator e = DataManager.WWW_LoadImage(path2);
			while(e.MoveNext()) yield return e.Current;
			
			if(e.Current != null)
			{
				Texture2D text = (Texture2D)e.Current;
				text.wrapMode = TextureWrapMode.Clamp;
				textureWWW.Add(text);
				
				GameObject obj = Instantiate(_image.gameObject) as GameObject;
				obj.transform.parent = _image.cachedTransform.parent;
				obj.transform.localPosition = new Vector3(_page._shodowX, _page._shodowY, _page._shodowZ);
				
				UITexture uiText = obj.GetComponent<UITexture>();
				uiText.material = null;
				uiText.mainTexture = text;
				uiText.MakePixelPerfect();
				uiText.cachedTransform.localScale *= 1.4285f;
				
				uiText.color = Color.clear;
				
				TweenColor tColor = obj.GetComponent<TweenColor>();
				tColor.to = Color.white;
				tColor.Play(true);
				
				_spriteList.Add(uiText);
			}
		}
		
		{
			_loading.gameObject.active = false;
		}
		
		// On completion, after 1 second it opens the all-mission popup, removes its close button
		// so only OK ends it, plays the fanfare, spawns a particle and polls _allMissionSuccess
		// before opening the road-present popup. Otherwise it re-enables the museum's skip button.
		if(Global._storyBookPiece >= page._piece.Length){
			yield return new WaitForSeconds(1.0f);
			_allMissionSuccess = false;
			PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_AllMissionSuccess), BoxType.eImageText_OK, "Happy", false);
			// The popup calls functionYes by name on receiveObj, so OK runs PopupAllMissionSuccess
			// on this object.
			_popup.receiveObj = base.gameObject;
			_popup.functionYes = "PopupAllMissionSuccess";
			_popup._audioSkip = true;
			Destroy(_popup._btnClose.gameObject);
			AudioClip fanfare_S = (AudioClip)Resources.Load("Audio/fanfare_L");
			Global.AudioPlay(fanfare_S);
			yield return null;

			GameObject obj = (GameObject)Resources.Load("Prefab/Particle");
			GameObject particle = (GameObject)Instantiate(obj);
			// Placed at z 0.3 below the popup's z; it is destroyed once the flag is set.
			particle.transform.position = new Vector3(0, 2.5f, _popup.transform.position.z - 0.3f);
			
			while(true){
				if(_allMissionSuccess){
					break;
				}
				yield return null;
			}
			Destroy(particle);
			yield return new WaitForSeconds(1.0f);

			TopUIManager.instance.OpenPopupRoadPresent();
		}else{
			PopupMuseum._instance._skipButton.collider.enabled = true;
			PopupMuseum._instance._skipButton.color = Color.white;
		}
		yield return null;
	}
	
	/// <summary>
	/// Runs the same completion sequence as the end of CoAddTexture without loading any images;
	/// SuccessAllMission starts it.
	/// </summary>
	IEnumerator CoSuccessAllMission(){
		_allMissionSuccess = false;
		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_AllMissionSuccess), BoxType.eImageText_OK, "Happy", false);
		_popup.receiveObj = base.gameObject;
		_popup.functionYes = "PopupAllMissionSuccess";
		_popup._audioSkip = true;
		Destroy(_popup._btnClose.gameObject);
		AudioClip fanfare_S = (AudioClip)Resources.Load("Audio/fanfare_L");
		Global.AudioPlay(fanfare_S);
		yield return null;

		GameObject obj = (GameObject)Resources.Load("Prefab/Particle");
		GameObject particle = (GameObject)Instantiate(obj);
		particle.transform.position = new Vector3(0, 2.5f, _popup.transform.position.z - 0.3f);
		
		while(true){
			if(_allMissionSuccess){
				break;
			}
			yield return null;
		}
		Destroy(particle);
		yield return new WaitForSeconds(1.0f);

		TopUIManager.instance.OpenPopupRoadPresent();
		yield return null;
	}

	public void SuccessAllMission(){
		StartCoroutine(CoSuccessAllMission());
	}

	void PopupAllMissionSuccess(){
		_allMissionSuccess = true;
	}
	
	/// <summary>
	/// Loads the whole card. Image 0 is the background, 1 up to the count are pieces, and one extra
	/// file at the piece count is the shadow. There is a 0.2 second pause after each download.
	/// </summary>
	IEnumerator StartLoadTexture()
	{
		_endLoad = false;
		
		string imagePath = "sb100";
		
		// Number of images to show: all for eClear, the global piece counter for ePlay or eFail,
		// and 0 otherwise, so only the background. Example: ePlay with counter 3 shows images 0 to
		// 2; image 3 is downloaded and kept in textureWWW, then the loop stops.
		int pieceCount = 0;
		if(_state == StoryBookState.eClear)
		{
			pieceCount = _page._piece.Length;
		}
		else if(_state == StoryBookState.ePlay || _state == StoryBookState.eFail)
		{
			pieceCount = Global._storyBookPiece;
		}
		
		_image.material = null;
		
		// Picks the title by current language and falls back to _name.
		if(Global.currLang == CurrLang.eJapan) _title.Text = _page._nameL;
		else if(Global.currLang == CurrLang.eTaiwan) _title.Text = _page._nameTa;
		else if(Global.currLang == CurrLang.eThailand) _title.Text = _page._nameTh;
		else if(Global.currLang == CurrLang.eIndonesian) _title.Text = _page._nameIn;
		else _title.Text = _page._name;
		
		// eClear adds one index so the loop also fetches the shadow; 5 pieces mean images 00 to
		// 05.
		int pieceCountMax = _page._piece.Length;
		if(_state == StoryBookState.eClear)
		{
			pieceCountMax += 1;
		}
		
		for(int i=0; i<pieceCountMax; ++i)
		{
			string path = Global.cdnAddress + "sb" + (_index + 1) + string.Format("{0:D2}", i); if(Global.instanse.koreaTest) path = Global.testDataServer + "sb" + (_index + 1) + string.Format("{0:D2}", i);
			path += ".png";
			
			IEnumerator e = DataManager.WWW_LoadImage(path);
			while(e.MoveNext()) yield return e.Current;

			if(e.Current != null)
			{
				Texture2D text = (Texture2D)e.Current;
				text.wrapMode = TextureWrapMode.Clamp;
				textureWWW.Add(text);
				
				// The background goes into _image, and the collider is sized to the scaled
				// texture. The image starts black and tweens to the tween's set colour, or to
				// _disableColor for eStop and eWaitLock.
				if(i == 0)
				{
					_image.mainTexture = (Texture)text;
					_image.MakePixelPerfect();
					_image.cachedTransform.localScale *= 1.4285f;
					_boxCollider.size = new Vector3(_image.mainTexture.width * 1.4285f, _image.mainTexture.height * 1.4285f, 1.0f);
					
					_image.color = Color.black;
					
					TweenColor tColor = _image.gameObject.GetComponent<TweenColor>();
					
					if(_state == StoryBookState.eStop || _state == StoryBookState.eWaitLock)
					{
						tColor.to = _disableColor;
					}
					tColor.Play(true);
					
					_spriteList.Add(_image);
				}
				else if(i < pieceCount || _state == StoryBookState.eClear)
				{
					GameObject obj = Instantiate(_image.gameObject) as GameObject;
					obj.transform.parent = _image.cachedTransform.parent;
					// For eClear the last index is the shadow, which gets no drop tween.
					if(_state == StoryBookState.eClear && i == (pieceCountMax - 1))
					{
						obj.transform.localPosition = new Vector3(_page._shodowX, _page._shodowY, _page._shodowZ);
					}
					else
					{
						obj.transform.localPosition = new Vector3(_page._piece[i]._posX, _page._piece[i]._posY, _page._piece[i]._posZ);
						
						TweenPosition tPos = obj.GetComponent<TweenPosition>();
						tPos.to = obj.transform.localPosition;
						tPos.from = tPos.to + (Vector3.up * 30);
						tPos.Play(true);
					}
					
					UITexture uiText = obj.GetComponent<UITexture>();
					uiText.material = null;
					uiText.mainTexture = text;
					uiText.MakePixelPerfect();
					uiText.color = Color.clear;
					uiText.cachedTransform.localScale *= 1.4285f;
					
					TweenColor tColor = obj.GetComponent<TweenColor>();
					tColor.to = Color.white;
					tColor.Play(true);
					
					_spriteList.Add(uiText);
				}
				else
				{
					break;
				}
			}
			
			// Also runs after a failed download, which just moves on to the next index.
			yield return new WaitForSeconds(0.2f);
		}
		
		// When the global counter has reached this page's piece count, the image numbered
		// _page._piece.Length is added at the shadow position.
		if(Global._storyBookPiece >= _page._piece.Length)
		{
			string path = Global.cdnAddress + "sb" + (_index + 1) + string.Format("{0:D2}", _page._piece.Length); if(Global.instanse.koreaTest) path = Global.testDataServer + "sb" + (_index + 1) + string.Format("{0:D2}", _page._piece.Length);
			path += ".png";
			
			IEnumerator e = DataManager.WWW_LoadImage(path);
			while(e.MoveNext()) yield return e.Current;
			
			if(e.Current != null)
			{
				Texture2D text = (Texture2D)e.Current;
				text.wrapMode = TextureWrapMode.Clamp;
				textureWWW.Add(text);
				
				GameObject obj = Instantiate(_image.gameObject) as GameObject;
				obj.transform.parent = _image.cachedTransform.parent;
				obj.transform.localPosition = new Vector3(_page._shodowX, _page._shodowY, _page._shodowZ);
				
				UITexture uiText = obj.GetComponent<UITexture>();
				uiText.material = null;
				uiText.mainTexture = text;
				uiText.MakePixelPerfect();
				uiText.color = Color.clear;
				uiText.cachedTransform.localScale *= 1.4285f;
				
				TweenColor tColor = obj.GetComponent<TweenColor>();
				tColor.to = Color.white;
				tColor.Play(true);
				
				_spriteList.Add(uiText);
			}
		}
		
		// Overlays are added only after all images exist, because the eFail branch dims everything
		// in _spriteList.
		StateReflesh();
		
		_endLoad = true;
	}
	
	/// <summary>
	/// Makes the visuals match _state. Each overlay is created only while its field is null,
	/// overlays for other states are destroyed, the buy button is shown only for eStop, and _image
	/// turns white when a stop or fail overlay is removed.
	/// </summary>
	public void StateReflesh()
	{
		if(_state == StoryBookState.eWaitLock)
		{
			if(spriteWait == null)
			{
				spriteWait = Instantiate(_image.gameObject) as GameObject;
				spriteWait.transform.parent = _image.cachedTransform.parent;
				spriteWait.transform.localPosition = new Vector3(0, 0, -10);
				
				UITexture sprite = spriteWait.GetComponent<UITexture>();
				sprite.color = Color.white;
				sprite.material = null;
				sprite.mainTexture = (Texture2D)Resources.Load("Texture/sbComingSoon");
				sprite.MakePixelPerfect();
				
				_loading.text = "LV." + _page._level;
				_loading.color = new Color(0.4509804f, 0.28235295f, 0.11372549f);
				Vector3 vv = _loading.cachedTransform.localPosition;
				vv.y = -2.0f;
				_loading.cachedTransform.localPosition = vv;
			}
		}
		else if(_state == StoryBookState.eStop)
		{
			if(spriteStop == null)
			{
				spriteStop = Instantiate(_image.gameObject) as GameObject;
				spriteStop.transform.parent = _image.cachedTransform.parent;
				spriteStop.transform.localPosition = new Vector3(0, 10, -10);
				
				UITexture sprite = spriteStop.GetComponent<UITexture>();
				sprite.color = Color.white;
				sprite.material = null;
				sprite.mainTexture = (Texture2D)Resources.Load("Texture/sbTicket");
				sprite.MakePixelPerfect();
				
				_loading.text = "TICKET";
				_loading.color = new Color(0.4509804f, 0.28235295f, 0.11372549f);
				Vector3 vv = _loading.cachedTransform.localPosition;
				vv.y = -30.39482f;
				vv.x = 74.59565f;
				_loading.cachedTransform.localPosition = vv;
				
				_loading.cachedTransform.localScale = Vector3.one * 24.417810f;
				
				// Info text cloned from _title under this card; CommandDelegate_Start destroys it
				// once the page is bought.
				textSuccess_Info = Instantiate(_title.gameObject) as GameObject;
				textSuccess_Info.transform.parent = this.transform;
				textSuccess_Info.transform.localPosition = new Vector3(0.0f, -152.0f, -32.0f);
				textSuccess_Info.GetComponent<UISysFontLabel>().FontSize = 22;
				textSuccess_Info.GetComponent<UISysFontLabel>().Text = Global.instanse.GetString(EString.eSBInfoOpen);
			}
		}
		else if(_state == StoryBookState.eFail)
		{
			if(spriteFail == null)
			{
				spriteFail = Instantiate(_image.gameObject) as GameObject;
				spriteFail.transform.parent = _image.cachedTransform.parent;
				spriteFail.transform.localPosition = new Vector3(0, 48, -10);
				
				UITexture sprite0 = spriteFail.GetComponent<UITexture>();
				sprite0.color = Color.white;
				sprite0.material = null;
				sprite0.mainTexture = (Texture2D)Resources.Load("Help/fail");
				sprite0.MakePixelPerfect();
				
				_loading.font = Global.instanse._effectFont;
				_loading.text = "MISSION FAIL";
				_loading.color = Color.white;
				Vector3 vv = _loading.cachedTransform.localPosition;
				vv.y = 210.0f;
				vv.x = 0.0f;
				_loading.cachedTransform.localPosition = vv;
				
				_loading.cachedTransform.localScale = Vector3.one * 80.0f;
			}

			// The fail text and both retry buttons are built on each call while in eFail;
			// CommandDelegate_Continue and CommandDelegate_Fail destroy them.
			foreach(UITexture sp in _spriteList)
			{
				sp.color = _disableColor;
			}

			textFail_Info = Instantiate(_title.gameObject) as GameObject;
			textFail_Info.transform.parent = this.transform;
			textFail_Info.transform.localPosition = new Vector3(0.0f, -98.0f, -32.0f);
			textFail_Info.GetComponent<UISysFontLabel>().Text = Global.instanse.GetString(EString.eSBInfoFail);

			// Both buttons are clones of the museum's skip button; target and functionName route
			// their clicks by name to BtnRetryYes and BtnRetryNo.
			btnRetryContinue = Instantiate(PopupMuseum._instance._skipButton.gameObject) as GameObject;
			UIButtonPoko bt = btnRetryContinue.GetComponent<UIButtonPoko>();
			bt.transform.parent = this.transform;
			bt.transform.localPosition = new Vector3(130.0f, -177.0f, -10.0f);
			bt.transform.localScale = Vector3.one;
			bt.color = Color.white;
			bt.collider.enabled = true;
			bt.target = base.gameObject;
			bt.functionName = "BtnRetryYes";
			
			UISprite sprite = Global.FindChildName(btnRetryContinue, "event").GetComponent<UISprite>();
			sprite.spriteName = "saleTxt";
			// The sale badge shows only when the continue cost is below the default cost.
			if(Global._storyBookContinueCost < Global._default_storyBookContinueCost)
			{
				sprite.gameObject.SetActive(true);
				sprite.transform.localPosition = new Vector3(-40, 40, 0);
			}
			else
			{
				sprite.gameObject.SetActive(false);
			}
			
			sprite.MakePixelPerfect();
			
			UISprite gSprite = Global.FindChildName(btnRetryContinue, "Sprite (gemIcon)").GetComponent<UISprite>();
			// Japanese system language gets the "_j" sprites; every other language gets "_e".
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				gSprite.spriteName = "mContinue_j";
			}
			else
			{
				gSprite.spriteName = "mContinue_e";
			}
			gSprite.MakePixelPerfect();
			
			Global.FindChildName(btnRetryContinue, "Background").transform.localScale = new Vector3(230.0f, 63.0f, 1.0f);

			btnRetryClose = Instantiate(PopupMuseum._instance._skipButton.gameObject) as GameObject;
			UIButtonPoko bt2 = btnRetryClose.GetComponent<UIButtonPoko>();
			bt2.transform.parent = this.transform;
			bt2.transform.localPosition = new Vector3(-130.0f, -177.0f, -10.0f);
			bt2.transform.localScale = Vector3.one;
			bt2.color = Color.white;
			bt2.collider.enabled = true;
			bt2.target = base.gameObject;
			bt2.functionName = "BtnRetryNo";
			
			UISprite gSprite2 = Global.FindChildName(btnRetryClose, "Sprite (gemIcon)").GetComponent<UISprite>();
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				gSprite2.spriteName = "mReentry_j";
			}
			else
			{
				gSprite2.spriteName = "mReentry_e";
			}
			gSprite2.MakePixelPerfect();
			
			UISprite sprite2 = Global.FindChildName(btnRetryClose, "event").GetComponent<UISprite>();
			sprite2.spriteName = "saleTxt";
			sprite2.gameObject.SetActive(false);
			
			Global.FindChildName(btnRetryClose, "Background").transform.localScale = new Vector3(230.0f, 63.0f, 1.0f);
		}
		else
		{
			// ePlay and eClear have no status text.
			_loading.gameObject.active = false;
		}
		
		if(_state == StoryBookState.eStop)
		{
			// The price shown is the page price that BtnStart checks against cherries.
			_cost.text = _page._price.ToString();
			_button.gameObject.SetActiveRecursively(true);
		}
		else
		{
			_button.gameObject.SetActiveRecursively(false);
		}
		
		// Cleanup runs after creation, so switching state both adds the new overlay and removes
		// the old one in one call.
		if(_state != StoryBookState.eWaitLock && spriteWait != null)
		{
			Destroy(spriteWait);
			spriteWait = null;
		}
		
		if(_state != StoryBookState.eStop && spriteStop != null)
		{
			Destroy(spriteStop);
			spriteStop = null;
			_image.color = Color.white;
		}
		
		if(_state != StoryBookState.eFail && spriteFail != null)
		{
			Destroy(spriteFail);
			spriteFail = null;
			_image.color = Color.white;
		}
	}
	
	/// <summary>
	/// Defers downloads until the card is centered. Example: passing through the center for 0.1
	/// seconds uses up half the timer, so a later stop needs only 0.1 seconds more.
	/// </summary>
	void Update()
	{
		if(_state == StoryBookState.eComingSoon){
			return;
		}

		if(startLoad == false)
		{
			if(Mathf.Abs(this.transform.position.x) < 0.1f)
			{
				float t = (loadTimer -= Global._deltaTime);
				if(t < 0)
				{
					startLoad = true;
					StartCoroutine(StartLoadTexture());
				}
			}
		}
	}
	
	void OnDestroy()
	{
		foreach(Texture2D t in textureWWW)
		{
			// allowDestroyingAssets is true; the null check skips textures already destroyed.
			if(t != null) DestroyImmediate(t, true);
		}
	}
	
	/// <summary>
	/// Checks cherries, then sends mpgstart.php with ",price,endTime". Cherries are deducted only
	/// in the delegate. Example: price 10 and GetTime 1000 send ",10,605800".
	/// </summary>
	void BtnStart()
	{
		if(Global._allCherryCount >= _page._price)
		{
			string data = string.Empty;
			data += ("," + _page._price);
			// 60*60*24*7 = 604800 is added to Global.GetTime().
			_endTime = Global.GetTime() + (60*60*24*7);
			data += ("," + _endTime);
			CommandManager.instanse.AddCommend("mpgstart.php", data, CommandDelegate_Start, true);
		}
		else
		{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}
	
	/// <summary>
	/// Only result 1 changes anything: it deducts the price, starts at piece 1 with progress 0,
	/// switches to ePlay and shows the first mission.
	/// </summary>
	IEnumerator CommandDelegate_Start(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Global._allCherryCount -= _page._price;
			
			Global._storyBookPiece = 1;
			Global._storyBookTime = _endTime;
			Global._storyBookProgress = 0;
			
			_state = StoryBookState.ePlay;
			StateReflesh();
			PopupMuseum._instance.FleshState(this);
			
			GameObject.Destroy(textSuccess_Info);
			textSuccess_Info = null;
			XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
			XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)];
			// The mission text is the string at eSBMissionType0 plus the piece type, with "[0]"
			// replaced by "progress/count", for example "0/20".
			string mission = Global.instanse.GetString((EString)(EString.eSBMissionType0 + piece._type));
			mission = mission.Replace("[0]", Global._storyBookProgress + "/" + piece._count);
			
			PopupMessage message = TopUIManager.instance.OpenPopupMessage("MISSION", mission, BoxType.eImageText_OK, "Success", false);
			Destroy(message._btnClose.gameObject);
		}
		yield return null;
	}
	
	PopupMessage _popupContinue;
	
	/// <summary>
	/// Called by name from the continue popup. _autoYesDestroy is false, so each path must call
	/// ActionEnd: here when gems are short, otherwise in CommandDelegate_Continue.
	/// </summary>
	void PopupContinue()
	{
		if(Global._gemCount >= Global._storyBookContinueCost)
		{
			string data = string.Empty;
			data += ("," + Global._storyBookContinueCost);
			// 60*60*24*3 = 259200 is added to the current time. The last field is ",J0" on the
			// iPhone player and ",J1" elsewhere.
			_endTime = Global.GetTime() + (60*60*24*3);
			data += ("," + _endTime);

			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				data += ",J0";
			}
			else
			{
				data += ",J1";
			}

			CommandManager.instanse.AddCommend("mpgcontinue.php", data, CommandDelegate_Continue, true);
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
			_popupContinue.ActionEnd();
		}
	}
	
	/// <summary>
	/// On success it deducts gems, extends the deadline, removes the retry UI and restores colours
	/// before refreshing. If progress already meets the piece's count, it goes straight to mission
	/// success. The popup is closed whatever the result.
	/// </summary>
	IEnumerator CommandDelegate_Continue(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Global._gemCount -= Global._storyBookContinueCost;
			Global._storyBookTime = _endTime;
			
			_state = StoryBookState.ePlay;
			
			Destroy(btnRetryContinue);
			Destroy(btnRetryClose);
			Destroy(textFail_Info);
			btnRetryContinue = null;
			btnRetryClose = null;
			textFail_Info = null;
			
			foreach(UITexture sp in _spriteList)
			{
				sp.color = Color.white;
			}
			
			StateReflesh();
			PopupMuseum._instance.FleshState(this);
			
			XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
			XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)];
			if(Global._storyBookProgress >= piece._count && Global._storyBookPiece > 0)
			{
				StartCoroutine(CommandDelegate_MissionSuccess());
			}
		}
		
		_popupContinue.ActionEnd();
		yield return null;
	}

	/// <summary>
	/// OK handler of the mission-success popup; CommandDelegate_MissionSuccess waits on the flag
	/// below.
	/// </summary>
	void BtnMissionComplete(){
		missionPopup = true;
	}
	
	bool missionPopup;

	/// <summary>
	/// Sets missionCommand only on result 1; any other result leaves the waiting coroutine polling.
	/// </summary>
	IEnumerator CommandDelegate_Piece(int in_result, string in_data){
		if(in_result == 1){
			missionCommand = true;
		}
		yield return null;
	}

	bool missionCommand = false;

	/// <summary>
	/// Reports the finished piece, waits for the reply, adds the reward, advances the counter,
	/// shows the result popup, waits for its OK, then calls AddTexture to load the newly earned
	/// image and refreshes the museum.
	/// </summary>
	IEnumerator CommandDelegate_MissionSuccess()
	{
		XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
		XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)];

		string data = string.Empty;
		// Sends the next piece number, 0 and the reward; piece 2 with reward 5 gives ",3,0,5".
		data += ("," + (Global._storyBookPiece + 1));
		data += ",0";
		data += ("," + piece._rewardCount);

		CommandManager.instanse.AddCommend("mpcfinish.php", data, CommandDelegate_Piece, true);
		
		while(true){
			if(missionCommand){
				break;
			}
			yield return null;
		}
		
		Global._allCherryCount += piece._rewardCount;
		
		Global._storyBookPiece ++;
		Global._storyBookProgress = 0;
		
		AudioClip fanfare_S = (AudioClip)Resources.Load("Audio/fanfare_S");
		Global.AudioPlay(fanfare_S);
		
		string text = string.Empty;
		// The counter has already moved on, so reaching the piece count means the page is done.
		// Otherwise the next mission, read at the new counter - 1, is added below the reward text.
		if(Global._storyBookPiece >= page._piece.Length)
		{
			text = Global.instanse.GetString(EString.eSBMessageBox_MissionSuccess);
			text = text.Replace("[0]", piece._rewardCount.ToString());
		}
		else
		{
			text = Global.instanse.GetString(EString.eSBMessageBox_MissionSuccessNext);
			text = text.Replace("[0]", piece._rewardCount.ToString());
			
			string mission = Global.instanse.GetString((EString)(EString.eSBMissionType0 + page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)]._type));
			mission = mission.Replace("[0]", Global._storyBookProgress + "/" + page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)]._count);
			
			text += "\n" + mission;
		}
		
		PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", text, BoxType.eImageText_OK, "Success", false);
		popup.receiveObj = base.gameObject;
		popup.functionYes = "BtnMissionComplete";
		popup._audioSkip = true;
		Destroy(popup._btnClose.gameObject);
		yield return null;

		GameObject obj = (GameObject)Resources.Load("Prefab/Particle CherryOne");
		GameObject particle = (GameObject)Instantiate(obj);
		particle.transform.position = new Vector3(0, 2.5f, popup.transform.position.z - 0.3f);

		while(true){
			if(missionPopup){
				break;
			}
			yield return null;
		}
		Destroy(particle);
		yield return new WaitForSeconds(1.0f);

		AddTexture();
		
		PopupMuseum._instance.FleshState(null);
		yield return null;
	}
	
	/// <summary>
	/// A buy-style popup that stays open after Yes until PopupContinue or CommandDelegate_Continue
	/// calls ActionEnd.
	/// </summary>
	void BtnRetryYes()
	{
		_popupContinue = (PopupMessage)TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_Continue), BoxType.eAllText_Buy, string.Empty, false);
		_popupContinue.receiveObj = this.gameObject;
		_popupContinue.functionYes = "PopupContinue";
		_popupContinue._autoYesDestroy = false;
		_popupContinue._textPrice.text = Global._storyBookContinueCost.ToString();
	}
	
	/// <summary>
	/// A confirmation popup with the same manual close; its Yes runs PopupRetryNo.
	/// </summary>
	void BtnRetryNo()
	{
		_popupRetryNo = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_Reentry), BoxType.eImageText_OK, "ExitGame", false);
		_popupRetryNo.receiveObj = this.gameObject;
		_popupRetryNo.functionYes = "PopupRetryNo";
		_popupRetryNo._autoYesDestroy = false;
	}
	
	PopupMessage _popupRetryNo;
	
	void PopupRetryNo()
	{
		string data = string.Empty;
		
		CommandManager.instanse.AddCommend("mpgfail.php", data, CommandDelegate_Fail, true);
	}
	
	/// <summary>
	/// On result 1 it resets all three counters and returns the card to eStop, ready to buy again.
	/// The popup is always closed.
	/// </summary>
	IEnumerator CommandDelegate_Fail(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Global._storyBookPiece = 0;
			Global._storyBookTime = 0;
			Global._storyBookProgress = 0;
			
			_state = StoryBookState.eStop;
			
			// Removes from the end so index 0, the background _image, stays.
			while(_spriteList.Count > 1)
			{
				Destroy(_spriteList[_spriteList.Count - 1].gameObject);
				_spriteList.RemoveAt(_spriteList.Count - 1);
			}
			
			//스프라이트 하나 남기고 제거
			Destroy(btnRetryContinue);
			Destroy(btnRetryClose);
			Destroy(textFail_Info);
			btnRetryContinue = null;
			btnRetryClose = null;
			textFail_Info = null;
			
			// Replaces the effect font that the fail overlay put on the label.
			_loading.font = Global.instanse._shadowFont;
			
			// Builds the ticket overlay and buy button and destroys the fail overlay, which sets
			// _image white, so the dimming below must come after it.
			StateReflesh();
			PopupMuseum._instance.FleshState(null);
			
			_spriteList[0].color = _disableColor;
		}
		
		_popupRetryNo.ActionEnd();
		yield return null;
	}
}
