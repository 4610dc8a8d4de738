/*
 * Runs the level selection screen. It builds one LevelPanel per possible level and lets a
 * ScrollMenuLayout on the same object position them. SetDifficulty fills the panels from the game
 * level manager's per-difficulty lists and hides unused ones. The layout callbacks relay position,
 * scale and click events to the panels. Update animates the panels and OnGUI draws them. One
 * second after Start, a timer preloads thumbnails for levels unlocked in any difficulty.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelSelector : MonoBehaviour {
	public GameLevelManager gameLevelManager;
	public LevelMenu levelMenu;
	public Texture2D texLevelBg;
	public Texture2D texLevelLabel;
	public Texture2D texLevelLock;
	public Texture2D texLevelSurvival;
	public Texture2D[] texStar;
	public Texture2D[] texDigit;
	[NonSerialized]
	public Texture2D[] texLevelThumb;
	
	private bool visible;
	private ScrollMenuLayout layout;
	private LevelPanel[] levels;
	private float screenScale;
	private GameDifficulty diff;
	private Timer timer;
	
	public LevelSelector() {
		visible = true;
	}

	public void SetVisible(bool visible) {
		this.visible = visible;
		layout.enabled = visible;
	}
	
	/// <summary>
	/// Survival panels get level index -1, so they show no number or stars.
	/// </summary>
	public void SetDifficulty(GameDifficulty diff, int level, bool anim) {
		this.diff = diff;
		
		UnityScript.Lang.Array all = gameLevelManager.GetGameLevel();
		int max = (all[(int)diff] as UnityScript.Lang.Array).length;
		layout.SetItemCount(max);
		int i;
		for (i=0; i<levels.Length; i++) {
			if (i < max) {
				GameLevelInfo lvInfo = (all[(int)diff] as UnityScript.Lang.Array)[i] as GameLevelInfo;
				levels[i].SetVisible(true);
				levels[i].SetLevelInfo(diff!=GameDifficulty.Survival ? i : -1, lvInfo.status, lvInfo.achieveStar, lvInfo.bestScore);
			} else
				levels[i].SetVisible(false);
		}

		layout.SetCurSel(level, anim);
	}
	
	public void Awake() {
		// Tiles are drawn at 0.67 scale only for the GameConstants.KScreenRes320480 profile.
		screenScale = (Utils.GetScreenResProfile() != GameConstants.KScreenRes320480 ? 1f : 0.67f);
		layout = GetComponent(typeof(ScrollMenuLayout)) as ScrollMenuLayout;
		timer = GetComponent(typeof(Timer)) as Timer;
		
		texLevelThumb = new Texture2D[GameConstants.KMaxLevel];
		
		levels = new LevelPanel[GameConstants.KMaxLevel];
		int i;
		for (i=0; i<levels.Length; i++) {
			levels[i] = new LevelPanel(this, screenScale);
		}
		// The scroll band spans the screen width, is one background tile tall, and is vertically
		// centered at 39% of the screen height.
		layout.Init(new Rect(0, Screen.height*0.39f - texLevelBg.height*0.5f*screenScale, Screen.width, texLevelBg.height*screenScale), true, levels.Length, 400*screenScale, 0.7f, true);
	}

	public void Start() {
		timer.AddTimer(TimerId.KLazyLoadDelay, 1.0f);
	}
	
	public void Update() {
		if (!visible)
			return;
		foreach (LevelPanel l in levels)
			l.Animate();
	}
	
	public void OnGUI() {
		if (!visible)
			return;

		foreach (LevelPanel l in levels)
			l.Draw();
	}

	/// <summary>
	/// args is the click position. Only a click inside the currently selected panel counts: a
	/// locked level shakes, and any other level pulses and starts the match.
	/// </summary>
	public void ScrollMenuLayout_OnSelClicked(object args) {
		Vector2 pos = (Vector2)args;
		int sel = layout.GetCurSel();
		if (levels[sel].GetHitRect().Contains(pos)) {
			UnityScript.Lang.Array all = gameLevelManager.GetGameLevel();
			GameLevelInfo lvInfo = (GameLevelInfo)(all[(int)diff] as UnityScript.Lang.Array)[sel];
			if (lvInfo.status != GameLevelStatus.Locked) {
				levels[sel].Click();
				levelMenu.GotoMatch(lvInfo);
				Utils.PlaySfx("click", 1f);
			} else {
				levels[sel].Shake();
			}
		}
	}
	
	public void ScrollMenuLayout_OnSelChanged() {
	}

	/// <summary>
	/// Item i of the layout array drives panel i, so the array must not be longer than levels.
	/// </summary>
	public void ScrollMenuLayout_OnLayoutUpdate(object args) {
		ScrollMenuLayoutItem[] layout = (ScrollMenuLayoutItem[])args;
		int i;
		for (i=0; i<layout.Length; i++) {
			levels[i].SetPos(layout[i].GetPos());
			levels[i].SetScale(layout[i].GetScale());
		}
	}

	public void OnTimer(TimerId id) {
		if (id == TimerId.KLazyLoadDelay) {
			UnityScript.Lang.Array all = gameLevelManager.GetGameLevel();
			UnityScript.Lang.Array easyLevels = all[(int)GameDifficulty.Easy] as UnityScript.Lang.Array;
			UnityScript.Lang.Array normalLevels = all[(int)GameDifficulty.Normal] as UnityScript.Lang.Array;
			UnityScript.Lang.Array hardLevels = all[(int)GameDifficulty.Hard] as UnityScript.Lang.Array;
			int i;
			for (i=0; i<texLevelThumb.Length; i++) {
				if (texLevelThumb[i] == null) {
					// Each index is clamped to the last entry of a shorter difficulty list. For
					// example, with 10 easy levels, index 14 checks easy entry 9. A thumbnail is
					// loaded if the level is unlocked in any of the three difficulties.
					GameLevelInfo easyInfo = (GameLevelInfo)easyLevels[Mathf.Min(easyLevels.length-1, i)];
					GameLevelInfo normalInfo = (GameLevelInfo)normalLevels[Mathf.Min(normalLevels.length-1, i)];
					GameLevelInfo hardInfo = (GameLevelInfo)hardLevels[Mathf.Min(hardLevels.length-1, i)];
					if (easyInfo.status != GameLevelStatus.Locked || normalInfo.status != GameLevelStatus.Locked ||
						hardInfo.status != GameLevelStatus.Locked)
						texLevelThumb[i] = Resources.Load("Level Menu/thumb"+(i+1)) as Texture2D;
				}
			}
		}
	}
}
