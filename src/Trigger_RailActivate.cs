/*
 * Activates the listed objects after each rail has raised its activation event at least once,
 * remembering every rail in its own flag.
 */
using UnityEngine;

public class Trigger_RailActivate : BaseTrigger {

	public GameObject[] gameObjectsToActivate;
	public Rail[] rails = new Rail[0];

	private bool[] triggered;

	private void Start() {
		triggered = new bool[rails.Length];

		for (int i = 0; i < triggered.Length; i++) {
			triggered[i] = false;
		}

		for (int i = 0; i < rails.Length; i++) {
			// Copies the index so each closure keeps its own rail instead of sharing the loop
			// variable.
			int _index = i;

			rails[i].OnActivate += delegate {
				TrackActivate(_index);	
			};
		}
	}

	private void TrackActivate(int _index) {
		// Flags are never cleared, so past activations keep counting toward the total.
		triggered[_index] = true;

		bool _triggerActivate = true;

		foreach (bool _rail in triggered) {
			_triggerActivate &= _rail;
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
