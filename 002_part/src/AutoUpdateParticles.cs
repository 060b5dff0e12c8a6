using UnityEngine;

[ExecuteInEditMode]
public class AutoUpdateParticles : MonoBehaviour
{
	void Start()
	{
		// for iPhone5, speed of particle will be exceedingly fast
		// so this is fake fix how the real versing looks
		Component[] ps = Resources.FindObjectsOfTypeAll(typeof(ParticleSystem)) as Component[];

		// Covers every ParticleSystem in loaded scenes, including inactive ones. It also runs in edit mode.
		for (int i = 0; i < ps.Length; i++)
		{
			if (!ps[i].gameObject.scene.IsValid())
				continue;
			ps[i].transform.localScale = new Vector3(600, 600, 600);
		}
	}
}
