// The program's scenes: one builder per scene index, making the objects, components and inspector values that the
// scripts look up (object paths as they find them), blank named placeholder textures for the art, and blank
// placeholders under the Resources paths the scripts load.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Builds each scene from plain objects through the helpers at the bottom. Each menu builder calls
/// Common first, so that levels, settings and effect hold the current scene's objects before the
/// builder hands them to its menu scripts. Game builds its own copies of these and does not read
/// the fields.
/// </summary>
public static class Scenes {
	/// <summary>
	/// Game gives the main camera every layer but this one and gives the UI camera only this one,
	/// so the two cameras never draw the same objects. For example, ~(1 &lt;&lt; 8) clears just the
	/// bit worth 256.
	/// </summary>
	public const int UILayer = 8;
	/// <summary>
	/// Index pairs these names by position with its own array of screen indexes, so both lists must
	/// keep the same order.
	/// </summary>
	public static readonly string[] Names = { "Home", "Stage", "Level", "Game", "Option" };

	// The current scene's shared pieces, set by Common.
	static GameLevelManager levels;
	static GameSettingManager settings;
	static ScreenEffect effect;

	public static void Register() {
		Engine.RegisterScene(GameConstants.KScreenHome, "Home", Home);
		Engine.RegisterScene(GameConstants.KScreenStage, "Stage", Stage);
		Engine.RegisterScene(GameConstants.KScreenLevel, "Level", Level);
		Engine.RegisterScene(GameConstants.KScreenGame, "Game", Game);
		Engine.RegisterScene(GameConstants.KScreenOption, "Option", Option);
		// Each screen index is bound to its name and builder before the Resources placeholders are
		// added.
		RegisterResources();
	}

	/// <summary>
	/// The match ignores case, so "stage" gives GameConstants.KScreenStage. An unknown name throws
	/// CommandException, which Program reports before exiting with code 2.
	/// </summary>
	public static int Index(string name) {
		int[] index = { GameConstants.KScreenHome, GameConstants.KScreenStage, GameConstants.KScreenLevel, GameConstants.KScreenGame, GameConstants.KScreenOption };
		for (int i = 0; i < Names.Length; i++)
			if (string.Equals(Names[i], name, StringComparison.OrdinalIgnoreCase)) return index[i];
		throw new CommandException("unknown scene " + name);
	}

	// Blank placeholders for everything the scripts load through Resources.
	static void RegisterResources() {
		// Each clip is registered under "Music Sfx/" plus its name, for example "Music Sfx/menu
		// bg", which Menu loads.
		foreach (string s in new[] { "click", "jump", "pickup", "fallcliff", "winjoy", "counting", "game bg easy", "game bg normal", "game bg hard", "menu bg" })
			Resources.Register("Music Sfx/" + s, Clip(s));
		foreach (string s in new[] { "normal", "speedup", "doublejump" })
			Res("Tutorial/" + s, 682, 328);
		// There is one thumbnail per level, from "Level Menu/thumb1" to thumbKMaxLevel.
		for (int i = 1; i <= GameConstants.KMaxLevel; i++)
			Res("Level Menu/thumb" + i, 256, 192);
		// Theme folders are numbered from 1 while the Themes rows are indexed from 0. For example,
		// t = 2 and i = 3 registers "Background/Theme2/m1_03" and "Background/Theme2/m2_03".
		for (int t = 1; t <= Themes.Length; t++) {
			Res("Background/Theme" + t + "/sky", 512, 256);
			for (int i = 1; i <= 5; i++) {
				Res("Background/Theme" + t + "/m1_0" + i, 512, 256);
				Res("Background/Theme" + t + "/m2_0" + i, 512, 256);
			}
			Res("Background/Platform Theme" + t + "/base", 128, 128);
			Res("Background/Platform Theme" + t + "/surface", 128, 32);
		}
		// The material name passes through Name, so its spaces become underscores while the
		// registered path keeps them.
		foreach (string key in GameConstants.KDressKeys) {
			string dir = "Chicken Dress/" + key + "/";
			Res(dir + "icon", 90, 90);
			Res(dir + "name", 128, 32);
			Res(dir + "hat (iphone)", 128, 128);
			Resources.Register(dir + "body mtl", Mtl(Name(dir + "body mtl"), null));
		}
	}

	// ---- Home, Stage, Level, Option ----

	public static void Home() {
		// Common must run first: the menu script below is given the settings and effect it has
		// just set.
		Common();
		Transform planes = Obj("Animation Planes").transform;
		Plane("Play", planes, new Vector3(-2, -1, 0), Tex("home-play", 256, 128));
		Plane("Option", planes, new Vector3(4, -4, 0), Tex("home-option", 200, 100));
		GameObject menu = Menu("Home Menu");
		HomeMenu home = Add<HomeMenu>(menu);
		home.gameSettingManager = settings;
		home.screenEffect = effect;
		Add<AdManager>(menu);
	}

	public static void Stage() {
		Common();
		// There are four bundles, numbered 1 to 4 in their texture names. The Sky and Label planes
		// start with the first bundle's art.
		StageResBundle[] res = new StageResBundle[4];
		for (int i = 0; i < res.Length; i++) {
			res[i] = new StageResBundle();
			res[i].texTitle = Tex("stage-title-" + (i + 1), 400, 100);
			res[i].texSky = Tex("stage-sky-" + (i + 1), 1024, 512);
		}
		Transform planes = Obj("Animation Planes").transform;
		Plane("Sky", planes, new Vector3(0, 0, 5), res[0].texSky);
		Back(planes);
		Plane("Selector", planes, new Vector3(0, -1, 0), Tex("stage-selector", 512, 512));
		// The "Title" object carries its "Label" plane at its own origin, in the same way Back
		// nests "Label" under "Back".
		Plane("Label", Obj("Title", planes, new Vector3(0, 3.5f, 0)).transform, Vector3.zero, res[0].texTitle);
		GameObject menu = Menu("Stage Menu");
		// The gesture detector and layout go on the menu object before StageMenu.
		Add<TouchGestureDetector>(menu);
		Add<CircularMenuLayout>(menu);
		StageMenu stage = Add<StageMenu>(menu);
		stage.gameLevelManager = levels;
		stage.gameSettingManager = settings;
		stage.screenEffect = effect;
		stage.stageRes = res;
	}

	public static void Level() {
		Common();
		// Index 0 is easy, 1 normal, 2 hard and 3 survival. The Difficulty plane starts on easy.
		Texture2D[] difficulty = { Tex("difficulty-easy", 209, 159), Tex("difficulty-normal", 209, 159), Tex("difficulty-hard", 209, 159), Tex("difficulty-survival", 209, 159) };
		Transform planes = Obj("Animation Planes").transform;
		Back(planes);
		Plane("Difficulty", planes, new Vector3(5, -4, 0), difficulty[0]);
		GameObject menu = Menu("Level Menu");
		Add<TouchGestureDetector>(menu);
		Add<ScrollMenuLayout>(menu);
		LevelSelector selector = Add<LevelSelector>(menu);
		LevelMenu level = Add<LevelMenu>(menu);
		selector.gameLevelManager = levels;
		selector.levelMenu = level;
		selector.texLevelBg = Tex("level-bg", 300, 300);
		selector.texLevelLabel = Tex("level-label", 120, 48);
		selector.texLevelLock = Tex("level-lock", 256, 192);
		selector.texLevelSurvival = Tex("level-survival", 256, 192);
		selector.texStar = new[] { Tex("level-star-off", 56, 56), Tex("level-star-on", 56, 56) };
		// A count of 10 gives level-digit-0 to level-digit-9, with no colon entry.
		selector.texDigit = Digits("level-digit-", 10, 48, 64);
		// The selector and the menu are on the same object and are wired to each other in both
		// directions.
		level.levelSelector = selector;
		level.gameLevelManager = levels;
		level.gameSettingManager = settings;
		level.screenEffect = effect;
		level.texDifficulty = difficulty;
	}

	public static void Option() {
		Common();
		// Index 0 is off and 1 is on. Both switches start on, which matches Startup.Init enabling
		// music and sound effects.
		Texture2D[] onOff = { Tex("option-off", 100, 54), Tex("option-on", 100, 54) };
		Transform planes = Obj("Animation Planes").transform;
		Back(planes);
		Plane("Onoff Music", planes, new Vector3(2.5f, 1.5f, 0), onOff[1]);
		Plane("Onoff Sfx", planes, new Vector3(2.5f, 0, 0), onOff[1]);
		Plane("Label Erase", planes, new Vector3(0, -2.5f, 0), Tex("option-erase", 318, 54));
		GameObject menu = Menu("Option Menu");
		OptionMenu option = Add<OptionMenu>(menu);
		option.gameLevelManager = levels;
		option.gameSettingManager = settings;
		option.screenEffect = effect;
		option.texOnOff = onOff;
	}

	// Main Camera, Screen Effect and the game data of a menu scene.
	static void Common() {
		GameObject cam = Obj("Main Camera", null, new Vector3(0, 0, -10));
		cam.tag = "MainCamera";
		// A culling mask of -1 sets every bit, so the menu camera draws all layers, layer 8
		// included.
		Camera camera = Add<Camera>(cam);
		camera.fieldOfView = 60;
		camera.cullingMask = -1;
		effect = Effect(Obj("Screen Effect"));
		GameObject data = Obj("Game Data");
		// Both managers share the "Game Data" object. Settings is given the level manager it
		// reads.
		levels = Add<GameLevelManager>(data);
		settings = Add<GameSettingManager>(data);
		settings.gameLevelManager = levels;
	}

	// The menu object: Timer + AudioSource (its music) before the menu's scripts.
	static GameObject Menu(string name) {
		GameObject menu = Obj(name);
		Add<Timer>(menu);
		Add<AudioSource>(menu).clip = Resources.Load("Music Sfx/menu bg") as AudioClip;
		return menu;
	}

	// "Back" at the top left (its x is set by the menu script) with the "Label" plane the script clicks.
	static void Back(Transform planes) {
		Plane("Label", Obj("Back", planes, new Vector3(-6, 4.5f, 0)).transform, Vector3.zero, Tex("back", 160, 80));
	}

	static ScreenEffect Effect(GameObject go) {
		ScreenEffect e = Add<ScreenEffect>(go);
		e.texFlashWhite = Tex("flash-white", 16, 16);
		e.texFlashBlack = Tex("flash-black", 16, 16);
		e.texInfoLoading = Tex("info-loading", 200, 60);
		return e;
	}

	// ---- Game ----

	// Background themes: Resources folder, sun, platform art, no floating item.
	static readonly int[][] Themes = { new[] { 0, 0, 0 }, new[] { 1, 1, 1 }, new[] { 2, 0, 2 }, new[] { 3, 1, 3 } };

	public static void Game() {
		// Every UI object of the Game scene sits 1000 units below the origin, far from the play
		// field. The UI camera is placed 10 units behind that point.
		Vector3 ui = new Vector3(0, -1000, 0);

		// Main Camera with the background behind the play field.
		GameObject cam = Obj("Main Camera", null, new Vector3(3, 19, -20));
		// The culling mask leaves out layer 8, so the Screen Item, dress room and popup are drawn
		// only by the UI camera.
		cam.tag = "MainCamera";
		Camera camera = Add<Camera>(cam);
		camera.fieldOfView = 60;
		camera.cullingMask = ~(1 << UILayer);
		CameraScrolling scrolling = Add<CameraScrolling>(cam);
		// As a child of the camera at local z 120, the background moves with the camera.
		GameObject bgm = Obj("Background Manager", cam.transform, new Vector3(0, 0, 120));
		Render(Obj("Sky", bgm.transform, new Vector3(0, 0, 30)), null);
		Render(Obj("Sun", bgm.transform, new Vector3(-60, 40, 20)), null);
		// Mountain 1 sits at local z 15 with Part 2 at x 247.5. Mountain 2 sits at z 10 with Part
		// 2 at x 495.
		for (int m = 1; m <= 2; m++) {
			GameObject mountain = Obj("Mountain " + m, bgm.transform, new Vector3(0, -20, 20 - m * 5));
			Render(Obj("Part 1", mountain.transform, new Vector3(0, 0, 0)), null);
			Render(Obj("Part 2", mountain.transform, new Vector3(247.5f * m, 0, 0)), null);
		}
		BackgroundManager background = Add<BackgroundManager>(bgm);
		// Each Themes row is copied into one BackgroundTheme. For example, the row {2, 0, 2} gives
		// themeIdx 2, sunIdx 0 and platformIdx 2. floatingIdx is set to -1 for every theme.
		background.themes = new BackgroundTheme[Themes.Length];
		for (int i = 0; i < Themes.Length; i++) {
			background.themes[i] = new BackgroundTheme();
			background.themes[i].themeIdx = Themes[i][0];
			background.themes[i].sunIdx = Themes[i][1];
			background.themes[i].platformIdx = Themes[i][2];
			background.themes[i].floatingIdx = -1;
		}
		// The sun column of Themes holds only 0 and 1, which fit this two-entry array.
		background.texSun = new[] { Tex("sun-1", 128, 128), Tex("sun-2", 128, 128) };
		background.texCloud = new[] { Tex("cloud-1", 256, 128), Tex("cloud-2", 256, 128), Tex("cloud-3", 256, 128) };
		background.mtlPlatformSurface = Mtl("platform-surface", null);
		background.mtlPlatformBase = Mtl("platform-base", null);
		// Both arrays are empty, which fits every theme's floatingIdx of -1.
		background.floatingItemPrefab = new GameObject[0];
		background.floatingItemPos = new Vector3[0];
		GameObject cloud = Obj("Cloud");
		Render(cloud, null);
		background.cloudPrefab = Engine.MakePrefab(cloud);

		// The UI camera sees only "/Screen Item" (layer 8), far below the play field.
		GameObject uiCam = Obj("UI Camera", null, ui + new Vector3(0, 0, -10));
		Camera uiCamera = Add<Camera>(uiCam);
		uiCamera.fieldOfView = 60;
		uiCamera.cullingMask = 1 << UILayer;

		// Screen Item: match info, controls, screen effect and pause popup (their Awake runs before GameLogic's).
		GameObject screenItem = Obj("Screen Item", null, ui);
		GameObject matchInfoGo = Obj("Match Info", screenItem.transform);
		Add<Timer>(matchInfoGo);
		MatchInfo matchInfo = Add<MatchInfo>(matchInfoGo);
		matchInfo.progressBar = Tex("progress-bar", 512, 48);
		matchInfo.progressIcon = Tex("progress-icon", 48, 48);
		matchInfo.progressDeath = Tex("progress-death", 48, 48);
		matchInfo.lifeIcon = new[] { Tex("life-easy", 96, 96), Tex("life-normal", 96, 96), Tex("life-hard", 96, 96), Tex("life-survival", 96, 96) };
		// A count of 11 gives digit-0 to digit-9 at indexes 0 to 9 and "digit-colon" at index 10.
		matchInfo.digit = Digits("digit-", 11, 48, 64);
		matchInfo.warning = Tex("warning", 300, 100);
		// Life comes first and booster second, the same order as items.itemPrefabs.
		matchInfo.texItem = new[] { Tex("item-life", 256, 96), Tex("item-booster", 256, 96) };
		matchInfo.texItemProgBg = Tex("item-progress-bg", 300, 30);
		matchInfo.texItemProgBar = Tex("item-progress-bar", 280, 20);
		matchInfo.texItemProgShadow = Tex("item-progress-shadow", 300, 30);
		ScreenControl control = Add<ScreenControl>(Obj("Screen Control", screenItem.transform));
		control.texDim = Tex("dim", 16, 16);
		control.texIKnow = Tex("i-know", 160, 64);
		control.texIconMenu = Tex("icon-menu", 96, 96);
		control.texIconPause = Tex("icon-pause", 96, 96);
		control.texIconRun = Tex("icon-run", 200, 120);
		ScreenEffect screenEffect = Effect(Obj("Screen Effect", screenItem.transform));
		PopupPause pause = Add<PopupPause>(Obj("Popup Pause", screenItem.transform));
		pause.texDim = Tex("pause-dim", 16, 16);
		pause.bg = Tex("pause-bg", 600, 300);
		pause.btnResume = Tex("pause-resume", 120, 120);
		pause.btnRestart = Tex("pause-restart", 120, 120);
		pause.btnMainMenu = Tex("pause-level-menu", 120, 120);
		// This call runs after all of Screen Item's children exist, because SetLayer reaches only
		// the children present when it runs.
		SetLayer(screenItem, UILayer);

		GameObject itemContainer = Obj("Game Item Container");

		// The ground from the home point to the platforms' start, its top face at y 16.
		GameObject ground = Obj("Ground", null, new Vector3(79, 16, 0));
		// With the object at (79, 16) and the box centred 40 to the left and 0.5 down, the box
		// spans x -1 to 79 and y 15 to 16. The ground therefore ends at platformStartPoint x 79,
		// and its top is at y 16.
		Box(ground, new Vector3(-40, -0.5f, 0), new Vector3(80, 1, 6), false);

		// The chicken: its foot (the controller's bottom) is at position.y.
		GameObject chicken = Obj("Chicken");
		CharacterController cc = Add<CharacterController>(chicken);
		// A height of 1 with a centre of 0.5 puts the capsule between 0 and 1 above the pivot.
		// Standing on the ground, position.y is 16, the y of characterHomePoint.
		cc.height = 1;
		cc.radius = 0.5f;
		cc.center = new Vector3(0, 0.5f, 0);
		Add<Timer>(chicken);
		Add<Animation>(chicken);
		Add<PlatformerPlayerAnimation>(chicken);
		Add<CameraTargetAttributes>(chicken);
		PlatformerController platformer = Add<PlatformerController>(chicken);
		platformer.movement = new PlatformerControllerMovement();
		platformer.texSpeed = Tex("button-speed", 200, 200);
		platformer.texJump = Tex("button-jump", 200, 200);
		Transform fx = Obj("Effect", chicken.transform).transform;
		Obj("Trail", fx);
		// Each of the six effect objects gets its own ParticleEmitter.
		foreach (string e in new[] { "In Air", "Platform Dust", "Speed Line", "Power Up", "Power Up Start", "Booster" })
			Add<ParticleEmitter>(Obj(e, fx));
		// Find works only after the loop above has created "Power Up Start".
		Transform powerUpStart = fx.Find("Power Up Start");
		Add<ParticleEmitter>(Obj("Sub 1", powerUpStart));
		Add<ParticleEmitter>(Obj("Sub 2", powerUpStart));
		Render(Obj("chicken_body", chicken.transform), Mtl("chicken-body", null));
		Render(Obj("chicken_comb", chicken.transform), Mtl("chicken-comb", null));
		Render(Obj("chicken_booster", chicken.transform), Mtl("chicken-booster", null));
		// There is one dress model per key, each with its own material. All of them start
		// inactive.
		foreach (string key in GameConstants.KDressKeys) {
			GameObject dress = Obj("chicken_" + key, chicken.transform);
			Render(dress, Mtl("chicken-" + key, null));
			dress.active = false;
		}
		scrolling.target = chicken.transform;

		// Game Logic with the level, settings, platforms, items and the match rules.
		GameObject logicGo = Obj("Game Logic");
		Add<Timer>(logicGo);
		Add<AudioSource>(logicGo);
		Add<AudioController>(logicGo);
		GameAddonManager addons = Add<GameAddonManager>(logicGo);
		GameLevelManager gameLevels = Add<GameLevelManager>(logicGo);
		GameSettingManager gameSettings = Add<GameSettingManager>(logicGo);
		LevelAttributes attributes = Add<LevelAttributes>(logicGo);
		PlatformGenerator generator = Add<PlatformGenerator>(logicGo);
		PlatformItemGenerator items = Add<PlatformItemGenerator>(logicGo);
		// GameLogic is added last on "Game Logic", after the managers and generators it is given
		// below.
		GameLogic logic = Add<GameLogic>(logicGo);
		addons.gameLevelManager = gameLevels;
		gameSettings.gameLevelManager = gameLevels;
		attributes.gameLogic = logic;
		attributes.mainCameraController = scrolling;
		attributes.platformController = generator;
		// The rectangle covers x 0 to 34 and y -75 to 75.
		attributes.bounds = new Rect(0, -75, 34, 150);
		generator.gameLogic = logic;
		generator.gameLevelManager = gameLevels;
		generator.levelAttributes = attributes;
		generator.platformItemGenerator = items;
		generator.characterPosition = chicken.transform;
		// Slot 0 is empty, slot 1 is flat, slot 2 slopes down and slot 3 slopes up. The slope
		// argument is 0, -1 or 1 respectively.
		generator.platformTypePrefabs = new[] { null, Tile("Platform Flat", 0), Tile("Platform Slope Down", -1), Tile("Platform Slope Up", 1) };
		generator.platformContainerPrefabs = Engine.MakePrefab(Obj("Platform Container"));
		generator.dangerPlatformPatternEasy1 = Pattern("F6,0 F6,0 F9,0");
		generator.dangerPlatformPatternEasy2 = Pattern("F6,0 U6,2 F9,0 F6,0");
		generator.dangerPlatformPatternEasy3 = Pattern("F6,0 F10,1 D6,-2 F9,0");
		generator.dangerPlatformPatternEasy4 = Pattern("F6,0 U6,2 F10,1 D6,-2 F11,0");
		generator.dangerPlatformPatternNormal1 = Pattern("F6,0 F11,0 F6,0");
		generator.dangerPlatformPatternNormal2 = Pattern("F6,0 U6,2 F11,1 F10,-1");
		generator.dangerPlatformPatternNormal3 = Pattern("F6,0 F12,1 D6,-2 F11,0 U6,2");
		generator.dangerPlatformPatternNormal4 = Pattern("F6,0 F12,2 D6,-2 F13,-1 F12,0");
		generator.dangerPlatformPatternHard1 = Pattern("F6,0 F12,1 F12,-1");
		generator.dangerPlatformPatternHard2 = Pattern("F6,0 U6,2 F13,1 D6,-2 F12,0");
		generator.dangerPlatformPatternHard3 = Pattern("F6,0 F13,2 F13,-2 U6,2");
		generator.dangerPlatformPatternHard4 = Pattern("F6,0 F14,1 D6,-2 F14,0 U6,2 F13,-1");
		generator.dangerPlatformPatternHard5 = Pattern("F6,0 F15,2 F14,-2 U6,2 F15,0 D6,-2");
		items.gameLogic = logic;
		items.itemPrefabs = new[] { Item("Item Life"), Item("Item Booster") };
		logic.gameLevelManager = gameLevels;
		logic.gameSettingManager = gameSettings;
		logic.levelAttributes = attributes;
		logic.character = chicken;
		logic.platformGenerator = generator;
		logic.platformItemGenerator = items;
		// The home point is on the ground's top at y 16. The renew point is 1 unit higher at x 54.
		// The platform start is the ground's right end at (79, 16).
		logic.characterHomePoint = new Vector2(3, 16);
		logic.characterRenewPoint = new Vector2(54, 17);
		logic.platformStartPoint = new Vector2(79, 16);
		logic.matchStartPoint = new Vector2(60, 16);
		logic.gameItemPrefabs = new[] { HomeEndPrefab() };
		logic.dressRoomPrefab = DressRoomPrefab(ui);
		logic.popupCompletePrefab = PopupCompletePrefab(ui);

		background.gameLogic = logic;
		matchInfo.gameLogic = logic;
		matchInfo.screenControl = control;
		control.gameLogic = logic;
		control.gameSettingManager = gameSettings;
		control.gameLevelManager = gameLevels;
		pause.gameLogic = logic;
		platformer.gameLogic = logic;
		platformer.gameSettingManager = gameSettings;
		platformer.platformGenerator = generator;
		platformer.matchInfo = matchInfo;
	}

	// A platform tile: the top face of its collider runs from its start, 6 to the left (2 lower for up, 2 higher
	// for down), to its pivot at its right end.
	static GameObject Tile(string name, int slope) {
		GameObject tile = Obj(name);
		GameObject body = tile;
		if (slope != 0) {
			body = Obj("Slope", tile.transform);
			// The angle is atan2(2, 6), about 18.43 degrees, which makes a 6 by 2 incline.
			body.transform.Rotate(new Vector3(0, 0, slope * Mathf.Atan2(2, 6) * Mathf.Rad2Deg));
		}
		// The slope length √40 ≈ 6.32 is the hypotenuse of a 6 run and a 2 rise. A flat tile is 6
		// long.
		float length = slope != 0 ? Mathf.Sqrt(40) : 6;
		// Centring the box half a length to the left makes it run from the pivot leftward, with
		// its top face at the body's origin. For a flat tile that is x -6 to 0 at y 0.
		Box(body, new Vector3(-length * 0.5f, -0.5f, 0), new Vector3(length, 1, 6), false);
		Render(body, null);
		return Engine.MakePrefab(tile);
	}

	// "F6,0 U6,2 D6,-2": steps of type Flat, SlopeUp or SlopeDown with their offsets.
	static DangerPlatformPattern[] Pattern(string steps) {
		List<DangerPlatformPattern> list = new List<DangerPlatformPattern>();
		// Steps must be separated by single spaces. An empty or malformed step throws while the
		// scene is being built.
		foreach (string s in steps.Split(' ')) {
			string[] xy = s.Substring(1).Split(',');
			DangerPlatformPattern p = new DangerPlatformPattern();
			// Any letter other than U or D gives Flat. For example, "U6,2" becomes SlopeUp with
			// offset (6, 2), and "F12,-1" becomes Flat with offset (12, -1).
			p.type = s[0] == 'U' ? PlatformType.SlopeUp : s[0] == 'D' ? PlatformType.SlopeDown : PlatformType.Flat;
			p.offset = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
			list.Add(p);
		}
		return list.ToArray();
	}

	static GameObject Item(string name) {
		GameObject item = Obj(name);
		Add<ItemPickup>(item);
		// The 1×1×1 box is a trigger, so the chicken passes through the item rather than standing
		// on it.
		Box(item, Vector3.zero, new Vector3(1, 1, 1), true);
		Render(item, Mtl(Name(name), null));
		return Engine.MakePrefab(item);
	}

	static GameObject HomeEndPrefab() {
		GameObject end = Obj("Home End");
		Add<HomeEnd>(end);
		Render(end, Mtl("home-end", null));
		return Engine.MakePrefab(end);
	}

	// The dress room: its own camera renders nothing (cullingMask 0); items are made under "UI" from the item prefab.
	static GameObject DressRoomPrefab(Vector3 pos) {
		GameObject item = Obj("Dress Item");
		Plane("Icon", item.transform, Vector3.zero, null);
		Render(Obj("Label", item.transform, new Vector3(0, -1.2f, 0)), null);
		Engine.MakePrefab(item);
		GameObject room = Obj("Dress Room", null, pos);
		// A culling mask of 0 means this camera draws no layer.
		Add<Camera>(Obj("Camera", room.transform, new Vector3(0, 0, -10))).cullingMask = 0;
		Obj("UI", room.transform);
		DressRoom dressRoom = Add<DressRoom>(room);
		dressRoom.itemPrefab = item;
		dressRoom.texItemNotAvailable = Tex("dress-not-available", 90, 90);
		// This call runs after "Camera" and "UI" exist, so the whole room moves to layer 8.
		SetLayer(room, UILayer);
		return Engine.MakePrefab(room);
	}

	// The complete popup, placed in front of the UI camera so its buttons map to distinct screen rects.
	static GameObject PopupCompletePrefab(Vector3 pos) {
		GameObject popup = Obj("Popup Complete", null, pos);
		Add<Timer>(popup);
		PopupComplete complete = Add<PopupComplete>(popup);
		complete.texDigit = Digits("complete-digit-", 10, 48, 64);
		complete.texStar = new[] { Tex("complete-star-off", 64, 64), Tex("complete-star-on", 64, 64) };
		complete.texControls = new[] { Tex("complete-level-menu", 160, 160), Tex("complete-restart", 160, 160), Tex("complete-next", 160, 160) };
		complete.texLifeBonus = Tex("complete-life-bonus", 256, 64);
		complete.texTimeBonus = Tex("complete-time-bonus", 256, 64);
		complete.mtlCommonUnlit = Mtl("common-unlit", null);
		Transform ui = Obj("UI", popup.transform).transform;
		for (int i = 1; i <= 3; i++)
			Plane("Button " + i, ui, new Vector3(-3 + (i - 1) * 3, -3, 0), null);
		Plane("High Score", ui, new Vector3(3, 1.5f, 0), Tex("complete-high-score", 200, 80));
		Plane("Bonus", ui, new Vector3(-5.7f, -1.29f, 0), null);
		Plane("Level Num 2", ui, new Vector3(0.6f, 3, 0), null);
		Render(Obj("Level Num 1", ui, new Vector3(0, 3, 0)), null);
		for (int i = 1; i <= 5; i++)
			Render(Obj("Score Num " + i, ui, new Vector3(-1.2f + (i - 1) * 0.6f, 0, 0)), null);
		for (int i = 1; i <= 3; i++)
			Render(Obj("Star " + i, ui, new Vector3(-1 + (i - 1), 1.5f, 0)), null);
		SetLayer(popup, UILayer);
		return Engine.MakePrefab(popup);
	}

	// ---- helpers ----

	static GameObject Obj(string name, Transform parent = null, Vector3 localPos = default(Vector3)) {
		GameObject go = new GameObject(name);
		// The parent is set before the position, so localPos is relative to the parent. With the
		// default, the object sits at the parent's origin, or at the world origin when there is no
		// parent.
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = localPos;
		return go;
	}

	static T Add<T>(GameObject go) where T : Component {
		return go.AddComponent(typeof(T)) as T;
	}

	// A plane the scripts animate: Renderer (showing tex) + AnimPlane.
	static GameObject Plane(string name, Transform parent, Vector3 localPos, Texture2D tex) {
		GameObject go = Obj(name, parent, localPos);
		// The material name is lowercased with spaces turned into hyphens, so "Onoff Music"
		// becomes "onoff-music". A null tex leaves the material untextured.
		Render(go, Mtl(name.ToLowerInvariant().Replace(' ', '-'), tex));
		Add<AnimPlane>(go);
		return go;
	}

	static Renderer Render(GameObject go, Material material) {
		Renderer r = Add<Renderer>(go);
		// Without a material, the renderer gets a new untextured one named after the object, so
		// "Part 1" gives "Part_1".
		r.material = material ?? Mtl(Name(go.name), null);
		return r;
	}

	static Material Mtl(string name, Texture2D tex) {
		Material m = new Material();
		m.name = name;
		m.mainTexture = tex;
		return m;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger) {
		BoxCollider box = Add<BoxCollider>(go);
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	static void SetLayer(GameObject go, int layer) {
		// The walk is depth-first over the children present at the time of the call. Objects
		// parented later keep their own layer.
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; i++)
			SetLayer(go.transform.GetChild(i).gameObject, layer);
	}

	// Texture and clip names carry no spaces, so `show` lines split on blanks.
	static string Name(string s) {
		// Only spaces are replaced, so "menu bg" becomes "menu_bg" and other characters stay as
		// they are.
		return s.Replace(' ', '_');
	}

	static Texture2D Tex(string name, int width, int height) {
		Texture2D t = new Texture2D(width, height);
		t.name = Name(name);
		return t;
	}

	static Texture2D[] Digits(string prefix, int count, int width, int height) {
		Texture2D[] digits = new Texture2D[count];
		for (int i = 0; i < count; i++)
			digits[i] = Tex(prefix + (i < 10 ? i.ToString() : "colon"), width, height);
		return digits;
	}

	static void Res(string path, int width, int height) {
		// The Resources path keeps its spaces while the texture name has underscores. For example,
		// "Level Menu/thumb3" is stored under that path with the name "Level_Menu/thumb3".
		Resources.Register(path, Tex(path, width, height));
	}

	static AudioClip Clip(string name) {
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}
}
