/*
 * Pools coin and diamond pickups under this object and plays a short burst for each. A spawn takes
 * the newest ready instance or creates one, marks it in use, places it and flies it along an arc
 * while a delayed alpha tween fades it. When the arc ends, iTween calls prepareForRecycling on
 * this object. That method waits 1.5 s, returns the item to its ready list and deactivates it. The
 * Prespawn methods fill the ready lists in the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAssetsSpawner : MonoBehaviour {

	
	public GameObject CoinResource;
	public GameObject DiamondResource;
	
	private List<GameObject> coinReadyList 		= new List<GameObject>();
	private List<GameObject> coinInuseList 		= new List<GameObject>();
	
	private List<GameObject> diamondReadyList 	= new List<GameObject>();
	private List<GameObject> diamondInuseList 	= new List<GameObject>();
	
	/// <summary>
	/// Wait before each prespawned instance is created.
	/// </summary>
	private float spawnInterval			= 3f;
	/// <summary>
	/// Delay before the fade-out starts; diamonds add 0.5 on top.
	/// </summary>
	private float stayingDuration		= 1f;
	

	
	public enum CoinTypes { gold = 0, silver, bronze }
	
	public void PrespawnCoin(int amount) {
		if( CoinResource == null ) {
			CoinResource = Resources.Load("Prefabs/Object/Coin") as GameObject;
		}
		StartCoroutine( cSpawningCoin(amount) );
	}
	
	IEnumerator cSpawningCoin(int amount) {
		// Counts in-use items too, so prespawning stops when the whole pool reaches amount. With
		// amount 5 and 2 coins in use, three more are made, 3 s apart, taking 9 s.
		while( coinReadyList.Count + coinInuseList.Count < amount ) {
			yield return new WaitForSeconds(spawnInterval);
			GameObject coin = NGUITools.AddChild(gameObject, CoinResource);
			// Prespawned coins stay active and are parked 2000 units below their spawn spot.
			coin.transform.localPosition += new Vector3(0f, -2000f, 0f);
			coinReadyList.Add(coin);		
		}
	}
	
	public void PrespawnDiamond(int amount) {
		if( DiamondResource == null ) {
			DiamondResource = Resources.Load("Prefabs/Object/Diamond") as GameObject;
		}
		StartCoroutine( cSpawningDiamond(amount) );
	}
	
	IEnumerator cSpawningDiamond(int amount) {
		while( diamondReadyList.Count + diamondInuseList.Count < amount ) {
			yield return new WaitForSeconds(spawnInterval);
			GameObject diamond = NGUITools.AddChild(gameObject, DiamondResource);
			diamond.transform.localPosition += new Vector3(0f, -2000f, 0f);
			diamondReadyList.Add(diamond);		
		}
	}
	
	public void SpawnCoinAt(Vector3 localPos, CoinTypes type) {
		if( CoinResource == null ) {
			CoinResource = Resources.Load("Prefabs/Object/Coin") as GameObject;
		}
		GameObject itemIcon;
		if( coinReadyList.Count < 1 ) {
			itemIcon = NGUITools.AddChild(gameObject, CoinResource);			
			coinInuseList.Add(itemIcon);
		} else {
			// Takes from the end of the ready list; the Contains check keeps an item from being
			// listed twice in use.
			itemIcon = coinReadyList[coinReadyList.Count-1];
			if( !coinInuseList.Contains(itemIcon) ) { coinInuseList.Add(itemIcon); }
			coinReadyList.RemoveAt( coinReadyList.Count-1 );
		}
		
		itemIcon.transform.localPosition = localPos;
		
		switch(type) {
			case CoinTypes.gold:
				itemIcon.transform.localScale = new Vector3(1.6f, 1.6f, 1f);
				break;
			case CoinTypes.silver:
				itemIcon.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
				break;
			case CoinTypes.bronze:
				itemIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
				break;
		}
		animateItemIcon(itemIcon);
	}
	
	public void SpawnDiamondAt(Vector3 localPos) {
		if( DiamondResource == null ) {
			DiamondResource = Resources.Load("Prefabs/Object/Diamond") as GameObject;
		}
		GameObject itemIcon;
		if( diamondReadyList.Count < 1 ) {
			itemIcon = NGUITools.AddChild(gameObject, DiamondResource);			
			diamondInuseList.Add(itemIcon);
		} else {
			itemIcon = diamondReadyList[diamondReadyList.Count-1];
			if( !diamondInuseList.Contains(itemIcon) ) { diamondInuseList.Add(itemIcon); }
			diamondReadyList.RemoveAt( diamondReadyList.Count-1 );
		}
		
		itemIcon.transform.localPosition = localPos;
		
		animateItemIcon(itemIcon, 0.5f);
	}

	private void animateItemIcon(GameObject itemIcon, float additionalDelay = 0) {
		NGUITools.SetActive(itemIcon, true);
		
		TweenAlpha taIncreasingAlpha = TweenAlpha.Begin(itemIcon, 0.01f, 1.0f);
		taIncreasingAlpha.delay = 0f;
		
		Vector3 flyingDrift = itemIcon.transform.localPosition;
		// Landing point: x shifts by 100 minus 0 to 200, so roughly -100 to +100; y rises by 0 to
		// 60, and z drops by 10.
		flyingDrift.x += 100-NGUITools.RandomRange(0, 200);
		flyingDrift.y += NGUITools.RandomRange(0, 60);
		flyingDrift.z -= 10f;
		
		Vector3 flyingKeypoint = itemIcon.transform.localPosition;
		// The arc's peak sits a third of the way along x and 130 to 180 above the landing point.
		// For a 90 shift, the peak is 30 over.
		flyingKeypoint.x += (flyingDrift.x - flyingKeypoint.x)/3f;
		flyingKeypoint.y = flyingDrift.y + NGUITools.RandomRange(130, 180);
		iTween.MoveTo(itemIcon, iTween.Hash("movetopath", false, "path", new Vector3[]{ itemIcon.transform.localPosition, flyingKeypoint, flyingDrift }, "time", 0.6f, "islocal", true, "position", flyingDrift, "oncomplete", "prepareForRecycling", "oncompletetarget", gameObject, "oncompleteparams", itemIcon));
		StartCoroutine(cFadeOut(itemIcon, additionalDelay));
		
		if( itemIcon.GetComponent<AudioSource>() != null ) {
			NGUITools.PlaySound ( itemIcon.GetComponent<AudioSource>().clip, Util.utilizer.soundSize );
		}
	}
	
	IEnumerator cFadeOut(GameObject item, float additionalDelay) {
		// The 0.02 s wait lets the 0.01 s fade-in end first, since TweenAlpha.Begin reuses the
		// item's existing tween component.
		yield return new WaitForSeconds(0.02f);
		TweenAlpha mta = TweenAlpha.Begin(item, 0.3f, 0.0f);
		mta.delay = stayingDuration + additionalDelay;
	}
	
	void prepareForRecycling(GameObject item) {
		StartCoroutine( cPrepareForRecycling(item) );
	}
	IEnumerator cPrepareForRecycling(GameObject item) {
		yield return new WaitForSeconds(1.5f);
		recycle(item);
	}
	
	void recycle(GameObject item) {
		// Both pools are checked, so one callback serves coins and diamonds.
		if( coinInuseList.Contains(item) ) {
			coinInuseList.Remove(item);
			coinReadyList.Add(item);
		}
		if( diamondInuseList.Contains(item) ) {
			diamondInuseList.Remove(item);
			diamondReadyList.Add(item);
		}
		NGUITools.SetActive(item, false);
	}
}
