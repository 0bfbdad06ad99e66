/*
 * Runs one player's character: it reads that player's Rewired input, moves through
 * CharacterMovement and grabs through GripperLogic. It adjusts speed while something is held and
 * faces the held object, the input, or the direction of motion. GameLogic's heartbeat drives
 * controller rumble, both as a short burst on each beat and as a ramp in the last five seconds. A
 * freeze timer can suspend all of this for a set time.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using System.Collections.Generic;

[RequireComponent(typeof(Grippable))]
[RequireComponent(typeof(CharacterController))]
public class CharacterLogic : MonoBehaviour {

    /// <summary>
    /// Selects which Rewired player's input drives this character; the range allows 0 or 1.
    /// </summary>
    [Range(0, 1)]
    public int playerIndex;

    public GameObject gripperObject;

    CharacterMovement characterMovement;
    Player player;
    CharacterController characterController;
    Grippable grippable;

	Coroutine rumbleCoroutine;
    Coroutine rampCoroutine;

    public Animator animator;

    public GripperLogic gripper { get; private set; }

    //Character Stats
    Timer freezeTimer = new Timer(1.0f);

    void Start () {
        freezeTimer.Stop();

        grippable = GetComponent<Grippable>();

        player = ReInput.players.GetPlayer(playerIndex);
        characterController = GetComponent<CharacterController>();

        characterMovement = new CharacterMovement(this, characterController, player);
        // GripperLogic is built after the Rewired player is fetched because it reads that player's
        // buttons. Its events are hooked up right after construction.
        gripper = new GripperLogic(this, gripperObject, player);

        gripper.OnObjectGripped += OnObjectGripped;
        gripper.OnObjectStopGripped += OnObjectStopGripped;

        Singleton<GameLogic>.instance.OnHeartbeat += OnHeartbeat;

        // Asks GameLogic to call StartRumbleRamp at five seconds before the heartbeat timer's
        // duration, for example at 7 for a 12-second duration.
        Singleton<GameLogic>.instance.RegisterHeartbeatHandler(Singleton<GameLogic>.instance.timer.duration - 5, StartRumbleRamp, false);
    }

    void StartRumbleRamp () {
        if (rampCoroutine != null)
            StopCoroutine(rampCoroutine);

        rampCoroutine = StartCoroutine(DoRamp());
    }

    IEnumerator DoRamp () {
        float _adjustedProgression = 0;
        do {
            // Progression is mapped onto the window from five seconds to half a second before the
            // timer's end. Rumble is p² * 0.8, so p = 0.5 gives 0.2. The loop ends once p reaches
            // 1.
            _adjustedProgression = Singleton<GameLogic>.instance.GetAdjustedProgression(Singleton<GameLogic>.instance.timer.duration - 5, Singleton<GameLogic>.instance.timer.duration - 0.5f);
            SetRumble(_adjustedProgression * _adjustedProgression * 0.8f);
            yield return new WaitForEndOfFrame();
        } while (_adjustedProgression < 1);

        SetRumble(0);

        rampCoroutine = null;
    }

    void OnHeartbeat () {
        if (rumbleCoroutine != null)
            StopCoroutine(rumbleCoroutine);

        rumbleCoroutine = StartCoroutine(DoRumble());
    }

    IEnumerator DoRumble () {
		TimerOnce _timer = new TimerOnce(2.0f);
		while (!_timer.Tick(Time.deltaTime)) {
            // Rumble falls off as (1 - p)² * 30: it starts at 30 and is 7.5 halfway through. Both
            // this and the ramp write through SetRumble, so the last write in a frame wins.
            float _progression = 1.0f - _timer.GetProgression();
            SetRumble(_progression * _progression * 30.0f);
			yield return new WaitForEndOfFrame();
		}
        SetRumble(0);
        rumbleCoroutine = null;
    }

    void SetRumble (float _rumble) {
        foreach (Joystick j in player.controllers.Joysticks) {
            // Joysticks without vibration support are skipped.
            if (! j.supportsVibration) continue;
            j.SetVibration(_rumble, _rumble);

        }
    }

    void OnObjectGripped () {
        // While something is held, movement speed takes the held object's grabSpeed. It returns to
        // 1 on release.
        characterMovement.speedFactor = gripper.grippingObject.grippable.grabSpeed;
    }

    void OnObjectStopGripped () {
        characterMovement.speedFactor = 1;
    }

    void Update () {
        // Once the freeze duration elapses, the timer is stopped. While it is still running, the
        // rest of Update, including gripping, is skipped.
        if (freezeTimer.Tick(Time.deltaTime)) {
            freezeTimer.Stop();
        }

        if (freezeTimer.started)
            return;

        if (!grippable.isBeingGrabbed) {
            bool _mayMove = true;
            // Holding an object that can prevent movement lets the character move only within 1.5
            // units of it. The squared distance is compared with 2.25.
            if (gripper.isGrippingObject && gripper.grippingObject.grippable.canPreventMovement) {
                float _dist = (gripper.grippingObject.gameObject.transform.position - transform.position).sqrMagnitude;
                _mayMove = _dist < 2.25f;
            }
            if (_mayMove && Singleton<GameLogic>.instance.stage == GameLogic.Stage.GAME)
                characterMovement.Update();
        }

        // The gripper updates outside the GAME stage too, but movement, rotation and animation
        // wait for GAME.
        gripper.Update();

        if (Singleton<GameLogic>.instance.stage == GameLogic.Stage.GAME) {
            DoRotation();

            //animator stuff
            animator.SetBool("isGrabbing", gripper.isGrippingObject);
        }
    }

    /// <summary>
    /// Restarts the freeze timer with the given duration. Calling it again while frozen replaces
    /// the remaining time.
    /// </summary>
    public void StopForSeconds (float _seconds) {
        freezeTimer.SetDuration(_seconds);
        freezeTimer.Start();
    }

    /// <summary>
    /// Faces the held object on the horizontal plane. When being grabbed, it turns toward
    /// camera-relative stick input. Otherwise it snaps to its horizontal velocity, and a zero
    /// velocity keeps the current facing.
    /// </summary>
    void DoRotation () {
        if (gripper.isGrippingObject) {
            Vector3 _vec = gripper.grippingObject.gameObject.transform.position - transform.position;
            _vec.y = 0;
            transform.forward = Vector3.Slerp(transform.forward, _vec, 0.5f);
        } else if (grippable.isBeingGrabbed) {
            float _horizontal = player.GetAxis("Horizontal");
            float _vertical = player.GetAxis("Vertical");
            transform.forward = Vector3.Slerp(transform.forward, CameraLogic.AdjustForCamera(new Vector3(_horizontal, 0, _vertical).normalized), 0.5f);
        } else {
            Vector3 _vel = characterController.velocity;
            _vel.y = 0;
            if (_vel.sqrMagnitude > 0)
                transform.forward = _vel.normalized;
        }
    }

    void OnControllerColliderHit (ControllerColliderHit _hit) {
        Rigidbody body = _hit.collider.attachedRigidbody;

        // Kinematic bodies and grippable objects are left to their own logic. Only other loose
        // rigidbodies get pushed.
        if (body == null || body.isKinematic || body.GetComponent<Grippable>()) 
            return;

        // Hits moving steeply downward, such as standing on a body, do not push it.
        if (_hit.moveDirection.y < -0.3f)
            return;
        
        Vector3 pushDir = new Vector3(_hit.moveDirection.x, 0, _hit.moveDirection.z);
        body.velocity = pushDir * 2f;
    }
}
