// One test a feature, through the program's own scenes and the start's commands.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a new Play, which makes a fresh data folder, so no test sees another's
/// save or settings. Results are read the way a user would see them: the scene name, the textures
/// drawn in the last GUI frame, plane images, the save and settings files, and the lines the
/// program writes.
/// </summary>
public class FeatureTests {
	/// <summary>
	/// The test below expects this save to show three lit stars and the digits 1 to 5 for the first
	/// Easy level. The second Easy line is the level the strip opens after it.
	/// </summary>
	public static readonly string[] EasyOneComplete = {
		"version=1.1", "neverplay=False", "lastlevel=Easy|0",
		"levelstatus=Easy|0|2|1|3|12345|0", "levelstatus=Easy|1|1|0|0|0|0"
	};

	[Fact]
	public void HomeOpensStageAndOptions() {
		var play = new Play("Home");
		play.ClickPlane(GameConstants.KMenuPlay);
		play.Wait(0.6f);
		Assert.Equal("Stage", play.Scene);

		play = new Play("Home");
		play.ClickPlane(GameConstants.KMenuOption);
		play.Wait(0.6f);
		Assert.Equal("Option", play.Scene);
	}

	[Fact]
	public void StageWheelSelectsAndOpensLevels() {
		var play = new Play("Stage");
		var layout = Object.FindObjectOfType(typeof(CircularMenuLayout)) as CircularMenuLayout;
		Texture title = play.PlaneImage("/Animation Planes/Title/Label");
		// A 300-pixel leftward drag in 0.1 s counts as a fling and moves the wheel off stage 0.
		// StageWheelSelectsTheNearestStageOrFlingsOne shows that the same drag over 1 s stays on
		// 0.
		play.Do("drag 700 400 400 400 0.1", "wait 1");
		Assert.NotEqual(0, layout.GetCurSel());
		Assert.NotEqual(title, play.PlaneImage("/Animation Planes/Title/Label"));

		play = new Play("Stage");
		// A click at the screen's centre (x 512) opens the selected stage, which is stage 0 on a
		// fresh wheel.
		play.Do("click 512 400", "wait 0.6");
		Assert.Equal("Level", play.Scene);

		play = new Play("Stage");
		play.ClickPlane(GameConstants.KMenuBack);
		play.Wait(0.6f);
		Assert.Equal("Home", play.Scene);
	}

	[Fact]
	public void LevelSelectShowsProgressAndOpensTheGame() {
		var play = new Play("Level", EasyOneComplete);
		play.Wait(0.2f);
		// The three lit stars and the five digits come from the first Easy line of
		// EasyOneComplete.
		Assert.Equal(3, play.Gui("level-star-on").Count);
		// GUI.lastFrame keeps the draw order, so the digits must be drawn left to right. The y and
		// x bounds keep only the score digits under the centred panel.
		Assert.Equal(new[] { "level-digit-1", "level-digit-2", "level-digit-3", "level-digit-4", "level-digit-5" },
			GUI.lastFrame.Where(d => d.texture.name.StartsWith("level-digit") && d.rect.y > 390 && d.rect.x < 700).Select(d => d.texture.name));
		Assert.Single(play.Gui("Level_Menu/thumb2"));

		// the third level is locked: it shakes and nothing opens
		play.Do("drag 900 300 100 300 2", "wait 1", "click 512 300", "wait 0.1");
		// r.x is a rect's left edge, so the 200 to 500 band picks the panel centred near the click
		// at x 512.
		Assert.NotEqual(362, play.Gui("level-bg").First(r => r.x > 200 && r.x < 500).x);
		play.Wait(1);
		Assert.Equal("Level", play.Scene);

		// The save's last level is Easy, so the first click moves to normal. After survival the
		// cycle wraps back to easy, so four clicks end where they started.
		string[] cycle = { "difficulty-normal", "difficulty-hard", "difficulty-survival", "difficulty-easy" };
		var difficulty = GameObject.Find("/Animation Planes/Difficulty").GetComponent(typeof(AnimPlane)) as AnimPlane;
		foreach (string image in cycle) {
			// GetHitRect gives the plane's screen rect, and Click presses its centre.
			play.Click(difficulty.GetHitRect());
			Assert.Equal(image, play.PlaneImage("/Animation Planes/Difficulty").name);
		}

		// A new Play undoes the difficulty changes above. The 400-pixel drag over 1 s settles on
		// the second panel, Easy level index 1, which the save leaves open. Opening it must also
		// rewrite lastlevel in the save.
		play = new Play("Level", EasyOneComplete);
		play.Do("drag 700 300 300 300 1", "wait 1", "click 512 300", "wait 0.6");
		Assert.Equal("Game", play.Scene);
		Assert.Equal(1, play.Level.level);
		Assert.Contains("lastlevel=Easy|1", play.Save);
	}

	[Fact]
	public void OptionsSaveSwitchesAndEraseAsksFirst() {
		var play = new Play("Option", EasyOneComplete);
		play.ClickPlane(GameConstants.KMenuEraseData);
		// Answering "no" to the confirm dialog leaves the first Easy level's saved line unchanged.
		// Answering "yes" after the second click rewrites it.
		play.Do("no");
		Assert.Contains("dialog: confirm " + GameConstants.KMsgConfirmEraseData, play.lines);
		Assert.Contains("levelstatus=Easy|0|2", play.Save);
		play.ClickPlane(GameConstants.KMenuEraseData);
		play.Do("yes");
		Assert.Contains("levelstatus=Easy|0|1", play.Save);

		// Both switches are only expected in settings.dat after Back has left the scene.
		play.ClickPlane(GameConstants.KMenuMusicOff);
		play.ClickPlane(GameConstants.KMenuSfxOff);
		play.ClickPlane(GameConstants.KMenuBack);
		Assert.Contains("music=False", play.Settings);
		Assert.Contains("sfx=False", play.Settings);

		// the escape key leaves the options with their changes saved as well
		play = new Play("Option");
		play.ClickPlane(GameConstants.KMenuMusicOff);
		play.Do("press escape");
		Assert.Contains("music=False", play.Settings);
	}

	[Fact]
	public void GameMenuHelpDressesAndRun() {
		// A first game entry shows the banner and the control tutorial. Dismissing the tutorial
		// with "i-know" writes help_control_needed=False, which is why the reload at the end no
		// longer shows it.
		var play = new Play("Game");
		Assert.Contains("banner: show", play.lines);
		Assert.Single(play.Gui("Tutorial/normal"));
		play.ClickGui("i-know");
		Assert.Empty(play.Gui("Tutorial/normal"));
		Assert.Contains("help_control_needed=False", play.Settings);

		// The first dress item is worn at once. The second is locked, so clicking it shows its own
		// unlock message (the message constant plus the item's offset of 1) and its model stays
		// inactive.
		play.ClickPlane(GameConstants.KMenuDressItem);
		Assert.True(play.Chicken.transform.Find("chicken_" + GameConstants.KDressKeys[0]).gameObject.active);
		play.ClickPlane(GameConstants.KMenuDressItem + 1);
		Assert.Contains("dialog: message " + (GameConstants.KMsgHowToUnlockDress + 1), play.lines);
		Assert.False(play.Chicken.transform.Find("chicken_" + GameConstants.KDressKeys[1]).gameObject.active);

		// Run waits 0.1 s, dismisses the tutorial if it is drawn, then clicks icon-run. Starting
		// the match must hide the banner.
		play.Run();
		Assert.Equal(Status.Start, play.Logic.GetStatus());
		Assert.Equal("banner: hide", play.lines.Last(l => l.StartsWith("banner")));

		Engine.LoadScene(GameConstants.KScreenGame);
		play.Wait(0.1f);
		Assert.Empty(play.Gui("Tutorial/normal"));
	}

	[Fact]
	public void MatchRunsFallsAndRenews() {
		var play = new Play("Game");
		play.Run();
		// a tap on the jump button at the lower right is the touch jump
		play.Wait(0.5f);
		Assert.Single(play.Gui("button-jump"));
		play.Do("click 924 700");
		Assert.Contains("sfx: jump", play.lines);
		Assert.False(play.Chicken.IsGrounded());
		// RunUntil presses Jump at each gap, so the chicken must reach a match score above 40
		// within 8 s.
		Assert.True(play.RunUntil(() => play.Logic.GetMatchScore() > 40, 8));
		Assert.True(play.Chicken.transform.position.x > 100);

		// a fall costs a life and puts the chicken back with the countdown
		Assert.True(play.RunUntil(() => play.Chicken.GetStatus() == CharacterStatus.SaveLife, 20, false));
		Assert.Single(play.Gui("digit-2"), r => r.x < 200 && r.y < 100);
		Assert.Contains(play.Gui("digit-3"), r => r.x > 400 && r.y > 300);
		play.Wait(3.1f);
		Assert.Equal(CharacterStatus.AutoRun, play.Chicken.GetStatus());

		// losing every life renews the match at the renew point
		Assert.True(play.RunUntil(() => play.Logic.GetStatus() == Status.Renew, 30, false));
		Assert.Equal(play.Logic.characterRenewPoint.x, play.Chicken.transform.position.x);
	}

	[Fact]
	public void ItemsAddALifeAndBridgeTheGaps() {
		var play = new Play("Game");
		// The seed is set after Play's seed of 3, and the scene is reloaded, so the generator lays
		// out the platforms and items that seed 2 gives. The test expects that layout to hold both
		// a life and a booster near the start.
		UnityEngine.Random.seed = 2;
		Engine.LoadScene(GameConstants.KScreenGame);
		play.Level.targetScore = 120;
		play.Run();
		play.RunUntil(() => play.Chicken.transform.position.x > 50, 10);
		// The item list is taken before any pickup. The life and booster references then turn null
		// once each is collected and destroyed.
		ItemPickup[] items = Object.FindObjectsOfType(typeof(ItemPickup)).Cast<ItemPickup>().ToArray();
		ItemPickup life = items.First(i => i.info.type == PlatformItemType.Life);
		Assert.True(play.RunUntil(() => life == null, 5));
		play.Wait(0.1f);
		// The counter showed 2 after one fall, so three lives plus the collected life gives the 4
		// checked here.
		Assert.Contains(play.Gui("digit-4"), r => r.x < 200 && r.y < 100);

		ItemPickup booster = items.First(i => i.info.type == PlatformItemType.Booster);
		Assert.True(play.RunUntil(() => booster == null, 5));
		// The booster lays bridge objects over the gaps. With jumping off, the chicken still must
		// not fall for 4 s and must move more than 40 units.
		Assert.Equal(CharacterStatus.AutoRunNoFallBoost, play.Chicken.GetStatus());
		Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>(), g => g.name.EndsWith("(bridge)"));
		float x = play.Chicken.transform.position.x;
		Assert.False(play.RunUntil(() => play.Chicken.GetStatus() == CharacterStatus.FallCliff, 4, false));
		Assert.True(play.Chicken.transform.position.x > x + 40);
	}

	[Fact]
	public void PauseResumeRestartAndLevelMenu() {
		var play = new Play("Game");
		play.Run();
		// RunUntil with a condition that is never true just plays one second of frames, jumping at
		// gaps.
		play.RunUntil(() => false, 1);
		play.Logic.WarningPopup();
		// Escape pauses and hides the warning popup. The chicken must not move during the second
		// that follows.
		play.Do("press escape");
		Assert.Equal(Status.Pause, play.Logic.GetStatus());
		Assert.Empty(play.Gui("warning"));
		Vector3 at = play.Chicken.transform.position;
		play.Wait(1);
		Assert.Equal(at, play.Chicken.transform.position);

		// Resuming brings the warning back and restarts motion.
		play.ClickGui("pause-resume");
		Assert.Equal(Status.Start, play.Logic.GetStatus());
		Assert.Single(play.Gui("warning"));
		play.RunUntil(() => false, 0.3f);
		Assert.NotEqual(at, play.Chicken.transform.position);

		play.Do("press escape");
		// Restart from the pause menu renews the match at the renew point, and the Level menu
		// button returns to the Level scene.
		play.ClickGui("pause-restart");
		Assert.Equal(Status.Renew, play.Logic.GetStatus());
		Assert.Equal(play.Logic.characterRenewPoint.x, play.Chicken.transform.position.x);

		play.Run();
		play.Do("press escape");
		play.ClickGui("pause-level-menu");
		play.Wait(0.6f);
		Assert.Equal("Level", play.Scene);
	}

	[Fact]
	public void CompletingALevelScoresSavesAndOpensTheNext() {
		var play = new Play("Game");
		// The lower target keeps the run within the 30-second limit.
		play.Level.targetScore = 150;
		play.Run();
		Assert.True(play.RunUntil(() => play.Logic.GetStatus() == Status.Complete, 30));
		// The first 5 s bring up the complete popup, and the next 6 s pass before the score digits
		// are read.
		play.Wait(5);
		var popup = Object.FindObjectOfType(typeof(PopupComplete)) as PopupComplete;
		Assert.NotNull(popup);
		play.Wait(6);
		GameLevelInfo info = play.Level;
		Assert.Equal(3, info.achieveStar);
		// The score is taken as 5 points per unit of the 150 target plus 5000 per star. The
		// remainder is the time bonus, which must lie between 1 and 5 × targetTime². For example,
		// a target time of 20 allows a bonus of up to 2000.
		int timeScore = info.completeScore - 150 * 5 - 3 * 5000;
		Assert.InRange(timeScore, 1, 5 * info.targetTime * info.targetTime);
		// The five digit planes are read as "Score Num 1" to "Score Num 5" with the texture prefix
		// removed, so score 1234 must show as "01234".
		string score = string.Concat(Enumerable.Range(1, 5).Select(i => popup.transform.Find("UI/Score Num " + i).renderer.material.mainTexture.name.Replace("complete-digit-", "")));
		Assert.Equal(info.completeScore.ToString("00000"), score);
		// Completing the level rewrites its saved line and adds a line for the next Easy level.
		Assert.Contains("levelstatus=Easy|0|2|1|3|", play.Save);
		Assert.Contains("levelstatus=Easy|1|1", play.Save);
		// A next button with a non-empty hit rect means it can be clicked.
		Assert.True(popup.transform.Find("UI/Button 3").GetComponent(typeof(AnimPlane)) is AnimPlane next && next.GetHitRect().width > 0);

		// Level 15 is the last Easy level, and the test expects its popup to offer no next level
		// (hit rect width 0). One fall with jumping off leaves this run at two stars instead of
		// three.
		string[] finalLevel = { "version=1.1", "neverplay=False", "lastlevel=Easy|15", "levelstatus=Easy|15|1|0|0|0|0" };
		play = new Play("Game", finalLevel);
		play.Level.targetScore = 150;
		play.Run();
		Assert.True(play.RunUntil(() => play.Chicken.GetStatus() == CharacterStatus.SaveLife, 20, false));
		play.Wait(3.1f);
		Assert.True(play.RunUntil(() => play.Logic.GetStatus() == Status.Complete, 30));
		play.Wait(6);
		Assert.Equal(2, play.Level.achieveStar);
		popup = Object.FindObjectOfType(typeof(PopupComplete)) as PopupComplete;
		Assert.Equal(0, (popup.transform.Find("UI/Button 3").GetComponent(typeof(AnimPlane)) as AnimPlane).GetHitRect().width);
	}

	[Fact]
	public void SurvivalCheckpointLevelsUp() {
		string[] survival = { "version=1.1", "neverplay=False", "lastlevel=Survival|0" };
		var play = new Play("Game", survival);
		Texture sky = play.PlaneImage("/Main Camera/Background Manager/Sky");
		play.Run();
		// The checkpoint is lowered to 20 after the match starts. Reaching it moves the next
		// checkpoint forward by KSurvivalCheckPointLength and changes the sky image within a
		// second.
		play.Level.checkPoint = 20;
		Assert.True(play.RunUntil(() => play.Level.checkPointComplete > 0, 10));
		Assert.Equal(20 + GameConstants.KSurvivalCheckPointLength, play.Level.checkPoint);
		play.Wait(1);
		Assert.NotEqual(sky, play.PlaneImage("/Main Camera/Background Manager/Sky"));
	}

	[Fact]
	public void AdCheckCreatesTheBannerOnlyWhenTheServerSaysSo() {
		// Only the app setting of the form "1:id" leads to a "banner: create" line naming that id.
		// The "0:" and "raw:" forms create no banner.
		Assert.Contains("banner: create ca-test/7", AdCheck("YOUR_APP_ID=1:ca-test/7"));
		Assert.DoesNotContain(AdCheck("YOUR_APP_ID=0:ca-test/7"), l => l.StartsWith("banner: create"));
		Assert.DoesNotContain(AdCheck("YOUR_APP_ID=raw:ad=x aid=ca-test/7"), l => l.StartsWith("banner: create"));
	}

	// Starts the ad-check stand-in with one app setting, runs the start's Home for a second and a half through it (the
	// stand-in as the https proxy, its certificate trusted) and returns the lines written.
	static string[] AdCheck(string app) {
		// Binding to port 0 lets the system pick a free port, which is released again so that the
		// server can bind to it.
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		string bin = Path.GetDirectoryName(typeof(FeatureTests).Assembly.Location);
		// The Play is used only for a fresh data folder path, which holds adcheck.pem.
		string data = new Play(null).data;
		var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		foreach (string arg in new[] { Path.Combine(bin, "AdCheckServer.dll"), "--port", port.ToString(), "--cert", Path.Combine(data, "adcheck.pem"), "--app", app }) info.ArgumentList.Add(arg);
		using (Process server = Process.Start(info)) {
			try {
				// Reading the server's first output line waits until it is ready before the
				// program starts.
				server.StandardOutput.ReadLine();
				var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
				foreach (string arg in new[] { Path.Combine(bin, "Example.dll"), "--data", data }) start.ArgumentList.Add(arg);
				start.Environment["https_proxy"] = "http://127.0.0.1:" + port;
				start.Environment["SSL_CERT_FILE"] = Path.Combine(data, "adcheck.pem");
				using (Process game = Process.Start(start)) {
					// Closing stdin after "wait 1.5" and "quit" ends the program's commands.
					// ReadToEnd then returns everything written until it exits.
					game.StandardInput.Write("wait 1.5\nquit\n");
					game.StandardInput.Close();
					return game.StandardOutput.ReadToEnd().Split('\n');
				}
			}
			finally {
				// The server is killed in finally, so it stops even if the program's run throws.
				server.Kill();
			}
		}
	}
}
