using UnityEngine;

/// <summary>
/// Loading-screen tip. It chooses its own type at random on Start.
/// </summary>
public class PopupTipLoad : MonoBehaviour {

	//  오브젝트.
	public GameObject 		_clipping;			//  뒤에 배경.
	public GameObject 		_window;			//  팝업 창 배경.
	public UITexture		_img;				//  팁 이미지.
	public UISysFontLabel 	_text;				//  팁 텍스트.
	
	[System.NonSerialized]
	public TipLoadType 		_type;				//  출력타입.

	Texture _textureIcon;						//  팁 이미지 텍스쳐.

	// Use this for initialization
	void Start () {

		//  팁 타입 랜덤.
		_type = (TipLoadType)Random.Range(0, 4);

		//  팁 타입 체킹.
		if( _type == TipLoadType.BlockUpgradeFromThrowShop ){
			//  업그레이드 된 블럭 불러오기.
			_textureIcon = (Resources.Load("Texture/ThrowShop/"+string.Format("{0:D3}",(Global._userUpgrade+1))) as Texture);
			//  텍스트.
			_text.Text = Global.instanse.GetString( EString.eTip_BlockUpgradeLoading );
		}else if( _type == TipLoadType.AnimalBlock ){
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
			
			// The upper bound is exclusive, so the last candidate is never picked. An empty list
			// throws here.
			AnimalInfo info = list[UnityEngine.Random.Range(0, list.Count-1)];
			
			if( info._hasMotion )
			{
				//  모션 처리.
				AnimalMotion motion = _img.gameObject.GetComponent<AnimalMotion>();
				if( motion == null ) motion = _img.gameObject.AddComponent<AnimalMotion>();
				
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
			_text.Text = Global.instanse.GetString( EString.eTip_AnimalBlockLoading );
		}else if( _type == TipLoadType.Mission ){
			//  미션 팁 
			_textureIcon = (Resources.Load("Help/TipMission") as Texture);
			//  텍스트.
			_text.Text = Global.instanse.GetString( EString.eTip_Mission);
		}else if( _type == TipLoadType.Blueberry ){
			//  블루베리 팁.
			_textureIcon = (Resources.Load("Help/TipBlueberry") as Texture);
			//  텍스트.
			_text.Text = Global.instanse.GetString( EString.eTip_Blueberry);
		}
		
		_img.mainTexture = _textureIcon;
		// MakePixelPerfect resets the scale, so the enlargement below must follow it.
		_img.MakePixelPerfect ();

		if( _type == TipLoadType.BlockUpgradeFromThrowShop ){
			_img.cachedTransform.localScale *= 1.4F;
		}else if( _type == TipLoadType.AnimalBlock ){
			_img.cachedTransform.localScale *= 1.6F;
		}
	}

	//  텍스처 해제.
	void OnDestroy(){
		//  사라질 것을 체킹한다.
		if ( _textureIcon != null && _type != TipLoadType.BlockUpgradeFromThrowShop && _type != TipLoadType.AnimalBlock) {
			// Only the Mission and Blueberry images are released. The other two types leave their
			// texture loaded.
			Resources.UnloadAsset (_textureIcon);
		}
	}
	
	//  업데이트.
	void Update(){
		if( _type == TipLoadType.BlockUpgradeFromThrowShop ){
			//  아랫부분 회전.
			_img.cachedTransform.Rotate(Vector3.forward * Global._deltaTime * 200.0F);
		}
	}
}
