/*
 * Runs a boss that fights beside a spirit wolf. setup starts cInit, which spawns the wolf through
 * Battle and hands it the Seal and this object as its owner. The public StandStill is the hub: it
 * resets the pose and waits, then cStandStill picks a jump, a slash attack or a wolf summon.
 * attack ends by calling StandStill, and jump hands StandStill's name to Jump. The public Control
 * plays the flute and starts a note loop that lasts while currentBehavior stays Control, and
 * Update tells the wolf to destroy itself once HP reaches zero.
 */
using UnityEngine;
using System.Collections;

public class Boss8 : BaseEnemy {
	public GameObject sprtSlash;
	public GameObject panel;
	public GameObject SprtWhiteForm;
	private string avatarNamePrefix;
	private GameObject spiritWolf;
	public GameObject Seal;
	public GameObject SpiritWolf;
	private AudioClip fluteSound;
	/// <summary>
	/// Makes Update's wolf cleanup run only once.
	/// </summary>
	private bool isDying;
	private bool isInitial = true;
	
	private enum behaviors {
		Standstill,
		Jump,
		Control,
		Attack
	}
	/// <summary>
	/// Gates two things: StandStill resets the frame only when it changes into Standstill, and the
	/// note loop runs only while this is Control.
	/// </summary>
	private behaviors currentBehavior;
	
	private void WakeUp(){
		this.setup();
	}
	
	private void setup(){
		this.EnemyName = this.enemyRate.ToString() + " " + this.EnemyName;
		this.CurrentHP = this.HP;
		this.HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		this.avatarNamePrefix = this.AvatarName.Substring(0, this.AvatarName.Length - 1);
		this.moveSpeed = this.baseMoveSpeed * 3;
		this.weaponForce.y = -15;
		StartCoroutine(this.cInit());
	}
	
	private IEnumerator cInit()
	{
		this.ShowShadow(1, this.isInitial, false);
		this.isInitial = false;
		yield return new WaitForSeconds(2);
		if (this.SpiritWolf != null)
		{
			this.spiritWolf = transform.root.GetComponent<Battle>().SpawnEnemy(this.SpiritWolf);
			// Seal and Owner are set before Setup is called on the wolf.
			this.spiritWolf.GetComponent<Boss8Wolf>().Seal = this.Seal;
			this.spiritWolf.GetComponent<Boss8Wolf>().Owner = this.gameObject;
			this.spiritWolf.GetComponent<Boss8Wolf>().Setup();
		}
	}
	
	public void AppearAt(Vector3 pos){
		transform.localPosition = pos;
		StartCoroutine(this.cAppear());
	}
	
	private IEnumerator cAppear(){
		// The panel fades in over 0.5 s, then the avatar is enabled and the white overlay fades
		// out over 0.5 s.
		Util.utilizer.fadeInPanel(panel, 0.5f);
		yield return new WaitForSeconds(0.5f);
		NGUITools.SetActiveSelf(this.SprtAvatar.gameObject, true);
		TweenAlpha.Begin(this.SprtWhiteForm, 0.5f, 0);
	}
	
	public void StandStill(){
		// Stops the breathing animation that Control adds or restarts.
		if (this.gameObject.GetComponent<AnimationBreathing>() != null)
			this.gameObject.GetComponent<AnimationBreathing>().Stop();
		this.CanBeHit = true;
		this.repositionZ();
		NGUITools.SetActiveSelf(this.Seal, true);
		if (currentBehavior != behaviors.Standstill)
		{
			this.currentBehavior = behaviors.Standstill;
			// A negative x scale means the avatar was flipped for a leftward jump, so it is made
			// positive again. Frame 1 is set only when arriving from another behavior.
			if (this.SprtAvatar.transform.localScale.x < 0)
				this.SprtAvatar.transform.localScale = new Vector3(-this.SprtAvatar.transform.localScale.x, this.SprtAvatar.transform.localScale.y, this.SprtAvatar.transform.localScale.z);
			this.ChangeAvatar(this.avatarNamePrefix + 1, true);
		}
		StartCoroutine(this.cStandStill());
	}
	
	private IEnumerator cStandStill(){
		// The Seal's first child is recentred both before and after the wait.
		if (this.Seal.transform.childCount > 0)
			this.Seal.transform.GetChild(0).transform.localPosition = Vector3.zero;
		// The wait is 4..6 tenths of a second divided by Speed: Speed 1 gives 0.4-0.6 s, and Speed
		// 2 gives 0.2-0.3 s.
		yield return new WaitForSeconds(NGUITools.RandomRange(4, 6)/(10f*this.Speed));
		// A boss killed during its slash still stands up here when the slash ends; dead, it makes no
		// further move (a flute call would send out a wolf that outlives it).
		if (transform.root.GetComponent<Battle>() != null && this.CurrentHP > 0)
		{
			while (transform.root.GetComponent<Battle>().Over)
				yield return null;
			if (this.Seal.transform.childCount > 0)
				this.Seal.transform.GetChild(0).transform.localPosition = Vector3.zero;
			// The roll covers 0..20: 0-3 jumps to x -300..300 and y 200..400, 4-17 attacks, and
			// 18-20 summons the wolf.
			int randomBehavior = NGUITools.RandomRange(0, 20);
			if (randomBehavior < 4)
			{
				Vector3 nextPos = transform.localPosition;
				nextPos.x = 300 - NGUITools.RandomRange(0, 600);
				nextPos.y = NGUITools.RandomRange(200, 400);
				this.jump(nextPos);
			}
			else if (randomBehavior < 18)
			{
				this.attack();
			}
			else
			{
				this.summonPet();
			}
		}
	}
	
	public void Control(){
		this.currentBehavior = behaviors.Control;
		this.ChangeAvatar(this.avatarNamePrefix + 2, true);
		if (this.GetComponent<AnimationBreathing>() == null)
		{
			AnimationBreathing animationBreathing = this.gameObject.AddComponent<AnimationBreathing>();
			animationBreathing.BreathRate = 2.4f;
		}
		else
			this.GetComponent<AnimationBreathing>().Animate();
		this.playFlute();
		this.spiritWhispering();
	}
	
	private void spiritWhispering(){
		StartCoroutine(this.cSpiritWhispering());
	}
	
	private IEnumerator cSpiritWhispering(){
		// The check comes before the wait, so one more note can appear after the behavior changes.
		// Each pass starts a fresh coroutine rather than looping in place.
		if (this.currentBehavior == behaviors.Control)
		{
			yield return new WaitForSeconds(NGUITools.RandomRange(3, 8)/10f);
			// The index spans 0..Length-1 inclusive, so any Weapons prefab can be picked.
			int noteID = NGUITools.RandomRange(0, Weapons.Length - 1);
			GameObject deathNote = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Weapons[noteID]);
			deathNote.transform.localPosition = new Vector3(transform.localPosition.x - 50, transform.localPosition.y + 100, transform.localPosition.z - 1);
			deathNote.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(deathNote.transform, "Panel").gameObject, 0.15f, 0.01f);
			// The spawned copy loses its Collider and BaseWeapon, and eAutoDestroy fades it
			// starting at 1.5 s.
			if (deathNote.GetComponent<Collider>() != null)
				Destroy(deathNote.GetComponent<Collider>());
			if (deathNote.GetComponent<BaseWeapon>() != null)
				Destroy(deathNote.GetComponent<BaseWeapon>());
			eAutoDestroy eAutoDestroyScript = deathNote.AddComponent<eAutoDestroy>();
			eAutoDestroyScript.WillFadeOut = true;
			eAutoDestroyScript.FadeDelay = 1.5f;
			eAutoDestroyScript.DestroyDelay = 0f;
			// Drifts -0.2 in x and 0 or 0.1 in y in its own space over 6 s.
			iTween.MoveAdd(deathNote, iTween.Hash("time", 6, "amount", new Vector3(-0.2f, NGUITools.RandomRange(0, 1)/10f, 0), "space", Space.Self));
			this.spiritWhispering();
		}
	}
	
	public void SealingSpiritWolf(){
		// Ends the note loop by leaving Control. The frame is reset here, so a later StandStill
		// skips its own frame reset.
		this.currentBehavior = behaviors.Standstill;
		this.ChangeAvatar(this.avatarNamePrefix + 1, true);
	}

	
	private void jump(Vector3 toPos){
		NGUITools.SetActiveSelf(this.Seal, false);
		this.HideShadow(true);
		this.currentBehavior = behaviors.Jump;
		this.ChangeAvatar(this.avatarNamePrefix + 3, true);
		// Flips when the target lies to the left; flipAvatar does nothing at zero HP, and
		// StandStill later undoes the flip.
		if (transform.localPosition.x > toPos.x)
		{
			this.flipAvatar(SprtAvatar.gameObject);
		}
		this.Jump(toPos, "StandStill", 70);
	}
	
	private void attack(){
		NGUITools.SetActiveSelf(this.Seal, false);
		this.currentBehavior = behaviors.Attack;
		StartCoroutine(this.cAttack());
	}
	
	private IEnumerator cAttack(){
		this.ChangeAvatar(this.avatarNamePrefix + 3, true);
		yield return new WaitForSeconds(0.01f);
		// A boss killed during the 0.01 s wait ends here without returning to StandStill.
		if (this.CurrentHP > 0)
		{
			NGUITools.SetActiveSelf(this.sprtSlash, true);
			this.sprtSlash.GetComponent<UISprite>().alpha = 1;
			
			TweenAlpha.Begin(this.sprtSlash, 0.3f, 0f);
			// Fires AttackRate shots, ShotDelay apart, with offsets of -150..150 and -100..20. The
			// 0.31 s wait outlasts the 0.3 s slash fade before the sprite is hidden.
			for (int i=0; i<this.AttackRate; i++)
			{
				this.Attack(-1, 150-NGUITools.RandomRange(0, 300), 20-NGUITools.RandomRange(0, 120), true);
				yield return new WaitForSeconds(this.ShotDelay);
			}
			yield return new WaitForSeconds(0.31f);
			NGUITools.SetActiveSelf(this.sprtSlash, false);
			this.StandStill();
		}
	}
	
	private void summonPet(){
		// Without a wolf, the turn is spent standing again.
		if (this.spiritWolf != null)
		{
			this.currentBehavior = behaviors.Control;
			this.spiritWolf.GetComponent<Boss8Wolf>().WolfTransform();
		}
		else
			this.StandStill();
	}
	
	private void flipAvatar(GameObject avatar){
		if (this.CurrentHP > 0)
		{
			Vector3 scale = avatar.transform.localScale;
			scale.x *= -1;
			avatar.transform.localScale = scale;
		}
	}
	
	private void playFlute(){
		// The clip is cached after the first successful load; a missing clip is retried on each
		// call.
		if (this.fluteSound == null)
		{
			this.fluteSound = (AudioClip)Resources.Load("Sounds/boss8/flute", typeof(AudioClip));
		}
		if (this.fluteSound != null)
		{
			NGUITools.PlaySound(this.fluteSound, 0.8f*Util.utilizer.soundSize);
		}
	}
	
	
	private void Update(){
		// On the first frame with HP at or below zero, sends selfDestroy to the wolf if there is
		// one. DontRequireReceiver keeps this from raising an error when no receiver exists.
		if (!this.isDying && this.CurrentHP <= 0)
		{
			this.isDying = true;
			if (this.spiritWolf != null)
				this.spiritWolf.SendMessage("selfDestroy", SendMessageOptions.DontRequireReceiver);
		}
	}
}
