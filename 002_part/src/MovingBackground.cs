/*
 * Scrolls the texture on this UITexture horizontally by moving uvRect.x at ySpeed units per
 * second. SetSpeed eases the speed from its current value to the target over one second with a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class MovingBackground : MonoBehaviour
{
    float ySpeed;

    GameObject lastMovingChild;
    GameObject[] movingChildren;

    UITexture mainTexture;
    Material mat;

    void Start()
    {
        mainTexture = GetComponent<UITexture>();
    }

    void Update()
    {
        if (mainTexture != null)
        {
            Rect uvRect = mainTexture.uvRect;

            uvRect.x += ySpeed * Time.deltaTime;

            // Resetting to 0 at ±1 keeps the offset small; a full unit of UV offset suits a
            // texture set to repeat.
            if (uvRect.x <= -1  || uvRect.x >= 1)
            {
                uvRect.x = 0;
            }

            mainTexture.uvRect = uvRect;
        }
    }

    public void SetSpeed(float speed)
    {
        float init = ySpeed;
        StartCoroutine(Interpolate(init, speed, 1f));
    }

    IEnumerator Interpolate(float init, float goal, float factor)
    {
        float pointInTime = 0f;

        // The step 1/factor makes the speed reach the goal after `factor` seconds; the last line
        // then sets it to the exact goal.
        while (pointInTime <= factor)
        {
            ySpeed = Mathf.Lerp(init, goal, pointInTime / factor);
            pointInTime += Time.deltaTime;
            yield return 0;
        }

        ySpeed = goal;
    }
}
