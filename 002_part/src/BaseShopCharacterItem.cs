/*
 * Shows a character entry in a shop: SetUp copies the name sprite from a NinjaCharacter object,
 * and PurchasedEffects plays the particles under ePurchased.
 */
using UnityEngine;

public class BaseShopCharacterItem : MonoBehaviour {

	public UISprite SprtName;
	public UISprite SprtIcon;
	public GameObject Character;
	public GameObject ePurchased;

	public void SetUp (GameObject character) {
		// Objects without a NinjaCharacter leave Character and the name sprite unchanged.
		if (character.GetComponent<NinjaCharacter>() != null) {
			Character = character;
			SprtName.spriteName = character.GetComponent<NinjaCharacter>().SprtName.spriteName;
			SprtName.MakePixelPerfect();
			NGUITools.SetActive(SprtName.gameObject, true);
		}
	}

	public void PurchasedEffects () {
		if (ePurchased != null) {
			// Only direct children of ePurchased are checked for a ParticleSystem.
			foreach (Transform node in ePurchased.transform) {
				if (node.GetComponent<ParticleSystem> () != null) {
					node.GetComponent<ParticleSystem> ().Play ();
				}
			}
		}
	}

	public void Activate () {

	}

	public void Deactivate () {

	}

	public void Selected () {

	}

	public void Unselected () {

	}
}
