/*
 * Swings the object around its x axis while holding a fixed 90-degree yaw. Reset leaves it pitched
 * at -20 degrees. Shake starts a two-second elastic swing from -30 to 0 that Update advances each
 * frame and ends on 0.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class HomeEnd : MonoBehaviour {
	/// <summary>
	/// A negative tick means idle, and Update returns at once.
	/// </summary>
	private float animTick = -1;
	private float animDuration;
	private float rotateStartDegree;
	private float rotateEndDegree;
	
	public virtual void Reset() {
		animTick = -1;
		transform.localEulerAngles = Vector3.zero;
		transform.Rotate(new Vector3(-20, 90, 0));
	}
	
	public virtual void Shake() {
		rotateStartDegree = -30f;
		rotateEndDegree = 0;
		animDuration = 2f;
		animTick = 0;
	}
	
	public virtual void Update() {
		if (animTick < 0) return;
		
		animTick += Time.deltaTime;
		float ratio = animTick / animDuration;
		float degree;
		if (ratio >= 1) {
			degree = rotateEndDegree;
			animTick = -1;
		} else {
			degree = Utils.Lerp(rotateStartDegree, rotateEndDegree, EaseMotionEffect.Interpolate(ratio, EaseMotionEffect.Elastic, new float[] { 0 }));
		}
		
		// Rotation is rebuilt from zero every frame, so only the pitch changes and the yaw stays
		// at 90.
		transform.localEulerAngles = Vector3.zero;
		transform.Rotate(new Vector3(degree, 90, 0));
	}
}
