/*
 * A boss enemy that loops through appearing, pausing, and then either teleporting to slash or
 * turning into a swarm of bats. WakeUp caches the child objects and starts appear, which spawns
 * the bats, fades the boss in and calls standStill. From there cStandStill picks a branch. In the
 * teleport branch, disappear and cHide move the boss to a random spot, and appearAt's fade-in
 * callback triggers attack, which returns to standStill. In the bat branch, cWingsUp, batAttack
 * and cBatAttack hide the body and send the bats charging. The public BatSlash sweeps across the
 * screen, and reform calls appear again. The flags isInBatForm, slashing and isInitial gate these
 * phases.
 */
using UnityEngine;
using System.Collections;

public class Boss4 : BaseEnemy {

	/// <summary>
	/// Update copies this child's current sprite onto the shadow.
	/// </summary>
	GameObject aniAttack;
	GameObject eBatTransform;
	GameObject eDarkForm;
	GameObject eDarkPort;
	GameObject eSlash;
	GameObject eBatSlash;
	GameObject slashForm;

	GameObject body;
	GameObject sprtWings;
	GameObject sprtSlash;

	GameObject batNet;
	GameObject bat;

	/// <summary>
	/// Refilled to NumBat in appear and cReform; CheckBatState reforms the boss once it drops below
	/// one during bat form.
	/// </summary>
	public int NumBatAlive = 0;
	public int NumBat = 0;

	bool isInBatForm;
	/// <summary>
	/// Saved in cReform just before the emission is zeroed, and restored in BatSlash. It stays 0
	/// until the first reform, so the first slash keeps the particle system's own rate.
	/// </summary>
	float batSlashEmissionRate;

	Vector3 initPos;

	/// <summary>
	/// Set by BatSlash and cleared by standStill; while set, a second BatSlash and CheckBatState
	/// both do nothing.
	/// </summary>
	bool slashing;

	BetterList<GameObject> batList = new BetterList<GameObject>();
	public float fuseTime = 1.0f;
	/// <summary>
	/// True until the first standStill. It selects the longer 1.4 s wait in appear, the bat fuse in
	/// cBatFuse, and the argument passed to ShowShadow.
	/// </summary>
	bool isInitial = true;

	void WakeUp () {
		setup();
		StartCoroutine ("appear");
	}

	void setup() {
		// Prepends enemyRate to the name, so setup must run only once per boss.
		EnemyName = enemyRate.ToString()+" "+EnemyName;
		CurrentHP = HP;
		this.weaponForce.y = -25;
		angleFactor = 5.0f;
		initPos = this.transform.localPosition;

		body = Util.utilizer.FindChildByName(this.transform, "Body").gameObject;
		sprtWings = Util.utilizer.FindChildByName(body.transform , "SprtWing").gameObject;
		sprtSlash = Util.utilizer.FindChildByName(this.transform , "SprtSlash").gameObject;
		aniAttack = Util.utilizer.FindChildByName(this.transform, "aniAttack").gameObject;
		slashForm = Util.utilizer.FindChildByName(this.transform , "SlashForm").gameObject;
		eBatTransform = Util.utilizer.FindChildByName(this.transform , "eBatTransform").gameObject;
		eDarkForm = Util.utilizer.FindChildByName(this.transform , "eDarkForm").gameObject;
		eDarkPort = Util.utilizer.FindChildByName(this.transform , "eDarkPort").gameObject;
		eBatSlash = Util.utilizer.FindChildByName(this.transform , "eBatSlash").gameObject;
		HPBar = Util.utilizer.FindChildByName(this.transform , "HPBar").gameObject;


		// Loaded once here and spawned once per bat in cBatFuse.
		batNet = Resources.Load("Prefabs/Object/Enemy/Bat") as GameObject;
	}

	IEnumerator appear() {

		NumBatAlive = NumBat;

		if (isInitial) {
			yield return new WaitForSeconds (1.4f);
		} else {
			yield return new WaitForSeconds (0.5f);
		}

		// Squad members return to their starting position; otherwise the boss is placed at (0,
		// 200) on every appearance.
		this.transform.localPosition = initPos;
		if (!InSquad) {
			this.transform.localPosition = new Vector3 (0, 200f, 1.0f);
		}

		if (CurrentHP > 0) {
			NGUITools.SetActive (SprtAvatar.gameObject, true);
			// Started without waiting, so the bats spawn while the fade-in below runs.
			StartCoroutine (cBatFuse ());
		}

		yield return new WaitForSeconds (0.3f);
		if (CurrentHP > 0) {

			//fade in
			eDarkForm.GetComponent<ParticleSystem> ().Play ();
			Util.utilizer.fadeInPanel (Util.utilizer.FindChildByName (this.transform, "Panel").gameObject, fadeDuration, 0.1f);

			//Enemy
			TweenColor mtc = TweenColor.Begin (SprtAvatar.gameObject, 0.2f, new Color (1, 1, 1, 1));
			// Delays the white tint until the dark particle burst has played out.
			mtc.delay = 0.3f + eDarkForm.GetComponent<ParticleSystem> ().duration;
		}

		yield return new WaitForSeconds (eDarkForm.GetComponent<ParticleSystem> ().duration + 0.6f);

		standStill ();
	}

	IEnumerator cBatFuse() {
		// A new list on every appear, so batList only ever refers to the latest swarm.
		batList = new BetterList<GameObject>();
		batList.Clear();

		for (int i = 0; i < NumBat; i++) {
			//generate bat
			Vector3 batPos = this.transform.localPosition;
			// 300 minus a roll from 0 to 600 gives an offset of roughly ±300, e.g. a roll of 450
			// gives -150.
			batPos.x += 300-NGUITools.RandomRange(0, 600);
			batPos.y += 300-NGUITools.RandomRange(0, 600);
			GameObject bat = this.transform.root.GetComponent<Battle>().SpawnEnemy(batNet);
			bat.transform.localPosition = batPos;
			bat.GetComponent<Bat>().Owner = this.gameObject;

			// Only on the first appearance do the bats fuse toward a point 150 units above the
			// boss over fuseTime seconds.
			if (isInitial) {
				bat.GetComponent<Bat>().FuseAt(new Vector3(this.transform.localPosition.x, this.transform.localPosition.y+150, this.transform.localPosition.z), fuseTime);
			}
			batList.Add(bat);
		}

		// All the spawning above happens before this single yield.
		yield return new WaitForSeconds(0);
	}

	void appearAt(Vector3 appearPos) {
		if (CurrentHP > 0) {
			this.transform.localPosition = appearPos;
			if (eDarkPort.GetComponent<ParticleSystem> () != null) {
				eDarkPort.GetComponent<ParticleSystem> ().Play ();
			}
			if (SprtAvatar.gameObject != null) {
				NGUITools.SetActive (SprtAvatar.gameObject, true);

				TweenColor mtc = TweenColor.Begin (SprtAvatar.gameObject, 0.2f, new Color (1, 1, 1, 1));
				mtc.delay = 0.1f;
				// The tween calls attack by name on this object once the fade-in ends, so the boss
				// attacks only after it is fully visible.
				mtc.callWhenFinished = "attack";
				mtc.eventReceiver = gameObject;
			}
			ShowShadow(1.0f, isInitial);
		}
	}


	void attack() {
		CanBeHit = true;
		StartCoroutine (cAttack());
	}

	IEnumerator cAttack() {
		if (CurrentHP > 0) {
			// At or below a tenth of max HP, every attack adds 2 to Damage and the increase is
			// never undone, so the bonus keeps growing, e.g. three attacks add 6.
			if (CurrentHP <= HP/10.0f) {
				Damage += 2;
			}

			string avatarPrefix = AvatarName;
			// Drops the last character of AvatarName so the frame number can be appended; frames 2
			// to 6 play at about 15 per second.
			avatarPrefix = avatarPrefix.Substring(0, avatarPrefix.Length-1);
			for (int i = 2; i < 7; i++) {
				ChangeAvatar(avatarPrefix+i);
				// The slash effect and the hit both land only on the last frame.
				if (i == 6) {
					showSlash();
					Attack (0, 0, -20f);
				}
				yield return new WaitForSeconds(0.06666667f);
			}

			yield return new WaitForSeconds(0.2f);
			ChangeAvatar(avatarPrefix+1);
			ShowShadow(1.0f, isInitial);

			standStill();
		}
	}

	void standStill() {
		slashing = false;
		repositionZ ();

		if (CurrentHP > 0) {
			CanBeHit = true;
			ShowShadow(1.0f, isInitial);
			// Cleared here so later appearances use the short wait and skip the fuse.
			isInitial = false;
			SprtAvatar.alpha = 1.0f;
			if (SprtAvatar.gameObject != null) {
				NGUITools.SetActive (SprtAvatar.gameObject, true);
				if (GetComponent<AnimationBreathing> () != null) {
					if (!GetComponent<AnimationBreathing> ().enabled) {
						GetComponent<AnimationBreathing> ().enabled = true;
					}
					GetComponent<AnimationBreathing> ().Animate ();
				}
			}
		}

		StartCoroutine (cStandStill ());
	}

	IEnumerator cStandStill() {
		SprtAvatar.alpha = 1.0f;
		// Waits RandomRange(6, 13) / (10 * Speed) seconds, e.g. 0.6 to 1.3 s at Speed 1 and half
		// that at Speed 2. A Speed of 0 makes the wait infinite.
		yield return new WaitForSeconds (NGUITools.RandomRange (6, 13) / (10.0f * Speed));

		if (CurrentHP > 0 && this.transform.root.GetComponent<Battle>() != null) {
            // Holds the decision while the battle reports Over.
            while (this.transform.root.GetComponent<Battle>().Over)
            {
                yield return null;
            }
			if (!this.transform.root.GetComponent<Battle>().Over) {
				// About one roll in five picks bat form; the rest teleport.
				if (NGUITools.RandomRange (0, 100) < 20) {
					batTransform ();
				} else {
					disappear ();
				}
			}
		}
	}

	void batTransform() {
		if (CurrentHP > 0) {
			// The boss stays unhittable through bat form until a later standStill sets CanBeHit
			// again.
			CanBeHit = false;

			NGUITools.SetActive(HPBar, false);
			StartCoroutine(cWingsUp());
		}
	}

	IEnumerator cWingsUp() {
		iTween.Stop (body);
		NGUITools.SetActive(HPBar, false);
		string avatarPrefix = AvatarName;
		avatarPrefix = avatarPrefix.Substring(0, avatarPrefix.Length-1);
		for (int i = 2; i < 6; i ++) {
			ChangeAvatar(avatarPrefix+i);
			yield return new WaitForSeconds(0.083333336f);
		}
		yield return new WaitForSeconds(0.02f);

		if (this.sprtSlash.GetComponent<TweenColor> () != null) {
			Object.Destroy (this.SprtAvatar.gameObject.GetComponent<TweenColor> ());
		}
		// Tints the body black so it reads as a silhouette before fading.
		TweenColor mtc = TweenColor.Begin (SprtAvatar.gameObject, 0.083333336f, new Color (0, 0, 0, 1));
		HideShadow ();

		yield return new WaitForSeconds (0.1f);
		NGUITools.SetActive (this.sprtWings, true);
		GameObject leftWing = Util.utilizer.FindChildByName (sprtWings.transform, "LeftWing").gameObject;
		GameObject rightWing = Util.utilizer.FindChildByName (sprtWings.transform, "RightWing").gameObject;
		if (Util.utilizer.FindChildByName(leftWing.transform, "SprtWingL") != null) {
			Util.utilizer.FindChildByName(leftWing.transform, "SprtWingL").GetComponent<UISprite>().alpha = 1.0f;
		}
		if (Util.utilizer.FindChildByName(rightWing.transform, "SprtWingR") != null) {
			Util.utilizer.FindChildByName(rightWing.transform, "SprtWingR").GetComponent<UISprite>().alpha = 1.0f;
		}

		// The wings grow from the 0.1 scale set in batAttack and rotate outward by 20 degrees.
		iTween.ScaleTo(leftWing, iTween.Hash("time" , 0.1f , "x" , 1.0f , "y" , 1.0f , "islocal" , true , "easetype" , "linear"));
		iTween.ScaleTo(rightWing, iTween.Hash("time" , 0.1f , "x" , 1.0f , "y" , 1.0f , "islocal" , true , "easetype" , "linear"));
		iTween.RotateTo(leftWing , iTween.Hash("time" , 0.3f , "z" , -20 , "islocal" , true , "easetype" , "linear"));
		iTween.RotateTo(rightWing, iTween.Hash("time" , 0.3f , "z" , 20 , "islocal" , true , "easetype" , "linear"));
		yield return new WaitForSeconds (0.15f);

		if (eBatTransform.GetComponent<ParticleSystem> () != null) {
			eBatTransform.GetComponent<ParticleSystem>().Stop();
			eBatTransform.GetComponent<ParticleSystem> ().Play ();
		}
		playWingsUp();


		yield return new WaitForSeconds(0.25f);
		if (SprtAvatar != null) {
			SprtAvatar.MakePixelPerfect ();
		}
		if (SprtAvatar != null) {
			if (Util.utilizer.FindChildByName (leftWing.transform, "SprtWingL") != null) {
				TweenAlpha mtawl = TweenAlpha.Begin(Util.utilizer.FindChildByName(leftWing.transform, "SprtWingL").gameObject, 0.3f, 0.0f);
				mtawl.ignoreTimeScale = false;
				mtawl.to = 0.0f;
			}
			if (Util.utilizer.FindChildByName(rightWing.transform, "SprtWingR") != null) {
				TweenAlpha mtawr = TweenAlpha.Begin(Util.utilizer.FindChildByName(rightWing.transform, "SprtWingR").gameObject, 0.3f, 0.0f);
				mtawr.ignoreTimeScale = false;
				mtawr.to = 0.0f;
			}

			// The body fades out over 0.4 s, matching the wait before batAttack.
			TweenAlpha mta = TweenAlpha.Begin(SprtAvatar.gameObject, 0.4f, 0.0f);
			mta.ignoreTimeScale = false;

			yield return new WaitForSeconds (0.4f);
			

			batAttack ();
		}

	}

	void batAttack() {
		isInBatForm = true;
		blackOut ();

		// Returns the wings to their folded state, so the next cWingsUp starts from scale 0.1 with
		// no rotation.
		Util.utilizer.FindChildByName(sprtWings.transform, "LeftWing").localEulerAngles = new Vector3(0, 0, 0);
		Util.utilizer.FindChildByName(sprtWings.transform, "RightWing").localEulerAngles = new Vector3(0, 0, 0);
		Util.utilizer.FindChildByName(sprtWings.transform, "LeftWing").localScale = new Vector3(0.1f, 0.1f, 1);
		Util.utilizer.FindChildByName(sprtWings.transform, "RightWing").localScale = new Vector3(0.1f, 0.1f, 1);

		NGUITools.SetActive (sprtWings, false);
		NGUITools.SetActive (SprtAvatar.gameObject, false);

		StartCoroutine (cBatAttack ());
	}

	IEnumerator cBatAttack() {
		if (CurrentHP > 0) {
			playBat();
			// Bats charge 0.1 s apart from 60 units above the boss; each charge lasts
			// (RandomRange(9, 12) + 10) / 10, i.e. about 1.9 to 2.2.
			for (int i = 0; i < NumBat; i++) {
				if(batList[i] != null) {
					batList[i].GetComponent<Bat>().ChargeFrom(new Vector3(this.transform.localPosition.x, this.transform.localPosition.y+60, this.transform.localPosition.z), (NGUITools.RandomRange(9, 12)+10)/10.0f);
				}
				yield return new WaitForSeconds(0.1f);
			}

			// Used as the parking height when no Battle is found on the root.
			float bottomY = -600f;
			if (this.transform.root.GetComponent<Battle> () != null) {
				bottomY = this.transform.root.GetComponent<Battle>().HitArea.transform.parent.parent.localPosition.y;
			}
			// Parks the hidden boss at x -600 on the bottom line, the start of the BatSlash sweep.
			this.transform.localPosition = new Vector3 (-600, bottomY, this.transform.localPosition.z);
		}
	}

	public void BatSlash() {
		// Only one sweep can run at a time, and only while in bat form and alive.
		if (CurrentHP > 0 && !slashing && isInBatForm) {
			slashing = true;
			NGUITools.SetActive (SprtAvatar.gameObject, false);
			NGUITools.SetActive (slashForm, true);

			if (eBatSlash.GetComponent<ParticleSystem> () != null) {
				if(batSlashEmissionRate > 0) {
					eBatSlash.GetComponent<ParticleSystem> ().emissionRate = batSlashEmissionRate;
				}
				eBatSlash.GetComponent<ParticleSystem> ().Play ();
			}
			// A 0.5 s linear move to x 800, after which iTween calls reform on this object.
			SimpleMove (this.transform.localPosition,
			            iTween.Hash ("time", 0.5f, "position", new Vector3 (800, this.transform.localPosition.y, this.transform.localPosition.z), "easetype", "linear", "islocal", true,
				"oncomplete", "reform", "oncompletetarget", gameObject));
		}
	}

	void reform() {
		StartCoroutine (cReform ());
	}

	IEnumerator cReform() {
		// Hides the panel almost at once so that appear can fade it back in.
		Util.utilizer.fadeOutPanel (Util.utilizer.FindChildByName (this.transform, "Panel").gameObject, 0.01f, false, 0.00f);

		yield return new WaitForSeconds (0.02f);

		isInBatForm = false;
		NumBatAlive = NumBat;

		if (eBatSlash.GetComponent<ParticleSystem> () != null) {
			batSlashEmissionRate = eBatSlash.GetComponent<ParticleSystem>().emissionRate;
			// Zeroing the emission rate stops new particles even before Stop takes effect.
			eBatSlash.GetComponent<ParticleSystem> ().emissionRate = 0;
			eBatSlash.GetComponent<ParticleSystem> ().Stop ();
		}
		NGUITools.SetActive (slashForm, false);
		NGUITools.SetActive (SprtAvatar.gameObject, true);

		string avatarPrefix = AvatarName;
		avatarPrefix = avatarPrefix.Substring(0, avatarPrefix.Length-1);
		// Back to frame 1, the idle pose.
		ChangeAvatar(avatarPrefix+1);

		HideShadow();

		// Restarts the whole cycle, including a fresh swarm, which is not fused because isInitial
		// is false by now.
		StartCoroutine ("appear");
	}

	void disappear() {
		if (CurrentHP > 0) {
			CanBeHit = false;
			if (eDarkPort.GetComponent<ParticleSystem> () != null) {
				eDarkPort.GetComponent<ParticleSystem> ().Stop ();
				eDarkPort.GetComponent<ParticleSystem> ().Play ();
			}
			NGUITools.SetActive(HPBar, false);
			HideShadow(false);
			if (SprtAvatar.gameObject != null) {
				if (SprtAvatar.gameObject.GetComponent<TweenColor> () != null) {
					Object.Destroy (this.SprtAvatar.gameObject.GetComponent<TweenColor> ());
				}
				NGUITools.SetActive (SprtAvatar.gameObject, false);

				StartCoroutine (cHide ());
			}
		}
	}

	IEnumerator cHide() {
		blackOut ();
		NGUITools.SetActive (SprtAvatar.gameObject, false);

		Vector3 appearPos = this.transform.localPosition;
		// The new spot lies in about x -230 to 230 and y -70 to 270, in local units.
		appearPos.x = 230 - NGUITools.RandomRange (0, 460);
		appearPos.y = 270 - NGUITools.RandomRange (0, 340);

		// Waits 0.6 to 1.3 s; unlike cStandStill, this wait does not scale with Speed.
		yield return new WaitForSeconds (NGUITools.RandomRange (6, 13) / 10.0f);
		NGUITools.SetActive(HPBar, false);

		if (CurrentHP > 0) {
			appearAt (appearPos);
		}
	}

	void blackOut() {
		// The black tint is undone by the white TweenColor in appear and appearAt.
		if (SprtAvatar != null) {
			SprtAvatar.color = new Color (0, 0, 0, 1);
		}
	}

	void showSlash() {
		if (sprtSlash.GetComponent<UISprite> () != null) {
			sprtSlash.GetComponent<UISprite>().alpha = 1.0f;
		}
		NGUITools.SetActive (sprtSlash, true);

		TweenAlpha mta = TweenAlpha.Begin (sprtSlash, 0.3f, 0.0f);
		mta.to = 0.0f;
		// hideSlash deactivates the sprite once the 0.3 s fade ends.
		mta.callWhenFinished = "hideSlash";
		mta.eventReceiver = gameObject;
	}

	void hideSlash() {
		NGUITools.SetActive (sprtSlash, false);
	}

	public void CheckBatState() {
		// Reforms once no bats remain. NumBatAlive is reset to 0 in case it went below zero.
		if (isInBatForm && !slashing && NumBatAlive < 1) {
			isInBatForm = false;
			NumBatAlive = 0;
			reform();
		}
	}
	
	/// <summary>
	/// Each frame while both are active, the shadow takes aniAttack's atlas, sprite and x position
	/// and keeps its own y and z.
	/// </summary>
	void Update () {

		if (shadow != null && shadow.GetComponent<UISprite> () != null && aniAttack.gameObject.activeSelf && shadow.gameObject.activeSelf) {
			shadow.GetComponent<UISprite>().atlas = aniAttack.GetComponent <UISprite>().atlas;
			shadow.GetComponent<UISprite>().spriteName = aniAttack.GetComponent <UISprite>().spriteName;
			shadow.GetComponent<UISprite>().MakePixelPerfect();
            shadow.transform.localPosition = new Vector3(aniAttack.transform.localPosition.x, shadow.transform.localPosition.y, shadow.transform.localPosition.z);
		}
	}

	void playWingsUp() {
		AudioClip e;
		// The clip is loaded on each call; if it is missing, nothing plays.
		e = (AudioClip)Resources.Load("Sounds/common/wing", typeof(AudioClip));
		if(e != null) {
			NGUITools.PlaySound(e , 0.8f*Util.utilizer.soundSize);
		}
	}

	void playBat() {
		AudioClip e;
		e = (AudioClip)Resources.Load("Sounds/common/bats", typeof(AudioClip));
		if(e != null) {
			NGUITools.PlaySound(e , 0.8f*Util.utilizer.soundSize);
		}
	}
}
