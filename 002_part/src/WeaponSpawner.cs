/*
 * Holds two empty lists of homing-piece objects: one in use, one ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponSpawner : MonoBehaviour {	

	List<GameObject> listHomingPieceInUse 	= new List<GameObject>();
	List<GameObject> listHomingPieceReady 	= new List<GameObject>();
}
