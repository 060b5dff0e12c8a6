/*
 * Pools ice-frost effects that attach to a target for a given duration. FrozenEffectAt places a
 * ready effect under the target, or creates one there, and records it on the target's BaseEnemy.
 * It then sets the eIceFrost Duration and activates it. startRecycle moves the effect back under
 * this object, deactivates it and returns it to the ready list.
 */
using UnityEngine;

public class eWeaponSpecialEffectController : MonoBehaviour {
	
	public GameObject eIceFrostResource;
	
	BetterList<GameObject> listReady = new BetterList<GameObject>();
	BetterList<GameObject> listInUse = new BetterList<GameObject>();
	
	public void FrozenEffectAt(GameObject target, float duration, bool isLocal = true) {
		GameObject obj;
		if( listReady.size > 0 ) {
			obj = listReady.Pop();
			obj.transform.parent = target.transform;
			obj.transform.localPosition = Vector3.zero;
		} else {
			obj = NGUITools.AddChild(target, eIceFrostResource);
		}
		
		listInUse.Insert(listInUse.size, obj);
		
		if( target.GetComponent<BaseEnemy>() != null ) {
			target.GetComponent<BaseEnemy>().eIceFrost = obj;
		}
		
		obj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		if( obj.GetComponent<eIceFrost>() != null ) {
			obj.GetComponent<eIceFrost>().Duration = duration;
			obj.GetComponent<eIceFrost>().Activate();
		}
		
		NGUITools.SetActive(obj, true);
	}
	
	void startRecycle(GameObject go) {
		go.transform.parent = transform;
		go.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		NGUITools.SetActive(go, false);
		listInUse.Remove(go);
		listReady.Insert(listReady.size, go);
	}
}
