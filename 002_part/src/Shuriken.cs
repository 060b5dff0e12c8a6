using UnityEngine;

/// <summary>
/// Shuriken.
/// </summary>
public class Shuriken : BaseWeapon {

	/// <summary>
	/// The rotation speed.
	/// </summary>
	public float RotationSpeed = 100;
	/// <summary>
	/// The curved speed limit.
	/// </summary>
	public float CurvedSpeedLimit = 200;
	/// <summary>
	/// The curved rate.
	/// </summary>
	public float CurvedRate = 0.2f;
	/// <summary>
	/// The trail.
	/// </summary>
	private Transform trail;
	/// <summary>
	/// The is curved moving.
	/// </summary>
	public bool IsCurvedMoving = false;
	/// <summary>
	/// The curved speed x.
	/// </summary>
	private float curvedSpeedX = 0;
	/// <summary>
	/// The curved speed y.
	/// </summary>
	private float curvedSpeedY = 0;

	/// <summary>
	/// The e05.
	/// </summary>
	public GameObject e05;

	/// <summary>
	/// The effects on.
	/// </summary>
	private bool effectsOn = false;

	/// <summary>
	/// The rotate factor.
	/// </summary>
	private float rotateFactor = -2000;


	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () {
		trail = Util.utilizer.FindChildByName (transform, "Trail");
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () {
		if (transform.root.GetComponent<Battle> () != null && !transform.root.GetComponent<Battle> ().Paused) {
			if (SelfControl && RotationSpeed != 0) {
				// rotateFactor is negative, so a positive RotationSpeed spins clockwise; the spin
				// stops while the battle is paused.
				weaponCore.transform.Rotate (0, 0, RotationSpeed * rotateFactor * Time.smoothDeltaTime, Space.World);
			}
		}

		if (SelfControl && rigidbody == null) {
			// Without a rigidbody the shuriken moves by half the summed speed every frame, so its
			// speed depends on frame rate.
			transform.localPosition += new Vector3((XSpeed + curvedSpeedX) / 2 , (YSpeed + curvedSpeedY) / 2, 0);
		}

		//For level>4 striker, a cool effect will be added for shuriken
		if (!effectsOn && Level > 4) {
			if(trail != null) {
				// effectsOn is set only when a trail or e05 is found, so the check repeats each
				// frame until one is found.
				effectsOn = true;
				NGUITools.SetActive(trail.gameObject, true);
			}

			if(e05 != null) {
				effectsOn = true;
				NGUITools.SetActive(e05, true);
			}
		}
	}

	/// <summary>
	/// Manuallies enable e05.
	/// </summary>
	private void manuallyEnableE05() {
		// Called by SendMessage from HomingMissile for pieces above level 4.
		if (e05 != null) {
			effectsOn = true;
			NGUITools.SetActive (e05, true);
		}
	}

	/// <summary>
	/// Fixeds the update.
	/// </summary>
	private void FixedUpdate () {
		if (rigidbody != null) {
			if (SelfControl) {
				rigidbody.velocity = new Vector3 (Time.deltaTime * (XSpeed + curvedSpeedX), Time.deltaTime * (YSpeed + curvedSpeedY), 0);
			} else {
				rigidbody.freezeRotation = false;
			}
			// Checked after the velocity is set so a shuriken that hit a target always stops.
			if (HitTarget) {
				rigidbody.velocity = Vector3.zero;
			}
		}
	}
}
