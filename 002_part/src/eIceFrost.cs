/*
 * Fades an ice overlay in, holds it, then fades it out over Duration, or on IceBreak hides the
 * sprite and plays its child particles. Both paths end in cReadyToGo, which hands the object to
 * its parent's startRecycle or deactivates it. isAvailable is false only from a break until that
 * end, blocking Activate and IceBreak.
 */
using UnityEngine;
using System.Collections;

public class eIceFrost : MonoBehaviour {
	public float Duration { get; set; }
	private bool isAvailable = true;
	
	public void Activate () {
		if(isAvailable) {
			NGUITools.SetActive(gameObject, true);
			// Clears timers from an earlier activation so the timing restarts.
			CancelInvoke("stay");
			StopCoroutine("cReadyToGo");
			if(GetComponent<TweenAlpha>() != null) Destroy(GetComponent<TweenAlpha>());
			iTween.Stop(gameObject);
			TweenAlpha.Begin(gameObject, 0.1f, 1);
			iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "isLocal", true, "time", 0.1f));
			Invoke("stay", 0.1f);
		}
	}
	
	void stay () {
		TweenAlpha Ta = TweenAlpha.Begin(this.gameObject, Duration/5, 0);
		// The fade starts at four fifths of Duration and ends at Duration, e.g. 5s gives a 4s
		// delay and a 1s fade, matching cReadyToGo.
		Ta.delay = 4*Duration/5;
		StopCoroutine("cReadyToGo");
		StartCoroutine("cReadyToGo", Duration);
	}
	
	void IceBreak () {
		if(isAvailable) {
			isAvailable = false;
			NGUITools.SetActive(gameObject, true);
			if(transform.childCount > 0 && transform.GetChild(0).GetComponent<ParticleSystem>() != null) {
				Destroy(GetComponent<TweenAlpha>());
				iTween.Stop(gameObject);
				GetComponent<UISprite>().alpha = 0;
				transform.GetChild(0).GetComponent<ParticleSystem>().Play();
				StopCoroutine("cReadyToGo");
				StartCoroutine("cReadyToGo", transform.GetChild(0).GetComponent<ParticleSystem>().startLifetime + 0.1f);
			}
		}
	}
	
	IEnumerator cReadyToGo (float duration) {
		yield return new WaitForSeconds(duration);
		if(transform.root.GetComponent<Battle>() != null) {
			while(transform.root.GetComponent<Battle>().Over) {
				yield return null;
			}
		}
		transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
		Destroy(GetComponent<TweenAlpha>());
		if(transform.parent != null) transform.parent.SendMessage("startRecycle", gameObject, SendMessageOptions.DontRequireReceiver);
		else NGUITools.SetActive(gameObject, false);
		isAvailable = true;
	}
}
