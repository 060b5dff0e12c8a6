using UnityEngine;
[System.Serializable]
public partial class LightningTest : MonoBehaviour {
	public LineRenderer LR;
	public GameObject target;
	public float arcLength;
	public float arcVariation;
	public float inaccuracy;
	public LightningTest () {
		arcLength = 2.0f;
		arcVariation = 2.0f;
		inaccuracy = 1.0f;
	}
	/// <summary>
	/// Rebuilds the whole line every frame from this object's position, stepping towards the target
	/// until a vertex lands within 0.5 units of it.
	/// </summary>
	public virtual void Update () {
		var position = transform.position;
		var segment = 1;
		LR.SetPosition (0, transform.position);
		Vector3 arc;
		for (; Vector3.Distance(target.transform.position, position) > 0.5f; position = arc) {
			// The vertex count grows before each SetPosition, so the new index always exists.
			LR.SetVertexCount (segment + 1);
			arc = target.transform.position - position;
			arc.Normalize ();
			arc = Randomize (arc, inaccuracy);
			// The step length lies between arcLength * arcVariation and arcLength; with the
			// defaults, between 4 and 2.
			arc = arc * Random.Range (arcLength * arcVariation, arcLength);
			arc = arc + position;
			LR.SetPosition (segment, arc);
			segment++;
		}
	}
	/// <summary>
	/// Adds an offset of up to inaccuracy2 on each axis, then renormalizes, so zero inaccuracy
	/// keeps the direction.
	/// </summary>
	public virtual Vector3 Randomize (Vector3 v3, float inaccuracy2) {
		v3 = v3 + new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * inaccuracy2;
		v3.Normalize ();
		return v3;
	}
	public virtual void Main () {
	}
}
