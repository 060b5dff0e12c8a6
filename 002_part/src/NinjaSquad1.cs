/*
 * Destroys the squad object one second after its last child is gone. The flag stops it from
 * scheduling this more than once.
 */
using UnityEngine;

public class NinjaSquad1 : BaseNinjaSquad
{
	private bool autoDestroyStarted;
	
	public NinjaSquad1()
	{
	}
	
	private void Update()
	{
		if (transform.childCount < 1 && !autoDestroyStarted)
		{
			autoDestroyStarted = true;
			autoDestroy();
		}
	}
	
	private void autoDestroy()
	{
		Destroy(this.gameObject, 1);
	}
}
