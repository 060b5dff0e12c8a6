/*
 * Holds the support item prefabs and finds one by ID with a linear scan over the Items array.
 */
using UnityEngine;

/// <summary>
/// Stores all the BaseSupportItem game objects in the game.
/// </summary>
[AddComponentMenu("Game/Data/Items/ItemPackage")]
public class ItemPackage : MonoBehaviour
{

    public GameObject[] Items;

    public ItemPackage()
    {
    }

    public GameObject GetItem(BaseSupportItem.ItemIDs itemId)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            // Entries lacking a BaseSupportItem are skipped, and the first matching ID wins.
            if (Items[i].GetComponent<BaseSupportItem>() != null &&
                Items[i].GetComponent<BaseSupportItem>().ItemID == itemId)
            {
                return Items[i];
            }
        }
        return null;
    }
}
