/*
 * Scene component that drives the plain-object singletons: it calls Update on those registered
 * with needsUpdate each frame and relays Start, OnGUI, gizmo and quit callbacks to event
 * subscribers. In the scene at build index 0 it forces GameLogic and MusicManager to exist on
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingletonManager : MonoBehaviour {
	public delegate void MonoBehaviourEventHandler();
	public event MonoBehaviourEventHandler
		MonoBehaviourOnGUI,
		MonoBehaviourOnDrawGizmosSelected,
		MonoBehaviourOnApplicationQuit,
		MonoBehaviourOnStart;

	private bool isDestroyed;

	private List<Singleton> toUpdate = new List<Singleton>();

	private void Awake() {
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0) {
			Singleton<GameLogic>.instance.NOP();
			Singleton<MusicManager>.instance.NOP();
		}
	}

	void Start() {
		if (MonoBehaviourOnStart != null)
			MonoBehaviourOnStart();
	}

	private void OnDestroy() {
		isDestroyed = true;
	}

	private void Update() {
		// Iterates a copy so a singleton can register or unregister during its own Update.
		Singleton[] _toUpdate = toUpdate.ToArray();
		foreach (Singleton _singleton in _toUpdate) {
			// Stops mid-frame if an earlier Update destroyed this component.
			if (isDestroyed)
				break;
			
			_singleton.Update();
		}
	}

	private void LateUpdate() {
		// A double press of the RestartScene action by player 0 reloads the scene at build index
		// 1.
		if (Rewired.ReInput.players.GetPlayer(0).GetButtonDoublePressDown("RestartScene")) {
			RestartGame();
		}
	}

	public static void RestartGame() {
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}

	private void OnApplicationQuit() {
		if (MonoBehaviourOnApplicationQuit != null)
			MonoBehaviourOnApplicationQuit();
	}

	public void UnregisterSingleton(Singleton _singleton) {
		toUpdate.Remove(_singleton);
	}

	public void RegisterSingleton(Singleton _singleton, bool _needsUpdate) {
		if (_needsUpdate)
			toUpdate.Add(_singleton);
	}

	public void OnGUI() {
		if (MonoBehaviourOnGUI != null)
			MonoBehaviourOnGUI();
	}

	public void OnDrawGizmosSelected() {
		if (MonoBehaviourOnDrawGizmosSelected != null)
			MonoBehaviourOnDrawGizmosSelected();
	}
}
