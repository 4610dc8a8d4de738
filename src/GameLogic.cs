/*
 * Runs one play session as a status machine (MainMenu, Start, Pause, Complete, Renew) driven by
 * SetStatus, turning menu commands, timer callbacks, item pickups and character position reports
 * into score, life and time changes. The private updaters write into the fields below and push a
 * full snapshot to the match info display through UpdateMatchInfo. Completion scoring, star rating
 * and best scores are written into the current level info object held by the level manager. Scene
 * changes are deferred: GotoScene fades out and arms a timer, and OnTimer later starts the async
 * load.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameLogic : UnityEngine.MonoBehaviour
{
	public GameLevelManager gameLevelManager;
	public GameSettingManager gameSettingManager;
	public LevelAttributes levelAttributes;
	public UnityEngine.GameObject character;
	public PlatformGenerator platformGenerator;
	public PlatformItemGenerator platformItemGenerator;
	/// <summary>
	/// Not serialized, so the inspector cannot change the starting value; Start sets MainMenu again
	/// in any case.
	/// </summary>
	[System.NonSerialized]
	public Status status = Status.MainMenu;
	public UnityEngine.GameObject dressRoomPrefab;

	private DressRoom dressRoom;
	private MatchInfo matchInfo;
	private ScreenControl screenControl;
	private ScreenEffect screenEffect;

	/// <summary>
	/// SetStatus spawns here only when called with MainMenu and param 1; the renew point below is
	/// used for every other respawn.
	/// </summary>
	public UnityEngine.Vector2 characterHomePoint = new UnityEngine.Vector2(3, 1);
	public UnityEngine.Vector2 characterRenewPoint = new UnityEngine.Vector2(54, 17);
	public UnityEngine.Vector2 platformStartPoint = new UnityEngine.Vector2(79, 16);
	/// <summary>
	/// Its x value is the origin for distance-based score and the mountain animation offset.
	/// </summary>
	public UnityEngine.Vector2 matchStartPoint = new UnityEngine.Vector2(60, 16);

	/// <summary>
	/// StartMatch sets this back to 3; it also sets the star rating and life bonus in
	/// LevelComplete.
	/// </summary>
	int lifeLeft = 3;
	/// <summary>
	/// Counts down only while status is Start, and is squared in the completion score.
	/// </summary>
	float timeLeft;
	int score;
	int giftCollected;
	GameAddonManager gameAddonManager;

	public UnityEngine.GameObject[] gameItemPrefabs;
	bool generateGiftItem;

	public UnityEngine.GameObject fxMatchEndChickenHenPrefab;
	private UnityEngine.GameObject fxMatchEndChickenHen;

	public UnityEngine.GameObject popupCompletePrefab;
	PopupPause popupPause;
	PopupComplete popupComplete;

	PlatformerController platformer;
	/// <summary>
	/// A value of -1 means no scene change is pending; GotoScene ignores further requests while it
	/// is 0 or more.
	/// </summary>
	int nextScene = -1;
	BackgroundManager background;
	Timer timer;
	AudioController bgMusic;


	/// <summary>
	/// Looks up components by absolute hierarchy path; GameObject.Find returns null for a missing
	/// path, so the chained GetComponent call would throw.
	/// </summary>
	public void Awake()
	{
		matchInfo = GameObject.Find("/Screen Item/Match Info").GetComponent(typeof(MatchInfo)) as MatchInfo;
		matchInfo.Hide();
		screenControl = GameObject.Find("/Screen Item/Screen Control").GetComponent(typeof(ScreenControl)) as ScreenControl;
		screenEffect = GameObject.Find("/Screen Item/Screen Effect").GetComponent(typeof(ScreenEffect)) as ScreenEffect;
		popupPause = GameObject.Find("/Screen Item/Popup Pause").GetComponent(typeof(PopupPause)) as PopupPause;
		popupPause.Hide();
		platformer = character.GetComponent(typeof(PlatformerController)) as PlatformerController;
		background = GameObject.Find("/Main Camera/Background Manager").GetComponent(typeof(BackgroundManager)) as BackgroundManager;
		timer = GetComponent(typeof(Timer)) as Timer;
		bgMusic = GetComponent(typeof(AudioController)) as AudioController;
		gameAddonManager = GetComponent(typeof(GameAddonManager)) as GameAddonManager;
	}

	public void Start()
	{
		Utils.AccumulateScreenEnter(GameConstants.KScreenGame);
		// Param 1 does a full world reset and spawns the character at the home point.
		SetStatus(Status.MainMenu, 1);
		background.SetTheme(gameLevelManager.GetCurGameLevel().level);

		var levelInfo = gameLevelManager.GetCurGameLevel();
		// Easy maps to "easy", Normal to "normal", and any other difficulty to "hard".
		bgMusic.SetClip(Resources.Load("Music Sfx/game bg " + (levelInfo.difficulty == GameDifficulty.Easy ? "easy" : (levelInfo.difficulty == GameDifficulty.Normal ? "normal" : "hard"))) as AudioClip);
		if(gameSettingManager.IsMusicEnabled())
			bgMusic.Play();
		else
			bgMusic.Stop();

		Utils.PlaySfx("jump", 0f);
		nextScene = -1;

		screenEffect.FlashOff("black", 0.5f);
	}

	public void Update()
	{
		if(status == Status.Start)
		{
			// Clamped at zero, so once time runs out it is refreshed at 0 every frame and nothing
			// else happens here.
			if(timeLeft >= 0)
				UpdateTime(Mathf.Max(0f, timeLeft - UnityEngine.Time.deltaTime));
		}

		// Escape is handled in priority order: close help, then resume from the pause popup, then
		// leave to the level menu from menu or renew, then pause a running match.
		if(Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			if(screenControl.IsShowingHelp())
			{
				Utils.PlaySfx("click", 1f);
				screenControl.Execute(GameConstants.KMenuClose);
			}
			else if(popupPause.IsShown())
			{
				Utils.PlaySfx("click", 1f);
				popupPause.Execute(GameConstants.KMenuResume);
			}
			else if(status == Status.MainMenu || status == Status.Renew)
			{
				Utils.PlaySfx("click", 1f);
				OnMenuCommand(GameConstants.KMenuLevelMenu);
			}
			else if(status == Status.Start)
			{
				Utils.PlaySfx("click", 1f);
				OnMenuCommand(GameConstants.KMenuPause);
			}
		}
	}

	public void FixedUpdate()
	{
		// reset screen orientation when de-active rotation lock
		if(Input.deviceOrientation == UnityEngine.DeviceOrientation.LandscapeLeft && Screen.orientation != UnityEngine.ScreenOrientation.LandscapeLeft)
			Screen.orientation = UnityEngine.ScreenOrientation.LandscapeLeft;
		if(Input.deviceOrientation == UnityEngine.DeviceOrientation.LandscapeRight && Screen.orientation != UnityEngine.ScreenOrientation.LandscapeRight)
			Screen.orientation = UnityEngine.ScreenOrientation.LandscapeRight;
	}

	public void Reset()
	{
		SetStatus(Status.MainMenu, 1);
	}

	public void OnDeath()
	{
		// Starting from 3 lives, the first two deaths continue the match and the third reaches 0
		// and renews it.
		lifeLeft--;
		if(lifeLeft <= 0)
			RenewMatch();
		else
		{
			UpdateRemainLife(lifeLeft);
			// Fetches the same component as the cached field of the same name, which it shadows
			// here.
			var platformer = character.GetComponent(typeof(PlatformerController)) as PlatformerController;
			platformer.SetStatus(CharacterStatus.SaveLife);
			levelAttributes.UpdateInMatchBoundary(character.transform.position, true);
			matchInfo.ReadyCountDown();
		}
	}

	private void RenewMatch()
	{
		SetStatus(Status.Renew, 0);
	}

	public void OnCharacterStatusUpdate(UnityEngine.GameObject character)
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		var pos = character.transform.position;
		// Relies on the declared order of the Status enum: any status from Start onward except
		// Complete.
		if(status >= Status.Start && status != Status.Complete)
		{
			background.AnimateMountain(Mathf.Max(0f, pos.x - matchStartPoint.x));
			// Progress counts only while the character is at or above the lowest platform.
			if(pos.y >= platformGenerator.GetLowestPosY())
			{
				levelAttributes.UpdateInMatchBoundary(pos, false);

				// update score with traveling distance
				UpdateScore((int)Mathf.Round(pos.x - matchStartPoint.x), false);

				// achieve target score, enter ending route
				if(levelInfo.targetScore > 0 && pos.x >= platformGenerator.GetFinalSafePos()
					&& platformer.GetStatus() != CharacterStatus.AutoRunNoJump)
					platformer.SetStatus(CharacterStatus.AutoRunNoJump);

				// Levels with a target score of 0 never complete through this check.
				if(levelInfo.targetScore > 0 && score >= levelInfo.targetScore)
					SetStatus(Status.Complete, 0);

				// AdvanceLevel raises checkPoint, so each checkpoint triggers only one level-up.
				if(levelInfo.difficulty == GameDifficulty.Survival && score >= levelInfo.checkPoint)
					AdvanceLevel();
			}
			else if((platformer.GetStatus() & CharacterStatus.AutoRun) == CharacterStatus.AutoRun)
				platformer.SetStatus(CharacterStatus.FallCliff);
		}
	}

	/// <summary>
	/// Returns true only when the command changed something; NextLevel on the last level,
	/// reselecting the current dress and AchieveCard return false.
	/// </summary>
	public bool OnMenuCommand(int id)
	{
		bool ret = false;

		if(id == GameConstants.KMenuRun)
		{
			StartMatch();
			ret = true;
		}
		else if(id == GameConstants.KMenuResume)
		{
			SetStatus(Status.Start, 0);
			ret = true;
		}
		else if(id == GameConstants.KMenuPause)
		{
			SetStatus(Status.Pause, 0);
			ret = true;
		}
		else if(id == GameConstants.KMenuRestart)
		{
			SetStatus(Status.Renew, 0);
			ret = true;
		}
		else if(id == GameConstants.KMenuRestartOnComplete)
		{
			// Renew runs first, then the best-match data is cleared and the display refreshed.
			SetStatus(Status.Renew, 0);
			gameLevelManager.ClearBestMatch();
			UpdateMatchInfo();
			ret = true;
		}
		else if(id == GameConstants.KMenuLevelMenu)
		{
			// Param 0 keeps the world as is; the level is saved before the fade-out starts.
			SetStatus(Status.MainMenu, 0);
			gameLevelManager.SaveGameLevel();
			GotoScene(GameConstants.KScreenLevel);
			ret = true;
		}
		else if(id == GameConstants.KMenuNextLevel)
		{
			if(AdvanceLevel())
			{
				// Param 2 does a full reset but spawns at the renew point rather than home.
				SetStatus(Status.MainMenu, 2);
				ret = true;
			}
		}
		else if(id >= GameConstants.KMenuDressItem && id < (GameConstants.KMenuDressItem+GameConstants.KDressCount))
		{
			// The id is an offset into the dress keys, e.g. KMenuDressItem + 2 selects
			// KDressKeys[2].
			var dress = id - GameConstants.KMenuDressItem;
			if(dress != platformer.GetDress())
			{
				platformer.ChangeDress(GameConstants.KDressKeys[dress]);
				ret = true;
			}
		}
		else if(id == GameConstants.KMenuAchieveCard)
		{
		}

		return ret;
	}

	public void OnTimer(TimerId id)
	{
		// Only loads when GotoScene has armed nextScene.
		if(id == TimerId.KScreenTransitionDelay && nextScene >= 0)
			StartCoroutine(LoadScene(nextScene));
		else if(id == TimerId.KSwitchBackground)
		{
			var levelInfo = gameLevelManager.GetCurGameLevel();
			// Survival uses the count of completed checkpoints as the theme, so the background
			// changes with each level-up.
			if(levelInfo.difficulty == GameDifficulty.Survival)
				background.SetTheme(levelInfo.checkPointComplete);
			else
				background.SetTheme(levelInfo.level);
		}
		else if(id == TimerId.KMatchComplete)
			PromptAndShowCompletePopup();
		else if(id == TimerId.KMatchCompleteAudio)
		{
			// Armed at 4 seconds by SetStatus on completion, one second before the video timer.
			screenEffect.FlashOn("black", 0.8f);
			bgMusic.FadeOut(0.8f, true);
		}
		else if(id == TimerId.KMatchCompleteVideo)
		{
			bgMusic.Stop();

			// These conditions match the ones that armed this timer in SetStatus.
			if(!GameConstants.IsLiteVersion() && gameLevelManager.IsCurLevelFinalLevel())
				OnVideoDismiss();
			else if(gameLevelManager.IsAbilityDoubleJumpEnabled())
				OnVideoDismiss();
			else if(gameLevelManager.IsAbilitySpeedUpEnabled())
				OnVideoDismiss();
		}
	}

	/// <summary>
	/// Undoes the completion fade: restarts music per setting, shows the popup, and lifts the black
	/// overlay.
	/// </summary>
	public void OnVideoDismiss()
	{
		if(gameSettingManager.IsMusicEnabled())
			bgMusic.Play();
		else
			bgMusic.Stop();

		PromptAndShowCompletePopup();

		screenEffect.FlashOff("black", 0.5f);
	}

	public bool IsGiftEnabled()
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		// Gifts require the flag and are never enabled in survival.
		return generateGiftItem && levelInfo.difficulty != GameDifficulty.Survival;
	}

	public void OnItemPickup(PlatformItemInfo info)
	{
		matchInfo.StartCoroutine(matchInfo.ItemPopup(info.type));

		if(info.type == PlatformItemType.Life)
		{
			lifeLeft++;
			// The display is given the new total, not the increment.
			matchInfo.AddLife(lifeLeft);
		}
		else if(info.type == PlatformItemType.Booster)
		{
			// The booster connects platforms and switches the character to boosted auto-run.
			platformGenerator.EnableConnectingPlatforms(true);
			platformer.SetStatus(CharacterStatus.AutoRunNoFallBoost);
		}
	}

	public UnityEngine.GameObject AddGameItem(GameItem item, UnityEngine.Vector2 position)
	{
		UnityEngine.GameObject go = GameObject.Find("Game Item Container");
		if(go != null)
		{
			UnityEngine.Vector3 localPos = UnityEngine.Vector3.zero;
			if(item == GameItem.MatchEnd)
				localPos = new UnityEngine.Vector3(-0.4f, 0.3f, 0);

			// The enum value is used as an index, so gameItemPrefabs must follow GameItem's order.
			var newGo = Instantiate(gameItemPrefabs[(int)item]) as UnityEngine.GameObject;
			newGo.transform.parent = go.transform;
			// The position is local to the container, with the MatchEnd offset of (-0.4, 0.3)
			// added on top.
			newGo.transform.localPosition = localPos + (UnityEngine.Vector3)position;
			return newGo;
		}
		// Returns null when the container is not in the scene.
		return null;
	}

	public int GetMatchScore()
	{
		return score;
	}

	public Status GetStatus()
	{
		return status;
	}

	public void WarningPopup()
	{
		matchInfo.StartCoroutine(matchInfo.WarningPopup());
	}

	public int GetCurDress()
	{
		return platformer.GetDress();
	}

	public PlatformerController GetChickenController()
	{
		return platformer;
	}

	/// <summary>
	/// For MainMenu, param 0 keeps the world, 1 does a full reset at the home point, and any other
	/// nonzero value does a full reset at the renew point; other statuses ignore param.
	/// </summary>
	private void SetStatus(Status status, int param)
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		// The field is set first, so code called below already sees the new status through
		// GetStatus.
		this.status = status;
		if(status == Status.MainMenu)
		{
			// Survival's best match score is promoted to the level best score before
			// ClearBestMatch is called.
			if(levelInfo.difficulty == GameDifficulty.Survival)
				UpdateBestScore(levelInfo.bestMatchScore);
			gameLevelManager.ClearBestMatch();

			if(param != 0)
			{
				ResetGameItem(true);
				ClearCompleteEffect();
				matchInfo.Hide();
				matchInfo.ClearFloatingItems();
				screenControl.Reset();
				ShowDressRoom(true);

				if(param == 1) // home point
					platformer.spawnPoint = characterHomePoint;
				else
					platformer.spawnPoint = characterRenewPoint;
				platformer.Spawn();

				platformGenerator.Reset();
				levelAttributes.Reset();

				platformItemGenerator.SetDifficulty(levelInfo);

				timer.Reset();
				background.SetTheme(levelInfo.level);
			}

			if(GameConstants.EnableAd())
				ShowAdBanner(true);
		}
		else
		{
			if(status == Status.Pause)
			{
				platformer.SetStatus(CharacterStatus.Pause);
				matchInfo.Pause();
				popupPause.Show();
			}
			else if(status == Status.Complete)
			{
				platformer.SetStatus(CharacterStatus.Win);
				PlayCompleteEffect();

				// Abilities are sampled before LevelComplete, which may unlock them, so the later
				// comparisons detect an ability that was just unlocked.
				var hasSpeedUpAbility = gameLevelManager.IsAbilitySpeedUpEnabled();
				var hasDoubleJumpAbility = gameLevelManager.IsAbilityDoubleJumpEnabled();

				LevelComplete();

				// If both unlock at once, the speed-up hint wins.
				if(!hasSpeedUpAbility && gameLevelManager.IsAbilitySpeedUpEnabled())
					gameSettingManager.SetLatestHelpControl("speedup");
				else if(!hasDoubleJumpAbility && gameLevelManager.IsAbilityDoubleJumpEnabled())
					gameSettingManager.SetLatestHelpControl("doublejump");

				// A new ability or the final level in the full version goes through the audio fade
				// at 4 s and the video step at 5 s; otherwise the popup appears at 4 s.
				if((!hasSpeedUpAbility && gameLevelManager.IsAbilitySpeedUpEnabled()) ||
					(!hasDoubleJumpAbility && gameLevelManager.IsAbilityDoubleJumpEnabled()) ||
					(!GameConstants.IsLiteVersion() && gameLevelManager.IsCurLevelFinalLevel()))
				{
					timer.AddTimer(TimerId.KMatchCompleteAudio, 4f);
					timer.AddTimer(TimerId.KMatchCompleteVideo, 5f);
				}
				else
					timer.AddTimer(TimerId.KMatchComplete, 4f);
			}
			else if(status == Status.Renew)
			{
				// The best match score must be recorded before the renew block below resets the
				// match.
				if(levelInfo.bestMatchScore < score) levelInfo.bestMatchScore = score;
				platformer.spawnPoint = characterRenewPoint;
				platformer.Spawn();
				gameLevelManager.SaveGameLevel();
				if(GameConstants.EnableAd())
					ShowAdBanner(true);
			}
			else
			{
				// This covers Start, whether the match is new or resumed, and restores the
				// character's previous status.
				platformer.SetStatus(CharacterStatus.LastStatus);
				matchInfo.Resume();
			}

			matchInfo.Show();

			// Runs after Show so the display is visible while it is reset; items are cleared
			// rather than fully reset, and the background switches 0.8 s into the white flash.
			if(status == Status.Renew)
			{
				levelInfo.RenewMatch();
				background.SaveAnimation();
				matchInfo.ClearFloatingItems();
				UpdateMatchInfo();
				screenControl.Reset();
				ShowDressRoom(true);
				ResetGameItem(false);
				ClearCompleteEffect();
				levelAttributes.Reset();
				platformGenerator.Renew();
				timer.Reset();

				screenEffect.Flash("white", new float[] { 0.3f, 1.2f, 1.5f });
				timer.AddTimer(TimerId.KSwitchBackground, 0.8f);
			}
		}
	}

	private void LevelComplete()
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();

		// star
		var star = Mathf.Clamp(lifeLeft, 1, 3);
		if(star > levelInfo.achieveStar)
			levelInfo.achieveStar = star;

		// score
		var targetScore = levelInfo.targetScore * 5;
		var lifeScore = lifeLeft * 5000;
		var timeScore = Mathf.Round(Mathf.Pow(timeLeft, 2) * 5);
		levelInfo.completeScore = (int)(targetScore + lifeScore + timeScore);
		UpdateBestScore(levelInfo.completeScore);

		gameLevelManager.OnCurrentLevelComplete();
		gameAddonManager.OnLevelUpdate();
	}

	/// <summary>
	/// Survival always returns true after moving the checkpoint forward; other modes move to the
	/// next index, clamped to the last available level, and return false when the clamp lands on
	/// the same level.
	/// </summary>
	private bool AdvanceLevel()
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		UnityScript.Lang.Array gameLevel = gameLevelManager.GetGameLevel();
		if(levelInfo.difficulty == GameDifficulty.Survival)
		{
			// level up
			levelInfo.checkPoint += GameConstants.KSurvivalCheckPointLength;
			levelInfo.checkPointComplete += 1;
			platformGenerator.OnSurvivalLevelUp();

			// for Achieve Card assemble progress
			gameLevelManager.UpdateAchievements(true);
			gameAddonManager.OnLevelUpdate();

			// unlock dress
			CheckAndPromptDressUnlock();

			screenEffect.Flash("white", new float[] { 0.3f, 0.7f, 1f });
			timer.AddTimer(TimerId.KSwitchBackground, 0.6f);
			return true;
		}
		else
		{
			var nextLevel = GameConstants.IsLiteVersion() ? Mathf.Min(GameConstants.KLiteAvailLevel-1, levelInfo.level+1) : Mathf.Min(GameConstants.KMaxLevel-1, levelInfo.level+1);
			// The level table is indexed first by difficulty, then by level index.
			var info = (gameLevel[(int)levelInfo.difficulty] as UnityScript.Lang.Array)[nextLevel] as GameLevelInfo;
			if(info != levelInfo)
			{
				gameLevelManager.SetCurGameLevel(info);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// complete=true fully resets the item generator and destroys Home End objects; false only
	/// clears the items and resets those objects in place.
	/// </summary>
	private void ResetGameItem(bool complete)
	{
		if(complete)
			platformItemGenerator.Reset();
		else
			platformItemGenerator.Clear();

		UnityEngine.GameObject go = GameObject.Find("Game Item Container");
		for(var i=0; i<go.transform.childCount; i++)
		{
			var child = go.transform.GetChild(i);
			if(child.name.StartsWith("Home End"))
			{
				var end = child.GetComponent(typeof(HomeEnd)) as HomeEnd;
				end.Reset();
			}
			// Unity defers Destroy until the end of the frame, so childCount and the indices stay
			// valid during this loop.
			if(complete && child.name.StartsWith("Home End"))
				Destroy(child.gameObject);
		}
	}

	private void StartMatch()
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		// Takes the Start path in SetStatus before the counters are reset below.
		SetStatus(Status.Start, 0);
		UpdateRemainLife(3);
		// The reset flag forces a score of 0 and clears the level's complete score.
		UpdateScore(0, true);
		UpdateGiftScore(0);
		UpdateTime(levelInfo.targetTime);
		UpdateMatchInfo();
		gameLevelManager.OnStartMatch(levelInfo);

		platformGenerator.SetDifficulty(levelInfo);
		levelAttributes.SetDifficulty(levelInfo);
		platformItemGenerator.Renew();
		platformer.EnableSpeedControl(gameLevelManager.IsAbilitySpeedUpEnabled());
		platformer.EnableDoubleJump(gameLevelManager.IsAbilityDoubleJumpEnabled());
		// Auto-run is set last, after difficulty and abilities are configured.
		platformer.SetStatus(CharacterStatus.AutoRun);

		ShowDressRoom(false);
		if(GameConstants.EnableAd())
			ShowAdBanner(false);
	}

	private void UpdateRemainLife(int life)
	{
		lifeLeft = life;
		UpdateMatchInfo();
	}

	private void UpdateScore(int newScore, bool reset)
	{
		// The score only rises unless reset is set; survival also tracks the best match score
		// live.
		if(newScore > score || reset)
		{
			score = newScore;
			var levelInfo = gameLevelManager.GetCurGameLevel();
			if(levelInfo.difficulty == GameDifficulty.Survival && score > levelInfo.bestMatchScore)
				levelInfo.bestMatchScore = score;
			if(reset)
				levelInfo.completeScore = 0;
			UpdateMatchInfo();
		}
	}

	private void UpdateBestScore(int score)
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		// The new-best flag is set only when the score is strictly higher.
		if(levelInfo.bestScore < score)
		{
			levelInfo.bestScore = score;
			levelInfo.newBestScoreFlag = true;
		}
	}

	private void UpdateMatchInfo()
	{
		var levelInfo = gameLevelManager.GetCurGameLevel();
		matchInfo.UpdateInfo(levelInfo.difficulty, levelInfo.targetScore, score, levelInfo.bestMatchScore, lifeLeft, giftCollected, timeLeft);
	}

	private void UpdateTime(float newTime)
	{
		timeLeft = newTime;
		UpdateMatchInfo();
	}

	private void UpdateGiftScore(int newScore)
	{
		if(newScore != giftCollected)
		{
			giftCollected = newScore;
			UpdateMatchInfo();
		}
	}

	private void PlayCompleteEffect()
	{
		// Finds the spawned end object by its clone name; nothing happens if it is absent.
		var end = GameObject.Find("/Game Item Container/Home End(Clone)") as UnityEngine.GameObject;
		if(end != null)
		{
			var homeEnd = end.GetComponent(typeof(HomeEnd)) as HomeEnd;
			homeEnd.Shake();
		}

		if(fxMatchEndChickenHenPrefab != null && end != null)
		{
			fxMatchEndChickenHen = Instantiate(fxMatchEndChickenHenPrefab) as UnityEngine.GameObject;
			// The hen effect sits one unit above the end object and is kept so ClearCompleteEffect
			// can destroy it.
			fxMatchEndChickenHen.transform.localPosition = end.transform.position + new UnityEngine.Vector3(0, 1, 0);
		}
	}

	private void ClearCompleteEffect()
	{
		if(fxMatchEndChickenHen != null)
			Destroy(fxMatchEndChickenHen);
	}

	private void PromptAndShowCompletePopup()
	{
		// The popup is created once under the screen root and reused afterwards.
		if(popupComplete == null)
		{
			var go = Instantiate(popupCompletePrefab) as UnityEngine.GameObject;
			go.transform.parent = GameObject.Find("/Screen Item").transform;
			popupComplete = go.GetComponent(typeof(PopupComplete)) as PopupComplete;
			popupComplete.gameLogic = this;
			popupComplete.gameLevelManager = this.gameLevelManager;
		}

		popupComplete.Show();

		// At most one dialog comes from each of the first two chains, plus the Hard all-complete
		// and dress dialogs.
		if(gameLevelManager.HasJustUnlockNormal())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgUnlockNormal);
		else if(gameLevelManager.IsCurLevelFinalLevel(GameDifficulty.Easy) && gameLevelManager.IsEasyAllComplete())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgEasyAllComplete);

		if(gameLevelManager.HasJustUnlockHard() && gameLevelManager.HasJustUnlockSurvival())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgUnlockHardAndSurvival);
		else if(gameLevelManager.HasJustUnlockHard())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgUnlockHard);
		else if(gameLevelManager.HasJustUnlockSurvival())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgUnlockSurvival);
		else if(gameLevelManager.IsCurLevelFinalLevel(GameDifficulty.Normal) && gameLevelManager.IsNormalAllComplete())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgNormalAllComplete);

		if(gameLevelManager.IsCurLevelFinalLevel(GameDifficulty.Hard) && gameLevelManager.IsHardAllComplete())
			AndroidPlugin.ShowMessageDialog(GameConstants.KMsgHardAllComplete);

		CheckAndPromptDressUnlock();
	}

	/// <summary>
	/// Only the first unlocked dress gets a dialog; its message id is offset by the dress index.
	/// </summary>
	private void CheckAndPromptDressUnlock()
	{
		bool[] unlocked = gameAddonManager.GetLatestUnlockedDress();
		if(unlocked != null)
		{
			for(var i=0; i<unlocked.Length; i++)
			{
				if(unlocked[i])
				{
					AndroidPlugin.ShowMessageDialog(GameConstants.KMsgUnlockNewDress+i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Fade 0.3 s and music fade 1 s; the load starts 0.4 s later from OnTimer.
	/// </summary>
	private void GotoScene(int scene)
	{
		if(nextScene >= 0)
			return;

		screenEffect.FlashOn("black", 0.3f);
		nextScene = scene;
		bgMusic.FadeOut(1f, true);
		timer.AddTimer(TimerId.KScreenTransitionDelay, 0.4f);
	}

	private System.Collections.IEnumerator LoadScene(int scene)
	{
		// Only scene indices from KScreenStage to KScreenGame show the loading indicator.
		if(scene >= GameConstants.KScreenStage && scene <= GameConstants.KScreenGame)
			screenEffect.ShowInfoLoading();

		UnityEngine.AsyncOperation async = Application.LoadLevelAsync(nextScene);
		yield return async;
	}

	private void ShowAdBanner(bool show)
	{
		AndroidPlugin.ShowHideAdBanner(show);
	}

	/// <summary>
	/// Hiding destroys the instance; after that Unity's null check treats the field as null, so the
	/// next show creates a fresh one.
	/// </summary>
	private void ShowDressRoom(bool show)
	{
		if(show)
		{
			if(dressRoom == null)
			{
				var go = Instantiate(dressRoomPrefab) as UnityEngine.GameObject;
				go.transform.parent = GameObject.Find("/Screen Item").transform;
				dressRoom = go.GetComponent(typeof(DressRoom)) as DressRoom;
				dressRoom.gameLogic = this;
			}
		}
		else
		{
			if(dressRoom != null)
				Destroy(dressRoom.gameObject);
		}
	}
}
