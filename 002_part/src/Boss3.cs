/*
 * Drives a boss enemy that drops in from above the screen, lands with a quake, then loops between
 * standing, walking and attacking while summoning extra enemies on a timer. WakeUp must run first:
 * setup records the resting position, moves the boss off screen and finds the child animations and
 * effects that the coroutines switch on and off. After landing, standStill starts cStandStill,
 * which starts cMove, which either starts cAttack or walks with standStill as the move's
 * completion callback, so each path returns to standStill. Update copies whichever animation is
 * visible into the shadow and drives the two-phase disciple timer.
 */
using UnityEngine;
using System.Collections;

public class Boss3 : BaseEnemy
{
	public GameObject aniStandStill;
	public GameObject aniAppear;
	public GameObject aniAttack;
	public GameObject aniWalk;
	
	private GameObject eLandCracks;
	private GameObject eLandQuake;
	private GameObject eMetalCrash;

	private AudioClip soundGroundShock;
	private AudioClip soundSwoosh;

    /// <summary>
    /// Prefabs spawned together in each summon wave; entries with no BaseEnemy or of type MeleeStop
    /// are skipped.
    /// </summary>
    public GameObject[] Disciples;
    public float DiscipleRespawnDelay;

    /// <summary>
    /// Spawning takes two Update calls: one sets this flag once the delay has passed, and the next
    /// spawns the wave and clears it.
    /// </summary>
    private bool discipleReady = false;
    /// <summary>
    /// Starts at 0, so the first wave waits on Time.time measured from game start.
    /// </summary>
    private float discipleSpawnTime;

    private Vector3 initPos;
    
    private void WakeUp()
    {
        setup();
        StartCoroutine("appear");
    }

	private void setup()
	{
        // Stored before the move off screen so a boss in a squad can land back on its placed
        // position.
        initPos = transform.localPosition;
        transform.localPosition = new Vector3(0, 800, 1);

		// Each call prepends the rate again, so setup is meant to run once.
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		
		CurrentHP = HP;
		weaponForce.y = -20;
		angleFactor = 5f;

		aniStandStill = Util.utilizer.FindChildByName(transform, "aniStandStill").gameObject;
		aniAppear = Util.utilizer.FindChildByName(transform, "aniAppear").gameObject;
		aniAttack = Util.utilizer.FindChildByName(transform, "aniAttack").gameObject;
		aniWalk = Util.utilizer.FindChildByName(transform, "aniWalk").gameObject;
		
		eLandQuake = Util.utilizer.FindChildByName(transform, "eLandQuake").gameObject;
		
		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		
		// Prefab loaded here and instantiated fresh at each landing.
		eLandCracks = (GameObject)Resources.Load("Prefabs/Object/Effect/eLandCracks");
	}

	IEnumerator appear()
	{
		yield return new WaitForSeconds(2.4f);

		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, fadeDuration / 2, 0);
		
		// With the start height of 800 from setup, the landing target is y = 200 unless InSquad
		// swaps in initPos.
		Vector3 appearPos = new Vector3(transform.localPosition.x, transform.localPosition.y - 600, transform.localPosition.z);

        if (InSquad)
        {
            appearPos = initPos;
        }

		// The landing method runs when this 0.3 s drop finishes.
		SimpleMove(transform.localPosition,
			iTween.Hash("time", 0.3f, "position", appearPos,
			"islocal", true, "easetype", "linear",
			"oncomplete", "landing"));
		
		yield return new WaitForSeconds(0.1f);

		NGUITools.SetActive(aniAppear, true);
	}
	
	private void landing()
	{
		StartCoroutine(cLanding());
	}
	
	IEnumerator cLanding()
	{
        playGroundShock();

		if (eLandQuake.GetComponent<ParticleSystem>() != null)
		{
			eLandQuake.GetComponent<ParticleSystem>().Stop();
			eLandQuake.GetComponent<ParticleSystem>().Play();
		}
		
		// The cracks are parented beside the moving background, not to the boss, so they stay in
		// place while the boss walks off.
		GameObject landCracks = NGUITools.AddChild(Util.utilizer.MovingBackground.transform.parent.gameObject, eLandCracks);
		Vector3 landCracksPos = transform.localPosition;
		landCracksPos.z += 10;
		landCracks.transform.localPosition = landCracksPos;
		// Alpha fades to 0 over 5 s, starting 2 s after the landing.
		TweenAlpha mtal = TweenAlpha.Begin(landCracks, 5, 0);
		mtal.delay = 2;
		
		iTween.ShakePosition(
			Util.utilizer.WorldCamera.gameObject,
			iTween.Hash("ignoretimescale", false,
			"time", 1, "amount", new Vector3(0.02f, 0.01f, 0), "islocal", true));
		
		yield return new WaitForSeconds(0.2f);
        // Each pause in these coroutines waits out any freeze before going on, so freezing holds
        // the sequence where it is.
        while (Frozen)
            yield return null;
		ShowShadow(1, true, true, 0, 0.5f);
        if (shadow != null)
        {
            // Raises the shadow 40 units above where ShowShadow placed it.
            shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, shadow.transform.localPosition.y + 40, shadow.transform.localPosition.z);
        }
		NGUITools.SetActive(aniStandStill, true);

        yield return new WaitForSeconds(0.06f);
        while (Frozen)
            yield return null;
        
        // The stand animation is switched on 0.06 s before the appear animation is hidden, so no
        // frame shows neither.
        NGUITools.SetActive(aniAppear, false);

        standStill();

        yield return new WaitForSeconds(6f);

        // Runs about 6.26 s after landing, plus any time spent frozen.
        Destroy(landCracks.gameObject);
	}
	
	private void standStill()
	{
		repositionZ();

		StartCoroutine(cStandStill());
	}
	
	IEnumerator cStandStill()
	{
		if (CurrentHP > 0) { NGUITools.SetActive(aniStandStill, true); }
		
		yield return new WaitForSeconds(0.06f);
        while (Frozen)
            yield return null;

		if (CurrentHP > 0)
		{
			NGUITools.SetActive(aniWalk, false);
			NGUITools.SetActive(aniAttack, false);

			// The boss becomes hittable here, so it can't be hit during the drop and landing.
			CanBeHit = true;
			
			StartCoroutine(cMove());
		}
	}
	
	IEnumerator cMove()
	{
		// The pause shrinks as Speed grows: a roll of 10 with Speed 1 waits 1 s, with Speed 2 it
		// waits 0.5 s.
		yield return new WaitForSeconds(NGUITools.RandomRange(7, 13) / (10f * Speed));
        while (Frozen)
            yield return null;

		if (CurrentHP > 0)
		{
            // While the battle is over the loop waits here and resumes when Over turns false.
            while (transform.root.GetComponent<Battle>().Over)
            {
                yield return null;
            }

            // Rolls of 4 to 10 attack; rolls of 0 to 3 walk.
            if (NGUITools.RandomRange(0, 10) > 3)
            {

                StartCoroutine(cAttack());
            }
            else
            {
		
            
                Vector3 nextPos = transform.localPosition;
                // Picks x from -230 to 230 and y from 0 to 250 in local space.
                float randX = 230 - NGUITools.RandomRange(0, 460);
                float randY = NGUITools.RandomRange(0, 250);
                nextPos.x = randX;
                nextPos.y = randY;

                NGUITools.SetActive(aniWalk, true);

                SimpleMove(
                    transform.localPosition,
                    iTween.Hash("speed", baseMoveSpeed / 1.2f, "position", nextPos,
                    "islocal", true, "easetype", "linear",
                    "oncomplete", "standStill"));
		
                yield return new WaitForSeconds(0.06f);
                while (Frozen)
                    yield return null;

                if (CurrentHP > 0)
                {
                    if (!transform.root.GetComponent<Battle>().Over)
                    {
                        NGUITools.SetActive(aniStandStill, false);
                    }
                    else
                    {
                        // If the battle ended during the pause, the boss goes straight back to
                        // standing.
                        standStill();
                    }
                }
            }
		}
	}
	
	IEnumerator cAttack()
	{
		if (CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over)
		{
			// The animation component is replaced by a new one with the same prefix and frame
			// rate, set not to loop, so each attack plays its frames from the first one once.
			string currentAniAttackPrefix = aniAttack.GetComponent<UISpriteAnimation>().namePrefix;
			int currentAniAttackFps = aniAttack.GetComponent<UISpriteAnimation>().framesPerSecond;
			aniAttack.GetComponent<UISprite>().spriteName = currentAniAttackPrefix + "0001";
			aniAttack.GetComponent<UISprite>().MakePixelPerfect();
			Destroy(aniAttack.GetComponent<UISpriteAnimation>());
			UISpriteAnimation attackAni = aniAttack.AddComponent<UISpriteAnimation>();
			attackAni.namePrefix = currentAniAttackPrefix;
			attackAni.framesPerSecond = currentAniAttackFps;
			attackAni.loop = false;
		
			NGUITools.SetActive(aniAttack, true);
		}

		yield return new WaitForSeconds(0.06f);
        while (Frozen)
            yield return null;

		

		if (CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over)
		{
			// The stand sprite stays visible for 0.06 s beside the attack sprite, then is hidden
			// and the swoosh plays.
			NGUITools.SetActive(aniStandStill, false);

            playSwoosh();
		}

        yield return new WaitForSeconds(0.15f);
        while (Frozen)
            yield return null;

		if (CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over)
		{
			// The hit lands 0.21 s after the attack starts; all three steps are checked again in
			// case the boss died or the battle ended meanwhile.
			Attack(0, 0, -20, true);
		}
		
		yield return new WaitForSeconds(0.3f);
        while (Frozen)
            yield return null;

		// Runs even if the attack was skipped, so the loop always carries on.
		standStill();
	}

    void summonDisciples() {
        if (discipleReady)
        {
            discipleSpawnTime = Time.time;
            discipleReady = false;

            for (int i = 0; i < Disciples.Length; i++)
            {
                if (Disciples[i].GetComponent<BaseEnemy>() != null && Disciples[i].GetComponent<BaseEnemy>().enemyType != EnemyType.MeleeStop)
                {
                    GameObject created = transform.root.GetComponent<Battle>().SpawnEnemy(Disciples[i]);
                    if (created.GetComponent<NinjaEnemy1>() != null)
                    {
                        // Marks spawned NinjaEnemy1 instances as disciples; other types are left
                        // as they are.
                        created.GetComponent<NinjaEnemy1>().IsDisciple = true;
                    }
                }
            }
        }
        else if (discipleSpawnTime + DiscipleRespawnDelay + (NGUITools.RandomRange(0, 10) / 10f) <= Time.time)
        {
            discipleReady = true;
        }  
    }
	
	void Update()
	{
		// Checked in order, so when more than one animation is active the stand sprite wins over
		// walk, and walk over attack.
		if (aniStandStill.gameObject.activeSelf)
		{
			updateShadow(aniStandStill.GetComponent<UISprite>());
		}
		else if (aniWalk.gameObject.activeSelf)
		{
			updateShadow(aniWalk.GetComponent<UISprite>());
		}
		else if (aniAttack.gameObject.activeSelf)
		{
			updateShadow(aniAttack.GetComponent<UISprite>());
		}

        if (CurrentHP > 0 && transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over)
        {
            summonDisciples();   
        }
	}
	
	void updateShadow(UISprite uisprite)
	{
		if (shadow != null)
		{
			shadow.atlas = uisprite.atlas;
			shadow.spriteName = uisprite.spriteName;
			shadow.MakePixelPerfect();
			// Only x follows the animation; the shadow keeps its own y and z.
			shadow.transform.localPosition = 
				new Vector3(uisprite.transform.localPosition.x,
					shadow.transform.localPosition.y, shadow.transform.localPosition.z);
		}
	}

    void playGroundShock()
    {
        // The clip is loaded on first use and cached; if the load fails, nothing plays and the
        // next call tries again.
        if (soundGroundShock == null)
        {
            soundGroundShock = (AudioClip)Resources.Load("Sounds/boss_3_ground", typeof(AudioClip));
        }
        if (soundGroundShock != null)
        {
            NGUITools.PlaySound(soundGroundShock, Util.utilizer.soundSize);
        }
    }

    void playSwoosh()
    {
        if (soundSwoosh == null)
        {
            soundSwoosh = (AudioClip)Resources.Load("Sounds/boss_3_swoosh", typeof(AudioClip));
        }
        if (soundSwoosh != null)
        {
            NGUITools.PlaySound(soundSwoosh, Util.utilizer.soundSize);
        }
    }
	
	void OnTriggerEnter(Collider collider)
	{
		// Only ally weapons trigger the hit effect, and only while the boss is hittable.
		if (collider.gameObject.GetComponent<BaseWeapon>() != null && collider.gameObject.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon && CanBeHit && HP > 0)
		{
			transform.root.GetComponent<Battle>().EMCController.ShowAt(collider.transform.position, false);
		}
	}
}
