using System;
using UnityEngine;

// A GUI image drawn from OnGUI. It has a rect at rest (a centre and a scale of the size it was made
// with), and animations that move, zoom, fade, pulse or shake it; the owner advances them with
// Animate() and draws the image where they put it with Draw().
[Serializable]
public class TextureLayer {
	private const float KClickDuration = 0.2f;
	private const float KDefaultClickScale = 1.2f;
	private const float KShakeDuration = 0.5f;
	private const float KShakeFrequency = 4;
	
	private int id;
	private Texture image;
	private bool visible = true;
	private Vector2 size;			// the rect's size at scale 1
	private Vector2 center;
	private float scale = 1;
	private float alpha = 1;
	
	private EaseMotionEffect.Tween move;	// centre
	private EaseMotionEffect.Tween zoom;	// scale factor in x
	private EaseMotionEffect.Tween fade;	// alpha in x
	private float clickTick = -1;
	private float clickScale;
	private float shakeTick = -1;
	private bool shakeHorizontal;
	private float shakeAmplitude;
	
	public TextureLayer(int id, Rect rect, Texture image) {
		this.id = id;
		this.image = image;
		size = new Vector2(rect.width, rect.height);
		center = new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f);
	}
	
	public virtual int GetId() {
		return id;
	}
	
	public virtual void SetId(int id) {
		this.id = id;
	}
	
	public virtual void SetVisible(bool visible) {
		this.visible = visible;
	}
	
	public virtual bool IsVisible() {
		return visible;
	}
	
	public virtual void SetImage(Texture image) {
		this.image = image;
	}
	
	public virtual Texture GetImage() {
		return image;
	}
	
	// Also ends a fade.
	public virtual void SetAlpha(float alpha) {
		this.alpha = alpha;
		fade.Stop();
	}
	
	public virtual void SetPos(Vector2 center) {
		this.center = center;
	}
	
	public virtual void SetScale(float scale) {
		this.scale = scale;
	}
	
	// The rect at rest.
	public virtual Rect GetHitRect() {
		return new Rect(center.x - size.x * scale * 0.5f, center.y - size.y * scale * 0.5f, size.x * scale, size.y * scale);
	}
	
	// The rect as the animations put it now.
	public virtual Rect GetAnimRect() {
		Vector2 c = move.IsActive() ? move.value : center;
		if (shakeTick >= 0) {
			float ratio = shakeTick / KShakeDuration;
			float offset = shakeAmplitude * (1 - ratio) * Mathf.Sin(shakeTick * KShakeFrequency * 2 * Mathf.PI);
			if (shakeHorizontal) c.x += offset;
			else c.y += offset;
		}
		float s = scale * (zoom.IsActive() ? zoom.value.x : 1);
		if (clickTick >= 0)
			s *= 1 + (clickScale - 1) * Mathf.Sin(Mathf.PI * clickTick / KClickDuration);
		return new Rect(c.x - size.x * s * 0.5f, c.y - size.y * s * 0.5f, size.x * s, size.y * s);
	}
	
	public virtual void Draw() {
		float a = fade.IsActive() ? fade.value.x : alpha;
		if (image == null || a <= 0) return;
		
		Color color = GUI.color;
		GUI.color = new Color(color.r, color.g, color.b, a);
		GUI.DrawTexture(GetAnimRect(), image);
		GUI.color = color;
	}
	
	public virtual void Animate() {
		float deltaTime = Time.deltaTime;
		move.Advance(deltaTime);
		zoom.Advance(deltaTime);
		fade.Advance(deltaTime);
		if (clickTick >= 0) {
			clickTick += deltaTime;
			if (clickTick >= KClickDuration) clickTick = -1;
		}
		if (shakeTick >= 0) {
			shakeTick += deltaTime;
			if (shakeTick >= KShakeDuration) shakeTick = -1;
		}
	}
	
	public virtual bool IsAnimating() {
		return move.IsRunning() || zoom.IsRunning() || fade.IsRunning() || clickTick >= 0 || shakeTick >= 0;
	}
	
	// Stops every animation and goes back to the rest rect and alpha.
	public virtual void Reset() {
		move.Stop();
		zoom.Stop();
		fade.Stop();
		clickTick = -1;
		shakeTick = -1;
	}
	
	// A short zoom pulse.
	public virtual void Click() {
		Click(KDefaultClickScale);
	}
	
	public virtual void Click(float scale) {
		clickScale = scale;
		clickTick = 0;
	}
	
	public virtual void Shake(bool horizontal, float amplitude) {
		shakeHorizontal = horizontal;
		shakeAmplitude = amplitude;
		shakeTick = 0;
	}
	
	public virtual void Fade(float from, float to, float duration, int ease, float param, WrapMode wrap) {
		fade.Start(new Vector2(from, 0), new Vector2(to, 0), duration, ease, new Vector2(param, param));
	}
	
	public virtual void Zoom(float from, float to, float duration, int ease, float param, WrapMode wrap) {
		zoom.Start(new Vector2(from, 0), new Vector2(to, 0), duration, ease, new Vector2(param, param));
	}
	
	public virtual void Move(Vector2 fromCenter, Vector2 toCenter, float duration, int ease, Vector2 param, WrapMode wrap) {
		move.Start(fromCenter, toCenter, duration, ease, param);
	}
}
