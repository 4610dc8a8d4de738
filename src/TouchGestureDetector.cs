/*
 * Detects a quick fling from a touch drag. ResetGesture is called at touch start. RecordTouchPath
 * then waits until the drag moves the threshold away, locks its dominant axis and sign, and
 * afterwards stores per-call deltas, keeping the last eight. GetFlyGestureIntense averages those
 * deltas along the locked axis into a signed speed vector. It returns zero if no axis was locked
 * or the last two deltas fell off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
[Serializable]
public class TouchGestureDetector : MonoBehaviour {
	private List<Vector2> touchGesturePath;
	private int touchGestureMaxItem = 8;
	private Vector2 touchBeginPos;
	private float touchMoveThreshold = 15;
	private Vector2 touchMoveBeginDir;
	private Vector2 touchMoveCurPos;

	public virtual void Awake() {
		touchGesturePath = new List<Vector2>();
	}

	public virtual void ResetGesture(Vector2 touchBeginPos) {
		touchGesturePath.Clear();
		touchMoveBeginDir = Vector2.zero;
		this.touchBeginPos = touchBeginPos;
		touchMoveCurPos = touchBeginPos;
	}

	public virtual void RecordTouchPath(Vector2 curPos) {
		if (touchGesturePath.Count == 0) {
			var dir = curPos - touchBeginPos;

			// Pergerakan kecil tidak dianggap sebagai gesture
			if (dir.magnitude >= touchMoveThreshold) {
				// Hanya bisa bergerak bolak-balik antara dua dari empat arah (atas, bawah, kiri, kanan)
				touchMoveBeginDir = (Mathf.Abs(dir.x) < Mathf.Abs(dir.y)) ?
						new Vector2(0, (dir.y <= 0) ? -1 : 1) : new Vector2((dir.x <= 0) ? -1 : 1, 0);
				
				// touchGesturePath[0] merupakan gerakan awal
				touchGesturePath.Add(dir);
				// Later deltas are measured from here, so entry 0 holds the whole opening drag
				// rather than one step.
				touchMoveCurPos = curPos;
			}
		} else {
			touchGesturePath.Add(curPos - touchMoveCurPos);
			if (touchGesturePath.Count > touchGestureMaxItem)
				touchGesturePath.RemoveAt(0);
			touchMoveCurPos = curPos;
		}
	}

	public virtual Vector2 GetFlyGestureIntense() {
		if (touchMoveBeginDir.magnitude == 0) {
			return Vector2.zero;
		} else {
			var averageSpeed = 0.0f;
			var flyGestureSuccess = true;
			var n = touchGesturePath.Count;
			
			if (n > 0) {
				var total = 0.0f;
				// Absolute values mean back-and-forth strokes along the axis all add to the
				// average.
				for (var i = 0; i < n; i++)
					total += (touchMoveBeginDir.x == 0) ? Mathf.Abs(touchGesturePath[i].y) :
							Mathf.Abs(touchGesturePath[i].x);

				averageSpeed = total / n;
			
				if (n >= 2) {
					var k = (touchMoveBeginDir.x == 0) ? touchGesturePath[n - 1].y :
							touchGesturePath[n - 1].x;

					var j = (touchMoveBeginDir.x == 0) ? touchGesturePath[n - 2].y :
							touchGesturePath[n - 2].x;

					// For example, deltas 20, 20, 5 and 5 average 12.5, and both 5s are under 7.5,
					// so the drag counts as stopped and zero is returned.
					if (Mathf.Abs(k) < Mathf.Abs(averageSpeed * 0.6f) &&
							Mathf.Abs(j) < Mathf.Abs(averageSpeed * 0.6f))
						flyGestureSuccess = false;
				}
			}

			return (flyGestureSuccess) ? touchMoveBeginDir *
					averageSpeed / Time.deltaTime : Vector2.zero;
		}
	}
}
