using UnityEngine;

/// <summary>
/// A ninja weapon owned by the player.
/// </summary>
public class PlayerWeapon : ScriptableObject
{
    public BaseWeapon.WeaponID ID = BaseWeapon.WeaponID.Generic;

    public int Level = 1;

    /// <summary>
    /// Four bonus stat slots, copied to and from BaseWeapon.BonusStats.
    /// </summary>
    public int[] BonusStats = new int[4] {0,0,0,0};
}
