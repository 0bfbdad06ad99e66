/*
 * A GameLogic.ILogic whose only action is setting the heartbeat duration to 12 on entry.
 */
using UnityEngine;

public class GameFlow : GameLogic.ILogic {

    public void Update () {}
    public void OnEnter () {
        Singleton<GameLogic>.instance.SetHeartbeatDuration(12);
    }
    public void OnExit () { }
}
