/*
 * Runs one timed bonus round. SetupStage copies the settings from a BonusStageItem, grades the
 * stage by player level, builds a 6x6 grid of spawn cells and starts an intro popup. The popup's
 * tween callbacks chain into a "Ready"/"Go" announcement; when the popup is removed the round is
 * marked started and the battle clock begins counting down. Update then spawns mobs on free cells
 * at a jittered interval, and in TimeRace mode it raises the spawn level as kill goals are met.
 * Cells move between mobPositions and occupiedPos as mobs are spawned and released through
 * EnablePosition. When the countdown ends, end stops spawning and reports game over to the Battle
 * on the root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusStage : MonoBehaviour
{
    /// <summary>
    /// SetupStage casts a Types value to Modes by its underlying integer, so DropDiamond becomes
    /// Random and DropItem becomes TimeRace; the member order of the two enums must stay aligned.
    /// </summary>
    public enum Types { DropDiamond, DropItem }
    public enum Modes { Random, TimeRace }
    public EnemyAssetsSpawner EnemyAssetsSpawner;
    public GameObject BonusMobResource;

    // DATA
    int stageLevel = 1;
    /// <summary>
    /// Cumulative thresholds that SpawnMob checks from the last entry backwards against a roll in
    /// [0, 1]. Index 4 is the rare level-5 chance in both modes.
    /// </summary>
    float[] spawnRates = { 0.8f, 0.15f, 0.03f, 0.015f, 0.002f };
    int stageDuration = 60;
    float spawnInterval = 100f;
    /// <summary>
    /// Kill goal for each spawn level in TimeRace mode; each stage grade above 1 adds 50 to the
    /// goal.
    /// </summary>
    int[] spawnGoals = { 30, 50, 80, 120 };
    float nextSpawnInterval = 1f;

    [HideInInspector]
    public DigitalClock Clock;

    /// <summary>
    /// Free grid cells that SpawnMob may pick; a cell leaves this list when a mob takes it.
    /// </summary>
    List<Vector3> mobPositions = new List<Vector3>();
    /// <summary>
    /// Cells currently holding a mob; EnablePosition moves a cell from here back to mobPositions.
    /// </summary>
    List<Vector3> occupiedPos = new List<Vector3>();

    // Popup
    GameObject popup;
    GameObject sprtPopupBackground;
    GameObject sprtPopupBonus;
    GameObject sprtPopupGo;
    GameObject sprtPopupReady;
    GameObject sprtPopupStage;

    public Transform eVanish;

    // POSITIONS
    int numRows = 6;
    /// <summary>
    /// The 600-unit square is split into numRows x numRows cells, each 100 units wide.
    /// </summary>
    int stageSize = 600;

    /// <summary>
    /// Time at which the last spawn wait elapsed; Update measures nextSpawnInterval from this
    /// point.
    /// </summary>
    float spawnTimeMilestone;

    float spawnedTime;
    float spawnDelay;
    int spawnLevel;
    float rareSpawnRate;

    int spawnedPosIndex;

    Modes spawnMode = Modes.TimeRace;

    int baseHp = 20;
    int baseCoinDrop = 1;
    int rareDropRate = 500;
    float stayingDuration = 5f;

    /// <summary>
    /// Set by end; once it is true, Update does nothing.
    /// </summary>
    bool Over;

    /// <summary>
    /// Both intro sprites finish their tween chains in getReady; this flag lets only the first one
    /// start the countdown.
    /// </summary>
    bool announced;

    /// <summary>
    /// Compared against the current kill goal in Update and reset to 0 each time the goal is met.
    /// </summary>
    public int SpawnKills { get; set; }

    /// <summary>
    /// Must be called before the round can run, because it fills mobPositions and the popup
    /// references. Player levels below 10 give grade 1, 10 to 24 give grade 2, and 25 or more give
    /// grade 3.
    /// </summary>
    public void SetupStage(BonusStageItem bonusStageItem) {
        if (Util.utilizer.playerData.Level < 10) {
            stageLevel = 1;
        } else if (Util.utilizer.playerData.Level < 25) {
            stageLevel = 2;
        } else {
            stageLevel = 3;
        }

        stageDuration        = bonusStageItem.StageDuration;
        spawnInterval        = bonusStageItem.StageSpawnInterval;
        baseHp               = bonusStageItem.BaseHp;
        baseCoinDrop         = bonusStageItem.BaseCoinDrop;
        rareDropRate         = bonusStageItem.RareDropRate;
        stayingDuration      = bonusStageItem.StayingDuration;
        spawnMode            = (Modes) bonusStageItem.Type;

        // StartCoroutine runs only up to the coroutine's first 1.8 s wait, so setupPopup still
        // assigns the sprite fields before popupStart uses them. setupPopup also reads
        // stageDuration, which is why it comes after the assignments above.
        StartCoroutine(cPopup());
        setupPopup();
        for (int i=0; i<numRows; i++) {
            for (int j=0; j<numRows; j++) {
                // Cell centres are x = 50 + 100j - 300, giving -250 to 250, and y = 50 + 100i -
                // 347, giving -297 to 203; for example, i=0 and j=0 gives (-250, -297).
                float x = (float) stageSize/(2f * numRows) + (float) j * stageSize/numRows - 300f;
                float y = (float) stageSize/(2f * numRows) + (float) i * stageSize/numRows - 310f - 37f;
                mobPositions.Add(new Vector3(x, y, 1f));
            }
        }
    }

    private void setupPopup() {
        popup                   = Util.utilizer.FindChildByName(transform, "Popup").gameObject;
        sprtPopupBackground     = Util.utilizer.FindChildByName(transform, "SprtPopupBackground").gameObject;
        sprtPopupBonus          = Util.utilizer.FindChildByName(transform, "SprtPopupBonus").gameObject;
        sprtPopupGo             = Util.utilizer.FindChildByName(transform, "SprtPopupGo").gameObject;
        sprtPopupReady          = Util.utilizer.FindChildByName(transform, "SprtPopupReady").gameObject;
        sprtPopupStage          = Util.utilizer.FindChildByName(transform, "SprtPopupStage").gameObject;

        // The clock is configured only when the root has a Battle. Update and end assume that one
        // is present.
        if (transform.root.GetComponent<Battle>() != null) {
            Clock = transform.root.GetComponent<Battle>().Clock;
            Clock.PlayOnAwake   = false;
            Clock.TimeUnit      = DigitalClock.Units.second;
            Clock.Duration      = stageDuration;
            Clock.ClockWard     = DigitalClock.ClockWards.down;
            // Names this class's end method as the callback, with Owner set to this object, so end
            // runs when the countdown reaches zero.
            Clock.CallBack      = "end";
            Clock.Owner         = gameObject;

            Clock.transform.localPosition = new Vector3(0f, 500f, 0f);
        }
    }

    /// <summary>
    /// Holds the intro back for 1.8 s before the sprites slide in.
    /// </summary>
    IEnumerator cPopup() {
        yield return new WaitForSeconds(1.8f);
        popupStart();
    }

    /// <summary>
    /// Both title sprites slide in at the same time; the background fades in and stretches to full
    /// height after a 0.21 s delay.
    /// </summary>
    private void popupStart() {
        moveIn(sprtPopupStage);
        moveIn(sprtPopupBonus);
        TweenAlpha.Begin(sprtPopupBackground, .05f, 1f).delay = .21f;
        iTween.ScaleTo(sprtPopupBackground, iTween.Hash("time", .1f, "y", 1, "islocal", true, "delay", .21f));
    }

    /// <summary>
    /// The side is picked from the sign of the current x: a sprite right of centre settles at x=10,
    /// and any other sprite, including one at exactly 0, settles at -10. On completion the tween
    /// calls slowDown.
    /// </summary>
    private void moveIn(GameObject moveTarget) {
        TweenAlpha.Begin(moveTarget, .1f, 1f).delay = .1f;
        Vector3 target = moveTarget.transform.localPosition;
        if (moveTarget.transform.localPosition.x > 0) {
            target.x = 10;
        } else {
            target.x = -10;
        }

        iTween.MoveTo(moveTarget, iTween.Hash("easetype", "easeoutquad", "position", target, "time", .2f, "islocal", true, "delay", .1f, 
                                              "oncomplete", "slowDown", "oncompleteparams", moveTarget, "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Drifts the sprite across to the opposite side over 1.8 s, for example from 10 to -10, and
    /// then calls moveOut.
    /// </summary>
    private void slowDown(GameObject moveTarget) {
        Vector3 target = moveTarget.transform.localPosition;
        if (moveTarget.transform.localPosition.x > 0) {
            target.x = -10;
        } else {
            target.x = 10;
        }

        iTween.MoveTo(moveTarget, iTween.Hash("easetype", "easeinquad", "position", target, "time", 1.8f, "islocal", true,
                                              "oncomplete", "moveOut", "oncompleteparams", moveTarget, "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Fades the sprite out and sends it to x=±600 on the side it is now on, so a sprite that
    /// entered on the right leaves to the left.
    /// </summary>
    private void moveOut(GameObject moveTarget) {
        TweenAlpha.Begin(moveTarget, .1f, 0f).delay = .05f;
        Vector3 target = moveTarget.transform.localPosition;
        if (moveTarget.transform.localPosition.x > 0) {
            target.x = 600;
        } else {
            target.x = -600;
        }

        iTween.MoveTo(moveTarget, iTween.Hash("easetype", "easeinquad", "position", target, "time", .3f, "islocal", true,
                                              "oncomplete", "getReady", "oncompletetarget", gameObject));
    }

    private void getReady() {
        if (!announced) {
            announced = true;
            StartCoroutine(cGetReady());
        }
    }

    /// <summary>
    /// Timeline: "Ready" appears at 0.1 s and "Go" at 1.3 s. At 2.5 s the background fades and
    /// collapses to 0.1 height, and removePopup runs when that finishes.
    /// </summary>
    private IEnumerator cGetReady() {
        yield return new WaitForSeconds(.1f);
        announce(sprtPopupReady);

        yield return new WaitForSeconds(1.2f);
        announce(sprtPopupGo);

        yield return new WaitForSeconds(1.2f);
        TweenAlpha.Begin(sprtPopupBackground, .14f, 0f).delay = 0f;
        iTween.ScaleTo(sprtPopupBackground, iTween.Hash("time", .15f, "y", .1f, "islocal", true, 
                                                        "oncomplete", "removePopup", "oncompletetarget", gameObject));
    }

    private void announce(GameObject goText) {
        StartCoroutine(cAnnounce(goText));
    }

    /// <summary>
    /// Starts the text at 5 times its size and tweens it back to its stored scale in 0.15 s while
    /// fading it in; the text fades out 1 s later.
    /// </summary>
    private IEnumerator cAnnounce(GameObject goText) {
        Vector3 originalScale = goText.transform.localScale;
        goText.transform.localScale = goText.transform.localScale * 5f;

        TweenAlpha.Begin(goText, .1f, 1f).delay = 0.05f;
        iTween.ScaleTo(goText, iTween.Hash("time", .15f, "scale", originalScale, "islocal", true));

        yield return new WaitForSeconds(1f);
        TweenAlpha.Begin(goText, .1f, 0f);
    }

    /// <summary>
    /// Destroys the popup and then shifts the whole stage to a random height between 0 and 120
    /// before play begins.
    /// </summary>
    private void removePopup() {
        if (popup != null) {
            Destroy(popup);
        }

        transform.localPosition = new Vector3(0f, NGUITools.RandomRange(0, 120), transform.localPosition.z);

        StartCoroutine(cAppear());
    }

    bool started;

    /// <summary>
    /// After 0.2 s this sets started, which lets Update begin spawning, and then shows and starts
    /// the clock.
    /// </summary>
    IEnumerator cAppear() {
        yield return new WaitForSeconds(0.2f);
        started = true;
        NGUITools.SetActiveSelf(Clock.gameObject, true);
        Clock.Activate();
    }

    /// <summary>
    /// Takes a random free cell, creates a BonusMob as a child there, registers it with the
    /// Battle's enemy list and wakes it with a level chosen by the current mode.
    /// </summary>
    public void SpawnMob() {
        // Does nothing when every cell is occupied or when less than spawnDelay has passed since
        // spawnedTime.
        if (mobPositions.Count > 0 && spawnedTime + spawnDelay < Time.time) {
            spawnedPosIndex = NGUITools.RandomRange(0, mobPositions.Count - 1);
            occupiedPos.Add(mobPositions[spawnedPosIndex]);
            GameObject newBonusMob = NGUITools.AddChild(gameObject, BonusMobResource);

            if (transform.root.GetComponent<Battle>() != null) {
                transform.root.GetComponent<Battle>().EnemiesInBattle.Add(newBonusMob);
            }

            newBonusMob.transform.localPosition = mobPositions[spawnedPosIndex];
            // The roll is a whole number of thousandths in [0, 1].
            float rand = NGUITools.RandomRange(0, 1000) / 1000f;
            switch (spawnMode) {
                // Because the thresholds are cumulative, the effective odds are about 0.2% for
                // level 5, 1.3% for level 4, 1.5% for level 3, 12% for level 2 and 85% for level
                // 1.
                case Modes.Random:
                    if (rand < spawnRates[4]) {
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, 5, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    } else if (rand < spawnRates[3]) {
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, 4, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    } else if (rand < spawnRates[2]) {
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, 3, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    } else if (rand < spawnRates[1]) {
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, 2, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    } else {
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, 1, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    }
                    break;
                // Apart from the 0.2% rare roll, every mob gets spawnLevel + 1, which is 1 to 4 as
                // kill goals are met.
                case Modes.TimeRace:
                    if (rand < spawnRates[4]) {
                        Debug.Log("Rare spawn");
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, 5, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    } else {
                        newBonusMob.GetComponent<BonusMob>().WakeUp(stageLevel, spawnLevel + 1, mobPositions[spawnedPosIndex], baseHp, baseCoinDrop, rareDropRate, stayingDuration);
                    }
                    break;
            }

            // Removing the cell by index, after its last use above, keeps two mobs from sharing a
            // cell until EnablePosition returns it.
            mobPositions.RemoveAt(spawnedPosIndex);

            NGUITools.SetActive(newBonusMob, true);
        }
    }

    /// <summary>
    /// Returns a cell to the free list, dropping it from occupiedPos if it is listed there.
    /// </summary>
    public void EnablePosition(Vector3 pos) {
        if (occupiedPos.Contains(pos)) {
            occupiedPos.Remove(pos);
        }

        mobPositions.Add(pos);
    }

    bool spawnReady;

    // Update is called once per frame
    void Update() {
        // Spawning stops when either the Battle or this stage is over, and it waits until started
        // is set by cAppear.
        if (transform.root.GetComponent<Battle>().Over || Over) {

        } else if (started) {
            if (spawnReady) {
                spawnReady = false;
                // Example: with spawnInterval 100 and spawnLevel 2, the base is 1.1 minus 0 to
                // 0.2, plus 4/50, which gives 0.98 to 1.18 s until the next spawn.
                nextSpawnInterval = spawnInterval/100f + 0.1f - NGUITools.RandomRange(0, 20)/100f;
                nextSpawnInterval += (spawnLevel * spawnLevel) / 50f;
                SpawnMob();
            } else if (nextSpawnInterval + spawnTimeMilestone <= Time.time) {
                spawnReady = true;
                spawnTimeMilestone = Time.time;
            }

            if (spawnMode == Modes.TimeRace) {
                // The goal is spawnGoals[spawnLevel] + (stageLevel - 1) * 50; for example, grade 2
                // at spawnLevel 0 needs 30 + 50 = 80 kills.
                if (spawnGoals.Length > spawnLevel && SpawnKills >= spawnGoals[spawnLevel] + (stageLevel - 1) * 50) {
                    SpawnKills = 0;
                    // spawnLevel is capped at 3. Later goals at level 3 still reset SpawnKills but
                    // leave the level unchanged.
                    if (spawnLevel < 3) {
                        spawnLevel++;
                    } else {
                        spawnLevel = 3;
                    }
                    rareSpawnRate = spawnRates[spawnRates.Length - 1] * spawnLevel;
                    // The gap between spawns grows with the level; for example, level 3 adds 0.06
                    // s.
                    spawnDelay = spawnLevel / 50f;
                }
            }
        }
    }

    /// <summary>
    /// Sets Over so Update stops spawning, fades the stage out, plays every particle system
    /// directly under eVanish and reports a game over to the root Battle.
    /// </summary>
    private void end() {
        Over = true;
        TweenAlpha.Begin(gameObject, .6f, 0f);

        for (int i=0; i<eVanish.childCount; i++) {
            if (eVanish.GetChild(i).GetComponent<ParticleSystem>() != null) {
                eVanish.GetChild(i).GetComponent<ParticleSystem>().Play();
            }
        }

        transform.root.GetComponent<Battle>().GameOver(false);
    }
}
