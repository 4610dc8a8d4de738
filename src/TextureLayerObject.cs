/*
 * Declares serializable texture layer animation bit values and flip types.
 */
using System;
using UnityEngine;

[Serializable]
public enum TextureLayerAnimType {
	None = 0,
	Move = 1,
	Scale = 2,
	Fade = 4
}

[Serializable]
public enum TextureLayerFlipType {
	None = 0,
	Horizontal,
	Vertical
}
