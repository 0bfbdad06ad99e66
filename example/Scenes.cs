using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The host's part of the two scenes that the scripts load by build index, and of physics and the
/// devices: what the Unity editor's scenes, the physics engine and the controllers would provide.
/// </summary>
public static class Scenes {
    public static CharacterLogic[] players;
    public static CameraLogic cameraLogic;
    public static Image menuImage;
    public static CameraAnchor anchor;
    public static Lever lever;
    public static Cage cage;

    public static void Register () {
        Engine.scenes[0] = BuildLevel;
        Engine.scenes[1] = BuildRestart;
    }

    static void BuildLevel () {
        new GameObject("GameLogic").AddComponent<SingletonManager>();

        GameObject _camera = new GameObject("Main Camera") { tag = "MainCamera" };
        _camera.transform.position = new Vector3(0, 7, -7);
        _camera.transform.rotation = Quaternion.AngleAxis(45, Vector3.right);
        cameraLogic = _camera.AddComponent<CameraLogic>();
        _camera.AddComponent<VignetteAndChromaticAberration>();
        _camera.AddComponent<TonemappingColorGrading>();

        GameObject _menu = new GameObject("Menu");
        _menu.AddComponent<Canvas>();
        menuImage = Child(_menu, "Title", Vector3.zero).AddComponent<Image>();

        players = new CharacterLogic[2];
        for (int i = 0; i < players.Length; i++) {
            GameObject _body = new GameObject("Player " + i);
            _body.transform.position = new Vector3(i - 0.5f, 0, 0);
            players[i] = _body.AddComponent<CharacterLogic>();
            players[i].playerIndex = i;
            players[i].animator = _body.AddComponent<Animator>();
            _body.GetComponent<Rigidbody>().isKinematic = true;
            players[i].gripperObject = Child(_body, "Gripper", new Vector3(0, 0, 0.5f));
            players[i].gripperObject.AddComponent<TriggerCallbacker>();
        }

        GameObject _anchor = new GameObject("CameraAnchor");
        anchor = _anchor.AddComponent<CameraAnchor>();
        Child(_anchor, "Orientation", Vector3.zero).transform.rotation = Quaternion.AngleAxis(30, Vector3.up) * Quaternion.AngleAxis(45, Vector3.right);
        Child(_anchor, "SpawnSphere", new Vector3(0, 0, 1)).transform.localScale = new Vector3(2, 2, 2);

        GameObject _lever = new GameObject("Lever");
        _lever.transform.position = new Vector3(2, 0, 0);
        lever = _lever.AddComponent<Lever>();
        _lever.AddComponent<Collider>();
        _lever.GetComponent<Rigidbody>().isKinematic = true;
        _lever.GetComponent<Grippable>().canPreventMovement = true;
        HingeJoint _joint = _lever.GetComponent<HingeJoint>();
        _joint.limits = new JointLimits { min = -45, max = 45 };
        _joint.angle = -45;

        GameObject _cage = new GameObject("Cage");
        _cage.AddComponent<Animator>();
        cage = _cage.AddComponent<Cage>();
        cage.lever = lever;
    }

    static void BuildRestart () {
        new GameObject("GameLogic").AddComponent<SingletonManager>();
        new GameObject("Restart").AddComponent<LoadSceneOne>();
    }

    static GameObject Child (GameObject _parent, string _name, Vector3 _localPosition) {
        GameObject _child = new GameObject(_name);
        _child.transform.position = _parent.transform.position + _localPosition;
        _child.transform.SetParent(_parent.transform);
        return _child;
    }

    /// <summary>
    /// The trigger messages physics sends once the level stands: both characters are inside the
    /// anchor, each gripper touches the other character, and player 0's gripper touches the lever.
    /// </summary>
    public static void Touch () {
        foreach (CharacterLogic _player in players)
            anchor.gameObject.SendMessage("OnTriggerEnter", _player.GetComponent<Collider>());
        Reach(0, lever.gameObject);
        Reach(0, players[1].gameObject);
        Reach(1, players[0].gameObject);
    }

    public static void Reach (int _player, GameObject _other) {
        players[_player].gripperObject.SendMessage("OnTriggerEnter", _other.GetComponent<Collider>());
    }

    /// <summary>
    /// Holds or lets go of both grab buttons of a player's controller.
    /// </summary>
    public static void Grab (int _player, bool _down) {
        ReInput.players.GetPlayer(_player).SetButton("Left_Grab", _down);
        ReInput.players.GetPlayer(_player).SetButton("Right_Grab", _down);
    }

    /// <summary>
    /// Runs the frames of _seconds at 60 a second.
    /// </summary>
    public static void Run (float _seconds) {
        for (int i = 0; i < (int)System.Math.Round(_seconds * 60); i++)
            Engine.Frame(1 / 60f);
    }
}
