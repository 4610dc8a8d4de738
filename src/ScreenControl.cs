using System;
using UnityEngine;

[Serializable]
public class ScreenControl : MonoBehaviour {
	public GameLogic gameLogic;
	public GameSettingManager gameSettingManager;
	public GameLevelManager gameLevelManager;
	
	public Texture2D texDim;
	public Texture2D texIKnow;
	public Texture2D texIconMenu;
	public Texture2D texIconPause;
	public Texture2D texIconRun;
	
	private TextureLayer[] layers;
	private String lastHelpInfo;
	private int lastPressedControl = -1;
	
	/// <summary>
	/// Hides every layer, then shows the dim, help image and button only when settings still ask
	/// for control help. The help texture is loaded from Resources only when the latest help name
	/// differs from the one cached in lastHelpInfo. The dim fade started here is reversed by
	/// ExecuteMenu when help closes.
	/// </summary>
	public virtual void Reset() {
		for (int i = 0; i < layers.Length; ++i) {
			layers[i].SetVisible(false);
		}
		
		if (gameSettingManager.IsHelpControlNeeded()) {
			layers[0].SetVisible(true);
			layers[1].SetVisible(true);
			
			String info = gameSettingManager.GetLatestHelpControl();
			if (lastHelpInfo == null || lastHelpInfo != info) {
				lastHelpInfo = info;
				layers[1].SetImage(Resources.Load("Tutorial/" + info) as Texture2D);
			}
			
			layers[2].SetVisible(true);
			
			layers[0].Fade(0, 0.6f, 0.5f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
		}
	}
	
	public virtual bool IsShowingHelp() {
		return layers[1].IsVisible();
	}
	
	/// <summary>
	/// Finds the first layer with a matching id and runs it as if it were tapped; an id that no
	/// layer has does nothing.
	/// </summary>
	public virtual void Execute(int id) {
		int i = -1;
		for (int j = 0; j < layers.Length; ++j) {
			if (layers[j].GetId() == id) {
				i = j;
				break;
			}
		}
		
		if (i >= 0) {
			ExecuteMenu(i);
		}
	}
	
	public virtual void Awake()  {
		// Example: on the 320x480 profile the scale is 0.6, so the 682x328 help panel becomes
		// 409.2x196.8, still centred on screen. Rects are fixed here, so a later change of screen
		// size is not picked up.
		float scale = Utils.GetScreenResProfile() == GameConstants.KScreenRes320480 ? 0.6f : 1f;
		layers = new TextureLayer[6];
		layers[0] = new TextureLayer(-1, new Rect(0, 0, Screen.width, Screen.height), texDim);
		layers[1] = new TextureLayer(GameConstants.KMenuClose, new Rect(Screen.width * 0.5f - 341 * scale, Screen.height * 0.5f - 164 * scale, 682 * scale, 328 * scale), null);
		layers[2] = new TextureLayer(GameConstants.KMenuKnowAndClose, new Rect(Screen.width - 104 * scale - texIKnow.width * scale / 2, 40 * scale - texIKnow.height * scale / 2, texIKnow.width * scale, texIKnow.height * scale), texIKnow);
		// Pause and level-menu icons share one rect; Update shows pause only in Status.Start and
		// the menu icon only in MainMenu or Renew, so they never show together.
		layers[3] = new TextureLayer(GameConstants.KMenuPause, new Rect(Screen.width - 67.5f * scale - texIconPause.width * scale / 2, 45 * scale - texIconPause.height * scale / 2, texIconPause.width * scale, texIconPause.height * scale), texIconPause);
		layers[4] = new TextureLayer(GameConstants.KMenuLevelMenu, new Rect(Screen.width - 67.5f * scale - texIconMenu.width * scale / 2, 45 * scale - texIconMenu.height * scale / 2, texIconMenu.width * scale, texIconMenu.height * scale), texIconMenu);
		layers[5] = new TextureLayer(GameConstants.KMenuRun, new Rect(Screen.width - texIconRun.width * scale, Screen.height - texIconRun.height * scale, texIconRun.width * scale, texIconRun.height * scale), texIconRun);
	}
	
	public virtual void Update() {
		Vector2 tp = Input.mousePosition;
		// Input.mousePosition counts y from the bottom while GUI rects count from the top, so y is
		// flipped before hit testing.
		tp.y = Screen.height - tp.y;
		
		Rect[] hitrc = new Rect[layers.Length];
		for (int i = 0; i < hitrc.Length; ++i) {
			// Hidden layers and the dim layer (id -1) get empty rects so HitTest cannot pick them,
			// while the indexes of hitrc still match those of layers.
			hitrc[i] = (layers[i].IsVisible() && layers[i].GetId() >= 0) ? layers[i].GetHitRect() : new Rect(0, 0, 0, 0);
		}
		
		if (Input.GetMouseButtonDown(0)) {
			lastPressedControl = -1;
			
			int index = Utils.HitTest(tp, hitrc);
			if (index >= 0) {
				lastPressedControl = index;
				
				// Layer 1 is the help image; it plays no click animation, but releasing on it
				// still closes help through KMenuClose.
				if (lastPressedControl != 1) {
					layers[lastPressedControl].Click();
				}
				if (gameSettingManager.IsSfxEnabled()) {
					Utils.PlaySfx("click");
				}
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			// An action runs only when release lands on the same control that was pressed;
			// dragging off it cancels.
			if (lastPressedControl >= 0) {
				int index = Utils.HitTest(tp, hitrc);
				if (index == lastPressedControl) {
					ExecuteMenu(lastPressedControl);		
				}
			}
			lastPressedControl = -1;
		}
		
		// While help is open the icons keep whatever visibility they had, so they do not change
		// under the dimmed overlay.
		if (!layers[1].IsVisible()) {
			Status status = gameLogic.GetStatus();
			layers[3].SetVisible(status == Status.Start);
			layers[4].SetVisible(status == Status.MainMenu || status == Status.Renew);
			layers[5].SetVisible(status == Status.MainMenu || status == Status.Renew);
		}
		
		foreach (TextureLayer t in layers) {
			if (t.IsVisible() && t.IsAnimating()) {
				t.Animate();
			}
		}
	}
	
	public virtual void OnGUI() {
		foreach (TextureLayer t in layers) {
			if (t.IsVisible()) {
				t.Draw();
			}
		}
	}
	
	private void ExecuteMenu(int index) {
		bool handled = false;
		int id = layers[index].GetId();
		
		if (id == GameConstants.KMenuClose || id == GameConstants.KMenuKnowAndClose) {
			layers[1].SetVisible(false);
			layers[2].SetVisible(false);
			layers[0].Fade(0.6f, 0, 0.5f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
			if (id == GameConstants.KMenuKnowAndClose) {
				gameSettingManager.TurnOffHelpControl();
				gameSettingManager.Save();
			}
			handled = true;
		}
		
		if (!handled) {
			gameLogic.OnMenuCommand(id);
		}
	}
}
