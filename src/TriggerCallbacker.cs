/*
 * Forwards Unity's trigger enter and exit messages to assignable delegates, so other code can
 * react to this collider; unset delegates are skipped.
 */
using UnityEngine;

public class TriggerCallbacker : MonoBehaviour {

	public OnTriggerPassthrough onTriggerEnterPassthrough, onTriggerExitPassthrough;

	public delegate void OnTriggerPassthrough(Collider _collider);

	public void OnTriggerEnter(Collider _collider) {
		if (onTriggerEnterPassthrough != null)
			onTriggerEnterPassthrough(_collider);
	}

	public void OnTriggerExit(Collider _collider) {
		if (onTriggerExitPassthrough != null)
			onTriggerExitPassthrough(_collider);
	}

}
