/*
 * Provides lazily created plain-object singletons, one per type, kept in a shared static list and
 * registered with a SingletonManager found in the scene for per-frame updates. Reading instance
 * builds the object, runs Setup and registers it. DestroyAll first calls OnDestroy on every
 * singleton, then unregisters each one and clears its instance.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Singleton {

	public static bool pendingDestroyAll = false;

	protected static List<Singleton> all = new List<Singleton>();

	private const string dontDestroyObj = "_Singleton_DontDestroy";

	public Singleton() {
		// Constructing a second object of the same type replaces the older list entry and logs a
		// warning.
		var _oldInstance = all.Find(x => x.GetType() == GetType());
		if (_oldInstance != null) {
			Debug.LogWarning("Singleton twice??");
			all.Remove(_oldInstance);
		}

		all.Add(this);
	}

	public void RegisterSingleton() {
		Setup(out  bool _needsUpdate);
		GetManager().RegisterSingleton(this, _needsUpdate);
	}

	protected abstract void Setup(out bool _needsUpdate);

	protected virtual void OnDestroy() {
	}

	public static void DestroyAll() {
		for (int i = 0; i < 1; i++) {
			Singleton[] _all = all.ToArray();
			foreach (Singleton _singleton in _all) {
				_singleton.OnDestroy();
			}
			// Passing false stops OnDestroy from running a second time, since the loop above
			// already called it for each one.
			foreach (Singleton _singleton in _all) {
				_singleton.Destroy(false);
			}
		}

		for (int i = 0; i < all.Count; i++) {
			Debug.Log(all[i]);
		}
	}

	public virtual void Update() {
	}

	public virtual void Destroy(bool _onDestroy = true) {
	}

	public void NOP() {
	}

	public static SingletonManager GetManager() {
		var _manager = Object.FindObjectOfType<SingletonManager>();

		return _manager;
	}

}

public abstract class Singleton<T> : Singleton where T : Singleton, new() {

	protected static T __instance;

	public static T instance {
		get {
			if (__instance == null) {
				__instance = new T();
				__instance.RegisterSingleton();
			}

			return __instance;
		}
	}

	public static bool IsCreated() {
		return __instance != null;
	}

	public sealed override void Destroy(bool _onDestroy = true) {
		base.Destroy(_onDestroy);

		// Removes it from the manager's update list; the list entry and static instance are
		// cleared after, so the next instance read creates a new object.
		GetManager().UnregisterSingleton(this);
		all.Remove(this);

		if (_onDestroy) {
			OnDestroy();
		}

		__instance = null;
	}

}
