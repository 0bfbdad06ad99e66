/*
 * Activates the listed objects after each lever has raised its activation event at least once,
 * remembering every lever in its own flag.
 */
using UnityEngine;

public class Trigger_LeverActivate : BaseTrigger {

	public GameObject[] gameObjectsToActivate;
	public Lever[] levers = new Lever[0];

	private bool[] triggered;

	private void Start() {
		triggered = new bool[levers.Length];

		for (int i = 0; i < triggered.Length; i++) {
			triggered[i] = false;
		}

		for (int i = 0; i < levers.Length; i++) {
			// Copies the index so each closure keeps its own lever instead of sharing the loop
			// variable.
			int _index = i;

			levers[i].OnLeverActivate += delegate {
				TrackActivate(_index);	
			};
		}
	}

	private void TrackActivate(int _index) {
		// Flags are never cleared, so past activations keep counting toward the total.
		triggered[_index] = true;

		bool _triggerActivate = true;

		foreach (bool _levers in triggered) {
			_triggerActivate &= _levers;
			if (!_triggerActivate)
				break;
		}

		if (_triggerActivate)
			EnterTrigger();
	}

	public override void OnEnterTrigger() {
		foreach (GameObject _gameObject in gameObjectsToActivate)
			_gameObject.SetActive(true);
	}

	public override void OnExitTrigger() {
	}

}
