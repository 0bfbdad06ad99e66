/*
 * Enables the listed animators when a lever fires while every lever currently reports activated,
 * reading live state rather than remembering past activations.
 */
using UnityEngine;

public class Trigger_LeverAnimation : BaseTrigger {

	public Animator[] animatorEnable;
	public Lever[] levers = new Lever[0];

	private void Start() {

		for (int i = 0; i < levers.Length; i++) {
			int _index = i;

			levers[i].OnLeverActivate += delegate {
				TrackActivate(_index);	
			};
		}
	}

	private void TrackActivate(int _index) {

		bool _triggerActivate = true;

		foreach (Lever lever in levers) {
			_triggerActivate &= lever.activated;
			if (!_triggerActivate)
				break;
		}

		// Runs again on each later activation while all stay on; without once the animators are
		// re-enabled each time.
		if (_triggerActivate)
			EnterTrigger();
	}

	public override void OnEnterTrigger() {
		foreach(Animator _animator in animatorEnable)
			_animator.enabled = true;
	}

	public override void OnExitTrigger() {
	}

}
