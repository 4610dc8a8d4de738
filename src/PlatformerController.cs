/*
 * Drives a player character each frame on a CharacterController. It reads keyboard or on-screen
 * touch input, turns it into horizontal speed, gravity and jumps, then moves the controller and
 * keeps it on the z=0 plane. A status value, changed only through SetStatus, decides whether input
 * is accepted, which effects run, whether the Timer is paused and how the camera frames the
 * character. Timed statuses and Timer callbacks through OnTimer move the status on to statusNext.
 * A jump flows from the press time recorded in Update, through ApplyJumping, to the DidJump
 * message, whose state ApplyGravity and the landing check in Update then use.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]

// Require a character controller to be attached to the same game object

[RequireComponent(typeof(CharacterController))]

[AddComponentMenu("2D Platformer/Platformer Controller")]
public class PlatformerController : MonoBehaviour {

	public GameLogic gameLogic;
	public GameSettingManager gameSettingManager;
	public PlatformGenerator platformGenerator;
	public MatchInfo matchInfo;
	/// <summary>
	/// Holds all horizontal and vertical speed state; Awake points its container back at this
	/// controller.
	/// </summary>
	public PlatformerControllerMovement movement;
	
	/// <summary>
	/// Jump state; Spawn and the SaveLife status reset it.
	/// </summary>
	private PlatformerControllerJumping jump = new PlatformerControllerJumping();
	private CharacterController controller;
	/// <summary>
	/// When set, horizontal input moves this platform instead of steering the character, and Update
	/// carries the character by the platform's offset each frame.
	/// </summary>
	private Transform activePlatform;
	private Vector3 activePlatformLastPosition;
	private Vector3 lastPlatformVelocity;

	public Texture2D texSpeed;
	public Texture2D texJump;
	private TextureLayer joystickSpeed;
	private TextureLayer joystickJump;
	/// <summary>
	/// These flags gate both keyboard and touch for speed and jump, and only UpdateJoystick sets
	/// them.
	/// </summary>
	private bool joystickSpeedEnabled;
	private bool joystickJumpEnabled;
	/// <summary>
	/// The Begin flags are true only on the first frame a touch is seen on an area; the others stay
	/// true while it is held. UpdateTouchStatus rebuilds all four every frame.
	/// </summary>
	private bool touchJumpBegin;
	private bool touchJump;
	private bool touchSpeedBegin;
	private bool touchSpeed;
	
	private CharacterStatus status = CharacterStatus.Normal;
	/// <summary>
	/// statusNext is the status a timed status or a save-life jump press switches to; statusLast is
	/// what LastStatus returns to.
	/// </summary>
	private CharacterStatus statusNext = CharacterStatus.Normal;
	private CharacterStatus statusLast;
	/// <summary>
	/// A value of -1 means no timed status. Update advances it and switches to statusNext once it
	/// reaches statusDuration.
	/// </summary>
	private float statusElapse = -1;
	private float statusDuration;
	private bool canControl = true;
	private bool saveLifeFlag;
	/// <summary>
	/// A value of -1 means inactive; otherwise it counts seconds since FallCliff began and drives
	/// the camera lift.
	/// </summary>
	private float fallCliffAnimTick = -1;
	/// <summary>
	/// A value of -1 means no booster; otherwise it counts seconds into the booster and feeds the
	/// item progress bar.
	/// </summary>
	private float boosterEffectTick = -1;

	public GameObject fxJumpPrefab;
	public GameObject fxPowerJumpPrefab;

	private GameObject fxTrail;
	private GameObject fxInAir;
	private GameObject fxPlatformDust;
	private GameObject fxSpeedLine;
	private GameObject fxPowerUp;
	private GameObject fxPowerUpStart;
	private GameObject fxBooster;

	[System.NonSerialized]
	public Vector3 spawnPoint;
	private Vector3 lastGroundedPosition;

	private Timer timer;
	
	/// <summary>
	/// Holds the index into GameConstants.KDressKeys of the worn item, or KDressItemNone.
	/// </summary>
	private int dress = GameConstants.KDressItemNone;
	
	/// <summary>
	/// Every effect child path looked up below must exist, because Find returns null and reading
	/// .gameObject on that throws.
	/// </summary>
	public virtual void Awake() {
		controller = GetComponent(typeof(CharacterController)) as CharacterController;
		timer = GetComponent(typeof(Timer)) as Timer;
		movement.container = this;
		var screenRatio = 1.0f;
		if (texSpeed != null) {
			// Places the speed button at the bottom-left at 80% size, pushed 50 px past the left
			// edge; a 200x200 texture gives the rect (-50, H-160, 160, 160).
			joystickSpeed = new TextureLayer(0,
				new Rect(-50*screenRatio, Screen.height - texSpeed.height*0.8f*screenRatio, texSpeed.width*0.8f*screenRatio, texSpeed.height*0.8f*screenRatio),
				texSpeed);
		}
		if (texJump != null) {
			// Places the jump button at the bottom-right. With a 200 px wide texture and a 1024 px
			// screen, x = 1024-200+50 = 874 and the width is 160, so the right edge sits at 1034.
			joystickJump = new TextureLayer(0,
				new Rect(Screen.width - texJump.width*screenRatio+50*screenRatio,
						 Screen.height - texJump.height*0.8f*screenRatio,
						 texJump.width*0.8f*screenRatio, texJump.height*0.8f*screenRatio),
				texJump);
		}
		fxTrail = transform.Find("Effect/Trail").gameObject;
		fxInAir = transform.Find("Effect/In Air").gameObject;
		fxPlatformDust = transform.Find("Effect/Platform Dust").gameObject;
		fxSpeedLine = transform.Find("Effect/Speed Line").gameObject;
		fxPowerUp = transform.Find("Effect/Power Up").gameObject;
		fxPowerUpStart = transform.Find("Effect/Power Up Start").gameObject;
		fxBooster = transform.Find("Effect/Booster").gameObject;
		// A null target with false switches every effect off and hides the booster model.
		UpdateEffect(null, false);

		spawnPoint = gameLogic.characterHomePoint;
		Spawn();
	}
	
	public virtual void Update() {
		// Pause freezes the character completely; Win only keeps the camera framing updated at
		// zero speed.
		if (status == CharacterStatus.Pause) {
			return;
		}
		else if (status == CharacterStatus.Win) {
			UpdateCameraAttributes(Vector3.zero);
			return;
		}
		
		UpdateTouchStatus();

		// In SaveLife a jump press ends the wait early by switching to statusNext. Otherwise the
		// press time is stored, and ApplyJumping honours it for jump.timeout seconds, so a press
		// just before landing still jumps.
		if (IsJumpButtonPressed() && (canControl || status == CharacterStatus.SaveLife)) {
			if (status == CharacterStatus.SaveLife) {
				SetStatus(statusNext);
			}
			else {
				jump.lastButtonTime = Time.time;
			}
		}

        if (activePlatform != null) {
			UpdateActivePlatformMovement();
		}
		else {
			UpdateSmoothedMovementDirection();
		}
		// Gravity runs before jumping so a new launch speed is not reduced in the frame it is set.
		ApplyGravity();
		ApplyJumping();
		
		if (activePlatform != null) {
			var platformOffset = activePlatform.position - activePlatformLastPosition;
			transform.position += platformOffset;
			// The platform's per-frame offset becomes a velocity that ApplyJumping hands to the
			// character as inAirVelocity at launch.
			lastPlatformVelocity = platformOffset / Time.deltaTime;
		}
		else {
			lastPlatformVelocity = Vector3.zero;
		}
		
		var currentPos = transform.position;
		var moveOffset = movement.direction * movement.speed + new Vector3(0, movement.verticalSpeed, 0) + movement.inAirVelocity;
		moveOffset *= Time.deltaTime;
		movement.collisionFlags = controller.Move(moveOffset);
		// Velocity comes from the displacement actually achieved after collisions, so a blocked
		// move reports a lower speed than requested.
		movement.velocity = (transform.position - currentPos) / Time.deltaTime;

		// A sqrMagnitude of 0.01 equals a length of 0.1, so a near-zero direction never produces a
		// LookRotation.
		if (movement.direction.sqrMagnitude > 0.01f) {
			transform.rotation = Quaternion.Slerp(transform.rotation,
			                                      Quaternion.LookRotation(movement.direction),
			                                      Time.deltaTime * movement.rotationSmoothing);
		}
		
		if (controller.isGrounded) {
			lastGroundedPosition = transform.position;
			movement.inAirVelocity = Vector3.zero;
			// On the first grounded frame after a jump, the multi-jump count resets and listeners
			// receive DidLand.
			if (jump.jumping) {
				jump.jumping = false;
				jump.multipleJumpCount = 0;
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
				
				var curMoveOffset = movement.direction * movement.speed + movement.inAirVelocity;
				if (curMoveOffset.sqrMagnitude > 0.01f) {
					movement.direction = curMoveOffset.normalized;
				}
			}
		}

		// Per-frame effects run only in Normal or in any status whose flags include all the bits
		// of AutoRun.
		if (status == CharacterStatus.Normal ||
			(status & CharacterStatus.AutoRun) == CharacterStatus.AutoRun) {
			// Effect: normal fx
			UpdateEffect(fxInAir, jump.jumping);
			UpdateEffect(fxPlatformDust, !jump.jumping);
			UpdateEffect(fxSpeedLine, movement.speedModifier > 1.0f);
			UpdateEffect(fxPowerUp, IsSpeedUpButtonHold());
			UpdateEffect(fxPowerUpStart, IsSpeedUpButtonPressed());
			UpdateEffect(fxBooster, status == CharacterStatus.AutoRunNoFallBoost);
		}
		
		// fall on the cliff
		if (fallCliffAnimTick >= 0) {
			fallCliffAnimTick += Time.deltaTime;
		}
		// boost from the item
		if (boosterEffectTick >= 0) {
			boosterEffectTick += Time.deltaTime;
			// count falls from 1 to 0 over the booster duration. With a duration of 10 and a
			// warning of 2, a tick of 8 gives 0.2 with the warning flag set.
			var count = 1.0f - boosterEffectTick / GameConstants.KItemBoosterEffectDuration;
			matchInfo.UpdateItemProgress(count, boosterEffectTick >= GameConstants.KItemBoosterEffectDuration - GameConstants.KItemBoosterEffectGoneWarningAhead);
		}
		
		UpdateCameraAttributes(movement.velocity);
		
		// status durationg
		if (statusElapse >= 0 && statusDuration > 0) {
			statusElapse += Time.deltaTime;
			if (statusElapse >= statusDuration) {
				SetStatus(statusNext);
			}
		}
		
		gameLogic.OnCharacterStatusUpdate(gameObject);

		// animate controller
		if (joystickSpeed != null && joystickSpeed.IsVisible() && joystickSpeed.IsAnimating())
			joystickSpeed.Animate();
		if (joystickJump != null && joystickJump.IsVisible() && joystickJump.IsAnimating())
			joystickJump.Animate();
	}
	
	/// <summary>
	/// Runs every physics step and forces z back to 0.
	/// </summary>
	public virtual void FixedUpdate() {
		// always keeps player and platform in the same 2d plane
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
	}
	
	public virtual void OnGUI() {
		if (joystickSpeed != null && joystickSpeed.IsVisible())
			joystickSpeed.Draw();
		if (joystickJump != null && joystickJump.IsVisible())
			joystickJump.Draw();
	}
	
	/// <summary>
	/// Order matters here. Motion and speed reset first, then the position, timer and save-life
	/// state. Setting statusLast to Normal means a later return to LastStatus resumes Normal.
	/// NoControl leaves the character frozen until something else sets a playable status.
	/// </summary>
	public virtual void Spawn() {
		movement.Reset();
		jump.Reset();
		UpdateMoveSpeed(1.0f);
		transform.position = spawnPoint;
		lastGroundedPosition = spawnPoint;
		timer.Reset();
		ClearSafeLifeStatus();
		
		statusLast = CharacterStatus.Normal;
		SetStatus(CharacterStatus.NoControl);
		
		var playerAnim = GetComponent(typeof(PlatformerPlayerAnimation)) as PlatformerPlayerAnimation;
		playerAnim.ResetMovement();
	}
	
	public virtual void OnDeath() {
		gameLogic.OnDeath();
	}

	public virtual CharacterStatus GetStatus() {
		return status;
	}
	
	public virtual float GetSpeed() {
		return movement.speed;
	}
	
	public virtual Vector3 GetVelocity() {
		return movement.velocity;
	}
	
	public virtual bool IsMoving() {
		return movement.isMoving;
	}
	
	public virtual bool IsJumping() {
		return jump.jumping;
	}
	
	public virtual bool IsTouchingCeiling() {
		return (movement.collisionFlags & CollisionFlags.CollidedAbove) != 0;
	}
	
	public virtual bool IsGrounded() {
		return controller.isGrounded;
	}
	
	public virtual Vector3 GetDirection() {
		return movement.direction;
	}
	
	public virtual float GetHangTime() {
		return movement.hangTime;
	}
	
	/// <summary>
	/// For LastStatus the status is first marked as LastStatus, then the method recurses with
	/// statusLast. In that call hadStatus is true, which stops a resume from Pause from restarting
	/// the fall-cliff and booster timers.
	/// </summary>
	public virtual void SetStatus(CharacterStatus status) {
		if (status == CharacterStatus.LastStatus) {
			this.status = CharacterStatus.LastStatus;
			SetStatus(statusLast);
			return;
		}
		
		var hadStatus = (this.status == CharacterStatus.LastStatus);
		
		// Pause leaves statusElapse running, so a timed status continues after resume.
		if (status == CharacterStatus.Pause) {
			canControl = false;
			statusLast = this.status;
			UpdateJoystick(false, false);
		}
		else if (status == CharacterStatus.Win) {
			canControl = false;
			statusElapse = -1;
			statusDuration = 0;
			statusLast = this.status;
			UpdateJoystick(false, false);
		}
		else if (status == CharacterStatus.FallCliff) {
			canControl = false;
			statusElapse = -1;
			statusDuration = 0;
			statusLast = this.status;
			UpdateJoystick(false, false);
		}
		else if ((status & CharacterStatus.NoControl) == CharacterStatus.NoControl) {
			canControl = false;
			statusElapse = -1;
			statusDuration = 0;
			statusNext = CharacterStatus.Normal;
			UpdateJoystick(false, false);
			ClearSafeLifeStatus();
		}
		else if (status == CharacterStatus.SaveLife) {
			movement.Reset();
			jump.Reset();
			UpdateMoveSpeed(1.0f);
			canControl = false;
			UpdateJoystick(false, true);
			if (!saveLifeFlag) {
				statusElapse = 0;
				statusDuration = 3.0f;
				statusLast = CharacterStatus.Normal;
				statusNext = CharacterStatus.AutoRun;
				var pos = platformGenerator.FindSafeRenewPoint(lastGroundedPosition);
				if (pos.x < 0) {
					transform.position = gameLogic.characterRenewPoint + new Vector2(0, 4);
				}
				else {
					transform.position = pos + (Vector2)new Vector3(0, 4, 0);
				}
				saveLifeFlag = true;
			}
		}
		else {
			canControl = true;
			statusElapse = -1;
			statusDuration = 0;
			statusNext = CharacterStatus.Normal;
			UpdateJoystick(movement.speedModifierEnabled,
			               !(status == CharacterStatus.AutoRunNoJump ||
			                 status == CharacterStatus.AutoRunNoFallBoost));
			ClearSafeLifeStatus();
		}
		
		// The assignment comes after the branches so they can copy the old status into statusLast.
		this.status = status;
		
		// start/stop effects
		if (status == CharacterStatus.Normal ||
		    (status & CharacterStatus.AutoRun) == CharacterStatus.AutoRun)
			UpdateEffect(fxTrail, true);
		else
			UpdateEffect(null, false);
			
		// start/pause timer
		if (status == CharacterStatus.Pause) {
			timer.Pause();
		}
		else {
			timer.Resume();
		}

		// CharacterStatus.FallCliff
		if (status == CharacterStatus.FallCliff) {
			if (!hadStatus)
				timer.AddTimer(TimerId.KFallCliffDeath, 1.5f);
			fallCliffAnimTick = 0;
		}
		else
			fallCliffAnimTick = -1;

		// CharacterStatus.AutoRunNoFallBoost
		if (status == CharacterStatus.AutoRunNoFallBoost) {
			if (!hadStatus) {
				timer.RemoveTimer(TimerId.KAutoRunNoFallBoost);
				timer.RemoveTimer(TimerId.KAutoRunNoFallBoostRestoreJump);
				timer.AddTimer(TimerId.KAutoRunNoFallBoost, GameConstants.KItemBoosterEffectDuration);
				timer.AddTimer(TimerId.KAutoRunNoFallBoostRestoreJump, GameConstants.KItemBoosterEffectDuration - GameConstants.KItemBoosterEffectGoneWarningAhead);
				boosterEffectTick = 0;
			}
		}
		else if (status != CharacterStatus.Pause) {
			timer.RemoveTimer(TimerId.KAutoRunNoFallBoost);
			timer.RemoveTimer(TimerId.KAutoRunNoFallBoostRestoreJump);
			boosterEffectTick = -1;
			matchInfo.UpdateItemProgress(-1, false);
		}

		var playerAnim = GetComponent(typeof(PlatformerPlayerAnimation)) as PlatformerPlayerAnimation;
		if (status == CharacterStatus.SaveLife) {
			playerAnim.ResetMovement();
		}
		else if (status == CharacterStatus.FallCliff) {
			Utils.PlaySfx("fallcliff", 1.0f);
			playerAnim.DidFallCliff();
		}
		else if (status == CharacterStatus.Win) {
			Utils.PlaySfx("winjoy", 1.0f);
			playerAnim.DidWin();
		}
		else if (status == CharacterStatus.AutoRunNoFallBoost) {
			var boosterTf = transform.Find("chicken_booster");
			if (boosterTf != null && !boosterTf.gameObject.active) {
				boosterTf.gameObject.active = true;
			}
		}
		
		// Animation stops only while paused.
		playerAnim.StartStopAnimation(status != CharacterStatus.Pause);
	}

	public virtual void EnableSpeedControl(bool enable) {
		movement.speedModifierEnabled = enable;
	}
	
	/// <summary>
	/// With a maximum of 2 the player gets one extra jump in the air. Walking off a ledge with the
	/// count at 0 also allows a jump in the air under either setting.
	/// </summary>
	public virtual void EnableDoubleJump(bool enable) {
		jump.maxMultipleJumpCount = enable ? 2 : 1;
		jump.multipleJumpCount = 0;
	}
	
	public virtual int GetDress() {
		return dress;
	}
	
	/// <summary>
	/// Activates only the child matching key and records its index, so an unknown key deactivates
	/// every dress child and leaves KDressItemNone.
	/// </summary>
	public virtual void ChangeDress(string key) {
		GameObject hatGo = null;
		
		for (var i = 0; i < GameConstants.KDressKeys.Length; ++i) {
			var dressKey = GameConstants.KDressKeys[i];
			var tf = transform.Find("chicken_" + dressKey);
			if (tf != null) {
				if (key == dressKey) {
					tf.gameObject.active = true;
					hatGo = tf.gameObject;
					dress = i;
				}
				else {
					tf.gameObject.active = false;
				}
			}
		}
		if (hatGo == null) {
			dress = GameConstants.KDressItemNone;
		}
		
		var platform = "iphone";
		Material bodyMat = Resources.Load("Chicken Dress/" + key + "/body mtl") as Material;
		if (transform.Find("chicken_body") != null && bodyMat != null) {
			var bodyGo = transform.Find("chicken_body").gameObject;
			bodyGo.renderer.material = bodyMat;
		}
		
		var withComb = true;
		if (hatGo != null) {
			// A hat texture with the comb is tried first. If only the "no comb" variant loads, the
			// comb child is hidden below.
			Texture2D hatMap = Resources.Load("Chicken Dress/" + key + "/hat (" + platform + ")") as Texture2D;
			if (hatMap == null) {
				hatMap = Resources.Load("Chicken Dress/" + key + "/hat (" + platform + ") (no comb)") as Texture2D;
				withComb = false;
			}
			if (hatMap != null) {
				hatGo.renderer.material.mainTexture = hatMap;
			}
		}
		
		if (transform.Find("chicken_comb") != null) {
			var combGo = transform.Find("chicken_comb").gameObject;
			combGo.active = withComb;
			if (bodyMat != null)
				combGo.renderer.material = bodyMat;
		}
	}
	
	/// <summary>
	/// Called back by the Timer component with the ids added in SetStatus.
	/// </summary>
	public virtual void OnTimer(TimerId id) {
		if (id == TimerId.KFallCliffDeath) {
			OnDeath();
		}
		else if (id == TimerId.KAutoRunNoFallBoost) {
			RestoreFromBoost(false);
		}
		else if (id == TimerId.KAutoRunNoFallBoostRestoreJump) {
			// Re-enables the jump input before the booster ends, so the player can jump out of it;
			// see ApplyJumping.
			UpdateJoystick(movement.speedModifierEnabled,
			               status != CharacterStatus.AutoRunNoJump);
		}
	}

	/// <summary>
	/// Direction keeps the last non-zero input. On the ground the speed modifier eases toward
	/// speedModifierRange.y while speed is held, or toward 1 otherwise, at rate 10 per second. For
	/// example, from 1 toward 2 with a deltaTime of 0.02 it becomes 1.2. It snaps once within
	/// 0.001, and the move speed is recomputed only when the modifier changes.
	/// </summary>
	private void UpdateSmoothedMovementDirection() {
		var h = GetInputAxisH();
		if (!canControl) {
			h = 0;
		}
			
		movement.isMoving = Mathf.Abs(h) > 0.1f;
		if (movement.isMoving) {
			movement.direction = new Vector3(h, 0, 0);
		}

		if (controller.isGrounded) {
			var origSpeedModifier = movement.speedModifier;
			var destSpeedModifier = 1.0f;
			if (IsSpeedUpButtonHold()) {
				destSpeedModifier = movement.speedModifierRange.y;
			}
			movement.speedModifier = Mathf.Lerp(movement.speedModifier, destSpeedModifier, Time.deltaTime * 10);
			if (Mathf.Abs(movement.speedModifier - destSpeedModifier) < 0.001f) {
				movement.speedModifier = destSpeedModifier;
			}
			
			if (movement.speedModifier != origSpeedModifier) {
				UpdateMoveSpeed(movement.speedModifier);
			}

			var smoothing = movement.speedSmoothing * Time.deltaTime;
			// Input is capped at magnitude 1. IsRunButtonHold always returns true, so with control
			// the target is runSpeed, which is 15 at a factor of 1.
			var speedTarget = Mathf.Min(Mathf.Abs(h), 1);
			if (IsRunButtonHold() && canControl) {
				speedTarget *= movement.runSpeed;
			}
			else {
				speedTarget *= movement.walkSpeed;
			}

			movement.speed = Mathf.Lerp(movement.speed, speedTarget, smoothing);
			movement.hangTime = 0;
		}
		else {
			// In the air, input does not steer directly; it adds inAirControlAcceleration per
			// second to inAirVelocity in the input's sign, and landing clears it.
			movement.hangTime = movement.hangTime + Time.deltaTime;
			if (movement.isMoving) {
				movement.inAirVelocity += new Vector3(Mathf.Sign(h), 0, 0) * Time.deltaTime * movement.inAirControlAcceleration;
			}
		}
	}

	private void ApplyJumping() {
		// Enforces a repeatTime cooldown after the last launch recorded by DidJump.
		if (jump.lastTime + jump.repeatTime > Time.time) {
			return;
		}

		// A jump is allowed when grounded, when a free jump was granted, during the booster, or
		// while multi-jumps remain. It also needs a press within jump.timeout.
		if (controller.isGrounded || jump.forceAllowJump ||
		    status == CharacterStatus.AutoRunNoFallBoost || jump.multipleJumpCount < jump.maxMultipleJumpCount) {
			if (jump.enabled && Time.time < jump.lastButtonTime + jump.timeout) {
				
				if (jump.forceAllowJump) {
					jump.forceAllowJump = false;
				}
				// Jumping during the booster ends it early; abort=true means no free jump is
				// granted.
				if (status == CharacterStatus.AutoRunNoFallBoost) {
					RestoreFromBoost(true);
				}
				
				jump.multipleJumpCount += 1;
				// v = sqrt(2gh); a height of 1 with a gravity of 20 gives about 6.32.
				movement.verticalSpeed = CalculateJumpVerticalSpeed(jump.height);
				movement.inAirVelocity = lastPlatformVelocity;
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	private void ApplyGravity() {
		var hold = IsJumpButtonHold();
		if (!canControl) {
			hold = false;
		}
		
		// The apex is reported once per jump, on the first frame vertical speed is no longer
		// positive.
		if (jump.jumping && !jump.reachedApex && movement.verticalSpeed <= 0.0f) {
			jump.reachedApex = true;
			SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}

		// While rising with jump held, below lastStartHeight + extraHeight and not against a
		// ceiling, gravity is skipped entirely, so holding the button extends the jump.
		if (jump.jumping && movement.verticalSpeed > 0 && hold && transform.position.y < jump.lastStartHeight + jump.extraHeight && !IsTouchingCeiling()) {
			return;
		}

		// Grounded frames push down by one frame of gravity, so the CharacterController keeps
		// touching the ground and reports isGrounded.
		if (controller.isGrounded) {
			movement.verticalSpeed = -movement.gravity * Time.deltaTime;
		}
		else if (movement.verticalSpeed < 0) {
			movement.verticalSpeed -= movement.gravity * Time.deltaTime;
		} else {
			// Rising in the air uses 60% gravity; falling uses full gravity.
			movement.verticalSpeed -= movement.gravity * 0.6f * Time.deltaTime;
		}
		movement.verticalSpeed = Mathf.Max(movement.verticalSpeed, -movement.maxFallSpeed);
	}
	
	private float CalculateJumpVerticalSpeed(float targetJumpHeight) {
		return Mathf.Sqrt(2 * targetJumpHeight * movement.gravity);
	}
	
	/// <summary>
	/// Received through SendMessage from ApplyJumping. Setting lastButtonTime to -10 makes one
	/// press launch only once. The second and later jumps use the power-jump effect, spawned 1 unit
	/// ahead when speed is at least 1.
	/// </summary>
	public virtual void DidJump() {
		jump.jumping = true;
		jump.reachedApex = false;
		jump.lastTime = Time.time;
		jump.lastStartHeight = transform.position.y;
		jump.lastButtonTime = -10;

		GameObject jumpGo = null;
		if (jump.multipleJumpCount > 1) {
			if (fxPowerJumpPrefab != null)
				jumpGo = fxPowerJumpPrefab;
		}
		else {
			if (fxJumpPrefab != null)
				jumpGo = fxJumpPrefab;
		}
		if (jumpGo != null)
			Instantiate(jumpGo, transform.position + (movement.speed < 1.0f ?
			                                          new Vector3(0, 0.5f, 0) : new Vector3(1, 0.5f, 0)),
			                    Quaternion.identity);

		Utils.PlaySfx("jump", 0.5f);
	}
	
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; it tags the object
	/// Player.
	/// </summary>
	public virtual void Reset() {
		gameObject.tag = "Player";
	}
	
	private float GetInputAxisH() {
		// Any auto-run status forces full input to the right.
		if ((status & CharacterStatus.AutoRun) == CharacterStatus.AutoRun) {
			return 1.0f;
		}
		return Input.GetAxisRaw("Horizontal");
	}
	
	public virtual bool IsJumpButtonPressed() {
		// The keyboard counts only while the jump input is enabled; without a key press the touch
		// state is used.
		return Input.GetButtonDown("Jump") ? joystickJumpEnabled : touchJumpBegin;
	}

	public virtual bool IsJumpButtonHold() {
		return Input.GetButton("Jump") ? joystickJumpEnabled : touchJump;
	}
	
	public virtual bool IsRunButtonHold() {
		return true;
	}

	public virtual bool IsSpeedUpButtonPressed() {
		return Input.GetKeyDown(KeyCode.LeftShift) ? joystickSpeedEnabled : touchSpeedBegin;
	}

	public virtual bool IsSpeedUpButtonHold() {
		return Input.GetKey(KeyCode.LeftShift) ? joystickSpeedEnabled : touchSpeed;
	}
	
	/// <summary>
	/// Base speeds are 5 and 15; a factor of 2 gives 10 and 30, and animations scale to match.
	/// </summary>
	public virtual void UpdateMoveSpeed(float factor) {
		movement.walkSpeed = 5.0f * factor;
		movement.runSpeed = 15.0f * factor;
		
		var playerAnim = gameObject.GetComponent(typeof(PlatformerPlayerAnimation)) as PlatformerPlayerAnimation;
		playerAnim.SetWalkAnimSpeedFactor(factor);
		playerAnim.SetRunAnimSpeedFactor(factor);
	}
	
	/// <summary>
	/// Touches in the Canceled or Ended phase are ignored. A button texture, when present, is
	/// hit-tested only while visible. Without one, speed uses the left 48% of the screen and jump
	/// the right 48%, or the full width when speed is disabled; both skip the top 20%.
	/// </summary>
	private void UpdateTouchStatus() {
		var hadTouchSpeed = touchSpeedBegin || touchSpeed;
		var hadTouchJump = touchJumpBegin || touchJump;
		if (touchSpeedBegin) {
			touchSpeedBegin = false;
		}
		if (touchJumpBegin) {
			touchJumpBegin = false;
		}
		touchSpeed = false;
		touchJump = false;
		
		var rects = new Rect[1];
		for (var i = 0; i < Input.touches.Length; ++i) {
			var pos = Input.touches[i].position;
			// Touch y starts at the bottom, while GUI rects start at the top.
			pos.y = Screen.height - pos.y;
			if (joystickSpeed != null) {
				if (joystickSpeed.IsVisible() &&
				    Input.touches[i].phase != TouchPhase.Canceled && Input.touches[i].phase != TouchPhase.Ended) {
					rects[0] = joystickSpeed.GetHitRect();
					if (Utils.HitTest(pos, rects) >= 0)
						touchSpeed = true;
				}
			}
			else if (joystickSpeedEnabled &&
			         Input.touches[i].phase != TouchPhase.Canceled && Input.touches[i].phase != TouchPhase.Ended) {
				rects[0] = new Rect(0, Screen.height*0.2f, Screen.width*0.48f, Screen.height*0.8f);
				if (Utils.HitTest(pos, rects) >= 0)
					touchSpeed = true;
			}

			if (joystickJump != null) {
				if (joystickJump.IsVisible() &&
				    Input.touches[i].phase != TouchPhase.Canceled && Input.touches[i].phase != TouchPhase.Ended) {
					rects[0] = joystickJump.GetHitRect();
					if (Utils.HitTest(pos, rects) >= 0)
						touchJump = true;
				}
			}
			else if (joystickJumpEnabled &&
			         Input.touches[i].phase != TouchPhase.Canceled && Input.touches[i].phase != TouchPhase.Ended) {
				rects[0] = joystickSpeedEnabled ?
					new Rect(Screen.width*0.52f, Screen.height*0.2f, Screen.width*0.48f, Screen.height*0.8f) :
					new Rect(0, Screen.height*0.2f, Screen.width, Screen.height*0.8f);
				if (Utils.HitTest(pos, rects) >= 0)
					touchJump = true;
			}
		}
		
		// A press begins only when the area had no touch last frame; the button is drawn at 0.5
		// alpha while held and 0.2 otherwise.
		if (touchSpeed) {
			if (!hadTouchSpeed) {
				touchSpeedBegin = true;
				if (joystickSpeed != null)
					joystickSpeed.Click();
			}
			if (joystickSpeed != null)
				joystickSpeed.SetAlpha(0.5f);
		}
		else {
			touchSpeedBegin = false;
			if (joystickSpeed != null)
				joystickSpeed.SetAlpha(0.2f);
		}
		
		if (touchJump) {
			if (!hadTouchJump) {
				touchJumpBegin = true;
				if (joystickJump != null)
					joystickJump.Click();
			}
			if (joystickJump != null)
				joystickJump.SetAlpha(0.5f);
		}
		else {
			touchJumpBegin = false;
			if (joystickJump != null)
				joystickJump.SetAlpha(0.2f);
		}
	}
	
	/// <summary>
	/// Records which inputs are enabled and shows only their button textures.
	/// </summary>
	private void UpdateJoystick(bool showSpeed, bool showJump) {
		joystickSpeedEnabled = showSpeed;
		if (joystickSpeed != null)
			joystickSpeed.SetVisible(showSpeed);
		joystickJumpEnabled = showJump;
		if (joystickJump != null)
			joystickJump.SetVisible(showJump);
	}
	
	/// <summary>
	/// Camera zoom follows horizontal speed. Up to walk speed it blends from 1 to 1.2 over 0 to 5;
	/// above that, from 1.2 to 2.0 over 5 to 15. A speed of 10 gives 1.6, and Lerp clamps anything
	/// past 15 to 2.0. The booster uses 1.3, and Win uses 1.
	/// </summary>
	private void UpdateCameraAttributes(Vector3 speed) {
		var camTargetAttribs = GetComponent(typeof(CameraTargetAttributes)) as CameraTargetAttributes;
		if (camTargetAttribs != null) {
			
			var hard = false;
			var scale = 1.0f;
			if (status != CharacterStatus.Win) {
				var currentSpeed = Mathf.Abs(speed.x);
				
				if (status == CharacterStatus.AutoRunNoFallBoost) {
					scale = hard ? 1.8f : 1.3f;
				} else {
					var walkScale = hard ? 1.5f : 1.2f;
					var runScale = hard ? 2.5f : 2.0f;
					
					if (currentSpeed <= movement.walkSpeed) {
						scale = Mathf.Lerp(1.0f, walkScale, currentSpeed / 5.0f);
					}
					else {
						scale = Mathf.Lerp(walkScale, runScale, (currentSpeed - 5.0f) / 10.0f);
					}
				}
			}
			camTargetAttribs.distanceModifier = scale;
			
			// Look-ahead is 0 without control, 0.5 in the booster and 2 otherwise.
			camTargetAttribs.lookAheadDistance = !canControl ? 0.0f :
			                                     status != CharacterStatus.AutoRunNoFallBoost ? 2.0f : 0.5f;
						
			// During FallCliff the height offset rises from 0 to 12 over the same 1.5 s as the
			// death timer.
			camTargetAttribs.heightOffset = status != CharacterStatus.FallCliff ? 2.0f :
											Mathf.Lerp(0.0f, 12.0f, fallCliffAnimTick / 1.5f);
		}
	}
	
	/// <summary>
	/// Moves the platform at 5 units per second of input and stores its previous position, so
	/// Update can carry the character by the difference.
	/// </summary>
	private void UpdateActivePlatformMovement() {
		var h = GetInputAxisH();
		activePlatformLastPosition = activePlatform.position;
		activePlatform.position += new Vector3(h, 0, 0) * 5 * Time.deltaTime;
	}
	
	/// <summary>
	/// Clears the countdown only once per save-life episode.
	/// </summary>
	private void ClearSafeLifeStatus() {
		if (saveLifeFlag) {
			saveLifeFlag = false;
			matchInfo.ClearReadyCountDown();
		}
	}
	
	/// <summary>
	/// A null go targets every effect. The trail is toggled through active and the rest through
	/// their emitters; the power-up start also drives its two sub-emitters.
	/// </summary>
	private void UpdateEffect(GameObject go, bool show) {
		ParticleEmitter emitter = null;
		if (go == null || go == fxTrail)
			fxTrail.active = show;
		if (go == null || go == fxInAir) {
			emitter = fxInAir.particleEmitter;
			emitter.emit = show;
		}
		if (go == null || go == fxPlatformDust) {
			emitter = fxPlatformDust.particleEmitter;
			emitter.emit = show;
		}
		if (go == null || go == fxSpeedLine) {
			emitter = fxSpeedLine.particleEmitter;
			emitter.emit = show;
		}
		if (go == null || go == fxPowerUp) {
			emitter = fxPowerUp.particleEmitter;
			emitter.emit = show;
		}
		if (go == null || go == fxPowerUpStart) {
			emitter = fxPowerUpStart.particleEmitter;
			emitter.emit = show;
			emitter = fxPowerUpStart.transform.Find("Sub 1").particleEmitter;
			emitter.emit = show;
			emitter = fxPowerUpStart.transform.Find("Sub 2").particleEmitter;
			emitter.emit = show;
		}
		if (go == null || go == fxBooster) {
			emitter = fxBooster.particleEmitter;
			emitter.emit = show;
		}

		if (go == null && !show) {
			var boosterTf = transform.Find("chicken_booster");
			if (boosterTf != null && boosterTf.gameObject.active) {
				boosterTf.gameObject.active = false;
			}
		}
	}
	
	/// <summary>
	/// Cancels both booster timers and returns to AutoRun, with LastStatus leading back to Normal.
	/// When the boost expired (abort=false), one jump is granted whatever the grounded state or
	/// jump count.
	/// </summary>
	private void RestoreFromBoost(bool abort) {
		timer.RemoveTimer(TimerId.KAutoRunNoFallBoost);
		timer.RemoveTimer(TimerId.KAutoRunNoFallBoostRestoreJump);
		
		statusLast = CharacterStatus.Normal;
		statusNext = CharacterStatus.AutoRun;
		SetStatus(statusNext);
		
		var boosterTf = transform.Find("chicken_booster");
		if (boosterTf != null && boosterTf.gameObject.active) {
			boosterTf.gameObject.active = false;
		}

		jump.forceAllowJump = !abort;
		platformGenerator.EnableConnectingPlatforms(false);

		matchInfo.UpdateItemProgress(-1, false);
	}
}
