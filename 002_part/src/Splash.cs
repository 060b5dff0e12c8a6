/*
 * Plays the opening splash animation and loads scene 1 in the background behind a loading cover.
 * Start fades in the screen and background, hooks the shuriken tweens to impact effects, loads the
 * sounds, and schedules the ninja jump at 2 seconds and the cover at Delay seconds. The ninja
 * sequence chains through tween callbacks and Invoke: jump in, land, throw shurikens, jump out.
 * coverUp fades in the cover and Loading and starts loading with activation held back. Update lets
 * the scene activate only when loading reaches 0.9 and Loading has finished fading in.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {
	public float Delay = 6;
	public GameObject Bg;
	public GameObject Cover;
	public GameObject Loading;

	public ParticleSystem e01;
	public ParticleSystem e02;
	public TweenPosition TweenOnShuriken01;
	public TweenPosition TweenOnShuriken02;
	public TweenRotation TweenRotationOnShuriken01;
	public TweenRotation TweenRotationOnShuriken02;

	public GameObject Ninja;
	public ParticleSystem eSmoke;

	/// <summary>
	/// Set by the Loading fade-in callback; Update needs it and a loaded scene before activating.
	/// </summary>
	bool showLoadingDone = false;
	bool gameStarted = false;
	AsyncOperation async;

	AudioClip hitSound;
	AudioClip landSound;
	AudioClip jumpSound;

	void Start () {
		// Loading survives the scene change so its fade-out can finish over the new scene and send
		// OnFadeOut to it.
		DontDestroyOnLoad(Loading);

		TweenAlpha.Begin(gameObject, 0.1f, 1);
		TweenAlpha mta = TweenAlpha.Begin(Bg, 1, 1);
		mta.delay = 1;
		
		TweenOnShuriken01.callWhenFinished = "playE01";
		TweenOnShuriken01.eventReceiver = gameObject;

		TweenOnShuriken02.callWhenFinished = "playE02";
		TweenOnShuriken02.eventReceiver = gameObject;

		hitSound = (AudioClip)Resources.Load("Sounds/boss_3_hit");
		landSound = (AudioClip)Resources.Load("Sounds/common/enemy_fly");
		jumpSound = (AudioClip)Resources.Load("Sounds/common/wing");

		Invoke("coverUp", Delay);

		Invoke("ninjaJumpIn", 2);
	}

	void ninjaJumpIn () {
		TweenPosition tween = TweenPosition.Begin(Ninja, 0.2f, new Vector3(85, 85, 0));
		tween.callWhenFinished = "ninjaStanding";
		tween.eventReceiver = gameObject;

		TweenRotation tr = TweenRotation.Begin(Ninja, 0.1f, Quaternion.FromToRotation(Ninja.transform.localEulerAngles, Vector3.zero));
		tr.delay = 0.05f;
		// Sets the target to 350 degrees on z, so the ninja spins as it lands.
		tr.to = new Vector3(0, 0, 350);

		TweenScale ts = TweenScale.Begin(Ninja, 0.07f, Vector3.one);
		ts.delay = 0.01f;

		TweenColor tc = TweenColor.Begin(Ninja, 0.4f, Color.white);
		tc.delay = 0f;
	}

	void ninjaStanding () {
		eSmoke.Play();
		NGUITools.PlaySound(landSound);
		Ninja.GetComponent<UISprite>().pivot = UIWidget.Pivot.Bottom;
		// With the pivot at the bottom, the squash to 0.96 height keeps the feet in place.
		TweenScale.Begin(Ninja, 1.11f, new Vector3(1, 0.96f, 1));
		Invoke("flingShurikens", 0.8f);
		Invoke("ninjaJumpOut", 1.2f);
	}

	void flingShurikens () {
		TweenOnShuriken01.enabled = true;
		TweenOnShuriken02.enabled = true;
		TweenRotationOnShuriken01.enabled = true;
		TweenRotationOnShuriken02.enabled = true;
	}

	void ninjaJumpOut () {
		eSmoke.Play();
		NGUITools.PlaySound(jumpSound);
		TweenPosition tween = TweenPosition.Begin(Ninja, 0.1f, new Vector3(80, 600, 0));
		tween.delay = 0.01f;

		TweenColor tc = TweenColor.Begin(Ninja, 0.15f, new Color(0, 0, 0, 0));
		tc.delay = 0.05f;

		TweenScale ts = TweenScale.Begin(Ninja, 0.06f, new Vector3(0.1f, 1.8f, 1));
		ts.delay = 0f;
	}
	
	void playE01 () {
		e01.Play();
		NGUITools.PlaySound(hitSound);
	}
	
	void playE02 () {
		e02.Play();
		NGUITools.PlaySound(hitSound);
	}
	
	void coverUp () {
		TweenAlpha.Begin(Cover, 1, 1);
		TweenAlpha mta = TweenAlpha.Begin(Loading, 1, 1);
		mta.delay = 0.4f;
		mta.callWhenFinished = "onShowLoadingFinish";
		mta.eventReceiver = gameObject;
		// Waits one second, then starts the async load of scene 1 with activation disabled.
		StartCoroutine("cLoadGameScene");
	}

	void onShowLoadingFinish () {
		showLoadingDone = true;
	}

	IEnumerator cLoadGameScene () {
		yield return new WaitForSeconds(1);
		async = Application.LoadLevelAsync(1);
		async.allowSceneActivation = false;
		yield return async;
	}

	void Update () {
		// While activation is held back, Unity stops progress at 0.9, so 0.9 means loaded and
		// waiting; gameStarted makes this run once.
		if (async != null && async.progress >= 0.9f && !gameStarted && showLoadingDone) {
			gameStarted = true;
			// Loading is already at full alpha, so this tween mainly adds about a second before
			// loadScene.
			TweenAlpha mta = TweenAlpha.Begin(Loading, 0.5f, 1);
			mta.delay = 0.5f; 
			mta.callWhenFinished = "loadScene"; 
			mta.eventReceiver = gameObject;
		}
	}

	void loadScene () {
		TweenAlpha tw = TweenAlpha.Begin(Loading, 0.5f, 0);
		tw.callWhenFinished = "OnFadeOut";
		tw.eventReceiver = Loading;
		// Scene activation is allowed in the same step that Loading starts fading out.
		async.allowSceneActivation = true;
	}
}
