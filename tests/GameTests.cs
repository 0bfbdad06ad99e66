/*
 * Drives the game end to end: each test sets up the level through Play.Load or Play.Level, which
 * returns the level's GameLogic. It then steers the game with ChangeStage, grips, positions and
 * Rewired button or axis values, advances time with Play.Frame, Play.Beat, Play.RunTo or
 * Scenes.Run, and checks the outcome. Sounds are read back from RuntimeManager's recorded
 * instances and one-shots, and rumble from the motors of Joystick objects added to a player's
 * controllers.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class StartTests {
    [Fact]
    public void SceneZeroStartsTheMenuWithItsMusicAndOrderedPlayers () {
        Play.Load();
        // Indices are set in reverse of scene order, so the check below shows that GameLogic
        // orders its players list by playerIndex.
        Scenes.players[0].playerIndex = 1;
        Scenes.players[1].playerIndex = 0;
        Play.Frame();

        GameLogic _logic = Singleton<GameLogic>.instance;
        Assert.True(Singleton<MusicManager>.IsCreated());
        Assert.Equal(GameLogic.Stage.MENU, _logic.stage);
        Assert.Equal(new[] { Scenes.players[1], Scenes.players[0] }, _logic.players);
        EventInstance _ambient = RuntimeManager.instances.Single(x => x.path == MusicManager.AMBIENT_TRACK);
        Assert.True(_ambient.playing);
        Assert.Equal(1, _ambient.parameters["MENU"]);
    }

    [Fact]
    public void DoublePressOfRestartGoesThroughSceneOneToANewGame () {
        GameLogic _old = Play.Level();
        // Down, up and down again over three frames is a double press, and that takes the game to
        // scene 1.
        foreach (bool _down in new[] { true, false, true }) {
            ReInput.players.GetPlayer(0).SetButton("RestartScene", _down);
            Play.Frame();
        }
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

        // Two more frames lead from scene 1 back to scene 0, where a new GameLogic starts in MENU.
        Play.Frame();
        Play.Frame();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.NotSame(_old, Singleton<GameLogic>.instance);
        Assert.Equal(GameLogic.Stage.MENU, Singleton<GameLogic>.instance.stage);
        Assert.NotNull(Singleton<GameLogic>.instance.players);
    }
}

public class HeartbeatHandlerTests {
    [Fact]
    public void HandlerFiresOnceABeatAtItsTime () {
        GameLogic _logic = Play.Level();
        List<float> _times = new List<float>();
        // The third argument picks the anchor: true keeps the handler at its time from the start
        // of the beat, false keeps its distance from the end, as the next test shows when the
        // duration changes.
        _logic.RegisterHeartbeatHandler(2, () => _times.Add(_logic.timer.time), true);
        int _atEnd = 0;
        // Registered at the full duration, this handler runs at the very end of the beat, so two
        // beats give two calls.
        _logic.RegisterHeartbeatHandler(_logic.timer.duration, () => _atEnd++, false);
        Play.Beat();
        Play.Beat();
        Assert.Equal(2, _times.Count);
        Assert.Equal(2, _atEnd);
        Assert.All(_times, x => Assert.InRange(x, 2, 2.05f));
    }

    [Fact]
    public void NewDurationKeepsStartAnchoredAndMovesEndAnchoredTimes () {
        GameLogic _logic = Play.Level();
        float _start = 0, _end = 0;
        _logic.RegisterHeartbeatHandler(2, () => _start = _logic.timer.time, true);
        _logic.RegisterHeartbeatHandler(6, () => _end = _logic.timer.time, false);
        // With the duration grown to 10, the start-anchored 2 stays put while the end-anchored 6
        // moves along with the end, to 8; running to 9.9 stays just short of the new end.
        _logic.SetHeartbeatDuration(10);
        Play.RunTo(9.9f);
        Assert.InRange(_start, 2, 2.05f);
        Assert.InRange(_end, 8, 8.05f);
    }

    [Fact]
    public void UnregisteredHandlerNoLongerFires () {
        GameLogic _logic = Play.Level();
        int _calls = 0;
        // The delegate is kept in a variable so that the very instance that was registered is the
        // one handed to UnregisterHeartbeatHandler.
        GameLogic.OnHeartbeatEventHandler _handler = () => _calls++;
        _logic.RegisterHeartbeatHandler(1, _handler, true);
        _logic.UnregisterHeartbeatHandler(_handler);
        Play.RunTo(2);
        Assert.Equal(0, _calls);
    }

    [Fact]
    public void AdjustedProgressionMapsTheTimerIntoItsWindow () {
        GameLogic _logic = Play.Level();
        Play.RunTo(3);
        // With the timer near 3, the window 2 to 4 gives (3 - 2) / (4 - 2) = 0.5; a window already
        // passed gives 1 and one not yet reached gives 0, so the value stays within 0 to 1.
        Assert.InRange(_logic.GetAdjustedProgression(2, 4), 0.5f, 0.52f);
        Assert.Equal(1, _logic.GetAdjustedProgression(0, 2));
        Assert.Equal(0, _logic.GetAdjustedProgression(4, 6));
    }
}

public class HeartbeatOutcomeTests {
    /// <summary>
    /// Starts GAME in the level, lets _setUp place and grip the players, and counts the survive
    /// and death events of the next beat.
    /// </summary>
    static (int, int) BeatInGame (System.Action _setUp) {
        GameLogic _logic = Play.Level();
        Scenes.Touch();
        _logic.ChangeStage(GameLogic.Stage.GAME);
        _setUp();
        // Handlers are attached only after _setUp, so only the following beat is counted; the
        // result reads (survived, died).
        int _survived = 0, _died = 0;
        _logic.OnHeartbeatSurvive += () => _survived++;
        _logic.OnHeartbeatDeath += () => _died++;
        Play.Beat();
        return (_survived, _died);
    }

    [Fact]
    public void PlayersGrippingEachOtherInGameSurviveWithAnImpact () {
        Assert.Equal((1, 0), BeatInGame(() => {
            Scenes.Grab(0, true);
            Scenes.Grab(1, true);
            Scenes.players[1].transform.position = new Vector3(0.5f, 0, 2);
        }));
        GameObject _impact = GameObject.Find("VFX_Impact_Players(Clone)");
        Assert.Equal(new Vector3(0, 0, 1), _impact.transform.position);
    }

    [Fact]
    public void OtherwiseBothRespawnDropTheirGripsAndAreFrozen () {
        Assert.Equal((0, 1), BeatInGame(() => {
            Scenes.Grab(1, true);
            // Only player 1 grips, and player 0 is moved far off to (10, 0, 10), so the beat
            // counts one death and no survival.
            Scenes.players[0].transform.position = new Vector3(10, 0, 10);
        }));
        // The death ends the grip: player 1's gripper holds nothing and player 0 is no longer
        // marked as grabbed; both then stand within 2 of (0, 0, 1).
        Assert.Null(Scenes.players[1].gripper.grippingObject);
        Assert.False(Scenes.players[0].GetComponent<Grippable>().isBeingGrabbed);
        foreach (CharacterLogic _player in Scenes.players)
            Assert.InRange((_player.transform.position - new Vector3(0, 0, 1)).magnitude, 0, 2);

        Vector3 _spawned = Scenes.players[0].transform.position;
        // With the stick held forward, player 0 has not moved after 2.9 seconds but has by 3.2, so
        // the freeze after a death ends between those times.
        ReInput.players.GetPlayer(0).SetAxis("Vertical", 1);
        Scenes.Run(2.9f);
        Assert.Equal(_spawned, Scenes.players[0].transform.position);
        Scenes.Run(0.3f);
        Assert.NotEqual(_spawned, Scenes.players[0].transform.position);
    }

    [Fact]
    public void OutsideGameABeatAlwaysSurvives () {
        GameLogic _logic = Play.Level();
        int _survived = 0;
        _logic.OnHeartbeatSurvive += () => _survived++;
        Play.Beat();
        Assert.Equal(1, _survived);
    }
}

public class MenuTests {
    [Fact]
    public void GrippingEachOtherFadesTheMenuIntoMenu2JustAfterTheBeat () {
        GameLogic _logic = Play.Level();
        Scenes.Touch();
        Scenes.Grab(0, true);
        Scenes.Grab(1, true);
        // With both gripping, the menu image is about half faded by timer 4; the beat itself
        // leaves the stage at MENU, and the switch to MENU2 comes about half a second after it.
        Play.RunTo(4);
        Assert.InRange(Scenes.menuImage.color.a, 0.45f, 0.55f);
        Play.Beat();
        Assert.Equal(GameLogic.Stage.MENU, _logic.stage);
        Play.RunTo(0.52f);
        Assert.Equal(GameLogic.Stage.MENU2, _logic.stage);
    }

    [Fact]
    public void LettingGoRestoresTheMenuAndStaysInMenu () {
        GameLogic _logic = Play.Level();
        Scenes.Touch();
        Scenes.Grab(0, true);
        Scenes.Grab(1, true);
        Play.RunTo(2);
        Scenes.Grab(1, false);
        Play.Frame();
        Play.Frame();
        Assert.Equal(1, Scenes.menuImage.color.a);
        Play.Beat();
        Play.RunTo(1);
        Assert.Equal(GameLogic.Stage.MENU, _logic.stage);
    }
}

public class Menu2Tests {
    [Fact]
    public void HelpShowsThenAllGrippingStartsTheGame () {
        GameLogic _logic = Play.Level();
        _logic.ChangeStage(GameLogic.Stage.MENU2);
        Assert.NotNull(GameObject.Find("HelpCanvas(Clone)").GetComponent<Canvas>());
        Assert.Equal(-3, Scenes.cameraLogic.tempDistanceModifier);

        Scenes.Grab(0, true);
        Scenes.Grab(1, true);
        // All players gripping at the beat starts GAME in the same scene, with a 12-second timer
        // and the camera modifier back to 0.
        Play.Beat();
        Assert.Equal(GameLogic.Stage.GAME, _logic.stage);
        Assert.Equal(12, _logic.timer.duration);
        Assert.Equal(0, Scenes.cameraLogic.tempDistanceModifier);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void AnyoneNotGrippingRestartsTheGame () {
        GameLogic _logic = Play.Level();
        _logic.ChangeStage(GameLogic.Stage.MENU2);
        Scenes.Grab(0, true);
        // Only player 0 grips, so the beat loads scene 1, the restart path, while this GameLogic
        // stays in MENU2.
        Play.Beat();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(GameLogic.Stage.MENU2, _logic.stage);
    }
}

public class MovementTests {
    [Fact]
    public void FullStickMovesFourUnitsASecondAlongTheCameraYawOnlyInGame () {
        Play.Load();
        // Yaw 90 about up after a 45-degree pitch: the camera looks down and along +x, but the
        // stick follows only the yaw, so full stick should move the player (4, 0, 0) a second.
        Camera.main.transform.rotation = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(45, Vector3.right);
        Play.Frame();
        Transform _body = Scenes.players[0].transform;
        Vector3 _start = _body.position;
        ReInput.players.GetPlayer(0).SetAxis("Vertical", 1);
        Scenes.Run(1);
        Assert.Equal(_start, _body.position);

        Singleton<GameLogic>.instance.ChangeStage(GameLogic.Stage.GAME);
        Scenes.Run(1);
        _start = _body.position;
        Scenes.Run(1);
        Assert.InRange((_body.position - _start - new Vector3(4, 0, 0)).magnitude, 0, 0.05f);
    }

    [Fact]
    public void GrippingAnObjectSlowsToItsGrabSpeed () {
        Play.Level().ChangeStage(GameLogic.Stage.GAME);
        GameObject _crate = Play.Crate(new Vector3(-0.5f, 0, 1));
        // A grabSpeed of 0.5 halves the free speed of 4, so the measured second covers about 2
        // units.
        _crate.GetComponent<Grippable>().grabSpeed = 0.5f;
        Scenes.Reach(0, _crate);
        Scenes.Grab(0, true);
        ReInput.players.GetPlayer(0).SetAxis("Horizontal", -1);
        Scenes.Run(1);
        Vector3 _start = Scenes.players[0].transform.position;
        Scenes.Run(1);
        Assert.InRange((Scenes.players[0].transform.position - _start).magnitude, 1.95f, 2.05f);
    }

    [Fact]
    public void AnObjectThatPreventsMovementPinsBeyondOneAndAHalfUnits () {
        Play.Level().ChangeStage(GameLogic.Stage.GAME);
        GameObject _post = Play.Crate(new Vector3(-0.5f, 0, 1));
        _post.GetComponent<Rigidbody>().isKinematic = true;
        _post.GetComponent<Grippable>().canPreventMovement = true;
        Scenes.Reach(0, _post);
        Scenes.Grab(0, true);
        ReInput.players.GetPlayer(0).SetAxis("Vertical", -1);
        Scenes.Run(2);
        Assert.InRange((Scenes.players[0].transform.position - _post.transform.position).magnitude, 1.5f, 1.55f);
    }

    [Fact]
    public void FallingBelowMinusTwentyRespawnsInTheSpawnSphere () {
        GameLogic _logic = Play.Level();
        _logic.SetSpawnSphere(new Vector3(5, 0, 5), 1);
        // A position below -20, here -20.5, respawns the player within one frame inside the sphere
        // set just above, of radius 1 around (5, 0, 5).
        Scenes.players[1].transform.position = new Vector3(0, -20.5f, 0);
        Play.Frame();
        Assert.InRange((Scenes.players[1].transform.position - new Vector3(5, 0, 5)).magnitude, 0, 1);
    }
}

public class GrippingTests {
    [Fact]
    public void BothButtonsGripWhatIsInReachAndOneLetGoReleasesIt () {
        Play.Level();
        GameObject _crate = Play.Crate(new Vector3(10, 0, 0.5f));
        Grippable _grippable = _crate.GetComponent<Grippable>();
        Scenes.Reach(0, _crate);
        ReInput.players.GetPlayer(0).SetButton("Left_Grab", true);
        // One grab button is not enough; with both down the crate in reach is gripped, and
        // releasing one of them drops it.
        Play.Frame();
        Assert.False(_grippable.isBeingGrabbed);

        ReInput.players.GetPlayer(0).SetButton("Right_Grab", true);
        Play.Frame();
        Assert.Equal(new[] { Scenes.players[0] }, _grippable.grabbingCharacters);
        Assert.Equal(new Vector3(-5, 0, 0), _crate.GetComponent<Rigidbody>().velocity);

        ReInput.players.GetPlayer(0).SetButton("Left_Grab", false);
        Play.Frame();
        Assert.False(_grippable.isBeingGrabbed);
        Assert.Null(Scenes.players[0].gripper.grippingObject);
    }

    [Fact]
    public void OwnBodyAndGrippablesThatCannotGripAreNotGripped () {
        Play.Level();
        GameObject _crate = Play.Crate(Vector3.zero);
        _crate.GetComponent<Grippable>().canGrip = false;
        // The player's own body is put in reach along with a crate whose canGrip is false; neither
        // may be gripped.
        Scenes.Reach(0, Scenes.players[0].gameObject);
        Scenes.Reach(0, _crate);
        Scenes.Grab(0, true);
        Play.Frame();
        Assert.Null(Scenes.players[0].gripper.grippingObject);
    }

    [Fact]
    public void TheLatestGrippableInReachIsGripped () {
        Play.Level();
        GameObject _first = Play.Crate(Vector3.zero), _latest = Play.Crate(Vector3.zero);
        Scenes.Reach(0, _first);
        Scenes.Reach(0, _latest);
        Scenes.Grab(0, true);
        Play.Frame();
        Assert.Same(_latest, Scenes.players[0].gripper.grippingObject.gameObject);
    }
}

public class RumbleTests {
    [Fact]
    public void AHeartbeatRumblesThirtyDecayingToZeroOverTwoSeconds () {
        Play.Level();
        Joystick _pad = new Joystick { supportsVibration = true }, _plain = new Joystick();
        ReInput.players.GetPlayer(0).controllers.Joysticks.AddRange(new[] { _pad, _plain });
        Play.Beat();
        Assert.InRange(_pad.leftMotor, 29, 30);
        Assert.Equal(_pad.leftMotor, _pad.rightMotor);
        Assert.Equal(0, _plain.leftMotor);
        // The rumble is 30 at the beat, 7 to 8 after one second and 0 after 2.1, well under the 15
        // that a linear fade would give at one second.
        Scenes.Run(1);
        Assert.InRange(_pad.leftMotor, 7, 8);
        Scenes.Run(1.1f);
        Assert.Equal(0, _pad.leftMotor);
    }

    [Fact]
    public void TheRampRisesFromFiveSecondsBeforeTheEndAndStopsAtZero () {
        Play.Level();
        Joystick _pad = new Joystick { supportsVibration = true };
        ReInput.players.GetPlayer(1).controllers.Joysticks.Add(_pad);
        Play.RunTo(2.9f);
        Assert.Equal(0, _pad.leftMotor);
        Play.RunTo(5.25f);
        Assert.InRange(_pad.leftMotor, 0.19f, 0.21f);
        Play.RunTo(7.8f);
        Assert.Equal(0, _pad.leftMotor);
    }
}

public class PushTests {
    /// <summary>
    /// Places a box with a Rigidbody and lets _setUp change it. It then sends player 0
    /// OnControllerColliderHit with a new collider on the box and the given move direction, and
    /// returns the box's body so its velocity can be read.
    /// </summary>
    static Rigidbody Hit (Vector3 _moveDirection, System.Action<GameObject> _setUp = null) {
        GameObject _box = new GameObject("Box");
        Rigidbody _body = _box.AddComponent<Rigidbody>();
        if (_setUp != null)
            _setUp(_box);
        Scenes.players[0].gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = _box.AddComponent<Collider>(), moveDirection = _moveDirection });
        return _body;
    }

    [Fact]
    public void WalkingIntoALooseBodyPushesItAtTwiceTheMoveDirection () {
        Play.Level();
        // A move of (1, -0.2, 0.5) gives (2, 0, 1): the vertical part is dropped and the rest is
        // doubled.
        Assert.Equal(new Vector3(2, 0, 1), Hit(new Vector3(1, -0.2f, 0.5f)).velocity);
    }

    [Fact]
    public void KinematicGrippableOrStoodOnBodiesAreNotPushed () {
        Play.Level();
        Assert.Equal(Vector3.zero, Hit(Vector3.right, x => x.GetComponent<Rigidbody>().isKinematic = true).velocity);
        Assert.Equal(Vector3.zero, Hit(Vector3.right, x => x.AddComponent<Grippable>()).velocity);
        // A move with y at -0.5 counts as standing on the body, whereas -0.2 in the test above
        // still pushed.
        Assert.Equal(Vector3.zero, Hit(new Vector3(1, -0.5f, 0)).velocity);
    }
}

public class CameraAnchorTests {
    [Fact]
    public void ACharacterEnteringTurnsTheCameraAndMovesTheSpawnSphere () {
        Play.Level();
        // The anchor gets the message directly with player 0's collider; ten seconds let the
        // camera turn to yaw 30, and a later fall below -20 respawns the player within 2 of (0, 0,
        // 1).
        Scenes.anchor.gameObject.SendMessage("OnTriggerEnter", Scenes.players[0].GetComponent<Collider>());
        Scenes.Run(10);
        Assert.InRange(Camera.main.transform.eulerAngles.y, 29.9f, 30.1f);
        Scenes.players[0].transform.position = new Vector3(0, -21, 0);
        Play.Frame();
        Assert.InRange((Scenes.players[0].transform.position - new Vector3(0, 0, 1)).magnitude, 0, 2);
    }

    [Fact]
    public void AnotherColliderChangesNothing () {
        Play.Level();
        Quaternion _rotation = Camera.main.transform.rotation;
        Scenes.anchor.gameObject.SendMessage("OnTriggerEnter", Scenes.lever.GetComponent<Collider>());
        Scenes.Run(1);
        Assert.Equal(_rotation.eulerAngles, Camera.main.transform.rotation.eulerAngles);
    }
}

public class CameraTests {
    [Fact]
    public void ViewNarrowsAndEffectsFollowTheHeart () {
        GameLogic _logic = Play.Level();
        Play.RunTo(4);
        float _progression = _logic.heartProgression;
        GameObject _camera = Camera.main.gameObject;
        // At heart progression p, the field of view is 60 × (1 - 0.2p), the vignette is 0.5p and
        // the saturation is 1 - p; at p = 0.5 these are 54, 0.25 and 0.5.
        Assert.Equal(60 * (1 - 0.2f * _progression), _camera.GetComponent<Camera>().fieldOfView, 3);
        Assert.Equal(_progression * 0.5f, _camera.GetComponent<VignetteAndChromaticAberration>().intensity, 3);
        Assert.Equal(1 - _progression, _camera.GetComponent<TonemappingColorGrading>().colorGrading.basics.saturation, 3);
    }

    [Fact]
    public void CameraFollowsThePlayersCentreAndBacksOffAsTheySpread () {
        Play.Level();
        Transform _camera = Camera.main.transform;
        Scenes.players[0].transform.position = new Vector3(2, 0, 4);
        Scenes.players[1].transform.position = new Vector3(4, 0, 4);
        Scenes.Run(2);
        // Players at x 2 and 4 centre on (3, 0, 4), and the camera must look straight at that
        // point: the direction from it to the camera is opposite the camera's forward within
        // 0.001.
        Vector3 _centre = new Vector3(3, 0, 4);
        float _near = (_camera.position - _centre).magnitude;
        Assert.InRange(Vector3.Dot((_camera.position - _centre).normalized, _camera.forward), -1, -0.999f);

        // Moving the players to x -2 and 8 keeps the same centre but spreads them from 2 to 10
        // apart, which must push the camera more than 2 units further back.
        Scenes.players[0].transform.position = new Vector3(-2, 0, 4);
        Scenes.players[1].transform.position = new Vector3(8, 0, 4);
        Scenes.Run(2);
        Assert.True((_camera.position - _centre).magnitude > _near + 2);
    }

    [Fact]
    public void AHeartbeatJoltsTheCameraAndTheAberrationSettlesToZero () {
        Play.Level();
        // Running to 7.9 seconds gives a settled camera just before the beat; the beat must then
        // move it over 1 unit and set an aberration of 30 to 100, which falls to 0 within 2.3
        // seconds.
        Scenes.Run(7.9f);
        Vector3 _steady = Camera.main.transform.position;
        VignetteAndChromaticAberration _vignette = Camera.main.GetComponent<VignetteAndChromaticAberration>();
        Play.Beat();
        Assert.True((Camera.main.transform.position - _steady).magnitude > 1);
        Assert.InRange(_vignette.chromaticAberration, 30, 100);
        Scenes.Run(2.3f);
        Assert.Equal(0, _vignette.chromaticAberration);
    }
}

public class CameraFadeTests {
    static float Tonemapping () {
        return Camera.main.GetComponent<TonemappingColorGrading>().colorGrading.basics.value;
    }

    [Fact]
    public void ADeathFadesInFromDark () {
        GameLogic _logic = Play.Level();
        Scenes.Touch();
        _logic.ChangeStage(GameLogic.Stage.GAME);
        Play.Beat();
        // A death starts the value near 0, then about 0.5 at 1.5 seconds and 1 by 3.1, in line
        // with a rise from 0 to 1 over about three seconds.
        Assert.InRange(Tonemapping(), 0, 0.05f);
        Scenes.Run(1.5f);
        Assert.InRange(Tonemapping(), 0.45f, 0.55f);
        Scenes.Run(1.6f);
        Assert.Equal(1, Tonemapping());
    }

    [Fact]
    public void ASurvivedBeatFadesDownFromBright () {
        Play.Level();
        Play.Beat();
        // A survived beat starts near 11 and falls back to 1: about 6 at 1.5 seconds is half the
        // way at half the time.
        Assert.InRange(Tonemapping(), 10.9f, 11);
        Scenes.Run(1.5f);
        Assert.InRange(Tonemapping(), 5.5f, 6.5f);
        Scenes.Run(1.6f);
        Assert.Equal(1, Tonemapping());
    }
}

public class MusicTests {
    static EventInstance Impact () {
        return RuntimeManager.instances.Single(x => x.path == MusicManager.IMPACT_ALIVE || x.path == MusicManager.IMPACT_DIE);
    }

    [Fact]
    public void AmbientStopsForTheImpactAndRestartsOnTheBeat () {
        Play.Level();
        Scenes.players[1].transform.position = new Vector3(2.5f, 0, 0);
        EventInstance _ambient = RuntimeManager.instances.Single();
        Play.RunTo(3.75f);
        Assert.InRange(_ambient.parameters["Rise"], 0.5f, 0.51f);
        // By 7.55, just before the beat, the ambient track is stopped and a released impact plays;
        // here it is IMPACT_ALIVE with MENU set to 1.
        Play.RunTo(7.55f);
        Assert.False(_ambient.playing);
        EventInstance _impact = Impact();
        Assert.Equal((MusicManager.IMPACT_ALIVE, true, true), (_impact.path, _impact.playing, _impact.released));
        Assert.Equal(1, _impact.parameters["MENU"]);

        Play.Beat();
        Play.Frame();
        Assert.True(_ambient.playing);
        Assert.Equal(0, _ambient.parameters["MENU"]);
    }

    [Fact]
    public void PlayersFartherThanFiveMetresHearTheDieImpactInGame () {
        GameLogic _logic = Play.Level();
        _logic.ChangeStage(GameLogic.Stage.GAME);
        // In GAME with player 1 moved to x 5, the impact near the end of the beat is IMPACT_DIE
        // with MENU at 0.
        Scenes.players[1].transform.position = new Vector3(5, 0, 0);
        Play.RunTo(11.6f);
        Assert.Equal(MusicManager.IMPACT_DIE, Impact().path);
        Assert.Equal(0, Impact().parameters["MENU"]);
    }
}
