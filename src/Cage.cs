/*
 * Raises and lowers a cage by firing Animator triggers when its assigned lever is activated or
 * returns to rest.
 */
using UnityEngine;

public class Cage : MonoBehaviour {

    public Lever lever;
    Animator animator;

    // Use this for initialization
    void Start () {
        animator = GetComponent<Animator>();
        lever.OnLeverActivate += GoUp;
        lever.OnLeverRest += GoDown;
	}

    void GoUp () {
        animator.SetTrigger("Up");
    }

    void GoDown () {
        animator.SetTrigger("Down");
    }
}
