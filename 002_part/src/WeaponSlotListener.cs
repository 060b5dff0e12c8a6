/*
 * Holds the PlayerWeapon assigned to a weapon slot object.
 */
using UnityEngine;

public class WeaponSlotListener : MonoBehaviour {
	public PlayerWeapon AssignedWeapon;
}
