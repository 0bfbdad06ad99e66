/*
 * Second menu stage, run by GameLogic. On entry it pulls the camera in and spawns the help canvas,
 * fading its images in over 3 units and then out over 8. Its heartbeat handler makes the
 * restart-or-continue check once per beat. Coroutines run on GameLogic's manager MonoBehaviour
 * because this class is not a component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Second menu stage: shows the help canvas and, on the next heartbeat, moves to GAME, or restarts
/// if anyone is not gripping.
/// </summary>
public class Menu2Flow : GameLogic.ILogic {

    GameObject helpCanvasPrefab;
    GameObject helpCanvas;
    Canvas canvas;
    Image[] images;
    /// <summary>
    /// Each image's alpha as authored in the prefab; these are the fade targets.
    /// </summary>
    float[] origAlpha;

    public void OnEnter() {
        Camera.main.GetComponent<CameraLogic>().tempDistanceModifier = -3;
        Singleton<GameLogic>.instance.OnHeartbeat += Heartbeat;

        helpCanvasPrefab = Resources.Load("HelpCanvas") as GameObject;
        helpCanvas = GameObject.Instantiate(helpCanvasPrefab);

        canvas = helpCanvas.GetComponent<Canvas>();

        images = canvas.GetComponentsInChildren<Image>();
        origAlpha = new float[images.Length];

        for (int i = 0; i < images.Length; i++) {
            origAlpha[i] = images[i].color.a;
        }

        Singleton<GameLogic>.instance.monoBehaviour.StartCoroutine(DoFadeIn());
    }

    void Heartbeat() {
        foreach(CharacterLogic logic in Singleton<GameLogic>.instance.players) {
            // Any player not gripping restarts the whole game and skips the stage change. This
            // checks for gripping anything, not only another player.
            if (!logic.gripper.isGripping) {
                SingletonManager.RestartGame();
                return;
            }
        }

        Singleton<GameLogic>.instance.ChangeStage(GameLogic.Stage.GAME);
    }

    IEnumerator DoFadeIn() {

        float _timeLeft = 3;
        TimerOnce _timer = new TimerOnce(_timeLeft);
        while (!_timer.Tick(Time.deltaTime)) {
            // Alpha rises from 0 to each image's original value as the timer progresses; the
            // fade-out is started once this loop ends.
            for (int i = 0; i < origAlpha.Length; i++) {
                Color c = images[i].color;
                c.a = Mathf.Lerp(0, origAlpha[i], _timer.GetProgression());
                images[i].color = c;
            }

            yield return new WaitForEndOfFrame();
        }

        Singleton<GameLogic>.instance.monoBehaviour.StartCoroutine(DoFadeOut());
    }

    IEnumerator DoFadeOut() {
        float _timeLeft = 8;
        TimerOnce _timer = new TimerOnce(_timeLeft);
        while (!_timer.Tick(Time.deltaTime)) {
            for (int i = 0; i < origAlpha.Length; i++) {
                Color c = images[i].color;
                c.a = Mathf.Lerp(origAlpha[i], 0, _timer.GetProgression());
                images[i].color = c;
            }

            yield return new WaitForEndOfFrame();
        }
    }


    /// <summary>
    /// Runs every frame, so the drag trigger is set continuously and isGrabbing mirrors the live
    /// grip.
    /// </summary>
    public void Update() {
        foreach(CharacterLogic logic in Singleton<GameLogic>.instance.players) {
            logic.animator.SetTrigger("DragPerson");
            logic.animator.SetBool("isGrabbing", logic.gripper.isGripping);
        }
    }

    public void OnExit() {
        // Without this, the restart-or-GAME check would keep running on every beat during the
        // game.
        Singleton<GameLogic>.instance.OnHeartbeat -= Heartbeat;

        Camera.main.GetComponent<CameraLogic>().tempDistanceModifier = 0;

        foreach (CharacterLogic logic in Singleton<GameLogic>.instance.players) {
            logic.animator.ResetTrigger("DragPerson");
        }
    }
}
