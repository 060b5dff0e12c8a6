/*
 * Holds per-stage enemy rosters and spawn shares, and turns them into spawn delays for a stage.
 * LoadStagesData fills two parallel lists with one entry per stage. Each entry pairs enemy IDs
 * with shares of that stage's total from TotalNumEnemies. GetUpdatedStageEnemies fetches the
 * matching objects from Util.utilizer.enemyPackage and writes a SpawnDelay onto each one's
 * BaseEnemy. LoadStagesData has to run first, because GetUpdatedStageEnemies reads both lists by
 * stage.
 */
using UnityEngine;

public class BattleData : MonoBehaviour {
	
	/// <summary>
	/// Total enemy count per stage, read at index stageLevel-1, so it needs an entry for every
	/// stage that GetUpdatedStageEnemies can resolve to.
	/// </summary>
	public int[] TotalNumEnemies;
	public int[] Checkpoints;
	
	/// <summary>
	/// Enemy IDs per stage, where entry 0 is stage 1; the same index in mStageEnemyFrequency gives
	/// the matching shares, position by position.
	/// </summary>
	BetterList<BaseEnemy.EnemyID[]>		mStageEnemyId				= new BetterList<BaseEnemy.EnemyID[]>();
	BetterList<float[]>					mStageEnemyFrequency		= new BetterList<float[]>();
	
	/// <summary>
	/// The span a stage's enemies are spread over: each enemy's SpawnDelay is this value divided by
	/// its count.
	/// </summary>
	public float StageDuration = 90;
	
	public void LoadStagesData() {
		// The indexed assignments below replace existing entries, so 15 empty placeholders, one
		// per stage, are added first.
		for( int i=0; i<15; i++ ) {
			mStageEnemyId.Add(new BaseEnemy.EnemyID[0]);
			mStageEnemyFrequency.Add(new float[0]);
		}
		
		
		mStageEnemyId[0]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja0, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.NinjaSquad1a};
		mStageEnemyFrequency[0]			= new float[]{0.5f, 0.3f, 0.2f};
		
		mStageEnemyId[1]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja0, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.NinjaSquad2a};
		mStageEnemyFrequency[1]			= new float[]{0.45f, 0.3f, 0.25f};

		mStageEnemyId[2]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja0, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.NinjaSquad1a, BaseEnemy.EnemyID.NinjaSquad3a, BaseEnemy.EnemyID.Frog};
		// A share of -1 makes the computed count negative, which GetUpdatedStageEnemies turns into
		// one random mid-stage delay instead of a rate.
		mStageEnemyFrequency[2]			= new float[]{0.3f, 0.25f, 0.28f, 0.17f, -1f};

		mStageEnemyId[3]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja0, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.NinjaSquad2a, BaseEnemy.EnemyID.NinjaSquad4a, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[3]			= new float[]{0.28f, 0.15f, 0.07f, 0.18f, 0.32f, -1f};

		mStageEnemyId[4]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja0, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.NinjaSquad4a, BaseEnemy.EnemyID.NinjaSquad5a, BaseEnemy.EnemyID.Thief1, BaseEnemy.EnemyID.Frog};
		mStageEnemyFrequency[4]			= new float[]{0.35f, 0.24f, 0.05f, 0.14f, 0.3f, -1f, -1f};

		mStageEnemyId[5]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.NinjaSquad3a, BaseEnemy.EnemyID.NinjaSquad6a, BaseEnemy.EnemyID.Frog};
		mStageEnemyFrequency[5]			= new float[]{0.25f, 0.07f, 0.14f, 0.03f, 0.41f, 0.2f, -1f};

		mStageEnemyId[6]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.SwordNinja0, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.NinjaSquad1a, BaseEnemy.EnemyID.NinjaSquad3a, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.ShortSwordNinja0, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.NinjaSquad7a, BaseEnemy.EnemyID.Frog, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[6]			= new float[]{0.16f, 0.17f, 0.14f, 0.22f, 0.2f, 0.13f, 0.03f, 0.15f, -1f, -1f};

		mStageEnemyId[7]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.NinjaSquad6a, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.NinjaSquad3a, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.NinjaSquad8a, BaseEnemy.EnemyID.ShortSwordNinja0, BaseEnemy.EnemyID.Frog, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[7]			= new float[]{0.2f, 0.17f, 0.3f, 0.07f, 0.14f, 0.12f, -1f, -1f};

		mStageEnemyId[8]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.NinjaSquad2a, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.NinjaSquad3a, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.NinjaSquad9a, BaseEnemy.EnemyID.ShieldNinja2, BaseEnemy.EnemyID.Frog};
		mStageEnemyFrequency[8]			= new float[]{0.15f, 0.21f, 0.09f, 0.23f, 0.17f, 0.05f, 0.12f, 0.08f, -1f};

		mStageEnemyId[9]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.SwordNinja1, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.ShieldNinja2, BaseEnemy.EnemyID.ShortSwordNinja1, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.ShortSwordNinja0, BaseEnemy.EnemyID.NinjaSquad5a, BaseEnemy.EnemyID.NinjaSquad8a, BaseEnemy.EnemyID.Frog, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[9]			= new float[]{0.17f, 0.13f, 0.11f, 0.5f, 0.22f, 0.03f, 0.04f, 0.08f, 0.07f, -1f, -1f};

		mStageEnemyId[10]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.NinjaSquad4a, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.NinjaSquad7a, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.NinjaSquad9a, BaseEnemy.EnemyID.Frog, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[10]		= new float[]{0.3f, 0.13f, 0.2f, 0.12f, 0.22f, 0.13f, -1f, -1f};

		mStageEnemyId[11]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.NinjaSquad5a, BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.SwordNinja1, BaseEnemy.EnemyID.ShortSwordNinja0, BaseEnemy.EnemyID.NinjaSquad10a, BaseEnemy.EnemyID.Frog};
		mStageEnemyFrequency[11]		= new float[]{0.2f, 0.27f, 0.25f, 0.23f, 0.15f, 0.08f, 0.12f, -1f};

		mStageEnemyId[12]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.NinjaSquad3a, BaseEnemy.EnemyID.NinjaSquad7a, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.ShortSwordNinja1, BaseEnemy.EnemyID.NinjaSquad11a, BaseEnemy.EnemyID.Frog, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[12]		= new float[]{0.25f, 0.22f, 0.1f, 0.15f, 0.05f, 0.14f, 0.09f, -1f, -1f};

		mStageEnemyId[13]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.NinjaSquad9a, BaseEnemy.EnemyID.ShortSwordNinja0, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.RangedNinja1, BaseEnemy.EnemyID.NinjaSquad9a, BaseEnemy.EnemyID.NinjaSquad13a, BaseEnemy.EnemyID.Frog, BaseEnemy.EnemyID.Thief1};
		mStageEnemyFrequency[13]		= new float[]{0.28f, 0.17f, 0.1f, 0.1f, 0.05f, 0.17f, 0.09f, 0.14f, -1f, -1f};

		mStageEnemyId[14]				= new BaseEnemy.EnemyID[]{BaseEnemy.EnemyID.RangedNinja3, BaseEnemy.EnemyID.RangedNinja4, BaseEnemy.EnemyID.NinjaSquad4a, BaseEnemy.EnemyID.SwordNinja1, BaseEnemy.EnemyID.ExplosionCart1, BaseEnemy.EnemyID.ShortSwordNinja0, BaseEnemy.EnemyID.NinjaSquad8a, BaseEnemy.EnemyID.NinjaSquad16a, BaseEnemy.EnemyID.ShortSwordNinja1, BaseEnemy.EnemyID.Frog};
		mStageEnemyFrequency[14]		= new float[]{0.21f, 0.27f, 0.2f, 0.08f, 0.15f, 0.07f, 0.04f, 0.03f, 0.06f, -1f};
	}

	int totalNumEnemies(int stageLevel) {
		return TotalNumEnemies[stageLevel-1];
	}
	
	int totalNumEnemyTypes(int stageLevel) {
		return mStageEnemyId[stageLevel-1].Length;
	}
	
	/// <summary>
	/// The returned objects are the ones held in EnemyPackage.Enemies, so SpawnDelay is written
	/// onto those shared objects.
	/// </summary>
	public BetterList<GameObject> GetUpdatedStageEnemies(int stageLevel) {
		int sl = stageLevel;
		// Beyond the 15 defined stages, one of the last defined stages is reused at random; for
		// example, 15 - 2 = 13 replays stage 13's roster and total.
		if( stageLevel > mStageEnemyId.size ) {
			sl = mStageEnemyId.size - NGUITools.RandomRange(0, 4);
		}
		// GetEnemyList walks the ID array in order, so list position i lines up with share
		// position i only while each ID matches exactly one enemy object.
		BetterList<GameObject> list = Util.utilizer.enemyPackage.GetEnemyList(mStageEnemyId[sl-1]);
		
		for( int i=0; i<list.size; i++ ) {
			int num;
			if( i < mStageEnemyFrequency[sl-1].Length ) {
				// The count is the total times the share, truncated. With a total of 40, a share
				// of 0.5 gives num = 20 and a delay of 90/20 = 4.5, and a share of 0.03 gives
				// (int)1.2 = 1 and a delay of 90.
				num = (int)(TotalNumEnemies[sl-1]*mStageEnemyFrequency[sl-1][i]);
			} else {
				num = 0;
			}
			if( num > 0 ) {
				list[i].GetComponent<BaseEnemy>().SpawnDelay = StageDuration/num;
			}
			if( num < 0 ) {
				// With StageDuration 90, the bounds are (int)45 and (int)67.5 = 67.
				list[i].GetComponent<BaseEnemy>().SpawnDelay = NGUITools.RandomRange((int)(StageDuration/2f), (int)(3f*StageDuration/4f));
			}
			if( num == 0 ) {
				// A zero count yields a delay of 0. It comes from a small share that truncates to
				// 0 or from an enemy past the end of the share array.
				list[i].GetComponent<BaseEnemy>().SpawnDelay = 0f;
			}
		}
		return list;
	}
}
