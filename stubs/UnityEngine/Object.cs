// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and coroutines.
// Not Unity's code: written from what the game's scripts call, plus the few members a host needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Object {
        public string name { get; set; }
        internal bool destroyed;

        /// <summary>
        /// False for null and for destroyed objects, as Unity's objects test in conditions.
        /// </summary>
        public static implicit operator bool (Object _object) {
            return _object != null && !_object.destroyed;
        }

        internal Object Copy () {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T> (T _original) where T : Object {
            // Only a GameObject can be copied in this stub: any other Object fails the cast and
            // throws, while Unity's Instantiate also copies a component or any other object.
            Transform _transform = ((GameObject)(Object)_original).transform;
            return Instantiate(_original, _transform.position, _transform.rotation);
        }

        public static T Instantiate<T> (T _original, Vector3 _position, Quaternion _rotation) where T : Object {
            return (T)(Object)Engine.Clone((GameObject)(Object)_original, _position, _rotation);
        }

        public static void Destroy (Object _object) {
            Engine.toDestroy.Add(_object);
        }

        public static void DestroyImmediate (Object _object) {
            Engine.DestroyNow(_object);
        }

        public static T FindObjectOfType<T> () where T : Object {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T> () where T : Object {
            return Engine.Live().SelectMany(x => x.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        internal bool inScene;
        internal readonly List<Component> components = new List<Component>();

        public GameObject (string _name) : this(_name, true) {
        }

        internal GameObject (string _name, bool _inScene) {
            name = _name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            inScene = _inScene;
            if (inScene)
                Engine.objects.Add(this);
        }

        public bool activeInHierarchy {
            get {
                return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public T GetComponent<T> () {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent (Type _type) {
            return components.FirstOrDefault(_type.IsInstanceOfType);
        }

        public T AddComponent<T> () where T : Component {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the [RequireComponent] types first, then gives the new component Awake when its
        /// object is active in the scene.
        /// </summary>
        public Component AddComponent (Type _type) {
            foreach (RequireComponentAttribute _required in _type.GetCustomAttributes(typeof(RequireComponentAttribute), true)) {
                if (GetComponent(_required.m_Type0) == null)
                    AddComponent(_required.m_Type0);
            }
            Component _component = (Component)Activator.CreateInstance(_type);
            _component.gameObject = this;
            components.Add(_component);
            if (inScene && activeInHierarchy)
                Engine.Awake(_component);
            return _component;
        }

        public void SetActive (bool _value) {
            activeSelf = _value;
            // Switching an object off calls nothing here, while Unity sends OnDisable to its
            // enabled behaviours.
            if (inScene && activeInHierarchy)
                Engine.AwakeTree(this);
        }

        /// <summary>
        /// Calls the method of that name, private ones included, on every component of this object.
        /// </summary>
        public void SendMessage (string _method, object _value = null) {
            foreach (Component _component in components.ToArray())
                Engine.Send(_component, _method, _value);
        }

        public static GameObject Find (string _name) {
            return Engine.Live().FirstOrDefault(x => x.name == _name);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        internal bool awoken, started;

        public Transform transform {
            get {
                return gameObject.transform;
            }
        }

        public T GetComponent<T> () {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T> () {
            return Engine.Tree(gameObject).SelectMany(x => x.components).OfType<T>().ToArray();
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field in this stub, so setting it runs no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        /// <summary>
        /// Runs the routine to its first yield now; the engine resumes it once a frame after that.
        /// </summary>
        public Coroutine StartCoroutine (IEnumerator _routine) {
            Coroutine _coroutine = new Coroutine { routine = _routine, owner = this };
            Engine.Step(_coroutine);
            Engine.coroutines.Add(_coroutine);
            return _coroutine;
        }

        public void StopCoroutine (Coroutine _coroutine) {
            _coroutine.done = true;
        }
    }

    public sealed class Coroutine {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wait;
        internal bool done;
    }

    public class WaitForEndOfFrame {
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds (float _seconds) {
            seconds = _seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponentAttribute : Attribute {
        public Type m_Type0;

        public RequireComponentAttribute (Type _type) {
            m_Type0 = _type;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        /// <summary>
        /// Both bounds are dropped here, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute (float _min, float _max) {
        }
    }
}
