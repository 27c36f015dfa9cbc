using UnityEngine;
using System.Collections;

/// <summary>
/// Offers the time bonus item. When _free is set, the buy button is removed and the close button
/// grants the item without charging gems.
/// </summary>
public class PopupTimeBonus : PopupBase {

	public UILabel				_title;					//  제목.
	public UISysFontLabel		_description;			//  설명.
	public UILabel				_price;					//  가격.
	public UISprite				_event;					// 이벤트.
	public UISprite				_btnBackground;			// 버튼 이미지.
	public UISlicedSprite		_btnBg;
	
	//  텍스처.
	public UITexture[] _texture;						//  타임보너스 반짝임, 타임보너스 토끼 이미지 출력.
	
	Texture _texture1;									//  타임보너스 반짝임 이미지.
	Texture _texture2;									//  타임보너스 토끼 이미지.

	//  버튼.
	public UIButtonPoko			_closeButton;			//  닫기 버튼.
	public UIButtonPoko			_buyButton;				//  구매 버튼.

	/// <summary>
	/// Must be set before Start runs to open the free variant. OnDestroy resets it, so the next
	/// popup is paid unless it is set again.
	/// </summary>
	public static bool _free = false;
	void Start () {
		//  텍스처 불러오기.
		_texture1 = Resources.Load ("Texture/Public/light") as Texture;
		_texture2 = Resources.Load ("Texture/TimeBonus/bonusRabbit") as Texture;
		// _texture needs at least two entries: the shine image first, then the rabbit image.
		_texture[0].mainTexture = _texture1;
		_texture[1].mainTexture = _texture2;

		if( Global.systemLanguage == SystemLanguage.Japanese )
		{
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}
		
		//  포지션 정의.
		transform.localPosition = new Vector3 (0, 0, 600);
		//  가격.
		_price.text = Global._randomItemCost.ToString();
		//  사용 시간 10초 -> 12초로 변경.
		string str = Global.instanse.GetString( EString.eRandomItem_TimeBonus );
		// Every "10" in the text becomes "12", not only the duration.
		_description.Text = str.Replace( "10", "12" );
		
		//  인게임 이미에 접속하였을 경우.
		if( _free == true )
		{
			//  유료 아이템 획득 버튼 지워.
			Destroy(_buyButton.gameObject);
			
			//  '인게임 적용' 버튼 이미지 변경.
			if( Global.systemLanguage == SystemLanguage.Japanese )
			{
				_btnBackground.spriteName = "freetrial_j";
				_btnBackground.MakePixelPerfect();
			}else{
				_btnBackground.spriteName = "freetrial_e";
				if( Global.currLang == CurrLang.eTaiwan ) _btnBackground.spriteName = "freetrial_tw";
				_btnBackground.MakePixelPerfect();
			}
			_btnBg.spriteName = "nemo2";
			
			//  닫기 버튼 위치 변경.
			Vector3 pos = _closeButton.transform.localPosition;
			pos.x = 0F;
			_closeButton.transform.localPosition = pos;
			//  닫기 버튼 함수 변경.
			_closeButton.functionName = "BtnFree";
			
			//  이벤트 이미지 제거.
			Destroy( _event.gameObject );
		}else if( Global._randomItemCost >= 5 ){
			//  인게임 아니며 사용 요구 젬 갯숭 5개 이상일 경우 이벤트 버튼을 제거.
			Destroy( _event.gameObject );
		}
		
		//  팝업통합.
		PopupBaseStart( true );
	}
	
	/// <summary>
	/// Unloads both textures and hides the top UI. Also clears _free whichever button closed the
	/// popup.
	/// </summary>
	void OnDestroy(){
		//  텍스처 해제.
		if( _texture1 != null )		Resources.UnloadAsset( _texture1 );
		if( _texture2 != null )		Resources.UnloadAsset( _texture2 );
		
		//  인게임 open 접속 false.
		TopUIManager.instance.HideAll();
		_free = false;
	}
	
	
	//  인게임 접속하여 획득하였을 경우.
	void BtnFree(){
		//  랜덤아이템.
		GameManager.bShowRandomItem = false;
		//  유료 아이템 획득 처리 함수.
		BlockManager.instanse.SetTimeBonusItem();
		//  팝업 종료.
		PopupBaseDestroy( false );
	}
	
	//  유료 아이템 획득 버튼.
	void BtnBuy(){
		//  소유한 젬이 타임보너스 요구 젬보다 많을경우.
		if( Global._gemCount >= Global._randomItemCost ){
			//  ',가격'
			string param = string.Empty;
			// Builds ",cost,platform,4". For example, cost 3 on iOS gives ",3,J0,4".
			param = "," + Global._randomItemCost;
			//  플랫폼별 처리.
			if( Application.platform == RuntimePlatform.IPhonePlayer ){
				//  // iOS : ',J0'
				param += ",J0";
			}else{
				//  // AOS : ',J1'
				param += ",J1";
			}
			//  명령 index : '4'
			param += ",4";
			//  명령 전달.
			CommandManager.instanse.AddCommend( "useitem.php", param, CommandDelegate_UseItem, true );
		}else{
			//  부족시 젬 구매 팝업 출력.
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	//  타임보너스 아이템 구매처리.
	IEnumerator CommandDelegate_UseItem( int in_result, string in_data )
	{
		// Gems are deducted locally only when the result is 1. Any other result leaves the popup
		// open and the gem count unchanged.
		if( in_result == 1 )
		{
			//  랜덤아이템.
			GameManager.bShowRandomItem = false;
			//  젬 감소 처리.
			Global._gemCount -= Global._randomItemCost;
			//  유료 아이템 획득 처리 함수.
			BlockManager.instanse.SetTimeBonusItem();
			//  팝업 종료.
			PopupBaseDestroy( false );
		}

		// The yield keeps this an iterator, which the command delegate signature requires.
		yield return null;
	}

	//  닫기 버튼.
	void BtnClose(){
		//  랜덤아이탬.
		GameManager.bShowRandomItem = false;
		//  팝업종료.
		PopupBaseDestroy( false );
	}
}
