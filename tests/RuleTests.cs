// The rules the features rest on: saved progress, settings, the platform generator, the timer, music fades, the menu
// layouts and the file and hit-test helpers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Most tests here construct a Play only for its side effects: a fresh data folder, Startup.Init,
/// the seed set to 3 and output captured. They then build components on bare GameObjects.
/// </summary>
public class RuleTests {
	static T Add<T>(GameObject go) where T : Component {
		return go.AddComponent(typeof(T)) as T;
	}

	/// <summary>
	/// The save is written to the fresh folder before the manager is added, and GetGameLevel is
	/// called once so that the save is loaded before the test reads it.
	/// </summary>
	static GameLevelManager Levels(params string[] save) {
		new Play(null, save);
		var levels = Add<GameLevelManager>(new GameObject("Levels"));
		levels.GetGameLevel();
		return levels;
	}

	static GameLevelInfo Info(GameLevelManager levels, GameDifficulty diff, int level) {
		// GetGameLevel holds one UnityScript Array per difficulty, indexed by the enum value, with
		// each entry a GameLevelInfo for one level.
		return (levels.GetGameLevel()[(int)diff] as UnityScript.Lang.Array)[level] as GameLevelInfo;
	}

	/// <summary>
	/// The save lists levels 0 to count − 1 of a difficulty, each with the same completed line,
	/// followed by any extra lines. For example, Complete("Easy", 2) adds lines for Easy 0 and Easy
	/// 1.
	/// </summary>
	static string[] Complete(string diff, int count, params string[] more) {
		return new[] { "version=1.1", "neverplay=False", "lastlevel=Easy|0" }
			.Concat(Enumerable.Range(0, count).Select(l => "levelstatus=" + diff + "|" + l + "|2|1|2|5000|0")).Concat(more).ToArray();
	}

	[Fact]
	public void AVersionOneSaveIsUpgraded() {
		// These five-field version 1.0 lines, with "false" in lower case, must load into the
		// current fields and be saved again as version 1.1.
		GameLevelManager levels = Levels("version=1.0", "neverplay=false", "lastlevel=Normal|2",
			"levelstatus=Easy|0|2|3|9000", "levelstatus=Survival|0|0|0|0", "levelstatus=Normal|2|1|0|0");
		Assert.Equal(GameLevelStatus.Complete, Info(levels, GameDifficulty.Easy, 0).status);
		Assert.Equal(1, Info(levels, GameDifficulty.Easy, 0).completeTimes);
		Assert.Equal(9000, Info(levels, GameDifficulty.Easy, 0).bestScore);
		Assert.Equal(GameLevelStatus.NotComplete, Info(levels, GameDifficulty.Survival, 0).status);
		Assert.Equal(GameDifficulty.Normal, levels.GetCurGameLevel().difficulty);
		Assert.Equal(2, levels.GetCurGameLevel().level);
		Assert.StartsWith("version=1.1", File.ReadAllText(Utils.GetAppDataPath() + "save.dat"));
	}

	[Fact]
	public void LastLevelsOpenTheNextDifficultyAndSurvival() {
		GameLevelManager levels = Levels(Complete("Easy", 15, "levelstatus=Easy|15|1|0|0|0|0",
			"levelstatus=Normal|0|0|0|0|0|0", "levelstatus=Hard|0|0|0|0|0|0", "levelstatus=Survival|0|0|0|0|0|0"));
		// Completing level 15, the last Easy level, opens Normal 0 and makes it the level to
		// continue from.
		levels.SetCurGameLevel(Info(levels, GameDifficulty.Easy, 15));
		levels.OnCurrentLevelComplete();
		Assert.True(levels.HasJustUnlockNormal());
		Assert.True(levels.IsEasyAllComplete());
		Assert.Same(Info(levels, GameDifficulty.Normal, 0), levels.GetContinueGameLevel());
		Assert.Equal(GameLevelStatus.NotComplete, Info(levels, GameDifficulty.Normal, 0).status);

		// Normal 15 has no saved line, but completing it still opens both Hard and Survival, and
		// Survival's new status is written to the save.
		levels.SetCurGameLevel(Info(levels, GameDifficulty.Normal, 15));
		levels.OnCurrentLevelComplete();
		Assert.True(levels.HasJustUnlockHard());
		Assert.True(levels.HasJustUnlockSurvival());
		Assert.Equal(GameLevelStatus.NotComplete, Info(levels, GameDifficulty.Hard, 0).status);
		Assert.Equal(GameLevelStatus.NotComplete, Info(levels, GameDifficulty.Survival, 0).status);
		Assert.Contains("levelstatus=Survival|0|1|", File.ReadAllText(Utils.GetAppDataPath() + "save.dat"));
	}

	[Fact]
	public void AbilitiesComeFromEasyLevelsCompletedInARow() {
		GameLevelManager levels = Levels(Complete("Easy", GameConstants.KPowerUpSpeedUpLevel));
		Assert.True(levels.IsAbilitySpeedUpEnabled());
		Assert.False(levels.IsAbilityDoubleJumpEnabled());

		levels = Levels(Complete("Easy", GameConstants.KPowerUpDoubleJumpLevel));
		Assert.True(levels.IsAbilityDoubleJumpEnabled());

		// The extra Easy 0 line comes after that level's completed line, and the test expects
		// speed-up to be off, so the later line sets the level's status and breaks the run from
		// level 0.
		levels = Levels(Complete("Easy", GameConstants.KPowerUpDoubleJumpLevel + 1, "levelstatus=Easy|0|1|0|0|0|0"));
		Assert.False(levels.IsAbilitySpeedUpEnabled());
	}

	[Fact]
	public void SettingsAreSavedLoadedAndPreferTheNewestHelp() {
		GameLevelManager levels = Levels(Complete("Easy", GameConstants.KPowerUpDoubleJumpLevel));
		var settings = Add<GameSettingManager>(new GameObject("Settings"));
		settings.gameLevelManager = levels;
		// With double jump enabled by the Easy levels, the latest help control is "doublejump".
		Assert.Equal("doublejump", settings.GetLatestHelpControl());
		settings.EnableMusic(false);
		settings.TurnOffHelpControl();
		settings.Save();

		// A new manager reads the settings file that Save wrote.
		var loaded = Add<GameSettingManager>(new GameObject("Loaded"));
		Assert.False(loaded.IsMusicEnabled());
		Assert.True(loaded.IsSfxEnabled());
		Assert.False(loaded.IsHelpControlNeeded());
		Assert.Equal("doublejump", loaded.GetLatestHelpControl());

		// Setting a different help control makes help needed again and persists it, as later
		// managers show.
		loaded.SetLatestHelpControl("speedup");
		Assert.True(Add<GameSettingManager>(new GameObject("Again")).IsHelpControlNeeded());
		Assert.Equal("speedup", Add<GameSettingManager>(new GameObject("Again")).GetLatestHelpControl());

		// a change or an erase before any read keeps the stored settings
		var fresh = Add<GameSettingManager>(new GameObject("Fresh"));
		// Turning sfx off before any read must keep music off as stored. Erasing data still keeps
		// music=False in the file.
		fresh.EnableSfx(false);
		Assert.False(fresh.IsSfxEnabled());
		Assert.False(fresh.IsMusicEnabled());
		Add<GameSettingManager>(new GameObject("Erase")).EraseData();
		Assert.Contains("music=False", File.ReadAllText(Utils.GetAppDataPath() + "settings.dat"));
	}

	[Fact]
	public void PlatformsRunToTheTargetAndEndOnASafePlatform() {
		var play = new Play("Game");
		play.Level.targetScore = 150;
		play.Run();
		Assert.True(play.RunUntil(() => play.Logic.GetStatus() == Status.Complete, 30));
		PlatformGenerator generator = play.Logic.platformGenerator;
		// Bridge platforms are left out, so the last ordinary platform must be the safe one that
		// ends the level.
		Transform[] platforms = generator.transform.Cast<Transform>().Where(t => t.name.StartsWith("Platform ") && !t.name.EndsWith("(bridge)")).ToArray();
		Transform safe = platforms.Last();
		Assert.EndsWith("(Safe)", safe.name);
		Assert.Equal(safe.position.x, generator.GetFinalSafePos());
		// The safe platform's last tile reaches at least 150 past the match start, and the home
		// end stands within 1 of that distance.
		Assert.True(safe.GetChild(safe.childCount - 1).position.x >= 150 + play.Logic.matchStartPoint.x);
		Assert.InRange(GameObject.Find("/Game Item Container/Home End(Clone)").transform.position.x - play.Logic.matchStartPoint.x, 149, 151);

		// the renew point lies on the nearest ordinary platform behind, between its start and its first tile
		Transform behind = platforms.Last(t => !t.name.Contains("(") && t.childCount >= 2 && t.position.x < safe.position.x);
		// The renew point is expected halfway between the platform's origin and its first tile, 1
		// unit lower. With nothing behind the first platform the result is (-1, -1).
		Vector2 point = generator.FindSafeRenewPoint(new Vector2(behind.position.x + 2, 0));
		Vector3 first = behind.GetChild(0).position;
		Assert.Equal((behind.position.x + first.x) / 2, point.x, 3);
		Assert.Equal((behind.position.y + first.y) / 2 - 1, point.y, 3);
		Assert.Equal(new Vector2(-1, -1), generator.FindSafeRenewPoint(new Vector2(platforms[0].position.x, 0)));
	}

	/// <summary>
	/// The test expects the timer to report each firing by calling OnTimer on a component of the
	/// same GameObject.
	/// </summary>
	class Receiver : MonoBehaviour {
		public List<TimerId> got = new List<TimerId>();
		public void OnTimer(TimerId id) { got.Add(id); }
	}

	[Fact]
	public void TimerFiresOnceAfterItsIntervalUnlessPausedOrRemoved() {
		new Play(null);
		GameObject go = new GameObject("Timer");
		var timer = Add<Timer>(go);
		var receiver = Add<Receiver>(go);
		// The 0.5 s timer fires by 0.6 s. The removed one never fires. The 1 s timer, 0.6 s along,
		// is frozen by the pause and needs only part of the next second to fire. Reset drops the
		// pending 0.1 s timer, so the count stays at 2.
		timer.AddTimer(TimerId.KMatchComplete, 1);
		timer.AddTimer(TimerId.KSwitchBackground, 0.5f);
		timer.AddTimer(TimerId.KLazyLoadDelay, 0.5f);
		timer.RemoveTimer(TimerId.KLazyLoadDelay);
		Startup.Frames(Startup.FramesOf(0.6f));
		Assert.Equal(new[] { TimerId.KSwitchBackground }, receiver.got);
		timer.Pause();
		Startup.Frames(Startup.FramesOf(1));
		Assert.Single(receiver.got);
		timer.Resume();
		Startup.Frames(Startup.FramesOf(1));
		Assert.Equal(new[] { TimerId.KSwitchBackground, TimerId.KMatchComplete }, receiver.got);
		timer.AddTimer(TimerId.KMatchComplete, 0.1f);
		timer.Reset();
		Startup.Frames(Startup.FramesOf(0.5f));
		Assert.Equal(2, receiver.got.Count);
	}

	[Fact]
	public void MusicFadesBetweenSilenceAndItsVolume() {
		new Play(null);
		GameObject go = new GameObject("Music");
		Add<AudioSource>(go).volume = 0.8f;
		var music = Add<AudioController>(go);
		var source = go.GetComponent(typeof(AudioSource)) as AudioSource;
		// A stopping fade-out while not playing leaves the source stopped.
		music.FadeOut(1, true);
		Assert.False(source.isPlaying);

		// A fade-in to 0.8 over 2 s gives 0.4 after 1 s. Play jumps straight to the full volume.
		music.FadeIn(2);
		Assert.Equal(0, source.volume);
		Startup.Frames(Startup.FramesOf(1));
		Assert.Equal(0.4f, source.volume, 3);
		music.Play();
		Assert.Equal(0.8f, source.volume);
		// Fading 0.8 out over 2 s gives 0.6 after 0.5 s. It reaches 0 and stops once the 2 s have
		// passed.
		music.FadeOut(2, true);
		Startup.Frames(Startup.FramesOf(0.5f));
		Assert.Equal(0.6f, source.volume, 3);
		Startup.Frames(Startup.FramesOf(1.6f));
		Assert.Equal(0, source.volume);
		Assert.False(source.isPlaying);
		// a fade-in after a stopping fade-out keeps playing
		music.FadeIn(1);
		Startup.Frames(Startup.FramesOf(1.1f));
		Assert.True(source.isPlaying);
	}

	[Fact]
	public void LevelStripSelectsTheNearestPanelOrFlingsOne() {
		var play = new Play("Level");
		var layout = Object.FindObjectOfType(typeof(ScrollMenuLayout)) as ScrollMenuLayout;
		// A 150-pixel drag over 1 s snaps back to panel 0, while the same drag in 0.1 s flings to
		// panel 1. A 560-pixel drag over 2 s settles on the nearest panel, 2.
		play.Do("drag 600 300 450 300 1", "wait 1");
		Assert.Equal(0, layout.GetCurSel());
		play.Do("drag 600 300 450 300 0.1", "wait 1");
		Assert.Equal(1, layout.GetCurSel());
		play.Do("drag 900 300 340 300 2", "wait 1");
		Assert.Equal(2, layout.GetCurSel());
	}

	[Fact]
	public void StageWheelSelectsTheNearestStageOrFlingsOne() {
		var play = new Play("Stage");
		var layout = Object.FindObjectOfType(typeof(CircularMenuLayout)) as CircularMenuLayout;
		// A slow 300-pixel drag stays on stage 0. A 976-pixel drag over 2 s settles on stage 1,
		// and a fast 300-pixel drag then flings on to stage 2.
		play.Do("drag 700 400 400 400 1", "wait 1");
		Assert.Equal(0, layout.GetCurSel());
		play.Do("drag 1000 400 24 400 2", "wait 1");
		Assert.Equal(1, layout.GetCurSel());
		play.Do("drag 700 400 400 400 0.1", "wait 1");
		Assert.Equal(2, layout.GetCurSel());
	}

	[Fact]
	public void FilesKeepEveryLineAndHitTestsTakeTheFirstRect() {
		new Play(null);
		string path = Utils.GetAppDataPath() + "lines.txt";
		// A missing file loads as null, and a null line is saved as an empty line.
		Assert.Null(Utils.LoadTextLinesFromFile(path));
		Utils.SaveTextLinesToFile(path, new[] { "a", null, "c" });
		Assert.Equal(new[] { "a", "", "c" }, Utils.LoadTextLinesFromFile(path));

		// A zero-size rect is never hit. (20, 20) lies in both of the other rects, and the first
		// one, index 1, wins. (5, 5) lies only in rect 2, and (150, 5) lies in none, giving -1.
		Rect[] rects = { new Rect(0, 0, 0, 0), new Rect(10, 10, 50, 50), new Rect(0, 0, 100, 100) };
		Assert.Equal(1, Utils.HitTest(new Vector2(20, 20), rects));
		Assert.Equal(2, Utils.HitTest(new Vector2(5, 5), rects));
		Assert.Equal(-1, Utils.HitTest(new Vector2(150, 5), rects));
	}
}
