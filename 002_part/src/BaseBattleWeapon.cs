using UnityEngine;

/// <summary>
/// Adds nothing to BaseWeapon; its empty Start and Update hide any in BaseWeapon.
/// </summary>
public class BaseBattleWeapon : BaseWeapon {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
