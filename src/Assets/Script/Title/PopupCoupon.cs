/*
 * Lets the user type a coupon code and redeems it. Update splits the typed text into up to three
 * four-character groups, BtnCommit joins them into the request, and CommandDelegate_Coupon applies
 * the reward or shows the matching error before closing.
 */
using UnityEngine;
using JsonFx.Json;

using System.Collections;

/// <summary>
/// 쿠폰정보 Json Table
/// </summary>
public class Protocol_Coupon
{
	/// <summary>
	/// rty selects the reward kind and qty its amount (or a BlockType value when rty is 100); type
	/// is positive on success or a negative status code.
	/// </summary>
	public int rty;
	public int qty;
	public int type;
}

/// <summary>
/// 팝업 Coupon
/// </summary>
public class PopupCoupon : PopupBase {

	public UISprite _btnBackground;
	public UISysFontLabel _textInfo;
	public UILabel _title;
	public UILabel _helpCode;
	public UILabel[] _code;

	public PopupCoupon() {}


	void Awake() {
		_textInfo.Text = Global.instanse.GetString(EString.eCouponInfo);
	}

	void Start () {

		if( Global.systemLanguage == SystemLanguage.Japanese) {
			_title.font = Global.instanse._titleFont_j;
			_title.text = "コード入力";
		}


		transform.localPosition = new Vector3( 0, 0, -200f );
		PopupBaseStart(true);

	}

	/// <summary>
	/// Example: "ABCDEFGHIJ" shows as "ABCD", "EFGH" and "IJ". At exactly 4 or 8 characters the
	/// next group is an empty substring, and anything past 12 characters is not shown.
	/// </summary>
	void Update () {
		if( _helpCode.text.Length > 0 ) {
			_code[0].text = _helpCode.text.Substring( 0, Mathf.Min( _helpCode.text.Length, 4 ) );
		} else {
			_code[0].text = string.Empty;
		}
		if( _helpCode.text.Length >= 4 ) {
			_code[1].text = _helpCode.text.Substring( 4, Mathf.Min( _helpCode.text.Length - 4, 4 ) );
		} else {
			_code[1].text = string.Empty;
		}
		if( _helpCode.text.Length >= 8 ) {
			_code[2].text = _helpCode.text.Substring( 8, Mathf.Min( _helpCode.text.Length - 8, 4 ) );
		} else {
			_code[2].text = string.Empty;
		}
	}

	void BtnCommit() {
		string data = string.Empty;
		// Sends the joined groups after a comma, such as ",ABCDEFGHIJ", so only the first 12 typed
		// characters are submitted.
		data += "," + _code[0].text + _code[1].text + _code[2].text;
		CommandManager.instanse.AddCommend( "usecoupon.php", data, CommandDelegate_Coupon, true );
	}

	/// <summary>
	/// A positive type grants the reward: rty 20 adds qty cherries, rty 10 adds qty gems, rty 100
	/// marks the first animal whose type equals qty as upgraded with slot -1, and any other rty
	/// does the same for blockEventRabbit1. Types -1 to -4 each show a message; other values show
	/// none. The popup closes on any result of 1 and stays open otherwise.
	/// </summary>
	IEnumerator CommandDelegate_Coupon( int in_result, string in_data ) {
		if( in_result == 1 ) {
			Protocol_Coupon josn = JsonReader.Deserialize<Protocol_Coupon>(in_data);
			if (josn.type > 0)
			{
				if( josn.rty == 20 ) {
					Global._allCherryCount += josn.qty;
				} else if( josn.rty == 10 ) {
					Global._gemCount += josn.qty;
				} else if( josn.rty == 100 ) {
					// 동물 열매얻기
					for( int i = 0; i < Global.instanse._animalLevelData.Length; i++ ) {
						if( Global.instanse._animalLevelData[i]._type == (BlockType)josn.qty ){
							Global.instanse._animalLevelData[i]._upgrade = 1;
							Global.instanse._animalLevelData[i]._slot = -1;
							break;
						}
					}
				} else {
					// 품종개량
					for( int i = 0; i < Global.instanse._animalLevelData.Length; i++ ) {
						if( Global.instanse._animalLevelData[i]._type == BlockType.blockEventRabbit1 ) {
							Global.instanse._animalLevelData[i]._upgrade = 1;
							Global.instanse._animalLevelData[i]._slot = -1;
							break;
						}
					}
				}
				TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eCouponMessage_Success), BoxType.eAllText_OK, string.Empty, false, false);
			} else {
				if (josn.type == -1)
				{
					TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eCouponMessage_ReceivedMe), BoxType.eAllText_OK, string.Empty, false, false);
				}
				else if (josn.type == -2)
				{
					TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eCouponMessage_None), BoxType.eAllText_OK, string.Empty, false, false);
				}
				else if (josn.type == -3)
				{
					TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eCouponMessage_ReceivedOther), BoxType.eAllText_OK, string.Empty, false, false);
				}
				else if (josn.type == -4)
				{
					TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eCouponMessageUsed), BoxType.eAllText_OK, string.Empty, false, false);
				}
			}

			PopupBaseDestroy(false);
		}
		yield return null;
	}

	void BtnClose() {
		PopupBaseDestroy(false);
	}


	void OnDestory() {
	}
}
