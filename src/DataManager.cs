/*
 * Declares serializable enums for difficulty, store items and level progress.
 */
using System;
using UnityEngine;

[Serializable]
public enum GameDifficulty {
	Easy = 0,
	Normal,
	Hard,
	Survival
}

[Serializable]
public enum GameItem {
	// Array index, match store item index
	None = 1000,
	/// <summary>
	/// MatchEnd begins the zero-based indexes, while None at 1000 stays clear of them.
	/// </summary>
	MatchEnd = 0,
	ItemCount = 1,
	Watermelon = 2
}

[Serializable]
public enum GameLevelStatus {
	Locked = 0,
	NotComplete,
	Complete
}
