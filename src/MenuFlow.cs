/*
 * First menu stage. It waits until every player grips another player, then fades the scene
 * canvas's images out until just after the next heartbeat and switches to MENU2. Letting go at any
 * point cancels the fade and restores the original alphas.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MenuFlow : GameLogic.ILogic {

    public void Update() {
        ready = true;
        foreach (CharacterLogic logic in Singleton<GameLogic>.instance.players) {
            // With no players the loop never runs, and ready stays true.
            ready &= logic.gripper.isGrippingObject && logic.gripper.grippingObject.gameObject.GetComponent<CharacterLogic>() != null;
            logic.animator.SetTrigger("DragPerson");
            logic.animator.SetBool("isGrabbing", true);
        }
        if (ready) {
            // fadeCoroutine guards against starting a second fade on later ready frames.
            if(fadeCoroutine == null) {
                fadeCoroutine = Singleton<GameLogic>.instance.monoBehaviour.StartCoroutine(DoFade());
            }
        } else {
            if(fadeCoroutine != null) {
                Singleton<GameLogic>.instance.monoBehaviour.StopCoroutine(fadeCoroutine);
                CancelFade();
                fadeCoroutine = null;
            }
        }
    }
    Canvas canvas;
    Image[] images;
    float[] origAlpha;

    bool ready;
    float targetAlpha = 1f;
    Coroutine fadeCoroutine;

    void CancelFade() {
        for (int i = 0; i < origAlpha.Length; i++) {
            Color c = images[i].color;
            c.a = origAlpha[i];
            images[i].color = c;
        }
    }

    IEnumerator DoFade() {
        // Time left in the current beat plus 0.5. For example, duration 8 at time 5 gives 3.5, so
        // MENU2 begins half a unit after the beat.
        float _timeLeft = Singleton<GameLogic>.instance.timer.duration - Singleton<GameLogic>.instance.timer.time + 0.5f;
        TimerOnce _timer = new TimerOnce(_timeLeft);
        while(!_timer.Tick(Time.deltaTime)) {
            for(int i = 0; i < origAlpha.Length; i++) {
                Color c = images[i].color;
                c.a = Mathf.Lerp(origAlpha[i], 0, _timer.GetProgression());
                images[i].color = c;
            }

            yield return new WaitForEndOfFrame();
        }

        Singleton<GameLogic>.instance.ChangeStage(GameLogic.Stage.MENU2);
    }

    public void OnEnter() {
        // Uses whichever Canvas FindObjectOfType returns, before the MENU2 help canvas exists.
        canvas = GameObject.FindObjectOfType<Canvas>();

        images = canvas.GetComponentsInChildren<Image>();
        origAlpha = new float[images.Length];

        for(int i=0;i<images.Length;i++) {
            origAlpha[i] = images[i].color.a;
        }
    }

    public void OnExit() {
        foreach (CharacterLogic logic in Singleton<GameLogic>.instance.players) {
            logic.animator.ResetTrigger("DragPerson");
        }
    }
}
