/*
 * Accumulating timer: Tick counts time up and reports each full duration, Decay counts it down to
 * zero, and Stop halts it and zeroes the time.
 */
using UnityEngine;

public class Timer {

	public float time { get; protected set; }
	public float duration { get; protected set; }
	public bool started { get; protected set; }
	public object payload { get; protected set; }

	public Timer(float _duration = 1f, bool _firstTick = false) {
		// With firstTick set, time starts at duration, so the first Tick already returns true.
		this.time = _firstTick ? _duration : 0f;
		this.duration = _duration;
		this.Start();
	}

	public void Stop() {
		this.started = false;
		Reset();
	}

	public void Start() {
		this.started = true;
	}

	public void Start(object _payload) {
		this.payload = _payload;
		Start();
	}

	public virtual bool Tick(float _amount) {
		if (!started)
			return false;
		
		time += _amount;

		if (time >= duration) {
			// Keeps the overshoot: with duration 1 and time 0.9, Tick(0.3) returns true and leaves
			// 0.2.
			time -= duration;
			return true;
		}

		return false;
	}

	public virtual bool Decay(float _amount) {
		if (!started)
			return false;
		
		if (time > 0)
			time -= _amount;

		if (time <= 0) {
			time = 0;
			return true;
		}

		return false;
	}

	public float GetProgression() {
		// Clamped to 0..1, so time above duration still reads as 1.
		return Mathf.Clamp01(time / duration);
	}

	public virtual void Reset() {
		time = 0;
	}

	public virtual void SetDuration(float _duration) {
		this.duration = _duration;
		this.Reset();
	}

	public virtual void Randomize() {
		time = Random.Range(0f, duration);
	}

}
