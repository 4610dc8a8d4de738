/*
 * Keeps music, sound-effect and help-prompt settings, loaded lazily from settings.dat in the app
 * data folder and written back as key=value lines. Every public accessor calls EnsureInit first.
 * EnsureInit seeds latestHelpControl from the level manager's unlocked abilities and then runs
 * Load, so a saved value overrides that seed. The music and sfx setters apply the change through
 * Utils at once but do not save. The help setters and EraseData save straight away.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GameSettingManager : MonoBehaviour {
	public GameLevelManager gameLevelManager;
	
	/// <summary>
	/// These defaults stay in effect when there is no settings file or a key is absent from it.
	/// </summary>
	private bool isMusicEnabled = true;
	private bool isSfxEnabled = true;
	
	private string latestHelpControl = "normal";
	private bool isHelpControlNeeded = true;
	
	/// <summary>
	/// Set by EnsureInit whether or not Load succeeds, so a missing or bad file is read only once.
	/// </summary>
	private bool loaded = false;
	
	public virtual void EnableMusic(bool enable) {
		EnsureInit();
		isMusicEnabled = enable;
		Utils.EnableBgMusic(enable);
	}
	
	public virtual bool IsMusicEnabled() {
		EnsureInit();
		return isMusicEnabled;
	}
	
	public virtual void EnableSfx(bool enable) {
		EnsureInit();
		isSfxEnabled = enable;
		Utils.EnableSfx(enable);
	}
	
	public virtual bool IsSfxEnabled() {
		EnsureInit();
		return isSfxEnabled;
	}
	
	public virtual void EraseData() {
		EnsureInit();
		latestHelpControl = "normal";
		isHelpControlNeeded = true;
		Save();
	}
	
	/// <summary>
	/// A null or empty name returns before EnsureInit. Any new name turns the help prompt back on.
	/// </summary>
	public virtual void SetLatestHelpControl(string help) {
		if (help == null || help.Length == 0)
			return;
		
		EnsureInit();
		latestHelpControl = help;
		isHelpControlNeeded = true;
		Save();
	}
	
	public virtual string GetLatestHelpControl() {
		EnsureInit();
		return latestHelpControl;
	}
	
	/// <summary>
	/// Does not save, so the flag reaches disk only on a later Save call.
	/// </summary>
	public virtual void TurnOffHelpControl() {
		EnsureInit();
		isHelpControlNeeded = false;
	}
	
	public virtual bool IsHelpControlNeeded() {
		EnsureInit();
		return isHelpControlNeeded;
	}
	
	/// <summary>
	/// Concatenating a bool writes "True" or "False", which Load compares case-insensitively. The
	/// version line must stay first, because Load checks only the first line.
	/// </summary>
	public virtual void Save() {
		string[] lines = new string[] {
			"version=1.0",
			"music=" + isMusicEnabled,
			"sfx=" + isSfxEnabled,
			"latest_help_control=" + latestHelpControl,
			"help_control_needed=" + isHelpControlNeeded
		};
		string path = Utils.GetAppDataPath() + "settings.dat";
		Utils.SaveTextLinesToFile(path, lines);
	}
	
	/// <summary>
	/// Returns false and changes nothing if the file is missing or empty, or if its first line is
	/// not exactly version=1.0. Unknown keys are ignored, and a repeated key takes its last value.
	/// </summary>
	private bool Load() {
		string path = Utils.GetAppDataPath() + "settings.dat";
		string line = null;
		string[] lines = Utils.LoadTextLinesFromFile(path);
		if (lines == null || lines.Length == 0)
			return false;
		
		line = lines[0];
		if (!line.StartsWith("version=")) return false;
		string version = line.Substring(8, line.Length - 8);
		if (!string.Equals(version, "1.0")) return false;
		
		string value = null;
		for (int i = 1; i < lines.Length; ++i) {
			line = lines[i];
			if (line.StartsWith("music=")) {
				value = line.Substring(6, line.Length - 6);
				isMusicEnabled = string.Compare(value, "true", true) == 0;
				Utils.EnableBgMusic(isMusicEnabled);
			} else if (line.StartsWith("sfx=")) {
				value = line.Substring(4, line.Length - 4);
				isSfxEnabled = string.Compare(value, "true", true) == 0;
				Utils.EnableSfx(isSfxEnabled);
			} else if (line.StartsWith("latest_help_control=")) {
				// Both help keys, including the "=", are 20 characters long, so the same offset
				// works for both.
				value = line.Substring(20, line.Length - 20);
				latestHelpControl = value;
			} else if (line.StartsWith("help_control_needed=")) {
				value = line.Substring(20, line.Length - 20);
				isHelpControlNeeded = string.Compare(value, "true", true) == 0;
			}
		}
		return true;
	}

	private void EnsureInit() {
		if (!loaded) {
			if (gameLevelManager != null) {
				if (gameLevelManager.IsAbilityDoubleJumpEnabled())
					latestHelpControl = "doublejump";
				else if (gameLevelManager.IsAbilitySpeedUpEnabled())
					latestHelpControl = "speedup";
			}
			
			Load();
			loaded = true;
		}
	}
}
