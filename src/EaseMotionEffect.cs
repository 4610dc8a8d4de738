using System;
using UnityEngine;

// Easing curves for the animations of TextureLayer, AnimPlane and HomeEnd: each maps a ratio 0..1
// of the animation's time to the ratio of the way done, 0 at the start and 1 at the end.
public static class EaseMotionEffect {
	public const int Linear = 0;
	public const int Elastic = 1;		// overshoots, then settles at 1; param[0]: period (0: 0.3)
	public const int Bounce = 2;		// reaches 1 like a dropped ball, dropping back short of it three times
	
	public static float Interpolate(float ratio, int ease, float[] param) {
		if (ratio <= 0) return 0;
		if (ratio >= 1) return 1;
		
		if (ease == Elastic) {
			float period = (param != null && param.Length > 0 && param[0] > 0) ? param[0] : 0.3f;
			return Mathf.Pow(2, -10 * ratio) * Mathf.Sin((ratio - period / 4) * (2 * Mathf.PI) / period) + 1;
		}
		else if (ease == Bounce) {
			if (ratio < 1 / 2.75f)
				return 7.5625f * ratio * ratio;
			if (ratio < 2 / 2.75f) {
				ratio -= 1.5f / 2.75f;
				return 7.5625f * ratio * ratio + 0.75f;
			}
			if (ratio < 2.5f / 2.75f) {
				ratio -= 2.25f / 2.75f;
				return 7.5625f * ratio * ratio + 0.9375f;
			}
			ratio -= 2.625f / 2.75f;
			return 7.5625f * ratio * ratio + 0.984375f;
		}
		return ratio;
	}
	
	// One animated value, a number in x or a point, running from 'from' to 'to' over 'duration'
	// seconds, then holding the final value until Stop (the scripts' wrap modes, ClampForever and
	// Default, both end so). A struct, so that a copied component gets its own.
	[Serializable]
	public struct Tween {
		public Vector2 value;
		private Vector2 from;
		private Vector2 to;
		private Vector2 param;
		private float tick;
		private float duration;
		private int ease;
		private bool running;
		private bool active;
		
		public void Start(Vector2 from, Vector2 to, float duration, int ease, Vector2 param) {
			this.from = from;
			this.to = to;
			this.duration = duration;
			this.ease = ease;
			this.param = param;
			tick = 0;
			value = from;
			running = true;
			active = true;
		}
		
		public void Advance(float deltaTime) {
			if (!running) return;
			tick += deltaTime;
			float ratio = duration > 0 ? tick / duration : 1;
			if (ratio >= 1) {
				ratio = 1;
				running = false;
			}
			value.x = Utils.Lerp(from.x, to.x, Interpolate(ratio, ease, new float[] { param.x }));
			value.y = Utils.Lerp(from.y, to.y, Interpolate(ratio, ease, new float[] { param.y }));
		}
		
		public bool IsRunning() {
			return running;
		}
		
		// Running, or finished and holding its final value.
		public bool IsActive() {
			return active;
		}
		
		public void Stop() {
			running = false;
			active = false;
		}
	}
}
