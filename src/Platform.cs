/*
 * Declares serializable enums for platform types and platform item types.
 */
using System;
using UnityEngine;

[Serializable]
public enum PlatformType{
	None = 0,
	Flat,
	SlopeDown,
	SlopeUp,
	All
}

[Serializable]
public enum PlatformItemType{
	None,
	Life,
	Booster
}
