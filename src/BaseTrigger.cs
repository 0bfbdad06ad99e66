/*
 * Gives subclasses gated trigger hooks: with once set only the first entry fires, and exits reach
 * the subclass only after some entry has fired.
 */
using UnityEngine;

public abstract class BaseTrigger : MonoBehaviour {

	public bool once, revertOnExit;

	private bool enteredOnce;

	protected void EnterTrigger() {
		if (once && enteredOnce)
			return;
		
		enteredOnce = true;
		OnEnterTrigger();
	}

	protected void ExitTrigger() {
		if (!enteredOnce)
			return;

		OnExitTrigger();
	}

	public abstract void OnEnterTrigger();
	public abstract void OnExitTrigger();


}
