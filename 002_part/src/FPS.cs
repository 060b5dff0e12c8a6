using UnityEngine;

/// <summary>
/// Shows the average frame rate, refreshed every updateInterval seconds.
/// </summary>
public class FPS : MonoBehaviour {
	private float accum = 0f; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private UILabel label;

	public float updateInterval = 0.5f;
    Vector3 initPos;

	void Start() {
		timeleft = updateInterval;
		// FindChildByName must find both FPSbg and TxtFPS, or .gameObject throws.
		GameObject temp = (Util.utilizer.FindChildByName(transform, "FPSbg")).gameObject;
        Vector3 tempPos = temp.transform.position;
        temp.transform.position = tempPos;
		temp = (Util.utilizer.FindChildByName(transform, "TxtFPS")).gameObject;
        Vector3 tempPos2 = temp.transform.position;
        temp.transform.position = tempPos2;
        label = temp.GetComponent<UILabel>();
    }
		
    // Update is called once per frame
    void Update() {
        timeleft -= Time.deltaTime;
        // Time.timeScale / deltaTime is the rate for this one frame; the interval average is accum
        // / frames.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0) {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format = string.Format("{0:F2} FPS", fps);
            label.text = format;

            // Below 10 FPS is red, 10 to under 30 is yellow, 30 and above is green.
            if (fps < 10){
                label.color = Color.red;
            }else if (fps < 30){
                label.color = Color.yellow;
            }else{
                label.color = Color.green;
            }
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }

        initPos = this.transform.localPosition;
        // Keeps the counter at z = -900 every frame, whatever moved it.
        initPos.z = -900;
        this.transform.localPosition = initPos;

    }
}
