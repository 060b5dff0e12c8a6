/*
 * Holds every weapon prefab, ally and enemy alike, and answers queries over them. GetWeapon finds
 * one prefab by ID and side, returning the first match or null. Each list method scans the whole
 * Weapons array and keeps the entries that carry a BaseWeapon (or, for cost type, a BaseItem) and
 * pass its filters. It then orders the new list with WeaponListComparer. The filters combine side,
 * form, cost unit, tradability, ownership and unlock level, and none of them changes the prefabs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stores all the BaseWeapon game objects in the game.
/// </summary>
[AddComponentMenu("Game/Data/Weapons/WeaponPackage")]
public class WeaponPackage : MonoBehaviour
{
    /// <summary>
    /// Assigned in the Inspector and read in array order, so when an ID and side appear twice, the
    /// earlier entry wins in GetWeapon.
    /// </summary>
    public GameObject[] Weapons;

    public GameObject GetWeapon(BaseWeapon.WeaponID weaponId, BaseItem.ItemTypes weaponSide)
    {
        for (int i = 0; i < Weapons.Length; i++)
        {
            // Side matters as well as ID, so an ally weapon and an enemy weapon may share an ID.
            // Entries without a BaseWeapon are skipped before their BaseItem is read.
            if (Weapons[i].GetComponent<BaseWeapon>() != null &&
                Weapons[i].GetComponent<BaseWeapon>().weaponId ==weaponId &&
                Weapons[i].GetComponent<BaseItem>().ItemType == weaponSide)
            {
                return Weapons[i];
            }
        }
        return null;
    }

    
    /// <summary>
    /// Gets all weapons that are enemy or ally weapons.
    /// </summary>
    /// <returns>The weapons of side.</returns>
    /// <param name="weaponSide">Ally or enemy weapon.</param>
    public List<GameObject> GetWeaponsOfSide(BaseItem.ItemTypes weaponSide)
    {
        List<GameObject> listSortedWeapons = new List<GameObject>();
        for (int i = 0; i < Weapons.Length; i++)
        {
            if (Weapons[i].GetComponent<BaseWeapon>() != null &&
                Weapons[i].GetComponent<BaseItem>().ItemType == weaponSide)
            {
                listSortedWeapons.Add(Weapons[i]);
            }
        }
        // The returned list is built anew on each call, so callers may change it without touching
        // Weapons.
        if (listSortedWeapons.Count != 0)
        {
            listSortedWeapons.Sort(new WeaponListComparer());
        }
        return listSortedWeapons;
    }
    
    /// <summary>
    /// Returns ally weapons whose UnlockLevel equals unlockLevel exactly, not those at or below it,
    /// sorted like the other lists. A level no weapon uses gives an empty list.
    /// </summary>
    public List<GameObject> GetWeaponsUnlocked(int unlockLevel)
    {
        List<GameObject> listSortedWeapons = new List<GameObject>();
        for (int i = 0; i < Weapons.Length; i++)
        {
            if (Weapons[i].GetComponent<BaseWeapon>() != null &&
                Weapons[i].GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon &&
                Weapons[i].GetComponent<BaseWeapon>().UnlockLevel == unlockLevel)
            {
                listSortedWeapons.Add(Weapons[i]);
            }
        }
        if (listSortedWeapons.Count != 0)
        {
            listSortedWeapons.Sort(new WeaponListComparer());
        }
        return listSortedWeapons;
    }

    /// <summary>
    /// Gets all of the ally weapons of the given form. Filters tradable/untradable and already owned weapons into or out of the list.
    /// </summary>
    /// <returns>The weapons of the form.</returns>
    /// <param name="weaponForm">Weapon form.</param>
    /// <param name="costUnit">Cost unit.</param>
    /// <param name="includeOwnedWeapons">If set to <c>true</c> return owned weapons.</param>
    /// <param name="includeUntradable">If set to <c>true</c> return untradable weapons.</param>
    public List<GameObject> GetAllyWeaponsOfForm(BaseWeapon.WeaponForm weaponForm, BaseItem.CostUnits costUnit, bool includeOwnedWeapons = true, bool includeUntradable = true)
    {
        List<GameObject> listSortedWeapons = new List<GameObject>();
        for (int i = 0; i < Weapons.Length; i++)
        {
            if (Weapons[i].GetComponent<BaseWeapon>() != null && 
                Weapons[i].GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon)
            {
                // Reduces to includeUntradable or Tradable: with includeUntradable false, only
                // weapons marked Tradable pass.
                if (includeUntradable || (!includeUntradable && Weapons[i].GetComponent<BaseWeapon>().Tradable))
                {
                    // When owned weapons are included, a weapon of the right form passes if its
                    // cost unit matches or the player owns it, so owned weapons appear whatever
                    // they cost. Example: an owned Kunai priced in a different unit is listed for
                    // (Kunai, costUnit) here but dropped when includeOwnedWeapons is false.
                    if (includeOwnedWeapons)
                    {
                        if ((Weapons[i].GetComponent<BaseWeapon>().weaponForm == weaponForm &&
                            Weapons[i].GetComponent<BaseItem>().CostUnit == costUnit) ||
                            (Weapons[i].GetComponent<BaseWeapon>().weaponForm == weaponForm && Weapons[i].GetComponent<BaseItem>().PlayerOwned))
                        {
                            listSortedWeapons.Add(Weapons[i]);
                        }
                    }
                    else if (Weapons[i].GetComponent<BaseWeapon>().weaponForm == weaponForm &&
                             Weapons[i].GetComponent<BaseItem>().CostUnit == costUnit)
                    {
                        // Without owned weapons, only form and cost unit are tested, and ownership
                        // itself is not read here.
                        listSortedWeapons.Add(Weapons[i]);
                    }
                }
            }
        }
        if (listSortedWeapons.Count != 0)
        {
            listSortedWeapons.Sort(new WeaponListComparer());
        }
        return listSortedWeapons;
    }

    /// <summary>
    /// Same filters as GetAllyWeaponsOfForm, but it takes every form except Kunai and Shuriken.
    /// </summary>
    public List<GameObject> GetAllyMiscWeapons(BaseItem.CostUnits costUnit, bool includeOwnedWeapons = true, bool includeUntradable = true)
    {
        List<GameObject> listSortedWeapons = new List<GameObject>();
        for (int i = 0; i < Weapons.Length; i++)
        {
            if (Weapons[i].GetComponent<BaseWeapon>() != null && 
                Weapons[i].GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon)
            {
                if (includeUntradable || (!includeUntradable && Weapons[i].GetComponent<BaseWeapon>().Tradable))
                {
                    if (includeOwnedWeapons)
                    {
                        // Same rule as GetAllyWeaponsOfForm with the form test inverted: any form
                        // other than Kunai and Shuriken passes if its cost unit matches or, here,
                        // if BaseWeapon.PlayerOwned is set.
                        if (((Weapons[i].GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Kunai &&
                            Weapons[i].GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Shuriken) &&
                            Weapons[i].GetComponent<BaseItem>().CostUnit == costUnit) ||
                            ((Weapons[i].GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Kunai && 
                            Weapons[i].GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Shuriken) && Weapons[i].GetComponent<BaseWeapon>().PlayerOwned))
                        {
                            listSortedWeapons.Add(Weapons[i]);
                        }
                    }
                    else if ((Weapons[i].GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Kunai &&
                        Weapons[i].GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Shuriken)
                        && Weapons[i].GetComponent<BaseItem>().CostUnit == costUnit)
                    {
                        listSortedWeapons.Add(Weapons[i]);
                    }
                }
            }
        }
        if (listSortedWeapons.Count != 0)
        {
            listSortedWeapons.Sort(new WeaponListComparer());
        }
        return listSortedWeapons;
    }
    /// <summary>
    /// Unlike the form methods, cost unit is a hard filter here. Setting includeOwnedWeapons to
    /// false removes owned weapons outright instead of just dropping the ownership bypass.
    /// </summary>
    public List<GameObject> GetWeaponsOfCostType(BaseItem.CostUnits costUnit, bool includeOwnedWeapons = true, bool includeUntradable = true)
    {
        List<GameObject> listSortedWeapons = new List<GameObject>();
        for (int i = 0; i < Weapons.Length; i++)
        {
            // Only this method tests for a BaseItem rather than a BaseWeapon before reading the
            // weapon's data.
            if (Weapons[i].GetComponent<BaseItem>() != null && 
                Weapons[i].GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon &&
                Weapons[i].GetComponent<BaseItem>().CostUnit == costUnit)
            {
                if (includeUntradable || (!includeUntradable && Weapons[i].GetComponent<BaseItem>().Tradable))
                {
                    // With includeOwnedWeapons false, an entry passes only if PlayerOwned is
                    // false.
                    if (includeOwnedWeapons || (!includeOwnedWeapons && !Weapons[i].GetComponent<BaseItem>().PlayerOwned))
                    {
                        listSortedWeapons.Add(Weapons[i]);
                    }
                }
            }
        }
        // Sorting runs only when at least one weapon was collected, and the comparer decides the
        // order for every list method.
        if (listSortedWeapons.Count != 0)
        {
            listSortedWeapons.Sort(new WeaponListComparer());
        }
        return listSortedWeapons;
    }
	
}
