#pragma warning disable 168
#pragma warning disable 219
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

	private int curItem = 0;

	private float scrollDegree = 0;

	private float targetScrollDegree;

	private bool autoScroll = false;

	private bool pressed = false;

	private float touchBeginScrollDegree;

	private float touchBeginDegree;

	private bool dragBegin = false;

	private TouchGestureDetector gesture;

	public CircularMenuLayout()
	{
	}

	public virtual void Awake()
	{
		gesture = (TouchGestureDetector)GetComponent(typeof(TouchGestureDetector));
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
		if (!((object)items == (object)null) && count == items.Length)
		{
			return;
		}
		items = new CircularMenuLayoutItem[count];
		for (int i = 0; i < count; i = checked(i + 1))
		{
			items[i] = new CircularMenuLayoutItem();
		}
		curItem = -1;
		pressed = false;
		itemInterval = 360f / (float)count;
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
			targetScrollDegree = (float)checked(0 - curItem) * itemInterval;
			autoScroll = true;
		}
	}

	public virtual bool HasDragBegin()
	{
		return dragBegin;
	}

	public virtual void Update()
	{
		Vector2 pos;
		pos = (Vector2)Input.mousePosition;
		Vector2 touchPos;
		touchPos = new Vector2(pos.x, (float)Screen.height - pos.y);
		if (Input.GetMouseButtonDown(0))
		{
			if (bound.Contains(touchPos))
			{
				pressed = true;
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
				float degree;
				degree = (touchBeginScrollDegree + Point2Degree(pos) - touchBeginDegree) % 360;
				if (!dragBegin)
				{
					if (!(Mathf.Abs(degree - scrollDegree) < 2))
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
						Vector2 intense;
						intense = default(Vector2);
						if (gesture != null)
						{
							intense = gesture.GetFlyGestureIntense();
						}
						if (!(Mathf.Abs(intense.x) < 1000))
						{
							curItem = checked(curItem + ((!(intense.x <= 0)) ? (-1) : 1));
							if (curItem >= items.Length)
							{
								curItem = checked(curItem - items.Length);
							}
							else if (curItem < 0)
							{
								curItem = checked(items.Length + curItem);
							}
							SendMessage("CircularMenuLayout_OnSelChanged", null, SendMessageOptions.DontRequireReceiver);
						}
						targetScrollDegree = (float)checked(0 - curItem) * itemInterval;
						if (!(Mathf.Abs(targetScrollDegree - scrollDegree) <= 180))
						{
							targetScrollDegree = ((!(0 <= scrollDegree)) ? (targetScrollDegree - 360) : (360f + targetScrollDegree));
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
			if (!(Mathf.Abs(targetScrollDegree - scrollDegree) <= 0.15f))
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
		for (int i = 0; i < items.Length; i = checked(i + 1))
		{
			float degree;
			degree = scrollDegree + (float)i * itemInterval;
			float rad;
			rad = degree * 0.017453292f;
			Vector2 _pos;
			_pos = center + new Vector2(radius * Mathf.Cos(rad), radius * Mathf.Sin(rad));
			CircularMenuLayoutItem item;
			item = items[i];
			item.SetDegree(degree);
			item.SetPos(_pos);
		}
		if (autoSelect)
		{
			int previous;
			previous = curItem;
			curItem = FindCurSel();
			if (previous != curItem)
			{
				SendMessage("CircularMenuLayout_OnSelChanged", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		SendMessage("CircularMenuLayout_OnLayoutUpdate", items, SendMessageOptions.DontRequireReceiver);
	}

	private int FindCurSel()
	{
		int best;
		best = -1;
		float curDeg;
		curDeg = 0;
		float _degree;
		_degree = default(float);
		float minDelta;
		minDelta = float.PositiveInfinity;
		for (int i = 0; i < items.Length; i = checked(i + 1))
		{
			CircularMenuLayoutItem item;
			item = items[i];
			_degree = item.GetDegree() % 360;
			if (!(_degree <= 180))
			{
				_degree = _degree - 360;
			}
			else if (!(_degree >= -180))
			{
				_degree = 360f + _degree;
			}
			_degree = Mathf.Abs(_degree - curDeg);
			if (!(_degree >= minDelta))
			{
				minDelta = _degree;
				best = i;
			}
		}
		return best;
	}

	private float Point2Degree(Vector2 pos)
	{
		float angle;
		angle = Mathf.Abs(Vector2.Angle(pos - center, Vector2.up));
		if (!(pos.x >= center.x))
		{
			angle = -angle;
		}
		return angle;
	}
}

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
