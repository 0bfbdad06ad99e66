// Stand-in for the Unity engine (UnityEngine): vectors, rotations, colours, Mathf, Random and Physics.gravity.
// Not Unity's code: written from what the game's scripts call; System.Numerics does the rotation maths.
using System;

namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;

        public Vector3 (float _x, float _y, float _z) {
            x = _x;
            y = _y;
            z = _z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return MathF.Sqrt(sqrMagnitude); } }

        public Vector3 normalized {
            get {
                float _magnitude = magnitude;
                return _magnitude > 1e-5f ? this / _magnitude : zero;
            }
        }

        public static Vector3 operator + (Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator - (Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator - (Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
        public static Vector3 operator * (Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
        public static Vector3 operator * (float _d, Vector3 _a) { return _a * _d; }
        public static Vector3 operator / (Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }

        public static float Dot (Vector3 _a, Vector3 _b) {
            return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z;
        }

        public static Vector3 Lerp (Vector3 _a, Vector3 _b, float _t) {
            return _a + (_b - _a) * Mathf.Clamp01(_t);
        }

        /// <summary>
        /// Turns the direction along the arc and blends the length; falls back to Lerp when either is
        /// zero or they are parallel.
        /// </summary>
        public static Vector3 Slerp (Vector3 _a, Vector3 _b, float _t) {
            _t = Mathf.Clamp01(_t);
            float _lengthA = _a.magnitude, _lengthB = _b.magnitude;
            if (_lengthA < 1e-5f || _lengthB < 1e-5f)
                return Lerp(_a, _b, _t);
            float _angle = MathF.Acos(Mathf.Clamp(Dot(_a, _b) / (_lengthA * _lengthB), -1, 1));
            float _sin = MathF.Sin(_angle);
            if (_sin < 1e-5f)
                return Lerp(_a, _b, _t);
            Vector3 _direction = _a / _lengthA * (MathF.Sin((1 - _t) * _angle) / _sin) + _b / _lengthB * (MathF.Sin(_t * _angle) / _sin);
            return _direction * Mathf.Lerp(_lengthA, _lengthB, _t);
        }

        public static Vector3 ClampMagnitude (Vector3 _vector, float _maxLength) {
            return _vector.sqrMagnitude > _maxLength * _maxLength ? _vector.normalized * _maxLength : _vector;
        }

        public override string ToString () {
            return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
        }
    }

    public struct Vector2 {
        public float x, y;

        public Vector2 (float _x, float _y) {
            x = _x;
            y = _y;
        }
    }

    public struct Quaternion {
        System.Numerics.Quaternion value;

        Quaternion (System.Numerics.Quaternion _value) {
            value = _value;
        }

        public static Quaternion identity { get { return new Quaternion(System.Numerics.Quaternion.Identity); } }

        public static Quaternion AngleAxis (float _angle, Vector3 _axis) {
            Vector3 _n = _axis.normalized;
            return new Quaternion(System.Numerics.Quaternion.CreateFromAxisAngle(new System.Numerics.Vector3(_n.x, _n.y, _n.z), _angle * MathF.PI / 180));
        }

        public static Quaternion Slerp (Quaternion _a, Quaternion _b, float _t) {
            return new Quaternion(System.Numerics.Quaternion.Slerp(_a.value, _b.value, Mathf.Clamp01(_t)));
        }

        public static Quaternion Inverse (Quaternion _rotation) {
            return new Quaternion(System.Numerics.Quaternion.Inverse(_rotation.value));
        }

        /// <summary>
        /// The rotation that points forward along _forward with no roll: yaw about up, then pitch.
        /// </summary>
        public static Quaternion LookRotation (Vector3 _forward) {
            Vector3 _f = _forward.normalized;
            return AngleAxis(MathF.Atan2(_f.x, _f.z) * 180 / MathF.PI, Vector3.up) * AngleAxis(-MathF.Asin(_f.y) * 180 / MathF.PI, Vector3.right);
        }

        public static Quaternion operator * (Quaternion _a, Quaternion _b) {
            return new Quaternion(_a.value * _b.value);
        }

        public static Vector3 operator * (Quaternion _rotation, Vector3 _point) {
            System.Numerics.Vector3 _v = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(_point.x, _point.y, _point.z), _rotation.value);
            return new Vector3(_v.X, _v.Y, _v.Z);
        }

        /// <summary>
        /// Degrees in 0..360, in Unity's order: roll about z, then pitch about x, then yaw about y.
        /// </summary>
        public Vector3 eulerAngles {
            get {
                Vector3 _f = this * Vector3.forward, _r = this * Vector3.right, _u = this * Vector3.up;
                return new Vector3(Degrees(-MathF.Asin(Mathf.Clamp(_f.y, -1, 1))), Degrees(MathF.Atan2(_f.x, _f.z)), Degrees(MathF.Atan2(_r.y, _u.y)));
            }
        }

        static float Degrees (float _radians) {
            return (_radians * 180 / MathF.PI + 360) % 360;
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color (float _r, float _g, float _b, float _a) {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }
    }

    public static class Mathf {
        public static float Clamp01 (float _value) {
            return Clamp(_value, 0, 1);
        }

        public static float Clamp (float _value, float _min, float _max) {
            return _value < _min ? _min : _value > _max ? _max : _value;
        }

        public static float Lerp (float _a, float _b, float _t) {
            return _a + (_b - _a) * Clamp01(_t);
        }

        public static float Abs (float _value) {
            return Math.Abs(_value);
        }
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        public static float Range (float _min, float _max) {
            return _min + (float)random.NextDouble() * (_max - _min);
        }

        public static Vector2 insideUnitCircle {
            get {
                float _radius = MathF.Sqrt(Range(0, 1)), _angle = Range(0, 2 * MathF.PI);
                return new Vector2(_radius * MathF.Cos(_angle), _radius * MathF.Sin(_angle));
            }
        }

        public static Vector3 onUnitSphere {
            get {
                float _z = Range(-1, 1), _angle = Range(0, 2 * MathF.PI), _radius = MathF.Sqrt(1 - _z * _z);
                return new Vector3(_radius * MathF.Cos(_angle), _radius * MathF.Sin(_angle), _z);
            }
        }
    }

    public static class Physics {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
