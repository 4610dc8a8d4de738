/*
 * Runs one-shot timers on a component. AddTimer queues an id and an interval, and Update adds
 * frame time to each live entry. Once the interval is reached, Update sends OnTimer with the id
 * through SendMessage, and LateUpdate later removes the fired entries. Pause and Resume toggle the
 * component, which halts Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
[Serializable]
public class TimerInfo: System.Object {
	 [NonSerialized]
	public TimerId id;
	[NonSerialized]
	public float interval;
	[NonSerialized]
	public float elapse;

	public TimerInfo() {
		// A negative elapse means the entry is inactive: Update skips it and LateUpdate removes
		// it.
		this.elapse = -1;
	}
}

[Serializable]
public class Timer : MonoBehaviour {
	private List<TimerInfo> timers = new List<TimerInfo>();

	public virtual void Awake () {
		timers = new List<TimerInfo>();
	}

	public virtual void AddTimer(TimerId id, float interval) {
		var timer = new TimerInfo();
		timer.id = id;
		timer.interval = interval;
		timer.elapse = 0;
		timers.Add(timer);
	}

	public virtual void RemoveTimer(TimerId id) {
		for (var i = 0; i < timers.Count; i++) {
			TimerInfo timer = timers[i];
			if (timer.id == id) {
				timers.RemoveAt(i);
				break;
			}
		}
	}

	public virtual void Pause() {
		this.enabled = false;
	}

	public virtual void Resume() {
		this.enabled = true;
	}

	public virtual void Reset() {
		timers.Clear();
	}

	public virtual void Update () {
		var deltaTime = Time.deltaTime;
		for (var i = 0; i < timers.Count; i++) {
			TimerInfo timer = timers[i];
			if (timer.elapse >= 0) {
				timer.elapse += deltaTime;
			
				if (timer.elapse >= timer.interval) {
					// Fired entries are only marked here, so the removal in LateUpdate does not
					// shift indexes mid-loop.
					timer.elapse = -1;
					SendMessage("OnTimer", timer.id);
				}
			}
		}
	}

	public virtual void LateUpdate() {
		for (var i = timers.Count - 1; i >= 0; i--) {
			TimerInfo timer = timers[i];
			if (timer.elapse < 0)
				timers.RemoveAt(i);
		}
	}
}
