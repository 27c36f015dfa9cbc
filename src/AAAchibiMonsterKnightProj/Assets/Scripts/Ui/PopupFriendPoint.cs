/*
 * Runs the friend power result popup. It shows the drawn friend's best animal with the friend's
 * photo and a class badge, and offers a redraw. Start greys out both buttons, switches to a free
 * mode when free item slot 9 is set, and downloads the selected friend's photo. EndNoise starts
 * ShowAnimal, which waits briefly, enables the buttons and draws the animal. BtnRetry asks the
 * server for a redraw, and CommendRetry, which BtnRetryFree also calls directly, picks a new
 * friend at random among those with the highest-ordered animal and redraws everything. The chosen
 * friend lives in the shared PopupItemShopN._selectFriend, which every step reads and CommendRetry
 * replaces.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Reply shape of the redraw request: the player's gem count after payment, copied into
/// Global._gemCount.
/// </summary>
public class Protocol_RetryFP
{
    public int jewel;
}

public class PopupFriendPoint : PopupBase {

    public UITexture textureAnimal;
    public UITexture texturePhoto;
    public UITexture textureClass;
    public UISysFontLabel _text;
    public UILabel _retryPrice;
    public UISprite _sale;
    public UIButtonPoko _btnRetry;
    public UISprite _btnRetryText;
    public UILabel _title;
    public UISprite _btnBackground;
    public UISprite _btnText;

    public AudioClip _audioEnd;
    public TweenNoise _noise;

    /// <summary>
    /// True when the popup opened through the free item. In that case the reply is never parsed,
    /// and the OK button is enabled only by CommendRetry.
    /// </summary>
    private bool freeUseBestAnimal = false;
    
    /// <summary>
    /// Set to true in OnDestroy; nothing here resets it.
    /// </summary>
    [System.NonSerialized]
    public static bool _sEndPopup;
    
    /// <summary>
    /// Images loaded through Resources by the display code and unloaded in OnDestroy.
    /// </summary>
    private Texture _ttAnimal;
    private Texture _ttClass;

    /// <summary>
    /// Set when the selected friend already has the top-ordered animal among friends; the retry
    /// button then stays disabled.
    /// </summary>
    private bool _nowBestAnimal = false;
    public static PopupFriendPoint _instance = null;

    private void Awake () {
        _instance= this;
    }

    /// <summary>
    /// Waits 0.6 seconds, then enables the buttons, shows the drawn animal with its class badge and
    /// the friend photo, and replays the two tweens.
    /// </summary>
    private IEnumerator ShowAnimal () {

        yield return new WaitForSeconds(0.6f);

        if (freeUseBestAnimal == true) {
        } else {
            // The OK button's collider sits two levels above its background sprite.
            _btnBackground.transform.parent.parent.collider.enabled = true;
            _btnBackground.color = Color.white;
            _btnText.color = Color.white;
            
            //一番高いランク、かつレベルの高いもののフレンズ
            if (DataManager._instance._gameScoreListAll != null) {
                BlockType bestAnimal = BlockType.none;
                int bestFriendOrder = 0;
                // Finds, among other players' scores, the best animal with the highest _order. The
                // strict comparison keeps the first animal found on a tie, and orders of 0 or less
                // never count.
                foreach (GameScore tScore in DataManager._instance._gameScoreListAll) {
                    if (tScore._user._memberNo != DataManager._instance._myProfile._memberNo) {
                        if (tScore._bestAnimal != BlockType.none) {
                            foreach (AnimalInfo info in Global.instanse._animalLevelData) {
                                if (info._type == tScore._bestAnimal) {
                                    if (bestFriendOrder < info._order) {
                                        bestFriendOrder = info._order;
                                        bestAnimal = tScore._bestAnimal;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // The redraw is blocked only when the top animal's enum value is above
                // blockRabbit1 + 1 and the selected friend already has that same animal.
                if (bestAnimal > BlockType.blockRabbit1 + 1 && bestAnimal == PopupItemShopN._selectFriend._bestAnimal) {
                    _nowBestAnimal = true;
                }
            }
            
            if (_nowBestAnimal == false) {
                _btnRetry.color = Color.white;
                _btnRetry.collider.enabled = true;
            }
        }
        
        if (Global.instanse._soundEffect) {
            // Stops the clip started in ActionLoad before the end sound plays.
            audio.Stop();
        }
        Global.AudioPlay(_audioEnd);
        _text.Text = Global.instanse.GetString(EString.eMessageBox_SelectFriendPowerResult).Replace("[0]",PopupItemShopN._selectFriend._user._displayName);
        
        int animalClass = 1;
        // Animals whose enum value is not above blockRabbit1 fall back to the plain rabbit image
        // and class 1.
        if (PopupItemShopN._selectFriend._bestAnimal > BlockType.blockRabbit1) {
                
            int animalIndex = -1;
            for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
                if (PopupItemShopN._selectFriend._bestAnimal == Global.instanse._animalLevelData[i]._type) {
                    animalIndex = i;
                    break;
                }
            }
                
            // Animated animals get an AnimalMotion component, reused if one is present. Static
            // animals lose any leftover AnimalMotion and get a plain texture instead.
            if (Global.instanse._animalLevelData[animalIndex]._hasMotion) {
                AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion> ();
                if (am == null)
                    am = textureAnimal.gameObject.AddComponent<AnimalMotion> ();
                am.Init (textureAnimal, Global.instanse.GetAnimalTextureName (PopupItemShopN._selectFriend._bestAnimal, PopupItemShopN._selectFriend._bestAnimalLevel) ,
                         Global.instanse._animalLevelData [animalIndex]._motionCount, Global.instanse._animalLevelData [animalIndex]._pingpong, Global.instanse._animalLevelData [animalIndex]._motionInterval, 2.0f, 0);
            } else {
                AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion> ();
                if (am != null)
                    Destroy (am);
                textureAnimal.mainTexture = Global.instanse.GetAnimalTexture(PopupItemShopN._selectFriend._bestAnimal, PopupItemShopN._selectFriend._bestAnimalLevel);
            }
                
            for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
                if (PopupItemShopN._selectFriend._bestAnimal == Global.instanse._animalLevelData[i]._type) {
                    animalClass = Global.instanse._animalLevelData[i]._class;
                    break;
                }
            }
        } else {
            _ttAnimal = (Texture)Resources.Load("Texture/Animal/" + BlockType.blockRabbit1.ToString());
            
            textureAnimal.mainTexture = _ttAnimal;
            animalClass = 1;
        }
        
        // Class maps to the badge in reverse order: 1 to lv4, 2 to lv3, 3 to lv2 and 4 to lv1. Any
        // other class leaves _ttClass as it was.
        if (animalClass == 1) {
            _ttClass = (Texture)Resources.Load("Texture/Public/lv4");
        } else if (animalClass == 2) {
            _ttClass = (Texture)Resources.Load("Texture/Public/lv3");
        } else if (animalClass == 3) {
            _ttClass = (Texture)Resources.Load("Texture/Public/lv2");
        } else if (animalClass == 4) {
            _ttClass = (Texture)Resources.Load("Texture/Public/lv1");
        }
        textureClass.mainTexture = _ttClass;
        textureClass.MakePixelPerfect();
        // Scales are applied after MakePixelPerfect, so the badge shows at 70% and the animal at
        // 80% of native size.
        textureClass.cachedTransform.localScale *= 0.7f;

        textureAnimal.MakePixelPerfect();
        textureAnimal.cachedTransform.localScale *= 0.8f;

        TweenPosition tPos = textureAnimal.GetComponent<TweenPosition>();
        // Both tweens are reset before playing, so they restart from their start values on every
        // draw.
        tPos.Reset();
        tPos.Play(true);

        TweenScale tScale = _noise.GetComponent<TweenScale>();
        tScale.Reset();
        tScale.Play(true);
        
        // photoTexture is filled by Start's download. If it is still null at this point, the photo
        // is left unchanged.
        if (photoTexture) {
            texturePhoto.material = null;
            texturePhoto.mainTexture = (Texture2D)photoTexture;
            texturePhoto.color = Color.white;
        }

        // In free mode the buttons are not enabled here; instead the tutorial popup opens one
        // second later.
        if (freeUseBestAnimal == true) {
            Invoke ("OpenFreePopup", 1.0f);
        }
    }
    
    private void OpenFreePopup () {
        TopUIManager.instance.OpenPopupTutorial("TutorialFpFree");
    }
    
    /// <summary>
    /// Turns the redraw button into a free one that calls BtnRetryFree.
    /// </summary>
    public void TutorialShow () {
        _btnRetry.functionName = "BtnRetryFree";
        _retryPrice.text = "FREE";
        _btnRetry.color = Color.white;
        _btnRetry.collider.enabled = true;
    }

    private void EndNoise () {
        StartCoroutine (ShowAnimal ());
    }

    /// <summary>
    /// Starts the component's audio when sound effects are on; ShowAnimal stops it.
    /// </summary>
    void ActionLoad () {
        if (Global.instanse._soundEffect) {
            audio.Play();
        }
    }

    Texture photoTexture;
    /// <summary>
    /// Sets up the greyed-out buttons before PopupBaseStart. It then downloads the photo by
    /// stepping DataManager.WWW_LoadImage and re-yielding each step, keeping the last value as the
    /// texture when it is not null.
    /// </summary>
    IEnumerator Start () {
        
        if (Global.systemLanguage == SystemLanguage.Japanese) {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "フレンズパワー";
            _title.SpacingX = -5;
            _btnText.spriteName = "oky_j";
            _btnText.MakePixelPerfect();
            _btnRetryText.spriteName = "sSummon_j";
            _btnRetryText.MakePixelPerfect();
        }
        
        // The free item is consumed at once, and a placeholder friend without an animal replaces
        // the selection.
        if (Global._freeItem[9] > 0) {
            Global._freeItem[9] = 0;
            freeUseBestAnimal = true;
            PopupItemShopN._selectFriend = new GameScore ();
            UserProfile user = new UserProfile();
            user._displayName = "poko";
            PopupItemShopN._selectFriend._user = user;
            PopupItemShopN._selectFriend._bestAnimal = BlockType.none;
        }
        
        // Both buttons start grey with their colliders off; ShowAnimal or CommendRetry enables
        // them later.
        _btnBackground.color = new Color (0.8f, 0.8f, 0.8f);
        _btnText.color = _btnBackground.color;
        _btnBackground.transform.parent.parent.collider.enabled = false;
        
        _btnRetry.color = new Color (0.8f, 0.8f, 0.8f);
        _btnRetry.collider.enabled = false;

        transform.localPosition = new Vector3 (0.0f, 0.0f, 550.0f);

        PopupBaseStart(true);
        _text.Text = Global.instanse.GetString (EString.eMessageBox_SelectFriendPower);
        
        _retryPrice.text = Global._fpRetryPrice.ToString ();
        // The sale badge is destroyed outright when no redraw event is running.
        if (Global._fpRetryEvent == false) {
            DestroyImmediate (_sale.gameObject);
        }

        // Every link in the chain is checked, because the selection may be a placeholder without a
        // photo URL.
        if (PopupItemShopN._selectFriend != null && PopupItemShopN._selectFriend._user != null && PopupItemShopN._selectFriend._user._photoURL != null && PopupItemShopN._selectFriend._user._photoURL.Length > 0) {
            IEnumerator loadImage = DataManager.WWW_LoadImage (PopupItemShopN._selectFriend._user._photoURL);
            while (loadImage.MoveNext ()) {
                yield return loadImage.Current;
            }
            if (loadImage.Current != null) {
                photoTexture = loadImage.Current as Texture;
            }
        }
    }
   
    /// <summary>
    /// Marks the popup as ended, hides all top UI and releases the loaded images. The downloaded
    /// photo is only dropped from the field.
    /// </summary>
    private void OnDestroy () {
        _sEndPopup = true;
        TopUIManager.instance.HideAll();
        
        Resources.UnloadAsset(_ttAnimal);
        Resources.UnloadAsset(_ttClass);

        if (photoTexture != null) {
            photoTexture = null;
        }
    }

    /// <summary>
    /// Handles a redraw result, either from the server through BtnRetry or directly from
    /// BtnRetryFree. The OK button is enabled whatever the result; everything else requires a
    /// result of 1.
    /// </summary>
    private IEnumerator CommendRetry(int in_result, string in_data){
        
        _btnBackground.transform.parent.parent.collider.enabled = true;
        _btnBackground.color = Color.white;
        _btnText.color = Color.white;
        if (in_result == 1) {
            if (freeUseBestAnimal == true) {
            } else {
                Protocol_RetryFP data = JsonReader.Deserialize<Protocol_RetryFP> (in_data);
                Global._gemCount = data.jewel;
            }
            // Only one redraw is allowed per popup, so the retry button is disabled again.
            _btnRetry.color = new Color (0.8f, 0.8f, 0.8f);
            _btnRetry.collider.enabled = false;

            Global.AudioPlay(_audioEnd);
            _text.Text = Global.instanse.GetString (EString.eMessageBox_SelectFriendPowerResult).Replace ("[0]", PopupItemShopN._selectFriend._user._displayName);
            
            //一番高いランク、かつレベルの高いもののフレンズ
            GameScore bestFriend = null;
            int bestFriendOrder = 0;
            
            // Keeps every other player's score whose animal order equals the highest order seen; a
            // higher order clears the list first. Example: orders 3, 5, 5 leave the two 5s, and
            // one of them is picked at random below. Scores whose animal has no entry in
            // _animalLevelData are skipped.
            if (DataManager._instance._gameScoreListAll != null) {
                List<GameScore> findBestFriend = new List<GameScore>();
                foreach (GameScore tScore in DataManager._instance._gameScoreListAll) {
                    if (tScore._user._memberNo != DataManager._instance._myProfile._memberNo) {
                        if (tScore._bestAnimal != BlockType.none) {
                            foreach (AnimalInfo info in Global.instanse._animalLevelData) {
                                if (info._type == tScore._bestAnimal) {
                                    if (bestFriendOrder < info._order) {
                                        bestFriendOrder = info._order;
                                        bestFriend = tScore;
                                        findBestFriend.Clear();
                                    }
                                    if (bestFriendOrder == info._order) {
                                        findBestFriend.Add(tScore);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                
                if (findBestFriend.Count > 0) {
                    // The random pick replaces the first best friend found, so ties are shared out
                    // across friends.
                    bestFriend = findBestFriend[UnityEngine.Random.Range(0, findBestFriend.Count)];
                }
            }
            
            // With no candidate at all, a placeholder friend with blockLion1 is used, so the
            // display below still has an animal.
            if (bestFriend != null) {
                PopupItemShopN._selectFriend = bestFriend;
            } else {
                PopupItemShopN._selectFriend = new GameScore ();
                UserProfile user = new UserProfile();
                user._displayName = "poko";
                PopupItemShopN._selectFriend._user = user;
                PopupItemShopN._selectFriend._bestAnimal = BlockType.blockLion1;
            }

            _text.Text = Global.instanse.GetString (EString.eMessageBox_SelectFriendPowerResult).Replace ("[0]", PopupItemShopN._selectFriend._user._displayName);

            int animalClass = 1;
            if (PopupItemShopN._selectFriend._bestAnimal > BlockType.blockRabbit1) {
                
                int animalIndex = -1;
                for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
                    if (PopupItemShopN._selectFriend._bestAnimal == Global.instanse._animalLevelData[i]._type) {
                        animalIndex = i;
                        break;
                    }
                }
                
                if (Global.instanse._animalLevelData[animalIndex]._hasMotion) {
                    AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion> ();
                    if (am == null)
                        am = textureAnimal.gameObject.AddComponent<AnimalMotion> ();
                    am.Init (textureAnimal, Global.instanse.GetAnimalTextureName (PopupItemShopN._selectFriend._bestAnimal, PopupItemShopN._selectFriend._bestAnimalLevel) ,
                             Global.instanse._animalLevelData [animalIndex]._motionCount, Global.instanse._animalLevelData [animalIndex]._pingpong, Global.instanse._animalLevelData [animalIndex]._motionInterval, 2.0f, 0);
                } else {
                    AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion> ();
                    if (am != null)
                        Destroy (am);
                    textureAnimal.mainTexture = Global.instanse.GetAnimalTexture(PopupItemShopN._selectFriend._bestAnimal, PopupItemShopN._selectFriend._bestAnimalLevel);
                }
                
                for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
                    if (PopupItemShopN._selectFriend._bestAnimal == Global.instanse._animalLevelData[i]._type) {
                        animalClass = Global.instanse._animalLevelData[i]._class;
                        break;
                    }
                }
            } else {
                _ttAnimal = (Texture)Resources.Load("Texture/Animal/" + BlockType.blockRabbit1.ToString());
                
                textureAnimal.mainTexture = _ttAnimal;
                animalClass = 1;
            }
            
            if (animalClass == 1) {
                _ttClass = (Texture)Resources.Load("Texture/Public/lv4");
            } else if (animalClass == 2) {
                _ttClass = (Texture)Resources.Load("Texture/Public/lv3");
            } else if (animalClass == 3) {
                _ttClass = (Texture)Resources.Load("Texture/Public/lv2");
            } else if (animalClass == 4) {
                _ttClass = (Texture)Resources.Load("Texture/Public/lv1");
            }
            textureClass.mainTexture = _ttClass;
            textureClass.MakePixelPerfect();
            textureClass.cachedTransform.localScale *= 0.7f;

            textureAnimal.MakePixelPerfect();
            textureAnimal.cachedTransform.localScale *= 0.8f;

            TweenPosition tPos = textureAnimal.GetComponent<TweenPosition>();
            tPos.Reset();
            tPos.Play(true);

            TweenScale tScale = _noise.GetComponent<TweenScale>();
            tScale.Reset();
            tScale.Play(true);
            
            // The old photo is cleared before the new download. If no image arrives, the
            // photoFrameAlpha frame texture is shown instead.
            texturePhoto.material = null;
            photoTexture = null;
            if (PopupItemShopN._selectFriend != null && PopupItemShopN._selectFriend._user != null && PopupItemShopN._selectFriend._user._photoURL != null && PopupItemShopN._selectFriend._user._photoURL.Length > 0) {
                IEnumerator loadImage = DataManager.WWW_LoadImage (PopupItemShopN._selectFriend._user._photoURL);
                while (loadImage.MoveNext ()) {
                    yield return loadImage.Current;
                }
                
                if (loadImage.Current != null) {
                    photoTexture = loadImage.Current as Texture;
                }
            }

            if (photoTexture) {
                texturePhoto.material = null;
                texturePhoto.mainTexture = (Texture2D)photoTexture;
                texturePhoto.color = Color.white;
            } else {
                texturePhoto.material = null;
                texturePhoto.mainTexture = Resources.Load("Texture/UI/photoFrameAlpha") as Texture;
                texturePhoto.color = Color.white;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Finishes the free tutorial and runs the redraw locally as a success. While freeUseBestAnimal
    /// is true, the empty data string is not parsed.
    /// </summary>
    private void BtnRetryFree () {
        TutorialFpFree.instanse.BtnOk();
        StartCoroutine (CommendRetry(1, string.Empty));
    }

    /// <summary>
    /// Checks the gem count locally, then sends the price plus a platform marker: J0 on iPhone and
    /// J1 elsewhere, giving for example ",30,J0". Gems change only when the reply arrives.
    /// </summary>
    private void BtnRetry() {
        if (Global._gemCount >= Global._fpRetryPrice) {
            string param = string.Empty;
            param += "," + Global._fpRetryPrice;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                param += ",J0";
            } else {
                param += ",J1";
            }
            CommandManager.instanse.AddCommend("sethelpfp.php", param, CommendRetry);
        } else {
            TopUIManager.instance.OpenGemEmpty();
        }
    }

    /// <summary>
    /// Closes the popup; OnDestroy then sets _sEndPopup and hides the top UI.
    /// </summary>
    private void BtnYes () {
        PopupBaseDestroy (false);
    }
}
