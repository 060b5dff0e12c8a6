using UnityEngine;

/// <summary>
/// Homing missile.
/// </summary>
public class HomingMissile : MonoBehaviour {

	/// <summary>
	/// Explodes at.
	/// </summary>
	/// <param name="localPos">Local position.</param>
	public void ExplodeAt(Vector3 localPos, BaseWeapon missileSource) {

		// Each piece gets the source's damage times PieceDamageMultiplier, truncated to int; 30
		// damage with 0.5 gives 15.
		for (int i = 0; i < missileSource.NumberOfPieces; i++) {
			GameObject piece = NGUITools.AddChild(gameObject, missileSource.Piece);
			if(piece.GetComponent<BaseWeapon>() != null) {
				piece.GetComponent<BaseWeapon>().Initialize(0);
				piece.GetComponent<BaseWeapon>().BaseDamage = (int)(missileSource.Damage * missileSource.PieceDamageMultiplier);
				if(missileSource.Level > 4) {
					piece.SendMessage("manuallyEnableE05", SendMessageOptions.DontRequireReceiver);
				}

				//Let the pieces fly around first
				float angleInDegree = i * 360f / missileSource.NumberOfPieces + NGUITools.RandomRange(0, 360 / missileSource.NumberOfPieces);
				piece.transform.localEulerAngles = new Vector3(0, 0, angleInDegree);
				float angleInRadian = Mathf.PI * (angleInDegree + 90) / 180;
				// Speed varies by up to 25 either side of PieceSpeed.
				float pieceSpeed = missileSource.PieceSpeed + 25 - NGUITools.RandomRange(0, 50);
				piece.transform.localPosition = localPos + new Vector3(20 * Mathf.Cos(angleInRadian), 20 * Mathf.Sin(angleInRadian), piece.transform.localPosition.z);


				//Then fly to the target
				GameObject tempTarget = null;
				// Null entries are removed from the battle list in place; j steps back so the
				// shifted entry is not skipped.
				BetterList<GameObject> availableEnemies = new BetterList<GameObject>();
				for(int j = 0; j < transform.root.GetComponent<Battle>().EnemiesInBattle.size; j++) {
					if(transform.root.GetComponent<Battle>().EnemiesInBattle[j] != null) {
						if(transform.root.GetComponent<Battle>().EnemiesInBattle[j].GetComponent<BaseEnemy>() != null && transform.root.GetComponent<Battle>().EnemiesInBattle[j].GetComponent<BaseEnemy>().CanBeHit) {
							availableEnemies.Add(transform.root.GetComponent<Battle>().EnemiesInBattle[j]);
						}
					} else {
						transform.root.GetComponent<Battle>().EnemiesInBattle.RemoveAt(j);
						j--;
					}
				}
				if(availableEnemies.size > 0) {
					// Extra pieces pick at random; RandomRange here is called with size - 1 as the
					// upper bound.
					if(availableEnemies.size > i) { //if there are more enemies on the screen than the number of missile pieces, let the first x pieces hit x enemies; the rest will hit the enemies randomly
						tempTarget = availableEnemies[i];
					} else {
						tempTarget = availableEnemies[NGUITools.RandomRange(0, availableEnemies.size - 1)];
					}
				}

				if(tempTarget != null) {
					//Predict where the enemy will be after some delay
					Vector3 enemyFuturePos =  tempTarget.transform.localPosition + new Vector3(100 - NGUITools.RandomRange(0, 200), 100 - NGUITools.RandomRange(0, 200), 0);
					
					//Make sure distance: missile to piece >= distance: piece to target
					if(pieceSpeed > Vector3.Distance(piece.transform.localPosition, enemyFuturePos)) {
						// Capping speed keeps the turn point no farther from the piece than the
						// aim point is.
						pieceSpeed = Vector3.Distance(piece.transform.localPosition, enemyFuturePos);
					}
					Vector3 curveApex = new Vector3(piece.transform.localPosition.x + pieceSpeed * Mathf.Cos(angleInRadian), piece.transform.localPosition.y + pieceSpeed * Mathf.Sin(angleInRadian), piece.transform.localPosition.z); //the point that the pieces make a turn
					//Use a symmetric axis to cale the future position of the piece
					Vector3 futurePos = new Vector3(enemyFuturePos.x + (enemyFuturePos.x - curveApex.x) * 2, enemyFuturePos.y + (enemyFuturePos.y - curveApex.y) * 2, piece.transform.localPosition.z);

					//Draw a curve for the piece to fly
					iTween.MoveTo(piece, iTween.Hash("movetopath", false, "path", new Vector3[] { piece.transform.localPosition, 
						      curveApex, enemyFuturePos, futurePos }, 
					              "speed", 500 * NGUITools.RandomRange(6, 10), "easetype", iTween.EaseType.linear,
					              "islocal", true, "onupdate", "fixPieceAngle", "onupdatetarget", gameObject, "onupdateparams", piece,
					              "position", futurePos, "oncomplete", "selfDestruct", "oncompletetarget", gameObject, "oncompleteparams", piece));
				} else {
					//If no available enemies, just let the pieces die out
					piece.GetComponent<BaseWeapon>().XSpeed = pieceSpeed * Mathf.Cos(angleInRadian) / 2;
					// With no target the piece keeps drifting outward at half speed along its
					// spread angle.
					piece.GetComponent<BaseWeapon>().YSpeed = pieceSpeed * Mathf.Sin(angleInRadian) / 2;
				}
			}

		}
	}

	/// <summary>
	/// Fixes the angle of the pieces
	/// </summary>
	/// <param name="piece">Piece.</param>
	private void fixPieceAngle(GameObject piece) {
		BaseWeapon pieceBase = piece.GetComponent<BaseWeapon>();
		if(pieceBase != null) {
			// Points the piece along its movement since the last update; the -90 aligns the
			// sprite's forward direction.
			piece.transform.localEulerAngles = new Vector3(0, 0, Util.utilizer.DistanceToAngleInDegree(piece.transform.position.y - pieceBase.LastPos.y, piece.transform.position.x - pieceBase.LastPos.x) - 90);
			pieceBase.LastPos = piece.transform.position;
		}
	}

	/// <summary>
	/// When the pieces are finished the trip, they will fade out.
	/// </summary>
	/// <param name="missile">Missile.</param>
	private void selfDestruct(GameObject missile) {
		// Damage and collisions stop before the 0.3 second fade so a fading piece cannot hit;
		// destruction follows at 0.5 seconds.
		if(missile != null && missile.GetComponent<BaseWeapon>() != null) {
			missile.GetComponent<BaseWeapon>().CanCauseDamage = false;
			missile.GetComponent<BaseWeapon>().SelfControl = false;
			if(missile.GetComponent<Collider>() != null) {
				missile.GetComponent<Collider>().enabled = false;
			}
			TweenAlpha.Begin(missile, 0.3f, 0);
			Destroy(missile, 0.5f);
		}
	}
}
