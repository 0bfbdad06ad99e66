/*
 * When a character enters this trigger, sets the camera's target rotation from the first child and
 * passes the second child's position and x scale to GameLogic's spawn sphere.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour {

    Transform anchor;
    GameObject spawnSphere;

    // Use this for initialization
    void Start () {
        anchor = transform.GetChild(0);
        spawnSphere = transform.GetChild(1).gameObject;
    }

    void OnTriggerEnter (Collider _enter) {
        if (_enter.GetComponent<CharacterLogic>() != null) {
            FindObjectOfType<CameraLogic>().ResetOrientation(anchor);
            Singleton<GameLogic>.instance.SetSpawnSphere(spawnSphere.transform.position, spawnSphere.transform.localScale.x);
        }
    }
}
