/*
 * Animates the boss's two groups of blades. The first time BladesUp runs, it records each blade's
 * local position, rotation and scale. It then starts a timed coroutine that swells the blades,
 * flings each one up along a path, snaps them back to their recorded pose slightly shrunk, and
 * finally tweens them back to full size. At fixed moments it sends messages to the owning boss so
 * it can react. The recorded lists are indexed [side][child index], so each base must keep the
 * same blade count and order after that first call.
 */
using UnityEngine;
using System.Collections;

public class Boss11BladesController : MonoBehaviour {
	public Boss11 Owner;

	public Transform[] BladeBases = new Transform[2]; //"0" left, "1" right
	
	/// <summary>
	/// Each list holds two inner lists, one per entry of BladeBases (0 left, 1 right), each with
	/// one entry per child blade in hierarchy order.
	/// </summary>
	private BetterList<BetterList<Vector3>> initialPs = new BetterList<BetterList<Vector3>>(); //2D;   0 left, 1 right
	private BetterList<BetterList<Vector3>> initialRs = new BetterList<BetterList<Vector3>>();
	private BetterList<BetterList<Vector3>> initialSs = new BetterList<BetterList<Vector3>>();

	#region Public methods

	//"We gonna fling'em blades up to the sky!" - called by boss11
	public void BladesUp() {
		// The snapshot is taken only once, so later calls restore blades to their poses from the
		// first call.
		if (initialPs.size < 1) {
			initialPs.Add(new BetterList<Vector3>());
			initialPs.Add(new BetterList<Vector3>());
			initialRs.Add(new BetterList<Vector3>());
			initialRs.Add(new BetterList<Vector3>());
			initialSs.Add(new BetterList<Vector3>());
			initialSs.Add(new BetterList<Vector3>());
			foreach (Transform blade in BladeBases[0].transform) {
				initialPs[0].Add(blade.localPosition);
				initialRs[0].Add(blade.localEulerAngles);
				initialSs[0].Add(blade.localScale);
			}
			foreach (Transform blade in BladeBases[1].transform) {
				initialPs[1].Add(blade.localPosition);
				initialRs[1].Add(blade.localEulerAngles);
				initialSs[1].Add(blade.localScale);
			}
		}
		
		StartCoroutine(cBladesUp());
	}

	#endregion

	#region Blades action ones

	/// <summary>
	/// Timeline from the start: blades swell at 0.5s, fling and "flingBlades" at 0.9s,
	/// "bladesInTheAir" at 2.0s, avatar change at 2.5s, regeneration at 2.8s, "bladeUnsettle" at
	/// 3.4s.
	/// </summary>
	private IEnumerator cBladesUp() {
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(cBladeReady(0));
		StartCoroutine(cBladeReady(1));
		yield return new WaitForSeconds(0.4f);
		Owner.SendMessage("flingBlades", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(cFling(0));
		StartCoroutine(cFling(1));
		yield return new WaitForSeconds(1.1f);
		Owner.SendMessage("bladesInTheAir", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(0.5f);
		// The prefix is concatenated with the number, giving the prefix followed by "21".
		Owner.SendMessage("changeAvatar", Owner.avatarNamePrefix + 21, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(cRegenerateBlade(0));
		StartCoroutine(cRegenerateBlade(1));
		yield return new WaitForSeconds(0.6f);
		Owner.SendMessage("bladeUnsettle", SendMessageOptions.DontRequireReceiver);
	}

	//This whole part is in "Boss11BladesController".
	//All functions that do not fit in Update() relating to blade controlling are in this script.

	//"Wake'ed up, baby!"
	//blades come up one by one and become thicker
	private IEnumerator cBladeReady(int bladeBaseIndex) {
		for (int i = 0; i < BladeBases[bladeBaseIndex].transform.childCount; i++) {
			// Adds 0.2 to the recorded x and y scale and keeps z; e.g. a recorded (1,1,1) becomes
			// (1.2,1.2,1), one blade every 0.1s.
			BladeBases[bladeBaseIndex].GetChild(i).localScale = new Vector3(initialSs[bladeBaseIndex][i].x + 0.2f, initialSs[bladeBaseIndex][i].y + 0.2f, initialSs[bladeBaseIndex][i].z);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	//2. "I WANNA FLY!!!"
	private IEnumerator cFling(int bladeBaseIndex) {
		for (int i = 0; i < BladeBases[bladeBaseIndex].transform.childCount; i++) {
			// Launches are staggered 0.1s apart, so with four blades the last starts 0.3s after
			// the first.
			StartCoroutine(cFlingBlade(BladeBases[bladeBaseIndex].GetChild(i).gameObject, bladeBaseIndex, i));
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	//3. changed into the new form
	//. . wanna slim.
	private IEnumerator cRegenerateBlade(int bladeBaseIndex) {
		for (int i = 0; i < BladeBases[bladeBaseIndex].transform.childCount; i++) {
			TweenAlpha.Begin(BladeBases[bladeBaseIndex].GetChild(i).GetChild(0).gameObject, 0.1f, 1f);
			// Fades the blade's first child back in and grows the blade to its recorded scale,
			// undoing the 0.2 shrink from cFlingBlade.
			iTween.ScaleTo(BladeBases[bladeBaseIndex].GetChild(i).gameObject, iTween.Hash("time", 0.2f, "scale", initialSs[bladeBaseIndex][i], "islocal", true, "easetype", "easeOutQuad"));
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	
	//Each 'blade' move.
	private IEnumerator cFlingBlade(GameObject blade, int index1, int index2) {
		Vector3 initPos = blade.transform.localPosition;
		Vector3 midPos = initPos;
		midPos.x = 800f;
		// The path runs from the blade's current spot out to x 800 at the same height, then to (0,
		// 1000) at this controller's z.
		Vector3 toPos = new Vector3(0f, 1000f, transform.localPosition.z);
		iTween.MoveTo(blade, iTween.Hash("movetopath", false, "path", new Vector3[] {initPos, midPos, toPos}, "time", 0.8f, "easetype", "easeoutquad", "islocal", true, "position", toPos));
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(blade.transform.GetChild(0).gameObject, 0.1f, 0f);
		yield return new WaitForSeconds(0.12f);
		// Stops the move tween before the reset so the tween cannot overwrite the restored
		// position.
		iTween.Stop(blade);
		blade.transform.localPosition = initialPs[index1][index2];
		blade.transform.localEulerAngles = initialRs[index1][index2];
		// Puts the blade back 0.2 smaller on x and y, e.g. (1,1,1) becomes (0.8,0.8,1), which
		// cRegenerateBlade later grows back.
		blade.transform.localScale = initialSs[index1][index2] + new Vector3(-0.2f, -0.2f, 0f);
	}
	#endregion
}
