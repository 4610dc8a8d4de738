/*
 * Shows full-screen fade flashes and a centred loading image, drawn in OnGUI. Flash stores a
 * three-value parameter array and a start time, and Update derives the flash alpha from the
 * elapsed Time.time every frame until the flash ends, then clears that state.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenEffect : MonoBehaviour {
	public Texture2D texFlashWhite;
	public Texture2D texFlashBlack;
	public Texture2D texInfoLoading;
	
	private float scale;
	private TextureLayer flash = null;
	private float startTime = -1.0f;
	private float[] flashTriParam = null;
	private TextureLayer info = null;
	
	/// <summary>
	/// triple[0] is the fade time. When triple[1] and triple[2] are both positive, alpha rises
	/// until [0], holds at 1 until [1] and falls until [2]; otherwise alpha goes one way, up when
	/// [1] &lt; [2] and down otherwise. Alpha starts at 1 when [1] &gt;= [2], else 0.
	/// </summary>
	public virtual void Flash(String color, float[] triple) {
		if (flash == null) flash = new TextureLayer(-1, new Rect(0, 0, Screen.width, Screen.height), texFlashBlack);
		SetFlashColor(color);
		
		flashTriParam = triple;
		flash.SetAlpha(triple[1] >= triple[2] ? 1f : 0f);
		startTime = Time.time;
	}
	
	public virtual void FlashOn(String color, float duration) {
		// -1 < 0 makes alpha rise from 0 to 1 over duration, and the layer then stays at full
		// alpha.
		Flash(color, new float[] {duration, -1, 0});
	}
	
	public virtual void FlashOff(String color, float duration) {
		// 0 > -1 makes alpha fall from 1 to 0, after which the flash layer is dropped and nothing
		// is drawn.
		Flash(color, new float[] {duration, 0, -1});
	}
	
	public virtual void ShowInfoLoading() {
		// Uses the scale set in Awake, so it must be called after Awake; the layer is created once
		// and is never removed here.
		if (info == null) info = new TextureLayer(-1, new Rect(Screen.width * 0.5f - texInfoLoading.width * 0.5f * scale, Screen.height * 0.5f - texInfoLoading.height * 0.5f * scale, texInfoLoading.width * scale, texInfoLoading.height * scale), texInfoLoading);
	}
	
	public virtual void Awake() {
		// Halves the loading image only for an exact 320x480 screen in either orientation.
		if ((Screen.width == 320 && Screen.height == 480) || (Screen.width == 480 && Screen.height == 320)) {
			scale = 0.5f;
		}
		else {
			scale = 1;
		}
	}
	
	public virtual void Update() {
		if (startTime >= 0) {
			float time = Time.time;
			
			if (flashTriParam != null && flash != null) {
				float elapse = time - startTime;
				float currVal = 0.0f;
				if ((flashTriParam[1] > 0) && (flashTriParam[2] > 0)) {
					if (elapse <= flashTriParam[0]) {
						// Example with {0.2, 0.5, 0.8}: alpha is 0.5 at 0.1 s, 1 at 0.3 s, 0.5 at
						// 0.65 s, and after 0.8 s the flash is removed.
						currVal = Mathf.InverseLerp(0, flashTriParam[0], elapse);
						flash.SetAlpha(currVal);
					}
					else if (elapse <= flashTriParam[1]) {
						currVal = 1;
						flash.SetAlpha(currVal);
					}
					else if (elapse <= flashTriParam[2]) {
						currVal = 1 - Mathf.InverseLerp(flashTriParam[1], flashTriParam[2], elapse);
						flash.SetAlpha(currVal);
					}
					else {
						flash = null;
						flashTriParam = null;
						startTime = -1;
					}
				}
				else {
					if (elapse <= flashTriParam[0]) {
						if (flashTriParam[1] < flashTriParam[2]) {
							currVal = Mathf.InverseLerp(0, flashTriParam[0], elapse);
						}
						else {
							currVal = 1 - Mathf.InverseLerp(0, flashTriParam[0], elapse);
						}
						flash.SetAlpha(currVal);
					}
					else {
						// A falling flash ends invisible and is dropped; a rising one keeps
						// covering the screen at alpha 1.
						if (flashTriParam[1] > flashTriParam[2]) flash = null; 
						else  flash.SetAlpha(1);
						flashTriParam = null;
						startTime = -1;
					}
				}
			}
		}
		
		if (info != null && info.IsVisible() && info.IsAnimating()) {
			info.Animate();
		}
	}
	
	public virtual void OnGUI() {
		if (flash != null && flash.IsVisible()) {
			flash.Draw();
		}
		if (info != null && info.IsVisible()) {
			info.Draw();
		}
	}
	
	private void SetFlashColor(String color) {
		if (String.Compare(color, "white", true) == 0) {
			flash.SetImage(texFlashWhite);
		}
		else {
			flash.SetImage(texFlashBlack);
		}
	}
}
