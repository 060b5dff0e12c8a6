/*
 * Holds the settings for one bonus stage entry in a list and shows its name and a countdown to
 * timeEnd. BonusStageSelector fills it through Setup, and BonusStage.SetupStage later reads its
 * properties. When the countdown finishes, the entry stops taking clicks and fades out.
 */
using UnityEngine;

public class BonusStageItem : MonoBehaviour {
    // MODE
    private BonusStage.Types   type;

    // PROPERTIES
    private string  stageName;
    private int     stageDuration;
    private int     stageSpawnInterval;
    private int     baseHp;
    private int     baseCoinDrop;
    private int     rareDropRate;
    private float   stayingDuration;
    private int     timeEnd;

    public BonusStage.Types Type {
        get {
            return this.type;
        }
        set {
            this.type = value;
        }
    }
    public string StageName {
        get {
            return this.stageName;
        }
        set {
            this.stageName = value;
        }
    }
    public int StageDuration {
        get {
            return this.stageDuration;
        }
        set {
            this.stageDuration = value;
        }
    }
    public int StageSpawnInterval {
        get {
            return this.stageSpawnInterval;
        }
        set {
            this.stageSpawnInterval = value;
        }
    }
    public int BaseHp {
        get {
            return this.baseHp;
        }
        set {
            this.baseHp = value;
        }
    }
    public int BaseCoinDrop {
        get {
            return this.baseCoinDrop;
        }
        set {
            this.baseCoinDrop = value;
        }
    }
    public int RareDropRate {
        get {
            return this.rareDropRate;
        }
        set {
            this.rareDropRate = value;
        }
    }
    public float StayingDuration {
        get {
            return this.stayingDuration;
        }
        set {
            this.stayingDuration = value;
        }
    }
    public int TimeEnd {
        get {
            return this.timeEnd;
        }
        set {
            this.timeEnd = value;
        }
    }

    // WIDGETS
    public DigitalClock Clock;
    public UILabel TxtStageName;

    /// <summary>
    /// Stores every argument, labels the entry and starts a countdown whose unit depends on the
    /// size of timeEnd, which is in seconds.
    /// </summary>
    public void Setup(BonusStage.Types type,
                      string stageName, 
                      int stageDuration = 60, 
                      int stageSpawnInterval = 100, 
                      int baseHp = 20, 
                      int baseCoinDrop = 1,
                      int rareDropRate = 500,
                      float stayingDuration = 8,
                      int timeEnd = -1) {

        this.Type        = type;
        this.StageName   = stageName;

        this.StageDuration     = stageDuration;
        this.StageSpawnInterval = stageSpawnInterval;
        this.BaseHp            = baseHp;
        this.BaseCoinDrop      = baseCoinDrop;
        this.RareDropRate      = rareDropRate;
        this.StayingDuration   = stayingDuration;
        this.TimeEnd           = timeEnd;
   
        TxtStageName.text = stageName;

        Clock.CallBack = "onCountingDownFinished";
        Clock.Owner    = gameObject;

        int hour = 3600;

        // Integer division picks the largest whole unit, and Duration keeps the fraction. For
        // example, 5400 gives 1.5 hours and 90 gives 1.5 minutes; anything below 60, including the
        // default -1, stays in seconds.
        if (timeEnd/hour > 0) {
            Clock.Duration = (float) timeEnd/hour;
            Clock.TimeUnit = DigitalClock.Units.hour;
        } else if (timeEnd/60 > 0) {
            Clock.Duration = timeEnd/60f;
            Clock.TimeUnit = DigitalClock.Units.minute;
        } else {
            Clock.Duration = timeEnd;
            Clock.TimeUnit = DigitalClock.Units.second;
        }

        Clock.Activate();
        // Places the clock just to the right of the clock's txt1 label, using its printed width
        // plus 5 units.
        Clock.transform.localPosition = new Vector3(5f + Clock.txt1.printedSize.x, Clock.transform.localPosition.y, Clock.transform.localPosition.z);
    }

    /// <summary>
    /// Disabling the collider stops the entry from being selected after time runs out. The clock is
    /// hidden once the 0.5 s fade finishes.
    /// </summary>
    private void onCountingDownFinished() {
        GetComponent<Collider>().enabled = false;
        TweenAlpha tween = TweenAlpha.Begin(gameObject, .5f, 0f);
        tween.callWhenFinished = "disableClock";
        tween.eventReceiver = gameObject;
    }

    private void disableClock() {
        NGUITools.SetActive(Clock.gameObject, false);
    }
}
