/*
 * Relays in-app diamond purchase outcomes to a configured receiver object. Each result handler
 * hides the loading indicator, and some first show a localized notice. Then a message named after
 * the outcome is sent to eventReceiver. The instance stores itself in the static inst field in
 * Start, so any code that reaches it through inst needs Start to have run first.
 */
using UnityEngine;

public class ConsumableIOS : MonoBehaviour {
	/// <summary>
	/// Set only in Start, so it stays null until a ConsumableIOS object has started.
	/// </summary>
	public static ConsumableIOS inst = null;
	
	public GameObject eventReceiver;
	public string callWhenFinished;
	
	void Start () {
		inst = this;
	}
	
	public static void InitPuchase () {
	}
	
	public static void BuyDiamond7() {
	}
	
	public static void BuyDiamond15() {
	}
	
	public static void BuyDiamond40() {
	}
	
	public static void BuyDiamond100() {
	}
	
	public static void BuyDiamond217() {
	}
	
	public static void BuyDiamond320() {
	}
	
	/// <summary>
	/// Forwards the purchased feature string to the method named by callWhenFinished.
	/// DontRequireReceiver means nothing is raised if the receiver lacks that method. Loading is
	/// hidden whether or not a message was sent.
	/// </summary>
	public void PurchaseCompleted(string featureDiamond){
 		if( eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished) )
 		{
 			eventReceiver.SendMessage(callWhenFinished, featureDiamond, SendMessageOptions.DontRequireReceiver);
 		}
		
		Util.utilizer.HideLoading();
	}
	
	public void BuyFeatureDiamond(string packageName){
	}
	
	public void PaymentDiamondCancelled() {
		Util.utilizer.HideLoading();
		Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("inapp.cancelled"));
		
		if( eventReceiver != null && !string.IsNullOrEmpty("PaymentDiamondCancelled") )
 		{
 			eventReceiver.SendMessage("PaymentDiamondCancelled", null, SendMessageOptions.DontRequireReceiver);
 		}
	}

	public void PaymentFailed() {
		Util.utilizer.HideLoading();
		Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("inapp.txttryagain"));

		if( eventReceiver != null && !string.IsNullOrEmpty("PaymentFailed") )
 		{
 			eventReceiver.SendMessage("PaymentFailed", null, SendMessageOptions.DontRequireReceiver);
 		}
	}

	public void PaymentDiamondInvalid() {
		Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("inapp.paymentInvalid"));
		
		Util.utilizer.HideLoading();
		
		if( eventReceiver != null && !string.IsNullOrEmpty("PaymentDiamondInvalid") )
 		{
 			eventReceiver.SendMessage("PaymentDiamondInvalid", null, SendMessageOptions.DontRequireReceiver);
 		}
	}
	
	/// <summary>
	/// Only hides loading and forwards the message; unlike the other outcome handlers, it shows no
	/// notice.
	/// </summary>
	public void PaymentUnableVerifyReceipt() {
		Util.utilizer.HideLoading();
		
		if( eventReceiver != null && !string.IsNullOrEmpty("PaymentUnableVerifyReceipt") )
 		{
 			eventReceiver.SendMessage("PaymentUnableVerifyReceipt", null, SendMessageOptions.DontRequireReceiver);
 		}
	}
}
