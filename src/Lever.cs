/*
 * Turns a gripped hinge into a lever with sound and events. Grabbing softens the hinge spring and
 * starts a looping sound whose Movement parameter follows how fast the angle changes. The last
 * release stiffens the spring again. Update acts only while that sound exists: it raises
 * OnLeverActivate when a held lever nears its upper limit. When an unheld lever falls back near
 * its lower limit, Update plays the fail sound, ends the loop and raises OnLeverRest.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(HingeJoint))]
[RequireComponent(typeof(Grippable))]
public class Lever : MonoBehaviour
{
    const string LEVER_EVENT = "event:/Object/Lever";
    FMOD.Studio.EventInstance leverTrack;

    const string LEVER_CLICK = "event:/Object/Lever_Lock";
    const string LEVER_FAIL = "event:/Object/Lever_Lock_Fail";

    HingeJoint joint;
    Grippable grippable;

    public delegate void OnLeverActivateEventHandler();
    public event OnLeverActivateEventHandler OnLeverActivate;
    public event OnLeverActivateEventHandler OnLeverRest;

    private bool __activated = false;
    /// <summary>
    /// The setter calls LeverActivated only on a false-to-true change, so holding the lever at the
    /// top raises OnLeverActivate once.
    /// </summary>
    public bool activated {
        get {
            return __activated;
        }
        private set {
            if (__activated != value) {
                __activated = value;
                if(__activated) {
                    LeverActivated();
                }
            }
        }
    }

    float prevAngle;

    void Start() {
        grippable = GetComponent<Grippable>();
        joint = GetComponent<HingeJoint>();

        grippable.OnGotGrabbed += OnGrab;
        grippable.OnGotReleased += OnRelease;
    }

    void Update() {
        if (leverTrack != null) {
            // Angle change since the last frame, scaled so that 5 degrees or more gives 1. For
            // example, a 2.5-degree move gives 0.5.
            float delta = Mathf.Clamp01(Mathf.Abs(prevAngle - joint.angle) / 5f);
            leverTrack.setParameterValue("Movement", delta);
            prevAngle = joint.angle;
            // StopSound sets leverTrack to null, which stops these updates until the next first
            // grab.
            if (prevAngle <= joint.limits.min + 10f && !grippable.isBeingGrabbed) {
                StopSound();
            }

            // Being within 20 degrees of the maximum while held counts as activated. Letting go or
            // moving down resets the flag, so a later push can activate the lever again.
            if (prevAngle >= joint.limits.max - 20f && grippable.isBeingGrabbed) {
                activated = true;
            } else {
                activated = false;
            }
        }
    }

    private void StopSound() {
        FMODUnity.RuntimeManager.PlayOneShot(LEVER_FAIL, transform.position);

        leverTrack.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        leverTrack.release();
        leverTrack = null;

        if (OnLeverRest != null) OnLeverRest();
    }

    void LeverActivated() {
        if (OnLeverActivate != null) OnLeverActivate();

        Debug.Log("ACTIVATE");

        FMODUnity.RuntimeManager.PlayOneShot(LEVER_CLICK, transform.position);
    }

    void OnGrab(CharacterLogic _grabber, int _grabCounter) {
        var spring = joint.spring;
        spring.spring = 1;
        joint.spring = spring;

        // Only the first grabber starts the sound, and only while none is playing, so a second
        // grab or a grab before the lever rests doesn't create another instance.
        if (_grabCounter == 1 && leverTrack == null) {
            leverTrack = FMODUnity.RuntimeManager.CreateInstance(LEVER_EVENT);

            var attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform);
            leverTrack.set3DAttributes(attributes);

            leverTrack.start();

            prevAngle = joint.angle;
        }
    }

    void OnRelease(CharacterLogic _grabber, int _grabCounter) {

        if (_grabCounter == 0) {
            var spring = joint.spring;
            spring.spring = 100;
            joint.spring = spring;
        }
    }
}
