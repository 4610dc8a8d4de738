using System;
using UnityEngine;

// On the game's Main Camera: follows its target, the chicken, framed by the target's
// CameraTargetAttributes (height offset, distance modifier, look-ahead in its direction and along
// its velocity), and keeps what it shows inside the rect last given to UpdateBoundary.
[Serializable]
public class CameraScrolling : MonoBehaviour {
	public Transform target;
	public float distance = 15;			// along -z, times the target's distanceModifier
	public float springiness = 4;		// how fast the camera catches up with its goal, per second
	
	private Rect bounds;
	private bool hasBounds;
	
	public virtual void UpdateBoundary(Rect bounds) {
		this.bounds = bounds;
		hasBounds = true;
	}
	
	public virtual void Start() {
		if (target != null)
			transform.position = GetGoalPosition();
	}
	
	public virtual void LateUpdate() {
		if (target == null) return;
		transform.position = Vector3.Lerp(transform.position, GetGoalPosition(), Mathf.Clamp01(Time.deltaTime * springiness));
	}
	
	private Vector3 GetGoalPosition() {
		float heightOffset = 0;
		float distanceModifier = 1;
		float lookAheadDistance = 0;
		float velocityLookAhead = 0;
		Vector2 maxLookAhead = Vector2.zero;
		CameraTargetAttributes attribs = target.GetComponent(typeof(CameraTargetAttributes)) as CameraTargetAttributes;
		if (attribs != null) {
			heightOffset = attribs.heightOffset;
			distanceModifier = attribs.distanceModifier;
			lookAheadDistance = attribs.lookAheadDistance;
			velocityLookAhead = attribs.velocityLookAhead;
			maxLookAhead = attribs.maxLookAhead;
		}
		
		Vector3 velocity = Vector3.zero;
		Vector3 direction = Vector3.zero;
		PlatformerController controller = target.GetComponent(typeof(PlatformerController)) as PlatformerController;
		if (controller != null) {
			velocity = controller.GetVelocity();
			direction = controller.GetDirection();
		}
		
		float dist = distance * distanceModifier;
		Vector3 goal = target.position + new Vector3(0, heightOffset, -dist);
		goal.x += Mathf.Clamp(velocity.x * velocityLookAhead, -maxLookAhead.x, maxLookAhead.x) + direction.x * lookAheadDistance;
		goal.y += Mathf.Clamp(velocity.y * velocityLookAhead, -maxLookAhead.y, maxLookAhead.y);
		
		if (hasBounds) {
			// Half the view at the target's depth.
			Camera cam = GetComponent(typeof(Camera)) as Camera;
			float fov = cam != null ? cam.fieldOfView : 60;
			float halfHeight = dist * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * Screen.width / Mathf.Max(1, Screen.height);
			goal.x = KeepInside(goal.x, bounds.x, bounds.x + bounds.width, halfWidth);
			goal.y = KeepInside(goal.y, bounds.y, bounds.y + bounds.height, halfHeight);
		}
		return goal;
	}
	
	// Keeps [value - half, value + half] within [min, max]; centred when it does not fit.
	private float KeepInside(float value, float min, float max, float half) {
		if (max - min <= half * 2) return (min + max) * 0.5f;
		return Mathf.Clamp(value, min + half, max - half);
	}
}
