/*
 * Ice overlay counted in EnemyManager._iceCount from Start to OnDestroy; OnPang spawns a break
 * effect, plays a sound, destroys itself and adds score.
 */
using UnityEngine;

public class BlockIce : MonoBehaviour 
{
	void Start() {
		EnemyManager._iceCount++;
		
		transform.localScale = Global._blockAnimalSize;
	}
	
	public void OnPang() {
		GameObject obj = Instantiate( BlockManager.instanse._objIceBreakEffect ) as GameObject;
		obj.transform.position = transform.position + Vector3.back * 0.1f;
		Global.AudioPlay( Global.instanse._audioGlassBreak );
		
		Destroy( gameObject );
		
		
		UIManager.instanse.AddScore( Global.iceScore, transform.position + Vector3.back * 0.1f, 50 );
	}
	
	void OnDestroy() {
		EnemyManager._iceCount--;
	}
}
