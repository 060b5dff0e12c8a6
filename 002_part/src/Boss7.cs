/*
 * Runs a boss that drops in from above and then loops: land, choose a move, play it, land again.
 * setup parks the boss high and starts cAppear, whose tween ends in appear and then landing.
 * cLanding rolls for a jump, a leaf attack or a tree-monster summon. Each of these ends by calling
 * landing again, either from an iTween oncomplete or from the end of a coroutine. cChangeForm is
 * the shared step machine: each form swaps the avatar frame, waits, and names the next form or
 * returns to landing. Log spawning runs beside this cycle in its own coroutine.
 */
using UnityEngine;
using System.Collections;

public class Boss7 : BaseEnemy {
	private GameObject sprtFlashSeed;
	private string avatarNamePrefix;
	public GameObject TreeMonster;
	private GameObject treeMonster;
	public GameObject Log;
	private GameObject log;
	private float jumpTime;
	/// <summary>
	/// jump derives jumpTime as 1/jumpRate. With the default 5 that is 0.2 s for each half of a
	/// hop, and the optional whole-body move takes twice that.
	/// </summary>
	private float jumpRate = 5;
	private Vector3 initPos;
	/// <summary>
	/// Remaining left-right shake pairs in a leaf attack; loaded from AttackRate and decremented
	/// once per pair in attack.
	/// </summary>
	private int attackTurns;
	
	/// <summary>
	/// True until the first appear, where it is passed to ShowShadow and then cleared.
	/// </summary>
	private bool isInitial = true;
	
	private enum behaviors {
		Jump,
		LeavesAttack,
		SummonTreeMonster
	}
	
	private enum forms {
		JumpUp,
		LandDown,
		SeedUp,
		SeedDown,
		ShakeLeft,
		ShakeRight
	}
	/// <summary>
	/// Remembered so that a tree-monster summon is never picked twice in a row; a repeat roll falls
	/// back to a jump.
	/// </summary>
	private behaviors lastBehavior;

	void WakeUp (){
		this.setup();
	}
	
	private void setup(){
		this.EnemyName = this.enemyRate.ToString() + " " + this.EnemyName;
		this.CurrentHP = this.HP;
		// Drops the last character of AvatarName, and frames are then chosen by appending a digit.
		// For example, a name "X1" gives the prefix "X", and frame 3 becomes "X3".
		this.avatarNamePrefix = this.AvatarName.Substring(0, this.AvatarName.Length - 1);
		this.sprtFlashSeed = Util.utilizer.FindChildByName(transform, "SprtFlashSeed").gameObject;
		this.HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		this.moveSpeed = this.baseMoveSpeed/2;
		if (this.shadow == null)
		{
			// The shadow widget is created only once, under the grandparent of SprtAvatar, and
			// lifted to y 20.
			this.shadow = NGUITools.AddWidget<UISprite>(Util.utilizer.FindChildByName(transform, "SprtAvatar").transform.parent.parent.gameObject);
			this.shadow.transform.localPosition = new Vector3(this.shadow.transform.localPosition.x, 20, this.shadow.transform.localPosition.z);
		}
		
		this.initPos = transform.localPosition;
		// The real position is kept in initPos, and the boss is parked at y 700 so that cAppear
		// can slide it down.
		transform.localPosition = new Vector3(0, 700, 0);
		this.weaponForce.y = -15;
		StartCoroutine(this.cAppear());
	}
	
	private IEnumerator cAppear(){
		yield return new WaitForSeconds(2.2f);
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 0.5f);
		// Lands at a random height of 300 to 350 on the centre line, or back at initPos when in a
		// squad. The tween speed is moveSpeed*8, which is four times baseMoveSpeed after setup's
		// halving.
		Vector3 appearPos = new Vector3(0, NGUITools.RandomRange(300, 350), 0);
		if (InSquad)
		appearPos = initPos;
		iTween.MoveTo(this.gameObject, iTween.Hash("speed", this.moveSpeed*8, "position", appearPos, "islocal", true,  "easetype", "linear", "oncomplete", "appear", "oncompletetarget", this.gameObject));
	}
	
	private void appear(){
		this.CanBeHit = true;
		this.ShowShadow(1, this.isInitial, true);
		this.isInitial = false;
		this.landing();
	}
	
	private void landing(){
		this.playLanding();
		this.repositionZ();
		StartCoroutine(this.cLanding());
	}
	private IEnumerator cLanding(){
		// The roll covers 0..100 inclusive: 0-64 jumps, 65-94 starts a leaf attack, and 95-100
		// summons a tree monster.
		int randBehavior = NGUITools.RandomRange(0, 100);
		yield return new WaitForSeconds(0);
		while (transform.root.GetComponent<Battle>().Over)
			yield return null;
		// At zero HP no move is started here, so the landing cycle stops.
		if (this.CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over)
		{
			// Independently of the main roll, one value out of 0..20 also starts log spawning in
			// parallel.
			if (NGUITools.RandomRange(0, 20) == 8 && this.Log != null)
				StartCoroutine(this.cSummonLog());
			if (randBehavior < 65)
			{
				this.lastBehavior = behaviors.Jump;
				this.jump();
			}
			else if (randBehavior < 95)
			{
				this.lastBehavior = behaviors.LeavesAttack;
				this.attackTurns = this.AttackRate;
				this.attack();
			}
			else {
				if (this.lastBehavior != behaviors.SummonTreeMonster)
				{
					this.lastBehavior = behaviors.SummonTreeMonster;
					this.summonTreeMonster();
				}
				else
				{
					this.lastBehavior = behaviors.Jump;
					this.jump();
				}
			}
		}
		if (transform.root.GetComponent<Battle>().Over)
			this.jump();
	}
	
	private void jump(){
		this.jumpTime = 1.0f/this.jumpRate;
		this.changeForm(forms.JumpUp);
	}
	
	private void attack(){
		if (this.attackTurns > 0)
		{
			this.attackTurns --;
			this.changeForm(forms.ShakeLeft);
		}
		else
		{
			// After the last pair, restores frame 1 and returns to landing.
			this.ChangeAvatar(this.avatarNamePrefix + 1, true);
			this.landing();
		}
	}
	
	private IEnumerator cSummonLog(){
		// Spawns 1 to 3 logs 0.1 s apart. Each sits up to 100 units left or right of the boss and
		// 100 to 200 units below it.
		int numLogs = NGUITools.RandomRange(1, 3);
		for (int i=0; i<numLogs; i++)
		{
			this.log = transform.root.GetComponent<Battle>().SpawnEnemy(this.Log);
			Vector3 logPos = transform.localPosition;
			logPos.x += (100-NGUITools.RandomRange(0, 200));
			logPos.y += -NGUITools.RandomRange(100, 200);
			this.log.transform.localPosition = logPos;
			this.log.GetComponent<Boss7Log>().Raise();
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void summonTreeMonster(){
		this.changeForm(forms.SeedUp);
	}
	
	private void changeForm(forms form){
		this.StartCoroutine(this.cChangeForm(form));
	}
	
	private IEnumerator cChangeForm(forms form){
		switch (form){
		case forms.JumpUp:
			// upOrDown is 0 or 1, and only on 1 does the whole boss move, to x -200..200 and y
			// 200..350. The avatar alone always rises to y 80, and that tween's oncomplete calls
			// changeForm(LandDown).
			int upOrDown = NGUITools.RandomRange(0, 1);
			if (upOrDown == 1)
			{
				Vector3 jumpPos = new Vector3(200 - NGUITools.RandomRange(0, 400), NGUITools.RandomRange(200, 350), transform.localPosition.z);
				iTween.MoveTo(this.gameObject, iTween.Hash("time", jumpTime*2, "position", jumpPos, "islocal", true, "easetype", "easeoutquad"));
			}
			iTween.MoveTo(this.SprtAvatar.gameObject, iTween.Hash("time", jumpTime, "y", 80, "islocal", true, "easetype", "easeoutquad", "oncomplete", "changeForm", "oncompletetarget", this.gameObject, "oncompleteparams", forms.LandDown));
			yield return new WaitForSeconds(jumpTime/2);
			// Halfway through the rise the frame switches to 1.
			this.ChangeAvatar(this.avatarNamePrefix + 1, true);
			break;
		case forms.LandDown:
			this.ChangeAvatar(this.avatarNamePrefix + 3, true);
			// The descent's oncomplete calls landing, which restarts the cycle; frame 2 is set
			// after the same delay.
			iTween.MoveTo(this.SprtAvatar.gameObject, iTween.Hash("time", this.jumpTime, "y", 0, "islocal", true, "easetype", "easeoutquad", "oncomplete", "landing", "oncompletetarget", this.gameObject));
			yield return new WaitForSeconds(this.jumpTime);
			this.ChangeAvatar(this.avatarNamePrefix + 2, true);
			break;
		case forms.SeedUp:
			// Shows frame 6 for 0.3 s, then chains to SeedDown.
			this.ChangeAvatar(this.avatarNamePrefix + 6, true);
			yield return new WaitForSeconds(0.3f);
			this.changeForm(forms.SeedDown);
			break;
		case forms.SeedDown:
			this.ChangeAvatar(this.avatarNamePrefix + 7, true);
			yield return new WaitForSeconds(0.05f);
			// The flash shows 0.05 s into frame 7 and fades over 0.22 s. It is later hidden and
			// reset to alpha 1 so that the next summon starts opaque.
			NGUITools.SetActiveSelf(this.sprtFlashSeed, true);
			yield return new WaitForSeconds(0.03f);
			TweenAlpha.Begin(this.sprtFlashSeed, 0.22f, 0);
			if (this.TreeMonster != null)
			{
				this.treeMonster = NGUITools.AddChild(this.transform.parent.gameObject, this.TreeMonster);
				// The tree monster is placed below the boss by two thirds of the avatar height, at
				// a z one less.
				this.treeMonster.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - 2 * this.SprtAvatar.height/3f, this.transform.localPosition.z - 1);
				this.treeMonster.GetComponent<TreeMonster>().Raise();
			}
			yield return new WaitForSeconds(0.25f);
			NGUITools.SetActiveSelf(this.sprtFlashSeed, false);
			this.sprtFlashSeed.GetComponent<UISprite>().alpha = 1;
			this.landing();
			break;
		case forms.ShakeLeft:
			this.ChangeAvatar(this.avatarNamePrefix + 5, true);
			yield return new WaitForSeconds(0.1f);
			// Each shake fires one Attack with a first offset of -130..120 and a second of
			// 50..200. ShakeRight then calls attack, which decides whether another pair follows;
			// for example, AttackRate 3 gives three pairs, or six shots.
			this.Attack(0, 120-NGUITools.RandomRange(0, 250), NGUITools.RandomRange(50, 200), true);
			this.changeForm(forms.ShakeRight);
			break;
		case forms.ShakeRight:
			this.ChangeAvatar(this.avatarNamePrefix + 4, true);
			yield return new WaitForSeconds(0.1f);
			this.Attack(0, 120-NGUITools.RandomRange(0, 250), NGUITools.RandomRange(50, 200), true);
			this.attack();
			break;
		}
		yield return null;
	}
	private void playLanding(){
		// The clip is loaded on every landing, and nothing plays if it is not found.
		AudioClip landingSound = (AudioClip)Resources.Load("Sounds/common/landing", typeof(AudioClip));
		if (landingSound != null)
		{
			NGUITools.PlaySound(landingSound, 0.8f*Util.utilizer.soundSize);
		}
	}
}
