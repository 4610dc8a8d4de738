/*
 * Runs the pause popup as immediate-mode GUI: Awake lays out a full-screen dim layer, a centred
 * background and three buttons for resume, restart and level menu, and OnGUI draws them each
 * frame. Update hit-tests mouse press and release against the button rects and lets them animate.
 * A matching release, or Execute with a command id, sends the command to gameLogic, which decides
 * whether the popup hides.
 */
using UnityEngine;

[System.Serializable]
public class PopupPause : MonoBehaviour {

public GameLogic gameLogic;

public Texture2D texDim;
public Texture2D bg;
public Texture2D btnResume;
public Texture2D btnRestart;
public Texture2D btnMainMenu;

private TextureLayer 	dim;			// dim
private TextureLayer[]	controls;
private Rect 						rcPopup;

private int lastPressedControl = -1;

public void Show() {
	// The dim layer fades from alpha 0 to 0.5 over half a second each time the popup opens.
	dim.Fade(0, 0.5f, 0.5f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
	gameObject.active = true;
}

public void Hide() {
	gameObject.active = false;
}

public bool IsShown() {
	return gameObject.active;
}

public void Execute(int id) {
	int idx = -1;
	// Execute looks a button up by command id rather than position; an unknown id does nothing.
	for(int i=0; i<controls.Length; ++i) if(controls[i].GetId()==id) {
		idx = i;
		break;
	}
	if(idx>=0) ExecuteMenu(idx);	
}

public void Awake() {
	float unit = (Utils.GetScreenResProfile()!=GameConstants.KScreenRes320480)?1.0f:0.67f;
	
	dim 		= new TextureLayer(-1, new Rect(0, 0, Screen.width, Screen.height), texDim);
	// The popup is centred horizontally with its vertical centre at 217 units.
	rcPopup = new Rect((Screen.width-bg.width*unit)/2, 217*unit-(bg.height*unit/2), bg.width*unit, bg.height*unit);
	int nprops = 3;
	controls = new TextureLayer[nprops];
	float bw = 120*unit, marginx = 30*unit;
	// Gap between buttons; example with bg width 600 and unit 1: (600 - 60 - 360) / 2 = 90,
	// placing buttons 30, 240 and 450 pixels from the popup's left edge.
	float dx = (rcPopup.width - marginx*2 - bw*nprops)/(nprops-1);
	for(int i=0; i<nprops; ++i)
		controls[i] = new TextureLayer(i==0?GameConstants.KMenuResume:(i==1)?GameConstants.KMenuRestart:GameConstants.KMenuLevelMenu, new Rect(rcPopup.x+ marginx + i*(dx+bw), rcPopup.y+165*unit-bw/2, bw, bw), (i==0)?btnResume:(i==1)?btnRestart:btnMainMenu);
}

// Update is called once per frame
public void Update () {
	Vector2 mpos = Input.mousePosition;
	mpos.y = Screen.height - mpos.y;
	int i, hr;
	Rect[]	c = new Rect[controls.Length];
	for(i=0; i<c.Length; i++)
		c[i] = controls[i].GetHitRect();
	if(Input.GetMouseButtonDown(0))
	{
		lastPressedControl = -1;
		hr = Utils.HitTest(mpos, c);
		if(hr>=0)
		{
			lastPressedControl = hr;
			controls[lastPressedControl].Click();
			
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
	
	for(i=0; i<controls.Length; ++i) if(controls[i].IsVisible() && controls[i].IsAnimating()) controls[i].Animate();
	dim.Animate();
}

public void OnGUI() {	
	// Drawing order puts the dim under the background and the buttons on top.
	dim.Draw();
	GUI.DrawTexture(rcPopup, bg);
	for(int i=0; i<controls.Length; ++i) if(controls[i].IsVisible()) controls[i].Draw();
}

//---------------------------------------------------------------------------------
private void ExecuteMenu(int index) {
	int command = controls[index].GetId();
	if(gameLogic.OnMenuCommand(command)) gameObject.active = false;
}
}
