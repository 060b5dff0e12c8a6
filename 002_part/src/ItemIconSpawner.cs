/*
 * Shows a pooled icon that copies a given sprite, rises and fades out. SpawnAt takes a ready icon
 * or creates one, sets its SprtAvatar child's sprite, places it and starts the animation. When the
 * rise ends, iTween calls recycle on this object, which puts the icon back in readyList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemIconSpawner : MonoBehaviour {
	
	public GameObject ItemIcon;
	
	List<GameObject> inuseList 		= new List<GameObject>();
	List<GameObject> readyList 		= new List<GameObject>();
	
	public void SpawnAt(UISprite icon, Vector3 localPos) {
		GameObject pillIcon;
		if( readyList.Count > 0 ) {
			pillIcon = readyList[readyList.Count-1];
			readyList.RemoveAt(readyList.Count-1);
		} else {
			pillIcon = NGUITools.AddChild(gameObject, ItemIcon);
			inuseList.Add(pillIcon);
		}
		
		Transform apple = Util.utilizer.FindChildByName(pillIcon.transform, "SprtAvatar");
		// Copies only the sprite name, then resizes the sprite to its pixel size.
		apple.GetComponent<UISprite>().spriteName = icon.spriteName;
		apple.GetComponent<UISprite>().MakePixelPerfect();
		
		inuseList.Add(pillIcon);
		
		pillIcon.transform.localPosition = localPos;
		
		animatePillIcon( inuseList[inuseList.Count-1] );
	}
	
	private void animatePillIcon(GameObject pillIcon) {
		if( Util.utilizer.FindChildByName(pillIcon.transform, "Effects") != null ) {
			Transform trsEf = Util.utilizer.FindChildByName(pillIcon.transform, "Effects");
			int numEf = trsEf.childCount;
			for( int i=0; i<numEf; i++ ) {
				if( trsEf.GetChild(i).GetComponent<ParticleSystem>() != null ) {
					trsEf.GetChild(i).GetComponent<ParticleSystem>().Play();
				}
			}	
		}
		
		StartCoroutine( cAnimatePillIcon(pillIcon) );
	}
	
	IEnumerator cAnimatePillIcon(GameObject pillIcon) {		
		// Fades in over 0.07 and rises 140 over 0.8. After 0.5 s it fades to 0 over 0.2, so the
		// icon is invisible at 0.7, before the move completes.
		TweenAlpha.Begin(pillIcon, 0.07f, 1.0f);
		iTween.MoveTo(pillIcon, iTween.Hash("time", 0.8f, "y", pillIcon.transform.localPosition.y+140f, "islocal", true, "oncomplete", "recycle", "oncompletetarget", gameObject, "oncompleteparams", pillIcon));
		
		yield return new WaitForSeconds(0.5f);
		TweenAlpha.Begin(pillIcon, 0.2f, 0f);
	}
	
	void recycle(GameObject pillIcon) {
		inuseList.Remove(pillIcon);
		readyList.Add(pillIcon);
	}
}
