using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders weapons for display: non-null before null, owned before unowned, then lower UnlockLevel
/// first, then Shuriken form first, then lower weaponId first.
/// </summary>
public class WeaponListComparer: IComparer<GameObject>
{
	public int Compare (GameObject x, GameObject y)
	{
		// Null entries sort to the end; two nulls compare equal.
		if (x == null)
		{
			if (y == null)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
		else
		{
			if (y == null)
			{
				return -1;
			}
			else
			{
				// Assumes both objects carry a BaseWeapon; a missing component throws here.
				if (x.GetComponent<BaseWeapon>().PlayerOwned == y.GetComponent<BaseWeapon>().PlayerOwned)
				{
					if (x.GetComponent<BaseWeapon>().UnlockLevel == y.GetComponent<BaseWeapon>().UnlockLevel)
					{
						if (x.GetComponent<BaseWeapon>().weaponForm == y.GetComponent<BaseWeapon>().weaponForm)
						{
							if (x.GetComponent<BaseWeapon>().weaponId == y.GetComponent<BaseWeapon>().weaponId)
							{
								return 0;
							}
							else
							{
								if (x.GetComponent<BaseWeapon>().weaponId > y.GetComponent<BaseWeapon>().weaponId)
								{
									return 1;
								}
								else
								{
									return -1;
								}
							}
						}
						else
						{
							// With forms differing, only Shuriken gets precedence, so two different
							// non-Shuriken forms compare by which one is x rather than by rank.
							if (x.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Shuriken)
							{
								return -1;
							}
							else
							{
								return 1;
							}
						}
					}
					else
					{
						if (x.GetComponent<BaseWeapon>().UnlockLevel > y.GetComponent<BaseWeapon>().UnlockLevel)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}
				}
				else
				{
					if (x.GetComponent<BaseWeapon>().PlayerOwned == true)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
			}
		}
	}
}
