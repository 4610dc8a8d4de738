/*
 * Plain serializable records for generated platforms: one per tile (type and position), danger
 * offsets, and each platform's start, end, lowest point, bridge objects, danger type and its list
 * of tiles.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class DangerPlatformPattern {
	public PlatformType type;
	public Vector2 offset;
}

[Serializable]
public class PlatformTileInfo {
	public PlatformType type;
	public Vector2 pos;
}

[Serializable]
public class PlatformInfo {
	public GameObject platform;
	public Vector3 startPos;
	public Vector3 endPos;
	public Vector2 lowestPos;
	public Array tiles = new Array();
	public GameObject bridge;
	public GameObject[] subbridges;
	public int dangerType;
	
	/// <summary>
	/// Appends a new record to tiles in call order; duplicates are kept, and the item generator
	/// later scans this list by index.
	/// </summary>
	public virtual void AddTileInfo(PlatformType type, Vector2 pos) {
		PlatformTileInfo info = new PlatformTileInfo();
		info.type = type;
		info.pos = pos;
		tiles.Add(info);
	}
}
