/*
 * Runs the shop that trades gems for cherries using the packs in
 * Global.instanse._GemToCherryDataNew. Start hides the spin button when no spins remain, closes
 * the clover and jewelry shops, keeps the popup off screen for 0.3 s, then places it in front of
 * any open PopupAniSumm or PopupEquip and fills the pack labels. A buy press checks the gem
 * balance, asks for confirmation, and on yes sends buycoin.php through CommandManager. Only a
 * result of 1 moves gems to cherries locally, and the pack index travels between these steps in
 * in_index.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 宝石の換金所
/// </summary>
public class PopupCherryShop : PopupBase 
{
	public	UILabel[]			_cherryCount;
	public	UILabel[]			_price;
	public	UILabel[]			_bonus;
	public UILabel			_title;

	public UISprite[]		_btnBackground;
	public UISprite[]		_events;
	public UITexture[]		_bg;
	/// <summary>
	/// One texture, loaded in Start and shared by every _bg slot, so OnDestroy unloads it once.
	/// </summary>
	private Texture			_texture;
	public UIButtonPoko		_btnCherrySpin;
	public UISprite			_btnCherrySpinText;
	
	//静的インスタンス化
	public static PopupCherryShop	instance = null;
	void Awake()
	{
		//静的インスタンス化
		instance = this;
	}
	
	//破棄
	void OnDestroy()
	{
		instance = null;
		
		// 戻る
		if(PopupSupport.instance != null 
			&& instance == null
			&& PopupJewelryShop.instance == null)
		{
			// Returns to the support popup only when it is open and the jewelry shop is not.
			PopupSupport.instance.InvokeSuppot(0);
		}
		
		// textureの解放
		if(_texture != null)
		{
			// Frees the shared background texture loaded in Start.
			Resources.UnloadAsset(_texture);
		}
	}
	
	IEnumerator Start () 
	{
		// A spin count of 0 hides the spin button; any other value shows it.
		if(Global._cherrySpinCount == 0)
		{
			_btnCherrySpin.gameObject.SetActive(false);
		}else
		{
			_btnCherrySpin.gameObject.SetActive(true);
		}
		
		_texture = Resources.Load("Texture/CherryShop/cherryBg") as Texture;
		
		// Four slots are filled; an event badge is kept only for packs flagged _event and
		// destroyed for the rest.
		for(int i=0; i<4; i++)
		{
			_bg[i].mainTexture = _texture;
			
			if(Global.instanse._GemToCherryDataNew[i]._event)
			{
				continue;
			}
			
			Destroy(_events[i].gameObject);
		}
		
		// 日本語の場合、フォントと文字を入れ替える
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font				= Global.instanse._titleFont_j;
			_title.text				= "チェリーショップ";
			_title.SpacingX			= -5;
			_title.transform.localPosition =  new Vector3(-38f, 316f, -5f);

			for(int i=0; i<4; i++)
			{
				_btnBackground[i].spriteName	= "shopBuy_j";
				_btnBackground[i].MakePixelPerfect();
			}
			
			// スピンを回すボタン
			_btnCherrySpinText.spriteName	= "btnCherrySpin_j";
			_btnCherrySpinText.MakePixelPerfect();
		}
		
		// アクションで表示させるため画面外へ
		transform.localPosition	= new Vector3(0, -2000, 0);

		// 他のポップアップが出ていた場合、最初にひっこめる

		if(PopupCloverShop.instance != null)
		{
			// The other shops are closed first, so their closing runs during the 0.3 s wait before
			// this popup moves into view.
			PopupCloverShop.instance.BtnClose();
		}

		if(PopupJewelryShop.instance != null)
		{
			PopupJewelryShop.instance.BtnClose();
		}
		
		yield return new WaitForSeconds(0.3f);

		if(PopupAniSumm._instance != null)
		{
			// Stacked 50 units nearer on z than whichever power-up popup is open; with neither
			// open it goes to z 500.
			transform.localPosition = PopupAniSumm._instance.transform.localPosition + new Vector3(0, 0, -50);
		}else if(PopupEquip._instance != null)
		{
			transform.localPosition = PopupEquip._instance.transform.localPosition + new Vector3(0, 0, -50);
		}else
		{
			// パワーアップポップアップを消した時に再びこのメニューに戻る
			transform.localPosition = new Vector3(0, 0, 500);
		}
		PopupBaseStart();
		// Labels are filled after PopupBaseStart, once the popup has been placed.
		GemToCherryDataLoad();
	}
	
	void ActionLoad()
	{
	}
	
	void Update () 
	{
	}
	
	/* チェリースピンボタン */	
	void BtnCherrySpin()
	{
		TopUIManager.instance.OpenCherrySpinWindow();
	}
	
	// チェリーにするデータ ロード
	private void GemToCherryDataLoad()
	{
		// Loops over _cherryCount, so _price, _bonus and _GemToCherryDataNew need at least as many
		// entries.
		for(int i=0; i<_cherryCount.Length; i++)
		{
			// チェリー数
			_cherryCount[i].text	= string.Format("{0:N0}",Global.instanse._GemToCherryDataNew[i]._cherryCount);
			
			// ジュエル
			_price[i].text			= Global.instanse._GemToCherryDataNew[i]._gemCount.ToString();
			
			// 日本語の場合、フォントと文字を入れ替える
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				_bonus[i].font		= Global.instanse._shadowFont_j;
			}
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				// Event packs show the old bonus and then the extra amount in NGUI colour FFCB00:
				// _bonusOld 10 and _bonus 25 give " BONUS + 10% [FFCB00]+ 15%".
				if(Global.instanse._GemToCherryDataNew[i]._event)
				{
					_bonus[i].text	= " ボーナス + " 
									+ Global.instanse._GemToCherryDataNew[i]._bonusOld
									+ "% [FFCB00]+ "
									+ (Global.instanse._GemToCherryDataNew[i]._bonus - Global.instanse._GemToCherryDataNew[i]._bonusOld)
									+ "%" ;
				}else
				{
					_bonus[i].text	= " ボーナス + " 
									+ Global.instanse._GemToCherryDataNew[i]._bonusOld
									+ " %" ;
				}
			}else
			{
				if(Global.instanse._GemToCherryDataNew[i]._event)
				{
					_bonus[i].text	= " BONUS + " 
									+ Global.instanse._GemToCherryDataNew[i]._bonusOld
									+ "% [FFCB00]+ "
									+ (Global.instanse._GemToCherryDataNew[i]._bonus - Global.instanse._GemToCherryDataNew[i]._bonusOld)
									+ "%" ;
				}else
				{
					_bonus[i].text	= " BONUS + " 
									+ Global.instanse._GemToCherryDataNew[i]._bonusOld
									+ " %" ;
				}

			}
		}
	}

	/* 購入ボタン */	
	void BtnBuy1()
	{
		// BtnBuy1 to BtnBuy6 map to pack indexes 0 to 5.
		Buy(0);
	}

	/* 購入ボタン */	
	void BtnBuy2()
	{
		Buy(1);
	}

	/* 購入ボタン */	
	void BtnBuy3()
	{
		Buy(2);
	}
	
	/* 購入ボタン */	
	void BtnBuy4()
	{
		Buy(3);
	}

	/* 購入ボタン */	
	void BtnBuy5()
	{
		Buy(4);
	}
	/* 購入ボタン */	
	void BtnBuy6()
	{
		Buy(5);
	}

	/// <summary>
	/// Guest logins are sent to the login prompt; other users get the invite window.
	/// </summary>
	void BtnFree()
	{
		// ゲスト参加だったら
		if(DataManager._instance._isGuestLogin == true)
		{
			TopUIManager.instance.OpenLoginLine();
		}else
		{
			TopUIManager.instance.OpenInviteWindow();
		}
	}
	
	/// <summary>
	/// Pack index kept between Buy and the later StartBuy and server callback, which take no index
	/// of their own.
	/// </summary>
	private int	in_index;
	void Buy(int in_no)
	{
		in_index = in_no;
		
		// 持ってるかのチェック
		if(Global._gemCount >= Global.instanse._GemToCherryDataNew[in_no]._gemCount)
		{	
			// メッセージを表示
			PopupMessage p_popup =  TopUIManager.instance.OpenPopupMessage
			(
				"INFO", 
				Global.instanse.GetString(EString.eMessageBox_BuyCherry),
				BoxType.eImageText_OK,
				"Cherry",
				false,
				false
			);
			// The confirmation popup calls StartBuy on this object by name; SendMessage reaches
			// private methods, so StartBuy need not be public.
			p_popup.receiveObj	= this.gameObject;
			p_popup.functionYes	= "StartBuy";
			
		}else
		{
			// 宝石不足
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	private void StartBuy()
	{
		// Each parameter is appended with a leading comma: 10 gems and 5000 cherries on iPhone
		// give ",10,J0,5000"; other platforms send J1.
		string commandParam = string.Empty;

		// ジュエルデータ
		commandParam += ","+Global.instanse._GemToCherryDataNew[in_index]._gemCount;

		//プラットフォームデータ
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			commandParam += ",J0";
		}else
		{
			commandParam += ",J1";
		}

		//もらえるアイテムデータ
		commandParam += ","+Global.instanse._GemToCherryDataNew[in_index]._cherryCount;


		CommandManager.instanse.AddCommend("buycoin.php", commandParam, CommandDelegate_Buy, true);
	}
	
	IEnumerator CommandDelegate_Buy(int in_result, string in_data)
	{
		// Only a result of 1 changes local counts; any other result leaves gems and cherries as
		// they were and shows nothing.
		if(in_result == 1)
		{
			//アイテムを買う処理
			Global._gemCount -= Global.instanse._GemToCherryDataNew[in_index]._gemCount;
			// Cherries go into _allCherryCount, the same total that boss rewards add to.
			Global._allCherryCount += Global.instanse._GemToCherryDataNew[in_index]._cherryCount;
			
			// ジュエルへりましたメッセージ表示
			PopupMessage popup =  TopUIManager.instance.OpenPopupMessage
			(
				"INFO", 
				Global.instanse.GetString(EString.eMessageBox_BuyEnd),
				BoxType.eImageText_OK,
				"Ok",
				false,
				false
			);
		}

		yield return null;
	}

	/* 閉じる */
	public void BtnClose()
	{
		// Public so other shops can close this one, just as Start closes them.
		PopupBaseDestroy(false);
	}
}
