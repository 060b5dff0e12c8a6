/*
 * A support item whose Activate applies EffectAmount to the Battle component on goBattle, chosen
 * by SupportField, then consumes one unit. Nothing happens, consumption included, when goBattle
 * has no Battle component or the field is Passive.
 */
using UnityEngine;

public class Pill : BaseSupportItem {

	public void Activate(GameObject goBattle) {
		// Go into different type.
		switch (this.SupportField) {
			// Recovery HP
			case SupportFields.HP:
				// It seems that only battle can get call.
				if (goBattle.GetComponent<Battle> () != null) {
					// Amounts below 1 are fractions of playerData.HP: 0.99 sets PlayerHP to the
					// full HP, and 0.3 with HP 200 adds 60. Amounts of 1 or more are added as flat
					// HP.
					if (this.EffectAmount < 1) {
						// Recoverd all.
						if(this.EffectAmount == 0.99f) {
							goBattle.GetComponent<Battle>().PlayerHP = Util.utilizer.playerData.HP;
						}
						// Recoverd something.
						else {
							goBattle.GetComponent<Battle>().PlayerHP += (int)(this.EffectAmount * Util.utilizer.playerData.HP);
						}
					}
					else {
						goBattle.GetComponent<Battle>().PlayerHP += (int)this.EffectAmount;
					}

					this.Consume();
				}
			break;

			case SupportFields.SP:
				if (goBattle.GetComponent<Battle> () != null) {
					// Only amounts of 1 or more raise SkillPower, but the pill is consumed either
					// way.
					if (!(this.EffectAmount < 1)) {
						goBattle.GetComponent<Battle>().SkillPower += (int)this.EffectAmount;
					}
					
					this.Consume();
				}
			break;

			case SupportFields.WeaponCurrentStock:
				if (goBattle.GetComponent<Battle> () != null) {
					goBattle.GetComponent<Battle>().MaximizeWeaponStock(this.EffectAmount);
					
					this.Consume();
				}
			break;
		}
	}
}
