/*
 * An EnemyShuriken whose only addition is a public UISprite field, SprtAvatar.
 */
using UnityEngine;

public class Boss11Blade : EnemyShuriken {
	public UISprite SprtAvatar;
}
