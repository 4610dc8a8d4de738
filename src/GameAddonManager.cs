using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

// The chicken's dresses and what makes them available: dress 0 always, dresses 1, 2 and 3 once
// every Easy, Normal and Hard level is complete, dress 4 once the survival best reaches 8000.
[Serializable]
public class GameAddonManager : MonoBehaviour {
	public GameLevelManager gameLevelManager;
	
	private bool[] dressAvail;
	private bool[] latestUnlocked;
	
	public virtual void Start() {
		GetDressAvailable();
	}
	
	public virtual bool[] GetDressAvailable() {
		if (dressAvail == null)
			dressAvail = CheckDressAvailable();
		return dressAvail;
	}
	
	// Recomputes the dresses after a level or checkpoint and keeps those that became available.
	public virtual void OnLevelUpdate() {
		bool[] last = GetDressAvailable();
		bool[] now = CheckDressAvailable();
		bool[] unlocked = new bool[now.Length];
		bool any = false;
		for (int i = 0; i < now.Length; ++i) {
			unlocked[i] = now[i] && !last[i];
			if (unlocked[i]) any = true;
		}
		dressAvail = now;
		latestUnlocked = any ? unlocked : null;
	}
	
	// The dresses the last OnLevelUpdate made available, or null.
	public virtual bool[] GetLatestUnlockedDress() {
		return latestUnlocked;
	}
	
	private bool[] CheckDressAvailable() {
		bool[] avail = new bool[GameConstants.KDressCount];
		Array levels = gameLevelManager.GetGameLevel();
		avail[0] = true;
		avail[1] = IsAllComplete(levels[(int)GameDifficulty.Easy] as Array);
		avail[2] = IsAllComplete(levels[(int)GameDifficulty.Normal] as Array);
		avail[3] = IsAllComplete(levels[(int)GameDifficulty.Hard] as Array);
		GameLevelInfo survival = (levels[(int)GameDifficulty.Survival] as Array)[0] as GameLevelInfo;
		avail[4] = survival.bestScore >= 8000 || survival.bestMatchScore >= 8000;
		return avail;
	}
	
	private bool IsAllComplete(Array levels) {
		for (int i = 0; i < levels.length; ++i) {
			if ((levels[i] as GameLevelInfo).status != GameLevelStatus.Complete)
				return false;
		}
		return true;
	}
}
