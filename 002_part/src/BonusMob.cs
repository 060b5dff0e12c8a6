/*
 * Runs a bonus-stage mob whose HP, coin drop and avatar grow with a spawn level and a rate. The
 * BonusStage passes these values to WakeUp, which sets the stats and fades the mob in. The mob can
 * be hit once the fade-in ends. If it outlives its staying time, it frees its slot and plays its
 * exit effects. When it dies, it credits kills, frees its slot and asks the stage to spawn another
 * mob.
 */
using UnityEngine;
using System.Collections;

public class BonusMob : BaseEnemy {
	private Vector3 posOccupied;
	public GameObject Effects;
	
	private string avatarNamePrefix;
	private string avatarNamePostfix = string.Empty; 
	private int mBaseHp = 20;
	private int mBaseCoinDrop = 1;
	private int baseDiamondDropRate = 100;
	private float mStayingDuration;
	
	public void WakeUp(int level, int rate, Vector3 pos, int baseHp, int baseCoinDrop, int diamondDropRate, float stayingDuration){
		
		spawnLevel = level;
		posOccupied = pos;
		mStayingDuration = stayingDuration;
		// With baseHp 20 and level 1, the base is 20+4*5=40; at rate 3 HP becomes 40+4*3*40=520,
		// and coins become 9 times the base drop.
		mBaseHp = baseHp + (level+1)*(level+1)*5;
		mBaseCoinDrop = baseCoinDrop + (level-1)*(level-1);

		HP = mBaseHp + (rate-1)*(rate-1)*rate * mBaseHp;
		CurrentHP = HP;
		
		CoinDrop = mBaseCoinDrop + (rate-1)*(rate-1)*(rate-1)*mBaseCoinDrop;
		
		DiamondDropRate = 0;
		avatarNamePrefix = AvatarName;
		
		// Diamonds drop only at rate 5; at any other rate the drop rate stays 0.
		if (rate == 5){
			DiamondDropRate = diamondDropRate + (level-1)*baseDiamondDropRate;
		}
		
		if (rate > 2){
			avatarNamePostfix += (rate-1);
		}
		
		ChangeAvatar(avatarNamePrefix+avatarNamePostfix, false);
		
		KiDrop = 0;
		
		// Lower mobs (smaller y) get a higher depth and are drawn in front; the HP bar's widgets
		// are shifted by the same amount so they stay above the mob.
		SprtAvatar.depth = (int) (-1f*pos.y/10f);
		
		foreach(Transform child in HPBar.transform){
			if (child.GetComponent<UIWidget>() != null){
				child.GetComponent<UIWidget>().depth += SprtAvatar.depth;
			}
		}
		appear();
	}
	
	private void setup(){
		
	}
	
	private void appear(){
		TweenAlpha tween = TweenAlpha.Begin (gameObject, 0.2f, 1f);
		tween.callWhenFinished = "changeHitState";
		tween.eventReceiver = gameObject;
	}
	
	private void changeHitState(){
		CanBeHit = true;
		
		// A staying time of zero or less means the mob never leaves on its own.
		if (mStayingDuration > 0){
			StartCoroutine("cStay");
		}
	}
	
	IEnumerator cStay(){
		yield return new WaitForSeconds(mStayingDuration);
		// Only a living mob leaves; a mob that is already dead frees its slot in onDead instead.
		if (CurrentHP > 0){
			CanBeHit = false;
			fadeDuration = 0.5f;
			transform.parent.GetComponent<BonusStage>().EnablePosition(posOccupied);
			NGUITools.SetActive(HPBar, false);
			
			for (int i = 0; i < Effects.transform.childCount; i++){
				if (Effects.transform.GetChild(i).GetComponent<ParticleSystem>() != null) {
					Effects.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
				}
			}
			
			Disappear("die", true);
		}
	}
	
	private void onDead(){
		transform.parent.GetComponent<BonusStage>().SpawnKills += spawnLevel;
		transform.parent.GetComponent<BonusStage>().EnablePosition(posOccupied);
		transform.parent.GetComponent<BonusStage>().SpawnMob();
		ChangeAvatar(avatarNamePrefix+"_open"+avatarNamePostfix, false);
	}
}
