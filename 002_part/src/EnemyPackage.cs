/*
 * Looks up enemy prefabs. GetEnemyList collects the Enemies entries whose enemyID matches, in ID
 * order. GetStageBoss loads a stage's boss from Resources by its ID name and caches it in
 * bossResources for later calls.
 */
using UnityEngine;

public class EnemyPackage : MonoBehaviour {
	
	public BaseEnemy.EnemyID[] BossIDs;
	
	public GameObject[] Enemies;
	
	BetterList<GameObject> bossResources = new BetterList<GameObject>();
	
	public BetterList<GameObject> GetEnemyList(BaseEnemy.EnemyID[] enemyIdList) {
		BetterList<GameObject> list = new BetterList<GameObject>();
		for( int i=0; i<enemyIdList.Length; i++ ) {
			for( int j=0; j<Enemies.Length; j++ ) {
				if( Enemies[j].GetComponent<BaseEnemy>().enemyID == enemyIdList[i] ) {
					list.Add(Enemies[j]);
				}
			}
		}
		return list;
	}
	
	public GameObject GetStageBoss(int stageLevel) {
		if( stageLevel > BossIDs.Length ) {
			for( int i=0; i<bossResources.size; i ++ ) {
				// Stages past the BossIDs array wrap around: with 5 bosses, stage 7 uses
				// BossIDs[(7-1)%5] = BossIDs[1].
				if( bossResources[i].GetComponent<BaseEnemy>().enemyID == BossIDs[(stageLevel - 1) % BossIDs.Length] ) {
					return bossResources[i];
				}
			}
		} else {
			for( int i=0; i<bossResources.size; i ++ ) {
				if( bossResources[i].GetComponent<BaseEnemy>().enemyID == BossIDs[stageLevel-1] ) {
					return bossResources[i];
				}
			}
		}			
		
		GameObject go;
		if( stageLevel > BossIDs.Length ) {
			go = Resources.Load("Prefabs/Object/Enemy/Boss/"+BossIDs[(stageLevel - 1) % BossIDs.Length]) as GameObject;
			bossResources.Add(go);
			return go;
		}
		
		go = Resources.Load("Prefabs/Object/Enemy/Boss/"+BossIDs[stageLevel-1]) as GameObject;
		bossResources.Add(go);
		return go;
	}
}
