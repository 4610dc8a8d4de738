using System;
using UnityEngine;

// PlatformerController's jump: the settings, then the state of the current jump.
[Serializable]
public class PlatformerControllerJumping {
	public bool enabled = true;
	
	// A tap launches to this height; while the button is held, gravity waits until the chicken is
	// extraHeight above its start, so a held jump clears the run's widest gaps and highest steps.
	public float height = 1.0f;
	public float extraHeight = 4.0f;
	
	// The shortest time between two launches, and how long a press is remembered before landing.
	public float repeatTime = 0.05f;
	public float timeout = 0.15f;
	
	// Launches before landing again; PlatformerController.EnableDoubleJump sets 1 or 2.
	[NonSerialized]
	public int maxMultipleJumpCount = 1;
	
	// State
	[NonSerialized]
	public bool jumping = false;
	[NonSerialized]
	public bool reachedApex = false;
	[NonSerialized]
	public float lastButtonTime = -10.0f;
	[NonSerialized]
	public float lastTime = -1.0f;
	[NonSerialized]
	public float lastStartHeight = 0.0f;
	[NonSerialized]
	public int multipleJumpCount = 0;
	[NonSerialized]
	public bool forceAllowJump = false;
	
	// Clears the jump, not the settings.
	public virtual void Reset() {
		jumping = false;
		reachedApex = false;
		lastButtonTime = -10;
		lastTime = -1;
		lastStartHeight = 0;
		multipleJumpCount = 0;
		forceAllowJump = false;
	}
}
