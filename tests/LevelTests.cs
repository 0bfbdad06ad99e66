/*
 * Tests the level's moving parts (lever, cage, rail, wall, the lever and rail triggers, gate
 * sound, footsteps, particle cleanup), then the Singleton base and the timer classes. The Level
 * helpers build a lever whose hinge is limited to -45..45 and starts at -45, and a rail with an
 * end marker 4 units along x. Pull has player 0 grab a lever through its Grippable, set the hinge
 * angle, run a frame and then let go or keep holding. Timer tests call Tick and Decay directly
 * with chosen deltas.
 */
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Xunit;

static class Level {
    public static Lever Lever (string _name) {
        GameObject _object = new GameObject(_name);
        // No HingeJoint is added here; the next lines rely on adding Lever to have brought one
        // along.
        Lever _lever = _object.AddComponent<Lever>();
        _object.GetComponent<HingeJoint>().limits = new JointLimits { min = -45, max = 45 };
        _object.GetComponent<HingeJoint>().angle = -45;
        return _lever;
    }

    /// <summary>
    /// A character holds the lever, turns it to _angle and lets go or keeps holding.
    /// </summary>
    public static void Pull (Lever _lever, float _angle, bool _keepHolding) {
        Grippable _grippable = _lever.GetComponent<Grippable>();
        // Grabbing only when the lever is not yet held lets a test keep holding across calls with
        // a single grab.
        if (!_grippable.isBeingGrabbed)
            _grippable.GetGrabbed(Scenes.players[0]);
        _lever.GetComponent<HingeJoint>().angle = _angle;
        Play.Frame();
        if (!_keepHolding)
            _grippable.GotReleased(Scenes.players[0]);
    }

    public static Rail Rail (Vector3 _start) {
        GameObject _object = new GameObject("Rail"), _end = new GameObject("End");
        _object.transform.position = _start;
        _end.transform.position = _start + new Vector3(4, 0, 0);
        Rail _rail = _object.AddComponent<Rail>();
        _rail.end = _end.transform;
        return _rail;
    }
}

public class LeverTests {
    [Fact]
    public void HeldNearItsUpperLimitTheLeverActivatesOnce () {
        Play.Level();
        Scenes.Touch();
        Scenes.Reach(0, Scenes.lever.gameObject);
        Scenes.Grab(0, true);
        Play.Frame();
        EventInstance _track = RuntimeManager.instances.Single(x => x.path == "event:/Object/Lever");
        Assert.True(_track.playing);
        // While held the hinge spring is 1, against 100 once released, as the next test shows.
        Assert.Equal(1, Scenes.lever.GetComponent<HingeJoint>().spring.spring);

        int _activations = 0;
        Scenes.lever.OnLeverActivate += () => _activations++;
        // An angle of 20 is not far enough; 30, nearer the upper limit of 45, fires
        // OnLeverActivate once within 0.1 seconds and plays Lever_Lock as the only one-shot.
        Scenes.lever.GetComponent<HingeJoint>().angle = 20;
        Play.Frame();
        Assert.Equal(0, _activations);
        Scenes.lever.GetComponent<HingeJoint>().angle = 30;
        Scenes.Run(0.1f);
        Assert.Equal(1, _activations);
        Assert.Equal("event:/Object/Lever_Lock", RuntimeManager.oneShots.Single().Key);
    }

    [Fact]
    public void ReleasedAndBackAtRestTheLeverStopsItsSound () {
        Play.Level();
        int _rests = 0;
        Scenes.lever.OnLeverRest += () => _rests++;
        // Held at -40 the lever is not at rest. The extra grab and release still ends with the
        // release spring of 100, and the next frame brings one rest event, stops and releases the
        // lever sound and plays Lever_Lock_Fail.
        Level.Pull(Scenes.lever, -40, true);
        Assert.Equal(0, _rests);
        Scenes.lever.GetComponent<Grippable>().GotReleased(Scenes.players[0]);
        Scenes.lever.GetComponent<Grippable>().GetGrabbed(Scenes.players[0]);
        Scenes.lever.GetComponent<Grippable>().GotReleased(Scenes.players[0]);
        Assert.Equal(100, Scenes.lever.GetComponent<HingeJoint>().spring.spring);
        Play.Frame();
        Assert.Equal(1, _rests);
        EventInstance _track = RuntimeManager.instances.Single(x => x.path == "event:/Object/Lever");
        Assert.Equal((false, true), (_track.playing, _track.released));
        Assert.Equal("event:/Object/Lever_Lock_Fail", RuntimeManager.oneShots.Single().Key);
    }
}

public class CageTests {
    [Fact]
    public void TheCageGoesUpWithItsLeverAndDownAtRest () {
        Play.Level();
        // Pulled to 30 and let go, the lever gives the cage's Animator exactly one trigger, Up;
        // back at -45, the lower limit, the cage gets Down a frame later.
        Level.Pull(Scenes.lever, 30, false);
        Assert.Equal(new[] { "Up" }, Scenes.cage.GetComponent<Animator>().triggers);
        Level.Pull(Scenes.lever, -45, false);
        Play.Frame();
        Assert.Contains("Down", Scenes.cage.GetComponent<Animator>().triggers);
    }
}

public class RailTests {
    [Fact]
    public void MovedToItsEndTheRailActivatesAndStays () {
        Play.Level();
        Rail _rail = Level.Rail(Vector3.zero);
        int _activations = 0;
        _rail.OnActivate += () => _activations++;
        Play.Frame();
        // A velocity of 30 along x for half a second carries the rail well past its 4-unit end; it
        // activates, turns kinematic and sits exactly at (4, 0, 0), with the z velocity of 1
        // leaving no trace.
        _rail.GetComponent<Rigidbody>().velocity = new Vector3(30, 0, 1);
        Scenes.Run(0.5f);
        Assert.True(_activations > 0);
        Assert.True(_rail.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(4, 0, 0), _rail.transform.position);
    }

    [Fact]
    public void BackwardSnapsToTheStartAndUnheldIsPushedBack () {
        Play.Level();
        Rail _rail = Level.Rail(Vector3.zero);
        Play.Frame();
        // Behind the start, at x -1, the rail snaps back to it in one frame; midway at x 2 and not
        // held, it is pushed back toward the start without activating.
        _rail.transform.position = new Vector3(-1, 0, 0);
        Play.Frame();
        Assert.Equal(Vector3.zero, _rail.transform.position);

        _rail.transform.position = new Vector3(2, 0, 0);
        Play.Frame();
        Assert.True(_rail.GetComponent<Rigidbody>().velocity.x < 0);
        Assert.False(_rail.isActivated);
    }
}

public class WallTests {
    [Fact]
    public void TheWallTurnsOnlyWhileEveryGripIsHeld () {
        Play.Level();
        GameObject _left = Play.Crate(Vector3.zero), _right = Play.Crate(Vector3.zero);
        GameObject _object = new GameObject("Wall");
        Wall _wall = _object.AddComponent<Wall>();
        _object.GetComponent<Rigidbody>().isKinematic = true;
        _wall.wallGrips = new[] { _left.GetComponent<Grippable>(), _right.GetComponent<Grippable>() };
        Play.Frame();

        // With only the left grip held, the wall stays kinematic and the right grip still prevents
        // movement; once both are held, the wall is freed and the grips stop preventing movement,
        // and dropping one locks the wall again.
        Scenes.Reach(0, _left);
        Scenes.Grab(0, true);
        Play.Frame();
        Assert.True(_object.GetComponent<Rigidbody>().isKinematic);
        Assert.True(_right.GetComponent<Grippable>().canPreventMovement);

        Scenes.Reach(1, _right);
        Scenes.Grab(1, true);
        Play.Frame();
        Assert.False(_object.GetComponent<Rigidbody>().isKinematic);
        Assert.False(_left.GetComponent<Grippable>().canPreventMovement);

        Scenes.Grab(0, false);
        Play.Frame();
        Assert.True(_object.GetComponent<Rigidbody>().isKinematic);
    }
}

public class TriggerTests {
    [Fact]
    public void ActivateGameObjectSwitchesItsListsOnEntryOnlyOnceWhenSet () {
        Play.Level();
        GameObject _shown = new GameObject("Shown"), _hidden = new GameObject("Hidden");
        Trigger_ActivateGameObject _always = new GameObject("Always").AddComponent<Trigger_ActivateGameObject>();
        Trigger_ActivateGameObject _once = new GameObject("Once").AddComponent<Trigger_ActivateGameObject>();
        _always.toActivate = _once.toActivate = new[] { _shown };
        _always.toDeactivate = new[] { _hidden };
        _once.once = true;
        Collider _visitor = Scenes.players[0].GetComponent<Collider>();

        // _shown is turned off before each entry so the effect can be seen; the plain trigger
        // turns it on every time and _hidden off, while the once trigger acts on its first entry
        // only.
        _shown.SetActive(false);
        _always.gameObject.SendMessage("OnTriggerEnter", _visitor);
        Assert.Equal((true, false), (_shown.activeSelf, _hidden.activeSelf));
        _shown.SetActive(false);
        _always.gameObject.SendMessage("OnTriggerEnter", _visitor);
        Assert.True(_shown.activeSelf);

        _shown.SetActive(false);
        _once.gameObject.SendMessage("OnTriggerEnter", _visitor);
        Assert.True(_shown.activeSelf);
        _shown.SetActive(false);
        _once.gameObject.SendMessage("OnTriggerEnter", _visitor);
        Assert.False(_shown.activeSelf);
    }

    [Fact]
    public void LeverTriggersCountEachLeverOnceButAnimationsNeedAllAtOnce () {
        Play.Level();
        Lever _first = Level.Lever("First"), _second = Level.Lever("Second");
        GameObject _door = new GameObject("Door");
        _door.SetActive(false);
        Trigger_LeverActivate _activate = new GameObject("Activate").AddComponent<Trigger_LeverActivate>();
        Trigger_LeverAnimation _animation = new GameObject("Animation").AddComponent<Trigger_LeverAnimation>();
        Animator _animator = _door.AddComponent<Animator>();
        _animator.enabled = false;
        _activate.levers = _animation.levers = new[] { _first, _second };
        _activate.gameObjectsToActivate = new[] { _door };
        _animation.animatorEnable = new[] { _animator };
        Play.Frame();

        // Trigger_LeverActivate needs each lever to have activated at some point, so the first
        // pulled and let go and then the second is enough to show the door. Trigger_LeverAnimation
        // needs them active together, so the animator is enabled only when the first is pulled
        // again while the second is still held.
        Level.Pull(_first, 30, false);
        Play.Frame();
        Assert.False(_door.activeSelf);
        Level.Pull(_second, 30, true);
        Assert.True(_door.activeSelf);
        Assert.False(_animator.enabled);
        Level.Pull(_first, 30, true);
        Assert.True(_animator.enabled);
    }

    [Fact]
    public void RailTriggersFireOnceEveryRailIsActivated () {
        Play.Level();
        Rail _first = Level.Rail(Vector3.zero), _second = Level.Rail(new Vector3(0, 0, 5));
        GameObject _door = new GameObject("Door");
        _door.SetActive(false);
        Animator _animator = _door.AddComponent<Animator>();
        _animator.enabled = false;
        Trigger_RailActivate _activate = new GameObject("Activate").AddComponent<Trigger_RailActivate>();
        Trigger_RailAnimation _animation = new GameObject("Animation").AddComponent<Trigger_RailAnimation>();
        _activate.rails = _animation.rails = new[] { _first, _second };
        _activate.gameObjectsToActivate = new[] { _door };
        _animation.animatorEnable = new[] { _animator };
        Play.Frame();

        // A velocity of 60 along x moves a rail past its end within 0.1 seconds; with one of the
        // two rails activated nothing changes, and with both the door is shown and the animator
        // enabled.
        _first.GetComponent<Rigidbody>().velocity = new Vector3(60, 0, 0);
        Scenes.Run(0.1f);
        Assert.Equal((false, false), (_door.activeSelf, _animator.enabled));
        _second.GetComponent<Rigidbody>().velocity = new Vector3(60, 0, 0);
        Scenes.Run(0.1f);
        Assert.Equal((true, true), (_door.activeSelf, _animator.enabled));
    }
}

public class GateTests {
    [Fact]
    public void TheGateSoundRisesForASecondThenStops () {
        Play.Level();
        new GameObject("Gate").AddComponent<Gate>();
        Play.Frame();
        EventInstance _gate = RuntimeManager.instances.Single(x => x.path == "event:/Object/Gate");
        Assert.True(_gate.playing);
        // Movement is about 0.5 at half a second and above 0.98 after 1.1 seconds, when the sound
        // has been stopped and released, in line with a rise over one second.
        Scenes.Run(0.5f);
        Assert.InRange(_gate.parameters["Movement"], 0.49f, 0.52f);
        Scenes.Run(0.6f);
        Assert.Equal((false, true), (_gate.playing, _gate.released));
        Assert.True(_gate.parameters["Movement"] > 0.98f);
    }
}

public class FootstepsTests {
    [Fact]
    public void EachFootstepPlaysAtTheObject () {
        Play.Level();
        GameObject _walker = new GameObject("Walker");
        _walker.AddComponent<Footsteps>();
        _walker.transform.position = new Vector3(1, 2, 3);
        _walker.SendMessage("Footstep");
        _walker.SendMessage("Footstep");
        Assert.Equal(2, RuntimeManager.oneShots.Count(x => x.Key == "event:/Object/Footsteps" && x.Value.Equals(new Vector3(1, 2, 3))));
    }
}

public class ParticleAutoDestroyTests {
    [Fact]
    public void DestroyedOnceItsNonLoopingSystemsStop () {
        Play.Level();
        GameObject _effect = new GameObject("Effect"), _burst = new GameObject("Burst"), _glow = new GameObject("Glow");
        _burst.transform.SetParent(_effect.transform);
        _glow.transform.SetParent(_effect.transform);
        ParticleSystem _once = _burst.AddComponent<ParticleSystem>();
        // The looping glow is not waited for: the effect stays while the non-looping burst runs
        // and is gone within 0.6 seconds of the burst stopping. Both checks use Object's bool
        // conversion, which is false once the object is destroyed.
        _glow.AddComponent<ParticleSystem>().main.loop = true;
        _effect.AddComponent<ParticleAutoDestroy>();
        Scenes.Run(1);
        Assert.True(_effect);

        _once.isStopped = true;
        Scenes.Run(0.6f);
        Assert.False(_effect);
    }
}

public class SingletonTests {
    class Counter : Singleton<Counter> {
        public int updates;

        /// <summary>
        /// Reporting _needsUpdate as true makes the singleton get Update once a frame, and the
        /// counts below rely on that.
        /// </summary>
        protected override void Setup (out bool _needsUpdate) {
            _needsUpdate = true;
        }

        public override void Update () {
            updates++;
        }
    }

    [Fact]
    public void DestroyDropsTheInstanceAndTheNextAccessMakesAnUpdatedOne () {
        Play.Level();
        Counter _first = Singleton<Counter>.instance;
        Play.Frame();
        // After Destroy the old instance gets no further Update, and reading instance again makes
        // a new one, which is updated from the next frame on.
        _first.Destroy();
        Play.Frame();
        Assert.Equal(1, _first.updates);

        Counter _next = Singleton<Counter>.instance;
        Assert.NotSame(_first, _next);
        Play.Frame();
        Assert.Equal(1, _next.updates);

        // DestroyAll clears this singleton, and the GameLogic and MusicManager made by the level
        // along with it.
        Singleton.DestroyAll();
        Assert.False(Singleton<Counter>.IsCreated() || Singleton<GameLogic>.IsCreated() || Singleton<MusicManager>.IsCreated());
    }
}

public class TimerTests {
    [Fact]
    public void TimerKeepsItsOvershootDecayHoldsAtZeroAndStopResets () {
        // Tick adds the delta and reports passing the duration while keeping the overshoot: 0.6 +
        // 0.7 = 1.3 fires and leaves the time at 0.3.
        Timer _timer = new Timer(1);
        Assert.False(_timer.Tick(0.6f));
        Assert.True(_timer.Tick(0.7f));
        Assert.Equal(0.3f, _timer.time, 4);

        // Decay counts down from the duration: 1 - 0.4 = 0.6 is false, taking 0.7 more reaches 0
        // and fires, and the time holds at 0, so a further decay fires again.
        Timer _decay = new Timer(1, true);
        Assert.False(_decay.Decay(0.4f));
        Assert.True(_decay.Decay(0.7f));
        Assert.True(_decay.Decay(0.1f));
        Assert.Equal(0, _decay.time);

        _timer.Stop();
        Assert.Equal(0, _timer.time);
        Assert.False(_timer.Tick(5));
    }

    [Fact]
    public void TimerOnceFiresOnceThenGivesItsAfterValueUntilReset () {
        // Reaching the duration exactly, 1 of 1, does not fire; passing it at 1.1 does, and after
        // that each tick gives the second constructor argument, true here. With the default, a
        // second tick gives false until Reset.
        TimerOnce _timer = new TimerOnce(1, true);
        Assert.False(_timer.Tick(1));
        Assert.True(_timer.Tick(0.1f));
        Assert.True(_timer.Tick(0));

        TimerOnce _quiet = new TimerOnce(1);
        Assert.True(_quiet.Tick(2));
        Assert.False(_quiet.Tick(2));
        _quiet.Reset();
        Assert.True(_quiet.Tick(2));
    }

    [Fact]
    public void TimerOnceNestedFiresAgainInEachOuterPeriod () {
        // With 2 and 0.5, a running total of 0.6 fires, 1.2 does not, and 2.2, past 2, fires again
        // as in a new period of 2.
        TimerOnceNested _timer = new TimerOnceNested(2, 0.5f, false);
        Assert.True(_timer.Tick(0.6f));
        Assert.False(_timer.Tick(0.6f));
        Assert.True(_timer.Tick(1));
    }
}
