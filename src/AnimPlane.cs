using System;
using UnityEngine;

// A textured plane of a 3D scene used as a menu control: a command id, the GUI rect that hits it,
// and animations of its own transform (move, zoom, rotate, shake, click) and material (fade), which
// Update advances. It only writes what an animation drives, so a script may place the plane freely.
// Other scripts' Awake may call it before its own Awake, so it sets itself up on first use.
[Serializable]
public class AnimPlane : MonoBehaviour {
	private const float KClickDuration = 0.2f;
	private const float KDefaultClickScale = 1.2f;
	private const float KShakeFrequency = 4;			// swings per second of a horizontal or vertical shake
	private const float KCircularShakeFrequency = 1.5f;
	
	private int id = -1;
	private Rect hitRect;
	private bool hitEnabled = true;
	
	private bool initialized;
	private Vector3 restScale;
	private Quaternion restRotation;
	private Vector3 rotation;		// degrees about the parent's x, y and z, on top of the rest rotation
	
	private EaseMotionEffect.Tween move;	// local x-y of the centre
	private EaseMotionEffect.Tween zoom;	// scale factor in x
	private EaseMotionEffect.Tween fade;	// alpha in x
	private EaseMotionEffect.Tween rotate;	// degrees in x
	private int rotateAxis;
	private float clickTick = -1;
	private float clickScale;
	private float shakeTick = -1;
	private float shakeDuration;
	private float shakeAmplitude;
	private PlaneAnimShakeType shakeType;
	private Vector3 shakeBase;
	
	public virtual void Awake() {
		Init();
	}
	
	public virtual int GetId() {
		return id;
	}
	
	public virtual void SetId(int id) {
		this.id = id;
	}
	
	public virtual void SetHitRect(Rect rect) {
		hitRect = rect;
	}
	
	// A disabled plane is never hit.
	public virtual Rect GetHitRect() {
		return hitEnabled ? hitRect : new Rect(0, 0, 0, 0);
	}
	
	public virtual void SetEnabled(bool enabled) {
		hitEnabled = enabled;
	}
	
	public virtual void SetVisible(bool visible) {
		if (renderer != null) renderer.enabled = visible;
	}
	
	// Also ends a fade.
	public virtual void SetAlpha(float alpha) {
		Init();
		fade.Stop();
		ApplyAlpha(alpha);
	}
	
	public virtual void SetImage(Texture image) {
		if (renderer != null) renderer.material.mainTexture = image;
	}
	
	// A short zoom pulse.
	public virtual void Click() {
		Click(KDefaultClickScale);
	}
	
	public virtual void Click(float scale) {
		Init();
		clickScale = scale;
		clickTick = 0;
	}
	
	// Horizontal and Vertical shake the position by amplitude units, Circular swings the plane by
	// amplitude degrees about the axis it faces along; either dies away over the duration.
	public virtual void Shake(PlaneAnimShakeType type, float duration, float amplitude) {
		Init();
		bool shakingPosition = shakeTick >= 0 && shakeType != PlaneAnimShakeType.Circular;
		if (!shakingPosition) shakeBase = transform.localPosition;
		shakeType = type;
		shakeDuration = duration;
		shakeAmplitude = amplitude;
		shakeTick = 0;
	}
	
	// About the axis the plane faces along (z).
	public virtual void SetRotate(float degree) {
		SetRotate(2, degree);
	}
	
	// axis: 0 x, 1 y, 2 z.
	public virtual void SetRotate(int axis, float degree) {
		Init();
		if (rotateAxis == axis) rotate.Stop();
		SetRotation(axis, degree);
		ApplyRotation();
	}
	
	public virtual void Rotate(int axis, float from, float to, float duration, int ease, float param, WrapMode wrap) {
		Init();
		rotateAxis = axis;
		rotate.Start(new Vector2(from, 0), new Vector2(to, 0), duration, ease, new Vector2(param, param));
		SetRotation(axis, from);
		ApplyRotation();
	}
	
	// Centres in the plane's local x-y.
	public virtual void Move(Vector2 from, Vector2 to, float duration, int ease, Vector2 param, WrapMode wrap) {
		Init();
		move.Start(from, to, duration, ease, param);
		ApplyPosition(shakeTick >= 0 && shakeType != PlaneAnimShakeType.Circular);
	}
	
	public virtual void Fade(float from, float to, float duration, int ease, float param, WrapMode wrap) {
		Init();
		fade.Start(new Vector2(from, 0), new Vector2(to, 0), duration, ease, new Vector2(param, param));
		ApplyAlpha(from);
	}
	
	public virtual void Zoom(float from, float to, float duration, int ease, float param, WrapMode wrap) {
		Init();
		zoom.Start(new Vector2(from, 0), new Vector2(to, 0), duration, ease, new Vector2(param, param));
		ApplyScale();
	}
	
	public virtual void Update() {
		Init();
		bool moving = move.IsRunning();
		bool zooming = zoom.IsRunning() || clickTick >= 0;
		bool fading = fade.IsRunning();
		bool rotating = rotate.IsRunning();
		bool shaking = shakeTick >= 0;
		if (!moving && !zooming && !fading && !rotating && !shaking) return;
		
		float deltaTime = Time.deltaTime;
		move.Advance(deltaTime);
		zoom.Advance(deltaTime);
		fade.Advance(deltaTime);
		rotate.Advance(deltaTime);
		if (rotating) SetRotation(rotateAxis, rotate.value.x);
		if (clickTick >= 0) {
			clickTick += deltaTime;
			if (clickTick >= KClickDuration) clickTick = -1;
		}
		if (shaking) {
			shakeTick += deltaTime;
			if (shakeTick >= shakeDuration) shakeTick = -1;
		}
		
		bool shakingPosition = shaking && shakeType != PlaneAnimShakeType.Circular;
		if (moving || shakingPosition) ApplyPosition(shakingPosition);
		if (zooming) ApplyScale();
		if (fading) ApplyAlpha(fade.value.x);
		if (rotating || (shaking && shakeType == PlaneAnimShakeType.Circular)) ApplyRotation();
	}
	
	//---------------------------------------------------------------------------------
	private void Init() {
		if (initialized) return;
		initialized = true;
		restScale = transform.localScale;
		restRotation = transform.localRotation;
	}
	
	private void SetRotation(int axis, float degree) {
		if (axis == 0) rotation.x = degree;
		else if (axis == 1) rotation.y = degree;
		else rotation.z = degree;
	}
	
	// The offset or angle of a running shake: a swing that dies away.
	private float ShakeValue(float frequency) {
		if (shakeTick < 0 || shakeDuration <= 0) return 0;
		float ratio = shakeTick / shakeDuration;
		return shakeAmplitude * (1 - ratio) * Mathf.Sin(shakeTick * frequency * 2 * Mathf.PI);
	}
	
	// shook: a horizontal or vertical shake was running this frame, so its rest position is
	// shakeBase, which it returns to when it ends.
	private void ApplyPosition(bool shook) {
		Vector3 pos = shook ? shakeBase : transform.localPosition;
		if (move.IsActive()) {
			pos.x = move.value.x;
			pos.y = move.value.y;
		}
		if (shook) shakeBase = pos;
		
		if (shakeTick >= 0 && shakeType == PlaneAnimShakeType.Horizontal) pos.x += ShakeValue(KShakeFrequency);
		else if (shakeTick >= 0 && shakeType == PlaneAnimShakeType.Vertical) pos.y += ShakeValue(KShakeFrequency);
		transform.localPosition = pos;
	}
	
	private void ApplyScale() {
		float s = zoom.IsActive() ? zoom.value.x : 1;
		if (clickTick >= 0)
			s *= 1 + (clickScale - 1) * Mathf.Sin(Mathf.PI * clickTick / KClickDuration);
		transform.localScale = restScale * s;
	}
	
	private void ApplyRotation() {
		float swing = shakeType == PlaneAnimShakeType.Circular ? ShakeValue(KCircularShakeFrequency) : 0;
		transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z + swing) * restRotation;
	}
	
	private void ApplyAlpha(float alpha) {
		if (renderer == null) return;
		Color color = renderer.material.color;
		color.a = alpha;
		renderer.material.color = color;
	}
}
