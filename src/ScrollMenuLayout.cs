/*
 * Lays out a row or column of evenly spaced items that the user drags to scroll, scaling each item
 * by its distance from the centre of bound. Init must run before Update, because Update reads
 * items. Results go to other components through SendMessage: OnLayoutUpdate with the item array
 * after each layout, OnSelChanged when auto-selection picks a new nearest item, and OnSelClicked
 * on a tap without a drag. Item i sits centred when scrollPos is -i * itemInterval.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds one item's centre position and scale, both written by ScrollMenuLayout.UpdateLayout.
/// </summary>
[Serializable]
public class ScrollMenuLayoutItem {
	private Vector2 pos = new Vector2();
	private float scale = 1;
	
	public virtual void SetPos(Vector2 pos) {
		this.pos = pos;
	}
	
	public virtual Vector2 GetPos() {
		return pos;
	}
	
	public virtual void SetScale(float scale) {
		this.scale = scale;
	}
	
	public virtual float GetScale() {
		return scale;
	}
}

[Serializable]
public class ScrollMenuLayout : MonoBehaviour {
	private Rect bound;
	private bool horizontal;
	private float itemInterval;
	private float unHighlightZoomFactor;
	private bool autoSelect;
	private bool autoScroll;
	private ScrollMenuLayoutItem[] items = null;
	private int curItem = -1;
	
	private float scrollPos;
	private float targetScrollPos;
	private bool pressed;
	private float touchBeginScrollPos;
	private Vector2 touchBeginPos;
	private bool dragBegin;
	
	private TouchGestureDetector gesture = null;

	public virtual void Awake() {
		gesture = GetComponent(typeof(TouchGestureDetector)) as TouchGestureDetector;
	}
	
	public virtual void Init(Rect bound, bool horizontal, int count, float itemInterval, float unHighlightZoomFactor, bool autoSelect) {
		this.bound = bound;
		this.horizontal = horizontal;
		this.itemInterval = itemInterval;
		this.unHighlightZoomFactor = unHighlightZoomFactor;
		this.autoSelect = autoSelect;
		
		SetItemCount(count);
	}
	
	public virtual void SetItemCount(int count) {
		// Asking for the current count keeps items, selection and scroll; any other count resets
		// all of them.
		if (items != null && count == items.Length) return;
		
		items = new ScrollMenuLayoutItem[count];
		for (int i = 0; i < count; ++i) items[i] = new ScrollMenuLayoutItem();
		curItem = -1;
		pressed = false;
		scrollPos = 0;
		targetScrollPos = scrollPos;
		autoScroll = false;
		
		UpdateLayout();
	}
	
	public virtual int GetCurSel() {
		return curItem;
	}
	
	public virtual void SetCurSel(int cur, bool anim) {
		if (curItem != cur) {
			curItem = cur;
			if (anim) {
				// Example: with an interval of 100, selecting item 3 aims scrollPos at -300.
				targetScrollPos = (0 - curItem) * itemInterval;
				autoScroll = true;
			}
			else {
				scrollPos = (0 - curItem) * itemInterval;
				targetScrollPos = scrollPos;
				autoScroll = false;
				UpdateLayout();
			}
		}
	}
	
	public virtual void Update() {
		Vector2 pt = Input.mousePosition;
		pt.y = Screen.height - pt.y;
		
		if (Input.GetMouseButtonDown(0)) {
			if (bound.Contains(pt)) {
				pressed = true;
				touchBeginScrollPos = scrollPos;
				touchBeginPos = pt;
				
				// Resetting the target to the selected item's resting position lets the release
				// step tell a tap (still at rest) from a move.
				targetScrollPos = (0 - curItem) * itemInterval;
				dragBegin = false;
				
				autoScroll = false;
				if (gesture != null) gesture.ResetGesture(touchBeginPos);
			}
		}
		else if (Input.GetMouseButton(0)) {
			if (pressed) {
				// delta is the scroll position the finger alone would give, measured from where
				// the press began.
				float delta = touchBeginScrollPos + (horizontal ? pt.x - touchBeginPos.x : pt.y - touchBeginPos.y);
				if (!dragBegin) {
					// A drag starts only after moving 10 px scaled by screen width / 480 in
					// integer maths; a 960 px wide screen needs 20 px.
					if (Mathf.Abs(delta - scrollPos) >= (10 * Screen.width / 480)) {
						dragBegin = true;
						// Past either end the motion is halved for a rubber-band feel. Example
						// with interval 100 and 5 items (limit -400): delta 40 gives 20, and delta
						// -460 gives -200 - 230 = -430.
						if (delta > 0) scrollPos = delta * 0.5f;
						else if (delta < -itemInterval * (items.Length - 1)) scrollPos = - itemInterval * (items.Length - 1) * 0.5f + delta * 0.5f;
						else scrollPos = delta;
						UpdateLayout();
					}
				}
				else if (delta != scrollPos) {
					if (delta > 0) scrollPos = delta * 0.5f;
					else if (delta < -itemInterval * (items.Length - 1)) scrollPos = - itemInterval * (items.Length - 1) * 0.5f + delta * 0.5f;
					else scrollPos = delta;
					UpdateLayout();
				}
				if (gesture != null) gesture.RecordTouchPath(pt);
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			if (pressed) {
				if (dragBegin || targetScrollPos != scrollPos) {
					if (autoSelect) {
						Vector2 intense = new Vector2();
						if (gesture != null) intense = gesture.GetFlyGestureIntense();
						if (!horizontal) intense.x = intense.y;
						// A fling of intensity 1000 or more moves the selection one item against
						// the fling direction, clamped to the ends; weaker releases snap back to
						// the item currently nearest the centre.
						if (Mathf.Abs(intense.x) >= 1000) curItem = Mathf.Clamp(curItem + (intense.x > 0 ? -1 : 1), 0, items.Length - 1);
						
						targetScrollPos = (0 - curItem) * itemInterval;
						autoScroll = true;
					}
				}
				else {
					// No drag and still at rest counts as a tap, and the release point is passed
					// to the receiver.
					gameObject.SendMessage("ScrollMenuLayout_OnSelClicked", pt, SendMessageOptions.DontRequireReceiver);
				}
			}
			pressed = false;
		}
		
		if (autoScroll && targetScrollPos != scrollPos) {
			if (Mathf.Abs(targetScrollPos - scrollPos) > 1) {
				// Lerping by deltaTime * 8 each frame eases toward the target; within 1 px it
				// snaps there and stops.
				scrollPos = Mathf.Lerp(scrollPos, targetScrollPos, Time.deltaTime * 8);
			}
			else {
				scrollPos = targetScrollPos;
				autoScroll = false;
			}
			UpdateLayout();
		}
	}
	
	private void UpdateLayout() {
		if (items.Length == 0) return;
		
		Vector2 itemCenter = horizontal ? new Vector2(bound.x + bound.width * 0.5f + scrollPos, bound.y + bound.height * 0.5f) : new Vector2(bound.x + bound.width * 0.5f, bound.y + bound.height * 0.5f + scrollPos);
		float screenCenter = horizontal ? bound.x + bound.width * 0.5f : bound.y + bound.height * 0.5f;
		if (horizontal) {
			for (int i = 0; i < items.Length; ++i) {
				ScrollMenuLayoutItem item = items[i];
				item.SetPos(itemCenter + new Vector2(itemInterval * i, 0));
				float dist = Mathf.Abs(item.GetPos().x - screenCenter);
				// Scale is 1 at the centre and reaches unHighlightZoomFactor one interval away;
				// Mathf.Lerp clamps beyond that. Example: factor 0.6 at half an interval gives
				// 0.8.
				item.SetScale(Mathf.Lerp(1, unHighlightZoomFactor, dist / itemInterval));
			}
		}
		else {
			for (int i = 0; i < items.Length; ++i) {
				ScrollMenuLayoutItem item = items[i];
				item.SetPos(itemCenter + new Vector2(0, itemInterval * i));
				float dist = Mathf.Abs(item.GetPos().y - screenCenter);
				item.SetScale(Mathf.Lerp(1, unHighlightZoomFactor, dist / itemInterval));
			}
		}
		
		if (autoSelect) {
			int oldCurIteam = curItem;
			// With autoSelect the selection follows the item nearest the centre even in the middle
			// of a drag.
			curItem = FindCurSel();
			if (oldCurIteam != curItem) gameObject.SendMessage("ScrollMenuLayout_OnSelChanged", null, SendMessageOptions.DontRequireReceiver);
		}
		
		gameObject.SendMessage("ScrollMenuLayout_OnLayoutUpdate", items, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Returns -1 only when there are no items; on a tie the lower index wins.
	/// </summary>
	private int FindCurSel() {
		int cur = -1;
		
		float screenCenter = horizontal ? bound.x + bound.width * 0.5f : bound.y + bound.height * 0.5f;
		float minDist = Mathf.Infinity;
		for (int i = 0; i < items.Length; ++i) {
			ScrollMenuLayoutItem item = items[i];
			float dist = horizontal ? Mathf.Abs(item.GetPos().x - screenCenter) : Mathf.Abs(item.GetPos().y - screenCenter);
			if (dist < minDist) {
				minDist = dist;
				cur = i;
			}
		}
		
		return cur;
	}
}
