/*
 * Removes its GameObject after a delay, optionally fading it out first. Activate runs at Start
 * when PlayOnAwake is set. With WillFadeOut, the alpha of a child named "Panel" (or of the object
 * itself) tweens to 0, and the tween's finish callback schedules destruction. With the defaults,
 * that takes 1 + 0.2 + 1 = 2.2 seconds.
 */
using UnityEngine;

public class eAutoDestroy: BaseAnimation
{
    public bool WillFadeOut;
    public float DestroyDelay = 1f;
    public float FadeDelay = 1f;
    public float FadeDuration = 0.2f;
    
    
    void Start ()
	{
		if (PlayOnAwake)
		{
			Activate();
		}
	}
	
	public void Activate ()
    {
        if (WillFadeOut)
        {
            Invoke("fadeOut", FadeDelay);
        }
        else
        {
            Destroy(gameObject, DestroyDelay);
        }
    }
    
    void fadeOut ()
    {
        if (active)
        {
            GameObject target;
            if (Util.utilizer.FindChildByName(transform, "Panel") != null)
            {
                target = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
            }
            else
            {
                target = gameObject;
            }
            TweenAlpha tween = TweenAlpha.Begin(target, FadeDuration, 0f);
            // The tween sends "destroy" to this object when it finishes, so DestroyDelay is
            // counted from the end of the fade.
            tween.callWhenFinished = "destroy";
            tween.eventReceiver = gameObject;
        }
    }
    
    void destroy ()
    {
        if (active)
        {
            Destroy(gameObject, DestroyDelay);
        }
    }
}
