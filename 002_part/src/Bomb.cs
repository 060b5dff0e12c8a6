/*
 * A delayed bomb. StartCounting finds the effect children, draws a shadow and a range marker, then
 * starts a timer that calls explode after DelayTime seconds. explode adds a sphere trigger sized
 * from the range marker, plays particles, hides the bomb, leaves ground cracks, shakes the camera
 * and plays a sound. For 0.2 seconds afterwards, isTriggered lets OnTriggerEnter damage each enemy
 * once and pass other weapons to onContactWithWeapons; causingDamage then ends the blast.
 * StartCounting must run first, because explode uses eBombRange, shadow and the found children.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 炸弹.
/// </summary>
public class Bomb : BaseWeapon {

	/// <summary>
	/// The delay time.
	/// </summary>
	public float DelayTime;

	/// <summary>
	/// The damage range.
	/// </summary>
	public float DamageRange;

	/// <summary>
	/// The is triggered.
	/// </summary>
	private bool isTriggered = false;

	/// <summary>
	/// The shadow.
	/// </summary>
	private UISprite shadow;
	/// <summary>
	/// The e bomb range.
	/// </summary>
	private GameObject eBombRange;
	/// <summary>
	/// The e xplode.
	/// </summary>
	private GameObject eXplode;
	/// <summary>
	/// The e smoke.
	/// </summary>
	private GameObject eSmoke;
	/// <summary>
	/// The e.
	/// </summary>
	private GameObject e1;

	/// <summary>
	/// The boom sound.
	/// </summary>
	private AudioClip boomSound;

	/// <summary>
	/// The effected enemies.
	/// </summary>
	private BetterList<int> effectedEnemies = new BetterList<int>();


	/// <summary>
	/// Starts the counting.
	/// </summary>
	public void StartCounting() {
		// weaponCore is looked up only if nothing has set it yet; the other children are always
		// looked up by name.
		if (weaponCore == null)
			weaponCore = Util.utilizer.FindChildByName (transform, "WeaponCore").gameObject;

		eXplode = Util.utilizer.FindChildByName (transform, "eXplode").gameObject;
		eSmoke = Util.utilizer.FindChildByName (transform, "eSmoke").gameObject;
		e1 = Util.utilizer.FindChildByName (transform, "e1").gameObject;

		showShadow ();

		showRange ();

		StartCoroutine (timer ());
	}

	/// <summary>
	/// Shows the shadow.
	/// </summary>
	private void showShadow() {
		if (shadow == null) {
			// The shadow is created once and reused on later calls. It hangs under the grandparent
			// of weaponCore, not under the bomb.
			shadow = NGUITools.AddWidget<UISprite> (weaponCore.transform.parent.transform.parent.gameObject);
		}

		shadow.atlas = weaponCore.GetComponent<UISprite> ().atlas;
		shadow.spriteName = weaponCore.GetComponent<UISprite> ().spriteName;
		shadow.MakePixelPerfect ();
		shadow.depth = -1;
		shadow.name = "Shadow";
		// Copies the bomb sprite as a 30% opaque black silhouette at depth -1, placed 150 units
		// below the core and squashed to 70% height.
		shadow.color = new Color (0, 0, 0, 0.3f);
		shadow.pivot = UIWidget.Pivot.Bottom;

		Vector3 shadowPos = shadow.transform.localPosition;
		shadowPos.y = weaponCore.transform.localPosition.y - 150;
		shadow.transform.localPosition = shadowPos;

		Vector3 shadowScale = shadow.transform.localScale;
		shadowScale.y *= 0.7f;
		shadow.transform.localScale = shadowScale;
	}

	/// <summary>
	/// Shows the range.
	/// </summary>
	private void showRange() {
		// The marker is a sibling of the bomb, pushed 100 back in z and enlarged 1.5 times on x
		// and y.
		eBombRange = NGUITools.AddChild (transform.parent.gameObject, Resources.Load ("Prefabs/Object/Effect/eBombRange") as GameObject);
		
		Vector3 rangePos = transform.localPosition;
		rangePos.z += 100;
		eBombRange.transform.localPosition = rangePos;
		
		Vector3 rangeScale = eBombRange.transform.localScale;
		rangeScale.x *= 1.5f;
		rangeScale.y *= 1.5f;
		eBombRange.transform.localScale = rangeScale;
	}


	/// <summary>
	/// Waits for the delay time, then explodes.
	/// </summary>
	private IEnumerator timer() {
		yield return new WaitForSeconds (DelayTime);
		explode ();
	}
	
	/// <summary>
	/// Explode this instance.
	/// </summary>
	private void explode() {
		//Add collider
		Transform rangeAvatar = Util.utilizer.FindChildByName (eBombRange.transform, "SprtAvatar");
		if (rangeAvatar != null) {
			SphereCollider triggerZone = gameObject.AddComponent<SphereCollider>();
			// The radius matches the marker's 1.5 scale: a sprite 200 wide gives 1.5 * 200 / 2 =
			// 150. If the marker has no SprtAvatar, no trigger is added.
			triggerZone.radius = 1.5f * rangeAvatar.GetComponent<UISprite> ().width / 2;
			triggerZone.isTrigger = true;
		}

		// Set before the damage window starts; OnTriggerEnter ignores all contacts while it is
		// false.
		isTriggered = true;

		StartCoroutine (causingDamage ());

		// Calling Stop before Play restarts the explosion particles even if they were already
		// running.
		eXplode.GetComponent<ParticleSystem> ().Stop ();
		eXplode.GetComponent<ParticleSystem> ().Play ();
		eSmoke.GetComponent<ParticleSystem> ().Play ();
		Destroy (eBombRange);
		NGUITools.SetActive (weaponCore.gameObject, false);
		NGUITools.SetActive (e1.gameObject, false);
		NGUITools.SetActive (shadow.gameObject, false);


		// The cracks are placed among MovingBackground's siblings and drawn at depth -10. They
		// fade to zero over 3 seconds after a 2 second delay.
		GameObject cracks = NGUITools.AddChild (Util.utilizer.MovingBackground.transform.parent.gameObject, Resources.Load ("Prefabs/Object/Effect/eLandCracks") as GameObject);
		if (Util.utilizer.FindChildByName (cracks.transform, "SprtAvatar") != null) {
			Util.utilizer.FindChildByName (cracks.transform, "SprtAvatar").GetComponent<UISprite> ().depth = -10;
		}

		Vector3 cracksPos = transform.localPosition;
		cracks.AddComponent<eLandCracks> ();
		cracksPos.z += 10;
		cracksPos.y -= 10;
		cracks.transform.localPosition = cracksPos;

		TweenAlpha tA = TweenAlpha.Begin(cracks, 3, 0);
		tA.delay = 2;

		iTween.ShakePosition (Util.utilizer.WorldCamera.gameObject, iTween.Hash ("ignoretimescale", false, "time", 1, "x", 7 * 0.001f, "y", 5 * 0.001f, "islocal", true));

		playBoom ();
	}


	/// <summary>
	/// Causings the damage.
	/// </summary>
	private IEnumerator causingDamage() {
		// The blast deals damage for 0.2 seconds. After that, the bomb stops dealing damage and
		// the trigger is removed.
		yield return new WaitForSeconds (0.2f);

		CanCauseDamage = false;
		isTriggered = false;

		if (GetComponent<SphereCollider>() != null) {
			Destroy(GetComponent<SphereCollider>());
			// The list is cleared only when a sphere collider was found to remove.
			effectedEnemies.Clear();
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	private void OnTriggerEnter(Collider collider) {
		if (isTriggered) {
			if (collider.GetComponent<BaseEnemy> () != null) {
				// The ID is recorded before the HP, CanBeHit and Over checks. An enemy that fails
				// those checks on entry is therefore not damaged by this blast later.
				if(!effectedEnemies.Contains(collider.gameObject.GetInstanceID())) {
					effectedEnemies.Add(collider.gameObject.GetInstanceID());
					
					if (collider.GetComponent<BaseEnemy> ().CurrentHP > 0 && collider.gameObject.GetComponent<BaseEnemy> ().CanBeHit && !transform.root.GetComponent<Battle> ().Over) {
						causeDamage (collider.gameObject);
					}
				}
			} else if (collider.GetComponent<BaseWeapon> () != null) {
				onContactWithWeapons (collider.gameObject);
			}
		}
	}


	/// <summary>
	/// Plaies the boom.
	/// </summary>
	private void playBoom() {
		// The clip is loaded once and cached; nothing plays if the resource is missing.
		if (boomSound == null) {
			boomSound = Resources.Load ("Sounds/boss_3_ground") as AudioClip;
		}
		if (boomSound != null) {
			NGUITools.PlaySound(boomSound, Util.utilizer.soundSize);
		}
	}

}
