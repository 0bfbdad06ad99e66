/*
 * Plays the 3D gate sound at the gate's position on start and ramps its Movement parameter with
 * the progression of a one-unit timer. It then stops the sound with a fade-out and releases the
 * instance.
 */
using UnityEngine;
using System.Collections;

using System;

public class Gate : MonoBehaviour {
    const string GATE = "event:/Object/Gate";
    FMOD.Studio.EventInstance gateTrack;

    void Start() {
        gateTrack = FMODUnity.RuntimeManager.CreateInstance(GATE);
        gateTrack.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        gateTrack.start();

        StartCoroutine(StopAfterTime());
    }

    IEnumerator StopAfterTime() {
        TimerOnce _timer = new TimerOnce(1);
        while(!_timer.Tick(Time.deltaTime)) {
            gateTrack.setParameterValue("Movement", _timer.GetProgression());
            yield return new WaitForEndOfFrame();
        }

        gateTrack.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        gateTrack.release();
    }
}
