/*
 * On start, destroys at once every iTween component attached to this game object.
 */
using UnityEngine;

public class TempDestroy : MonoBehaviour
	{
	// Use this for initialization
	void Start ()
		{
		if (gameObject.GetComponent<iTween> () != null) {
			iTween[] tweenScripts = gameObject.GetComponents<iTween> ();
			foreach (iTween tweenScript in tweenScripts) {
				DestroyImmediate (tweenScript,true);
			}
		}
	
	
		}
	}
