/*
 * Builds the home screen's two buttons in Awake, giving the Play and Option planes their command
 * ids and screen hit rects. Update hit-tests mouse presses against those rects and runs a command
 * only when press and release land on the same button. Running a command starts a fade to black,
 * stops the music and arms a transition timer. When OnTimer gets that timer, the chosen scene
 * loads asynchronously. The nextScene field is shared across these steps and blocks a second
 * transition once one has begun.
 */
using System;
using System.Collections;
using UnityEngine;

// The first scene: Play opens the Stage menu, Option the Options; Escape quits.
[Serializable]
public class HomeMenu : MonoBehaviour {
	public GameSettingManager gameSettingManager;
	public ScreenEffect screenEffect;
	
	private AnimPlane[] commands;
	private float unit;
	
	private Timer timer;
	private int lastPressedControl = -1;
	private int nextScene = -1;
	private AudioSource bgMusic;
	
	public virtual void Awake() {
		timer = GetComponent(typeof(Timer)) as Timer;
		bgMusic = GetComponent(typeof(AudioSource)) as AudioSource;
		
		commands = new AnimPlane[2];
		commands[0] = GameObject.Find("/Animation Planes/Play").GetComponent(typeof(AnimPlane)) as AnimPlane;
		commands[1] = GameObject.Find("/Animation Planes/Option").GetComponent(typeof(AnimPlane)) as AnimPlane;
		// On the 320x480 profile the hit rects are halved, so Play's 256x128 becomes 128x64.
		unit = (Utils.GetScreenResProfile() != GameConstants.KScreenRes320480) ? 1.0f : 0.5f;
		
		commands[0].SetId(GameConstants.KMenuPlay);
		commands[0].SetHitRect(Utils.Map3DPlaneTo2D(commands[0].gameObject, 256 * unit, 128 * unit));
		commands[1].SetId(GameConstants.KMenuOption);
		commands[1].SetHitRect(Utils.Map3DPlaneTo2D(commands[1].gameObject, 200 * unit, 100 * unit));
	}
	
	public virtual void Start() {
		Utils.AccumulateScreenEnter(GameConstants.KScreenHome);
		
		if (gameSettingManager.IsMusicEnabled()) bgMusic.Play();
		else bgMusic.Stop();
		
		if (timer != null) timer.Reset();
		nextScene = -1;
		screenEffect.FlashOff("black", 0.5f);
	}
	
	public virtual void Update() {
		Vector2 mpos = Input.mousePosition;
		// Flips y, since Input.mousePosition counts from the bottom of the screen.
		mpos.y = Screen.height - mpos.y;
		int i, hr;
		// The rects are re-read every frame in the same order as commands, so HitTest's index
		// points straight into commands.
		Rect[] c = new Rect[commands.Length];
		for (i = 0; i < c.Length; i++)
			c[i] = commands[i].GetHitRect();
		if (Input.GetMouseButtonDown(0)) {
			lastPressedControl = -1;
			hr = Utils.HitTest(mpos, c);
			if (hr >= 0) {
				lastPressedControl = hr;
				commands[lastPressedControl].Click();
				
				Utils.PlaySfx("click", 1.0f);
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			if (lastPressedControl >= 0) {
				hr = Utils.HitTest(mpos, c);
				// Releasing over another button, or over none, cancels the press.
				if (hr == lastPressedControl) {
					ExecuteMenu(lastPressedControl);
				}
			}
			lastPressedControl = -1;
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Utils.PlaySfx("click", 1.0f);
			Application.Quit();
		}
	}
	
	public virtual void OnTimer(TimerId id) {
		// Only a transition that GotoScene started loads a scene; nextScene stays -1 otherwise.
		if (id == TimerId.KScreenTransitionDelay && nextScene >= 0) StartCoroutine_Auto(LoadScene(nextScene));
	}
	
	//---------------------------------------------------------------------------------
	private void ExecuteMenu(int idx) {
		int command = commands[idx].GetId();
		if (command == GameConstants.KMenuPlay) GotoScene(GameConstants.KScreenStage);
		else if (command == GameConstants.KMenuOption) GotoScene(GameConstants.KScreenOption);
	}
	
	private void GotoScene(int scene) {
		// Once a scene is chosen, further clicks cannot restart the fade or the timer.
		if (nextScene >= 0) return;
		
		screenEffect.FlashOn("black", 0.3f);
		nextScene = scene;
		bgMusic.Stop();
		// The 0.4 s delay outlasts the 0.3 s flash, so the screen is black before loading starts.
		timer.AddTimer(TimerId.KScreenTransitionDelay, 0.4f);
	}
	
	private IEnumerator LoadScene(int scene) {
		// Only scenes 1 to 3 (Stage, Level, Game) show the loading info; Option (4) does not.
		if (scene >= GameConstants.KScreenStage && scene <= GameConstants.KScreenGame)
			screenEffect.ShowInfoLoading();
		AsyncOperation async = Application.LoadLevelAsync(scene);
		yield return async;
	}
}
