/*
 * Shows the summer event offer for one event animal and lets the player buy an upgrade for it with
 * friend points. The animal is the rabbit whenever Global._summerEventRabbit is positive and the
 * bear otherwise. Start loads and sizes the images and computes the price through
 * GetFpAnimalPrice. BtnBuy sends that price to the server, and CommandDelegate_UseItem applies a
 * successful purchase locally, remembers the upgraded entry and opens a result message. Confirming
 * or closing that message runs BtnEventYes, which opens the animal detail window on that same
 * entry.
 */
using UnityEngine;
using System.Collections;

public class PopupFPAnimalEvent : PopupBase {

    public UILabel _title;
    public UISysFontLabel _description;
    public UILabel _price;
    public UISprite _btnBackground;
    public UISlicedSprite _btnBg;
    /// <summary>
    /// Needs at least four entries: index 0 gets the light image, 1 and 2 the event animal, and 3
    /// the bottom background.
    /// </summary>
    public UITexture[] _texture;
    private Texture _texture1;
    private Texture _texture2;
    private Texture _texture3;
    public UIButtonPoko _closeButton;
    public UIButtonPoko _buyButton;
    /// <summary>
    /// Computed once in Start. BtnBuy compares it with the friend points and sends it, and a
    /// successful purchase deducts this same value locally.
    /// </summary>
    private int price;
    /// <summary>
    /// Index in _animalLevelData of the entry upgraded by the last successful purchase, handed to
    /// the detail window in BtnEventYes.
    /// </summary>
    private int _index;
    private GameObject particle;

	private void Start () {

        _texture1 = (Texture)Resources.Load("Texture/Public/light");
        if (Global._summerEventRabbit > 0) {
            _texture2 = (Texture)Resources.Load("Texture/Animal/blockEventRabbit1");
        } else {
            _texture2 = (Texture)Resources.Load("Texture/Animal/blockEventBear1");
        }
        
        _texture3 = (Texture)Resources.Load("Texture/5.Loading/bottomBg");
        _texture[0].mainTexture = _texture1;
        _texture[1].mainTexture = _texture2;
        _texture[2].mainTexture = _texture2;
        _texture[3].mainTexture = _texture3;
        _texture[1].MakePixelPerfect();
        // The scale is read after MakePixelPerfect, so it is the image's native size. Both animal
        // textures then get that size multiplied, by 2 for the rabbit and by 1.5 for the bear.
        Vector3 scale = _texture[1].cachedTransform.localScale;
        if (Global._summerEventRabbit > 0) {
            _texture[1].cachedTransform.localScale = scale * 2.0f;
            _texture[2].cachedTransform.localScale = scale * 2.0f;
        } else {
            _texture[1].cachedTransform.localScale = scale * 1.5f;
            _texture[2].cachedTransform.localScale = scale * 1.5f;
        }
        _texture[3].MakePixelPerfect();
        _texture[3].cachedTransform.localScale *= 1.3f;
        
        if (Global.systemLanguage == SystemLanguage.Japanese) {
            _btnBackground.spriteName = "close_j";
            _btnBackground.MakePixelPerfect();
        }

        transform.localPosition = new Vector3(0.0f, 0.0f, -45.0f);
        PopupBaseStart(true);
        // The price must exist before the label is written and before BtnBuy can use it.
        price = GetFpAnimalPrice();
        _price.text = price.ToString();
        _description.Text = Global.instanse.GetString(EString.eEventSummer_Info);
	}
	
    /// <summary>
    /// The price is 50 per current upgrade level of the first matching event animal entry, plus the
    /// event's own counter. Example: upgrade 3 and _summerEventRabbit 5 give 3 * 50 + 5 = 155. If
    /// no entry matches, only the counter is returned. Being static, it does not need an open
    /// popup.
    /// </summary>
    public static int GetFpAnimalPrice () {
        int price = 0;
        for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
            if (Global._summerEventRabbit > 0) {
                if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventRabbit1) {
                    price = Global.instanse._animalLevelData[i]._upgrade * 50;
                    break;
                }
            } else {
                if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventBear1) {
                    price = Global.instanse._animalLevelData[i]._upgrade * 50;
                    break;
                }
            }
        }
        // The rabbit counter is both the selector and the addend, so in rabbit mode at least 1 is
        // added.
        if (Global._summerEventRabbit > 0) {
            price += Global._summerEventRabbit;
        } else {
            price += Global._summerEventBear;
        }
        return price;
    }
    
    /// <summary>
    /// Releases the two images loaded in Start and the particle object created after a purchase, if
    /// there is one.
    /// </summary>
    private void OnDestroy() {
        if (_texture1 != null) {
            Resources.UnloadAsset(_texture1);
        }
        if (_texture3 != null) {
            Resources.UnloadAsset(_texture3);
        }
        
        if(particle != null) {
            Destroy(particle);
            particle = null;
        }
    }

    void BtnBuy () {
        if (Global._FPoint >= price) {
            // The parameters are built as comma-led pieces: the animal-specific literal, then the
            // price. For example, ",300,155" is sent for the rabbit at price 155.
            string param = string.Empty;
            if (Global._summerEventRabbit > 0) {
                param += "," + "300";
            } else {
                param += "," + "301";
            }
            param += "," + price;
            // The request is queued, and nothing changes locally until CommandDelegate_UseItem
            // receives its result.
            CommandManager.instanse.AddCommend("addanibss.php", param, CommandDelegate_UseItem);
        } else {
            TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_EmptyFP), BoxType.eImageText_OK, "FPoint");
        }
    }

    /// <summary>
    /// Callback for the purchase request. Only a result of 1 counts as success; any other result
    /// does nothing, and the returned data is not read.
    /// </summary>
    IEnumerator CommandDelegate_UseItem(int in_result, string in_data) {
        if (in_result == 1) {
            for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
                if (Global._summerEventRabbit > 0) {
                    if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventRabbit1) {
                        _index = i;
                        // Raising the level makes the next GetFpAnimalPrice 50 higher.
                        Global.instanse._animalLevelData[i]._upgrade ++;
                        break;
                    }
                } else {
                    if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventBear1) {
                        _index = i;
                        Global.instanse._animalLevelData[i]._upgrade ++;
                        break;
                    }
                }
            }
            // Local friend points drop by the same price that was sent, without reading any value
            // from the reply.
            Global._FPoint -= price;
            string strMsg = Global.instanse.GetString(EString.eEventSummer_Result);
            PopupMessage popup = null;
            if (Global._summerEventRabbit > 0) {
                strMsg = strMsg.Replace("[0]", Global.instanse.GetString(EString.event_name_001));
                popup = TopUIManager.instance.OpenPopupMessage("INFO", strMsg, BoxType.eImageText_OK, "blockEventRabbit1");
            } else {
                strMsg = strMsg.Replace("[0]", Global.instanse.GetString(EString.event_name_002));
                popup = TopUIManager.instance.OpenPopupMessage("INFO", strMsg, BoxType.eImageText_OK, "blockEventBear1");
            }
            // Points both the OK and the close callbacks of the message at BtnEventYes on this
            // object, so either choice leads to the detail window.
            popup.receiveObj = gameObject;
            popup.functionYes = "BtnEventYes";
            popup.functionClose = "BtnEventYes";
            popup._imageDir = "Texture/Animal/";
            
            AudioClip fanfare_S = Resources.Load("Audio/fanfare_S") as AudioClip;
            Global.AudioPlay(fanfare_S);
            
            GameObject obj = Resources.Load("Prefab/Particle") as GameObject;
            // The instance is kept in the particle field so OnDestroy can destroy it together with
            // the popup.
            particle = null;
            particle = Instantiate(obj) as GameObject;
            particle.transform.position = new Vector3 (0.0f, 2.5f, 1.8f);
        }
        yield return null;
    }

    /// <summary>
    /// Opens the detail window for the entry recorded at purchase, as a non-monster, then closes
    /// this popup.
    /// </summary>
    private void BtnEventYes () {
        PopupAnimalDetail._selectIndex = _index;
        PopupAnimalDetail._isMonster = false;
        TopUIManager.instance.OpenAnimalDetailWindow ();
        PopupBaseDestroy (false);
    }
    void BtnClose () {
        PopupBaseDestroy (false);
    }
}
