/*
 * Drives the level selection screen. Awake places the Back and Difficulty planes for the screen
 * profile and builds their two hit-tested commands. Start sets the music, restores the continue
 * level's difficulty and level, and fades in. Update hit-tests press and release: Difficulty
 * cycles through the difficulties, while Back or Escape calls GotoScene. GotoScene fades to black
 * and arms a timer, and OnTimer then loads the scene asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class LevelMenu : MonoBehaviour
{
	public LevelSelector levelSelector;

	public GameLevelManager gameLevelManager;

	public GameSettingManager gameSettingManager;

	public ScreenEffect screenEffect;

	public Texture2D[] texDifficulty;

	private AnimPlane[] commands;

	private float screenScale;

	private Timer timer;

	private int lastPressedControl = -1;

	/// <summary>
	/// Stays -1 while idle; once GotoScene sets it, further transitions are blocked.
	/// </summary>
	private int nextScene = -1;

	private AudioSource bgMusic;

	public virtual void Awake()
	{
		timer = GetComponent(typeof(Timer)) as Timer;
		bgMusic = GetComponent(typeof(AudioSource)) as AudioSource;
		// The 320x480 profile halves the hit-rectangle sizes below.
		screenScale = ((Utils.GetScreenResProfile() != GameConstants.KScreenRes320480) ? 1f : 0.5f);
		GameObject backUI = GameObject.Find("/Animation Planes/Back");
		GameObject diffUI = GameObject.Find("/Animation Planes/Difficulty");
		Vector3 lp = backUI.transform.localPosition;
		// The x positions come from per-profile tables indexed by the screen profile.
		lp.x = GameConstants.KUIBackPosX[Utils.GetScreenResProfile()];
		backUI.transform.localPosition = lp;
		lp = diffUI.transform.localPosition;
		lp.x = GameConstants.KUIStageDifficultyPosX[Utils.GetScreenResProfile()];
		diffUI.transform.localPosition = lp;
		commands = new AnimPlane[2];
		commands[0] = GameObject.Find("/Animation Planes/Back/Label").GetComponent(typeof(AnimPlane)) as AnimPlane;
		commands[1] = GameObject.Find("/Animation Planes/Difficulty").GetComponent(typeof(AnimPlane)) as AnimPlane;
		commands[0].SetId(GameConstants.KMenuBack);
		commands[0].SetHitRect(Utils.Map3DPlaneTo2D(commands[0].gameObject, GameObject.Find("/Animation Planes/Back"), 160 * screenScale, 80 * screenScale));
		// This command's id also encodes the current difficulty as KMenuDifficultyEasy + diff;
		// SetDifficultyAndLevel rewrites it.
		commands[1].SetId(GameConstants.KMenuDifficultyEasy);
		commands[1].SetHitRect(Utils.Map3DPlaneTo2D(commands[1].gameObject, 209 * screenScale, 159 * screenScale));
	}

	public virtual void Start()
	{
		Utils.AccumulateScreenEnter(GameConstants.KScreenLevel);
		if (gameSettingManager.IsMusicEnabled())
		{
			bgMusic.Play();
		}
		else
		{
			bgMusic.Stop();
		}
		if (timer != null)
		{
			timer.Reset();
		}
		GameLevelInfo curLevel = gameLevelManager.GetContinueGameLevel();
		// Resumes at the continue level's difficulty and level, without animation.
		SetDifficultyAndLevel((int)curLevel.difficulty, curLevel.level, false);
		nextScene = -1;
		screenEffect.FlashOff("black", 0.5f);
	}

	public virtual void Update()
	{
		Vector2 pos = Input.mousePosition;
		pos.y = Screen.height - pos.y;
		Rect[] rect = new Rect[commands.Length];
		for (int i = 0; i < rect.Length; i++)
		{
			rect[i] = commands[i].GetHitRect();
		}
		if (Input.GetMouseButtonDown(0))
		{
			lastPressedControl = -1;
			int idx = Utils.HitTest(pos, rect);
			if (idx >= 0)
			{
				lastPressedControl = idx;
				commands[lastPressedControl].Click();
				Utils.PlaySfx("click", 1f);
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (lastPressedControl >= 0)
			{
				int idx = Utils.HitTest(pos, rect);
				if (idx == lastPressedControl)
				{
					ExecuteMenu(lastPressedControl);
				}
			}
			lastPressedControl = -1;
		}
		// Escape works the same as the Back command.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Utils.PlaySfx("click", 1f);
			GotoScene(GameConstants.KScreenStage);
		}
	}

	public virtual void FixedUpdate()
	{
		// Follows the device between the two landscape orientations; any other orientation leaves
		// the screen unchanged.
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
	}

	public virtual void OnTimer(TimerId id)
	{
		// Only the transition timer loads a scene, and only once GotoScene has chosen one.
		if (id == TimerId.KScreenTransitionDelay && nextScene >= 0)
		{
			StartCoroutine_Auto(LoadScene(nextScene));
		}
	}

	public virtual void GotoMatch(GameLevelInfo info)
	{
		// Stores the chosen level before switching to the game scene.
		gameLevelManager.SetCurGameLevel(info);
		GotoScene(GameConstants.KScreenGame);
	}

	private void ExecuteMenu(int idx)
	{
		int id = commands[idx].GetId();
		if (id == GameConstants.KMenuBack)
		{
			GotoScene(GameConstants.KScreenStage);
		}
		else if (id >= GameConstants.KMenuDifficultyEasy && id <= GameConstants.KMenuDifficultySurvival)
		{
			// Advances to the next difficulty, wrapping from Survival back to Easy, and resets the
			// level to 0 with animation.
			id = id + 1;
			if (id > GameConstants.KMenuDifficultySurvival)
			{
				id = GameConstants.KMenuDifficultyEasy;
			}
			SetDifficultyAndLevel(id - GameConstants.KMenuDifficultyEasy, 0, true);
		}
	}

	private void SetDifficultyAndLevel(int diff, int level, bool anim)
	{
		commands[1].SetId(diff + GameConstants.KMenuDifficultyEasy);
		// texDifficulty is indexed by difficulty, so it needs one texture for each difficulty.
		commands[1].SetImage(texDifficulty[diff]);
		levelSelector.SetDifficulty((GameDifficulty)diff, level, anim);
	}

	private void GotoScene(int scene)
	{
		// Ignores the call while a transition is already pending.
		if (nextScene >= 0)
		{
			return;
		}
		screenEffect.FlashOn("black", 0.3f);
		nextScene = scene;
		bgMusic.Stop();
		// The 0.4 s delay lets the 0.3 s fade to black finish before OnTimer starts loading.
		timer.AddTimer(TimerId.KScreenTransitionDelay, 0.4f);
	}

	private IEnumerator LoadScene(int scene)
	{
		// The loading info is shown only for scene indices from Stage to Game inclusive.
		if (scene >= GameConstants.KScreenStage && scene <= GameConstants.KScreenGame)
		{
			screenEffect.ShowInfoLoading();
		}
		yield return Application.LoadLevelAsync(nextScene);
	}
}
