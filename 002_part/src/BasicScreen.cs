/*
 * Base component for a UI screen. It holds a screen ID, a click flag and a list of panels, and
 * resolves the previous screen's GameObject from an ID through Util.utilizer, caching the result.
 * It also toggles a button's Background sprite between a base name and its "_s" variant.
 */
using System; 
using UnityEngine; 

public class BasicScreen : MonoBehaviour
{
	/// <summary>
	/// Cached previous screen, set by setPreviousScreen or filled lazily by getPreviousScreen.
	/// </summary>
	private GameObject mGoPreviousScreen;
	public enum ScreenID
	{
		Generic,
		MainMenu,
		Prepare,
		ItemChooser,
		Shop,
		LuxuryShop,
		Profile,
		Result,
		NoticeBoard,
		Invite,
		MailBox,
		Options,
		ConsumableShop,
		PowerUpWeapon,
		SimpleNoticePad,
		Battle,
		StartGame,
		ShopNinja,
		GenericConfirm,
		FloatingInfoPad
	}
	
	public ScreenID screenID;
	bool canClick = false;

	public bool CanClick
	{
		get	{ return canClick; }
		set	{ canClick = value; }
	}

	public BetterList<GameObject> Panels = new BetterList<GameObject>();
	
	#region TRANSITION
	public BetterList<ScreenID> previousIDs = new BetterList<ScreenID>();
	
	/// <summary>
	/// Chi danh cho man hinh chuyen den man hinh nao do
	/// </summary>
	public void setPreviousScreen(ScreenID ID)
	{
		mGoPreviousScreen = getScreenByCode(ID);
	}
	/// <summary>
	/// Chi dnah cho man hinh xu ly
	/// </summary>
	public GameObject getPreviousScreen()
	{
		if(mGoPreviousScreen == null)
		{
			// Falls back to the first stored ID only when nothing is cached, so previousIDs needs
			// at least one entry here. A null lookup leaves the cache empty, so the lookup repeats
			// on the next call.
			mGoPreviousScreen = getScreenByCode(previousIDs[0]);
		}
		
		return mGoPreviousScreen;
	}
	
	private GameObject getScreenByCode(ScreenID ID)
	{
		switch(ID)
		{
		case ScreenID.MainMenu: 	return Util.utilizer.MainMenu;
		case ScreenID.Prepare:		return Util.utilizer.Prepare;
		case ScreenID.ItemChooser:	return Util.utilizer.ItemChooser;
		case ScreenID.Shop:			return Util.utilizer.Shop;
		case ScreenID.LuxuryShop:	return Util.utilizer.LuxuryShop;
		case ScreenID.Profile:		return Util.utilizer.Profile;
		case ScreenID.StartGame:	return Util.utilizer.StartGame;
		case ScreenID.ShopNinja:	return Util.utilizer.ShopNinja;
		}
		// IDs without a case, such as Generic or Battle, map to null.
		return null;
	}
	
	#endregion
	
	#region METHODS
	/// <summary>
	/// Init this instance.
	/// </summary>
	protected void Init()
	{
		
	}		
	
	/// <summary>
	/// Switchs the background states.
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	public void switchBackgroundStates(GameObject button)
	{	
		string spriteName = Util.utilizer.FindChildByName(button.transform, "Background").GetComponent<UISprite>().spriteName;
		
		// Example: "btn" becomes "btn_s", and "btn_s" drops its last two characters back to "btn".
		if (spriteName.EndsWith("_s") == false)
		{
			spriteName += "_s";
		}
		else
		{	
			spriteName = spriteName.Substring(0, spriteName.Length -2);
		}
		
		Util.utilizer.FindChildByName(button.transform, "Background").GetComponent<UISprite>().spriteName = spriteName;
		// Resizes the sprite to match the newly assigned image.
		Util.utilizer.FindChildByName(button.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();
	}
	
	#endregion
}
