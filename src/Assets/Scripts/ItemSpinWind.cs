/*
 * Pushes every rigidbody touching this collider in a swirl: sideways to its offset, pulled back
 * toward this object, scaled by a random per-instance power and PopupItemSpin._power.
 */
using UnityEngine;
using System;

public class ItemSpinWind : MonoBehaviour
{
	float power = 2.5f;
	void Start ()
	{
		power = UnityEngine.Random.Range(2.3f, 2.6f);
	}
	
	void OnCollisionStay(Collision collisionInfo){
		if( collisionInfo.rigidbody ){
			Vector3 dir = collisionInfo.transform.position - transform.position;
			dir = Vector3.Cross(Vector3.forward, dir.normalized) - dir*0.7f;
			
			collisionInfo.rigidbody.AddForce( dir*power*PopupItemSpin._power );
			
		}
	}
}
