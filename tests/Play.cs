using FMODUnity;
using Rewired;
using UnityEngine;
using Xunit;

// The game keeps static state (singletons, the scene, input), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a test from scene 0 as the example builds it, with no input held and no sound asked.
/// </summary>
static class Play {
    public static void Load () {
        Singleton.DestroyAll();
        ReInput.players = new ReInput.PlayerHelper();
        RuntimeManager.oneShots.Clear();
        RuntimeManager.instances.Clear();
        Scenes.Register();
        Engine.Load(0);
    }

    public static GameLogic Level () {
        Load();
        Frame();
        return Singleton<GameLogic>.instance;
    }

    public static void Frame () {
        Engine.Frame(1 / 60f);
    }

    /// <summary>
    /// Runs frames until the heart timer has passed _time in the current beat, for at most a minute.
    /// </summary>
    public static void RunTo (float _time) {
        for (int i = 0; i < 3600 && Singleton<GameLogic>.instance.timer.time < _time; i++)
            Frame();
    }

    /// <summary>
    /// Runs frames until the next heartbeat has happened, for at most a minute.
    /// </summary>
    public static void Beat () {
        float _last = -1;
        for (int i = 0; i < 3600 && Singleton<GameLogic>.instance.timer.time >= _last; i++) {
            _last = Singleton<GameLogic>.instance.timer.time;
            Frame();
        }
    }

    public static GameObject Crate (Vector3 _position) {
        GameObject _crate = new GameObject("Crate");
        _crate.transform.position = _position;
        _crate.AddComponent<Grippable>();
        _crate.AddComponent<Collider>();
        return _crate;
    }
}
