/*
 * Plays a positioned FMOD footstep one-shot at this object's location.
 */
using UnityEngine;

public class Footsteps : MonoBehaviour {

    const string FOOTSTEP = "event:/Object/Footsteps";

    public void Footstep () {
        FMODUnity.RuntimeManager.PlayOneShot(FOOTSTEP, transform.position);
    }
}
