/*
 * Places life and booster pickups along a level's platforms. SetDifficulty picks how many of each
 * kind the level gets and chooses their targets as fractions of the course length. Each time a
 * platform is generated, OnPlatformGenerated checks every kind's next target. Once the platform's
 * end has reached that target, an item is placed on the tile nearest to it. Item records outlive
 * their objects: Clear destroys the objects, Renew rebuilds them at the same spots, and Reset
 * throws the records away.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;
using Extensions = UnityScript.Lang.Extensions;

[Serializable]
public class PlatformItemInfo {
	public GameObject item;
	public PlatformItemType type;
	public Vector3 pos;
}

[Serializable]
public class ItemDistributionInfo {
	public PlatformItemType type;
	public float[] dist;
	/// <summary>
	/// Index of the last target in dist that has already been spawned; -1 means none yet.
	/// </summary>
	public int adv = -1;
}

[Serializable]
public class PlatformItemGenerator : MonoBehaviour {
	public GameLogic gameLogic;
	public GameObject[] itemPrefabs;
	public GameObject itemPickupEffectPrefab;
	
	/// <summary>
	/// One record per spawned item, including items already picked up or cleared.
	/// </summary>
	private Array allItems;
	private Array itemDistInfo;
	
	public virtual void Awake() {
		allItems = new Array();
		itemDistInfo = new Array();
	}
	
	public virtual void SetDifficulty(GameLevelInfo info) {
		// With no prefabs it returns before clearing, so any earlier distribution is left in
		// place.
		if (Extensions.get_length(itemPrefabs) == 0) return;
		
		itemDistInfo.Clear();
		
		// get chance percentages for all different types and for all difficulty levels and game levels
		float lifeChanceStart = -1;
		float lifeChanceEnd = -1;
		float boosterChanceStart = -1;
		float boosterChanceEnd = -1;
		float ratio;
		// Level position from 0 to 1 across the available levels. At ratio 0 the normal thresholds
		// are 0.75 and 0.85, and at ratio 1 they are 0.6 and 0.8.
		if (GameConstants.IsLiteVersion())
			ratio = 1.0f * info.level / (GameConstants.KLiteAvailLevel - 1);
		else
			ratio = 1.0f * info.level / (GameConstants.KMaxLevel - 1);
		if (info.difficulty == GameDifficulty.Easy) {
			// These levels use thresholds 0.1 and 0.5, which give a 10% chance of no item, 40% of
			// one and 50% of two. The other levels at ratio 0 give 75%, 10% and 15%.
			if (info.level == 0 || info.level == 2 || info.level == 6) {
				lifeChanceStart = 0.1f; lifeChanceEnd = 0.5f;
				boosterChanceStart = 0.1f; boosterChanceEnd = 0.5f;
			} else {
				lifeChanceStart = Mathf.Lerp(0.75f, 0.6f, ratio);
				lifeChanceEnd = Mathf.Lerp(0.85f, 0.8f, ratio);
				boosterChanceStart = Mathf.Lerp(0.75f, 0.6f, ratio);
				boosterChanceEnd = Mathf.Lerp(0.85f, 0.8f, ratio);
			}
		} else if (info.difficulty == GameDifficulty.Normal) {
			if (info.level == 4 || info.level == 12) {
				lifeChanceStart = 0.1f; lifeChanceEnd = 0.5f;
				boosterChanceStart = 0.1f; boosterChanceEnd = 0.5f;
			} else {
				lifeChanceStart = Mathf.Lerp(0.75f, 0.6f, ratio);
				lifeChanceEnd = Mathf.Lerp(0.85f, 0.8f, ratio);
				boosterChanceStart = Mathf.Lerp(0.75f, 0.6f, ratio);
				boosterChanceEnd = Mathf.Lerp(0.85f, 0.8f, ratio);
			}
		} else if (info.difficulty == GameDifficulty.Hard) {
			if (info.level == 3) {
				lifeChanceStart = 0.1f; lifeChanceEnd = 0.5f;
				boosterChanceStart = 0.1f; boosterChanceEnd = 0.5f;
			} else {
				lifeChanceStart = Mathf.Lerp(0.75f, 0.6f, ratio);
				lifeChanceEnd = Mathf.Lerp(0.85f, 0.8f, ratio);
				boosterChanceStart = Mathf.Lerp(0.75f, 0.6f, ratio);
				boosterChanceEnd = Mathf.Lerp(0.85f, 0.8f, ratio);
			}
		}

		// A difficulty that matches no branch leaves the thresholds at -1, so the count stays 0.
		int lifeCount = 0;
		if (lifeChanceStart > 0 && lifeChanceEnd > 0) {
			float x = UnityEngine.Random.value;
			if (x < lifeChanceStart)
				lifeCount = 0;
			else if (x >= lifeChanceStart && x < lifeChanceEnd)
				lifeCount = 1;
			else
				lifeCount = 2;
		}
		int boosterCount = 0;
		if (boosterChanceStart > 0 && boosterChanceEnd > 0) {
			float x = UnityEngine.Random.value;
			if (x < boosterChanceStart)
				boosterCount = 0;
			else if (x >= boosterChanceStart && x < boosterChanceEnd)
				boosterCount = 1;
			else
				boosterCount = 2;
		}
		
		// Both kinds are always added. A count of 0 gives a null dist, which OnPlatformGenerated
		// skips.
		ItemDistributionInfo lifeDistInfo = new ItemDistributionInfo();
		lifeDistInfo.type = PlatformItemType.Life;
		lifeDistInfo.dist = MakeItemDistribution(lifeCount);
		itemDistInfo.Add(lifeDistInfo);
		ItemDistributionInfo boosterDistInfo = new ItemDistributionInfo();
		boosterDistInfo.type = PlatformItemType.Booster;
		boosterDistInfo.dist = MakeItemDistribution(boosterCount);
		itemDistInfo.Add(boosterDistInfo);
	}
	
	/// <summary>
	/// Destroys every item object and drops all records, unlike Clear, which keeps them.
	/// </summary>
	public virtual void Reset() {
		if (allItems != null) {
			for (int i = 0; i < allItems.length; ++i) {
				PlatformItemInfo item = allItems[i] as PlatformItemInfo;
				Destroy(item.item);
			}
			allItems.Clear();
		}
	}
	
	public virtual void Clear() {
		if (allItems != null) {
			for (int i = 0; i < allItems.length; ++i) {
				PlatformItemInfo item = allItems[i] as PlatformItemInfo;
				if (item.type != PlatformItemType.None && item.item != null) {
					Destroy(item.item);
					item.item = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Recreates every record whose object is gone, including items that were picked up, because
	/// ItemPickup clears info.item.
	/// </summary>
	public virtual void Renew() {
		if (allItems != null) {
			for (int i = 0; i < allItems.length; ++i) {
				PlatformItemInfo item = allItems[i] as PlatformItemInfo;
				if (item.type != PlatformItemType.None && item.item == null)
					item.item = CreateOneItem(item);
			}
		}
	}
	
	/// <summary>
	/// At most one item per kind is placed for each platform, because only target adv+1 is checked.
	/// Example: totalLength 200, start x 0 and end x 60 give 0.3. With dist [0.25, 0.7] and adv -1,
	/// adv becomes 0 and an item is placed, while 0.7 waits for a later platform.
	/// </summary>
	public virtual void OnPlatformGenerated(PlatformInfo pinfo, float totalLength) {
		if (Extensions.get_length(itemPrefabs) == 0) return;
		
		float potentialPos = (pinfo.endPos.x - gameLogic.platformStartPoint.x) / totalLength;
		for (int i = 0; i < itemDistInfo.length; ++i) {
			ItemDistributionInfo idinfo = itemDistInfo[i] as ItemDistributionInfo;
			if (idinfo.dist != null && idinfo.adv < Extensions.get_length(idinfo.dist) - 1) {
				int vpos = idinfo.adv + 1;
				if (idinfo.dist[vpos] <= potentialPos) {
					idinfo.adv = vpos;
					GenerateOneItemOnPlatforms(idinfo, pinfo.tiles, totalLength);
				}
			}
		}
	}
	
	/// <summary>
	/// Splits 0..1 into count equal slices and picks a random point in each, then maps it into
	/// 0.1..0.9, so the targets come out ascending. Example: with count 2, the first target falls
	/// in 0.1..0.5 and the second in 0.5..0.9.
	/// </summary>
	private float[] MakeItemDistribution(int count) {
		if (count <= 0)
			return null;
		
		float distStart = 0.1f;
		float distEnd = 0.9f;
		float[] dist = new float[count];
		for (int i = 0; i < count; ++i)
			dist[i] = distStart + UnityEngine.Random.Range(1f*i/count, 1f*(i+1)/count) * (distEnd - distStart);
		
		return dist;
	}
	
	/// <summary>
	/// Picks the first tile whose course fraction reaches the current target, or the last tile if
	/// none does. It then keeps whichever of that tile and the one before it is nearer to the
	/// target; on a tie the later tile wins.
	/// </summary>
	private void GenerateOneItemOnPlatforms(ItemDistributionInfo dinfo, Array ptiles, float totalLength) {
		int guessIndex = 0;
		int finalIndex;
		for (int matchIndex = 0; matchIndex < ptiles.length; ++matchIndex) {
			guessIndex = matchIndex;
			PlatformTileInfo tinfo = ptiles[matchIndex] as PlatformTileInfo;
			float pos = (tinfo.pos.x - gameLogic.platformStartPoint.x) / totalLength;
			if (pos >= dinfo.dist[dinfo.adv]) {// found a match
				break;
			}
		}
		if (guessIndex > 0) {
			int guessIndexLag = guessIndex - 1;
			float guessPosLead = ((ptiles[guessIndex] as PlatformTileInfo).pos.x - gameLogic.platformStartPoint.x) / totalLength;
			float guessPosLag = ((ptiles[guessIndexLag] as PlatformTileInfo).pos.x - gameLogic.platformStartPoint.x) / totalLength;
			if (Mathf.Abs(guessPosLag - dinfo.dist[dinfo.adv]) < Mathf.Abs(guessPosLead - dinfo.dist[dinfo.adv]))
				finalIndex = guessIndexLag;
			else
				finalIndex = guessIndex;
		} else
			finalIndex = guessIndex;
		PlatformTileInfo finalTile = ptiles[finalIndex] as PlatformTileInfo;
		PlatformItemInfo info = new PlatformItemInfo();
		allItems.Add(info);
		// The item sits 3 units left of the tile and is raised 2 on a SlopeDown tile, 0 on a
		// SlopeUp tile and 1 otherwise.
		info.pos = finalTile.pos + new Vector2(-3, finalTile.type == PlatformType.SlopeDown ? 2 : finalTile.type == PlatformType.SlopeUp ? 0 : 1);
		info.type = dinfo.type;
		info.item = CreateOneItem(info);
	}
	
	private GameObject CreateOneItem(PlatformItemInfo info) {
		// The prefab index is the type value minus one, so type 1 uses itemPrefabs[0].
		GameObject newObject = Instantiate(itemPrefabs[(int)(info.type - 1)]) as GameObject;
		newObject.transform.parent = transform;
		newObject.transform.localPosition = info.pos;
		ItemPickup ip = newObject.GetComponent(typeof(ItemPickup)) as ItemPickup;
		// Prefabs without an ItemPickup still spawn but never report a pickup.
		if (ip != null) {
			ip.gameLogic = gameLogic;
			ip.info = info;
			ip.effect = itemPickupEffectPrefab;
		}
		return newObject;
	}
	
	private void PrintDistribution() {
		string buffer = null;
		for (int i = 0; i < itemDistInfo.length; ++i) {
			ItemDistributionInfo idinfo = itemDistInfo[i] as ItemDistributionInfo;
			if (idinfo.type == PlatformItemType.Life)
				buffer = "Life Distribution: ";
			else if (idinfo.type == PlatformItemType.Booster)
				buffer = "Booster Distribution: ";
			else
				continue;
			
			if (idinfo.dist != null) {
				for (int j = 0; j < Extensions.get_length(idinfo.dist); ++j)
					buffer = buffer + string.Empty + idinfo.dist[j] + ", ";
			} else
				buffer = buffer + "<none>";
			Debug.Log(buffer);
		}
	}
}
