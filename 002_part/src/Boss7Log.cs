/*
 * Drives a log summoned by Boss7. Raise fills its stats and widgets, pops it in, and schedules its
 * removal after LifeTime seconds. Once the background starts moving, Update slides the log
 * downward each frame and removes it after it passes below the hit area.
 */
using UnityEngine;

public class Boss7Log : BaseEnemy {
	private GameObject body;
	public float LifeTime = 30;
	
	public void Raise(){
		this.setupWidgets();
		this.show();
		this.Invoke("autoDestroy", this.LifeTime);
	}
	
	private void setupWidgets(){
		this.EnemyName = this.enemyRate.ToString() + " " + this.EnemyName;
		this.CurrentHP = this.HP;
		this.HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		this.body = Util.utilizer.FindChildByName(transform, "Body").gameObject;
	}
	
	private void show(){
		this.CanBeHit = true;
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 0.01f);
		iTween.ScaleTo(this.body, iTween.Hash("time", 0.1f, "scale", new Vector3(1, 1, 1), "islocal", true));
		// The body scales to 1 over 0.1 s, while the avatar fades in over 0.06 s after a 0.03 s
		// delay.
		TweenAlpha tw = TweenAlpha.Begin(Util.utilizer.FindChildByName(body.transform, "SprtAvatar").gameObject, 0.06f, 1);
		tw.delay = 0.03f;
	}
	
	private void fadeOut(){
		// The collider is removed and CanBeHit cleared before the panel fades over 0.7 s; the fade
		// then calls autoDestroy.
		if (this.GetComponent<Collider>() != null)
		{
			Destroy(this.GetComponent<Collider>());
		}
		this.CanBeHit = false;
		TweenAlpha tw = TweenAlpha.Begin(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 0.7f, 0);
		tw.callWhenFinished = "autoDestroy";
		tw.eventReceiver = this.gameObject;
	}
	
	private void autoDestroy(){
		Destroy(this.gameObject);
	}
	
	private void Update(){
		this.repositionZ();
		// Until the background moves, its speed is only sampled. On the frame BackgroundSpeed
		// turns positive, gwtw is set and gwtwForce is fixed at that speed minus gwtwFactor,
		// floored at 0.
		if (!this.gwtw)
		{
			if (Util.utilizer.MovingBackground != null)
			{
				if (Util.utilizer.BackgroundSpeed > 0)
				{
					this.gwtw = true;
				}
				this.gwtwForce = Util.utilizer.BackgroundSpeed - this.gwtwFactor;
				if (this.gwtwForce < 0)
					this.gwtwForce = 0;
			}
		}
		else
		{
			// Descends gwtwForce/12 units per second; for example, a force of 120 gives 10.
			transform.Translate(this.gwtwForce*Vector3.down*Time.deltaTime/12, Space.Self);
			float hitAreaTop = -700;
			if (transform.root.GetComponent<Battle>() != null)
				hitAreaTop = transform.root.GetComponent<Battle>().HitArea.transform.parent.parent.localPosition.y - 100;
			if (transform.localPosition.y < hitAreaTop && this.CurrentHP > 0 && this.CanBeHit)
			{
				this.CanBeHit = false;
				Destroy(this.gameObject, 0.5f);
			}
		}
	}
}
