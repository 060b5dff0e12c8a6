/*
 * Shows a popup with an optional avatar, a name and a description. It fades in, bounces in scale,
 * then closes on click or after a timer. ShowInfo fills the content and starts the fade plus a
 * two-step iTween zoom. When the zoom ends, onInfoShown allows clicks and may schedule fadeOut.
 * fadeOut notifies the caller and fades the popup out, and autoDismiss then deactivates the
 * object.
 */
using UnityEngine;

public class FloatingInfoPad : MonoBehaviour {
	public UISprite SprtBg;
	public GameObject SprtArrow;
	public UISprite SprtAvatar;
	public UILabel TxtName;
	public UILabel TxtDesc;

	Vector3 startingScale = new Vector3(0.9f, 0.9f, 1);
	Vector3 zoomInScale = new Vector3(1.02f, 1.02f, 1);
	public int UIDepth=400;

	//settings
	float fixedDuration=4f;			//-1: no time limitation
	
	/// <summary>
	/// Stays false until the zoom finishes, so clicks during the opening animation are ignored.
	/// </summary>
	bool canClick=false;
	
	// The texts' own x, to go back to after a popup without avatar moved them.
	float txtNameX, txtDescX;
	
	public GameObject Caller;
	public string CallBack;
	
	void Awake()
	{
		// The positions are saved before any ShowInfo call can shift the texts.
		txtNameX=TxtName.transform.localPosition.x;
		txtDescX=TxtDesc.transform.localPosition.x;
	}
	
	void Start()
	{
		UIEventListener.Get(gameObject).onClick += OnDismiss;
	}
	
	public void ShowInfo(UISprite avatar, string name, string desc, float fixedDuration, GameObject caller=null, string callback=""){
		this.fixedDuration=fixedDuration;
		
		Caller=caller;
		CallBack=callback;
		
		GetComponent<UIPanel>().depth=UIDepth;
		
		// With an avatar, the texts go back to their saved x. The avatar's atlas and sprite name
		// are copied into SprtAvatar.
		if(avatar!=null){
			TxtName.transform.localPosition=new Vector3(txtNameX, TxtName.transform.localPosition.y, TxtName.transform.localPosition.z);
			TxtDesc.transform.localPosition=new Vector3(txtDescX, TxtDesc.transform.localPosition.y, TxtDesc.transform.localPosition.z);
			SprtAvatar.atlas=avatar.atlas;
			SprtAvatar.spriteName=avatar.spriteName;
			SprtAvatar.MakePixelPerfect();
			NGUITools.SetActive(SprtAvatar.gameObject, true);
			
		}
		else{
			NGUITools.SetActive(SprtAvatar.gameObject, false);
			// Without an avatar, the texts move left to x = -240.
			TxtName.transform.localPosition=new Vector3(-240, TxtName.transform.localPosition.y, TxtName.transform.localPosition.z);
			TxtDesc.transform.localPosition=new Vector3(-240, TxtDesc.transform.localPosition.y, TxtDesc.transform.localPosition.z);
		}
		
		TxtName.text=name;
		TxtDesc.text=desc;
		
		transform.localScale=startingScale;
		TweenAlpha.Begin(gameObject, 0.3f, 1);		
		zoom("in");
		
		NGUITools.SetActive(SprtArrow, true);
		
		// Cancels a fadeOut timer left from an earlier showing, so it cannot close this new popup.
		CancelInvoke("fadeOut");
	}
	
	void zoom(string method){
		switch(method){
		case "in":		
			// Scales to 1.02 in 0.1 s, then calls zoom("out"), which settles to 1 in 0.2 s and
			// calls onInfoShown. The total of 0.3 s matches the fade-in time.
			iTween.ScaleTo(gameObject, iTween.Hash("time",0.1f, "scale",zoomInScale, "islocal",true, "oncomplete","zoom", "oncompleteparams","out", "oncompletetarget",gameObject));
			break;
			
		case "out":		
			iTween.ScaleTo(gameObject, iTween.Hash("time",0.2f, "scale",Vector3.one, "islocal",true, "oncomplete","onInfoShown", "oncompletetarget",gameObject));
			break;
			
		default:
			break;
		}
	}
	
	void onInfoShown(){
		canClick=true;
		
		// The delay grows with the text length. For example, 120 characters and a fixedDuration of
		// 4 give 120 / 60 + 4 = 6 s. A value of 0 or less schedules nothing, so the popup stays
		// until clicked.
		if(fixedDuration>0)
			Invoke("fadeOut", ((float)TxtDesc.text.Length)/60+fixedDuration);
	}
	
	void OnDismiss(GameObject go)
	{
		if(canClick==true)
		{
			// canClick is reset first, so further clicks during the fade-out do nothing.
			canClick=false;
			dismiss();
		}
	}
	
	void dismiss(){
		// Stops the pending timer so fadeOut does not run a second time after a manual close.
		CancelInvoke("fadeOut");
		fadeOut();
	}
	
	void fadeOut(){
		TweenAlpha tweenA=TweenAlpha.Begin(gameObject, 0.3f, 0);
		tweenA.callWhenFinished="autoDismiss";
		tweenA.eventReceiver=gameObject;
		
		// The caller is notified when the fade starts, not when it finishes.
		if(Caller!=null)
			Caller.SendMessage (CallBack, SendMessageOptions.DontRequireReceiver);
	}
	void autoDismiss(){
		// Alpha is set to 0 directly before the object is deactivated.
		GetComponent<UIPanel>().alpha=0;
		NGUITools.SetActiveSelf(gameObject, false);
	}
}
