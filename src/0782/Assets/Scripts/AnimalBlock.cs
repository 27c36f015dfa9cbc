/*
 * Flies the block that carries an animal along a fixed curve and then releases the current
 * Animal's attack. Start registers the block and computes the power at upgrade 0, including the
 * double-attack ratio. While that power covers the total energy of the targets, it adds bosses,
 * then textures the block and moves it along an iTween path to 0.65 of the way. Finally it hides
 * the model, calls StartAttack on Animal._currentAnimal and destroys itself, so an Animal must
 * have awoken before this block starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimalBlock : MonoBehaviour {
    //---------------------------------------------------------------------
    // 静的メンバ変数
    //---------------------------------------------------------------------

    public static List<AnimalBlock> _animalBlockList = new List<AnimalBlock>();
	
	//---------------------------------------------------------------------
    // 公開メンバ変数
    //---------------------------------------------------------------------
	
	[System.NonSerialized] public Transform _transform;
	[System.NonSerialized] public AnimalInfo _info;
	
	//---------------------------------------------------------------------
    // 非公開メンバ変数
    //---------------------------------------------------------------------

    GameObject _blockModel;
	[System.NonSerialized] public Vector3 _startPos = Vector3.zero;
	
	//---------------------------------------------------------------------
    // 初期化
    //---------------------------------------------------------------------

    void Awake() {
        _transform = transform;
        _blockModel = _transform.FindChild("block model").gameObject;
    }
	
	//---------------------------------------------------------------------
	// 解放時
	//---------------------------------------------------------------------
	
	void OnDestroy() {
        _animalBlockList.Remove(this);
    }
	
	//---------------------------------------------------------------------
	// 開始処理
	//---------------------------------------------------------------------
	
	IEnumerator Start() {
        _animalBlockList.Add(this);
		
		float power = Global.GetAnimalPower(_info, 0);
		
		//ダブルアタックの場合は２体目の場合威力を変える
		if(_info._property == AnimalProperty.DOUBLEATTACK && Animal._currentAnimal.attackedCount > 0){
			if(_info._propertyPower == 1){
				power = power * Global.damageRatioByDoubleAttackLOW;
			}
			else if(_info._propertyPower == 2){
				power = power * Global.damageRatioByDoubleAttackMED;
			}
			else{
				power = power * Global.damageRatioByDoubleAttackADV;
			}
		}
		else if(_info._property2 == AnimalProperty.DOUBLEATTACK && Animal._currentAnimal.attackedCount > 0){
			if(_info._propertyPower2 == 1){
				power = power * Global.damageRatioByDoubleAttackLOW;
			}
			else if(_info._propertyPower2 == 2){
				power = power * Global.damageRatioByDoubleAttackMED;
			}
			else{
				power = power * Global.damageRatioByDoubleAttackADV;
			}
		}
		
		//最大の時に追加ボスを追加させる
		float allEnergy = 0;
		foreach(Boss boss in EnemyManager.instanse._targetEnemy){
			allEnergy += boss._energy;
		}
		
		//すべてのエネルギーよりも高い場合ボスを生成する
		for(int i = 0; i < 4; i ++){
			if(power >= allEnergy){
				EnemyManager.instanse.MakeBoss();
			}
			else{
				break;
			}
			
			//通知力より多い場合更に生成(最大５体まで生成可能ボスは霊獣含めて）
			allEnergy += Global.instanse._bossData[EnemyManager.instanse.indexCount - 1]._startEnergy;
		}
		
		//パスを生成
		Vector3[] path = new Vector3[]{_transform.localPosition, new Vector3(-183.0f, 612.0f, -323.0f), new Vector3(-362.0f, 750.0f, 144.0f), new Vector3(-100.0f, 679.0f, 300.0f), new Vector3(600.0f, 679.0f, 300.0f)};
		// PathControlPointGenerator adds the end control points that iTween.Interp needs for a
		// path through these five points.
		Vector3[] outPath = iTween.PathControlPointGenerator(path);

		//パスに沿ってゆっくりムーブしていく
		float pos = 0;
		
		//テクスチャの生成
		if(_info._type == BlockType.eMonsterFriend){
			_blockModel.renderer.material.mainTexture = Resources.Load("Texture/Block/blockM") as Texture;
			_blockModel.renderer.material.SetTexture("_DecalTex", Resources.Load("AnimalIcon/" + string.Format("{0:D3}", Global._bossSlot)) as Texture);
		}
		else{
			_blockModel.renderer.material.mainTexture = Resources.Load("Texture/Block/blockL" + _info._class) as Texture;
			_blockModel.renderer.material.SetTexture("_DecalTex", Global.instanse.GetAnimalIconTexture(_info._type, _info._upgrade, false));
		}

        // Each block already listed lowers the speed by 0.1, so the second block moves at 0.3 and
        // then 0.4 per second.
        float addDelta = (_animalBlockList.Count - 1) * 0.1f;

		while(true){
			// Movement pauses while the game is stopped. Unscaled time moves the first block to
			// 0.65 in about 1.5 s (1 s at 0.4 per second, then 0.5 s at 0.5); the spin uses scaled
			// time.
			if(GameManager.instanse.State != GameState.eStop){
				//パスに沿って動いていく
				if(pos < 0.4f){
					pos += Global._deltaTimeNoScale * (0.4f - addDelta);
				}
				else{
				    pos += Global._deltaTimeNoScale * (0.5f - addDelta);
				}
                // The last step is clamped to 0.65 and drawn before the loop exits, so the block
                // stops short of the path's end.
                if(pos > 0.65f){
                    pos = 0.65f;
                    _transform.Rotate(new Vector3(0.0f, -Global._deltaTime * 200.0f, 0.0f));
                    _transform.localPosition = iTween.Interp(outPath, pos);
				    break;
                }
				
				//回転しながら動く
				_transform.Rotate(new Vector3(0.0f, -Global._deltaTime * 200.0f, 0.0f));
				_transform.localPosition = iTween.Interp(outPath, pos);
			}
			
			yield return null;
		}
		
		_blockModel.active = false;
		
		//攻撃開始
		Animal._currentAnimal.StartAttack();
		
		//終了処理
		Destroy(gameObject);

        yield return null;
    }


}
