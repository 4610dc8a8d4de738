using System;
using UnityEngine;

// Plays the chicken's clips on its Animation component: idle, walk and run from the controller's
// speed, and jump, apex, land, fall and win from the controller's messages.
[Serializable]
public class PlatformerPlayerAnimation : MonoBehaviour {
	private const float KLandDuration = 0.25f;
	
	// Clip speeds at a speed factor of 1.
	public float walkAnimSpeed = 1.0f;
	public float runAnimSpeed = 1.0f;
	
	private Animation anim;
	private PlatformerController controller;
	private float walkSpeedFactor = 1;
	private float runSpeedFactor = 1;
	private float landEndTime = -1;	// the land clip plays until then
	private bool finished;			// fallen off the cliff or won: no more run and jump clips
	private string current;
	
	public virtual void Awake() {
		Init();
	}
	
	public virtual void Update() {
		Init();
		if (anim == null || controller == null || finished || controller.IsJumping() || Time.time < landEndTime) return;
		
		float speed = controller.GetSpeed();
		if (speed > controller.movement.walkSpeed) Play("run", 0.2f);
		else if (speed > 0.1f) Play("walk", 0.2f);
		else Play("idle", 0.3f);
	}
	
	public virtual void SetWalkAnimSpeedFactor(float factor) {
		Init();
		walkSpeedFactor = factor;
		UpdateSpeeds();
	}
	
	public virtual void SetRunAnimSpeedFactor(float factor) {
		Init();
		runSpeedFactor = factor;
		UpdateSpeeds();
	}
	
	public virtual void DidJump() {
		if (finished) return;
		landEndTime = -1;
		Play("jump", 0.1f);
	}
	
	public virtual void DidJumpReachApex() {
		if (finished) return;
		Play("apex", 0.3f);
	}
	
	public virtual void DidLand() {
		if (finished) return;
		landEndTime = Time.time + KLandDuration;
		Play("land", 0.1f);
	}
	
	public virtual void DidFallCliff() {
		finished = true;
		Play("fall", 0.2f);
	}
	
	public virtual void DidWin() {
		finished = true;
		Play("win", 0.2f);
	}
	
	// Back to standing, as at a spawn.
	public virtual void ResetMovement() {
		Init();
		landEndTime = -1;
		finished = false;
		current = null;
		if (anim == null) return;
		anim.Stop();
		Play("idle", 0);
	}
	
	// Pauses (false) or resumes (true) every clip.
	public virtual void StartStopAnimation(bool start) {
		Init();
		if (anim != null) anim.enabled = start;
	}
	
	//---------------------------------------------------------------------------------
	// The controller's Awake may call in before this component's own Awake.
	private void Init() {
		if (anim != null) return;
		anim = GetComponent(typeof(Animation)) as Animation;
		controller = GetComponent(typeof(PlatformerController)) as PlatformerController;
		if (anim == null) return;
		
		anim["idle"].wrapMode = WrapMode.Loop;
		anim["walk"].wrapMode = WrapMode.Loop;
		anim["run"].wrapMode = WrapMode.Loop;
		anim["jump"].wrapMode = WrapMode.ClampForever;
		anim["apex"].wrapMode = WrapMode.ClampForever;
		anim["land"].wrapMode = WrapMode.Once;
		anim["fall"].wrapMode = WrapMode.ClampForever;
		anim["win"].wrapMode = WrapMode.Loop;
		UpdateSpeeds();
	}
	
	private void Play(string clip, float fade) {
		Init();
		if (anim == null) return;
		if (current == clip && anim.IsPlaying(clip)) return;
		current = clip;
		if (fade > 0) anim.CrossFade(clip, fade);
		else anim.Play(clip);
	}
	
	private void UpdateSpeeds() {
		if (anim == null) return;
		anim["walk"].speed = walkAnimSpeed * walkSpeedFactor;
		anim["run"].speed = runAnimSpeed * runSpeedFactor;
	}
}
