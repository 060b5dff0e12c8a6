using UnityEngine;

/// <summary>
/// Adds no behaviour of its own; all logic comes from BaseWeapon.
/// </summary>
public class BaseSplitedPiece : BaseWeapon {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
