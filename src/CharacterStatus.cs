/*
 * Defines serializable character states, grouped into hexadecimal value blocks.
 */
using System;
using UnityEngine;

[Serializable]
public enum CharacterStatus {
	Normal = 0,
	Pause,
	LastStatus,
	AutoRun = 0x00000010,
	/// <summary>
	/// Implicit values follow AutoRun, giving 0x11 and then 0x12.
	/// </summary>
	AutoRunNoJump,
	AutoRunNoFallBoost,
	FallCliff = 0x00000020,
	SaveLife = 0x00000040,
	NoControl = 0x00000080,
	Win = 0x00000200
}
