/*
 * Treats every child transform as a squad member: Grow moves the squad to a random x near its
 * current spot and scales the stats of each child that has a BaseEnemy, and WakeUp wakes every
 * child and adds it to the root Battle's enemy list.
 */
using UnityEngine;

public class BaseNinjaSquad : BaseEnemy {
	public float HPMultiplier = 1f;
	public float DamageMultiplier = 1f;
	public float XRange = 200f; 
	
	public int NumMembers {
		get {
			return transform.childCount;
		}
	}
	
	public void Grow(int level){
		Vector3 pos = transform.localPosition;
		// The offset is XRange/2 minus a random integer from 0 to XRange, so with 200 the squad
		// moves up to about 100 units left or right.
		pos.x += XRange/2f-NGUITools.RandomRange(0, (int)XRange);
		transform.localPosition = pos;
		if (transform.childCount > 0){
			for (int i=0;i< transform.childCount;i++){
				BaseEnemy enemy = transform.GetChild(i).GetComponent<BaseEnemy>();
				if (enemy != null){
					enemy.Grow(level);
					// The multipliers are applied after the member's own Grow, so they scale the
					// grown values; the int cast truncates, e.g. 55 HP times 1.5 gives 82.
					enemy.CurrentHP = (int) (enemy.CurrentHP * HPMultiplier);
					enemy.Damage = (int) (enemy.Damage * DamageMultiplier);
				}
			}
		}
	}
	
	public void WakeUp(){
		for (int i = 0; i < transform.childCount; i++){
			GameObject enemy = transform.GetChild(i).gameObject;
			if (enemy != null){
				enemy.SendMessage("WakeUp");
			}
			if (transform.root.GetComponent<Battle>() != null){
				transform.root.GetComponent<Battle>().EnemiesInBattle.Add(enemy);
			}
		}
	}
}
