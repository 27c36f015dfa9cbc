/*
 * Flies a stone along a fixed curved path. If it touches the front target enemy on the way down,
 * it deals damage, adds score and removes itself. Every live stone is kept in a shared static
 * list: Start adds it and OnDestroy removes it, and the list size at launch slows each later
 * stone. Start runs as a coroutine in three stages: a spinning rise to the path midpoint, then a
 * tilted descent that checks for hits, then a physics drop if nothing was hit.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
public class BlockStone : MonoBehaviour
{
	[System.NonSerialized]
	public Transform			_transform;
	public Texture2D			_texture;
	private Collider			_collider;
	public GameObject			_objEffect;

	public static List<BlockStone>		_stoneList = new List<BlockStone>();

	void Awake()
	{
		_transform = transform;
		_collider = collider;
	}
	void OnDestroy()
	{
		_stoneList.Remove(this);
	}
	// Use this for initialization
	IEnumerator Start ()
	{
		renderer.material.mainTexture = _texture;
		_stoneList.Add(this);

		Vector3[] path = 
		{
			_transform.localPosition,
			new Vector3(183f,612f,-323f),
			new Vector3(154f,811f,451f),
		};
		Vector3[] outPath = iTween.PathControlPointGenerator(path);

		float pos = 0f;
		// Each stone already in the list lowers the rise rate by 0.15 per second, so the first
		// stone rises at 0.5, the second at 0.35 and the third at 0.2.
		float addDelta = (_stoneList.Count-1) * 0.15f;

		yield return new WaitForSeconds(0.1f);

		while(true)
		{
			pos += Global._deltaTime * ( 0.5f - addDelta );
			// The eased value sin(pi*0.5)*0.5 is exactly 0.5, the path midpoint where the second
			// stage starts, so the handoff does not jump.
			if( pos >= 0.5f )
			{
				pos = 0.5f;
				_transform.localPosition = iTween.Interp( outPath, Mathf.Sin(Mathf.PI*pos) * 0.5f );
				break;
			}
			else
			{
				float ratio = Mathf.Sin(Mathf.PI*pos) * 0.5f;
				// The spin follows the same eased ratio and reaches -180 degrees at the midpoint.
				_transform.localRotation = Quaternion.Euler(new Vector3( 0f, -360f * ratio, 0f ));
				_transform.localPosition = iTween.Interp( outPath, ratio );
			}
			yield return 0;
		}

		_transform.localRotation = Quaternion.Euler(new Vector3( 30f, 0f, 0f ));

		while(true)
		{
			pos += Global._deltaTime;
			if( pos >= 1f )
			{
				pos = 1f;
				Vector3 beforePos = _transform.localPosition;
				_transform.localPosition = iTween.Interp( outPath, pos );
				
				rigidbody.isKinematic = false;
				// The last frame's step becomes the starting velocity, so the stone keeps moving
				// when physics takes over.
				rigidbody.velocity = _transform.localPosition - beforePos;
				break;
			}
			else
			{
				if( EnemyManager.instanse._targetEnemy.Count > 0 )
				{
					// Hits are tested only in this second stage, as overlapping world-space bounds
					// against the front target's collider.
					if( _collider.bounds.Intersects( EnemyManager.instanse._targetEnemy[0]._rigidbody.collider.bounds) )
					{
						Instantiate( _objEffect, _transform.position, Quaternion.identity );

						// 毒状態ならダメージ増加
						float damage = Global.stoneDamage;
						if( EnemyManager.instanse._poisoned )
						{
							damage += damage * Global.damageRatioByPoisoned;
						}
						// スコア
						float score = Global.stoneScore;
						if( EnemyManager.instanse._poisoned )
						{
							score += score * Global.damageRatioByPoisoned;
						}
						Global._debugAnimalScore += (int)score;
						Global._score += (int)score;
						EnemyManager.instanse._targetEnemy[0].OnDamage( damage, score );
						Global.AudioPlay(Global.instanse._audioHitStone);
						
						Destroy (gameObject);
						yield break;
					}
				}

				_transform.localPosition = iTween.Interp( outPath, pos );
			}
			yield return 0;
		}
		yield return new WaitForSeconds(2f);
		Destroy (gameObject);
	}
}
