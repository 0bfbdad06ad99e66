/*
 * Enables the listed animators when a rail fires while every rail currently reports isActivated,
 * reading live state rather than remembering past activations.
 */
using UnityEngine;

public class Trigger_RailAnimation : BaseTrigger {

	public Animator[] animatorEnable;
	public Rail[] rails = new Rail[0];

	private void Start() {

		for (int i = 0; i < rails.Length; i++) {
			int _index = i;

			rails[i].OnActivate += delegate {
				TrackActivate(_index);	
			};
		}
	}

	private void TrackActivate(int _index) {

		bool _triggerActivate = true;

		foreach (Rail rail in rails) {
			_triggerActivate &= rail.isActivated;
			if (!_triggerActivate)
				break;
		}

		// Runs again on each later activation while all stay on; without once the animators are
		// re-enabled each time.
		if (_triggerActivate)
			EnterTrigger();
	}

	public override void OnEnterTrigger() {
		foreach (Animator _animator in animatorEnable)
			_animator.enabled = true;
	}

	public override void OnExitTrigger() {
	}

}
