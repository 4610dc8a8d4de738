using System;
using UnityEngine;

// One level of one difficulty: its state in the saved progress, its targets, and the scores of the
// current sitting.
[Serializable]
public class GameLevelInfo {
	public GameDifficulty difficulty;
	public int level;
	public GameLevelStatus status = GameLevelStatus.Locked;
	public int targetScore;				// run distance to finish; -1 for survival
	public int targetTime;				// seconds; -1 for none
	public int achieveStar;
	public int bestScore;
	public int completeTimes;
	public int dressUnlocked;
	
	[NonSerialized]
	public int completeScore;
	[NonSerialized]
	public bool newBestScoreFlag;
	[NonSerialized]
	public int bestMatchScore = -1;		// best distance of this sitting; -1 for none
	[NonSerialized]
	public int checkPoint = GameConstants.KSurvivalCheckPointLength;	// distance of the next survival checkpoint
	[NonSerialized]
	public int checkPointComplete;		// survival checkpoints passed
	
	public virtual void ClearNewBestScoreFlag() {
		newBestScoreFlag = false;
	}
	
	public virtual void ClearBestMatch() {
		bestMatchScore = -1;
	}
	
	public virtual void RenewMatch() {
		checkPoint = GameConstants.KSurvivalCheckPointLength;
		checkPointComplete = 0;
	}
}
