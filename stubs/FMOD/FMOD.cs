// Stand-in for FMOD Studio's Unity integration (FMOD, FMOD.Studio, FMODUnity).
// Not FMOD's code: written from what the game's scripts call. It plays no sound; it keeps what it was
// asked (the one-shots with their positions, and each event instance's state) for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD {

    public struct ATTRIBUTES_3D {
        public Vector3 position;
    }
}

namespace FMOD.Studio {

    public enum STOP_MODE {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public class EventInstance {
        public readonly string path;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public ATTRIBUTES_3D attributes;
        public bool playing { get; private set; }
        public bool released { get; private set; }

        public EventInstance (string _path) {
            path = _path;
        }

        public void set3DAttributes (ATTRIBUTES_3D _attributes) { attributes = _attributes; }
        public void start () { playing = true; }
        public void stop (STOP_MODE _mode) { playing = false; }
        public void release () { released = true; }
        public void setParameterValue (string _name, float _value) { parameters[_name] = _value; }
    }
}

namespace FMODUnity {

    public static class RuntimeManager {
        public static readonly List<KeyValuePair<string, Vector3>> oneShots = new List<KeyValuePair<string, Vector3>>();
        public static readonly List<FMOD.Studio.EventInstance> instances = new List<FMOD.Studio.EventInstance>();

        public static void PlayOneShot (string _path, Vector3 _position) {
            oneShots.Add(new KeyValuePair<string, Vector3>(_path, _position));
        }

        public static FMOD.Studio.EventInstance CreateInstance (string _path) {
            FMOD.Studio.EventInstance _instance = new FMOD.Studio.EventInstance(_path);
            instances.Add(_instance);
            return _instance;
        }
    }

    public static class RuntimeUtils {
        public static FMOD.ATTRIBUTES_3D To3DAttributes (Transform _transform) {
            return new FMOD.ATTRIBUTES_3D { position = _transform.position };
        }
    }
}
