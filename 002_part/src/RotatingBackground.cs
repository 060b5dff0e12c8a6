/*
 * Eases the rotateSpeed of each direct child's AnimationSimpleRotate toward a target speed. One
 * coroutine per child interpolates from that child's current speed over factor seconds of frame
 * time.
 */
using UnityEngine;
using System.Collections;

public class RotatingBackground : MonoBehaviour 
{
    public void MoveBackground(float speed, float factor = 3)
    {
        foreach (Transform t in transform)
        {
            StartCoroutine(Interpolate(t, speed, factor));
        }
    }
	
	IEnumerator Interpolate(Transform child, float speed, float factor)
    {
        float pointInTime = 0;
        // Each child eases from its own start speed.
        float startSpeed = child.GetComponent<AnimationSimpleRotate>() != null ? child.GetComponent<AnimationSimpleRotate>().rotateSpeed : speed;
        // The last pass runs with pointInTime at most factor, so t never exceeds 1 and the final
        // speed can stop just short of the target.
        while(pointInTime <= factor)
        {
			if(child != null && child.GetComponent<AnimationSimpleRotate>() != null) {
	            child.GetComponent<AnimationSimpleRotate>().rotateSpeed = Mathf.Lerp(startSpeed, speed, (pointInTime / factor));
			}
            pointInTime += Time.deltaTime;
            yield return 0;
        }
    }
}
