/*
 * Runs the animal summon popup, from the server request through the reveal animation. Start sets
 * up language-specific UI and detects the first-rabbit tutorial case. ActionLoad either queues a
 * server request after 0.5 s or applies a result preset in the static _messageReceive. The server
 * callbacks write the summoned animal's level into Global.instanse._animalLevelData, set
 * _selectIndex and raise receiveResult. EndNoise starts CoCallAnimal, which waits for that flag,
 * slides the cover panels away and reveals the animal with its level or power gain. The buttons
 * close the popup, and ActionDestroy then reopens the summon window or opens the animal detail
 * window.
 */
using UnityEngine;
using System.Collections;

public class PopupAniSumm : PopupBase {
	public UILabel _title;
	public UILabel _textMulti;
	public UILabel _textInfo;//NEW ANIMAL!!
	public UITexture _highLight;
	public UITexture _s1;
	public UITexture _s2;
	public UITexture _s3;
	public UITexture _s4;
	public UITexture _s;
	public GameObject _animalAnimation;
	public UITexture _animal;
	public UITexture _animal_;
	public GameObject _btnOk;
	public UIButtonPoko _btnRetry;
	public UISprite _btnText;
	public UISprite _btnTextRetry;
	public UITexture _textureClass;

	[System.NonSerialized]
	public int _selectIndex=0;

	public AudioClip _audioEnd;

	/// <summary>
	/// When true, the gem price and the getanib_minimumgold.php endpoint are used, and the gem
	/// count is taken from the server; when false, cherries and getanib.php are used.
	/// </summary>
	public static bool _summonPremium;
	/// <summary>
	/// When set before the popup loads, this result is applied locally without a server call and
	/// retry is disabled; OnDestroy clears it.
	/// </summary>
	public static Protocol_GetAnimal _messageReceive;

	/// <summary>
	/// Set in Start for the tutorial case; it also greys out the retry button.
	/// </summary>
	bool summonRabbit=false;
	/// <summary>
	/// CoCallAnimal polls this each frame, and it is raised either by a successful callback or by
	/// the preset-result path in ActionLoad.
	/// </summary>
	bool receiveResult=false;
	bool summon_retry=false;
	/// <summary>
	/// Stays -1 except on the tutorial path, where it becomes 0; it is sent in the request and
	/// stored as the animal's slot on first acquisition.
	/// </summary>
	int _slot=-1;
	
	public static PopupAniSumm _instance=null;
	void Awake () {
		_instance=this;
	}
	/// <summary>
	/// Besides clearing the preset result, this resets the shop's free-summon flag so the event
	/// summon buttons refresh as no longer free.
	/// </summary>
	void OnDestroy () {
		_messageReceive=null;
		if(PopupUpgradeShopN._instance!=null){
			PopupUpgradeShopN.freeSummon=false;
			PopupUpgradeShopN._instance.RefleshEventSummon();
		}
		if(PopupAnimalList._instance!=null){
			PopupAnimalList._instance.RefleshEventSummon();
		}
		// Only clears the static reference if it still points here, so a newer popup that has
		// already registered is not wiped.
		if(_instance==this){
			_instance=null;
		}
	}
	// Use this for initialization
	void Start () {
		// Tutorial case: the first animal is not yet owned, no preset result exists and the level
		// is 2.
		if(Global.instanse._animalLevelData[0]._upgrade==0 && _messageReceive==null && Global._level==2){
			summonRabbit=true;
		}

		_textMulti.gameObject.SetActiveRecursively(false);
		_textInfo.gameObject.SetActiveRecursively(false);

		if(Global.systemLanguage==SystemLanguage.Japanese){
			_title.font=Global.instanse._titleFont_j;
			_title.text="召喚";
			_btnText.spriteName="ok_j";
			_btnText.MakePixelPerfect();
			_btnTextRetry.spriteName="summonA_j";
			_btnTextRetry.MakePixelPerfect();
			_textInfo.font=Global.instanse._shadowFont_j;
		}

		_btnRetry.gameObject.SetActiveRecursively(false);
		_btnOk.SetActiveRecursively(false);
		_animalAnimation.SetActiveRecursively(false);

		// Placed 60 units closer on z than the shop popup so it draws in front of it.
		if(PopupUpgradeShopN._instance!=null){
			transform.localPosition=PopupUpgradeShopN._instance.transform.localPosition+new Vector3(0f,0f,-60f);
		}
		
		PopupBaseStart(true);
		_s.transform.localScale=new Vector3(445f,260f,-1f);
	}	
	void ActionLoad(){
		if(Global.instanse._soundEffect){
			audio.Play();
		}
		_slot=-1;

		if(_messageReceive==null){
			Invoke("SeverCommend",0.5f);
		}else{
			for(int i=0;i<Global.instanse._animalLevelData.Length;i++){
				// The first entry whose type matches the result's ano gets the new upgrade; if
				// none matches, _selectIndex keeps its previous value.
				if(Global.instanse._animalLevelData[i]._type==(BlockType)_messageReceive.ano){
					Global.instanse._animalLevelData[i]._upgrade=_messageReceive.upg;
					_selectIndex=i;
					break;
				}
			}
			receiveResult=true;
		}
	}
	void SeverCommend() {
		_slot=-1;

		// While the first animal is unowned at level 2 or below, the tutorial endpoint is used
		// with slot 0, so tdata is ",0".
		if(Global.instanse._animalLevelData[0]._upgrade==0 && Global._level<=2){
			_slot=0;

			string tdata=string.Empty;
			tdata+=","+_slot;
			CommandManager.instanse.AddCommend("addanib101.php",tdata,CommandDelegate_SummonsTu,true);
		}else{
			// Every field is comma-prefixed: slot, price (0 when free), story progress, language,
			// then a platform tag for premium; for example, a paid cherry summon at price 100 with
			// no story mission and language 2 sends ",-1,100,0,2".
			string tdata=string.Empty;
			tdata+=","+_slot;
			if(_summonPremium){
				if(PopupUpgradeShopN.freeSummon){
					tdata+=",0";
				}else{
					tdata+=","+Global._summonsPrice_p;
				}
			}else{
				if(PopupUpgradeShopN.freeSummon){
					tdata+=",0";
				}else{
					tdata+=","+Global._summonsPrice;
				}
			}

			// The page index is clamped into range, and the piece index is the story piece minus
			// one, floored at 0.
			XML_Page page=Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage,0,Global._storyBookData._pages.Length-1)];
			XML_Piece piece=page._piece[Mathf.Max(Global._storyBookPiece-1,0)];
			// Progress is incremented locally and sent only while the current piece is a summon
			// achievement, time remains and a piece is selected; otherwise 0 is sent.
			if(piece._type==AchievementType.eGet_Summons && Global.LeftTime(Global._storyBookTime)>0 && Global._storyBookPiece>0){
				Global._storyBookProgress++;
				tdata+=","+Global._storyBookProgress;
			}else{
				tdata+=",0";
			}
			tdata+=","+((int)Global.currLang).ToString();
			
			if(_summonPremium){
				if(Application.platform==RuntimePlatform.IPhonePlayer){
					tdata+=",J0";
				}else{
					tdata+=",J1";
				}
				CommandManager.instanse.AddCommend("getanib_minimumgold.php",tdata,CommandDelegate_Summons,true);
			}else{
				CommandManager.instanse.AddCommend("getanib.php",tdata,CommandDelegate_Summons,true);
			}
		}
	}
	/// <summary>
	/// Takes the first owned animal in _animalLevelDataOrder as the best one and reports it when it
	/// differs from the stored best or is the same type at a higher level; types at or below
	/// blockHole are never reported.
	/// </summary>
	public static void CommitBestAnimal(){
		BlockType best=BlockType.none;
		int bestLv=1;
		foreach(AnimalInfo animal in Global.instanse._animalLevelDataOrder){
			if(animal._upgrade>0){
				best=animal._type;
				bestLv=animal._upgrade;
				break;
			}
		}

		if((best!=DataManager._instance._myGameScore._bestAnimal && best>BlockType.blockHole)
		   || (best==DataManager._instance._myGameScore._bestAnimal && bestLv>DataManager._instance._myGameScore._bestAnimalLevel && best>BlockType.blockHole)){
			DataManager._instance._myGameScore._bestAnimal=best;
			DataManager._instance._myGameScore._bestAnimalLevel=bestLv;
			HSPRanking.ReportRankingScore(0,1,DataManager._instance._myGameScore.GetExdataInfo());

			// Refreshes the player's own rank row icon when the ranking view is open.
			if(ViewRank._instance!=null && ViewRank._instance._myUpRankItem!=null){
				ViewRank._instance._myUpRankItem.bestAnimal=best;
				ViewRank._instance._myUpRankItem.AnimalIconReflesh();
			}
		}
	}
	IEnumerator CommandDelegate_SummonsTu(int in_result, string in_data)	{
		if(in_result==1){
			// On success the first animal becomes level 1 in slot 0, and the best-animal check
			// runs straight away.
			Global.instanse._animalLevelData[0]._upgrade=1;
			Global.instanse._animalLevelData[0]._slot=_slot;
			
			PopupUpgradeShopN._instance.RefleshAnimal();
			receiveResult=true;
			CommitBestAnimal();
		}
		
		yield return null;
	}
	IEnumerator CommandDelegate_Summons(int in_result, string in_data)	{
		// When CheckJson returns true, the callback ends without applying anything, so
		// receiveResult is left unchanged.
		if(CommandManager.CheckJson<Protocol_GetAnimal>(in_data)){
			yield break;
		}
		if(in_result==1){
			Protocol_GetAnimal receive=JsonFx.Json.JsonReader.Deserialize<Protocol_GetAnimal>(in_data);

			for(int i=0;i<Global.instanse._animalLevelData.Length;i++){
				if(Global.instanse._animalLevelData[i]._type==(BlockType)receive.ano){
					Global.instanse._animalLevelData[i]._upgrade=receive.upg;
					// The slot is only assigned when the animal is newly acquired, at upgrade 1.
					if(receive.upg==1){
						Global.instanse._animalLevelData[i]._slot=_slot;
					}
					_selectIndex=i;
					break;
				}
			}
			receiveResult=true;

			// Premium balances come from the server's jewel value, while paid cherry summons
			// deduct the price locally; free summons change neither.
			if(_summonPremium){
				Global._gemCount=receive.jewel;
			}else if(!PopupUpgradeShopN.freeSummon){
				Global._allCherryCount-=Global._summonsPrice;
			}
		}
		
		yield return null;
	}
	
	IEnumerator CoCallAnimal () {
		while(true){
			// Polls one frame at a time until a result has been applied.
			if(receiveResult){
				break;
			}
			yield return null;
		}

		// The same table is reused for all four cover panels, with only the position changed, so
		// each panel slides out to a side one frame apart, at z from -4 to -10.
		Hashtable table=new Hashtable();
		table.Add("time",0.7f);
		table.Add("position",new Vector3(-512f,0f,-4f));
		table.Add("islocal",true);
		table.Add("easetype",iTween.EaseType.easeInBack);
		iTween.MoveTo(_s1.gameObject,table);		
		yield return null;
		
		table["position"]=new Vector3(512f,0f,-6f);
		iTween.MoveTo(_s2.gameObject,table);		
		yield return null;
		
		table["position"]=new Vector3(-512f,-150f,-8f);
		iTween.MoveTo(_s3.gameObject,table);		
		yield return null;

		table["position"]=new Vector3(512f,-150f,-10f);
		iTween.MoveTo(_s4.gameObject,table);

		if(Global.instanse._soundEffect){
			audio.Stop();
		}
		
		yield return null;
		yield return new WaitForSeconds(0.4f);
		
		_animalAnimation.SetActiveRecursively(true);
		TweenScale tScale=_animalAnimation.GetComponent<TweenScale>();
		tScale.Reset();
		tScale.Play(true);
		
		// _animal and _animal_ get identical setups: an animated AnimalMotion when the animal has
		// motion, or otherwise a static texture with any leftover AnimalMotion removed.
		_animal.material=null;
		if(Global.instanse._animalLevelData[_selectIndex]._hasMotion){
			AnimalMotion am=_animal.gameObject.GetComponent<AnimalMotion>();
			if(am==null){
				am=_animal.gameObject.AddComponent<AnimalMotion>();
			}			
			am.Init(_animal,
			        Global.instanse.GetAnimalTextureName(Global.instanse._animalLevelData[_selectIndex]._type,
			                                             Global.instanse._animalLevelData[_selectIndex]._upgrade),
			        Global.instanse._animalLevelData[_selectIndex]._motionCount,
			        Global.instanse._animalLevelData[_selectIndex]._pingpong,
			        Global.instanse._animalLevelData[_selectIndex]._motionInterval,
			        2f,
			        0);			
		}else{
			AnimalMotion am=_animal.gameObject.GetComponent<AnimalMotion>();
			if(am!=null){
				Destroy(am);
			}			
			_animal.mainTexture=Global.instanse.GetAnimalTexture(Global.instanse._animalLevelData[_selectIndex]._type,Global.instanse._animalLevelData[_selectIndex]._upgrade);
		}
		_animal.MakePixelPerfect();
		// The animal is scaled to 1.6 times its pixel-perfect size, and _animal_ copies that scale
		// below.
		_animal.transform.localScale*=1.6f;

		if(Global.instanse._animalLevelData[_selectIndex]._hasMotion){
			AnimalMotion am=_animal_.gameObject.GetComponent<AnimalMotion>();
			if(am==null){
				am=_animal_.gameObject.AddComponent<AnimalMotion>();
			}			
			am.Init(_animal_,
			        Global.instanse.GetAnimalTextureName(Global.instanse._animalLevelData[_selectIndex]._type,
			                                             Global.instanse._animalLevelData[_selectIndex]._upgrade),
			        Global.instanse._animalLevelData[_selectIndex]._motionCount,
			        Global.instanse._animalLevelData[_selectIndex]._pingpong,
			        Global.instanse._animalLevelData[_selectIndex]._motionInterval,
			        2f,
			        0);			
		}else{
			AnimalMotion am=_animal_.gameObject.GetComponent<AnimalMotion>();
			if(am!=null){
				Destroy(am);
			}			
			_animal_.mainTexture=Global.instanse.GetAnimalTexture(Global.instanse._animalLevelData[_selectIndex]._type,Global.instanse._animalLevelData[_selectIndex]._upgrade);
		}
		
		_animal_.transform.localScale=_animal.transform.localScale;
		
		_textureClass.material=null;
		// Class 1 maps to lv4 down to class 4 mapping to lv1; any other class leaves the previous
		// texture in place.
		if(Global.instanse._animalLevelData[_selectIndex]._class==1){
			_textureClass.mainTexture=Resources.Load("Texture/Public/lv4") as Texture;
		}else if(Global.instanse._animalLevelData[_selectIndex]._class==2){
			_textureClass.mainTexture=Resources.Load("Texture/Public/lv3") as Texture;
		}else if(Global.instanse._animalLevelData[_selectIndex]._class==3){
			_textureClass.mainTexture=Resources.Load("Texture/Public/lv2") as Texture;
		}else if(Global.instanse._animalLevelData[_selectIndex]._class==4){
			_textureClass.mainTexture=Resources.Load("Texture/Public/lv1") as Texture;
		}

		_textureClass.MakePixelPerfect();
		// The badge tweens from 1.3 times its natural size down to natural, starting from 0.01 so
		// it pops in.
		TweenScale scale2=_textureClass.GetComponent<TweenScale>();
		scale2.to=_textureClass.transform.localScale;
		scale2.from=scale2.to*1.3f;
		_textureClass.transform.localScale=Vector3.one*0.01f;
		scale2.Play(true);

		// x follows the animal's offset at the same 1.6 scale, and y puts the animal relative to a
		// baseline of 130; for example, a scaled height of 200 gives y = -(130 - 100) = -30.
		_animalAnimation.transform.parent.localPosition=new Vector3(Global.instanse._animalLevelData[_selectIndex]._offsetX*1.6f,-(130f-_animal.transform.localScale.y*0.5f),0f);

		Global.AudioPlay(_audioEnd);
		TweenColor color=_animal.GetComponent<TweenColor>();
		color.Reset();
		color.Play(true);
		TweenColor color_=_animal_.GetComponent<TweenColor>();
		color_.Reset();
		color_.Play(true);

		yield return new WaitForSeconds(0.1f);
		_animalAnimation.animation.Play();		
		yield return new WaitForSeconds(0.2f);
		
		_highLight.transform.localScale=Vector3.one*400f;
		_highLight.color=new Color(1f,1f,1f,0.7f);

		CommitBestAnimal();

		yield return new WaitForSeconds(1f);
		if(PopupUpgradeShopN._instance!=null){
			PopupUpgradeShopN._instance.RefleshAnimal();
		}
		if(PopupAnimalList._instance!=null){
			PopupAnimalList._instance.Reflesh();
		}

		// Repeat summons spawn a copy of the animal offset 5 units along Vector3.back that shrinks
		// from 1.6 times its size and fades from alpha 0.6 to 0.
		if(Global.instanse._animalLevelData[_selectIndex]._upgrade>1){
			GameObject effect=Instantiate(_animal.gameObject) as GameObject;
			effect.transform.parent=_animal.transform.parent;
			effect.transform.localScale=_animal.transform.localScale;
			effect.transform.rotation=_animal.transform.rotation;
			effect.transform.localPosition=_animal.transform.localPosition+Vector3.back*5f;
			TweenScale sc=effect.AddComponent<TweenScale>();
			sc.from=effect.transform.localScale*1.6f;
			sc.to=effect.transform.localScale;
			sc.duration=0.6f;
			sc.Play(true);
			TweenColor co=effect.GetComponent<TweenColor>();
			co.from=new Color(1f,1f,1f,0.6f);
			co.to=new Color(1f,1f,1f,0f);
			co.duration=0.8f;
			co.Play(true);

			if(Global.instanse._animalLevelData[_selectIndex]._hasMotion){
				// The cloned AnimalMotion is replaced with a fresh one initialised for the clone's
				// own UITexture.
				AnimalMotion am=effect.GetComponent<AnimalMotion>();
				if(am!=null){
					Destroy(am);
				}	
				am=effect.AddComponent<AnimalMotion>();
				am.Init(effect.GetComponent<UITexture>(),
				        Global.instanse.GetAnimalTextureName(Global.instanse._animalLevelData[_selectIndex]._type,
				                                             Global.instanse._animalLevelData[_selectIndex]._upgrade),
				        Global.instanse._animalLevelData[_selectIndex]._motionCount,
				        Global.instanse._animalLevelData[_selectIndex]._pingpong,
				        Global.instanse._animalLevelData[_selectIndex]._motionInterval,
				        2f,
				        0);			
			}else{
				AnimalMotion am=effect.GetComponent<AnimalMotion>();
				if(am!=null){
					Destroy(am);
				}	
				UITexture tex=effect.GetComponent<UITexture>();
				tex.mainTexture=Global.instanse.GetAnimalTexture(Global.instanse._animalLevelData[_selectIndex]._type,Global.instanse._animalLevelData[_selectIndex]._upgrade);
			}
		}

		if(Global.instanse._animalLevelData[_selectIndex]._upgrade==1){
			_textInfo.gameObject.SetActiveRecursively(true);
			if(Global.systemLanguage==SystemLanguage.Japanese){
				_textInfo.text="新しい動物!!";
			}else{
				_textInfo.text="NEW ANIMAL!!";
			}
		}else{
			_textMulti.gameObject.SetActiveRecursively(true);
			_textInfo.gameObject.SetActiveRecursively(true);

			// The gain is found by temporarily lowering the upgrade by one, recomputing the power
			// and restoring it; for example, 120 now and 100 before shows "100 +20".
			int power_now=(int)Global.GetAnimalPower(Global.instanse._animalLevelData[_selectIndex],0);
			Global.instanse._animalLevelData[_selectIndex]._upgrade--;
			int power_before=(int)Global.GetAnimalPower(Global.instanse._animalLevelData[_selectIndex],0);
			Global.instanse._animalLevelData[_selectIndex]._upgrade++;
			string power=power_before.ToString()+" +"+(power_now-power_before).ToString();

			if(Global.systemLanguage==SystemLanguage.Japanese){
				// For the listed types, specific levels (5 and 15 for the first, 5 and 10 for the
				// others) use a longer message and enlarge the label to 45.
				if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockHoonnasi){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==15){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockBanana){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==10){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockSummerBear){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==10){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockLineCony){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==10){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockLineBrown){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==10){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockSailorMoon){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==10){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else if(Global.instanse._animalLevelData[_selectIndex]._type==BlockType.blockKanahei){
					if(Global.instanse._animalLevelData[_selectIndex]._upgrade==5 || Global.instanse._animalLevelData[_selectIndex]._upgrade==10){
						_textInfo.text="変身成功!\nパワーアップ!\n"+power;
						TweenScale ts=_textInfo.transform.GetComponent<TweenScale>();
						ts.to=new Vector3(45f,45f,1f);
						ts.Reset();
						ts.Play(true);
					}else{
						_textInfo.text="パワーアップ!\n"+power;
					}
				}else{
					_textInfo.text="パワーアップ!\n"+power;
				}
			}else{
				_textInfo.text="POWER UP!\n"+power;
			}
			
			// Shows the animal's level as "X" followed by the upgrade count.
			_textMulti.text="X"+Global.instanse._animalLevelData[_selectIndex]._upgrade.ToString();
		}

		_btnOk.SetActiveRecursively(true);
		_btnRetry.gameObject.SetActiveRecursively(true);
		// Retry is disabled and greyed for the tutorial summon and for preset results.
		if(summonRabbit || _messageReceive!=null){
			_btnRetry.collider.enabled=false;
			_btnRetry.color=new Color(0.6f,0.6f,0.6f);
		}
	}
	void EndNoise(){
		StartCoroutine(CoCallAnimal());
	}
	void BtnRetry(){
		// Checks the balance of the currency this summon uses, and opens the matching
		// empty-balance popup instead of closing when it is too low.
		if(_summonPremium && Global._gemCount<Global._summonsPrice_p){
			TopUIManager.instance.OpenGemEmpty();
		}else if(!_summonPremium && Global._allCherryCount<Global._summonsPrice){
			TopUIManager.instance.OpenCherryEmpty();
		}else{
			summon_retry=true;		
			PopupBaseDestroy(false);
		}
	}
	void BtnOk(){
		PopupBaseDestroy(false);
	}
	void ActionDestroy(){
		base.ActionDestroy();

		if(summon_retry){
			// The premium flag is restored after opening the window, so the retried summon keeps
			// the same currency mode.
			bool pre=_summonPremium;
			TopUIManager.instance.OpenAniSummWindow();
			_summonPremium=pre;
		}else{
			// Without a retry, the detail window opens on the animal just summoned.
			PopupAnimalDetail._selectIndex=_selectIndex;
			PopupAnimalDetail._isMonster=false;
			TopUIManager.instance.OpenAnimalDetailWindow();
		}
	}
	void Update(){
		// Spins the highlight around z at 100 degrees per second.
		_highLight.transform.Rotate(Vector3.forward*Time.deltaTime*100f);
	}
}
