using System.Linq;
using UnityEngine;
using Xunit;

// What the battle tests share: the battle on screen, an enemy that can be hit now, a throw at it, and fighting on.
static class Fight
{
	public static Battle Battle { get { return Util.utilizer.goTargetScreen.GetComponent<Battle>(); } }

	// An enemy in place (no longer flying in or out) that can be hit, by name or any.
	public static BaseEnemy Hittable(string name = null)
	{
		return Object.FindObjectsOfType(typeof(BaseEnemy)).Cast<BaseEnemy>()
			.FirstOrDefault(e => (name == null || e.name == name) && e.CanBeHit && e.CurrentHP > 0 && e.GetComponent<iTween>() == null);
	}

	// A swipe from the bottom of the screen to where the target is.
	public static void ThrowAt(TestGame game, Component target)
	{
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(target.transform.position);
		Assert.Equal("", game.Do("swipe 400,100 " + (int)p.x + "," + (int)p.y));
	}

	// Runs the battle until the condition holds, throwing at every enemy that can be hit as it comes.
	public static bool FightUntil(TestGame game, System.Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += 0.4f)
		{
			if (condition()) return true;
			BaseEnemy enemy = Hittable();
			if (enemy != null && !Battle.Over) ThrowAt(game, enemy);
			else game.Do("wait 0.4");
		}
		return condition();
	}
}
