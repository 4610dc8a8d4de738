/*
 * Arranges items evenly around a circle and lets the user spin the ring by dragging inside a
 * screen rectangle. Init stores the geometry and calls SetItemCount, which rebuilds the items and
 * resets scrolling. Each frame, Update reads the left mouse button and turns the change in pointer
 * angle around the center into a scroll offset. On release it either reports a click or, with
 * autoSelect, picks a target item (optionally stepped by a fling from TouchGestureDetector) and
 * eases the ring toward it. UpdateLayout recomputes every item's angle and position and announces
 * layout and selection changes through SendMessage.
 */
using System;
using UnityEngine;


[Serializable]
public class CircularMenuLayout : MonoBehaviour
{
	private Rect bound;

	private Vector2 center;

	private float radius;

	private bool autoSelect;

	private CircularMenuLayoutItem[] items;

	private float itemInterval;

	/// <summary>
	/// Set to -1 by SetItemCount, so nothing is selected until autoSelect or SetCurSel picks an
	/// item.
	/// </summary>
	private int curItem = 0;

	/// <summary>
	/// Rotation of the whole ring in degrees, added to each item's base angle i * itemInterval.
	/// </summary>
	private float scrollDegree = 0;

	/// <summary>
	/// Angle that the auto-scroll block at the end of Update eases scrollDegree toward while
	/// autoScroll is set.
	/// </summary>
	private float targetScrollDegree;

	private bool autoScroll = false;

	private bool pressed = false;

	private float touchBeginScrollDegree;

	private float touchBeginDegree;

	/// <summary>
	/// Becomes true once the pointer has turned the ring by at least 2 degrees; a release without
	/// it counts as a click.
	/// </summary>
	private bool dragBegin = false;

	private TouchGestureDetector gesture;

	public virtual void Awake()
	{
		gesture = GetComponent(typeof(TouchGestureDetector)) as TouchGestureDetector;
	}

	public virtual void Init(Rect bound, int count, Vector2 center, float radius, bool autoSelect)
	{
		this.bound = bound;
		this.center = center;
		this.radius = radius;
		this.autoSelect = autoSelect;
		SetItemCount(count);
	}

	public virtual void SetItemCount(int count)
	{
		// Passing the same count again keeps the current scroll and selection.
		if (items != null && count == items.Length)
		{
			return;
		}
		items = new CircularMenuLayoutItem[count];
		for (int i = 0; i < count; i++)
		{
			items[i] = new CircularMenuLayoutItem();
		}
		curItem = -1;
		pressed = false;
		// With count 0 this is infinity, but UpdateLayout returns early on an empty array.
		itemInterval = 360f / count;
		scrollDegree = 0;
		targetScrollDegree = scrollDegree;
		autoScroll = false;
		UpdateLayout();
	}

	public virtual int GetCurSel()
	{
		return curItem;
	}

	public virtual void SetCurSel(int cur)
	{
		if (curItem != cur)
		{
			curItem = cur;
			// Negative so that item cur lands at angle 0: with 4 items the interval is 90, and cur
			// 1 gives a target of -90, putting item 1 at -90 + 90 = 0.
			targetScrollDegree = -curItem * itemInterval;
			autoScroll = true;
		}
	}

	public virtual bool HasDragBegin()
	{
		return dragBegin;
	}

	public virtual void Update()
	{
		Vector2 pos = Input.mousePosition;
		// Flips y to a top-left origin for the bound test; Point2Degree still receives the
		// unflipped position.
		Vector2 touchPos = new Vector2(pos.x, Screen.height - pos.y);
		if (Input.GetMouseButtonDown(0))
		{
			if (bound.Contains(touchPos))
			{
				pressed = true;
				// Wraps the scroll into (-360, 360) so a new drag starts from a small angle.
				scrollDegree %= 360;
				touchBeginScrollDegree = scrollDegree;
				touchBeginDegree = Point2Degree(pos);
				targetScrollDegree = scrollDegree;
				dragBegin = false;
				autoScroll = false;
				if (gesture != null)
				{
					gesture.ResetGesture(touchPos);
				}
			}
		}
		else if (Input.GetMouseButton(0))
		{
			if (pressed)
			{
				// The ring turns by however much the pointer's angle around the center has changed
				// since the press.
				float degree = (touchBeginScrollDegree + Point2Degree(pos) - touchBeginDegree) % 360;
				if (!dragBegin)
				{
					if (Mathf.Abs(degree - scrollDegree) >= 2)
					{
						dragBegin = true;
						scrollDegree = degree;
						UpdateLayout();
					}
				}
				else if (degree != scrollDegree)
				{
					scrollDegree = degree;
					UpdateLayout();
				}
				if (gesture != null)
				{
					gesture.RecordTouchPath(touchPos);
				}
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (pressed)
			{
				if (dragBegin || targetScrollDegree != scrollDegree)
				{
					if (autoSelect)
					{
						Vector2 intense = default(Vector2);
						if (gesture != null)
						{
							intense = gesture.GetFlyGestureIntense();
						}
						// A fling with a horizontal strength of at least 1000 steps the selection
						// one item, wrapping at the ends: with 5 items, 4 + 1 becomes 0.
						if (Mathf.Abs(intense.x) >= 1000)
						{
							curItem = curItem + ((intense.x <= 0) ? 1 : (-1));
							if (curItem >= items.Length)
							{
								curItem = curItem - items.Length;
							}
							else if (curItem < 0)
							{
								curItem = items.Length + curItem;
							}
							SendMessage("CircularMenuLayout_OnSelChanged", null, SendMessageOptions.DontRequireReceiver);
						}
						targetScrollDegree = -curItem * itemInterval;
						// Moves the target by a full turn so the ring spins the short way: with
						// scroll 170 and target -270, the gap is 440, so the target becomes 90.
						if (Mathf.Abs(targetScrollDegree - scrollDegree) > 180)
						{
							targetScrollDegree = ((0 <= scrollDegree) ? (360f + targetScrollDegree) : (targetScrollDegree - 360));
						}
						autoScroll = true;
					}
				}
				else
				{
					SendMessage("CircularMenuLayout_OnSelClicked", null, SendMessageOptions.DontRequireReceiver);
				}
				pressed = false;
			}
		}
		if (autoScroll && targetScrollDegree != scrollDegree)
		{
			// Each frame covers a deltaTime * 8 fraction of the remaining gap, then snaps and
			// stops once within 0.15 degrees.
			if (Mathf.Abs(targetScrollDegree - scrollDegree) > 0.15f)
			{
				scrollDegree = Mathf.Lerp(scrollDegree, targetScrollDegree, Time.deltaTime * 8);
			}
			else
			{
				scrollDegree = targetScrollDegree;
				autoScroll = false;
			}
			UpdateLayout();
		}
	}

	private void UpdateLayout()
	{
		if (items.Length == 0)
		{
			return;
		}
		for (int i = 0; i < items.Length; i++)
		{
			float degree = scrollDegree + i * itemInterval;
			float rad = degree * Mathf.Deg2Rad;
			Vector2 itemPos = center + new Vector2(radius * Mathf.Cos(rad), radius * Mathf.Sin(rad));
			CircularMenuLayoutItem item = items[i];
			item.SetDegree(degree);
			item.SetPos(itemPos);
		}
		// Re-picks the selection on every layout change, so the selection follows the ring live
		// while dragging.
		if (autoSelect)
		{
			int previous = curItem;
			curItem = FindCurSel();
			if (previous != curItem)
			{
				SendMessage("CircularMenuLayout_OnSelChanged", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		SendMessage("CircularMenuLayout_OnLayoutUpdate", items, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns the item whose angle, folded into about -180..180, is nearest 0; an item at 350
	/// folds to -10, a distance of 10.
	/// </summary>
	private int FindCurSel()
	{
		int best = -1;
		float curDeg = 0;
		float minDelta = float.PositiveInfinity;
		for (int i = 0; i < items.Length; i++)
		{
			float delta = items[i].GetDegree() % 360;
			if (delta > 180)
			{
				delta = delta - 360;
			}
			else if (delta < -180)
			{
				delta = 360f + delta;
			}
			delta = Mathf.Abs(delta - curDeg);
			if (delta < minDelta)
			{
				minDelta = delta;
				best = i;
			}
		}
		return best;
	}

	/// <summary>
	/// Unsigned angle between the pointer offset and up (0..180), negated left of the center,
	/// giving a signed angle from up.
	/// </summary>
	private float Point2Degree(Vector2 pos)
	{
		float angle = Mathf.Abs(Vector2.Angle(pos - center, Vector2.up));
		if (pos.x < center.x)
		{
			angle = -angle;
		}
		return angle;
	}
}

/// <summary>
/// Holds the angle and position that UpdateLayout writes for one ring slot; the array is passed to
/// receivers of the layout message.
/// </summary>
[Serializable]
public class CircularMenuLayoutItem
{
	private Vector2 pos = new Vector2();

	private float degree = 0;

	public virtual void SetDegree(float degree)
	{
		this.degree = degree;
	}

	public virtual float GetDegree()
	{
		return degree;
	}

	public virtual void SetPos(Vector2 pos)
	{
		this.pos = pos;
	}

	public virtual Vector2 GetPos()
	{
		return pos;
	}
}
