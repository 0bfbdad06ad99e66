/*
 * Keeps a grippable object on the straight segment from its start position to end, and pushes it
 * back toward the start when nobody holds it. Reaching the end snaps it there, makes the body
 * kinematic and raises OnActivate.
 */
using UnityEngine;

[RequireComponent(typeof(Grippable))]
public class Rail : MonoBehaviour
{
    public Transform end;

    Vector3 startPos;
    Vector3 toEnd;

    Grippable grippable;
    Rigidbody rigidbody;

    public delegate void OnActivateEventHandler(); public event OnActivateEventHandler OnActivate;

    public float goBackForce = 1;

    void Start() {
        startPos = transform.position;
        toEnd = end.position - startPos;

        grippable = GetComponent<Grippable>();
        rigidbody = GetComponent<Rigidbody>();

        isActivated = false;

        grippable.OnGotGrabbed += OnGrabbed;
        grippable.OnGotReleased += OnRelease;
    }

    void OnGrabbed(CharacterLogic _logic, int _grabCount) {

        if(_grabCount == 1 && !isActivated) {
            rigidbody.velocity = Vector3.zero;
        }
    }

    void OnRelease(CharacterLogic _logic, int _grabCount) {

        if (_grabCount == 0) {
            rigidbody.velocity = Vector3.zero;
        }
    }

    void Activate() {
        isActivated = true;
        rigidbody.isKinematic = true;
        if (OnActivate != null)
            OnActivate();
    }

    public bool isActivated { get; private set; }

    void LateUpdate() {
        Vector3 pos = transform.position - startPos;
        if (Vector3.Dot(pos, toEnd) > 0) {
            if (pos.sqrMagnitude > toEnd.sqrMagnitude) {
                transform.position = startPos + toEnd;
                Activate();
            } else {
                // Keeps the distance from the start but forces the direction onto the rail. For
                // example, toEnd (10,0,0) and offset (3,4,0) place the object at (5,0,0).
                float progress = Mathf.Clamp01(pos.magnitude / toEnd.magnitude);
                transform.position = startPos + toEnd * progress;
                if (!grippable.isBeingGrabbed && !isActivated) {
                    // A velocity change scaled by deltaTime, so the pull back toward the start
                    // adds up each frame while the object is released.
                    rigidbody.AddForce(toEnd.normalized * Time.deltaTime * -goBackForce, ForceMode.VelocityChange);
                }
            }
        } else if (!isActivated){
            // Anything behind the start snaps back to it until the rail is activated.
            transform.position = startPos;
        }
    }
}
