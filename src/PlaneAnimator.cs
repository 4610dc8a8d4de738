/*
 * Declares serializable plane animation types, shake types and flip types.
 */
using System;
using UnityEngine;

[Serializable]
public enum PlaneAnimType {
	None = 0,
	/// <summary>
	/// Animation type values are powers of two, so Move and Scale OR-ed give 5.
	/// </summary>
	Move = 1,
	Rotate = 2,
	Scale = 4,
	Fade = 8
}

[Serializable]
public enum PlaneAnimShakeType {
	Horizontal,
	Vertical,
	Circular
}

[Serializable]
public enum PlaneFlipType {
	None = 0,
	Horizontal,
	Vertical
}
