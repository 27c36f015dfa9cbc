/*
 * Shows one notice entry by loading its image, sizing its click areas and reacting to taps. Start
 * loads the image either from bundled resources or over the network. It then fits the entry's
 * collider to the image and places a separate link hit box using the notice data shared on
 * PopupNotice.instance. BtnUrl opens a language-specific link or a notice board, and OnDestroy
 * releases whichever texture Start obtained.
 */
using UnityEngine;
using System;
using System.Collections;

public class NoticeItem : MonoBehaviour {
	public BoxCollider _boxCollider;
	public UISysFontLabel _text;
	public UISysFontLabel _text_;
	public UISysFontLabel _title;
	public UISysFontLabel _title_;
	public UITexture _image;
	public GameObject _urlObj;

	/// <summary>
	/// At most one of these is set by Start, depending on where the image came from, and OnDestroy
	/// uses that to choose between unloading a resource and destroying a downloaded texture.
	/// </summary>
	Texture2D textureResource;
	Texture2D textureWWW;

	/// <summary>
	/// These public fields are filled in by the creating code before Start runs; a null imagePath
	/// skips all image loading.
	/// </summary>
	[NonSerialized]
	public string imagePath;
	[NonSerialized]
	public string text;
	[NonSerialized]
	public bool titleImage;
	[NonSerialized]
	public string categoryId=string.Empty;
	[NonSerialized]
	public int wType;
	
	// Use this for initialization
	IEnumerator Start() {
		if(imagePath!=null){
			_image.material=null;
			// Paths under Texture/Notice/ are bundled resources; title images keep their name,
			// while other images get a J suffix on a Japanese system language.
			if(imagePath.Contains("Texture/Notice/")){
				if(!titleImage && Global.systemLanguage==SystemLanguage.Japanese){
					imagePath+="J";
				}
				textureResource=Resources.Load(imagePath) as Texture2D;
				_image.mainTexture=textureResource;
			}else{
				PopupNotice.instance._loading.gameObject.SetActiveRecursively(true);
				// The base is cdnAddress, or testDataServer when koreaTest is set, followed by a
				// language suffix and .png; for example, image path P on Thailand becomes base + P
				// + Th.png.
				string path=Global.cdnAddress+imagePath;
				if(Global.instanse.koreaTest){
					path=Global.testDataServer+imagePath;
				}
				if(Global.currLang==CurrLang.eJapan){
					path+="J.png";
				}else if(Global.currLang==CurrLang.eTaiwan){
					path+="Ta.png";
				}else if(Global.currLang==CurrLang.eThailand){
					path+="Th.png";
				}else if(Global.currLang==CurrLang.eIndonesian){
					path+="In.png";
				}else{
					path+=".png";
				}
				IEnumerator load=DataManager.WWW_LoadImage(path);
				// Stepping the loader by hand and re-yielding each Current makes this coroutine
				// wait on it; after the loop, Current still holds the loader's last yielded value,
				// which is taken as the texture.
				while(load.MoveNext()){
					yield return load.Current;
				}
				PopupNotice.instance._loading.gameObject.SetActiveRecursively(false);
				if(load.Current!=null){
					textureWWW=load.Current as Texture2D;
					textureWWW.wrapMode=TextureWrapMode.Clamp;
					_image.mainTexture=textureWWW;
				}
			}
			if(_image.mainTexture!=null){
				_image.MakePixelPerfect();
				// The collider hangs below the pivot: for a 300-pixel-high image, center is
				// (0,-150,-1) and size is (500,300,1).
				_boxCollider.center=new Vector3(0f,-(_image.mainTexture.height/2f),-1f);
				_boxCollider.size=new Vector3(500f,_image.mainTexture.height,1f);
			}
		}
		// The link area only gets a hit box when the current notice has a positive url_height and
		// a non-null url.
		if(_urlObj!=null && PopupNotice.instance._notice!=null && PopupNotice.instance._notice.url_height>0 && PopupNotice.instance._notice.url!=null){
			BoxCollider coll=_urlObj.GetComponent<BoxCollider>();
			coll.size=new Vector3(PopupNotice.instance._notice.url_width,PopupNotice.instance._notice.url_height,0f);
			coll.center=new Vector3(PopupNotice.instance._notice.url_x,PopupNotice.instance._notice.url_y,-10f);			
		}
	}
	void BtnUrl(){
		if(wType==0){
			// The base url must be non-empty even when a language-specific variant is the one
			// opened.
			if(PopupNotice.instance._notice.url!=null && PopupNotice.instance._notice.url.Length>0){
				if(Global.currLang==CurrLang.eJapan){
					Application.OpenURL(PopupNotice.instance._notice.urlJ);
				}else if(Global.currLang==CurrLang.eTaiwan){
					Application.OpenURL(PopupNotice.instance._notice.urlTa);
				}else if(Global.currLang==CurrLang.eThailand){
					Application.OpenURL(PopupNotice.instance._notice.urlTh);
				}else if(Global.currLang==CurrLang.eIndonesian){
					Application.OpenURL(PopupNotice.instance._notice.urlIn);
				}else{
					Application.OpenURL(PopupNotice.instance._notice.url);
				}
			}
		}else{
			// Any nonzero wType opens the notice board for this entry's categoryId instead of a
			// link.
			DataManager._instance.mBehavior.showBoardWithTermsId("notice",categoryId,string.Empty);
		}
	}
	void OnDestroy() {
		if(textureResource!=null){
			Resources.UnloadAsset(textureResource);
		}else if(textureWWW!=null){
			DestroyImmediate(textureWWW,true);
		}
	}
}
