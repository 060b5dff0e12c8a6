/*
 * Plays a stage-number banner. After MoveIn, the two text objects slide toward the center, drift
 * slowly across it, then fly off, while an ink stain stretches, shifts and fades behind them. Each
 * phase is chained through iTween oncomplete callbacks that name methods on this object, so
 * slowDown, moveOut, reset and fadeInkOut must keep their names. reset restores the positions
 * captured in Start and deactivates the banner.
 */
using UnityEngine;
using System.Collections;

public class NewBattleStage : MonoBehaviour {
    /// <summary>
    /// Start positions of inkStain, txtStageLevel and txtStage, in that order; reset writes them
    /// back by the same indices.
    /// </summary>
    private Vector3[] childrenPos = new Vector3[]{
        new Vector3(0, 0, 0),
        new Vector3(0, 0, 0),
        new Vector3(0, 0, 0),
    };
    
	public GameObject txtStage;
    public GameObject txtStageLevel;
    public GameObject inkStain;
    public float movingTime;
	public float slowingDownTime;
	
	private AudioClip newStageSound;
    
    /// <summary>
    /// Both text objects finish moveOut and call reset; this flag lets only the first call do the
    /// work. MoveIn clears it again.
    /// </summary>
    private bool isReset;
	/// <summary>
	/// Both text objects reach slowDown; this flag makes the stage sound play once per run.
	/// </summary>
	private bool soundPlayed;
    
    void Start() {
        childrenPos[0] = inkStain.transform.localPosition;
        childrenPos[1] = txtStageLevel.transform.localPosition;
        childrenPos[2] = txtStage.transform.localPosition;
    }
    
    public void MoveIn() {
        isReset = false;
        
		NGUITools.SetActive(txtStageLevel, true);
        StartCoroutine(cMoveIn());
    }
    
    private IEnumerator cMoveIn() {
        yield return new WaitForSeconds(0.5f);
        
        moveIn(txtStage);
        moveIn(txtStageLevel);
        
        // The ink fades in and stretches from the 0.01 y scale set by reset only after movingTime,
        // when the text arrives.
        TweenAlpha inkTween = TweenAlpha.Begin(inkStain, 0.05f, 1);
        inkTween.delay = movingTime;
        
        iTween.ScaleTo(inkStain, iTween.Hash(
        "time", 0.1f,
        "y", 1,
        "islocal", true,
        "delay", movingTime,
        "oncomplete", "fadeInkOut",
        "oncompletetarget", this.gameObject));
        
        // The target is computed from the ink's position at this moment: 100 to the right and 20
        // up.
        iTween.MoveTo(inkStain, iTween.Hash(
        "time", 0.12f,
        "position", new Vector3(inkStain.transform.localPosition.x + 100, inkStain.transform.localPosition.y + 20, inkStain.transform.localPosition.z),
        "islocal", true,
        "delay", movingTime));
    }
    
    private void fadeInkOut() {
        TweenAlpha ta = TweenAlpha.Begin(inkStain, 0.07f, 0);
        // The fade starts slowingDownTime minus 0.1 seconds after the scale finishes. Setting
        // ignoreTimeScale to false makes it follow Time.timeScale.
        ta.delay = slowingDownTime - 0.1f;
        ta.ignoreTimeScale = false;
    }
    
    private void moveIn(GameObject moveTarget) {
        TweenAlpha.Begin(moveTarget, 0.1f, 1);
        
        Vector3 slidePos = moveTarget.transform.localPosition;
        // Objects right of center stop at x = 10 and all others at -10, keeping y and z. slowDown
        // then carries them across to the opposite side.
        if(moveTarget.transform.localPosition.x > 0) {
            slidePos.x = 10;
        }
        else {
            slidePos.x = -10;
        }
        
        iTween.MoveTo(moveTarget, iTween.Hash(
        "easetype", "easeinquad",
        "position", slidePos,
        "time", movingTime,
        "islocal", true,
        "oncomplete", "slowDown",
        "oncompleteparams", moveTarget,
        "oncompletetarget", this.gameObject));
    }
    
    /// <summary>
    /// iTween calls this with the object passed as oncompleteparams.
    /// </summary>
    private void slowDown(GameObject moveTarget) {
		if (!soundPlayed) {
			soundPlayed = true;
			playStageNo();
		}
		
        Vector3 slidePos = moveTarget.transform.localPosition;
        // Reverses the side, so an object at 10 drifts to -10 over slowingDownTime, giving a slow
        // pass through the center.
        if(moveTarget.transform.localPosition.x > 0) {
            slidePos.x = -10;
        }
        else {
            slidePos.x = 10;
        }
        
        iTween.MoveTo(moveTarget, iTween.Hash(
        "easetype", "easeinquad",
        "position", slidePos,
        "time", slowingDownTime,
        "islocal", true,
        "oncomplete", "moveOut",
        "oncompleteparams", moveTarget,
        "oncompletetarget", this.gameObject));
    }
    
    private void moveOut(GameObject moveTarget) {
        Vector3 moveOutPos = moveTarget.transform.localPosition;
        // An object that entered from the right is now at -10 and exits at -600, so it keeps
        // travelling in the same direction.
        if(moveTarget.transform.localPosition.x > 0) {
            moveOutPos.x = 600;
        }
        else {
            moveOutPos.x = -600;
        }
		
        // The fade lasts 1.1 × movingTime, a little shorter than the 1.2 × movingTime move, so the
        // object is invisible before it stops.
        TweenAlpha.Begin(moveTarget, movingTime * 1.1f, 0);
        
        iTween.MoveTo(moveTarget, iTween.Hash(
        "easetype", "easeinquad",
        "position", moveOutPos,
        "time", movingTime*1.2f,
        "islocal", true,
        "oncomplete", "reset",
        "oncompletetarget", this.gameObject));
    }
    
    private void reset() {
        if(!isReset) {
            isReset = true;
			soundPlayed = false;
            
            // Remaining tweens are stopped before positions are restored, so a running tween
            // cannot overwrite them afterwards.
            iTween.Stop(inkStain);
            iTween.Stop(txtStageLevel);
            iTween.Stop(txtStage);
            
            inkStain.transform.localPosition = childrenPos[0];
            txtStageLevel.transform.localPosition = childrenPos[1];
            txtStage.transform.localPosition = childrenPos[2];
            
            // The ink returns to its flattened scale and all three objects become transparent, the
            // state cMoveIn animates from.
            inkStain.transform.localScale = new Vector3(1, 0.01f, 1);
            
            inkStain.GetComponent<UISprite>().alpha = 0;
            txtStageLevel.GetComponent<UILabel>().alpha = 0;
            txtStage.GetComponent<UISprite>().alpha = 0;
            
            // The banner deactivates itself, and MoveIn only activates txtStageLevel. A caller has
            // to activate the banner again before the next MoveIn, because coroutines cannot start
            // on an inactive object.
            NGUITools.SetActive(this.gameObject, false);
        }
    }
    
    private void AutoDestroy() {
        if(this.gameObject != null) Destroy(this.gameObject);
    }
    
    public void SetStageLevelText(int level) {
        // Does nothing if txtStageLevel or its UILabel is missing.
        if(txtStageLevel != null && txtStageLevel.GetComponent<UILabel>() != null)
        txtStageLevel.GetComponent<UILabel>().text = level.ToString();
    }
	
	private void playStageNo() {
		// The clip is loaded from Resources on first use and cached. If the asset is missing, the
		// code only logs, the field stays null, and loading is tried again next time.
		if (newStageSound == null) {
			newStageSound = (AudioClip)Resources.Load("Sounds/stage_no");
		}

		if (newStageSound != null) {
			NGUITools.PlaySound(newStageSound, Util.utilizer.soundSize);
		} else {
			Debug.Log("Error playing 'stage_no' sound");
		}
	}
}
