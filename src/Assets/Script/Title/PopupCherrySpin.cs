/*
 * Runs a gem-paid cherry roulette spin. BtnSpin checks the gem balance and opens a confirmation
 * whose Yes calls PlaySpin, which starts CoSpinPlay. CoSpinPlay greys out the buttons, posts the
 * spin request and polls state_result until CommandDelegate_Result has parsed the reply into
 * _result and result. It then turns the multiplier into a wheel angle through GetTargetAngle,
 * animates the wheel, and shows the reward with sound, particles and a looping rabbit animation
 * that BtnOk ends through bTryRetrySpin. Update blinks the lights at a pace set by playSpinEnd,
 * bTryRetrySpin and coSpinStart.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using JsonFx.Json;

/// <summary>
/// Reply of the spin request, filled by JsonReader in CommandDelegate_Result: coin replaces the
/// total cherry count, multi is the multiplier, and jewel and spin overwrite the gem and
/// remaining-spin counts.
/// </summary>
public class Protocol_CherrySpin
{
	public int coin;
	public int multi;
	public int jewel;
	public int spin;
}

/// <summary>
/// 팝업 CherrySpin
/// </summary>
public class PopupCherrySpin : PopupBase {

	/// <summary>
	/// Set in Awake to the most recently awakened popup so other scripts can reach it.
	/// </summary>
	public static PopupCherrySpin _instance;

	public UILabel _title;			///< title
	public UILabel _currCherryCount;///< 현재 체리 수량
	public UILabel _selectCount;	///< 선택체리 수량
	public UILabel _totalCherry;	///< 전체 체리 수량
	public Transform _spinPlane;	///< 룰렛
	public UISysFontLabel _info;	///< 정보창
	public UIButtonPoko _buttonDiamond;	///< buttonDiamond
	public UIButtonPoko _btnOk;	///< btnOk
	public UIButtonPoko _btnClose;	///< btnClose
	public UILabel _price;
	public TweenPosition _spinPos;
	public UITexture _rabbit;
	public UITexture _cherryIcon;
	public UITexture _spinBg;
	public UITexture _spin;
	public UITexture _bb;
	/// <summary>
	/// Null until CommandDelegate_Result succeeds; CoSpinPlay reads its coin only after its wait
	/// loop, so by then it is set.
	/// </summary>
	private Protocol_CherrySpin _result = null;
	public UISprite[] _light;

	bool coSpinStart2;
	bool coSpinStart;
	bool playSpinEnd;
	string info = string.Empty;	///< 안내메세지

	/// <summary>
	/// Cleared at the start of CoSpinPlay and set by the callback on a successful reply; the
	/// coroutine yields a frame at a time until it flips.
	/// </summary>
	bool state_result;

	bool playAllEnd;

	/// <summary>
	/// resultCherry is 1000 times the multiplier, and result is the multiplier itself, compared
	/// against the wheel values 3, 5, 7, 10, 30 and 100.
	/// </summary>
	int resultCherry;
	float result;

	int levelBonus;
	Texture _textureCherry;
	Texture _textureRabbit;
	Texture _textureSpinBg;
	Texture _textureSpin;
	AudioClip audioSpinEnd;
	AudioClip audioSpinEndRain;
	public UISprite _btnOkText;

	/// <summary>
	/// The two frames the result loop alternates between, loaded according to result and released
	/// in OnDestroy when non-null.
	/// </summary>
	Texture[] rabbit = new Texture[2];

	int gemCost = 5;

	/// <summary>
	/// Set by BtnOk to end the rabbit loop in CoSpinPlay and cleared by PlaySpin; while set and no
	/// spin has ended, Update blinks the lights faster.
	/// </summary>
	bool bTryRetrySpin;

	int saveAllCherryCount;

	GameObject particle;

	public PopupCherrySpin() {}

	/// <summary>
	/// Offset added to Global.GetTime() in CantSpin before taking the remainder of 86400.
	/// </summary>
	static int tt = 14400;
	/// <summary>
	/// Grows in Update; the parity of (int)(lightTimer * 2) picks which light sprites are on.
	/// </summary>
	float lightTimer;
	/// <summary>
	/// 인스턴스
	/// </summary>
	void Awake()
	{
		_instance = this;
	}

	public void BtnClose() {
		End();
	}

	/// <summary>
	/// Tints this object's widget, then recurses depth-first into every child, so a button's
	/// background and label change together; objects without a UIWidget are skipped but their
	/// children are still visited.
	/// </summary>
	void SetButtonColor( GameObject in_button, Color in_color ) {
		UIWidget w1 = in_button.GetComponent<UIWidget>();
		if( w1 != null ) {
			w1.color = in_color;
		}
		
		for( int i = 0; i < in_button.transform.childCount; i++ ) {
			SetButtonColor( in_button.transform.GetChild( i ).gameObject, in_color );
		}
	}


	/// <summary>
	/// 팝업 종료
	/// </summary>
	void End() {
		if( particle != null ) {
			Destroy( particle );
			particle = null;
		}

		PopupBaseDestroy(false);		
	}

	/// <summary>
	/// The confirmation calls PlaySpin on this object by name when accepted; no gems are taken
	/// here, since the server reply's jewel sets the new balance.
	/// </summary>
	void BtnSpin() {
		if( Global._gemCount >= gemCost ) {
			PopupMessage pop = TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eMessageBox_CherrySpinAlert), BoxType.eImageText_OK, "Gem", false, false );
			pop.receiveObj = this.gameObject;
			pop.functionYes = "PlaySpin";
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	/// <summary>
	/// The flag must be cleared first, or a value left true by BtnOk would end the new rabbit loop
	/// after its first wait.
	/// </summary>
	void PlaySpin() {
		bTryRetrySpin = false;
		StartCoroutine( CoSpinPlay() );
	}

	/// <summary>
	/// Loads the shared textures and sounds. When no spins remain it shows the countdown and
	/// disables the spin button; otherwise it shows the remaining spin count.
	/// </summary>
	void Start() {
		_textureCherry = Resources.Load( "Texture/LuckySpin/cherryIcon" ) as Texture;
		_textureSpinBg = Resources.Load( "Texture/LuckySpin/spinM2" ) as Texture;
		_textureSpin = Resources.Load( "Texture/LuckySpin/spinBg3" ) as Texture;
		audioSpinEnd = Resources.Load( "Audio/spin_result" ) as AudioClip;
		audioSpinEndRain = Resources.Load( "Audio/cherry rain" ) as AudioClip;

		rabbit[0] = null;
		rabbit[1] = null;

		_cherryIcon.mainTexture = _textureCherry;
		_spinBg.mainTexture = _textureSpinBg;
		_spin.mainTexture = _textureSpin;

		if(Global.systemLanguage == SystemLanguage.Japanese )
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "チェリールーレット";
			_title.SpacingX = -5;
			_title.MakePixelPerfect();

			_btnOkText.spriteName = "ok_j";
			_btnOkText.MakePixelPerfect();
		}


		if( Global._djspin <= 0 ) {
			CantSpin();
		} else {
			info = Global.instanse.GetString(EString.eCherrySpin_B_Des);
			_info.Text = info.Replace( "[0]", Global._djspin.ToString() );
		}
		// N0 adds group separators, so in an English culture this shows "1,000".
		System.String s = System.String.Format( "{0:N0}", 1000 );
		_currCherryCount.text = s;

		// Moves the popup to z -400 while a PopupAniSumm instance exists.
		if( PopupAniSumm._instance != null ) {
			transform.localPosition = new Vector3( 0, 0, -400 );
		}

		PopupBaseStart(true);

	}

	void OnApplicationPause( bool pause ) {
		if( pause ) {

		} else {
		}
	}

	/// <summary>
	/// Shows the time left until the offset clock passes 86400. For example, (GetTime() + tt) %
	/// 86400 = 82800 gives limit 3600, so hour 1 and minute 0. The template gets the spin count in
	/// [0], the hours in [1] and the minutes in [2].
	/// </summary>
	void CantSpin() {
		int now = ( Global.GetTime() + tt ) % 86400;
		int limit = 86400 - now;
		int hour = limit / 3600;
		int minute = limit % 3600 / 60;
		info = Global.instanse.GetString(EString.eCherrySpin_E_Des);
		info = info.Replace( "[0]", Global._cherrySpinCount.ToString() ).Replace( "[1]", hour.ToString() ).Replace( "[2]", minute.ToString() );
		_info.Text = info;

		// Greying the button and disabling its collider stops clicks from reaching BtnSpin.
		SetButtonColor( _buttonDiamond.gameObject, new Color( 0.7f, 0.7f, 0.7f, 1.0f ) );
		_buttonDiamond.collider.enabled = false;

	}

	/// <summary>
	/// Both the spin and close buttons stay disabled for the whole request and animation, so the
	/// popup cannot be closed or spun again mid-spin.
	/// </summary>
	IEnumerator CoSpinPlay() {
		state_result = false;
		playSpinEnd = false;


		_rabbit.mainTexture = Resources.Load( "Texture/LuckySpin/rb1" ) as Texture;
		_rabbit.MakePixelPerfect();
		_bb.gameObject.SetActive( false );




		SetButtonColor( _buttonDiamond.gameObject, new Color( 0.7f, 0.7f, 0.7f, 1.0f ) );
		_buttonDiamond.collider.enabled = false;
		SetButtonColor( _btnClose.gameObject, new Color( 0.7f, 0.7f, 0.7f, 1.0f ) );
		_btnClose.collider.enabled = false;

		System.String s = System.String.Format( "{0:N0}", 1000 );
		_currCherryCount.text = s;

		_totalCherry.text = "?";
		_selectCount.text = "?";
		_selectCount.transform.localScale = new Vector3( 66, 66, 0 );

		string data = string.Empty;

		// The payload is ",5,J0" in the Windows editor and ",5,J1" elsewhere.
		data += ",5";

		if( Application.platform == RuntimePlatform.WindowsEditor ) {
			data += ",J0";
		} else {
			data += ",J1";
		}

		CommandManager.instanse.AddCommend( "getcoinspin.php", data, CommandDelegate_Result, true );

		while( state_result == false ) {
			yield return null;
		}

		float angle = 0;
		float targetAngle = 0;
		float timer;

		targetAngle = this.GetTargetAngle();

		timer = 0;
		// The spin has two phases. While more than 720 degrees remain, the wheel turns at a
		// constant speed of (target - 720) / 3 degrees per second; for example, a target of 2280
		// gives 520 deg/s for about 3 s. In the last 720 degrees, angle stays fixed and tAngle
		// eases from it to the target as sin(timer) goes from 0 to 1. ss starts at speed/720 (0.72
		// here) and drops by 0.2 per second down to 0.2, so the ease slows until timer reaches
		// π/2.
		float leftS = 2*360;
		float speed = (targetAngle - leftS) / 3;
		float ss = speed / leftS;
		float tAngle = 0;
		float tAngleDelta = 0;

		float audioAngle=0;

		while( true ) {
			if( (targetAngle-angle) < leftS ) {
				ss -= Time.deltaTime * 0.2f;
				if( ss < 0.2f ) {
					ss = 0.2f;
				}
				timer += Time.deltaTime * ss;
				if( timer >= Mathf.PI / 2 ) {
					timer = Mathf.PI / 2;
				}
				
				tAngleDelta = (Mathf.Lerp( angle, targetAngle, Mathf.Sin( timer ) )-tAngle);
				tAngle += tAngleDelta;

				_spinPlane.rotation = Quaternion.Euler( Vector3.forward * ( tAngle ) );
				if( timer >= Mathf.PI / 2 ) {
					break;
				}
			} else {
				tAngleDelta = Time.deltaTime * speed;
				angle += tAngleDelta;
				tAngle = angle;
				_spinPlane.rotation = Quaternion.Euler( Vector3.forward * ( tAngle ) );
			}

			// A tick plays roughly every 80 degrees of rotation when sound effects are on; while
			// the clip is still playing, the angle keeps adding up until it can play.
			audioAngle += tAngleDelta;


			if ( audioAngle>80.0f && Global.instanse._soundEffect && !audio.isPlaying) {
				audioAngle = 0f;
				audio.Play();
			}

			yield return null;
		}

		_selectCount.text = result.ToString();
		if( result < 1 ) {
			_selectCount.transform.localScale = new Vector3( 50, 50, 0 );
		} else {
			_selectCount.transform.localScale = new Vector3( 66, 66, 0 );
		}

		_totalCherry.text = string.Format( "{0}", resultCherry.ToString( "#,##0" ) );

		// The diamond button is restored and re-enabled but hidden; BtnOk shows it again for the
		// next spin.
		SetButtonColor( _buttonDiamond.gameObject, new Color( 1f, 1f, 1f, 1f ) );
		_buttonDiamond.collider.enabled = true;
		_buttonDiamond.gameObject.SetActive( false );

		_btnOk.gameObject.SetActive( true );

		SetButtonColor( _btnClose.gameObject, new Color( 1f, 1f, 1f, 1f ) );
		_btnClose.collider.enabled = true;
		_btnClose.gameObject.SetActive( true );

		// The server's coin total replaces the local count instead of being added to it.
		Global._allCherryCount = _result.coin;

		if( result >= 30 ) {
			Global.AudioPlay( audioSpinEndRain );
		} else {
			Global.AudioPlay( audioSpinEnd );
		}

		info = Global.instanse.GetString(EString.eCherrySpin_A_Des);
		info = info.Replace( "[0]", _totalCherry.text );
		info = info.Replace( "[1]", Global._djspin.ToString() );
		_info.Text = info;
		
		// Frame pairs: 3 or below uses rb1/rb6, 5/7/10 uses rb1/rb2, and 30/100 uses rb1/rb3. Any
		// other value leaves the array as it was.
		if (result <= 3) {
			rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
			rabbit[1] = Resources.Load("Texture/LuckySpin/rb6") as Texture;
		} else if (result == 5 || result == 7 || result == 10) {
			rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
			rabbit[1] = Resources.Load("Texture/LuckySpin/rb2") as Texture;
		} else if (result == 30 || result == 100) {
			rabbit[0] = Resources.Load("Texture/LuckySpin/rb1") as Texture;
			rabbit[1] = Resources.Load("Texture/LuckySpin/rb3") as Texture;
		}

		// Results of 30 or more get the cherry particle; results from above 3 up to 30 get the
		// plain one. It is kept in particle so BtnOk or End can destroy it.
		if( result > 3 ) {
			if( result >= 30 ) {
				GameObject prefab = Resources.Load( "Prefab/Particle Cherry" ) as GameObject;
				particle = null;
				particle = Instantiate( prefab ) as GameObject;
				particle.transform.position = new Vector3( 0, 2.5f, 2.3f );
			} else {
				GameObject prefab = Resources.Load( "Prefab/Particle" ) as GameObject;
				particle = null;
				particle = Instantiate( prefab ) as GameObject;
				particle.transform.position = new Vector3( 0, 2.5f, 1.0f );
			}
		}
		
		int index = 0;

		// Low results show _bb and finish at once. Higher results swap rabbit frames every 0.5 s
		// until BtnOk sets the flag; because the flag is checked after each wait, exit can lag by
		// up to 0.5 s.
		if (result <= 3) {
			_bb.gameObject.SetActive(true);
		} else {
			while (true) {
				_rabbit.mainTexture = rabbit[index % 2];
				_rabbit.MakePixelPerfect();
				
				index++;

				yield return new WaitForSeconds(0.5f);

				if (bTryRetrySpin) {
					break;
				}
			}
		}

		// For results above 3 this is reached only after BtnOk; from then until the next spin,
		// Update blinks all lights in unison.
		playSpinEnd = true;
		
		yield return null;
	}

	/// <summary>
	/// Six full turns (2160 degrees) plus a random offset inside the segment for result. For
	/// example, 30 lands between 2215 and 2235 degrees; any value not listed gives exactly 2160.
	/// </summary>
	float GetTargetAngle() {
		float targetAngle = 360 * 6;
		
		if( result == 3 ) {
			targetAngle += UnityEngine.Random.Range( 110f, 130f );
		} else if( result == 5 ) {
			targetAngle += UnityEngine.Random.Range( 290f, 310f );
		} else if( result == 7 ) {
			targetAngle += UnityEngine.Random.Range( 230f, 250f );
		} else if( result == 10 ) {
			targetAngle += UnityEngine.Random.Range( -10f, 10f );
		} else if( result == 30 ) {
			targetAngle += UnityEngine.Random.Range( 55f, 75f );
		} else if( result == 100 ) {
			targetAngle += UnityEngine.Random.Range( 170f, 190f );
		}
		return targetAngle;
	}
	
	/// <summary>
	/// When CheckJson returns true, nothing changes and state_result stays false. For example,
	/// multi 5 gives resultCherry 5000 and result 5. The gem and spin counts are overwritten with
	/// the server's values.
	/// </summary>
	IEnumerator CommandDelegate_Result( int in_result, string in_data ) {
		if( CommandManager.CheckJson<Protocol_CherrySpin>( in_data ) == true ) {
			yield break;
		}

		if( in_result == 1 ) {
			_result = JsonReader.Deserialize<Protocol_CherrySpin>( in_data );
			resultCherry = 1000 * _result.multi;
			result = _result.multi;

			Global._gemCount = _result.jewel;
			Global._djspin = _result.spin;

			state_result = true;
		}

		yield return null;
	}

	/// <summary>
	/// Ends the rabbit loop through the flag and resets the display for another spin. If no spins
	/// remain, CantSpin greys the button out again.
	/// </summary>
	void BtnOk() {
		bTryRetrySpin = true;

		_rabbit.mainTexture = Resources.Load( "Texture/LuckySpin/rb1" ) as Texture;
		_rabbit.MakePixelPerfect();
		_totalCherry.text = "?";
		_selectCount.text = "?";
		_spin.transform.localRotation = Quaternion.FromToRotation( new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
		_spin.material.mainTexture = _textureSpin;

		_btnOk.gameObject.SetActive( false );

		_buttonDiamond.gameObject.SetActive( true );

		info = Global.instanse.GetString(EString.eCherrySpin_B_Des);
		_info.Text = info.Replace( "[0]", Global._djspin.ToString() );

		if( Global._djspin <= 0 ) {
			CantSpin();
		}
		if( particle != null ) {
			Destroy( particle );
			particle = null;
		}
	}
	
	/// <summary>
	/// After a spin ends, all lights share one sprite and flip every 0.25 s, since lightTimer gains
	/// 2 per second and its doubled integer part changes every 0.5 units. Otherwise even and odd
	/// lights alternate, flipping every 1 s at the 0.5 rate, or every 0.25 s while bTryRetrySpin or
	/// coSpinStart is set.
	/// </summary>
	void Update() {
		if( playSpinEnd ) {
			lightTimer += Time.deltaTime * 2;
			for( int i = 0; i < _light.Length; i++ ) {
				if( (int)(lightTimer * 2) % 2 == 1 ) {
					_light[i].spriteName = "spinLightOff";
					_light[i].MakePixelPerfect();
				} else {
					_light[i].spriteName = "spinLightOn";
					_light[i].MakePixelPerfect();
				}
			}
		} else {
			if( bTryRetrySpin == true ) {
				lightTimer += Time.deltaTime * 2;
			} else if( coSpinStart == true ) {
				lightTimer += Time.deltaTime * 2;
			} else { 
				lightTimer += Time.deltaTime * 0.5f;
			}
			
			for( int i = 0; i < _light.Length; i++ ) {
				if( (int)(lightTimer * 2) % 2 == 1 ) {
					if( i % 2 == 1 ) {
						_light[i].spriteName = "spinLightOff";
					} else {
						_light[i].spriteName = "spinLightOn";
					}
					_light[i].MakePixelPerfect();
				} else { 
					if( i % 2 == 0 ) {
						_light[i].spriteName = "spinLightOff";
					} else {
						_light[i].spriteName = "spinLightOn";
					}
					_light[i].MakePixelPerfect();
				}
			}
		}
	}

	/// <summary>
	/// The rabbit frames are released only when a result has loaded them.
	/// </summary>
	void OnDestroy() {
		Resources.UnloadAsset( _textureCherry );
		Resources.UnloadAsset( _textureSpin );
		Resources.UnloadAsset( _textureSpinBg );
		if( rabbit[0] != null ) {
			Resources.UnloadAsset( rabbit[0] );
		}
		if( rabbit[1] != null ) {
			Resources.UnloadAsset( rabbit[1] );
		}
	}

}
