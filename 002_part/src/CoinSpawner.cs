using UnityEngine;

/// <summary>
/// Has empty Start and Update, so it does nothing at runtime.
/// </summary>
public class CoinSpawner : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
