/*
 * Turns two grab buttons into grab and release of whatever gripper-trigger object was last seen. A
 * grip starts only while both buttons are held, and it stops when either is released. While
 * gripping, the held rigidbody is pulled horizontally toward the gripper every frame. It tells the
 * Grippable and its listeners, which include CharacterLogic's speed change, when a grip begins and
 * ends.
 */
using UnityEngine;
using Rewired;

public class GripperLogic {

    GameObject gripperObject;
    Player player;

    CharacterLogic characterLogic;

    public delegate void OnObjectGrippedEventHandler ();
    public event OnObjectGrippedEventHandler OnObjectGripped;
    public event OnObjectGrippedEventHandler OnObjectStopGripped;

    bool __leftGrip;
    bool leftGrip {
        get {
            return __leftGrip;
        }
        // The grip starts when this change completes a two-button hold. It stops when this button
        // is released while the other is still down. If both are released in one frame, the left
        // release stops the grip and the right release then does nothing.
        set {
            if (__leftGrip != value) {
                __leftGrip = value;
                if (isGripping) {
                    OnStartGrip();
                } else if (__rightGrip) {
                    OnStopGrip();
                }
            }
        }
    }

    bool __rightGrip;
    bool rightGrip {
        get {
            return __rightGrip;
        }
        set {
            if (__rightGrip != value) {
                __rightGrip = value;
                if (isGripping) {
                    OnStartGrip();
                } else if (__leftGrip) {
                    OnStopGrip();
                }
            }
        }
    }

    public bool isGripping {
        get {
            return leftGrip && rightGrip;
        }
    }

    public bool isGrippingObject {
        get {
            // A two-button hold with nothing in range counts as gripping but not as holding an
            // object.
            return isGripping && grippingObject != null;
        }
    }

    /// <summary>
    /// Caches the target's Rigidbody and Grippable once at grab time, so CheckGrip and the release
    /// path need no lookups.
    /// </summary>
    public class GrippedObject {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        public Grippable grippable;

        public GrippedObject (GameObject _go) {
            gameObject = _go;
            rigidbody = gameObject.GetComponent<Rigidbody>();
            grippable = gameObject.GetComponent<Grippable>();
        }
    }

    public GrippedObject grippingObject;
    GameObject potentialGripObject;

    public GripperLogic (CharacterLogic _characterLogic, GameObject _gripperObject, Player _player) {
        characterLogic = _characterLogic;
        gripperObject = _gripperObject;
        player = _player;

        // The gripper object needs a TriggerCallbacker, whose trigger events are routed here to
        // track the grab candidate.
        TriggerCallbacker _cb = gripperObject.GetComponent<TriggerCallbacker>();
        _cb.onTriggerEnterPassthrough = OnTriggerEnter;
        _cb.onTriggerExitPassthrough = OnTriggerExit;
    }

    public void Update () {
        // The button setters fire grip start or stop during these assignments, before CheckGrip
        // runs.
        leftGrip = player.GetButton("Left_Grab");
        rightGrip = player.GetButton("Right_Grab");
        CheckGrip();
    }

    void CheckGrip () {
        if (grippingObject != null) {
            Vector3 vec = (gripperObject.transform.position - grippingObject.gameObject.transform.position);
            vec.y = 0;
            // The horizontal offset from object to gripper is capped at 5 and added as a velocity
            // change every frame. An object 3 units away gains 3 units per second toward the
            // gripper each frame.
            vec = Vector3.ClampMagnitude(vec, 5);
            grippingObject.rigidbody.AddForce(vec, ForceMode.VelocityChange);
        }
    }
    void OnStartGrip () {
        if (potentialGripObject != null) {
            // The candidate is the last valid object to enter the trigger. With none present, a
            // two-button hold grabs nothing and raises no event.
            grippingObject = new GrippedObject(potentialGripObject);

            if (potentialGripObject.GetComponent<CharacterLogic>() != null) {
                characterLogic.animator.SetTrigger("DragPerson");
            }

            grippingObject.grippable.GetGrabbed(characterLogic);

            if (OnObjectGripped != null)
                OnObjectGripped();
        }
    }

    public void OnStopGrip () {
        if (grippingObject != null) {
            // The Grippable is told of the release before the reference is dropped, and listeners
            // are notified after.
            grippingObject.grippable.GotReleased(characterLogic);
            grippingObject = null;

            if (OnObjectStopGripped != null)
                OnObjectStopGripped();
        }
    }

    bool CanGrip (GameObject _obj) {
        Grippable _grip = _obj.GetComponent<Grippable>();
        // Requires a grip-enabled Grippable and excludes this gripper's own character.
        return _grip != null && _obj != characterLogic.gameObject && _grip.canGrip;
    }

	void OnTriggerEnter (Collider _collider) {
        if (CanGrip(_collider.gameObject)) {
            potentialGripObject = _collider.gameObject;
        }
    }

    void OnTriggerExit (Collider _collider) {
        // The candidate is cleared only when the object leaving is the current candidate. If a
        // different one entered later, that newer candidate is kept.
        if (CanGrip(_collider.gameObject) && _collider.gameObject == potentialGripObject) {
            potentialGripObject = null;
        }
    }
}
