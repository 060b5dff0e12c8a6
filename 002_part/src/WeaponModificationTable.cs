/*
 * Editor popup for tuning ally weapon stats. It copies each ally weapon prefab's BaseWeapon values
 * into a TinyWeapon record and shows the records in a scrollable NGUI grid. Clicking an item loads
 * its record into the labels and inputs, and submitting an input edits that record. Save copies
 * the records back onto the BaseWeapon components, calls LevelUp on each, and writes them to an
 * XML file in the persistent data path. Load merges that file into the records by name, then
 * applies them like Save but without writing. Setup must run first, since it builds the records,
 * the grid and the button handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class WeaponModificationTable: BasicScreen
{
	public UILabel TxtName;
	public UILabel TxtBaseDmg;
	public UILabel TxtGrowthFactor;
	public UILabel TxtStock;
	public UILabel TxtRecoveryRate;
	public UIInput InpBaseDmg;
	public UIInput InpGrowthFactor;
	public UIInput InpStock;
	public UIInput InpRecoveryRate;
	
	public GameObject BtnDone;
	public GameObject BtnSave;
	public GameObject BtnLoad;
    
    public GameObject WeaponPanel;
    
    public GameObject Grid;
    /// <summary>
    /// Kept parallel to listWeaponResources: entry i is built from resource i in getWeaponList, and
    /// cSave writes entry i back to resource i by the same index.
    /// </summary>
    List<TinyWeapon> listWeapons = new List<TinyWeapon>();
    List<GameObject> listWeaponResources;
    GameObject weaponItemResource;
    
    /// <summary>
    /// One highlight sprite for the whole grid, created on the first selection and moved under each
    /// later selected item.
    /// </summary>
    private UISprite sprtSelectedBg;
    
    /// <summary>
    /// Input submits write into this record, so edits stay here and reach the BaseWeapon components
    /// only when cSave runs.
    /// </summary>
    TinyWeapon selectedWeapon;
    
    public void Setup ()
	{
		Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
        StartCoroutine(cSetup());
	}
	
	IEnumerator cSetup ()
	{
		getWeaponList();
        yield return new WaitForSeconds(.5f);
				
		if (weaponItemResource == null)
		{
            // Loaded once and cached in the field, so a later Setup reuses the prefab.
            weaponItemResource = (GameObject)Resources.Load ("Prefabs/Object/WeaponItem");
		}
		setupGrid();
        yield return new WaitForSeconds(.5f);
        setupWidgets();
	}
	
	void getWeaponList ()
	{
        listWeaponResources = Util.utilizer.weaponPackage.GetWeaponsOfSide(BaseItem.ItemTypes.AllyWeapon);
	    for (int i = 0; i < listWeaponResources.Count; i++)
	    {
	        TinyWeapon tw = new TinyWeapon ();
	        tw.AvatarName = listWeaponResources[i].GetComponent<BaseItem>().Avatar.spriteName;
	        tw.Name = listWeaponResources[i].GetComponent<BaseItem>().Name;
	        tw.Level = listWeaponResources[i].GetComponent<BaseWeapon>().Level;
	        
	        tw.BaseDamage = listWeaponResources[i].GetComponent<BaseWeapon>().BaseDamage;
	        tw.DamageGrowthFactor = listWeaponResources[i].GetComponent<BaseWeapon>().DamageGrowFactor;
	        tw.BaseStock = listWeaponResources[i].GetComponent<BaseWeapon>().BaseStock;
	        tw.RecoveryRate = listWeaponResources[i].GetComponent<BaseWeapon>().RecoveryDuration;
	        
	        listWeapons.Add(tw);
	    }
	}
	
	void setupGrid ()
	{
        StartCoroutine(cSetupGrid());
    }
	
	IEnumerator cSetupGrid ()
	{
		for (int i = 0; i < listWeapons.Count; i++)
		{
            // One item is added per frame, so the loading overlay stays up until the last item
            // exists and the panel fades in.
            GameObject weaponItem = NGUITools.AddChild(Grid, weaponItemResource);
			weaponItem.AddComponent<UIDragScrollView>();
            weaponItem.GetComponent<SimpleWeapon>().Setup(listWeapons[i]);
			
			Grid.GetComponent<UIGrid>().Reposition();
			
			// The first item is selected directly because the click handler is registered only
			// afterwards.
			if (i == 0)
			{
			    OnWeaponItemClick(weaponItem);
			}
			UIEventListener.Get (weaponItem).onClick += OnWeaponItemClick;
			
			yield return null;
		}
		
		TweenAlpha.Begin(WeaponPanel, 0.5f, 1f);
		Util.utilizer.HideLoading();
	}
	
	void setupWidgets ()
	{
		UIEventListener.Get (BtnDone).onClick += OnDone;
		UIEventListener.Get (BtnSave).onClick += OnSave;
		UIEventListener.Get (BtnLoad).onClick += OnLoad;
		
		EventDelegate.Set (InpBaseDmg.GetComponent<UIInput>().onSubmit, onBaseDmgSubmit);
		EventDelegate.Set (InpGrowthFactor.GetComponent<UIInput>().onSubmit, onGrowthFactorSubmit);
		EventDelegate.Set (InpStock.GetComponent<UIInput>().onSubmit, onBaseStockSubmit);
		EventDelegate.Set (InpRecoveryRate.GetComponent<UIInput>().onSubmit, onRecoveryRateSubmit);
		
        Panels.Add (WeaponPanel);
	}
	
    void OnWeaponItemClick (GameObject go)
    {
        if (go.GetComponent<SimpleWeapon>() != null)
        {
            TinyWeapon em = go.GetComponent<SimpleWeapon>().WeaponSource;
    		
            // Clicking the already selected item does nothing, so unsubmitted input text is not
            // reset.
            if (em != selectedWeapon)
            {
                selectedWeapon = em;
				TxtName.text = em.Name;
                TxtBaseDmg.text = em.BaseDamage.ToString ();
				TxtGrowthFactor.text = em.DamageGrowthFactor.ToString ();
				TxtStock.text = em.BaseStock.ToString ();
				TxtRecoveryRate.text = em.RecoveryRate.ToString ();
				
				InpBaseDmg.value = em.BaseDamage.ToString ();
				InpGrowthFactor.value = em.DamageGrowthFactor.ToString ();
				InpStock.value = em.BaseStock.ToString ();
				InpRecoveryRate.value = em.RecoveryRate.ToString ();
				
                setSelectBackground(go.transform);
            }
        }
    }
	
	void OnDone (GameObject go)
	{
		GetComponent<UIPopUp>().OnClose(go);
		Util.utilizer.HideLoading();
	}
	
	void OnSave (GameObject go)
	{
		// CanClick blocks repeat clicks; on the Save path, cWriteToXml sets it back to true after
		// writing.
		if (CanClick)
		{
			CanClick = false;
			Util.utilizer.ShowLoading(null, string.Empty, 0.2f, 0f);
			StartCoroutine(cSave(true));
		}
	}
	
	/// <summary>
	/// saveAndWrite is true from the Save button, which writes XML afterwards. It is false from
	/// Load, which only applies the values, shows a notice and closes the popup.
	/// </summary>
	IEnumerator cSave (bool saveAndWrite)
	{
		yield return null;
		for (int i = 0; i < listWeapons.Count; i++)
		{
			listWeaponResources[i].GetComponent<BaseWeapon>().BaseDamage = listWeapons[i].BaseDamage;
			listWeaponResources[i].GetComponent<BaseWeapon>().DamageGrowFactor = listWeapons[i].DamageGrowthFactor;
			listWeaponResources[i].GetComponent<BaseWeapon>().BaseStock = listWeapons[i].BaseStock;
			listWeaponResources[i].GetComponent<BaseWeapon>().RecoveryDuration = listWeapons[i].RecoveryRate;
			listWeaponResources[i].GetComponent<BaseWeapon>().LevelUp();
			
			// One weapon is applied per frame.
			yield return null;
		}
		if (saveAndWrite)
		{
			StartCoroutine(cWriteToXml());
		}
		else
		{
			Util.utilizer.HideLoading();
			Util.utilizer.ShowNotice("Weapon data updated!", Vector3.zero, GetComponent<UIPopUp>().ParentScreen);
            OnDone(gameObject);
		}
	}
	
	void OnLoad (GameObject go)
	{
		if (CanClick)
		{
			CanClick = false;
			Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
			StartCoroutine(cLoad());
		}
	}
	
	IEnumerator cLoad ()
	{
		yield return null;
		StartCoroutine(cReadFromXml());
	}
	
	void onBaseDmgSubmit ()
	{
		// Convert.ToInt32 throws FormatException for text that is not an integer, such as "12.5".
		int baseDmg = System.Convert.ToInt32(UIInput.current.value);
		selectedWeapon.BaseDamage = baseDmg;
	}
	
	void onGrowthFactorSubmit ()
	{
		// float.Parse reads the text with the current culture's decimal separator.
		float gf = float.Parse(UIInput.current.value, NumberStyles.Float);
		selectedWeapon.DamageGrowthFactor = gf;
	}
	
	void onBaseStockSubmit ()
	{
		int stock = System.Convert.ToInt32(UIInput.current.value);
		selectedWeapon.BaseStock = stock;
	}
	
	void onRecoveryRateSubmit ()
	{
		float rate = float.Parse(UIInput.current.value, NumberStyles.Float);
		selectedWeapon.RecoveryRate = rate;
	}
	

	void setSelectBackground(Transform item)
	{
        StartCoroutine(cSetSelectBackground(item));
    }
    
    IEnumerator cSetSelectBackground (Transform item)
    {
        // On first use, the sprite is added to the item one depth above its "Bg" child, and its
        // name is Bg's sprite name plus "_s". For example, "item_bg" gives "item_bg_s".
        if (sprtSelectedBg == null)
        {
            UISprite itemBg = Util.utilizer.FindChildByName(item, "Bg").GetComponent<UISprite>();
            sprtSelectedBg = NGUITools.AddWidget<UISprite>(item.gameObject);
    	    sprtSelectedBg.depth = itemBg.depth + 1;
            sprtSelectedBg.atlas = itemBg.atlas;
            sprtSelectedBg.spriteName = itemBg.spriteName + "_s";
        }
        else
        {
            sprtSelectedBg.transform.parent = item;
        }
        sprtSelectedBg.transform.localPosition = Vector3.zero;
		
        // MakePixelPerfect runs one frame after the sprite is placed.
        yield return null;
        sprtSelectedBg.MakePixelPerfect();
    }
    
    IEnumerator cWriteToXml ()
	{
		WeaponCollectionXML collectionXml = new WeaponCollectionXML ();
		
		collectionXml.Weapons = listWeapons.ToArray();
		collectionXml.Save (Application.persistentDataPath + "/ NinjaLegend_WM.xml");
		yield return new WaitForSeconds(1);
		Util.utilizer.HideLoading();
		Util.utilizer.ShowNotice("Successfully saved data to '" + Application.persistentDataPath + "/ NinjaLegend_WM.xml'", Vector3.zero, GetComponent<UIPopUp>().ParentScreen);
		CanClick = true;
	}
	
	IEnumerator cReadFromXml ()
	{
		WeaponCollectionXML collectionXml =
			WeaponCollectionXML.Load(Application.persistentDataPath + "/ NinjaLegend_WM.xml");

		// When Load returns null, the coroutine stops without applying anything and re-enables the
		// buttons.
		if (collectionXml != null)
		{
			// Saved entries whose name matches no record are ignored. Records with no saved entry
			// keep their values. If two saved entries share a name, the later one wins.
			if(collectionXml.Weapons.Length> 0 )
			{
				// Saved entries are matched to the current list by name, so listWeapons keeps the
				// order and length of listWeaponResources.
				for (int i = 0; i < collectionXml.Weapons.Length; i++)
				{
					TinyWeapon saved = collectionXml.Weapons[i];
					for (int j = 0; j < listWeapons.Count; j++)
					{
						if (listWeapons[j].Name == saved.Name)
						{
							listWeapons[j].BaseDamage = saved.BaseDamage;
							listWeapons[j].DamageGrowthFactor = saved.DamageGrowthFactor;
							listWeapons[j].BaseStock = saved.BaseStock;
							listWeapons[j].RecoveryRate = saved.RecoveryRate;
						}
					}
				}
			}
		}
		else
		{
			CanClick = true;
			Util.utilizer.HideLoading();
			yield break;
		}
		yield return new WaitForSeconds(1);
		// cSave(false) copies the merged values onto the BaseWeapon components and closes the
		// popup.
		StartCoroutine(cSave(false));
		Util.utilizer.HideLoading();
	}
}
