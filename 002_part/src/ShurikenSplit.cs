using UnityEngine;

/// <summary>
/// NumPieces is not read by the code shown here.
/// </summary>
public class ShurikenSplit : Shuriken {
	public int NumPieces = 8;

	// Use this for initialization
	void Start () {
	}
}
