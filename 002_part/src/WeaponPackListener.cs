/*
 * Holds a finger ID for a weapon pack object, defaulting to -2.
 */
using UnityEngine;

public class WeaponPackListener : MonoBehaviour {
	public int FingerID = -2;
}
