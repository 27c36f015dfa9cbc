/*
 * Shows the new-best-score popup, in which three character textures swap between two frames, the
 * best score is shown, and the player can post it to the LINE timeline. Start is a coroutine: it
 * sets the labels, loads the textures (custom rabbit frames from local files when PlayerPrefs
 * names a set, bundled ones otherwise), and only then starts CoAnimal. Sharing runs in steps:
 * BtnShare opens a confirmation popup, its Yes calls PopupSendYes, and HSPLine then reports back
 * through OnLineTimelineActivityRegistered. OnDestroy releases the textures, choosing how by
 * _fromWWW, and clears PopupResult's wait flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupNewBestRecord : PopupBase ,HSPLine.HSPRegisterLineTimelineActivityCB{

	public UITexture _sheep;
	public UITexture _mole;
	public UITexture _rabbit;
	Texture _ttSheep1;
	Texture _ttSheep2;
	Texture _ttMole1;
	Texture _ttMole2;
	Texture _ttrabbit1;
	Texture _ttrabbit2;
	
	public UISprite	_close;
	public UISprite _share;
	public UISlicedSprite 	_btnShare;
	public UILabel	_title;
	
	public UILabel	_score;
	public AudioClip	_audio;
	
	GameObject	particle;
	bool	_fromWWW;
	
	public UISysFontLabel _bestScore;
	
	PopupMessage	_popup;
	
	IEnumerator Start()
	{
		// The previous best line appears only when a best score exists and _maxRecordCnt is zero.
		// The "[0]" placeholder is replaced with _beforeBestScore in "#,#" format, so 12345
		// becomes "12,345".
		if(Global._myBestScore > 0 && Global._maxRecordCnt == 0)
		{
			_bestScore.gameObject.SetActive(true);
			string des = Global.instanse.GetString(EString.eMyBestScoreEvent_Score);
			des = des.Replace("[0]", Global._beforeBestScore.ToString("#,#"));
			_bestScore.Text = des;
		}
		
		//立体的表示対応。
		transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
		
		PopupBaseStart(true);
		if (Global.systemLanguage == SystemLanguage.Japanese) 
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "ニューベストスコア";
			
			_close.spriteName = "close_j";	
			_share.spriteName = "share_j";		
			_close.MakePixelPerfect();
			_share.MakePixelPerfect();			
		}
		
		//演出
		GameObject obj = Resources.Load("Prefab/Particle") as GameObject;
		// Kept in a field because the particle is a separate scene object, and BtnClose must
		// destroy it by hand.
		particle = Instantiate(obj) as GameObject;
		particle.transform.position = new Vector3(0f, 2.5f, 2.4f);
		
		_ttSheep1 = (Texture)Resources.Load("Texture/NewBestRecord/ltSheep1");
		_ttSheep2 = (Texture)Resources.Load("Texture/NewBestRecord/ltSheep2");
		
		_ttMole1 = (Texture)Resources.Load("Texture/NewBestRecord/ltMole1");
		_ttMole2 = (Texture)Resources.Load("Texture/NewBestRecord/ltMole2");
		
		//bestスコア記録アニマル
		_sheep.material = null;
		_sheep.mainTexture = _ttSheep1;
		_mole.material = null;
		_mole.mainTexture = _ttMole1;
		
		// "none" is both the default and the reset value, and it means no custom rabbit set. Any
		// other value is a base name: the files read are nameLoad+"5.png" and nameLoad+"6.png"
		// under Global.localPath.
		string nameLoad = PlayerPrefs.GetString("_ViewLoad_", "none");
		_fromWWW = false;
		
		if(nameLoad != "none")
		{
			string localPath = ""; 
			localPath = Global.localPath+nameLoad+"5.png";
			WWW www = new WWW(localPath);
			// Start pauses here until the read finishes, so the rabbit gets its texture some
			// frames after the others.
			yield return www;
		    // A frame is kept only when the read has no error and returns a texture and a
		    // non-empty body.
		    if (www.error == null && www.texture != null && www.text.Length > 0)
			{
			   _ttrabbit1 = www.texture;
			}
			
			localPath = Global.localPath+nameLoad+"6.png";
			www = new WWW(localPath);
			yield return www;
		    if (www.error == null && www.texture != null && www.text.Length > 0)
			{
			   _ttrabbit2 = www.texture;
			}
			
			// Both frames must load, or neither is used, so one custom frame is never paired with
			// a default one. Resetting the key also makes later popups skip the file reads.
			if(_ttrabbit1 == null || _ttrabbit2 == null)
			{
				//読み込み失敗ならデフォルトに戻す
				PlayerPrefs.SetString("_ViewLoad_","none");
				_ttrabbit1 = null;
				_ttrabbit2 = null;
			}
			else
			{
				// This marks the rabbit textures as runtime-created, so OnDestroy frees them with
				// Destroy. Resources.UnloadAsset is used only for assets loaded through Resources.
				_fromWWW = true;
			}
		}
		
		if(_ttrabbit1 == null)
		{
			 _ttrabbit1 = (Texture)Resources.Load("Texture/Result/rabbitBest1");
		}
		
		if(_ttrabbit2 == null)
		{
			_ttrabbit2 = (Texture)Resources.Load("Texture/Result/rabbitBest2");
		}
		
		_rabbit.material = null;
		_rabbit.mainTexture = _ttrabbit1;
		
		// N0 adds thousands separators and drops decimals, so 1234567 is shown as "1,234,567".
		_score.text = string.Format("{0:N0}", Global._bestScore);
		
		StartCoroutine(CoAnimal());
		Global.AudioPlay(_audio);		
	}
	
	IEnumerator CoAnimal()
	{
		while(true)
		{
			// Each cycle shows frame 1 for 0.5 s and frame 2 for 1.0 s. The loop has no exit and
			// ends only when the object's coroutines stop.
			yield return new WaitForSeconds(0.5f);
			_sheep.mainTexture = _ttSheep2;
			_mole.mainTexture = _ttMole2;
			_rabbit.mainTexture = _ttrabbit2;
			
			_sheep.MakePixelPerfect();
			_mole.MakePixelPerfect();
			_rabbit.MakePixelPerfect();
			
			yield return new WaitForSeconds(1.0f);
			_sheep.mainTexture = _ttSheep1;
			_mole.mainTexture = _ttMole1;
			_rabbit.mainTexture = _ttrabbit1;
			
			_sheep.MakePixelPerfect();
			_mole.MakePixelPerfect();
			_rabbit.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// On success, the collider two parents above the share button is disabled and both sprites are
	/// greyed, so the score can't be posted again. HideLoading runs for either result and pairs
	/// with ShowLoading in PopupSendYes.
	/// </summary>
	public void OnLineTimelineActivityRegistered(HSPResult result)
	{
		if (result.IsSuccess())
		{
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eTimeLine_SendSuccess), BoxType.eImageText_OK, "Ok"); 
			_btnShare.cachedTransform.parent.parent.collider.enabled = false;
			_share.color = new Color(0.8f,0.8f,0.8f);
			_btnShare.color = new Color(0.8f,0.8f,0.8f);
		}
		else
		{
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eTimeLine_SendFail), BoxType.eImageText_OK, "Error"); 
		}
		DataManager._instance.HideLoading();
	}
	
	void BtnShare()
	{
		// Guest players are sent to LINE login instead of the confirmation popup.
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eTimeLine_Send), BoxType.eImageText_OK, "Happy");
			// The popup stays open after Yes, so PopupSendYes can close it with ActionEnd.
			// functionYes is a method name given as a string and must match PopupSendYes exactly.
			_popup._autoYesDestroy = false;
			_popup.receiveObj = gameObject;
			_popup.functionYes = "PopupSendYes";
		}
	}
	void PopupSendYes()
	{
		DataManager._instance.ShowLoading(1.0f);
		
		//エクスデータを作る。
		List<long> in_exData = new System.Collections.Generic.List<long>();
		Dictionary<string,string> dic = new Dictionary<string,string>();
		// The "object" entry carries the best score in the same N0 format as the label.
		dic.Add("object",string.Format("{0:N0}", Global._bestScore));
		// Passing this as the callback is what routes the result to
		// OnLineTimelineActivityRegistered.
		HSPLine.RegisterLineTimelineActivity(7000054L, in_exData, dic,Global.instanse.GetString(EString.eLineTitle),Global.instanse.GetString(EString.eLineText),Global.instanse.GetString(EString.eLineSubText),"","","","",Global.timeLineAddress + "Pokopang_101.png",200,200,this);
		
		//申請済みパネル
		_popup.ActionEnd();
	}
	
	void OnDestroy()
	{
		if(_fromWWW)
		{
			Destroy(_ttrabbit1);
			Destroy(_ttrabbit2);
		}
		else
		{
			if(_ttrabbit1 != null) Resources.UnloadAsset(_ttrabbit1);
			if(_ttrabbit2 != null) Resources.UnloadAsset(_ttrabbit2);	
		}
		
		if(_ttSheep1 != null) Resources.UnloadAsset(_ttSheep1);
		if(_ttSheep2 != null) Resources.UnloadAsset(_ttSheep2);	
		
		if(_ttMole1 != null) Resources.UnloadAsset(_ttMole1);
		if(_ttMole2 != null) Resources.UnloadAsset(_ttMole2);	
		
		// Clears PopupResult's flag whenever the popup is destroyed, whichever path closes it.
		PopupResult.instanse._waitNewBestScorePopup = false;
	}
	
	void BtnClose()
	{
		PopupBaseDestroy(false);
		if (particle != null) {
			Destroy(particle);
		}
	}
}
