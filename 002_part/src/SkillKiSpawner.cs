/*
 * Spawns pooled ki orbs that hop out from a point and fly to Battle.SkillIcon. When iTween reports
 * an orb's arrival, kiCollected adds one to Battle.SkillPower. The orb fades out after
 * movingDuration, and recycle deactivates it 1 s after arrival. Battle must be set before any
 * spawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillKiSpawner : MonoBehaviour {
	
	public Battle Battle;
	
	public GameObject SkillKiResource;
	
	List<GameObject> skillKiReadyList = new List<GameObject>();
	List<GameObject> skillKiInuseList = new List<GameObject>();
	
	private float jumpRange		= 0.2f;
	private float movingDuration= 1.0f;
	
	public void SpawnSkillKiAt(Vector3 pos) {
		if( SkillKiResource == null ) {
			SkillKiResource = Resources.Load("Prefabs/Object/SkillKi") as GameObject;
		}
		GameObject skillKi;
		if( skillKiReadyList.Count < 1 ) {
			skillKi = NGUITools.AddChild(gameObject, SkillKiResource);			
		} else {
			skillKi = skillKiReadyList[skillKiReadyList.Count-1];
			if( !skillKiInuseList.Contains(skillKi) ) { skillKiInuseList.Add(skillKi); }
			skillKiReadyList.RemoveAt( skillKiReadyList.Count-1 );
		}
		
		skillKi.transform.position = pos;
		NGUITools.SetActive(skillKi, true);
		
		// Resets the orb to opaque white, undoing the fade-out left on a reused orb.
		TweenColor.Begin(skillKi, 0.01f, new Color(1.0f, 1.0f, 1.0f, 1f));		
		int random = NGUITools.RandomRange(0, 359);
		// The hop point lies jumpRange away at a random whole-degree angle: 90 degrees gives an
		// offset of (0, 0.2), with z set to 1.
		Vector3 pillFlyingDriftPos = new Vector3(jumpRange * Mathf.Cos(random * Mathf.PI / 180f), jumpRange * Mathf.Sin(random * Mathf.PI / 180f), 1f) + new Vector3(pos.x, pos.y, 0f);
		// The icon's position is read once here, so the path ends where the icon was at spawn
		// time.
		iTween.MoveTo(skillKi, iTween.Hash("movetopath", false, "path", new Vector3[]{ pos, pillFlyingDriftPos, Battle.SkillIcon.transform.position }, "easetype", "linear", "time", movingDuration, "islocal", false, "position", Battle.SkillIcon.transform.position, "oncomplete", "kiCollected", "oncompletetarget", gameObject, "oncompleteparams", skillKi));
		StartCoroutine( cFadeOut(skillKi) );
	}
	
	IEnumerator cFadeOut(GameObject item) {
		if( item.GetComponent<TweenAlpha>() != null ) { Destroy(item.GetComponent<TweenAlpha>()); }
		yield return new WaitForSeconds(movingDuration);
		TweenAlpha.Begin(item, 0.5f, 0.0f);
	}
	
	void kiCollected(GameObject item) {
		Battle.SkillPower++;
		
		StartCoroutine( cPrepareForRecycling(item) );
	}
	
	IEnumerator cPrepareForRecycling(GameObject item) {
		yield return new WaitForSeconds(1.0f);
		recycle(item);
	}
	
	void recycle(GameObject item) {
		skillKiInuseList.Remove(item);
		skillKiReadyList.Add(item);
		
		if( item.GetComponent<TweenAlpha>() != null ) { Destroy(item.GetComponent<TweenAlpha>()); }
		NGUITools.SetActive(item, false);
	}
}
