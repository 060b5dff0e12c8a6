using UnityEngine;

/// <summary>
/// Spins the core each frame while self-controlled and unpaused, sets its rigidbody velocity from
/// the speeds, and stops it on a hit.
/// </summary>
public class EnemyShuriken : BaseWeapon {
	public float RotationSpeed = 100f;
	private float rotateFactor = 20f;
	
	#region Basic methods
	private void Update() {
		if (transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Paused && SelfControl) {
			// The turn is per frame, not per second: 100 × 20 = 2000 degrees a frame.
			weaponCore.transform.Rotate(0, 0, RotationSpeed * rotateFactor, Space.Self);
		}
	}
	
	private void FixedUpdate() {
		if (rigidbody != null) {
			if (SelfControl) {
				rigidbody.velocity = new Vector3(Time.deltaTime * XSpeed, Time.deltaTime * YSpeed, 0f);
			} else rigidbody.freezeRotation = false;
			if (HitTarget) {
				rigidbody.velocity = new Vector3(0f, 0f, 0f);
			}
		}
	}
	#endregion
}
