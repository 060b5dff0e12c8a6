/*
 * Component that holds a FingerID field with a default of -2.
 */
using UnityEngine;


public class ItemPackListener : MonoBehaviour {
    public int FingerID = -2;
}
