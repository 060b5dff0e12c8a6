/*
 * Scripted companion enemy that descends onto the field, is sealed into a sphere parented under
 * its owner's `Seal`, then returns as a wolf that repeatedly runs at the hit area and bites until
 * it is driven off or sealed again. Control passes along a chain of iTween `oncomplete` and
 * TweenAlpha `callWhenFinished` callbacks, named by string, plus coroutines: `activate` leads to
 * `appear`, then `ownerAppear`, then the sphere; `WolfTransform` leads to `wolfAppear` and
 * `onSummoned`, then the loop of `cStandStill`, `charge`, `attack`, `cBite` and `Backoff`. The
 * shared field `currentBehavior` is re-checked by every looping coroutine, so changing it is what
 * stops a run or bite loop. Wherever `Owner` is null, the chain ends in `selfDestroy`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Boss8Wolf : BaseEnemy
{
	/// <summary>
	/// Sphere and white sprites are cross-faded with TweenAlpha to stage each wolf/sphere
	/// transition; the running and attacking sprites only supply the frame-name prefixes computed
	/// in `Setup`.
	/// </summary>
	private GameObject sprtSphereForm;
	private GameObject sprtSphereWhiteForm;
	private GameObject sprtWolfWhiteForm;
	private GameObject sprtRunning;
	private GameObject sprtAttacking;
	
	private GameObject panel;
	private GameObject wolfForm;
	
	/// <summary>
	/// `Seal` is the transform the creature is parented under while sealed, and `Owner` must carry
	/// a `Boss8` component, because `AppearAt`, `Control`, `SealingSpiritWolf` and `StandStill` are
	/// called on it.
	/// </summary>
	public GameObject Seal, Owner;
	
	private AudioClip biteSound, gruntSound, hitSound, howlSound;
	
	/// <summary>
	/// All of these except `eVanish` are replaced by child lookups in `Setup`, so `eVanish` has to
	/// be assigned before `selfDestroy` runs.
	/// </summary>
	public GameObject eSphereGlow, eSphereSeal, eSphereRelease, eWolfGlow, eVanish;
	
	private string standingAvatarName, runningAvatarPrefix, attackingAvatarPrefix;
	
	private enum forms
	{
		Wolf, Sphere
	}
	
	private enum sphereBehaviors
	{
		Release, Seal
	};
	
	private enum sphereForms
	{
		Normal, White
	};
	
	private enum wolfBehaviors
	{
		Standstill, Run, Attack, Sealed
	}
	
	private enum wolfForms {
		Standstill, Charge, Backoff, Attack
	}
	
	/// <summary>
	/// Coroutines compare this value before each frame or tick, so setting it elsewhere ends the
	/// running, attacking and biting loops at their next check.
	/// </summary>
	private wolfBehaviors currentBehavior;
	
	/// <summary>
	/// Captured before any scaling, so `cWolfZoomOut` can shrink the white sphere back after
	/// `cWolfAppear` has tripled it.
	/// </summary>
	private Vector3 sphereOriginalScale;
	
	private int hitCount;
	private Vector3 initPos;
	
	/// <summary>
	/// Passed to the first `ShowShadow` call only, then cleared.
	/// </summary>
	private bool isInitial = true;
	
	/// <summary>
	/// Original parent, restored in `onSummoned` after the creature was parented under `Seal`.
	/// </summary>
	private Transform parent;
	
	/// <summary>
	/// Number of ally-weapon hits taken during an attack before the wolf backs off; with 5, the
	/// fifth hit triggers `Backoff` and resets `hitCount`.
	/// </summary>
	public int HitLimit = 5;
	
	/// <summary>
	/// Must run first, since every sprite, effect and the HP bar used later is resolved here by
	/// child name, and it ends by starting the entrance through `activate`.
	/// </summary>
	public void Setup()
	{
		parent = transform.parent;
		panel = Util.utilizer.FindChildByName( transform, "Panel" ).gameObject;
		wolfForm = Util.utilizer.FindChildByName( transform, "WolfForm" ).gameObject;
		sprtSphereForm = Util.utilizer.FindChildByName( transform, "SprtSphereForm" ).gameObject;
		sprtSphereWhiteForm = Util.utilizer.FindChildByName( transform, "SprtSphereWhiteForm" ).gameObject;
		sprtRunning = Util.utilizer.FindChildByName( transform, "SprtRunning" ).gameObject;
		sprtAttacking = Util.utilizer.FindChildByName( transform, "SprtAttacking" ).gameObject;
		sprtWolfWhiteForm = Util.utilizer.FindChildByName( transform, "SprtWolfWhiteForm" ).gameObject;
		eSphereGlow = Util.utilizer.FindChildByName( transform, "eSphereGlow" ).gameObject;
		eWolfGlow = Util.utilizer.FindChildByName( transform, "eWolfGlow" ).gameObject;
		eSphereRelease = Util.utilizer.FindChildByName( transform, "eSphereRelease" ).gameObject;
		eSphereSeal = Util.utilizer.FindChildByName( transform, "eSphereSeal" ).gameObject;
		HPBar = Util.utilizer.FindChildByName( transform, "HPBar" ).gameObject;
		// Drops the last character of the current sprite name, so a name such as "run1" yields
		// "run", and the frames become "run1" through "run5".
		runningAvatarPrefix = sprtRunning.GetComponent<UISprite>().spriteName.Substring( 0, sprtRunning.GetComponent<UISprite>().spriteName.Length - 1 );
		attackingAvatarPrefix = sprtAttacking.GetComponent<UISprite>().spriteName.Substring( 0, sprtAttacking.GetComponent<UISprite>().spriteName.Length - 1 );
		standingAvatarName = AvatarName;
		sphereOriginalScale = sprtSphereWhiteForm.transform.localScale;
		moveSpeed = baseMoveSpeed / 2f;
		activate();
	}
	
	
	private void activate()
	{
		eWolfGlow.GetComponent<ParticleSystem>().Play();
		
		// Prepends the rate and a space to the display name, so a rate of 3 turns the name into "3
		// " followed by the old name.
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		
		CurrentHP = HP;
		
		Util.utilizer.fadeInPanel(
			Util.utilizer.FindChildByName( transform, "Panel" ).gameObject,
			0.7f, 0f
			);
		
		initPos = transform.localPosition;
		
		// Starts off-screen at y = 700, then moves either to a random height from
		// `NGUITools.RandomRange(300, 350)` or, in a squad, back to the position it was placed at.
		transform.localPosition = new Vector3( 0f, 700f, 0f );
		Vector3 pos = new Vector3( 0f, (float)NGUITools.RandomRange( 300, 350 ), 0f );
		if ( InSquad )
		{
			pos = initPos;
		}
		
		// A speed-based tween, so its duration depends on distance; on arrival iTween calls
		// `appear` by name.
		iTween.MoveTo(
			gameObject,
			iTween.Hash( "speed", moveSpeed, "position", pos, "islocal", true,
				"easetype", "linear",
				"oncomplete", "appear", "oncompletetarget", gameObject
				)
			);
		
		ShowShadow( 1f, isInitial, false, 0f, 0.5f );
		
		isInitial = false;
		
		currentBehavior = wolfBehaviors.Run;
		StartCoroutine( cRunningAnimation() );
		
		// Howl is delayed half a second after the descent starts.
		Invoke( "playHowl", 0.5f );
	}
	
	/// <summary>
	/// Shows five run frames at 1/15 s each, waiting while Frozen, and skips the rest once
	/// `currentBehavior` leaves Run; after frame 5 it starts a fresh copy of itself to loop.
	/// </summary>
	private IEnumerator cRunningAnimation() 
	{
		if ( currentBehavior == wolfBehaviors.Run ) {
			ChangeAvatar(runningAvatarPrefix + 1, true);
			yield return new WaitForSeconds( 0.06666667f );
			while( Frozen )
			{
				yield return null;
			}
		}
		
		if ( currentBehavior == wolfBehaviors.Run ) {
			ChangeAvatar(runningAvatarPrefix + 2, true);
			yield return new WaitForSeconds( 0.06666667f );
			while( Frozen )
			{
				yield return null;
			}
		}
		
		if ( currentBehavior == wolfBehaviors.Run ) {
			ChangeAvatar(runningAvatarPrefix + 3, true);
			yield return new WaitForSeconds( 0.06666667f );
			while( Frozen )
			{
				yield return null;
			}
		}
		
		if ( currentBehavior == wolfBehaviors.Run ) {
			ChangeAvatar(runningAvatarPrefix + 4, true);
			yield return new WaitForSeconds( 0.06666667f );
			while( Frozen )
			{
				yield return null;
			}
		}
		
		if ( currentBehavior == wolfBehaviors.Run ) {
			ChangeAvatar(runningAvatarPrefix + 5, true);
			yield return new WaitForSeconds( 0.06666667f );
			while( Frozen )
			{
				yield return null;
			}
			StartCoroutine( cRunningAnimation() );
		}
	}
	
	/// <summary>
	/// Refills HP and begins the sphere-to-wolf transition, ending in `onSummoned`.
	/// </summary>
	public void WolfTransform()
	{
		CurrentHP = HP;
		switchToForm( forms.Wolf );
	}
	
	private void appear()
	{
		// Switching to Standstill stops the running animation at its next frame check and shows
		// the standing avatar.
		changeBehavior( wolfBehaviors.Standstill );
		
		iTween.MoveTo( 
			gameObject, 
			iTween.Hash( "time", 0.6f, "y", transform.localPosition.y - 50f, "islocal", true,
				"easetype", "easeoutquad"
				)
			);
		
		StartCoroutine( ownerAppear() );
	}
	
	/// <summary>
	/// After 1.2 s the wolf turns white and, with an owner present, shrinks into a sphere
	/// (`cWolfZoomOut(false)`, ending in `sleep`) while the owner appears 30 units to its left.
	/// </summary>
	private IEnumerator ownerAppear()
	{
		yield return new WaitForSeconds( 1.2f );
		while( Frozen )
		{
			yield return null;
		}

		HideShadow( true, 0f );
		
		NGUITools.SetActiveSelf( sprtWolfWhiteForm, true );
		TweenAlpha.Begin( sprtWolfWhiteForm, 0.3f, 1f );
		
		eWolfGlow.GetComponent<ParticleSystem>().Stop();
		
		yield return new WaitForSeconds( 0.2f );
		while( Frozen )
		{
			yield return null;
		}
		
		if ( Owner != null )
		{
			
			StartCoroutine( cWolfZoomOut( false ) );
			
			Util.utilizer.fadeOutPanel( panel, 0.24f, false, 0f );
			
			Owner.GetComponent<Boss8>().AppearAt( transform.localPosition + new Vector3( -30f, 0f, 0f ) );
			
			yield return new WaitForSeconds( 0.3f );
			while( Frozen )
			{
				yield return null;
			}
			
			// Reparented under `Seal` and centred there, with the panel faded back in 0.01 s
			// later.
			transform.parent = null;
			transform.parent = Seal.transform;
			transform.localPosition = Vector3.zero;
			
			yield return new WaitForSeconds( 0.01f );
			while( Frozen )
			{
				yield return null;
			}
			
			Util.utilizer.fadeInPanel( panel, 0.2f, 0f );
		}
		else
		{
			selfDestroy();
		}
	}
	
	/// <summary>
	/// `onSummoned` is not read; the method only un-mirrors the body when the avatar's x scale is
	/// negative before starting the stand-still pause.
	/// </summary>
	private void standStill( bool onSummoned )
	{
		if ( SprtAvatar.transform.localScale.x < 0f )
		{
			flipBody( wolfForm, false );
		}
		
		StartCoroutine( cStandStill( ) );
	}
	
	private IEnumerator cStandStill()
	{
		playGrunt();
		
		// Pauses 0.6 to 0.9 s, since integers from 6 to 9 are divided by 10.
		yield return new WaitForSeconds( ((float)NGUITools.RandomRange( 6, 9 )) / 10f );
		while( Frozen )
		{
			yield return null;
		}
		
		// prevent wolf continue to attack while battle is over
		if ( transform.root.GetComponent<Battle>() != null && CurrentHP > 0 )
		{
			// Charges again only while the battle runs; once it is over, the wolf becomes
			// unhittable, hides the HP bar and seals into a sphere. With no `Battle` at the root,
			// or no HP left, nothing follows this pause.
			if ( !transform.root.GetComponent<Battle>().Over )
			{
				CanBeHit = true;
				
				charge();
			}
			else
			{
				CanBeHit = false;
				iTween.Stop( gameObject );
				NGUITools.SetActive( HPBar, false );
				currentBehavior = wolfBehaviors.Sealed;
				switchToForm( forms.Sphere );
			}
		}
	}
	
	/// <summary>
	/// Only a standing wolf can start a run, so a charge in any other state is ignored.
	/// </summary>
	private void charge() 
	{
		if ( currentBehavior == wolfBehaviors.Standstill )
		{
			changeBehavior( wolfBehaviors.Run );
		}
	}
	
	private void attack()
	{
		// A run tween ending while the wolf is in Standstill, or with no HP left, does not start
		// an attack.
		if ( CurrentHP > 0 && currentBehavior != wolfBehaviors.Standstill )
		{
			playBite();
			
			changeBehavior( wolfBehaviors.Attack );
		}
		
	}
	
	/// <summary>
	/// Two attack frames 0.1 s apart, then the bite loop.
	/// </summary>
	private IEnumerator cAttack()
	{
		if ( currentBehavior == wolfBehaviors.Attack )
		{		
			ChangeAvatar( attackingAvatarPrefix + 1, true );
		}
		
		yield return new WaitForSeconds( 0.1f );
		while( Frozen )
		{
			yield return null;
		}
		
		if ( currentBehavior == wolfBehaviors.Attack )
		{
			ChangeAvatar( attackingAvatarPrefix + 2, true );
		}
		
		StartCoroutine( cBite() );
	}
	
	/// <summary>
	/// Checked on every bite tick: if the battle has ended, the wolf seals itself immediately
	/// instead of biting.
	/// </summary>
	private IEnumerator cBite()
	{
		// prevent wolf attack while battle is over
		if ( transform.root.GetComponent<Battle>() != null && CurrentHP > 0 && transform.root.GetComponent<Battle>().Over )
		{
			CanBeHit = false;
			NGUITools.SetActive( HPBar, false );
			iTween.Stop( gameObject );
			currentBehavior = wolfBehaviors.Sealed;
			switchToForm( forms.Sphere );
			yield break;
		}
		
		yield return new WaitForSeconds( 0.1f );
		while( Frozen )
		{
			yield return null;
		}
		
		if ( currentBehavior == wolfBehaviors.Attack )
		{
		
			flipBody( wolfForm, false );
			
			// `CanAttack` toggles each 0.1 s tick, so `causeDamage(1f)` happens on every second
			// tick, about every 0.2 s excluding frozen time.
			if ( CanAttack )
			{
				causeDamage( 1f );
				CanAttack = false;
			}
			else
			{
				CanAttack = true;
			}
		}	
		
		
		// The loop continues only while still attacking; a hit reaching `HitLimit` or a seal
		// changes the behavior and ends it.
		if ( currentBehavior == wolfBehaviors.Attack )
		{
			StartCoroutine( cBite() );
		}
		
	}
	
	/// <summary>
	/// Standstill goes through `changeWolfForm`, which also swaps the avatar; Run and Attack set
	/// the behavior directly and start their own motion.
	/// </summary>
	private void changeBehavior( wolfBehaviors behavior )
	{
		switch ( behavior )
		{
		case wolfBehaviors.Standstill:
			changeWolfForm( wolfForms.Standstill );
			break;
		case wolfBehaviors.Run:
			currentBehavior = wolfBehaviors.Run;
			
			Vector3 pos = transform.localPosition;
			// x is 200 minus a random value from 0 to 400, so a draw of 150 gives x = 50, keeping
			// the target near -200…200.
			pos.x = 200 - NGUITools.RandomRange(0, 400);
			if ( transform.root.GetComponent<Battle>() != null )
			{
				// Targets 160 units above the local y of the hit area's grandparent, or the fixed
				// y = -440 when not inside a `Battle`.
				pos.y = transform.root.GetComponent<Battle>().HitArea.transform.parent.parent.localPosition.y + 160;
			}
			else
			{
				pos.y = -440;
			}
			
			// Runs at six times `moveSpeed`; arrival calls `attack`.
			iTween.MoveTo( 
				gameObject,
				iTween.Hash( "speed", moveSpeed * 6f, "position", pos, "islocal", true,
					"easetype", "linear",
					"oncomplete", "attack", "oncompletetarget", gameObject
					)
				); 
			
			StartCoroutine( cRunningAnimation() );
			
			break;
		case wolfBehaviors.Attack:
			currentBehavior = wolfBehaviors.Attack;
			StartCoroutine( cAttack() );
			break;
		}
	}
	
	private void changeWolfForm( wolfForms form )
	{
		switch ( form )
		{
		case wolfForms.Standstill:
			if ( currentBehavior != wolfBehaviors.Standstill )
			{
				currentBehavior = wolfBehaviors.Standstill;
				ChangeAvatar( standingAvatarName, true );
			}
			break;
		
		// Backing off makes the wolf unhittable until `cStandStill` restores hitting, then jumps
		// to a random x from about -200 to 200 and y from 0 down to -200, and calls
		// `standStill(false)` on landing.
		case wolfForms.Backoff:
			CanBeHit = false;
			ChangeAvatar( standingAvatarName, true );
			
			Vector3 pos = transform.localPosition;
			pos.x = 200 - NGUITools.RandomRange(0, 400);
			pos.y = -NGUITools.RandomRange(0, 200);
			
			Jump( 
				pos, 
				iTween.Hash(
					"time", 0.5f, "delay", 0.1f,                  
					"easetype", "linear",
					"oncomplete", "standStill", "oncompleteparams", false, "oncompletetarget", gameObject
					), 
				true, 70 );
			break;
		case wolfForms.Attack:
			break;
		}
	}
	
	private void switchToForm( forms form )
	{
		switch ( form )
		{
		// The white sphere fades in over 0.2 s and then calls `wolfAppear`.
		case forms.Wolf:

			eSphereGlow.GetComponent<ParticleSystem>().Stop();
			
			NGUITools.SetActiveSelf( sprtSphereWhiteForm, true );
			TweenAlpha mta = TweenAlpha.Begin( sprtSphereWhiteForm, 0.2f, 1f );
			mta.callWhenFinished = "wolfAppear";
			mta.eventReceiver = gameObject;
			break;
		// After the sealing effect starts, the white wolf overlay fades in over 0.1 s after a 0.2
		// s delay, then calls `wolfZoomOut`.
		case forms.Sphere:
			// Sealing Spirits
			eSphereSeal.GetComponent<ParticleSystem>().Play();
			
			eWolfGlow.GetComponent<ParticleSystem>().Stop();
		
			ChangeAvatar( standingAvatarName, true );
			
			HideShadow( true, 0f );
			NGUITools.SetActiveSelf( sprtWolfWhiteForm, true );
			TweenAlpha tas = TweenAlpha.Begin( sprtWolfWhiteForm, 0.1f, 1f );
			tas.delay = 0.2f;
			tas.callWhenFinished = "wolfZoomOut";
			tas.eventReceiver = gameObject;
			break;
		}
	}
	
	private void wolfAppear()
	{
		StartCoroutine( cWolfAppear() );
		
	}
	
	/// <summary>
	/// `Owner` is read without a null check here, so this path needs an owner.
	/// </summary>
	private IEnumerator cWolfAppear()
	{
		changeWolfForm( wolfForms.Standstill );
		
		Vector3 wolfPos = transform.localPosition;
		
		// Jumps to the side away from the owner: an owner at x = 0 sends the wolf to (-200, -200),
		// one at x = -250 sends it to (200, -200).
		if ( Owner.transform.localPosition.x > -200f )
		{
			wolfPos = new Vector3( -200f, -200f, transform.localPosition.z );
		}
		else
		{
			wolfPos = new Vector3( 200f, -200f, transform.localPosition.z );
		}	
		
		Jump( 
			wolfPos, 
			iTween.Hash( "time", 1.2f ), 
			true, 70 );
		
		NGUITools.SetActiveSelf( sprtSphereForm, false );
		
		// The white sphere grows to three times its captured scale while the plain sphere is
		// hidden; `cWolfZoomOut` later restores the scale.
		iTween.ScaleTo( 
			sprtSphereWhiteForm,
			iTween.Hash( "time", 0.6f, "scale", sphereOriginalScale * 3f, "islocal", true )
			);
		
		yield return new WaitForSeconds( 0.4f );
		while( Frozen )
		{
			yield return null;
		}

		// Stopping before playing restarts the release effect even if it is still running.
		if ( eSphereRelease.GetComponent<ParticleSystem>() != null )
		{	
			eSphereRelease.GetComponent<ParticleSystem>().Stop();
			eSphereRelease.GetComponent<ParticleSystem>().Play();
		}
		
		NGUITools.SetActiveSelf( SprtAvatar.gameObject, true );
		TweenAlpha.Begin( sprtSphereWhiteForm, 0.3f, 0f );
		NGUITools.SetActiveSelf( sprtWolfWhiteForm, true );
		TweenAlpha.Begin( sprtWolfWhiteForm, 0.32f, 1f );
		
		yield return new WaitForSeconds( 0.8f );
		while( Frozen )
		{
			yield return null;
		}
		
		// After the white wolf fades out, `onSummoned` hands control to the owner and starts the
		// fight loop.
		TweenAlpha mta = TweenAlpha.Begin( sprtWolfWhiteForm, 0.2f, 0f );
		mta.callWhenFinished = "onSummoned";
		mta.eventReceiver = gameObject;
	}
	
	private void wolfZoomOut()
	{
		StartCoroutine( cWolfZoomOut( true ) );
		
	}
	
	/// <summary>
	/// Reverses `cWolfAppear`: the avatar hides and the white wolf fades out while the white sphere
	/// fades in, then the sphere shrinks back and fades over 1 s.
	/// </summary>
	private IEnumerator cWolfZoomOut( bool willJump )
	{		
		eSphereGlow.GetComponent<ParticleSystem>().Play();
		
		NGUITools.SetActiveSelf( SprtAvatar.gameObject, false );
		NGUITools.SetActiveSelf( sprtSphereWhiteForm, true );
		TweenAlpha.Begin( sprtWolfWhiteForm, 0.3f, 0f );
		TweenAlpha.Begin( sprtSphereWhiteForm, 0.32f, 1f );
		
		yield return new WaitForSeconds( 0.32f );
		while( Frozen )
		{
			yield return null;
		}
		
		iTween.ScaleTo( 
			sprtSphereWhiteForm,
			iTween.Hash( "time", 0.6f, "scale", sphereOriginalScale, "islocal", true )
			);
		
		NGUITools.SetActiveSelf( sprtSphereForm, true );
		
		TweenAlpha mta = TweenAlpha.Begin( sprtSphereWhiteForm, 1f, 0f );
		
		// With no owner the creature is destroyed; with `willJump` it waits for the fade and then
		// `sealBack` jumps it home; otherwise it goes straight to `sleep`.
		if ( Owner == null )
		{
			selfDestroy();
		}
		else if ( willJump )
		{
			mta.callWhenFinished = "sealBack";
			mta.eventReceiver = gameObject;
		}
		else // only wolf phase
		{
			sleep();
		}
	}
	
	/// <summary>
	/// Enables the collider so ally weapons can trigger hits, lets the owner resume via `Control`,
	/// restores the saved parent and full panel alpha, then starts standing still.
	/// </summary>
	private void onSummoned()
	{
		eWolfGlow.GetComponent<ParticleSystem>().Play();
		
		if ( Owner != null )
		{
			GetComponent<Collider>().enabled = true;
			
			Owner.GetComponent<Boss8>().Control();
		
			transform.parent = null;
			transform.parent = parent;
			
			panel.GetComponent<UIPanel>().alpha = 1f;
			
			standStill( true );
		}
		else
		{
			selfDestroy();
		}
	}
	
	/// <summary>
	/// Tells the owner it is sealing, reparents under `Seal` and jumps to its centre at six times
	/// `moveSpeed`, calling `sleep` on arrival.
	/// </summary>
	private void sealBack()
	{
		if ( Owner != null )
		{
			Owner.GetComponent<Boss8>().SealingSpiritWolf();
		
			transform.parent = null;
			transform.parent = Seal.transform;
			
			Jump( 
				Vector3.zero, 
				iTween.Hash( 
					"speed", moveSpeed * 6f, 
					"oncomplete", "sleep", "oncompletetarget", gameObject
					), 
				true, 70 );
		}
		else
		{
			selfDestroy();
		}
	}
	
	/// <summary>
	/// Disabling the collider stops `OnTriggerEnter` from counting hits while sealed.
	/// </summary>
	private void sleep()
	{
		eSphereSeal.GetComponent<ParticleSystem>().Stop();
		GetComponent<Collider>().enabled = false;
		
		if ( Owner != null )
		{
			Owner.GetComponent<Boss8>().StandStill();
		}
		else
		{
			selfDestroy();
		}
	}
	
	/// <summary>
	/// Stops all coroutines and tweens first, so no pending loop or callback acts on the object
	/// during its last second.
	/// </summary>
	private void selfDestroy()
	{
		Debug.Log("self destroying...");
		CanAttack = false;
		CanBeHit = false;
		
		StopAllCoroutines();
		iTween.Stop( gameObject );
		
		TweenAlpha.Begin( panel, 0.2f, 0f );
		eVanish.GetComponent<ParticleSystem>().Play();
		
		// The 1 s delay leaves time for the 0.2 s panel fade and the vanish effect before removal.
		GameObject.Destroy(gameObject, 1f);
	}
	
	/// <summary>
	/// Counts only ally-weapon hits taken while hittable and attacking, so a weapon touching a
	/// running or standing wolf is ignored.
	/// </summary>
	private void OnTriggerEnter( Collider collider )
	{
		if (
			collider.GetComponent<BaseItem>() != null &&
			collider.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon &&
			CanBeHit &&
			currentBehavior == wolfBehaviors.Attack
			)
		{
			hitCount++;
			if ( hitCount >= HitLimit )
			{	
				// Setting Standstill here ends the bite loop before `Backoff` jumps the wolf away.
				currentBehavior = wolfBehaviors.Standstill;
				changeWolfForm( wolfForms.Backoff );
				hitCount = 0;
				
				playHit();
			}
		}	
	}
	
	private void Update()
	{
		// `CanBeHit` is cleared first, so zero HP triggers the seal only once instead of on every
		// frame.
		if ( CurrentHP <= 0 && CanBeHit )
		{
			CanBeHit = false;
			iTween.Stop( gameObject );
			currentBehavior = wolfBehaviors.Sealed;
			switchToForm( forms.Sphere );
		}
	}
	
	/// <summary>
	/// The clip is loaded on first use and cached; if it cannot be loaded, no sound plays. Volume
	/// is 0.8 times the global sound size.
	/// </summary>
	private void playBite()
	{
		if ( biteSound == null )
		{
			biteSound = (AudioClip) Resources.Load( "Sounds/boss8/wolf_bite", typeof( AudioClip ) );
		}
			
		if ( biteSound != null )
		{
			NGUITools.PlaySound( biteSound, 0.8f * Util.utilizer.soundSize);
		}
		
	}
	
	private void playGrunt()
	{
		if ( gruntSound == null )
		{
			gruntSound = (AudioClip) Resources.Load( "Sounds/boss8/wolf_gruntl", typeof( AudioClip ) );
		}
			
		if ( gruntSound != null )
		{
			NGUITools.PlaySound( gruntSound, 0.8f * Util.utilizer.soundSize);
		}
	}
	
	private void playHit()
	{
		// The clip name ends in a random number from `NGUITools.RandomRange(1, 2)`, so this clip
		// is reloaded on every hit rather than cached.
		int range = NGUITools.RandomRange( 1, 2 );
		hitSound = (AudioClip) Resources.Load( "Sounds/boss8/wolf_hit" + range, typeof( AudioClip ) );
		
		if ( hitSound != null )
		{
			NGUITools.PlaySound( hitSound, 0.8f * Util.utilizer.soundSize );
		}
	}
	
	private void playHowl()
	{
		if ( howlSound == null )
		{
			howlSound = (AudioClip) Resources.Load( "Sounds/boss8/wolf_howl", typeof( AudioClip ) );
		}
		
		if ( howlSound != null )
		{
			NGUITools.PlaySound( howlSound, 0.8f * Util.utilizer.soundSize );
		}
	}
	
}
