/*
 * Shows a daily-mission-complete popup: in Japanese it swaps the button sprite and the title font
 * and text, then loads two textures and starts the base popup. Closing opens a confirmation
 * message whose OK calls back OnCancleBonusStage, which destroys the popup and tells ViewRank the
 * bonus stage was cancelled.
 */
using UnityEngine;

/// <summary>
/// 팝업 DailyComplete
/// </summary>
public class PopupDailyComplete : PopupBase {
	
	public UISprite _btnBackground;
	public UISysFontLabel _textInfo;
	public UILabel _title;

	public UITexture[] _textureList;

	Texture _texture1 = null;
	Texture _texture2 = null;

	public PopupDailyComplete() {}

	void Awake() {
		if(Global.systemLanguage == SystemLanguage.Japanese )
		{
			_btnBackground.spriteName = "bonusStage_j";
			_btnBackground.MakePixelPerfect();

			_title.font = Global.instanse._titleFont_j;
			_title.text = "デイリーミッション";
			_title.SpacingX = -10;
			
		}
		_textInfo.Text = Global.instanse.GetString(EString.eMissionComplete);
	}

	void Start () {

		_texture1 = (Resources.Load("Texture/Public/light") as Texture);
		// _textureList needs at least two entries: index 1 gets the light texture and index 0 the
		// mission texture.
		_textureList[1].mainTexture = _texture1;
		
		_texture2 = (Resources.Load("Texture/DailyMission/cherryRabbit") as Texture);
		_textureList[0].mainTexture = _texture2;

		transform.localPosition = new Vector3( 0, 0, -50f );
		PopupBaseStart(true);

	}

	void BtnBonusStage() {
		ViewRank._instance.PopupBonusStage();
	}

	void BtnClose() {

		PopupMessage pop = TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eMissionCompleteExit), BoxType.eAllText_OK, string.Empty, false, false);

		pop.receiveObj = this.gameObject;
		// The message popup calls this method by name on receiveObj, so renaming
		// OnCancleBonusStage breaks the OK path.
		pop.functionYes = "OnCancleBonusStage";
	}

	void OnCancleBonusStage() {
		PopupBaseDestroy(false);
		ViewRank._instance.PopupBonusStageCancle();
	}

	void OnDestroy() {
		// Releases both textures that Start loaded, so they stay loaded only while this popup
		// exists.
		Resources.UnloadAsset(_texture1);
		Resources.UnloadAsset(_texture2);
	}
}
