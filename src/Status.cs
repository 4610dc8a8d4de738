/*
 * Declares serializable game flow states, numbered from MainMenu 0 to Complete 4.
 */
using System;
using UnityEngine;

[Serializable]
public enum Status {
	MainMenu = 0,
	Renew,
	Start,
	Pause,
	Complete
}
