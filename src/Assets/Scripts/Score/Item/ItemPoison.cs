/*
 * Poisons the first target enemy over time. While EnemyManager is flagged as poisoned, each cycle
 * adds the damage to the score, damages the enemy, tints it purple for 0.5 seconds, then waits 2
 * more seconds. This repeats until the configured attack count runs out or the game ends. Then the
 * flag clears, the particles stop and die out, and the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class ItemPoison : MonoBehaviour {
	
	[System.NonSerialized]
	public int damage = 10;
	
	int attackCount = 4;
	
	
	
	
	// Use this for initialization
	
	IEnumerator Start ()
	{
		{
			attackCount = Global.instanse._animalProperty_PosionCount;
			EnemyManager.instanse._poisoned = true;
			
			while(true)
			{
				if(GameManager.instanse._state == GameState.eEnd ) break;
				
				if( EnemyManager.instanse._targetEnemy.Count > 0 )
				{
					float score = damage;
					Global._debugAnimalScore += (int)(score);
					Global._score += (int)(score);
					
					EnemyManager.instanse._targetEnemy[0].OnDamage(damage, score);		
					if(EnemyManager.instanse._targetEnemy.Count > 0 )EnemyManager.instanse._targetEnemy[0].SetColor(new Color(0.7294118f,0.1803922f,1f));
					yield return new WaitForSeconds(0.5f);
					
					if(EnemyManager.instanse._targetEnemy.Count > 0 )EnemyManager.instanse._targetEnemy[0].SetColor(Color.white);
					
					yield return new WaitForSeconds(2.0f);
					
					// Counts down only after a hit; with no target the loop waits frame by frame
					// without spending an attack.
					attackCount -- ;
					
				}
				
				yield return null;
				
				if(attackCount <= 0){
					break;
				}
			}
		}
		
		EnemyManager.instanse._poisoned = false;
		
		ParticleSystem particle = GetComponent<ParticleSystem>();
		particle.Stop();
		while(particleSystem.IsAlive()){
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
}
