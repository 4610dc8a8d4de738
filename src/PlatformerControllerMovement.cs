using System;
using UnityEngine;

// PlatformerController's horizontal and vertical movement: the settings, then the state of the run.
[Serializable]
public class PlatformerControllerMovement {
	// Base speeds; PlatformerController.UpdateMoveSpeed scales them by the speed modifier.
	public float walkSpeed = 5.0f;
	public float runSpeed = 15.0f;
	
	// Per second: how fast the speed reaches its target, and the chicken turns to its direction.
	public float speedSmoothing = 5.0f;
	public float rotationSmoothing = 10.0f;
	
	// Added to inAirVelocity per second of input while in the air.
	public float inAirControlAcceleration = 1.0f;
	
	public float gravity = 20.0f;
	public float maxFallSpeed = 20.0f;
	
	// The speed modifier runs between x and y while speed-up is held (x: none, y: full).
	public Vector2 speedModifierRange = new Vector2(1, 2);
	[NonSerialized]
	public bool speedModifierEnabled = false;
	
	[NonSerialized]
	public PlatformerController container;
	
	// State
	[NonSerialized]
	public Vector3 direction = Vector3.right;
	[NonSerialized]
	public float speed = 0.0f;
	[NonSerialized]
	public float speedModifier = 1.0f;
	[NonSerialized]
	public float verticalSpeed = 0.0f;
	[NonSerialized]
	public Vector3 inAirVelocity = Vector3.zero;
	[NonSerialized]
	public Vector3 velocity = Vector3.zero;
	[NonSerialized]
	public CollisionFlags collisionFlags;
	[NonSerialized]
	public bool isMoving = false;
	[NonSerialized]
	public float hangTime = 0.0f;		// seconds in the air
	
	// Clears the motion, not the settings.
	public virtual void Reset() {
		direction = Vector3.right;
		speed = 0;
		speedModifier = 1;
		verticalSpeed = 0;
		inAirVelocity = Vector3.zero;
		velocity = Vector3.zero;
		collisionFlags = CollisionFlags.None;
		isMoving = false;
		hangTime = 0;
	}
}
