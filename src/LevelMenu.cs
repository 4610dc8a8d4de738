#pragma warning disable 168
#pragma warning disable 219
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

	private int nextScene = -1;

	private AudioSource bgMusic;

	public LevelMenu()
	{
	}

	public virtual void Awake()
	{
		timer = (Timer)GetComponent(typeof(Timer));
		bgMusic = (AudioSource)GetComponent(typeof(AudioSource));
		screenScale = ((Utils.GetScreenResProfile() != GameConstants.KScreenRes320480) ? 1f : 0.5f);
		GameObject backUI;
		backUI = GameObject.Find("/Animation Planes/Back");
		GameObject diffUI;
		diffUI = GameObject.Find("/Animation Planes/Difficulty");
		float backPosX;
		backPosX = GameConstants.KUIBackPosX[Utils.GetScreenResProfile()];
		Vector3 lp;
		lp = backUI.transform.localPosition;
		lp.x = backPosX;
		backUI.transform.localPosition = lp;
		float diffPosX;
		diffPosX = GameConstants.KUIStageDifficultyPosX[Utils.GetScreenResProfile()];
		lp = diffUI.transform.localPosition;
		lp.x = diffPosX;
		diffUI.transform.localPosition = lp;
		commands = new AnimPlane[2];
		commands[0] = (AnimPlane)GameObject.Find("/Animation Planes/Back/Label").GetComponent(typeof(AnimPlane));
		commands[1] = (AnimPlane)GameObject.Find("/Animation Planes/Difficulty").GetComponent(typeof(AnimPlane));
		commands[0].SetId(GameConstants.KMenuBack);
		commands[0].SetHitRect(Utils.Map3DPlaneTo2D(commands[0].gameObject, GameObject.Find("/Animation Planes/Back"), (float)160 * screenScale, (float)80 * screenScale));
		commands[1].SetId(GameConstants.KMenuDifficultyEasy);
		commands[1].SetHitRect(Utils.Map3DPlaneTo2D(commands[1].gameObject, (float)209 * screenScale, (float)159 * screenScale));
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
		GameLevelInfo curLevel;
		curLevel = gameLevelManager.GetContinueGameLevel();
		SetDifficultyAndLevel((int)curLevel.difficulty, curLevel.level, false);
		nextScene = -1;
		screenEffect.FlashOff("black", 0.5f);
	}

	public virtual void Update()
	{
		Vector2 pos;
		pos = (Vector2)Input.mousePosition;
		pos.y = (float)Screen.height - pos.y;
		int i;
		i = default(int);
		int idx;
		idx = default(int);
		Rect[] rect;
		rect = new Rect[commands.Length];
		i = 0;
		for (; i < rect.Length; i = checked(i + 1))
		{
			rect[i] = commands[i].GetHitRect();
		}
		if (Input.GetMouseButtonDown(0))
		{
			lastPressedControl = -1;
			idx = Utils.HitTest(pos, rect);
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
				idx = Utils.HitTest(pos, rect);
				if (idx == lastPressedControl)
				{
					ExecuteMenu(lastPressedControl);
				}
			}
			lastPressedControl = -1;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Utils.PlaySfx("click", 1f);
			GotoScene(GameConstants.KScreenStage);
		}
	}

	public virtual void FixedUpdate()
	{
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
		if (id == TimerId.KScreenTransitionDelay && nextScene >= 0)
		{
			StartCoroutine_Auto(LoadScene(nextScene));
		}
	}

	public virtual void GotoMatch(GameLevelInfo info)
	{
		gameLevelManager.SetCurGameLevel(info);
		GotoScene(GameConstants.KScreenGame);
	}

	private void ExecuteMenu(int idx)
	{
		int id;
		id = commands[idx].GetId();
		if (id == GameConstants.KMenuBack)
		{
			GotoScene(GameConstants.KScreenStage);
		}
		else if (id >= GameConstants.KMenuDifficultyEasy && id <= GameConstants.KMenuDifficultySurvival)
		{
			id = checked(id + 1);
			if (id > GameConstants.KMenuDifficultySurvival)
			{
				id = GameConstants.KMenuDifficultyEasy;
			}
			SetDifficultyAndLevel(checked(id - GameConstants.KMenuDifficultyEasy), 0, true);
		}
	}

	private void SetDifficultyAndLevel(int diff, int level, bool anim)
	{
		commands[1].SetId(checked(diff + GameConstants.KMenuDifficultyEasy));
		commands[1].SetImage(texDifficulty[diff]);
		levelSelector.SetDifficulty((GameDifficulty)diff, level, anim);
	}

	private void GotoScene(int scene)
	{
		if (nextScene >= 0)
		{
			return;
		}
		screenEffect.FlashOn("black", 0.3f);
		nextScene = scene;
		bgMusic.Stop();
		timer.AddTimer(TimerId.KScreenTransitionDelay, 0.4f);
	}

	private IEnumerator LoadScene(int scene)
	{
		if (scene >= GameConstants.KScreenStage && scene <= GameConstants.KScreenGame)
		{
			screenEffect.ShowInfoLoading();
		}
		AsyncOperation loadTask;
		loadTask = Application.LoadLevelAsync(nextScene);
		yield return loadTask;
	}
}
