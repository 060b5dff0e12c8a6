/*
 * Deactivates its GameObject once Splash's closing fade calls OnFadeOut.
 */
using UnityEngine;

/// <summary>
/// Loading.
/// </summary>
public class Loading : MonoBehaviour {
	void OnFadeOut () {
		NGUITools.SetActive(gameObject, false);
	}
}
