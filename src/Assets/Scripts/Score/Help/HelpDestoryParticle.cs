/*
 * Checks the required ParticleSystem every 0.2 seconds and destroys the game object once no
 * particle is alive.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class HelpDestoryParticle : MonoBehaviour
{
	
	IEnumerator Start ()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.2f);
			if( particleSystem.IsAlive() == false )
			{
				Destroy(gameObject);
				break;
			}	
		}
		
		yield return null;
	}		
}
