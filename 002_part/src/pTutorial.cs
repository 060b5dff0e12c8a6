/*
 * Runs a five-page battle tutorial popup that the player steps through with Next and Back, and
 * marks the tutorial finished when it is skipped or completed. Setup wires the buttons and, half a
 * second later, shows the first page. Every page change clears the shared tutorial objects, stops
 * this component's coroutines and invokes the page method by name through SendMessage. Each page
 * method sets localized title and body text, fades them in and starts a coroutine that animates
 * hands, shurikens, packs or enemy sprites. All page coroutines except the getting-started one
 * restart themselves, so they loop until the next page change stops them. iTween completion
 * callbacks reach the toggle and hit methods by name on this same GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class pTutorial : BasicScreen 
{
	
	//Button text fields
	public UILabel TxtTitle;
	public UILabel TxtContent;
	
	//Button gameobjects
	public GameObject BtnNext;
	public GameObject BtnBack;
	public GameObject Done;
	public GameObject Skip;
	
	//tutorial stuffs
	public GameObject TutStuffs;
	public GameObject SprtTutHand; //hand object
	public GameObject SprtTutHand2; //hand object for 2 fingers attack
	/// <summary>
	/// Left hand of the two-hand swipe demos; SprtTutHand is the right or single hand, and
	/// SprtTutHand2 throws two shurikens on its own.
	/// </summary>
	public GameObject SprtTutHand3; //hand object for 2 fingers attack
	public GameObject SprtTutShuriken; //shuriken stuffs
	/// <summary>
	/// SprtTutShuriken follows the single or right hand; SprtTutShuriken2 follows the left hand or
	/// is the second shuriken of the two-finger throw.
	/// </summary>
	public GameObject SprtTutShuriken2; //shuriken stuffs
	/// <summary>
	/// Switched on only during the drag steps of the weapon and item demos, and off again once each
	/// drag ends.
	/// </summary>
	public TrailRenderer TrlFingerTrail; //trail for finger
	public GameObject SldSkillPower; //skill power slider
	public UILabel TxtWeaponAmount; //weapon amount text label
	public GameObject CharacterBar; //character status bar
	public GameObject GettingStartedField; //gettingstarted Field
	public GameObject DescSkillPower; //skill power desc
	public GameObject DescWeaponStock; //weapon stock desc
	public UILabel TxtSkillPower; //skill power title
	public UILabel TxtSkillPowerDesc; //skill power text desc
	public UILabel TxtWeaponStock; //weapon stock title
	public UILabel TxtWeaponStockDesc; //weapon stock text desc
	public GameObject ChangeWeaponField; //change weapon field
	public GameObject SprtCharacterBar; //character status bar pic
	public GameObject HPBar; //character HP bar
	public GameObject WeaponPack; //weapon pack
	public GameObject Wep1;
	public GameObject Wep2;
	public UISprite SprtWeaponAvatar;
	public GameObject ActivateItemField; //activate item field
	public ParticleSystem eRecovery; //character recovery
	public GameObject ItemPack; //item pack
	public GameObject Item1;
	public GameObject SprtAvatar; //char avatar
	public GameObject EnemyAttackField; //enemy attacking Field
	public GameObject SprtEnemyAvatar; //enemy avatar
	public GameObject SprtEnemyWeapon; //enemy weapon
	public ParticleSystem eEnemyAppear; //enemy appear effect
	
	//Hand Position
	private Vector3 posHandLeftUp = new Vector3(-350, -290, -0.5f);
	/// <summary>
	/// Start points for the pointing hands in local space: the Up pair sits at y -290 for upward
	/// swipes, the Down pair at y 450 for downward ones, and the x values mirror left and right.
	/// </summary>
	private Vector3 posHandLeftDown = new Vector3(-400, 450, -0.5f);
	private Vector3 posHandRightUp = new Vector3(350, -290, -0.5f);
	private Vector3 posHandRightDown = new Vector3(400, 450, -0.5f);
	
	//Shuriken TwoFingersSwipe
	private Vector3 posShurikenTwoFingersSwipeUp1 = new Vector3(-3, -306, 0);
	/// <summary>
	/// Spawn points for the two-finger throw. Both Down entries are the same point, so the two
	/// shurikens start together there and separate only because their target x differs.
	/// </summary>
	private Vector3 posShurikenTwoFingersSwipeDown1 = new Vector3(-40, 380, 0);
	private Vector3 posShurikenTwoFingersSwipeUp2 = new Vector3(40, -246, 0);
	private Vector3 posShurikenTwoFingersSwipeDown2 = new Vector3(-40, 380, 0);
	
	//Curent Tuts displayed
	private int currentTutIndex = -1;
	
	/// <summary>
	/// Names of the page methods in display order. SendMessage finds them by name, and because
	/// DontRequireReceiver is passed, a misspelled or renamed entry fails silently and shows
	/// nothing.
	/// </summary>
	private string[] tuts = new string[] {"tutGettingStarted", "tutAttack", "tutChangeWeapon", "tutActivateItem", "tutEnemyAttack"};
	
	/// <summary>
	/// Entry point for the screen. The button wiring and the first page run inside the coroutine,
	/// so the first page appears after a 0.5 second delay.
	/// </summary>
	public void Setup()
	{
		StartCoroutine(cSetup());
	}
	
	void setupWidgets()
	{
	}
	
	//Routine happen in the beginning of the UI
	IEnumerator cSetup()
	{
		// Setup must run only once: handlers are added with +=, so a second call would register
		// each one again and a single Next click would then advance two pages.
		UIEventListener.Get(BtnNext).onClick += OnNextClicked;
		UIEventListener.Get(BtnBack).onClick += OnBackClicked;
		UIEventListener.Get(Skip).onClick += OnSkipped;
		UIEventListener.Get(Done).onClick += OnDone;
		yield return new WaitForSeconds(0.5f);
		// The handler ignores its argument. This call moves the index from -1 to 0 and shows
		// tutGettingStarted.
		OnNextClicked(gameObject);
	}
	
	//When next button clicked
	void OnNextClicked(GameObject go)
	{
		// currentTutIndex starts at -1, so the first call moves it to 0. This guard keeps Next
		// inert on the last page: with five names, the index stops at 4.
		if (currentTutIndex < tuts.Length - 1)
		{
			currentTutIndex++;
			
			// The previous page's looping coroutine and objects are cleared before the new page
			// method is sent, so two page animations never run at once.
			hideTutStuffs();
			
			if (currentTutIndex > 0)
			{
				NGUITools.SetActive(BtnBack, true);
			}
			else
			{
				NGUITools.SetActive(BtnBack, false);
			}
			
			// Example: from index 3, Next makes it 4, which equals tuts.Length-1, so Next and Skip
			// are hidden, Done is shown and tutEnemyAttack runs. From index 0, Next makes it 1,
			// Back becomes visible and Next stays.
			if (currentTutIndex >= tuts.Length - 1)
			{
				NGUITools.SetActive(BtnNext, false);
				NGUITools.SetActive(Skip, false);
				NGUITools.SetActive(Done, true);
			}
			else
			{
				// Only Next is set here; Skip and Done change only on the last page.
				NGUITools.SetActive(BtnNext, true);
			}
			
			//show the tut
			SendMessage(tuts[currentTutIndex], SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//When back button clicked
	void OnBackClicked(GameObject go)
	{
		// The guard keeps Back inert on the first page. Example: from index 1, Back makes it 0;
		// Next is shown because 0 < 4, Back is hidden because 0 <= 0, and tutGettingStarted runs
		// again.
		if (currentTutIndex > 0)
		{
			currentTutIndex--;
			
			hideTutStuffs();
			
			if (currentTutIndex < tuts.Length - 1)
			{
				NGUITools.SetActive(BtnNext, true);
			}
			else
			{
				NGUITools.SetActive(BtnNext, false);
			}
			
			// There is no else branch, so above index 0 Back keeps its current state, which is
			// visible because it was just clicked.
			if (currentTutIndex <= 0)
			{
				NGUITools.SetActive(BtnBack, false);
			}
			
			//show the tut
			SendMessage(tuts[currentTutIndex], SendMessageOptions.DontRequireReceiver);
		}
	}

	//When click skip button
	void OnSkipped(GameObject go)
	{
		// CanClick comes from BasicScreen. Clearing it here lets only the first of Skip or Done
		// act, so repeated taps do not save or close twice.
		if (CanClick)
		{
			CanClick = false;
			// Skip and Done take the same steps, so skipping counts the same as completing: the
			// flag is set before the tutorials are saved.
			Util.utilizer.playerData.TutBattleDone = true;
			Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
			// The popup is closed through the UIPopUp component on this same GameObject, passing
			// the clicked button along.
			GetComponent<UIPopUp>().OnClose(go);
		}
	}
	
	//When click done button
	void OnDone(GameObject go)
	{
		// Same steps as OnSkipped; Done only becomes visible on the last page.
		if (CanClick)
		{
			CanClick = false;
			Util.utilizer.playerData.TutBattleDone = true;
			Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
			GetComponent<UIPopUp>().OnClose(go);
		}
	}
	
	//Hide all tut stuffs
	void hideTutStuffs()
	{
		// Stops every coroutine started by this component, which ends the looping page animation.
		// iTween and TweenAlpha tweens run on their target objects and are not stopped here; the
		// page coroutines call iTween.Stop themselves on the objects they animate.
		StopAllCoroutines();
		
		// Only the direct children of TutStuffs are deactivated with SetActiveSelf; their own
		// children keep their active flags and are hidden along with them.
		foreach(Transform item in TutStuffs.transform)
		{
			NGUITools.SetActiveSelf(item.gameObject, false);
		}
		// Text alpha goes to 0 so that each page method fades its new text in from invisible.
		TxtTitle.alpha = 0.0f;
		TxtContent.alpha = 0.0f;
	}
	
	//tutGettingStarted
	void tutGettingStarted()
	{
		// Every page method follows this pattern: localized title and body keys, a 0.2 second fade
		// to full alpha, then the page's animation coroutine.
		TxtTitle.text = LanguageManager.Instance.GetTextValue("tutorial.title.battle_start");
		TxtContent.text = LanguageManager.Instance.GetTextValue("tutorial.content.battle_start");
		TweenAlpha.Begin(TxtTitle.gameObject, 0.2f, 1.0f);
		TweenAlpha.Begin(TxtContent.gameObject, 0.2f, 1.0f);
		
		StartCoroutine(cAniStart());
	}
	
	//Animation for getting started
	IEnumerator cAniStart()
	{
		// Plays once per visit and does not restart itself. The field objects appear 0.5 seconds
		// after the text starts its 0.2 second fade.
		yield return new WaitForSeconds(0.5f);
		
		//Make sure tut stuffs that need removed are removed
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		// Resets what other pages change (the trail, weapon count 25, full HP), so this page looks
		// the same whichever page the player came from.
		NGUITools.SetActiveSelf(ChangeWeaponField, true);
		NGUITools.SetActiveSelf(CharacterBar, true);
		
		TxtWeaponAmount.text = "25";
		if (HPBar.GetComponent<UISlider>() != null) HPBar.GetComponent<UISlider>().value = 1.0f;
		
		//Make sure animations that need stopped harus distop
		iTween.Stop(SprtTutHand);
		// iTween.Stop halts tweens that an earlier page started on these objects;
		// StopAllCoroutines does not reach them.
		iTween.Stop(SprtTutHand2);
		iTween.Stop(CharacterBar);
		iTween.Stop(WeaponPack);
		
		yield return new WaitForSeconds(0.3f);
		
		// World positions are copied, so the description callouts sit on the skill power slider
		// and the weapon amount label wherever the layout has placed them.
		DescSkillPower.transform.position = SldSkillPower.transform.position;
		DescWeaponStock.transform.position = TxtWeaponAmount.transform.position;
		
		//This line below must be executed the last
		NGUITools.SetActiveSelf(GettingStartedField, true);
	}
	
	
	//tutAttack
	void tutAttack()
	{
		TxtTitle.text = LanguageManager.Instance.GetTextValue("tutorial.title.attack");
		TxtContent.text = LanguageManager.Instance.GetTextValue("tutorial.content.attack");
		TweenAlpha.Begin(TxtTitle.gameObject, 0.2f, 1.0f);
		TweenAlpha.Begin(TxtContent.gameObject, 0.2f, 1.0f);
		
		// cAniAttack restarts itself at its end, so this single call keeps the attack demo looping
		// until hideTutStuffs runs.
		StartCoroutine(cAniAttack());
	}
	
	//Animation for Attack
	IEnumerator cAniAttack()
	{
		//Make sure tut stuffs that need removed are removed
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		// The BottomRight pivot makes Hand2's localPosition refer to its bottom-right corner, and
		// MakePixelPerfect sizes it to its sprite.
		SprtTutHand2.GetComponent<UISprite>().pivot = UIWidget.Pivot.BottomRight;
		SprtTutHand2.GetComponent<UISprite>().MakePixelPerfect();
		TxtWeaponAmount.text = "25";
		
		// Waits one frame before the 0.5 second pause.
		yield return null;
		
		yield return new WaitForSeconds(0.5f);
		//Hide the shit
		SprtTutHand.GetComponent<UISprite>().alpha = 0.0f;
		// All hands and shurikens restart invisible on each loop, so every fade below starts from
		// 0.
		SprtTutHand2.GetComponent<UISprite>().alpha = 0.0f;
		SprtTutHand3.GetComponent<UISprite>().alpha = 0.0f;
		SprtTutShuriken.GetComponent<UISprite>().alpha = 0.0f;
		SprtTutShuriken2.GetComponent<UISprite>().alpha = 0.0f;
		
		//Make sure animations that need stopped harus distop
		iTween.Stop(SprtTutHand);
		iTween.Stop(SprtTutHand2);
		iTween.Stop(SprtTutHand3);
		iTween.Stop(SprtTutShuriken);
		iTween.Stop(SprtTutShuriken2);
			
		
		// The hand is activated before its pivot and size are set, and the one-frame yield that
		// follows runs MakePixelPerfect a frame later.
		NGUITools.SetActiveSelf(SprtTutHand, true);
		SprtTutHand.GetComponent<UISprite>().pivot = UIWidget.Pivot.BottomRight;
		
		yield return null;
		SprtTutHand.GetComponent<UISprite>().MakePixelPerfect();
		// First demo, a single-finger upward swipe: the right hand starts upright at
		// posHandRightUp (350, -290).
		SprtTutHand.transform.localPosition = posHandRightUp;
		SprtTutHand.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		SprtTutHand3.transform.localPosition = posHandLeftUp;
		SprtTutHand3.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		// Hand2 is placed now but stays inactive until its own demo after the single swipe.
		SprtTutHand2.transform.localPosition = new Vector3(230, -488, 0);
		SprtTutHand2.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		SprtTutShuriken.transform.localPosition = posShurikenTwoFingersSwipeUp1;
		SprtTutShuriken2.transform.localPosition = posShurikenTwoFingersSwipeUp2;
		
		// Every swipe follows this timeline: the hand fades in over 0.1 s while moving 100 up and
		// 5 across in 0.2 s. At 0.1 s the shuriken appears and flies for 1 s. The hand fades at
		// 0.5 s, the shuriken at 1.1 s, and the next swipe starts at 1.3 s.
		TweenAlpha.Begin(SprtTutHand, 0.1f, 1.0f);
		// The target is computed from the position at call time, so from (350, -290) the hand
		// moves to (355, -190) in local space while turning to -30 degrees in world space.
		iTween.MoveTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand.transform.localPosition.x + 5f,
												"y", SprtTutHand.transform.localPosition.y + 100f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"z", -30,
												"space", Space.World,
												"time", 0.2f));
		
		yield return new WaitForSeconds(0.1f);
		// The shuriken is placed from the hand's mid-move position: one width left and one height
		// up from the bottom-right pivot, shifted by +30 and -10. Example: with the hand about
		// halfway at (352.5, -240) and a 200 by 300 sprite, x = 352.5 - 200 + 30 = 182.5 and y =
		// -240 + 300 - 10 = 50.
		SprtTutShuriken.transform.localPosition = new Vector3(SprtTutHand.transform.localPosition.x - (SprtTutHand.GetComponent<UISprite>().width) + 30, SprtTutHand.transform.localPosition.y + (SprtTutHand.GetComponent<UISprite>().height) - 10, 0);
		NGUITools.SetActive(SprtTutShuriken, true);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 1.0f);
		// Only y is given, so the shuriken keeps its x and flies straight to local y 600 over 1 s.
		iTween.MoveTo(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"time", 1f,
												"y", 600,
												"islocal", true));
		// iTween's RotateBy counts in full turns, so z 3 spins the shuriken three times during its
		// one second flight.
		iTween.RotateBy(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		yield return new WaitForSeconds(0.4f);
		TweenAlpha.Begin(SprtTutHand, 0.1f, 0.0f);
		
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 0.0f);
		
		yield return new WaitForSeconds(0.2f);
		// Second demo: the two-finger hand throws both shurikens at once, from the fixed
		// two-finger spawn points rather than from the hand's position.
		NGUITools.SetActiveSelf(SprtTutHand2, true);
		TweenAlpha.Begin(SprtTutHand2, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutHand2, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand2.transform.localPosition.x + 5f,
												"y", SprtTutHand2.transform.localPosition.y + 100f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand2, iTween.Hash("easetype", "linear",
												"z", -30,
												"space", Space.World,
												"time", 0.2f));
		yield return new WaitForSeconds(0.1f);
		SprtTutShuriken.transform.localPosition = posShurikenTwoFingersSwipeUp1;
		SprtTutShuriken2.transform.localPosition = posShurikenTwoFingersSwipeUp2;
		NGUITools.SetActive(SprtTutShuriken, true);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"time", 1f,
												"y", 600,
												"islocal", true));
		iTween.RotateBy(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		NGUITools.SetActive(SprtTutShuriken2, true);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 1.0f);
		// The second shuriken gets both x 200 and y 500, so it flies off at an angle while the
		// first rises straight up.
		iTween.MoveTo(SprtTutShuriken2, iTween.Hash("easetype", "linear",
												"time", 1f,
												"y", 500,
												"x", 200,
												"islocal", true));
		iTween.RotateBy(SprtTutShuriken2, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		yield return new WaitForSeconds(0.4f);
		TweenAlpha.Begin(SprtTutHand2, 0.1f, 0.0f);
		
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 0.0f);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 0.0f);
			
		yield return new WaitForSeconds(0.2f);
		// Third demo: two hands mirror each other. The right hand is reset to posHandRightUp and
		// upright, since the first demo left it moved and turned; it then moves +5 and turns to
		// -30, while the left moves -5 and turns to +30.
		NGUITools.SetActiveSelf(SprtTutHand3, true);
		SprtTutHand.transform.localPosition = posHandRightUp;
		SprtTutHand.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		SprtTutHand3.transform.localPosition = posHandLeftUp;
		SprtTutHand3.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		TweenAlpha.Begin(SprtTutHand, 0.1f, 1.0f);
		TweenAlpha.Begin(SprtTutHand3, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand.transform.localPosition.x + 5f,
												"y", SprtTutHand.transform.localPosition.y + 100f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"z", -30,
												"space", Space.World,
												"time", 0.2f));
		iTween.MoveTo(SprtTutHand3, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand3.transform.localPosition.x - 5f,
												"y", SprtTutHand3.transform.localPosition.y + 100f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand3, iTween.Hash("easetype", "linear",
												"z", 30,
												"space", Space.World,
												"time", 0.2f));
		
		yield return new WaitForSeconds(0.1f);
		SprtTutShuriken.transform.localPosition = new Vector3(SprtTutHand.transform.localPosition.x - (SprtTutHand.GetComponent<UISprite>().width) + 30, SprtTutHand.transform.localPosition.y + (SprtTutHand.GetComponent<UISprite>().height) - 10, 0);
		// The left hand's shuriken mirrors the right one: it is placed at +width -30 from the left
		// hand instead of -width +30.
		SprtTutShuriken2.transform.localPosition = new Vector3(SprtTutHand3.transform.localPosition.x + (SprtTutHand3.GetComponent<UISprite>().width) - 30, SprtTutHand3.transform.localPosition.y + (SprtTutHand3.GetComponent<UISprite>().height) - 10, 0);
		NGUITools.SetActive(SprtTutShuriken, true);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 1.0f);
		// The x targets are read right after placement, so the right hand's shuriken drifts 100
		// further right and the left one 100 left as both rise to 600.
		iTween.MoveTo(SprtTutShuriken, iTween.Hash("easetype", "linear",
													"time", 1f,
													"y", 600,
													"x", SprtTutShuriken.transform.localPosition.x + 100,
													"islocal", true));
		iTween.RotateBy(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		
		NGUITools.SetActive(SprtTutShuriken2, true);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken2, iTween.Hash("easetype", "linear",
													"time", 1f,
													"y", 600,
													"x", SprtTutShuriken2.transform.localPosition.x - 100,
													"islocal", true));
		iTween.RotateBy(SprtTutShuriken2, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		yield return new WaitForSeconds(0.4f);
		TweenAlpha.Begin(SprtTutHand3, 0.1f, 0.0f);
		TweenAlpha.Begin(SprtTutHand, 0.1f, 0.0f);
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 0.0f);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 0.0f);
		
		// The downward half starts with no pause, while the shurikens are still fading. The hands
		// begin high at y 450, turned to 60 degrees, then move 100 down and turn to 90.
		SprtTutHand.transform.localPosition = posHandRightDown;
		SprtTutHand.transform.localEulerAngles = new Vector3(0, 0, 60);
		
		SprtTutHand3.transform.localPosition = posHandLeftDown;
		SprtTutHand3.transform.localEulerAngles = new Vector3(0, 0, 60);
		
		// Hand2 takes the mirrored spot (230, 488) but stays inactive until its downward demo.
		SprtTutHand2.transform.localPosition = new Vector3(230, 488, 0);
		SprtTutHand2.transform.localEulerAngles = new Vector3(0, 0, 60);
		
		TweenAlpha.Begin(SprtTutHand, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand.transform.localPosition.x + 5f,
												"y", SprtTutHand.transform.localPosition.y - 100f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"z", 90,
												"space", Space.World,
												"time", 0.2f));
		
		yield return new WaitForSeconds(0.1f);
		// Same placement rule as the upward throw, except 210 instead of 10 is subtracted from y,
		// so the shuriken starts 200 lower relative to the hand.
		SprtTutShuriken.transform.localPosition = new Vector3(SprtTutHand.transform.localPosition.x - (SprtTutHand.GetComponent<UISprite>().width) + 30, SprtTutHand.transform.localPosition.y + (SprtTutHand.GetComponent<UISprite>().height) - 210, 0);
		NGUITools.SetActive(SprtTutShuriken, true);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"time", 1f,
												"y", -600,
												"islocal", true));
		iTween.RotateBy(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		yield return new WaitForSeconds(0.4f);
		TweenAlpha.Begin(SprtTutHand, 0.1f, 0.0f);
		
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 0.0f);
		
		yield return new WaitForSeconds(0.2f);
		NGUITools.SetActiveSelf(SprtTutHand2, true);
		TweenAlpha.Begin(SprtTutHand2, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutHand2, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand2.transform.localPosition.x + 5f,
												"y", SprtTutHand2.transform.localPosition.y - 100f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand2, iTween.Hash("easetype", "linear",
												"z", 90,
												"space", Space.World,
												"time", 0.2f));
		yield return new WaitForSeconds(0.1f);
		// Both downward two-finger spawns are (-40, 380). The second shuriken separates by flying
		// to x 200, while the first keeps x -40.
		SprtTutShuriken.transform.localPosition = posShurikenTwoFingersSwipeDown1;
		SprtTutShuriken2.transform.localPosition = posShurikenTwoFingersSwipeDown2;
		NGUITools.SetActive(SprtTutShuriken, true);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"time", 1f,
												"y", -600,
												"islocal", true));
		iTween.RotateBy(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		NGUITools.SetActive(SprtTutShuriken2, true);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken2, iTween.Hash("easetype", "linear",
												"time", 1f,
												"y", -500,
												"x", 200,
												"islocal", true));
		iTween.RotateBy(SprtTutShuriken2, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		yield return new WaitForSeconds(0.4f);
		TweenAlpha.Begin(SprtTutHand2, 0.1f, 0.0f);
		
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 0.0f);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 0.0f);
			
		yield return new WaitForSeconds(0.2f);
		// In the downward two-hand demo the rotations start at 0 instead of 60, and the hands move
		// 50 down while turning to +90 and -90.
		NGUITools.SetActiveSelf(SprtTutHand3, true);
		SprtTutHand.transform.localPosition = posHandRightDown;
		SprtTutHand.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		SprtTutHand3.transform.localPosition = posHandLeftDown;
		SprtTutHand3.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		TweenAlpha.Begin(SprtTutHand, 0.1f, 1.0f);
		TweenAlpha.Begin(SprtTutHand3, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand.transform.localPosition.x + 5f,
												"y", SprtTutHand.transform.localPosition.y - 50f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand, iTween.Hash("easetype", "linear",
												"z", 90,
												"space", Space.World,
												"time", 0.2f));
		iTween.MoveTo(SprtTutHand3, iTween.Hash("easetype", "linear",
												"time", 0.2f,
												"x", SprtTutHand3.transform.localPosition.x - 5f,
												"y", SprtTutHand3.transform.localPosition.y - 50f,
												"islocal", true));
		iTween.RotateTo(SprtTutHand3, iTween.Hash("easetype", "linear",
												"z", -90,
												"space", Space.World,
												"time", 0.2f));
		
		yield return new WaitForSeconds(0.1f);
		// The offsets here are 30 outward on each side (-width -30 and +width +30) and 210 down,
		// so each shuriken starts further out than in the upward two-hand demo.
		SprtTutShuriken.transform.localPosition = new Vector3(SprtTutHand.transform.localPosition.x - (SprtTutHand.GetComponent<UISprite>().width) - 30, SprtTutHand.transform.localPosition.y + (SprtTutHand.GetComponent<UISprite>().height) - 210, 0);
		SprtTutShuriken2.transform.localPosition = new Vector3(SprtTutHand3.transform.localPosition.x + (SprtTutHand3.GetComponent<UISprite>().width) + 30, SprtTutHand3.transform.localPosition.y + (SprtTutHand3.GetComponent<UISprite>().height) - 210, 0);
		NGUITools.SetActive(SprtTutShuriken, true);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken, iTween.Hash("easetype", "linear",
													"time", 1f,
													"y", -600,
													"x", SprtTutShuriken.transform.localPosition.x + 100,
													"islocal", true));
		iTween.RotateBy(SprtTutShuriken, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		
		NGUITools.SetActive(SprtTutShuriken2, true);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 1.0f);
		iTween.MoveTo(SprtTutShuriken2, iTween.Hash("easetype", "linear",
													"time", 1f,
													"y", -600,
													"x", SprtTutShuriken2.transform.localPosition.x - 100,
													"islocal", true));
		iTween.RotateBy(SprtTutShuriken2, iTween.Hash("easetype", "linear",
												"z", 3,
												"space", Space.World,
												"time", 1f));
		yield return new WaitForSeconds(0.4f);
		TweenAlpha.Begin(SprtTutHand3, 0.1f, 0.0f);
		TweenAlpha.Begin(SprtTutHand, 0.1f, 0.0f);
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(SprtTutShuriken, 0.1f, 0.0f);
		TweenAlpha.Begin(SprtTutShuriken2, 0.1f, 0.0f);
		
		// Starting a fresh copy replays the whole sequence, and the current coroutine then ends,
		// so only one copy runs until StopAllCoroutines clears it.
		StartCoroutine(cAniAttack());
	}

	//tutChangeWeapon
	void tutChangeWeapon()
	{
		TxtTitle.text = LanguageManager.Instance.GetTextValue("tutorial.title.change_wep");
		TxtContent.text = LanguageManager.Instance.GetTextValue("tutorial.content.change_wep");
		TweenAlpha.Begin(TxtTitle.gameObject, 0.2f, 1.0f);
		TweenAlpha.Begin(TxtContent.gameObject, 0.2f, 1.0f);
		
		StartCoroutine(cChangeWeapon());
	}
	
	IEnumerator cChangeWeapon()
	{
		// Demonstrates a weapon switch: the hand taps the current weapon avatar, the pack opens,
		// the hand drags to the second weapon, and the avatar and count change. It then waits and
		// repeats.
		yield return new WaitForSeconds(0.5f);
		
		//Make sure tut stuffs that need removed are removed
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		NGUITools.SetActiveSelf(ChangeWeaponField, true);
		NGUITools.SetActiveSelf(CharacterBar, true);
		
		TxtWeaponAmount.text = "25";
		if (HPBar.GetComponent<UISlider>() != null) HPBar.GetComponent<UISlider>().value = 1.0f;
		
		//Make sure animations that need stopped harus distop
		iTween.Stop(SprtTutHand);
		iTween.Stop(SprtTutHand2);
		iTween.Stop(CharacterBar);
		iTween.Stop(WeaponPack);
		
		// ItemPack is shrunk to 0.01 and the weapon entries are deactivated, so both packs start
		// closed; the entries return only when the pack finishes opening.
		ItemPack.transform.localScale = new Vector3(0.01f, 0.01f, 1);
		hideWeaponPack();
		
		SprtTutHand.GetComponent<UISprite>().alpha = 0.0f;
		SprtTutHand.GetComponent<UISprite>().pivot = UIWidget.Pivot.BottomRight;
		SprtTutHand.GetComponent<UISprite>().MakePixelPerfect();
		// z -1 puts the hand in front at (520, -250). Setting the avatar back to shuriken_1 and
		// the count to 25 undoes the previous loop's "off" step.
		SprtTutHand.transform.localPosition = new Vector3(520, -250, -1);
		SprtWeaponAvatar.spriteName = "shuriken_1";
		SprtWeaponAvatar.MakePixelPerfect();
		
		yield return null;
		
		// After one frame the hand is activated, tilted 45 degrees and switched to a TopLeft
		// pivot, so from here its position refers to its top-left corner.
		NGUITools.SetActiveSelf(SprtTutHand, true);
		
		SprtTutHand.transform.localEulerAngles = new Vector3(0, 0, 45);
		SprtTutHand.GetComponent<UISprite>().pivot = UIWidget.Pivot.TopLeft;
		SprtTutHand.GetComponent<UISprite>().MakePixelPerfect();
		TweenAlpha.Begin(SprtTutHand, 0.4f, 1.0f);
		// After this pause the hand moves to the weapon avatar's world position in 0.6 s. No
		// islocal is given, so iTween reads x and y as world coordinates, and on arrival it sends
		// toggleWeaponPack("on") to this object.
		yield return new WaitForSeconds(0.2f);
		
		//This is where it comes
		iTween.MoveTo(SprtTutHand, iTween.Hash("time", 0.6f,
												"x", SprtWeaponAvatar.transform.position.x,
												"y", SprtWeaponAvatar.transform.position.y,
												"easetype", "linear",
												"oncomplete", "toggleWeaponPack",
												"oncompleteparams", "on",
												"oncompletetarget", gameObject));
		// 1.1 s after the move starts is 0.5 s after arrival, enough for the 0.2 s pack opening
		// and the entries to appear before the drag.
		yield return new WaitForSeconds(1.1f);
		
		
		// The trail is on only for the drag to Wep2, so only that motion leaves a trail.
		NGUITools.SetActive(TrlFingerTrail.gameObject, true);
		
		// No easetype is set, so this drag uses iTween's default easing instead of linear. On
		// arrival, toggleWeaponPack("off") performs the switch.
		iTween.MoveTo(SprtTutHand, iTween.Hash("time", 0.4f,
												"x", Wep2.transform.position.x,
												"y", Wep2.transform.position.y,
												"oncomplete", "toggleWeaponPack",
												"oncompleteparams", "off",
												"oncompletetarget", gameObject));
		// 0.9 s covers the 0.4 s drag plus the 0.2 s pack closing; then the hand fades and the
		// trail is switched off.
		yield return new WaitForSeconds(0.9f);
		TweenAlpha.Begin(SprtTutHand, 0.1f, 0);
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		
		yield return new WaitForSeconds(0.5f);
		
		// The loop restarts after 0.5 s, and the reset at the top restores the avatar sprite and
		// count 25 that the "off" step replaced with Wep2's sprite and 40.
		StartCoroutine(cChangeWeapon());
	}
	
	/// <summary>
	/// Receives the string passed by iTween as oncompleteparams; any value other than "on" or "off"
	/// does nothing.
	/// </summary>
	void toggleWeaponPack(string method)
	{
		switch(method)
		{
		// Opening: the pack is activated and scaled to full size over 0.2 s, and only when that
		// finishes does showWeaponPack activate the two entries.
		case "on":
			NGUITools.SetActive(WeaponPack, true);
			iTween.ScaleTo(WeaponPack, iTween.Hash("scale", new Vector3(1, 1, 1),
													"time", 0.2f,
													"easetype", "linear",
													"oncomplete", "showWeaponPack",
													"oncompletetarget", gameObject));
			
			// The fade on the pack's first child starts 0.02 s late and lasts 0.1 s. GetChild(0)
			// requires the pack to have at least one child, or Unity throws.
			TweenAlpha alphaEffect = TweenAlpha.Begin(WeaponPack.transform.GetChild(0).gameObject, 0.1f, 1);
			alphaEffect.delay = 0.02f;
			
			break;
		case "off":
			// The avatar takes the sprite name of the Background child found under Wep2, so it
			// shows whatever art Wep2 displays.
			SprtWeaponAvatar.spriteName = Util.utilizer.FindChildByName(Wep2.transform, "Background").GetComponent<UISprite>().spriteName;
			SprtWeaponAvatar.MakePixelPerfect();
			TxtWeaponAmount.text = "40";
			
			hideWeaponPack();
			
			// The entries are hidden at once; the pack then shrinks to 0.01 instead of being
			// deactivated, and hideItemPack is called when the shrink completes.
			iTween.ScaleTo(WeaponPack, iTween.Hash("scale", new Vector3(0.01f, 0.01f, 1),
													"time", 0.2f,
													"easetype", "linear",
													"oncomplete", "hideItemPack",
													"oncompletetarget", gameObject));
			
			TweenAlpha alphaEffect2 = TweenAlpha.Begin(WeaponPack.transform.GetChild(0).gameObject, 0.1f, 0f);
			alphaEffect2.delay = 0.02f;
			
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Used as iTween completion targets; the two weapon entries always toggle together.
	/// </summary>
	void showWeaponPack()
	{
		NGUITools.SetActive(Wep1, true);
		NGUITools.SetActive(Wep2, true);
	}
	
	void hideWeaponPack()
	{
		NGUITools.SetActive(Wep1, false);
		NGUITools.SetActive(Wep2, false);
	}
	
	//tutActivateItem
	void tutActivateItem()
	{
		TxtTitle.text = LanguageManager.Instance.GetTextValue("tutorial.title.activate_item");
		TxtContent.text = LanguageManager.Instance.GetTextValue("tutorial.content.activate_item");
		TweenAlpha.Begin(TxtTitle.gameObject, 0.2f, 1.0f);
		TweenAlpha.Begin(TxtContent.gameObject, 0.2f, 1.0f);
		
		StartCoroutine(cActivateItem());
	}
	
	/// <summary>
	/// Same shape as the change-weapon loop, using the item pack: the hand taps the character
	/// avatar, the item pack opens, and the hand drags to Item1. Then HP rises, the recovery effect
	/// plays, and the loop repeats after 1 s.
	/// </summary>
	IEnumerator cActivateItem()
	{
		yield return new WaitForSeconds(0.5f);
		
		//Make sure tut stuffs that need removed are removed
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		NGUITools.SetActiveSelf(ActivateItemField, true);
		NGUITools.SetActiveSelf(CharacterBar, true);
		
		TxtWeaponAmount.text = "25";
		// HP starts at 0.2 on every loop, so the jump to 0.8 in the "off" step shows each time.
		if (HPBar.GetComponent<UISlider>() != null) HPBar.GetComponent<UISlider>().value = 0.2f;
		
		//Make sure animations that need stopped harus distop
		iTween.Stop(SprtTutHand);
		iTween.Stop(CharacterBar);
		iTween.Stop(ItemPack);
		
		// The weapon pack is shrunk and its entries hidden, so only the item pack opens during
		// this page.
		WeaponPack.transform.localScale = new Vector3(0.01f, 0.01f, 1);
		hideWeaponPack();
		
		SprtTutHand.GetComponent<UISprite>().alpha = 0.0f;
		SprtTutHand.GetComponent<UISprite>().pivot = UIWidget.Pivot.BottomRight;
		SprtTutHand.GetComponent<UISprite>().MakePixelPerfect();
		// The hand starts at (0, -250) instead of the change-weapon page's (520, -250).
		SprtTutHand.transform.localPosition = new Vector3(0, -250, -1);
		SprtWeaponAvatar.spriteName = "shuriken_1";
		SprtWeaponAvatar.MakePixelPerfect();
		
		yield return null;
		
		NGUITools.SetActiveSelf(SprtTutHand, true);
		
		SprtTutHand.transform.localEulerAngles = new Vector3(0, 0, 45);
		SprtTutHand.GetComponent<UISprite>().pivot = UIWidget.Pivot.TopLeft;
		SprtTutHand.GetComponent<UISprite>().MakePixelPerfect();
		TweenAlpha.Begin(SprtTutHand, 0.4f, 1.0f);
		yield return new WaitForSeconds(0.2f);
		
		//This is where it comes
		iTween.MoveTo(SprtTutHand, iTween.Hash("time", 0.6f,
												"x", SprtAvatar.transform.position.x,
												"y", SprtAvatar.transform.position.y,
												"easetype", "linear",
												"oncomplete", "toggleItemPack",
												"oncompleteparams", "on",
												"oncompletetarget", gameObject));
		// By now the 0.6 s move to the avatar and the 0.2 s pack opening have finished, so the
		// trail comes on for the drag to Item1.
		yield return new WaitForSeconds(1.1f);
		
		
		NGUITools.SetActive(TrlFingerTrail.gameObject, true);
		
		// The target is Item1's world position and no easetype is given; arrival calls
		// toggleItemPack("off").
		iTween.MoveTo(SprtTutHand, iTween.Hash("time", 0.4f,
												"x", Item1.transform.position.x,
												"y", Item1.transform.position.y,
												"oncomplete", "toggleItemPack",
												"oncompleteparams", "off",
												"oncompletetarget", gameObject));
		yield return new WaitForSeconds(0.9f);
		TweenAlpha.Begin(SprtTutHand, 0.1f, 0);
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(cActivateItem());
	}
	
	/// <summary>
	/// Item-pack counterpart of toggleWeaponPack, also driven by iTween's oncompleteparams; other
	/// strings fall to the empty default.
	/// </summary>
	void toggleItemPack(string method)
	{
		switch(method)
		{
		case "on":
			// The "on" branch scales ItemPack to full size in 0.2 s, and showItemPack then
			// activates Item1.
			NGUITools.SetActive(WeaponPack, true);
			iTween.ScaleTo(ItemPack, iTween.Hash("scale", new Vector3(1, 1, 1),
													"time", 0.2f,
													"easetype", "linear",
													"oncomplete", "showItemPack",
                                                    "oncompletetarget", gameObject));
			
			TweenAlpha tweenEffect = TweenAlpha.Begin(ItemPack.transform.GetChild(0).gameObject, 0.1f, 1);
			tweenEffect.delay = 0.02f;
			
			break;
		case "off":
			// Item1 is hidden before the shrink starts, and hideItemPack runs again when the
			// shrink completes.
			hideItemPack();
			
			// HP goes from 0.2 to 0.8 together with the recovery particles.
			if (HPBar.GetComponent<UISlider>() != null) HPBar.GetComponent<UISlider>().value = 0.8f;
			
			eRecovery.Play();
			
			iTween.ScaleTo(ItemPack, iTween.Hash("scale", new Vector3(0.01f, 0.01f, 1),
													"time", 0.2f,
													"easetype", "linear",
													"oncomplete", "hideItemPack",
													"oncompletetarget", gameObject));
			
			TweenAlpha tweenEffect2 = TweenAlpha.Begin(ItemPack.transform.GetChild(0).gameObject, 0.1f, 0f);
			tweenEffect2.delay = 0.02f;
			
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Called by iTween when the item pack finishes opening; only Item1 is toggled.
	/// </summary>
	void showItemPack()
	{
		NGUITools.SetActive(Item1, true);
	}
	
	void hideItemPack()
	{
		NGUITools.SetActive(Item1, false);
	}
	
	
	//tutEnemyAttack
	void tutEnemyAttack()
	{
		TxtTitle.text = LanguageManager.Instance.GetTextValue("tutorial.title.receive_dmg");
		TxtContent.text = LanguageManager.Instance.GetTextValue("tutorial.content.receive_dmg");
		TweenAlpha.Begin(TxtTitle.gameObject, 0.2f, 1.0f);
		TweenAlpha.Begin(TxtContent.gameObject, 0.2f, 1.0f);
		
		StartCoroutine(cEnemyAttack());
	}
	
	/// <summary>
	/// Enemy-attack loop: HP is reset to full, and the enemy fades in with its appear effect. Its
	/// weapon then drops to the HP bar's height, and enemyHit lowers HP and shakes the character
	/// bar. Both sprites fade, and the loop restarts.
	/// </summary>
	IEnumerator cEnemyAttack()
	{
		yield return new WaitForSeconds(0.5f);
		
		//Make sure tut stuffs that need removed are removed
		NGUITools.SetActive(TrlFingerTrail.gameObject, false);
		NGUITools.SetActiveSelf(EnemyAttackField, true);
		NGUITools.SetActiveSelf(CharacterBar, true);
		
		// HP goes back to 1.0 on every loop, so the drop to 0.75 in enemyHit repeats.
		if (HPBar.GetComponent<UISlider>() != null) HPBar.GetComponent<UISlider>().value = 1.0f;
		
		//Make sure animations that need stopped harus distop
		iTween.Stop(SprtTutHand);
		iTween.Stop(SprtEnemyWeapon);
		iTween.Stop(SprtEnemyAvatar);
		iTween.Stop(CharacterBar);
		iTween.Stop(WeaponPack);
		
		//re position it
		SprtEnemyAvatar.transform.localPosition = new Vector3(100, 300, 0);
		// The local start points are set on every loop, because the previous throw left the weapon
		// at the HP bar's height.
		SprtEnemyWeapon.transform.localPosition = new Vector3(120, 220, 0);
		
		//hide both
		SprtEnemyAvatar.GetComponent<UISprite>().alpha = 0.0f;
		// Alpha is 0 before activation, so the sprites appear only through the fades that follow.
		SprtEnemyWeapon.GetComponent<UISprite>().alpha = 0.0f;
		
		//show the avatar
		NGUITools.SetActive(SprtEnemyAvatar, true);
		NGUITools.SetActive(SprtEnemyWeapon, true);
		TweenAlpha.Begin(SprtEnemyAvatar, 0.2f, 1.0f);
		// The appear effect plays together with the avatar's 0.2 s fade-in, and the weapon follows
		// 0.4 s later.
		eEnemyAppear.Play();
		
		yield return new WaitForSeconds(0.4f);
		
		TweenAlpha.Begin(SprtEnemyWeapon, 0.1f, 1.0f);
		// Only y is tweened, in world space: the weapon keeps its x, drops to the HP bar's world y
		// in 0.5 s, and then enemyHit runs on this object.
		iTween.MoveTo(SprtEnemyWeapon, iTween.Hash("time", 0.5f,
												"y", HPBar.transform.position.y,
												"easetype", "linear",
												"oncomplete", "enemyHit",
												"oncompletetarget", gameObject));
		
		// 1.2 s leaves 0.7 s after the hit, more than the 0.5 s shake, before both sprites fade.
		yield return new WaitForSeconds(1.2f);
		
		TweenAlpha.Begin(SprtEnemyWeapon, 0.2f, 0f);
		TweenAlpha.Begin(SprtEnemyAvatar, 0.3f, 0f);
		
		yield return new WaitForSeconds(0.5f);
		
		// The loop restarts 0.5 s after the fades begin, after both the 0.2 s and the 0.3 s fades
		// have finished.
		StartCoroutine(cEnemyAttack());
	}
	
	/// <summary>
	/// iTween completion callback for the enemy weapon; HP drops from 1.0 to 0.75.
	/// </summary>
	void enemyHit()
	{
		if (HPBar.GetComponent<UISlider>() != null) HPBar.GetComponent<UISlider>().value = 0.75f;
		
		// Shakes the character bar by up to 4 units on x and y in local space for 0.5 s.
		iTween.ShakePosition(CharacterBar, iTween.Hash("time", 0.5f,
														"x", 4,
														"y", 4,
														"islocal", true));
	}
	
}
