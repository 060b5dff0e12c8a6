/*
 * A BaseWeapon with a chain limit property that defaults to three, and an empty trigger handler.
 */
using UnityEngine;

public class ChainedWeapon : BaseWeapon {
	private int numChained;
	private int maxChained = 3;
	public int MaxChained{
		get{return maxChained;}
		set{maxChained = value;}
	}
	void OnTriggerEnter(Collider target){
	}
}
