using UnityEngine;
using System.Collections;

/// <summary>
/// Slides the window up from y -900 to 0 and shows an icon and text chosen by _type.
/// </summary>
public class PopupTip : MonoBehaviour {

	public GameObject 		_clipping;
	public GameObject 		_window;
	public UITexture 		_img;
	public UISysFontLabel 	_text;


	/// <summary>
	/// Not serialized, so whoever creates the popup must assign it before Start runs.
	/// </summary>
	[System.NonSerialized]
	public TipType 		_type;					// 출력타입.
	TweenPosition 		tweenPos;				// 월드연출.
	public UIButtonPoko		_btnClose;				// 닫기버튼.

	Texture _textureIcon;

	void Start () {

		//  월드연출.
		tweenPos = _window.GetComponent<TweenPosition>();

		//  버튼 연출 재설정.
		_btnClose._scale 		= 0.08f;				//  스케일.
		_btnClose._scaleSpeed 	= 10.0f;				//  스케일 속도.


		// 팝업포지션.
		transform.localPosition = new Vector3 (0, 0, -50);
		//  팝업 창 포지션.
		_window.transform.localPosition = new Vector3 (0, -900, 0);
		//  월드연출 파라미터 정의.
		Hashtable param_hash = new Hashtable ();
		param_hash.Add("time"			, 0.4F);						//  시간.
		param_hash.Add("position"		, Vector3.zero);				//  출력 위치.
		param_hash.Add("delay"			, 0.01F);						//  지연 시간.
		param_hash.Add("islocal"		, true);						//  월드 연출 실행 여부.
		param_hash.Add("easetype"		, iTween.EaseType.easeOutBack);	//  출력 값.
		//  월드 연출 실행.
		iTween.MoveTo(_window, param_hash);

		//  팁 타입 체킹.
		if( _type == TipType.BlockUpgradeFromThrowShop ){
			//  업그레이드 된 블럭 불러오기.
			_textureIcon = (Resources.Load("Texture/ThrowShop/"+string.Format("{0:D3}",(Global._userUpgrade+1))) as Texture);
			//  텍스트.
			_text.Text = Global.instanse.GetString( EString.eTip_BlockUpgrade);
		}else if( _type == TipType.AnimalBlock ){
			//  출현하는 동물 블럭 찾기.
			System.Collections.Generic.List<AnimalInfo> list = new System.Collections.Generic.List<AnimalInfo>();
			//  보유중인데 업그레이드 안된 애들을 찾는다.
			foreach( AnimalInfo inFo in Global.instanse._animalLevelDataOrder)
			{
				if( inFo._open == true && inFo._upgrade <= 0 ){
					list.Add ( inFo );
				}

				//  마지막 해금된 블럭이 나올때까지 10가지 찾는다.
				if( list.Count > 10)
					break;
			}
			
			//  보유중인 업그레이드 안된 애가 없으면 업그레이드 된것도 포함한다.
			if( list.Count == 0 ){
				foreach( AnimalInfo inFo in Global.instanse._animalLevelDataOrder)
				{
					if( inFo._open == true )
					{
						list.Add ( inFo );
					}
					
					//  마지막 해금된 블럭이 나올때까지 10가지 찾는다.
					if( list.Count > 10)
						break;
				}
			}
			
			// The int overload of Random.Range excludes its upper bound, so the last candidate is
			// never picked. With one entry, Range(0, 0) returns 0. An empty list, meaning no open
			// animal, throws here.
			AnimalInfo info = list[UnityEngine.Random.Range(0, list.Count-1)];
			
			if( info._hasMotion )
			{
				//  모션 처리.
				AnimalMotion motion = _img.gameObject.GetComponent<AnimalMotion>();
				if( motion == null ) motion = gameObject.AddComponent<AnimalMotion>();
				
				//  모션 시작, 리소스 이름을 보낸다.
				motion.Init( _img, Global.instanse.GetAnimalIconTextureName(info._type, info._upgrade, false), info._iconMotionCount, info._iconPingpong, info._iconMotionInterval, 2.0F, 0 );
				
				//  텍스쳐는 미리 보여달사.
				_textureIcon = _img.mainTexture;
			}else{
				//  모션 중지.
				AnimalMotion motion = _img.gameObject.GetComponent<AnimalMotion>();
				if( motion != null ) Destroy( motion );
				
				_textureIcon = Global.instanse.GetAnimalIconTexture( info._type, 100, false );
			}
			_text.Text = Global.instanse.GetString( EString.eTip_AnimalBlock );
		}else if( _type == TipType.ItemShopOpen ){
			//  아이템샵 팁 
			_textureIcon = (Resources.Load("Help/TipItemShop") as Texture);
			//  텍스트.
			_text.Text = Global.instanse.GetString( EString.eTip_ItemShopOpen);
		}

		_img.mainTexture = _textureIcon;
		// MakePixelPerfect resets the scale to the texture size, so the type-specific enlargement
		// must come after it.
		_img.MakePixelPerfect ();
		if( _type == TipType.BlockUpgradeFromThrowShop ){
			_img.cachedTransform.localScale *= 1.4F;
		}else if( _type == TipType.AnimalBlock ){
			_img.cachedTransform.localScale *= 1.6F;
		}
	}

	//  텍스처 해제.
	void OnDestroy(){
		//  사라질 것을 체킹한다.
		if ( _textureIcon != null && _type != TipType.BlockUpgradeFromThrowShop && _type != TipType.AnimalBlock) {
			// Only the ItemShopOpen image is released here. The other two types leave their
			// texture loaded.
			Resources.UnloadAsset (_textureIcon);
		}
	}

	//  업데이트.
	void Update(){
		if( _type == TipType.BlockUpgradeFromThrowShop ){
			//  아랫부분 회전.
			_img.cachedTransform.Rotate(Vector3.forward * Global._deltaTime * 200.0F);
		}
	}

	//  팝업창 닫기.
	void PopupBaseDestroy(){
		//  윈도우 닫기 버튼.
		Hashtable param_hash = new Hashtable ();
		param_hash.Add("time"			, 0.3F);						//  시간.
		// Returns the window to y -900, its starting offset.
		param_hash.Add("position"		, Vector3.down * 900);			//  출력 위치.
		param_hash.Add("islocal"		, true);						//  월드 연출 실행 여부.
		param_hash.Add("easetype"		, iTween.EaseType.easeInBack);	//  출력 값.
		//  월드 연출 실행.
		iTween.MoveTo(_window, param_hash);
		//  바닥패널 포지션 이동.
		_clipping.GetComponent<BoxCollider>().center = new Vector3(0, 0, -100);
	
		//  0.3초뒤 자신 제거.
		Destroy (gameObject, 0.3F);
	}

	//  닫기버튼.
	void BtnClose(){
		//  윈도우 닫기 버튼.
		PopupBaseDestroy ();
	}

}
