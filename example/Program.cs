// The start: does Unity's part for the game's scripts (builds the scenes, runs the frames, plays the
// devices and physics) and plays one short game. Every result it prints comes from the scripts.
using System;
using System.Linq;
using FMODUnity;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program {
    static int oneShotsShown, instancesShown, beats;

    static int Main () {
        Scenes.Register();
        Engine.Load(0);
        Scenes.Run(0.1f);
        Scenes.Touch();
        GameLogic _firstLogic = Singleton<GameLogic>.instance;
        _firstLogic.OnHeartbeat += () => beats++;
        Step("Scene 0: both players stand in the camera anchor, the menu shows");

        Scenes.Grab(0, true);
        Scenes.Grab(1, true);
        RunUntil(() => Singleton<GameLogic>.instance.stage == GameLogic.Stage.MENU2);
        Step("Both players hold each other: the menu faded out, the help canvas shows");

        RunUntil(() => Singleton<GameLogic>.instance.stage == GameLogic.Stage.GAME);
        Step("All were gripping at the beat: the game starts");

        RunUntil(() => beats == 3);
        GameObject _impact = GameObject.Find("VFX_Impact_Players(Clone)");
        Step("A beat while holding each other, impact at " + _impact.transform.position);

        Scenes.Grab(0, false);
        Scenes.Run(0.1f);
        Scenes.Reach(0, Scenes.lever.gameObject);
        Scenes.Grab(0, true);
        HingeJoint _joint = Scenes.lever.GetComponent<HingeJoint>();
        for (float _angle = _joint.limits.min; _angle <= _joint.limits.max; _angle += 1.5f) {
            _joint.angle = _angle;
            Engine.Frame(1 / 60f);
        }
        Step("Player 0 let go and pulled the lever to its upper limit");

        RunUntil(() => beats == 4);
        Step("A beat with player 0 on the lever: both respawned");
        ReInput.players.GetPlayer(1).SetAxis("Horizontal", 1);
        Scenes.Run(2);
        Step("Player 1 pushes the stick for 2 s, still frozen");
        Scenes.Run(2);
        ReInput.players.GetPlayer(1).SetAxis("Horizontal", 0);
        Step("2 s later the freeze is over and player 1 walked");

        Scenes.Grab(0, false);
        Scenes.Grab(1, false);
        for (float _angle = _joint.limits.max; _angle >= _joint.limits.min; _angle -= 3) {
            _joint.angle = _angle;
            Engine.Frame(1 / 60f);
        }
        Step("The lever went back to rest");

        Player _player = ReInput.players.GetPlayer(0);
        foreach (bool _down in new[] { true, false, true }) {
            _player.SetButton("RestartScene", _down);
            Engine.Frame(1 / 60f);
        }
        _player.SetButton("RestartScene", false);
        Step("Player 0 double-pressed RestartScene: scene 1 was loaded");
        Engine.Frame(1 / 60f);
        Engine.Frame(1 / 60f);
        Step("Scene 1 went back to scene 0 with a " + (Singleton<GameLogic>.instance != _firstLogic ? "new" : "the old") + " GameLogic");
        return 0;
    }

    /// <summary>
    /// Runs frames until the condition holds, for at most a minute of game time.
    /// </summary>
    static void RunUntil (Func<bool> _condition) {
        for (int i = 0; !_condition(); i++) {
            if (i > 3600)
                throw new TimeoutException("the game did not get there in a minute");
            Engine.Frame(1 / 60f);
        }
    }

    static void Step (string _title) {
        Console.WriteLine("== " + _title);
        if (SceneManager.GetActiveScene().buildIndex != 0) {
            Console.WriteLine("   scene 1, its LoadSceneOne starts next frame");
            return;
        }
        GameLogic _logic = Singleton<GameLogic>.instance;
        Console.WriteLine(FormattableString.Invariant($"   scene 0, stage {_logic.stage}, beat at {_logic.timer.time:F1} of {_logic.timer.duration} s"));
        Console.WriteLine("   players at " + Scenes.players[0].transform.position + " and " + Scenes.players[1].transform.position + "; cage triggers: " + string.Join(", ", Scenes.cage.GetComponent<Animator>().triggers));
        foreach (var _shot in RuntimeManager.oneShots.Skip(oneShotsShown))
            Console.WriteLine("   sound: one-shot " + _shot.Key + " at " + _shot.Value);
        foreach (var _instance in RuntimeManager.instances.Skip(instancesShown))
            Console.WriteLine("   sound: " + _instance.path + (_instance.playing ? " playing" : " stopped") + (_instance.released ? ", released" : "") + " " + string.Join(" ", _instance.parameters.Select(x => x.Key + "=" + x.Value.ToString("F2"))));
        oneShotsShown = RuntimeManager.oneShots.Count;
        instancesShown = RuntimeManager.instances.Count;
    }
}
