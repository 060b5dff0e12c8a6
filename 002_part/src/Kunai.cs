using UnityEngine;

/// <summary>
/// Kunai.
/// </summary>
public class Kunai : BaseWeapon {

	/// <summary>
	/// The effects on.
	/// </summary>
	private bool effectsOn = false;

	/// <summary>
	/// The trail.
	/// </summary>
	private Transform trail;
	/// <summary>
	/// The glowing.
	/// </summary>
	private Transform glowing;


	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () {
		trail = Util.utilizer.FindChildByName (transform, "Trail");
		glowing = Util.utilizer.FindChildByName (transform, "eGlow");
	}

	/// <summary>
	/// Fixeds the update.
	/// </summary>
	private void FixedUpdate () {
		if (rigidbody != null) {
			if (SelfControl) {
				// Speeds are scaled by deltaTime to become velocity; with no rigidbody this method
				// does nothing.
				rigidbody.velocity = new Vector3 (Time.deltaTime * XSpeed, Time.deltaTime * YSpeed, 0);
			} else {
				rigidbody.freezeRotation = false;
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () {
		//For level>4 striker, a cool effect will be added for kunai
		if (!effectsOn && Level > 4) {
			if(trail != null) {
				// The flag is set only when a trail exists, so the glow is also skipped without
				// one.
				effectsOn = true;
				NGUITools.SetActive(trail.gameObject, true);
				// Trail width and duration grow with level; level 10 gives width 0.04 and time
				// 0.27.
				trail.GetComponent<TrailRenderer>().startWidth = 0.02f + Level / 500.0f;
				trail.GetComponent<TrailRenderer>().time = 0.25f + Level / 500.0f;
			}
			
			if (Level > 9 && glowing != null) {
				NGUITools.SetActive(glowing.gameObject, true);
				// Level 12 gives an emission rate of 2.4.
				glowing.GetComponent<ParticleSystem>().emissionRate = Level * 0.2f;
			}
		}
	}
}
