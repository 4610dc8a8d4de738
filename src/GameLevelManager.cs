/*
 * Keeps the player's progress across difficulties as a nested UnityScript Array: index 0 is Easy,
 * 1 Normal, 2 Hard and 3 Survival, and each slot holds an Array of GameLevelInfo entries. In the
 * lite build, slots 1 to 3 each hold one locked Survival entry instead. GetGameLevel builds this
 * table lazily: it lays down defaults, overlays the "save.dat" text file, then derives abilities,
 * per-difficulty completion flags and achievements, and writes the file back in the 1.1 format.
 * Getters for the current level call GetGameLevel first so that setup has happened.
 * OnCurrentLevelComplete and SetCurGameLevel change progress and save at once, keeping the file in
 * step with memory.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[Serializable]
public class GameLevelManager : MonoBehaviour {
	/// <summary>
	/// Each element is an Array of GameLevelInfo indexed by level number; the outer index is a
	/// GameDifficulty cast to int.
	/// </summary>
	private Array m_gameLevel;                 // Array of GameLevelInfo
	private GameLevelInfo m_curGameLevel;      // cur play level, either from new play, or read from file
	private GameLevelInfo m_continueGameLevel; // Same as m_curGameLevel normally, except in lite version
	private bool m_isAbilitySpeedUpEnabled;
	private bool m_isAbilityDoubleJumpEnabled;
	private bool m_neverPlayed = true;     // never played, anyone finished one game level?
	/// <summary>
	/// These unlock flags are cleared and set only in OnCurrentLevelComplete, so they describe the
	/// most recent completion alone.
	/// </summary>
	private bool m_hasJustUnlockNormal;
	private bool m_hasJustUnlockHard;
	private bool m_hasJustUnlockSurvival;
	private bool m_easyModeAllComplete = false; // when continue, level to play is locked, but the start button should be back to normal
	private bool m_normalModeAllComplete = false; // when continue, level to play is locked, but the start button should be back to normal
	private bool m_hardModeAllComplete = false; // when continue, level to play is locked, but the start button should be back to normal
	/// <summary>
	/// Filled by CheckAchievements after loading and after erasing; it holds four entries.
	/// </summary>
	private bool [] m_lastAchieves; // the array of bool by paritular index in GameConstants
	private bool [] m_unReportedAchievements; // the array of bool by paritular index in GameConstants
	
	public GameLevelManager()
	{
		m_neverPlayed = true;
	}
	
	/// <summary>
	/// The helpers called here (CheckCharacterAbilities, CheckLevelComplete, CheckAchievements)
	/// call GetGameLevel again. MakeDefaultLevel sets m_gameLevel first, so those nested calls
	/// return the table instead of recursing.
	/// </summary>
	public virtual Array GetGameLevel()
	{
		if (m_gameLevel == null)
		{
			// Compose the files directly since we still haven't been able to access to PlayerPrefs
			MakeDefaultLevel();
			// Loading over the defaults means entries missing or out of range in the file keep
			// their default status. On a missing, empty or unknown-version file this returns false
			// and the defaults stand.
			LoadGameLevel();

			CheckCharacterAbilities();
			
			m_easyModeAllComplete = CheckLevelComplete(GameDifficulty.Easy);
			m_normalModeAllComplete = CheckLevelComplete(GameDifficulty.Normal);
			m_hardModeAllComplete = CheckLevelComplete(GameDifficulty.Hard);		
			
			m_lastAchieves = CheckAchievements();
			
			// Saving right after loading rewrites a 1.0 file as 1.1 and creates the file on a
			// first run.
			SaveGameLevel();
		}
		
		return m_gameLevel;
	}
	
	/// <summary>
	/// m_curGameLevel is set whenever the table is built, so a null here means the table does not
	/// exist yet.
	/// </summary>
	public virtual GameLevelInfo GetCurGameLevel()
	{
		if (m_curGameLevel == null)
			GetGameLevel();
		
		return m_curGameLevel;
	}
	
	/// <summary>
	/// Current and continue point to the same object, so continuing resumes the chosen level;
	/// abilities are recomputed and progress saved.
	/// </summary>
	public virtual void SetCurGameLevel(GameLevelInfo info)
	{
		m_curGameLevel = info;
		m_continueGameLevel = m_curGameLevel;
		
		CheckCharacterAbilities();
		SaveGameLevel();
	}
	
	public virtual GameLevelInfo GetContinueGameLevel()
	{
		if (m_curGameLevel == null)
			GetGameLevel();
		
		return m_continueGameLevel;
	}
	
	/// <summary>
	/// In the lite build, "final" means a level index at or past KLiteAvailLevel - 1, whatever the
	/// difficulty. Otherwise it is the last index of the current difficulty's array; with 10
	/// levels, level 9 is final.
	/// </summary>
	public virtual bool IsCurLevelFinalLevel()
	{
		if (m_curGameLevel == null)
			GetGameLevel();
		
		if(GameConstants.IsLiteVersion())
			return m_curGameLevel.level >= GameConstants.KLiteAvailLevel - 1;
		else 
			return m_curGameLevel.level >= (m_gameLevel[(int)m_curGameLevel.difficulty] as Array).length - 1;
	}
	
	/// <summary>
	/// Same test as above, but outside the lite build it is also false unless the current level
	/// belongs to diff; the lite branch ignores diff.
	/// </summary>
	public virtual bool IsCurLevelFinalLevel(GameDifficulty diff)
	{
		if (m_curGameLevel == null)
			GetGameLevel();
		
		if(GameConstants.IsLiteVersion())
			return m_curGameLevel.level >= GameConstants.KLiteAvailLevel - 1;
		else 
			return m_curGameLevel.difficulty == diff
				   && m_curGameLevel.level >= (m_gameLevel[(int)m_curGameLevel.difficulty] as Array).length - 1;
	}
	
	/// <summary>
	/// Rebuilds the default table and overwrites the save file, so all progress on disk is
	/// replaced; the flags and achievements are recomputed from the fresh defaults.
	/// </summary>
	public virtual void EraseData()
	{
		MakeDefaultLevel();
		m_neverPlayed = true;
		
		m_easyModeAllComplete = CheckLevelComplete(GameDifficulty.Easy);
		m_normalModeAllComplete = CheckLevelComplete(GameDifficulty.Normal);
		m_hardModeAllComplete = CheckLevelComplete(GameDifficulty.Hard);		
		
		SaveGameLevel();
		CheckCharacterAbilities();
		m_lastAchieves = CheckAchievements();
	}
	
	public virtual bool IsNeverPlayed()
	{
		if (m_curGameLevel == null)
			GetGameLevel();
		
		return m_neverPlayed;
	}
	
	public virtual bool HasJustUnlockNormal() { return m_hasJustUnlockNormal; }
	public virtual bool HasJustUnlockHard() { return m_hasJustUnlockHard; }
	public virtual bool HasJustUnlockSurvival() { return m_hasJustUnlockSurvival; }
	
	public virtual bool IsEasyAllComplete() { return m_easyModeAllComplete; }
	public virtual bool IsNormalAllComplete() { return m_normalModeAllComplete; }
	public virtual bool IsHardAllComplete() { return m_hardModeAllComplete; }


	// Save and load
	//
	public virtual bool LoadGameLevel()
	{
		string filename = Utils.GetAppDataPath() + "save.dat";
		Debug.Log("Path: " + filename);
		string verLine = null;
		
		string[] lines = Utils.LoadTextLinesFromFile(filename);
		if (lines == null || lines.Length == 0)
			return false;
		
		string version = string.Empty;
		verLine = lines[0];
		if(!verLine.StartsWith("version="))
			return false;
			
		// 8 is the length of "version=", so "version=1.1" yields "1.1".
		version = verLine.Substring(8, verLine.Length - 8);
		
		if(version != "1.0" && version != "1.1")
			return false;
			
		if(version == "1.0")
			LoadGameLevel10(lines);
		else if(version == "1.1")
			LoadGameLevel11(lines);
		
		// Runs after parsing so that upgrades act on the loaded values.
		UpgradeToLatestVersion(version);
		
		return true;
	}

	public virtual void SaveGameLevel()
	{
		// Three header lines, plus KMaxLevel lines for each of Easy, Normal and Hard, plus one for
		// the single Survival entry; slots the loop does not fill stay null.
		string[] lines = new string[3 + 3*GameConstants.KMaxLevel + 1]; // 3 means easy + normal + hard game level
		
		lines[0] = "version=1.1";
		// The bool is written as "True" or "False"; the loaders compare it case-insensitively with
		// "true".
		lines[1] = "neverplay=" + m_neverPlayed;
		// The difficulty is written by enum name. The loaders match it case-insensitively against
		// easy, normal and hard, and read anything else as Survival.
		lines[2] = "lastlevel=" + m_continueGameLevel.difficulty + "|" + m_continueGameLevel.level;

		
		int levelIndex = 0;
		int diff = 0, level = 0, status = 0;
		GameLevelInfo info = null;
		for (diff = 0; diff < m_gameLevel.length; ++diff)
		{
			int numLevel = (m_gameLevel[diff] as Array).length;
			for (level = 0; level < numLevel; ++level)
			{
				info = (m_gameLevel[diff] as Array)[level] as GameLevelInfo;
				status = (int)info.status;
				
				// Field order must match LoadGameLevel11:
				// difficulty|level|status|completeTimes|achieveStar|bestScore|dressUnlocked.
				lines[3 + levelIndex] = "levelstatus="
					+ info.difficulty + "|"
					+ info.level + "|"
					+ status + "|"
					+ info.completeTimes + "|"
					+ info.achieveStar + "|"
					+ info.bestScore + "|"
					+ info.dressUnlocked;
				
				++levelIndex;
			}
		}
		
		string path = Utils.GetAppDataPath();
		string filename = path + "save.dat";
		Utils.SaveTextLinesToFile(filename, lines);
	}

	// Usage Function
	//
	public virtual void OnCurrentLevelComplete()
	{
		// Also builds the table if needed, so m_curGameLevel is non-null below.
		Array levels = GetGameLevel();
		
		// Mark current level to complete
		m_curGameLevel.status = GameLevelStatus.Complete;
		++m_curGameLevel.completeTimes;
		
		// Advance to next level
		int new_lv = m_curGameLevel.level+1;
		// In the lite build new_lv is capped at KLiteAvailLevel - 1. Finishing the last available
		// level therefore makes the continue entry the current one, and nothing new unlocks.
		GameDifficulty new_diff = m_curGameLevel.difficulty;
		
		// On lite version, max level reached
		// we don't want extend arrays to unlimited dummy level.
		if(GameConstants.IsLiteVersion())
			new_lv = Mathf.Min(GameConstants.KLiteAvailLevel-1, new_lv);
		// On Normal version, go to next difficulty!
		else if(new_lv >= (levels[(int)m_curGameLevel.difficulty] as Array).length)
		{
			// Passing the last level of a difficulty moves to level 0 of the next one. From Hard
			// the Min keeps the difficulty at Hard, so the next target is Hard level 0.
			new_lv = 0;
			new_diff = (GameDifficulty)Mathf.Min((int)GameDifficulty.Hard, (int)m_curGameLevel.difficulty + 1);
		}
		
		m_continueGameLevel = (levels[(int)new_diff] as Array)[new_lv] as GameLevelInfo;
		// Cleared on every completion so the flags only report unlocks made by this call.
		m_hasJustUnlockNormal = false;
		m_hasJustUnlockHard = false;
		m_hasJustUnlockSurvival = false;
		// Only a locked target is opened, so moving to an already-open level leaves its status
		// alone. A difficulty's unlock flag is raised only when the move crossed into it; for
		// example, finishing the last Easy level while Normal level 0 is locked sets
		// m_hasJustUnlockNormal.
		if(m_continueGameLevel != m_curGameLevel && m_continueGameLevel.status == GameLevelStatus.Locked)
		{
			// To next level!
			m_continueGameLevel.status = GameLevelStatus.NotComplete;
			
			if(new_diff != m_curGameLevel.difficulty)
				if(new_diff == GameDifficulty.Normal) m_hasJustUnlockNormal = true;
				else if(new_diff == GameDifficulty.Hard) m_hasJustUnlockHard = true;
		}
		
		// special
		if(m_curGameLevel.difficulty == GameDifficulty.Normal
		   && m_curGameLevel.level == (levels[(int)m_curGameLevel.difficulty] as Array).length - 1)
		{
			// unlock the Survival mode!
			GameLevelInfo surInfo = (levels[(int)GameDifficulty.Survival] as Array)[0] as GameLevelInfo;
			// Completing the last Normal level opens Survival; the flag is raised only the first
			// time.
			if(surInfo.status == GameLevelStatus.Locked)
			{
				surInfo.status = GameLevelStatus.NotComplete;
				m_hasJustUnlockSurvival = true;
			}
		}
		
		// all complete flag changed?
		if(m_curGameLevel.difficulty == GameDifficulty.Easy)
			m_easyModeAllComplete = CheckLevelComplete(GameDifficulty.Easy);
		else if(m_curGameLevel.difficulty == GameDifficulty.Normal)
			m_normalModeAllComplete = CheckLevelComplete(GameDifficulty.Normal);
		else if(m_curGameLevel.difficulty == GameDifficulty.Hard)
			m_hardModeAllComplete = CheckLevelComplete(GameDifficulty.Hard);
		
		// Abilities depend on the run of completed Easy levels, so they are refreshed before
		// saving.
		CheckCharacterAbilities();
		
		SaveGameLevel();
	}
	
	public virtual void OnStartMatch(GameLevelInfo info)
	{
		// The new-best flag is cleared on the level being left. neverPlayed is cleared before
		// SetCurGameLevel so that the save written there records a played match.
		m_curGameLevel.ClearNewBestScoreFlag();
		m_neverPlayed = false;
		SetCurGameLevel(info);
	}
	
	/// <summary>
	/// Resets the per-match record on every entry in the table; nothing is saved here.
	/// </summary>
	public virtual void ClearBestMatch()
	{
		for (int d = 0; d < m_gameLevel.length; ++d)
		{
			int numLevel = (m_gameLevel[d] as Array).length;
			for (int l = 0; l < numLevel; ++l)
			{
				((m_gameLevel[d] as Array)[l] as GameLevelInfo).ClearBestMatch();
			}
		}
	}
	
	public virtual void UpdateScore(GameDifficulty diff, bool silent)
	{
	}
	
	public virtual void UpdateAllScores(bool silent)
	{
	}
	
	public virtual void UpdateAchievements(bool silent)
	{
	}
	
	/// <summary>
	/// Counts only the unbroken run of completed Easy levels from level 0. With levels 0 to 2
	/// complete, 3 not and 4 complete, numComplete is 3. Each ability turns on once that count
	/// reaches its GameConstants threshold.
	/// </summary>
	public virtual void CheckCharacterAbilities()
	{
		GameLevelInfo info = null;
		Array levels = GetGameLevel();
		
		// Compute how many levels completed from start
		int numComplete = 0;
		for (int l = 0; l < (levels[(int)GameDifficulty.Easy] as Array).length; ++l)
		{
			info = (levels[(int)GameDifficulty.Easy] as Array)[l] as GameLevelInfo;
			if(info.status == GameLevelStatus.Complete)
			{
				++numComplete;
				continue;
			} else {
				break;
			}
		}
		
		// Reset abilities
		m_isAbilitySpeedUpEnabled = false;
		// Both abilities are reset first, so erased or lost progress turns them back off.
		m_isAbilityDoubleJumpEnabled = false;
		
		// Reset Speed Up
		if(numComplete >= GameConstants.KPowerUpSpeedUpLevel)
			m_isAbilitySpeedUpEnabled = true;
		
		// Reset double jump
		if(numComplete >= GameConstants.KPowerUpDoubleJumpLevel)
			m_isAbilityDoubleJumpEnabled = true;
	}
	
	public virtual bool IsAbilitySpeedUpEnabled()
	{
		return m_isAbilitySpeedUpEnabled;
	}
	
	public virtual bool IsAbilityDoubleJumpEnabled()
	{
		return m_isAbilityDoubleJumpEnabled;
	}
	
	// Private Function
	//
	private void LoadGameLevel10(string[] lines)
	{
		string line = null;
		string lineRest = null;
		string[] strings = null;
		string[] sep = new string[] {"|"};
		GameDifficulty diff;
		int lv, statusInt, achStar, bestScore;
		
		for (int l = 1; l < lines.Length; ++l)
		{
			line = lines[l];
			if(line.StartsWith("lastlevel="))
			{
				// 10 is the length of "lastlevel=".
				lineRest = line.Substring(10, line.Length - 10);
				strings = lineRest.Split(sep, StringSplitOptions.RemoveEmptyEntries);
				
				diff = String.Compare(strings[0], "easy", true) == 0 ? GameDifficulty.Easy
					 : String.Compare(strings[0], "normal", true) == 0 ? GameDifficulty.Normal
					 : String.Compare(strings[0], "hard", true) == 0 ? GameDifficulty.Hard
					 : GameDifficulty.Survival;
				
				lv = int.Parse(strings[1]);
				// lastlevel selects an existing entry object from the table, so the table must be
				// built before parsing.
				m_curGameLevel = (m_gameLevel[(int)diff] as Array)[lv] as GameLevelInfo;
				m_continueGameLevel = m_curGameLevel;
				
			} else if(line.StartsWith("levelstatus=")) {

				
				// 12 is the length of "levelstatus=".
				lineRest = line.Substring(12, line.Length - 12);
				strings = lineRest.Split(sep, StringSplitOptions.RemoveEmptyEntries);
								
				// Lines with too few fields are skipped. Because RemoveEmptyEntries drops empty
				// fields, an empty field shifts the later ones left.
				if(strings != null && strings.Length >= 5)
				{
					diff = String.Compare(strings[0], "easy", true) == 0 ? GameDifficulty.Easy
						 : String.Compare(strings[0], "normal", true) == 0 ? GameDifficulty.Normal
						 : String.Compare(strings[0], "hard", true) == 0 ? GameDifficulty.Hard
						 : GameDifficulty.Survival;
		
					lv = int.Parse(strings[1]);
					statusInt = int.Parse(strings[2]);
					achStar = int.Parse(strings[3]);
					bestScore = int.Parse(strings[4]);
					
					// Entries whose difficulty or level fall outside the table are ignored rather
					// than growing it.
					if((int)diff >= 0 && (int)diff < m_gameLevel.length
		   			&& lv >= 0 && lv < (m_gameLevel[(int)diff] as Array).length)
					{
						GameLevelInfo info = (m_gameLevel[(int)diff] as Array)[lv] as GameLevelInfo;
						// Any status number other than 0 or 1 reads as Complete.
						info.status = (statusInt == 0 ? GameLevelStatus.Locked
							 : statusInt == 1 ? GameLevelStatus.NotComplete
							 : GameLevelStatus.Complete);
						// Stars are clamped, so a stored 5 becomes 3 and a stored -1 becomes 0.
						info.achieveStar = Mathf.Clamp(achStar, 0, 3);
						info.bestScore = bestScore;
					}
				}
			}//end else
			
			else if( line.StartsWith("neverplay="))
			{
				lineRest = line.Substring(10, line.Length - 10);
				m_neverPlayed = String.Compare(lineRest, "true", true) == 0;
			}
		}
	}
	
	/// <summary>
	/// Same as the 1.0 parser, but it expects the seven fields SaveGameLevel writes.
	/// </summary>
	private void LoadGameLevel11(string[] lines)
	{
		string line = null;
		string lineRest = null;
		string[] strings = null;
		string[] sep = new string[] {"|"};
		GameDifficulty diff;
		int lv, statusInt, completeTimes, achStar, bestScore, dressUnlocked;
		
		for (int l = 1; l < lines.Length; ++l)
		{
			line = lines[l];
			if(line.StartsWith("lastlevel="))
			{
				lineRest = line.Substring(10, line.Length - 10);
				strings = lineRest.Split(sep, StringSplitOptions.RemoveEmptyEntries);
				
				diff = String.Compare(strings[0], "easy", true) == 0 ? GameDifficulty.Easy
					 : String.Compare(strings[0], "normal", true) == 0 ? GameDifficulty.Normal
					 : String.Compare(strings[0], "hard", true) == 0 ? GameDifficulty.Hard
					 : GameDifficulty.Survival;
				
				lv = int.Parse(strings[1]);
				m_curGameLevel = (m_gameLevel[(int)diff] as Array)[lv] as GameLevelInfo;
				m_continueGameLevel = m_curGameLevel;
				
			} else if(line.StartsWith("levelstatus=")) {

				
				lineRest = line.Substring(12, line.Length - 12);
				strings = lineRest.Split(sep, StringSplitOptions.RemoveEmptyEntries);
								
				if(strings != null && strings.Length >= 7)
				{
					diff = String.Compare(strings[0], "easy", true) == 0 ? GameDifficulty.Easy
						 : String.Compare(strings[0], "normal", true) == 0 ? GameDifficulty.Normal
						 : String.Compare(strings[0], "hard", true) == 0 ? GameDifficulty.Hard
						 : GameDifficulty.Survival;
		
					lv = int.Parse(strings[1]);
					statusInt = int.Parse(strings[2]);
					completeTimes = int.Parse(strings[3]);
					achStar = int.Parse(strings[4]);
					bestScore = int.Parse(strings[5]);
					dressUnlocked = int.Parse(strings[6]);
					
					if((int)diff >= 0 && (int)diff < m_gameLevel.length
		   			&& lv >= 0 && lv < (m_gameLevel[(int)diff] as Array).length)
					{
						GameLevelInfo info = (m_gameLevel[(int)diff] as Array)[lv] as GameLevelInfo;
						info.status = (statusInt == 0 ? GameLevelStatus.Locked
							 : statusInt == 1 ? GameLevelStatus.NotComplete
							 : GameLevelStatus.Complete);
						// A completion count is kept only for completed levels; any other status
						// resets it to 0.
						info.completeTimes = (info.status != GameLevelStatus.Complete ? 0 : completeTimes);
						info.achieveStar = Mathf.Clamp(achStar, 0, 3);
						info.bestScore = bestScore;
						info.dressUnlocked = dressUnlocked;
					}
				}
			}//end else
			
			else if( line.StartsWith("neverplay="))
			{
				lineRest = line.Substring(10, line.Length - 10);
				m_neverPlayed = String.Compare(lineRest, "true", true) == 0;
			}
		}
	}
	
	/// <summary>
	/// A 1.0 save had no completion count and no playable Survival. After loading one, Survival
	/// level 0 is opened and each completed level gets a count of 1; 1.1 needs nothing.
	/// </summary>
	private void UpgradeToLatestVersion(string version)
	{
		GameLevelInfo info = null;
		
		if(version == "1.0")
		{
			// Survival mode becomes playable
			info = (m_gameLevel[(int)GameDifficulty.Survival] as Array)[0] as GameLevelInfo;
			info.status = GameLevelStatus.NotComplete;
			
			// All completed level are completed before, mark it
			// As long as 1
			for (int d = 0; d < m_gameLevel.length; ++d)
			{
				Array levels = m_gameLevel[d] as Array;
				for (int l = 0; l < levels.length; ++l)
				{
					info = levels[l] as GameLevelInfo;
					if(info.status == GameLevelStatus.Complete)
						info.completeTimes = 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a fresh table and points both current and continue at Easy level 0.
	/// </summary>
	private void MakeDefaultLevel()
	{
		// Four slots, one per difficulty index including Survival.
		m_gameLevel = new Array(4);
		int i;
		
		if(GameConstants.IsLiteVersion())
		{
			// Easy Mode
			m_gameLevel[0] = new Array(GameConstants.KMaxLevel);
			// Lite targets rise from 800 at level 0 to 1400 at level KLiteAvailLevel - 1.
			// Mathf.Lerp clamps its factor at 1, so every later level also gets 1400. Only level 0
			// starts open.
			for (i = 0; i < (m_gameLevel[0] as Array).length; ++i)
			{
				(m_gameLevel[0] as Array)[i] = CreateLevelInfo(GameDifficulty.Easy, i,
					i == 0 ? GameLevelStatus.NotComplete : GameLevelStatus.Locked,
					Mathf.RoundToInt(Mathf.Lerp(800, 1400, 1f * i/(GameConstants.KLiteAvailLevel-1))));
			}
		
			// Endless Mode
			for (i = 1; i <= 3; ++i)
			{
				// In the lite build, the Normal, Hard and Survival slots each get one locked
				// Survival entry.
				m_gameLevel[i] = new Array(1);
				(m_gameLevel[i] as Array)[0] = CreateLevelInfo(GameDifficulty.Survival, 0, GameLevelStatus.Locked, -1);
			}
		}
		else 
		{
			// Easy Mode
			m_gameLevel[0] = new Array(GameConstants.KMaxLevel);
			// Targets run linearly from 800 to 1400 across KMaxLevel levels; with 11 levels, level
			// 5 gets Lerp(800, 1400, 0.5) = 1100.
			for (i = 0; i < (m_gameLevel[0] as Array).length; ++i)
			{
				(m_gameLevel[0] as Array)[i] = CreateLevelInfo(GameDifficulty.Easy, i,
					i == 0 ? GameLevelStatus.NotComplete : GameLevelStatus.Locked,
					Mathf.RoundToInt(Mathf.Lerp(800, 1400, 1f * i/(GameConstants.KMaxLevel-1))));
			}
		
			// Normal Mode
			m_gameLevel[1] = new Array(GameConstants.KMaxLevel);
			// Normal runs from 1600 to 2400 and Hard from 2600 to 3600; both loops use the Easy
			// array's length, which is also KMaxLevel.
			for (i = 0; i < (m_gameLevel[0] as Array).length; ++i)
			{
				(m_gameLevel[1] as Array)[i] = CreateLevelInfo(GameDifficulty.Normal, i,
					i == 0 ? GameLevelStatus.NotComplete : GameLevelStatus.Locked,
					Mathf.RoundToInt(Mathf.Lerp(1600, 2400, 1f * i/(GameConstants.KMaxLevel-1))));
			}
			
			// Hard Mode
			m_gameLevel[2] = new Array(GameConstants.KMaxLevel);
			for (i = 0; i < (m_gameLevel[0] as Array).length; ++i)
			{
				(m_gameLevel[2] as Array)[i] = CreateLevelInfo(GameDifficulty.Hard, i,
					i == 0 ? GameLevelStatus.NotComplete : GameLevelStatus.Locked,
					Mathf.RoundToInt(Mathf.Lerp(2600, 3600, 1f * i/(GameConstants.KMaxLevel-1))));
			}
		
			// Endless Mode
			m_gameLevel[3] = new Array(1);
			(m_gameLevel[3] as Array)[0] = CreateLevelInfo(GameDifficulty.Survival, 0, GameLevelStatus.NotComplete, -1);
		}
		
		m_curGameLevel = (m_gameLevel[0] as Array)[0] as GameLevelInfo;
		m_continueGameLevel = m_curGameLevel;
	}
	
	private GameLevelInfo CreateLevelInfo(GameDifficulty difficulty, int level, GameLevelStatus status, int targetScore)
	{
		GameLevelInfo info = new GameLevelInfo();
		info.difficulty = difficulty;
		info.level = level;
		info.status = status;
		info.targetScore = targetScore;
		// The time limit derives from the score: 800 gives round(53.33) + 30 = 83, while scores of
		// 0 or less, like Survival's -1, give -1.
		info.targetTime = (targetScore <= 0 ? -1 : (int)Mathf.Round(targetScore/15f) + 30);
		if(status == GameLevelStatus.Complete)
		{
			info.bestScore = UnityEngine.Random.Range(10000,15000);
			info.achieveStar = UnityEngine.Random.Range(1,4);
			info.dressUnlocked = 1;
		}
		return info;
	}
	
	// Achievements
	//
	// Return a bool array that describe achievements are already achieved.
	private bool [] CheckAchievements()
	{
		// The indices come from GameConstants and must each be below 4. The first three mirror the
		// completion flags, so those flags must be computed before this runs.
		bool []achieves = new bool[4];
		achieves[GameConstants.KAchieveS1EasyComplete] = m_easyModeAllComplete;
		achieves[GameConstants.KAchieveS1NormalComplete] = m_normalModeAllComplete;
		achieves[GameConstants.KAchieveS1HardComplete] = m_hardModeAllComplete;
		achieves[GameConstants.KAchieveS1Survival8000] = false;
		
		Array levels = GetGameLevel();
		GameLevelInfo info = null;
		
		info = (levels[(int)GameDifficulty.Survival] as Array)[0] as GameLevelInfo;
		// The Survival achievement counts if either the stored best or the per-match best reaches
		// 8000.
		if(info.bestScore >= 8000 || info.bestMatchScore >= 8000)
			achieves[GameConstants.KAchieveS1Survival8000] = true;
		
		return achieves;
	}
	
	// Check if all of the level in the difficulty is complete
	private bool CheckLevelComplete(GameDifficulty diff)
	{
		int l;
		Array levels = GetGameLevel();
		GameLevelInfo info = null;	
		bool allComplete = true;
		// Returns true only when every entry in the difficulty is Complete, stopping at the first
		// that is not; an empty difficulty gives true.
		for (l = 0; l < (levels[(int)diff] as Array).length; ++l)
		{
			info = (levels[(int)diff] as Array)[l] as GameLevelInfo;
			if(info.status != GameLevelStatus.Complete)
			{
				allComplete = false;
				break;
			}
		}
		
		return allComplete;
	}
}
