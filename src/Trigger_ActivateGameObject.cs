/*
 * Any collider entering activates one list of objects and deactivates the other; exits do nothing,
 * and with once set, later entries are ignored.
 */
using UnityEngine;

public class Trigger_ActivateGameObject : BaseTrigger {

	public GameObject[] toActivate = new GameObject[0], toDeactivate = new GameObject[0];

	public override void OnEnterTrigger() {
		foreach (GameObject _object in toActivate)
			_object.SetActive(true);
		foreach (GameObject _object in toDeactivate)
			_object.SetActive(false);
	}

	public override void OnExitTrigger() {
	}

	private void OnTriggerEnter(Collider _other) {
		EnterTrigger();
	}

	private void OnTriggerExit(Collider _other) {
		ExitTrigger();
	}

}
