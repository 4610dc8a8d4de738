using UnityEngine;
using System.Collections;

[System.Serializable]
public class OptionMenu : MonoBehaviour {

public GameLevelManager gameLevelManager;
public GameSettingManager gameSettingManager;
public ScreenEffect screenEffect;

public Texture2D[] texOnOff;

private AnimPlane[] commands;
private float unit;

private Timer timer;
private int lastPressedControl = -1;
private int nextScene = -1;
private AudioSource bgMusic;

public void Awake () {
	timer = gameObject.GetComponent(typeof(Timer)) as Timer;
	bgMusic = gameObject.GetComponent(typeof(AudioSource)) as AudioSource;
	
	commands = new AnimPlane[4];
	commands[0] = GameObject.Find("/Animation Planes/Back/Label").GetComponent(typeof(AnimPlane)) as AnimPlane;
	commands[1] = GameObject.Find("/Animation Planes/Onoff Music").GetComponent(typeof(AnimPlane)) as AnimPlane;
	commands[2] = GameObject.Find("/Animation Planes/Onoff Sfx").GetComponent(typeof(AnimPlane)) as AnimPlane;
	commands[3] = GameObject.Find("/Animation Planes/Label Erase").GetComponent(typeof(AnimPlane)) as AnimPlane;
	unit = (Utils.GetScreenResProfile()!=GameConstants.KScreenRes320480)?1.0f:0.5f;
	
	Transform t = GameObject.Find("/Animation Planes/Back").transform;
	Vector3 localpos = t.localPosition;
	localpos.x = GameConstants.KUIBackPosX[Utils.GetScreenResProfile()]; 
	t.localPosition = localpos;
	
	commands[0].SetId(GameConstants.KMenuBack);
	commands[0].SetHitRect(Utils.Map3DPlaneTo2D(commands[0].gameObject, GameObject.Find("/Animation Planes/Back"), 160*unit, 80*unit));
	commands[1].SetId((gameSettingManager.IsMusicEnabled())?GameConstants.KMenuMusicOff:GameConstants.KMenuMusicOn);
	commands[1].SetHitRect(Utils.Map3DPlaneTo2D(commands[1].gameObject, 100*unit, 54*unit));
	commands[1].SetImage(texOnOff[(gameSettingManager.IsMusicEnabled())?1:0]);
	commands[2].SetId((gameSettingManager.IsSfxEnabled())?GameConstants.KMenuSfxOff:GameConstants.KMenuSfxOn);
	commands[2].SetHitRect(Utils.Map3DPlaneTo2D(commands[2].gameObject, 100*unit, 54*unit));
	commands[2].SetImage(texOnOff[(gameSettingManager.IsSfxEnabled())?1:0]);
	commands[3].SetId(GameConstants.KMenuEraseData);
	commands[3].SetHitRect(Utils.Map3DPlaneTo2D(commands[3].gameObject, 318*unit, 54*unit));
}
	
public void Start () {
	Utils.AccumulateScreenEnter(GameConstants.KScreenOption);
	
	if(gameSettingManager.IsMusicEnabled()) bgMusic.Play();
	else bgMusic.Stop();
	
	if(timer!=null) timer.Reset();
	nextScene = -1;
	screenEffect.FlashOff("black", 0.5f);
}

public void Update () {
	Vector2 mpos = Input.mousePosition;
	mpos.y = Screen.height - mpos.y;
	int i, hr;
	Rect[]	c = new Rect[commands.Length];
	for(i=0; i<c.Length; i++)
		c[i] = commands[i].GetHitRect();
	if(Input.GetMouseButtonDown(0))
	{
		lastPressedControl = -1;
		hr = Utils.HitTest(mpos, c);
		if(hr>=0)
		{
			lastPressedControl = hr;
			commands[lastPressedControl].Click();
			
			Utils.PlaySfx("click", 1.0f);
		}
	}
	else if(Input.GetMouseButtonUp(0))
	{
		if(lastPressedControl>=0)
		{
			hr = Utils.HitTest(mpos, c);
			if(hr==lastPressedControl) {
				ExecuteMenu(lastPressedControl);
			}
		}
		lastPressedControl = -1;
	}
	if(Input.GetKeyDown(KeyCode.Escape)) {
		Utils.PlaySfx("click", 1.0f);
		gameSettingManager.Save();
		GotoScene(GameConstants.KScreenHome);
	}
}

public void FixedUpdate() {
#if UNITY_ANDROID && !UNITY_EDITOR
	if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft) Screen.orientation = ScreenOrientation.LandscapeLeft;
	if(Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight) Screen.orientation = ScreenOrientation.LandscapeRight;
#endif
}

public void OnTimer(TimerId id) {
	if(id==TimerId.KScreenTransitionDelay && nextScene>=0) StartCoroutine(LoadScene(nextScene));
}

public void OnDialogConfirm(string arg) {
	int confirmid = int.Parse( arg );
	if(confirmid==GameConstants.KMsgConfirmEraseData) {
		Debug.Log("Erase Data");
		gameLevelManager.EraseData();
		gameSettingManager.EraseData();
	}
}

//---------------------------------------------------------------------------------
private void ExecuteMenu(int idx) {
	int command = commands[idx].GetId();
	if(command == GameConstants.KMenuBack) {
		gameSettingManager.Save();
		GotoScene(GameConstants.KScreenHome);
	}
	else if(command == GameConstants.KMenuMusicOn) {
		gameSettingManager.EnableMusic(true);
		commands[1].SetId( GameConstants.KMenuMusicOff );
		commands[1].SetImage( texOnOff[1] );
		bgMusic.Play();
	}
	else if(command == GameConstants.KMenuMusicOff) {
		gameSettingManager.EnableMusic(false);
		commands[1].SetId( GameConstants.KMenuMusicOn );
		commands[1].SetImage( texOnOff[0] );
		bgMusic.Stop();
	}
	else if(command == GameConstants.KMenuSfxOn) {
		gameSettingManager.EnableSfx(true);
		commands[2].SetId( GameConstants.KMenuSfxOff );
		commands[2].SetImage( texOnOff[1] );
	}
	else if(command == GameConstants.KMenuSfxOff) {
		gameSettingManager.EnableSfx(false);
		commands[2].SetId( GameConstants.KMenuSfxOn );
		commands[2].SetImage( texOnOff[0] );
	}
	else if(command == GameConstants.KMenuEraseData) {
		AndroidPlugin.ShowConfirmDialog(GameConstants.KMsgConfirmEraseData);
	}
}

private void GotoScene(int scene) {
	if(nextScene>=0) return;

	screenEffect.FlashOn("black", 0.3f);
	nextScene = scene;
	bgMusic.Stop();
	timer.AddTimer(TimerId.KScreenTransitionDelay, 0.4f);
}

IEnumerator LoadScene(int scene) {
	if(scene>=GameConstants.KScreenStage && scene<=GameConstants.KScreenGame)
		screenEffect.ShowInfoLoading();
    var async = Application.LoadLevelAsync(nextScene);
    yield return async;
}

}
