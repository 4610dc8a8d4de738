/*
 * Draws one level tile for the level selector: a background, a thumbnail, a label with a one or
 * two digit level number, three stars and a five digit score, all placed relative to the tile's
 * center and scale. The owning LevelSelector supplies the textures and shared thumbnail cache, and
 * pushes position and scale through SetPos and SetScale. Any change only raises layoutUpdated, and
 * the next Animate or Draw runs Relayout once. While the background plays its click or shake
 * animation, Relayout runs on every animation step so the other layers follow it.
 */
using UnityEngine;

[System.Serializable]
public class LevelPanel {
	private int levelIdx;
	private Vector2 center;
	private float scale;
	private TextureLayer bg;
	private TextureLayer thumb;
	private TextureLayer label;
	private TextureLayer[] number;
	private TextureLayer[] star;
	private TextureLayer[] score;
	private LevelSelector container;
	private float screenScale;
	/// <summary>
	/// Holds all 13 layers in draw order: 0 bg, 1 thumb, 2 label, 3-4 number, 5-7 star, 8-12 score.
	/// This lets visibility toggling, animation and drawing walk a single array.
	/// </summary>
	private TextureLayer[] layers;
	private bool layoutUpdated;
	private bool visible;

	public LevelPanel(LevelSelector container, float screenScale) {
		this.container = container;
		this.screenScale = screenScale;
		
		int i;
		
		layers = new TextureLayer[13];
		
		bg               = new TextureLayer(-1, new Rect(0, 0, container.texLevelBg.width * screenScale                      , container.texLevelBg.height * screenScale                 ), container.texLevelBg);
		layers[0] = bg;
		thumb            = new TextureLayer(-1, new Rect(0, 0, container.texLevelLock.width * screenScale                    , container.texLevelLock.height * screenScale               ), container.texLevelLock);
		layers[1] = thumb;
		label            = new TextureLayer(-1, new Rect(0, 0, container.texLevelLabel.width * screenScale                   , container.texLevelLabel.height * screenScale              ), container.texLevelLabel);
		layers[2] = label;
		number           = new TextureLayer[] { 
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0]),
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0])
		};
		layers[3] = number[0];
		layers[4] = number[1];
		star             = new TextureLayer[3];
		for (i=0; i<star.Length; i++) {
			star[i]      = new TextureLayer(-1, new Rect(0, 0, container.texStar[0].width * screenScale                      , container.texStar[0].height * screenScale                 ), container.texStar[0]);
			layers[5+i] = star[i];
		}
		score            = new TextureLayer[] { 
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0]),
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0]),
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0]),
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0]),
		                   new TextureLayer(-1, new Rect(0, 0, container.texDigit[0].width * screenScale, container.texDigit[0].height * screenScale), container.texDigit[0])
		};
		for (i=0; i<score.Length; i++) {
			layers[8+i] = score[i];
		}

		layoutUpdated = true;
		visible = true;
	}
	
	public void SetLevelInfo(int levelIdx, GameLevelStatus status, int achieve, int score) {
		this.levelIdx = levelIdx;
		
		int i;
		
		// Unlocked normal levels get a null thumbnail here, and Draw loads the real image lazily.
		// Survival (levelIdx -1) shows its own texture, and locked tiles show the lock.
		thumb.SetImage(status!=GameLevelStatus.Locked ? (levelIdx>=0 ? null : container.texLevelSurvival) : container.texLevelLock);
		if (levelIdx >= 0) {
			label.SetVisible(true);
			// The shown number is levelIdx+1, so indices 0-8 need one digit. For example, levelIdx
			// 11 shows "12": (12)/10%10 = 1 and 12%10 = 2.
			if (levelIdx < 9) {
				number[0].SetVisible(true);
				number[1].SetVisible(false);
				number[0].SetImage(container.texDigit[levelIdx+1]);
			} else {
				number[0].SetVisible(true);
				number[1].SetVisible(true);
				number[0].SetImage(container.texDigit[(levelIdx+1)/10%10]);
				number[1].SetImage(container.texDigit[(levelIdx+1)%10]);
			}
			for (i=0; i<star.Length; i++) {
				star[i].SetVisible(true);
				// Stars below achieve are lit. With achieve 2, stars 0 and 1 use texStar[1] and
				// star 2 uses texStar[0].
				star[i].SetImage(achieve>i ? container.texStar[1] : container.texStar[0]);
			}
		} else {
			number[0].SetVisible(false);
			number[1].SetVisible(false);
			label.SetVisible(false);
			for (i=0; i<star.Length; i++)
				star[i].SetVisible(false);
		}
		SetScore(score);
		
		layoutUpdated = true;
	}

	public void SetPos(Vector2 center) {
		if (this.center != center) {
			this.center = center;
			layoutUpdated = true;
		}
	}

	public void SetScale(float scale) {
		if (this.scale != scale) {
			this.scale = scale;
			layoutUpdated = true;
		}
	}

	public Rect GetHitRect() {
		return bg.GetHitRect();
	}

	/// <summary>
	/// Sets every layer, so calling this with true also shows layers that SetLevelInfo hid.
	/// LevelSelector therefore calls this before SetLevelInfo.
	/// </summary>
	public void SetVisible(bool visible) {
		if (this.visible == visible)
			return;
		
		this.visible = visible;
		int i;
		for (i=0; i<layers.Length; i++)
			layers[i].SetVisible(visible);
	}

	public void Click() {
		bg.Click(1.08f);
	}
	
	public void Shake() {
		bg.Shake(true, 40*screenScale);
	}

	/// <summary>
	/// A pending layout is applied before animating, so animations start from current positions.
	/// </summary>
	public void Animate() {
		if (layoutUpdated) {
			Relayout();
			layoutUpdated = false;
		}
		
		foreach (TextureLayer l in layers) {
			if (l.IsAnimating()) {
				l.Animate();
				if (l == bg)
					Relayout();
			}
		}
	}
	
	public void Draw() {
		if (layoutUpdated) {
			Relayout();
			layoutUpdated = false;
		}
		
		// A screen-sized rectangle centered on the tile. It only misses the screen when the tile's
		// center is more than a full screen width or height away, which skips far off-screen tiles
		// in the scrolling list.
		Rect rect = new Rect(center.x - Screen.width*0.5f, center.y - Screen.height*0.5f, Screen.width, Screen.height);
		
		if (Utils.IsRectIntersect(rect, new Rect(0, 0, Screen.width, Screen.height))) {
			foreach (TextureLayer l in layers) {
				if (l.IsVisible()) {
					// Loads a thumbnail only when the tile is about to be drawn. The result is
					// cached in the container's shared array, which LevelSelector.OnTimer may also
					// have filled already.
					if (l == thumb && thumb.GetImage() == null && levelIdx >= 0) {
						if (container.texLevelThumb[levelIdx] == null)
							container.texLevelThumb[levelIdx] = Resources.Load("Level Menu/thumb"+(levelIdx+1)) as Texture2D;
						thumb.SetImage(container.texLevelThumb[levelIdx]);
					}
					l.Draw();
				}
			}
		}
	}
	
	/// <summary>
	/// Offsets are design units scaled by screenScale and the current scale s. The label and digits
	/// shift left 23 units when the number has two digits.
	/// </summary>
	private void Relayout() {
		int i;

		Vector2 center2;
		float s;
		// While the background animates, the center and scale come from its animated rect. s is
		// the animated width divided by the resting hit width, so a 1.08 click pulse grows all
		// layers together.
		if (bg.IsAnimating()) {
			Rect r = bg.GetAnimRect();
			center2 = new Vector2(r.x+r.width*0.5f, r.y+r.height*0.5f);
			s = r.width / bg.GetHitRect().width;
		} else {
			center2 = center;
			s = scale;
			bg.SetPos(center);
			bg.SetScale(scale);
		}
		thumb.SetPos(center2 + new Vector2(0, -4     )*screenScale*s);
		thumb.SetScale(s);
		label.SetPos(center2 + new Vector2(-38+(levelIdx<9 ? 0 : -23), -130)*screenScale*s);
		label.SetScale(s);
		for (i=0; i<number.Length; i++) {
			number[i].SetPos(center2 + new Vector2(81+(levelIdx<9 ? 0 : -23) + i*(56), -134)*screenScale*s);
			number[i].SetScale(s);
		}
		for (i=0; i<star.Length; i++) {
			// Stars sit at x = -150, -90 and -30.
			star[i].SetPos(center2 + new Vector2((i-1)*(60)-90, 113)*screenScale*s);
			star[i].SetScale(s);
		}
		for (i=0; i<score.Length; i++) {
			// Depends on star visibility set in SetLevelInfo. With stars shown, the digits sit to
			// their right at half size (x 34 to 162). For survival they are centered (x -96 to 96)
			// at 0.72 size.
			if (star[0].IsVisible()) {
				score[i].SetPos(center2 + new Vector2((i-2)*32+98, 113)*screenScale*s);
				score[i].SetScale(s*0.5f);
			} else {
				score[i].SetPos(center2 + new Vector2((i-2)*48, 113)*screenScale*s);
				score[i].SetScale(s*0.72f);
			}
		}
	}

	private void SetScore(int s) {
		// Fills digits from the right, with leading zeros kept. For example, 345 shows as 00345,
		// and values above 99999 show as 99999.
		s = Mathf.Clamp(s, 0, 99999);
		int d;
		int i;
		for (i=0; i<score.Length; i++) {
			d = s % 10;
			score[score.Length-1-i].SetImage(container.texDigit[d]);
			s /= 10;
		}
	}
}
