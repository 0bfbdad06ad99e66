/*
 * Drives the camera from GameLogic's heartbeat state. Each frame it narrows the field of view,
 * deepens the vignette and drains saturation as heartProgression rises, then follows the players'
 * average position and eases toward a target rotation that anchors set. Heartbeat, death and
 * survival events, subscribed in Start, launch a shake with chromatic aberration, a darkening fade
 * and a brightening fade. Each coroutine handle is kept so that a repeated event restarts that
 * effect instead of stacking a second copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class CameraLogic : MonoBehaviour {

    float startingFOV;
    float endFOV;
    Camera camera;
    TonemappingColorGrading tonemapping;
    VignetteAndChromaticAberration vignette;

    float __cameraDistance;
    /// <summary>
    /// The distance is the base (10, set in Start), plus the player-spread modifier (0 to 10), plus
    /// any outside offset. For example, 10 + 4 + 0 gives 14 units behind the focus point.
    /// </summary>
    float cameraDistance {
        get {
            return __cameraDistance + cameraDistanceModifier + tempDistanceModifier;
        }
    }
    float cameraDistanceModifier;
    /// <summary>
    /// Public so other code can push the camera farther out or closer in without touching the
    /// spread-based modifier.
    /// </summary>
    public float tempDistanceModifier;

    Coroutine abberationShock;
    Coroutine deathFade;
    Coroutine successFade;

    Quaternion targetRotation = Quaternion.identity;

    void Start () {
        Singleton<GameLogic>.instance.OnHeartbeat += OnHeartbeat;
        Singleton<GameLogic>.instance.OnHeartbeatDeath += DeathFade;
        Singleton<GameLogic>.instance.OnHeartbeatSurvive += SuccessFade;

        camera = GetComponent<Camera>();
        vignette = GetComponent<VignetteAndChromaticAberration>();
        tonemapping = GetComponent<TonemappingColorGrading>(); 

        startingFOV = camera.fieldOfView;
        // The field of view is lerped toward 80% of its starting value as heartProgression grows.
        // For example, 60 narrows toward 48.
        endFOV = startingFOV * 0.8f;

        ResetOrientation(transform);

        __cameraDistance = 10;
    }

    /// <summary>
    /// Only records the goal rotation; DoRotation eases toward it over the following frames.
    /// </summary>
    public void ResetOrientation (Transform _transform) {
        targetRotation = _transform.rotation;
    }

    void SuccessFade () {
        if (successFade != null)
            StopCoroutine(successFade);

        successFade = StartCoroutine(OnLightFade());
    }

    /// <summary>
    /// The timer-driven value is (1 - p) * 10 + 1. So p = 0 gives 11, p = 0.5 gives 6, and the
    /// value is pinned to 1 once the timer reports completion.
    /// </summary>
    IEnumerator OnLightFade () {
        TimerOnce _timer = new TimerOnce(3.0f);
        while (!_timer.Tick(Time.deltaTime)) {
            AdjustTonemappingValue(((1.0f - _timer.GetProgression()) * 10.0f) + 1.0f);
            yield return new WaitForEndOfFrame();
        }

        AdjustTonemappingValue(1.0f);
        successFade = null;
    }

    void DeathFade () {
        if (deathFade != null)
            StopCoroutine(deathFade);

        deathFade = StartCoroutine(OnDarkFade());
    }

    /// <summary>
    /// Here the value follows p directly, rising from 0 toward 1 over three seconds, and ends
    /// pinned at 1.
    /// </summary>
    IEnumerator OnDarkFade () {
        TimerOnce _timer = new TimerOnce(3.0f);
        while (!_timer.Tick(Time.deltaTime)) {
            AdjustTonemappingValue(_timer.GetProgression());
            yield return new WaitForEndOfFrame();
        }

        AdjustTonemappingValue(1.0f);
        deathFade = null;
    }

    /// <summary>
    /// The settings are read out, one field is changed, and the whole settings value is assigned
    /// back, rather than being edited in place.
    /// </summary>
    void AdjustTonemappingValue (float _value) {
        TonemappingColorGrading.ColorGradingSettings _settings = tonemapping.colorGrading;
        _settings.basics.value = _value;
        tonemapping.colorGrading = _settings;
    }

    Vector3 GetVectorToCamera () {
        return -camera.transform.forward * cameraDistance;
    }

    /// <summary>
    /// Effects run first, then position, then rotation. Position uses the current forward vector,
    /// so rotating afterwards means this frame's move uses last frame's facing.
    /// </summary>
    void Update () {
        CameraAnticipation();
        CameraPosition();
        DoRotation();
    }

    void DoRotation () {
        // Slerp with a Time.deltaTime factor closes a fraction of the remaining angle each frame.
        // This gives an ease-out with no fixed end time.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime);
    }

    void CameraPosition () {
        Vector3 _center = Vector3.zero;

        if (Singleton<GameLogic>.instance.players != null) {
            float _dist = 0;
            // Stepping cameraDistance forward from the camera gives the point it is framing. Each
            // player's distance from that point feeds the spread: players 3 and 5 units away
            // average to 4, which is clamped into 0 to 10.
            Vector3 _reverse = camera.transform.position - GetVectorToCamera();
            foreach (Component _player in Singleton<GameLogic>.instance.players) {
                _center += _player.transform.position;

                _dist += (_player.transform.position - _reverse).magnitude;
            }
            
            _center /= Singleton<GameLogic>.instance.players.Length;
            _dist /= Singleton<GameLogic>.instance.players.Length;

            cameraDistanceModifier = Mathf.Clamp(_dist, 0, 10);
        }

        // The camera moves halfway toward the goal every frame, regardless of frame rate. When
        // players is null, the goal is offset from the world origin.
        camera.transform.position = Vector3.Lerp(camera.transform.position, _center + GetVectorToCamera(), 0.5f);
    }

    void CameraAnticipation () {
        // Mathf.Lerp clamps its factor, so heartProgression beyond 1 holds the narrowest field of
        // view. The vignette reaches 0.5 and saturation reaches 0 at a progression of 1.
        camera.fieldOfView = Mathf.Lerp(startingFOV, endFOV, Singleton<GameLogic>.instance.heartProgression);
        vignette.intensity = Singleton<GameLogic>.instance.heartProgression * 0.5f;

        SetSaturation(1.0f - Singleton<GameLogic>.instance.heartProgression);
    }

    void SetSaturation (float _saturation) {
        TonemappingColorGrading.ColorGradingSettings _settings = tonemapping.colorGrading;
        _settings.basics.saturation = _saturation;
        tonemapping.colorGrading = _settings;
    }

    /// <summary>
    /// Rotates a vector about world up by the camera's yaw, so stick input becomes camera-relative.
    /// With a yaw of 90, (0,0,1) becomes (1,0,0).
    /// </summary>
    public static Vector3 AdjustForCamera (Vector3 _vector) {
        return Quaternion.AngleAxis(Camera.main.transform.rotation.eulerAngles.y, Vector3.up) * _vector;
    }

    IEnumerator AbberationShock () {        
        // Ten jolts of up to 5 units each, with random aberration from 30 to 100. Each wait is
        // shorter than a frame, so the jolts land on successive frames while CameraPosition keeps
        // pulling the camera back.
        for (int i = 0;i < 10;i++) {
            vignette.chromaticAberration = Random.Range(30.0f, 100.0f);
            camera.transform.position += (Random.onUnitSphere * 5);
            yield return new WaitForSeconds(0.001f);
        }

        float _startAbberation = vignette.chromaticAberration;
        TimerOnce _timeToSettle = new TimerOnce(2.0f);
        while (!_timeToSettle.Tick(Time.deltaTime)) {
            float _progression = _timeToSettle.GetProgression();
            // Over two seconds, saturation goes from 4 to 1, aberration decays to 0 and the shake
            // shrinks from 1 unit to nothing. All three are then reset explicitly.
            SetSaturation(Mathf.Lerp(4, 1, _progression));
            vignette.chromaticAberration = Mathf.Lerp(_startAbberation, 0, _progression);
            camera.transform.position += (Random.onUnitSphere * ((1.0f - _progression) * 1.0f));
            yield return new WaitForEndOfFrame();
        }
        SetSaturation(1.0f);
        vignette.chromaticAberration = 0;
        abberationShock = null;
    }

    void OnHeartbeat () {
        if (abberationShock != null)
            StopCoroutine(abberationShock);

        abberationShock = StartCoroutine(AbberationShock());
    }
}
