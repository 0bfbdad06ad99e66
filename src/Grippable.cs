/*
 * Counts how many characters hold this object. Each grab and release is reported to subscribers
 * such as levers, rails and walls, along with the updated count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class Grippable : MonoBehaviour {

    public delegate void OnGotGrabbedEventHandler(CharacterLogic _character, int _grabCounter);
    public event OnGotGrabbedEventHandler OnGotGrabbed;
    public event OnGotGrabbedEventHandler OnGotReleased;

    public bool isBeingGrabbed { get; private set; }

    int grabCounter = 0;

    public bool canPreventMovement = false;

    public float grabSpeed = 0.3f;

    [NonSerialized]
    public bool canGrip = true;

    public List<CharacterLogic> grabbingCharacters = new List<CharacterLogic>();

    void Start() {
        isBeingGrabbed = false;
    }

    public void GetGrabbed(CharacterLogic _character) {
        grabCounter++;
        // isBeingGrabbed is updated before the event, so handlers see the new state. The count
        // passed is 1 on the first grab and 0 after the last release, which is what subscribers
        // test for.
        isBeingGrabbed = grabCounter > 0;
        grabbingCharacters.Add(_character);

        if (OnGotGrabbed != null) {
            OnGotGrabbed(_character, grabCounter);
        }
    }

    public void GotReleased(CharacterLogic _character) {
        grabCounter--;
        isBeingGrabbed = grabCounter > 0; 
        grabbingCharacters.Remove(_character);

        if (OnGotReleased != null) {
            OnGotReleased(_character, grabCounter);
        }
    }
}
