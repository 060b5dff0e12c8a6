using UnityEngine;

/// <summary>
/// An item owned by the player.
/// </summary>
public class PlayerItem : ScriptableObject
{
    public BaseSupportItem.ItemIDs ID = BaseSupportItem.ItemIDs.Generic;

    /// <summary>
    /// Mirrors BaseSupportItem.Stock when saved.
    /// </summary>
    public int CurrentInStock = 0;
}
