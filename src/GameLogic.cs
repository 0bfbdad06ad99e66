/*
 * Runs the repeating heartbeat and switches between the game's stages. A Timer measures each beat.
 * Update fires time-keyed handler groups as the timer passes their keys, and when Tick returns
 * true it flushes the remaining groups, calls Heartbeat and resets. In the GAME stage, Heartbeat
 * judges survival by whether every player grips another player, then either spawns an impact
 * effect or respawns everyone. Each frame, players who have fallen are respawned first, then the
 * current ILogic stage, chosen through ChangeStage, is updated.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class GameLogic : Singleton<GameLogic>
{
    public enum Stage
    {
        MENU,
        MENU2,
        GAME
    }

    public Stage stage;

    Dictionary<Stage, ILogic> gameStages = new Dictionary<Stage, ILogic>();

    public delegate void OnHeartbeatEventHandler();
    public event OnHeartbeatEventHandler OnHeartbeat;
    public event OnHeartbeatEventHandler OnHeartbeatDeath;
    public event OnHeartbeatEventHandler OnHeartbeatSurvive;
    public event OnHeartbeatEventHandler OnTutorialEnd;

    /// <summary>
    /// Handler groups keyed by time into the beat, kept in ascending order so Update can walk them
    /// with eventIndex. Each handler has an anchor flag: true keeps its time fixed when the
    /// duration changes, false keeps its distance from the end.
    /// </summary>
    List<KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>>> heartbeatEvents = new List<KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>>>();

    public CharacterLogic[] players;

    const float minDistanceOfSurvival = 1.5f;

    SpawnInfo spawnInfo;

    public float heartProgression {
        get {
            return timer.GetProgression();
        }
    }
    public Timer timer { get; private set; }
    public MonoBehaviour monoBehaviour {
        get {
            return Singleton.GetManager();
        }
    }

    void Start() {
        gameStages.Add(Stage.MENU, new MenuFlow());
        gameStages.Add(Stage.MENU2, new Menu2Flow());
        gameStages.Add(Stage.GAME, new GameFlow());

        gameStages[stage].OnEnter();

        impactPlayers = Resources.Load("VFX/VFX_Impact_Players") as GameObject;

        // Sorted by playerIndex so players[0] and players[1] are stable; MusicManager
        // indexes exactly these two.
        players = UnityEngine.Object.FindObjectsOfType<CharacterLogic>().OrderBy(x => x.playerIndex).ToArray();
    }

    /// <summary>
    /// Exits the current stage before switching, so its unsubscriptions and resets finish before
    /// the new stage's OnEnter runs.
    /// </summary>
    public void ChangeStage(Stage _stage) {
        gameStages[stage].OnExit();
        stage = _stage;
        gameStages[stage].OnEnter();
    }

    public void RegisterHeartbeatHandler(float _time, OnHeartbeatEventHandler _handler, bool _anchorOnStart) {
        // Groups are matched by exact float equality. When none matches, Find returns a default
        // pair with a null Value, and a new group is started.
        List<KeyValuePair<OnHeartbeatEventHandler, bool>> list = heartbeatEvents.Find(x => x.Key == _time).Value;
        if (list == null) {
            list = new List<KeyValuePair<OnHeartbeatEventHandler, bool>>();
            heartbeatEvents.Add(new KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>>(_time, list));
        }
        list.Add(new KeyValuePair<OnHeartbeatEventHandler, bool>(_handler, _anchorOnStart));
        heartbeatEvents = heartbeatEvents.OrderBy(x => x.Key).ToList();
    }

    public void UnregisterHeartbeatHandler(OnHeartbeatEventHandler _handler) {
        // Only the first group holding the handler is cleaned. An emptied group stays in the list
        // and fires nothing.
        KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>> group = heartbeatEvents.Find(x => x.Value.Find(y => y.Key == _handler).Key != null);
        if (group.Value != null) {
            group.Value.RemoveAll(x => x.Key == _handler);
        }
    }

    public float GetAdjustedProgression(float _startTime, float _endTime) {
        // Fraction of the way from _startTime to _endTime, clamped to 0..1. For example, start 0,
        // end 7.5 and time 3 give 0.4, and any time past 7.5 gives 1.
        return Mathf.Clamp01((timer.time - _startTime) / (_endTime - _startTime));
    }

    public void SetHeartbeatDuration(float _duration) {
        float origDuration = timer.duration;

        timer.SetDuration(_duration);

        // Snapshot the groups before clearing, because ReAnchorHandlers re-adds every handler into
        // the cleared list through RegisterHeartbeatHandler.
        List<KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>>> tempList = heartbeatEvents.ToList();

        heartbeatEvents.Clear();

        ReAnchorHandlers(tempList, origDuration);
    }

    public void SetSpawnSphere(Vector3 _pos, float _radius) {
        spawnInfo = new SpawnInfo(_pos, _radius);
    }

    void ReAnchorHandlers(List<KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>>> _events, float _oldDuration) {
        foreach (KeyValuePair<float, List<KeyValuePair<OnHeartbeatEventHandler, bool>>> pair in _events) {
            foreach (KeyValuePair<OnHeartbeatEventHandler, bool> handlerPair in pair.Value) {
                if (handlerPair.Value) {
                    RegisterHeartbeatHandler(pair.Key, handlerPair.Key, handlerPair.Value);
                } else {
                    // Unanchored handlers keep their distance from the end. A handler at 7.5 in an
                    // old 8-unit beat moves to 9.5 in a new 10-unit beat.
                    float distFromEnd = _oldDuration - pair.Key;
                    RegisterHeartbeatHandler(timer.duration - distFromEnd, handlerPair.Key, handlerPair.Value);
                }
            }
        }
    }

    int eventIndex = 0;
    public override void Update() {
        // At most one group fires per frame, so groups that fall due in the same frame run over
        // consecutive frames; groups still left when the beat ends fire before the index resets.
        if(eventIndex < heartbeatEvents.Count) {
            if(heartbeatEvents[eventIndex].Key <= timer.time) {
                foreach (KeyValuePair<OnHeartbeatEventHandler, bool> handlerPair in heartbeatEvents[eventIndex].Value) {
                    handlerPair.Key();
                }
                eventIndex++;
            }
        }

        if(timer.Tick(Time.deltaTime)) {
            // Fires every group not yet reached whose key is within the duration, so none is lost
            // at the wrap. Groups keyed past the duration are not fired by this loop.
            for (; eventIndex < heartbeatEvents.Count && heartbeatEvents[eventIndex].Key <= timer.duration; eventIndex++) {
                foreach (KeyValuePair<OnHeartbeatEventHandler, bool> handlerPair in heartbeatEvents[eventIndex].Value) {
                    handlerPair.Key();
                }
            }
            eventIndex = 0;
            Heartbeat();
            // Raised after every beat, not only the first.
            if(OnTutorialEnd != null) {
                OnTutorialEnd();
            }
        }

        foreach(CharacterLogic logic in players) {
            // spawnInfo is set only by SetSpawnSphere, so SetSpawnSphere must be called before a
            // player can fall or a death beat can occur.
            if(logic.transform.position.y < -20) {
                spawnInfo.GenerateSpawnPosition(logic);
            }
        }

        gameStages[stage].Update();
    }

    GameObject impactPlayers;

    void Heartbeat() {
        bool bothGripping = true;

        for (int i = 0; i < players.Length; i++) {
            // A player counts only if it grips an object that carries a CharacterLogic, which is
            // another player. The scan stops at the first failure.
            bothGripping &= players[i].gripper.grippingObject != null && players[i].gripper.grippingObject.gameObject.GetComponent<CharacterLogic>();
            if (!bothGripping)
                break;
        }

        // Outside the GAME stage every beat counts as survived. The impact effect appears at the
        // players' average position.
        if (bothGripping || stage != GameLogic.Stage.GAME) {
            Vector3 pos = Vector3.zero;
            foreach (var player in players) {
                pos += player.transform.position;
            }
            pos /= players.Length;

            UnityEngine.Object.Instantiate(impactPlayers, pos, Quaternion.identity);

            Debug.Log("SURVIVE");

            if (OnHeartbeatSurvive != null)
                OnHeartbeatSurvive();
        } else {
            Debug.Log("DEAD");

            // Each player is dropped into the spawn sphere, which also releases its grip, and is
            // held by StopForSeconds(3f).
            foreach(CharacterLogic logic in players) {
                spawnInfo.GenerateSpawnPosition(logic);
                logic.StopForSeconds(3f);
            }
            if(OnHeartbeatDeath != null)
                OnHeartbeatDeath();
        }

        // Fires after the survive or death handling, so subscribers already see the respawned
        // players.
        if (OnHeartbeat != null)
            OnHeartbeat();
    }

    /// <summary>
    /// Creates and resets the 8-unit timer, then defers Start to the manager's MonoBehaviourOnStart
    /// event, so the timer exists by the time Start runs.
    /// </summary>
    protected override void Setup(out bool _needsUpdate) {
        _needsUpdate = true;
        timer = new Timer(8f);
        timer.Reset();
        Singleton.GetManager().MonoBehaviourOnStart += Start;
    }

    /// <summary>
    /// Stage contract: OnEnter runs when the stage becomes current, Update runs once per
    /// GameLogic.Update, and OnExit runs before the next stage's OnEnter.
    /// </summary>
    public interface ILogic
    {
        void OnEnter();
        void Update();
        void OnExit();
    }

    class SpawnInfo
    {
        Vector3 position;
        float radius;

        public SpawnInfo(Vector3 _position, float _radius) {
            position = _position;
            radius = _radius;
        }

        public void GenerateSpawnPosition(CharacterLogic _logic) {
            Vector2 rand = UnityEngine.Random.insideUnitCircle;
            // Picks a uniform point in a horizontal disk of the given radius around position,
            // keeping position's height, then makes the player let go.
            _logic.transform.position = new Vector3(rand.x, 0, rand.y) * radius + position;
            _logic.gripper.OnStopGrip();
        }
    }
}
