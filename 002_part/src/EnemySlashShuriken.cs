using UnityEngine;

/// <summary>
/// Runs an EnemySlash variant that spins the whole object and drives its rigidbody velocity. Its
/// Start only finds Effects and eXplode and schedules no delay timer.
/// </summary>
public class EnemySlashShuriken : EnemySlash {
	public float RotationSpeed = 100f;
	private float rotateFactor = 20f;
	
	#region Basic methods
	private void Start() {
		effects = Util.utilizer.FindChildByName(transform, "Effects").gameObject;
		eXplode = Util.utilizer.FindChildByName(effects.transform, "eXplode");
	}
	
	private void Update() {
		if (transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Paused && SelfControl) {
			// The spin is per frame: 100 × 20 = 2000 degrees a frame.
			transform.Rotate(0, 0, RotationSpeed * rotateFactor, Space.Self);
		}
		if (HitTarget) {
			XSpeed = 0f; YSpeed = 0f;
		}
	}
	
	private void FixedUpdate() {
		if (SelfControl) {
			rigidbody.velocity = new Vector3(Time.deltaTime * XSpeed, Time.deltaTime * YSpeed, 0f);
		}
		if (HitTarget) {
			rigidbody.velocity = new Vector3(0f, 0f, 0f);
		}
	}
	#endregion
}
