/*
 * Runs one pooled ghost copy of the boss for shuriken attacks. Activate marks it busy and snaps it
 * behind the boss avatar at frame 0 and 55% alpha. After 0.4 s, cCharge switches to frame 11,
 * starts a 0.5 s fade and has the owner throw from the clone's position. When the fade ends,
 * chargeFinished resets it and marks it ready for reuse.
 */
using UnityEngine;
using System.Collections;

public class Boss10Clone : MonoBehaviour {
	public GameObject Owner;
	public GameObject Avatar;
	public string AvatarNamePrefix;

	public bool IsReady = true;

	public void Activate() {
		IsReady = false;

		transform.position = Avatar.transform.position + new Vector3(0f, 0f, 1f);
		GetComponent<UISprite>().MakePixelPerfect();

		GetComponent<UISprite>().spriteName = AvatarNamePrefix+"0";
		GetComponent<UISprite>().alpha = 0.55f;

		StartCoroutine(cCharge());
	}

	private IEnumerator cCharge() {
		yield return null;
		GetComponent<UISprite>().MakePixelPerfect();
		yield return new WaitForSeconds(0.4f);

		GetComponent<UISprite>().spriteName = AvatarNamePrefix+"11";
		yield return null;
		GetComponent<UISprite>().MakePixelPerfect();
		TweenAlpha mta = TweenAlpha.Begin(gameObject, 0.5f, 0f);
		mta.delay = 0.1f;
		mta.callWhenFinished = "chargeFinished";
		mta.eventReceiver = this.gameObject;

		// DontRequireReceiver lets the clone finish quietly if the owner has no pitchShurikenFrom.
		Owner.SendMessage("pitchShurikenFrom", transform.position, SendMessageOptions.DontRequireReceiver);
	}

	private void chargeFinished() {
		GetComponent<UISprite>().spriteName = AvatarNamePrefix+"0";
		GetComponent<UISprite>().MakePixelPerfect();

		transform.position = Avatar.transform.position + new Vector3(0f, 0f, 1f);
		IsReady = true;
	}
}
