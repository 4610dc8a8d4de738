/*
 * Runs the stage-select scene: a circular menu whose selection sets the title and sky images, a
 * selector turned to follow the menu, and a back button. Awake finds its planes by scene path and
 * sets up the CircularMenuLayout, which reports back through the CircularMenuLayout_ messages.
 * Back taps, Escape and a click on the first item call GotoScene, which flashes to black, stops
 * music and starts a timer; OnTimer then loads the stored scene asynchronously. nextScene blocks
 * further scene requests once one has started.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Title and sky textures for one menu entry, indexed by the layout's current selection.
/// </summary>
[Serializable]
public class StageResBundle {
	public Texture2D texTitle;
	public Texture2D texSky;
}

[Serializable]
public class StageMenu : MonoBehaviour {
	public GameLevelManager gameLevelManager;
	public GameSettingManager gameSettingManager;
	public ScreenEffect screenEffect;
	
	public StageResBundle[] stageRes;
	
	private CircularMenuLayout layout;
	private AnimPlane selector;
	private AnimPlane title;
	private AnimPlane sky;
	private AnimPlane[] layers;
	private float scale;
	private Timer timer;
	private int lastPressedControl = -1;
	
	private int nextScene = -1;
	private AudioSource bgMusic;
	
	public virtual void Awake()  {		
		layout = GetComponent(typeof(CircularMenuLayout)) as CircularMenuLayout;
		timer = GetComponent(typeof(Timer)) as Timer;
		bgMusic = GetComponent(typeof(AudioSource)) as AudioSource;

		// On the 320x480 profile the back button hit area shrinks from 160x80 to 80x40.
		scale = Utils.GetScreenResProfile() == GameConstants.KScreenRes320480 ? 0.5f : 1f;
		
		GameObject gameobj = GameObject.Find("/Animation Planes/Back");
		Vector3 localPos = gameobj.transform.localPosition;
		// The back plane's x position comes from a per-profile table indexed by the screen
		// profile.
		localPos.x = GameConstants.KUIBackPosX[Utils.GetScreenResProfile()];
		gameobj.transform.localPosition = localPos;
		
		layers = new AnimPlane[1];
		selector = GameObject.Find("/Animation Planes/Selector").GetComponent(typeof(AnimPlane)) as AnimPlane;
		title = GameObject.Find("/Animation Planes/Title/Label").GetComponent(typeof(AnimPlane)) as AnimPlane;
		sky = GameObject.Find("/Animation Planes/Sky").GetComponent(typeof(AnimPlane)) as AnimPlane;
		layers[0] = GameObject.Find("/Animation Planes/Back/Label").GetComponent(typeof(AnimPlane)) as AnimPlane;
		layers[0].SetId(GameConstants.KMenuBack);
		layers[0].SetHitRect(Utils.Map3DPlaneTo2D(layers[0].gameObject, GameObject.Find("/Animation Planes/Back"), 160 * scale, 80 * scale));
		
		layout.Init(new Rect(0, Screen.height * 0.28f, Screen.width, Screen.height * 0.54f), 4, new Vector2(Screen.width * 0.5f, -0.69f * Screen.height), 0.69f * Screen.height, true);
	}
	
	public virtual void Start() {
		Utils.AccumulateScreenEnter(GameConstants.KScreenStage);
		if (gameSettingManager.IsMusicEnabled())
			bgMusic.Play();
		else
			bgMusic.Stop();
			
		if (timer != null) timer.Reset();
		nextScene = -1;		
		screenEffect.FlashOff("black", 0.5f); 
		// Shakes the selector with a random sign and a magnitude between 30 and 40.
		selector.Shake(PlaneAnimShakeType.Circular, 2, (UnityEngine.Random.value >= 0.5f ? 1 : -1) * UnityEngine.Random.Range(30f, 40f));
	}
	
	public virtual void Update() {
		Vector2 tp = Input.mousePosition;
		tp.y = Screen.height - tp.y;
		
		Rect[] hitrc = new Rect[layers.Length];
		for (int i = 0; i < hitrc.Length; ++i) {
			hitrc[i] = layers[i].GetHitRect();
		}
		
		if (Input.GetMouseButtonDown(0)) {
			lastPressedControl = -1;
			
			int index = Utils.HitTest(tp, hitrc);
			if (index >= 0) {
				lastPressedControl = index;
				// Press only animates the button; the action waits for a release over the same
				// plane.
				layers[lastPressedControl].Click(1.15f);	
				Utils.PlaySfx("click");
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			if (lastPressedControl >= 0) {
				int index = Utils.HitTest(tp, hitrc);
				if (index == lastPressedControl) {
					ExecuteMenu(layers[lastPressedControl].GetId());
				}
			}
			lastPressedControl = -1;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Utils.PlaySfx("click");
			GotoScene(GameConstants.KScreenHome);
		}
	}
	
	public virtual void FixedUpdate() {
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
			Screen.orientation = ScreenOrientation.LandscapeRight;
	}
	
	public virtual void OnTimer(TimerId id) {
		if (id == TimerId.KScreenTransitionDelay) {
			// The timer fires 0.4 s after the 0.3 s black flash began, so the screen is already
			// black when loading starts.
			if (nextScene >= 0) StartCoroutine_Auto(LoadScene(nextScene));
		}
	}
	
	public virtual void CircularMenuLayout_OnSelClicked() {
		int cur = layout.GetCurSel();
		
		selector.Click();
		Utils.PlaySfx("click");
		// Only the first item opens the level screen; clicks on other items give feedback only.
		if (cur == 0) ExecuteMenu(GameConstants.KMenuStage);
	}
	
	public virtual void CircularMenuLayout_OnSelChanged() {
		int cur = layout.GetCurSel();
		// stageRes needs an entry for every index the layout can select.
		title.SetImage(stageRes[cur].texTitle);
		sky.SetImage(stageRes[cur].texSky);
	}
	
	public virtual void CircularMenuLayout_OnLayoutUpdate(object args) {
		CircularMenuLayoutItem[] items = args as CircularMenuLayoutItem[];
		
		float deg = items[0].GetDegree();
		// The selector's rotation follows the angle of the first item.
		selector.SetRotate(deg);
	}
	
	private void ExecuteMenu(int index) {
		if (index == GameConstants.KMenuBack) GotoScene(GameConstants.KScreenHome);
		else if (index == GameConstants.KMenuStage) GotoScene(GameConstants.KScreenLevel);
	}
	
	private void GotoScene(int scene) {
		// A request made during a transition is ignored.
		if (nextScene >= 0) return;
		
		screenEffect.FlashOn("black", 0.3f);
		nextScene = scene;
		bgMusic.Stop();
		timer.AddTimer(TimerId.KScreenTransitionDelay, 0.4f);
	}
	
	private IEnumerator LoadScene(int scene) {
		// The loading image is shown only for scenes numbered from the stage screen to the game
		// screen.
		if (scene >= GameConstants.KScreenStage && scene <= GameConstants.KScreenGame) screenEffect.ShowInfoLoading();
		AsyncOperation async = Application.LoadLevelAsync(nextScene);
		yield return async;
	}
}
