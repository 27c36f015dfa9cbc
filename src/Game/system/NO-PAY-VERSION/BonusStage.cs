/*
 * Drives the bonus stage scene in one of two modes, chosen by whether danceAnimal1 is assigned: a
 * static night-animal lineup or an animated mirror-ball show. Start sets up the chosen mode,
 * Update animates only the mirror-ball mode, and OnDestroy unloads the textures Start loaded from
 * Resources. Update and OnDestroy tell the modes apart by whether animalTexture is set, so that
 * field also serves as the mode flag.
 */
using UnityEngine;


public class BonusStage : MonoBehaviour {

	// アニマル
	public GameObject			danceAnimal1;
	public GameObject			danceAnimal2;
	public GameObject			danceAnimal3;
	public GameObject			danceAnimal4;
	public GameObject			danceAnimal5;
	public GameObject			danceAnimal6;
	public GameObject			danceAnimal7;
	public GameObject			danceAnimal8;
	public GameObject			danceAnimal9;
	public GameObject			danceAnimal10;
	
	public Transform			spotLight1;
	public Transform			spotLight2;
	public Transform			spotLight3;

	public GameObject			mirrorBall1;
	public GameObject			mirrorBall2;
	public GameObject			mirrorBallLight1;
	public GameObject			mirrorBallLight2;

	private Texture				animalTexture;
	private Texture				animalTexture2;

	// ミラーボールのライトのTexture
	private Texture[]			mirrorBallTexture = new Texture[2];
	// ミラーボールのライトのTexture切り替え
	private bool				mirrorBallIndex = false;
	/// <summary>
	/// Seconds since the last texture swap, counted in unscaled time.
	/// </summary>
	private float				mirrorBallTimer = 0f;

	// Use this for initialization
	void Start () {
		// 夜のアニマルパターン
		if( danceAnimal1 != null )
		{
			// アニマル
			danceAnimal4.gameObject.SetActive(false);
			danceAnimal5.gameObject.SetActive(false);
			danceAnimal6.gameObject.SetActive(false);
			danceAnimal7.gameObject.SetActive(false);
			danceAnimal8.gameObject.SetActive(false);
			danceAnimal10.gameObject.SetActive(false);

			// アニマル
			animalTexture = Resources.Load("Texture/Animal/NightAnimals") as Texture;
			danceAnimal1.renderer.material.mainTexture = animalTexture;
			danceAnimal2.renderer.material.mainTexture = animalTexture;
			danceAnimal3.renderer.material.mainTexture = animalTexture;
			// フーナシ表記が必要な言語
			if( Global.systemLanguage == SystemLanguage.Japanese && Global._hunashi == 1 )
			{
				// In this case animal 4, with its own texture, replaces the first animal, and
				// animalTexture now holds that second texture.
				danceAnimal1.gameObject.SetActive(false);
				animalTexture = Resources.Load("Texture/Animal/NightHoonnasi1") as Texture;
				danceAnimal4.renderer.material.mainTexture = animalTexture;
				danceAnimal4.gameObject.SetActive(true);
			}
			// コラボ版の時だけ
			if( Global._callanix == 1 )
			{
				// Shifts the three animals sideways and shows animal 10.
				danceAnimal1.transform.localPosition = new Vector3( -50f, 0f, 0f );
				danceAnimal2.transform.localPosition = new Vector3( -120f, 0f, 0f );
				danceAnimal3.transform.localPosition = new Vector3( 50f, 0f, 0f );
				danceAnimal10.gameObject.SetActive(true);
			}
		}
		else
		{
			// ミラーボール
			mirrorBallTexture[0] = Resources.Load("Texture/MirrorBall1") as Texture;
			mirrorBallTexture[1] = Resources.Load("Texture/MirrorBall2") as Texture;
		}
	}

	void OnDestroy()
	{
		if( animalTexture2 != null )
		{
			Resources.UnloadAsset(animalTexture2);
		}
		// A set animalTexture means the animal mode ran, so the mirror-ball textures were never
		// loaded and are skipped.
		if( animalTexture != null )
		{
			Resources.UnloadAsset(animalTexture);
		}
		else
		{
			// ミラーボール
			for(int a=0;a<2; a++ )
			{
				Resources.UnloadAsset(mirrorBallTexture[a]);
			}
		}
	}
	// Update is called once per frame
	void Update ()
	{
		// 夜のアニマルパターン
		if( animalTexture!=null )
		{
			return;
		}

		// Both light beams turn at 40 degrees per second of unscaled time, so slowed game time
		// does not slow them.
		mirrorBallLight1.transform.Rotate( Vector3.forward * Global._deltaTimeNoScale * 40f );
		mirrorBallLight2.transform.Rotate( Vector3.forward * Global._deltaTimeNoScale * 40f );

		mirrorBallTimer += Global._deltaTimeNoScale;
		// About ten times a second the two balls trade textures.
		if( mirrorBallTimer > 0.1f )
		{
			mirrorBallIndex = !mirrorBallIndex;
			
			// Texture切り換え
			if( mirrorBallIndex )
			{
				mirrorBall1.renderer.material.mainTexture = mirrorBallTexture[0];
				mirrorBall2.renderer.material.mainTexture = mirrorBallTexture[1];
			}
			else
			{
				mirrorBall1.renderer.material.mainTexture = mirrorBallTexture[1];
				mirrorBall2.renderer.material.mainTexture = mirrorBallTexture[0];
			}
			mirrorBallTimer = 0f;
		}
		// The spotlights swing on sine waves driven by scaled Time.time: light 1 between 9 and 25
		// degrees, light 2 between -3 and 3, and light 3 between 336 and 350.
		spotLight1.rotation = Quaternion.Euler(0, 0,17f+ Mathf.Sin(Time.time*10)*8f );
		spotLight2.rotation = Quaternion.Euler(0, 0, Mathf.Sin(Time.time*4)*3f );
		spotLight3.rotation = Quaternion.Euler(0, 0,343f+ Mathf.Sin(Time.time*8)*7f );
	}
}
