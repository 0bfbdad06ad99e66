/*
 * Lets the wall's rigidbody move only while every listed grip is held. After each grab or release
 * it checks all grips and makes the body kinematic unless all are held. It also sets
 * canPreventMovement on the grips exactly when the wall is locked.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Wall : MonoBehaviour
{
    Rigidbody rigidbody;

    public Grippable[] wallGrips = new Grippable[0];

    void Start() {
        rigidbody = GetComponent<Rigidbody>();

        for(int i=0;i<wallGrips.Length;i++) {
            wallGrips[i].OnGotGrabbed += CheckCanRotate;
            wallGrips[i].OnGotReleased += CheckCanRotate;
        }
    }

    private void CheckCanRotate(CharacterLogic _logic, int _grabCount) {
        bool canRotate = true;
        foreach(var grip in wallGrips) {
            canRotate &= grip.isBeingGrabbed;
            if (!canRotate)
                break;
        }

        foreach (var grip in wallGrips) {
            grip.canPreventMovement = !canRotate;
        }

        rigidbody.isKinematic = !canRotate;
    }
}
