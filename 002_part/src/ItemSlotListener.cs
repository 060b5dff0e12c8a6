/*
 * Component that holds a reference to an assigned GameObject.
 */
using UnityEngine;

public class ItemSlotListener : MonoBehaviour {
    public GameObject AssignedItem;
}
