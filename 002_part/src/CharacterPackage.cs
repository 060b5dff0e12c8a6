/*
 * Returns the first Characters entry whose NinjaCharacter has the given NinjaID, skipping entries
 * without that component, or null if none matches.
 */
using UnityEngine;

[AddComponentMenu("Game/Data/Characters/CharacterPackage")]
public class CharacterPackage : MonoBehaviour {
	
	
	public GameObject[] Characters;
	
	public GameObject GetCharacter(NinjaCharacter.NinjaIDs characterID) {
		for( int i=0; i<Characters.Length; i++ ) {
			if( Characters[i].GetComponent<NinjaCharacter>() != null && Characters[i].GetComponent<NinjaCharacter>().NinjaID == characterID ) {
				return Characters[i];
			}
		}
		return null;
	}
}
