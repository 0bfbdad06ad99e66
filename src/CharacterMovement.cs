/*
 * Turns a player's stick axes into smoothed, camera-relative CharacterController motion, scaled by
 * a base speed of 4 and an outside speedFactor, and feeds run and facing values to the character's
 * animator.
 */
using UnityEngine;
using Rewired;

public class CharacterMovement {

    const float baseSpeedFactor = 4;

    CharacterController characterController;
    Player player;

    CharacterLogic logic;

    const string HORIZONTAL_AXIS = "Horizontal";
    const string VERTICAL_AXIS = "Vertical";

    public float speedFactor = 1.0f;

    Vector3 lastVel = Vector3.zero;
    Vector3 targetVel = Vector3.zero;

    public CharacterMovement (CharacterLogic _logic, CharacterController _controller, Player _player) {
        characterController = _controller;
        player = _player;
        logic = _logic;
    }

    public void Update () {
        float _horizontal = player.GetAxis(HORIZONTAL_AXIS);
        float _vertical = player.GetAxis(VERTICAL_AXIS);

        targetVel.x = _horizontal;
        targetVel.y = 0;
        targetVel.z = _vertical;

        logic.animator.SetFloat("RunFactor", targetVel.magnitude);
        // The dot product of facing and input, from -1 to 1, is mapped to 0 to 1: full backward
        // input gives 0 and full forward gives 1.
        logic.animator.SetFloat("ForwardFactor", Vector3.Dot(logic.transform.forward, targetVel) * 0.5f + 0.5f);

        targetVel = CameraLogic.AdjustForCamera(targetVel);
        // This is a per-frame displacement, not a velocity. Lerping by deltaTime * 10 blends it
        // toward the previous frame's value. Gravity is added after lastVel is stored, so it never
        // builds up in the smoothing.
        targetVel *= baseSpeedFactor * speedFactor * Time.deltaTime;
        Vector3 _finalVel = Vector3.Lerp(lastVel, targetVel, Time.deltaTime * 10);

        lastVel = _finalVel;

        if (!characterController.isGrounded) {
            _finalVel += Physics.gravity * Time.deltaTime;
        }
        characterController.Move(_finalVel);
    }
}
