/// <summary>
/// Timer that fires once after time strictly exceeds its duration, then returns afterTriggerVal
/// until Reset or Decay clears the flag.
/// </summary>
public class TimerOnce : Timer {

	private bool triggered;
	private readonly bool afterTriggerVal;

	public TimerOnce(float _duration = 1f, bool _afterTriggerVal = false) : base(_duration) {
		afterTriggerVal = _afterTriggerVal;
	}

	public override bool Tick(float _amount) {
		if (!started)
			return false;
		
		if (triggered)
			return afterTriggerVal;

		time += _amount;

		if (time > duration) {
			triggered = true;
			return true;
		}

		return false;
	}

	public override bool Decay(float _amount) {
		triggered = false;
		return base.Decay(_amount);
	}

	public override void Reset() {
		base.Reset();
		triggered = false;
	}

}

public class TimerOnceNested : Timer {

	private readonly TimerOnce timerOnce;

	public TimerOnceNested(float _duration = 1f, float _subDuration = 1f, bool _afterTriggerVal = true) : base(_duration, false) {
		timerOnce = new TimerOnce(_subDuration, _afterTriggerVal);
	}

	public override bool Tick(float _amount) {
		// Each full outer period resets the inner timer; with durations 2 and 0.5, a true arrives
		// just past 0.5 s into every 2 s cycle.
		if (base.Tick(_amount))
			timerOnce.Reset();

		return timerOnce.Tick(_amount);
	}

}
