using UnityEngine;
using System.Collections;

/// <summary>
/// Pools metal-crash particle effects under this object so repeated hits reuse instances instead of
/// adding new children.
/// </summary>
public class eMetalCrashController : MonoBehaviour {
	
	public GameObject eMetalCrashResource;
	
	BetterList<GameObject> listReady = new BetterList<GameObject>();
	BetterList<GameObject> listInUse = new BetterList<GameObject>();
	
	/// <summary>
	/// With isLocal true the position is relative to this object, otherwise it is in world space. A
	/// pooled instance is reused when one is ready, otherwise a new child is added.
	/// </summary>
	public void ShowAt(Vector3 position, bool isLocal = true) {
		GameObject obj;
		if( listReady.size > 0 ) {
			obj = listReady.Pop();
		} else {
			obj = NGUITools.AddChild(gameObject, eMetalCrashResource);
		}
		
		listInUse.Insert(listInUse.size, obj);
		if( isLocal ) {
			obj.transform.localPosition = position;
		} else {
			obj.transform.position = position;
		}
		
		// A random roll from 0 to 360 degrees, with scale reset on every use, so a reused instance
		// does not keep the previous hit's transform.
		obj.transform.localEulerAngles = new Vector3(0f, 0f, NGUITools.RandomRange(0, 360));
		obj.transform.localScale = new Vector3(0.3f, 0.3f, 1f);		
		obj.GetComponent<ParticleSystem>().Play();
		
		// Each call schedules its own return to the pool, so every effect plays for a fixed 0.4
		// seconds.
		recycle(obj);
	}
	
	void recycle(GameObject go) {
		StartCoroutine( cRecycle(go) );
	}
	/// <summary>
	/// Only objects that still have a ParticleSystem are stopped and moved, and the entry moved
	/// back is the object passed in, taken out of the in-use list.
	/// </summary>
	System.Collections.IEnumerator cRecycle(GameObject go) {
		yield return new WaitForSeconds(0.4f);
		if( go.GetComponent<ParticleSystem>() != null ) {
			go.GetComponent<ParticleSystem>().Stop();
		
			listInUse.Remove(go);
			listReady.Insert( listReady.size, go );
		}
	}
}
