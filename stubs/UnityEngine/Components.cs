// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): the built-in components the scripts use.
// Not Unity's code: they hold the values the scripts set and read. There is no physics simulation,
// collision detection, joint, animation, particle or rendering: the host sets what those would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    /// <summary>
    /// Position and rotation are kept relative to the parent, so a child follows its parent.
    /// </summary>
    public class Transform : Component {
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position {
            get {
                return parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            }
            set {
                localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
            }
        }

        public Quaternion rotation {
            get {
                return parent == null ? localRotation : parent.rotation * localRotation;
            }
            set {
                localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
            }
        }

        /// <summary>
        /// Setting a zero vector leaves the rotation as it is.
        /// </summary>
        public Vector3 forward {
            get {
                return rotation * Vector3.forward;
            }
            set {
                if (value.sqrMagnitude > 0)
                    rotation = Quaternion.LookRotation(value);
            }
        }

        public Vector3 eulerAngles {
            get {
                return rotation.eulerAngles;
            }
        }

        public Transform GetChild (int _index) {
            return children[_index];
        }

        /// <summary>
        /// Keeps the world position and rotation.
        /// </summary>
        public void SetParent (Transform _parent) {
            Vector3 _position = position;
            Quaternion _rotation = rotation;
            if (parent != null)
                parent.children.Remove(this);
            parent = _parent;
            if (parent != null)
                parent.children.Add(this);
            position = _position;
            rotation = _rotation;
        }
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60;

        /// <summary>
        /// The first camera tagged MainCamera.
        /// </summary>
        public static Camera main {
            get {
                return FindObjectsOfType<Camera>().FirstOrDefault(x => x.gameObject.tag == "MainCamera");
            }
        }
    }

    public class Canvas : Behaviour {
    }

    /// <summary>
    /// Keeps the parameters it is given; a trigger stays set until ResetTrigger.
    /// </summary>
    public class Animator : Behaviour {
        public readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetTrigger (string _name) { triggers.Add(_name); }
        public void ResetTrigger (string _name) { triggers.Remove(_name); }
        public void SetBool (string _name, bool _value) { bools[_name] = _value; }
        public bool GetBool (string _name) { return bools.GetValueOrDefault(_name); }
        public void SetFloat (string _name, float _value) { floats[_name] = _value; }
        public float GetFloat (string _name) { return floats.GetValueOrDefault(_name); }
    }

    public enum ForceMode {
        VelocityChange
    }

    /// <summary>
    /// The engine moves a non-kinematic body by its velocity each frame; there is no gravity, drag
    /// or collision.
    /// </summary>
    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool isKinematic;

        public void AddForce (Vector3 _force, ForceMode _mode) {
            if (!isKinematic)
                velocity += _force;
        }
    }

    public class Collider : Component {
        public Rigidbody attachedRigidbody {
            get {
                return GetComponent<Rigidbody>();
            }
        }
    }

    public class CharacterController : Collider {
        public bool isGrounded = true;
        public Vector3 velocity { get; private set; }

        public void Move (Vector3 _motion) {
            transform.position += _motion;
            velocity = _motion / Time.deltaTime;
        }
    }

    public class ControllerColliderHit {
        public Collider collider;
        public Vector3 moveDirection;
    }

    public struct JointLimits {
        public float min, max;
    }

    public struct JointSpring {
        public float spring;
    }

    /// <summary>
    /// The host sets angle; nothing turns the joint.
    /// </summary>
    public class HingeJoint : Component {
        public float angle;
        public JointLimits limits;
        public JointSpring spring;
    }

    /// <summary>
    /// The host sets isStopped; no particles are simulated.
    /// </summary>
    public class ParticleSystem : Component {
        public MainModule main;
        public bool isStopped;

        public struct MainModule {
            public bool loop;
        }
    }
}

namespace UnityEngine.UI {

    public class Image : Behaviour {
        public Color color = new Color(1, 1, 1, 1);
    }
}
