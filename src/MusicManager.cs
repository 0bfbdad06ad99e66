/*
 * Plays the ambient loop and the heartbeat impact sounds in step with GameLogic's timer. Half a
 * unit before each beat ends, it cuts the ambient track and plays a survive or die impact. The
 * ambient track restarts on the beat itself.
 */
using UnityEngine;

public class MusicManager : Singleton<MusicManager> {
    public const string AMBIENT_TRACK = "event:/Textures/Ambient";
    FMOD.Studio.EventInstance ambientTrack;

    public const string IMPACT_ALIVE = "event:/Textures/Impacts_Survive";
    public const string IMPACT_DIE = "event:/Textures/Impacts_Die";

    protected override void Setup(out bool _needsUpdate) {
        _needsUpdate = true;

        Singleton.GetManager().MonoBehaviourOnStart += Start;
    }

    void Start() {
        // Unanchored, so if the beat duration changes, this handler stays half a unit before the
        // end.
        Singleton<GameLogic>.instance.RegisterHeartbeatHandler(Singleton<GameLogic>.instance.timer.duration - 0.5f, OnPreHeartbeat, false);
        Singleton<GameLogic>.instance.OnHeartbeat += OnHeartbeat;
        Singleton<GameLogic>.instance.OnTutorialEnd += OnTutorialEnd;
        ambientTrack = FMODUnity.RuntimeManager.CreateInstance(AMBIENT_TRACK);
        ambientTrack.start();

        ambientTrack.setParameterValue("MENU", 1);
    }

    void OnTutorialEnd() {
        ambientTrack.setParameterValue("MENU", 0);
    }

    void OnPreHeartbeat() {
        ambientTrack.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        FMOD.Studio.EventInstance impact;
        // Compares squared distance with 5 squared. For example, players 4 apart give 16, which
        // picks the survive sound. This choice is separate from GameLogic's grip-based verdict.
        float distance = (Singleton<GameLogic>.instance.players[0].transform.position - Singleton<GameLogic>.instance.players[1].transform.position).sqrMagnitude;
        if (distance <= 5f * 5f) {
            impact = FMODUnity.RuntimeManager.CreateInstance(IMPACT_ALIVE);
        } else {
            impact = FMODUnity.RuntimeManager.CreateInstance(IMPACT_DIE);
        }

        impact.setParameterValue("MENU", Singleton<GameLogic>.instance.stage != GameLogic.Stage.GAME ? 1f : 0f);

        impact.start();
        // Released right after start, so FMOD frees the instance once it finishes playing.
        impact.release();
    }

    void OnHeartbeat() {
        ambientTrack.start();
    }

    public override void Update() {

        // Rise reaches 1 half a unit before the end and stays there. For example, time 3.75 of an
        // 8-unit beat gives 0.5.
        ambientTrack.setParameterValue("Rise", Singleton<GameLogic>.instance.GetAdjustedProgression(0, Singleton<GameLogic>.instance.timer.duration - 0.5f));
    }
}
