/*
 * Drifts a crack down with the scrolling background, destroying it after seven seconds.
 */
using UnityEngine;
 
public class eLandCracks : MonoBehaviour {
	
	bool gwtw;
	float gwtwForce;
	
	void  Start (){
	
 	gwtw = true;
    Destroy (gameObject, 7.0f);
	}
	
	// Update is called once per frame
	void Update () {
	 if(gwtw) {
		if (Util.utilizer.MovingBackground != null) {		
			// Speed 1.9 gives 1.2, moving 0.1 units per second.
			gwtwForce = Util.utilizer.BackgroundSpeed - 0.7f;
			if (gwtwForce <0) gwtwForce=0;
			}
		
		transform.Translate(gwtwForce*Vector3.down * Time.deltaTime / 12, Space.World);
		}
	}
	
	
	
	
}
