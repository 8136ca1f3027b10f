// Stand-in for Unity's Transform (not the engine): hierarchy and local/world placement with real matrix maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform() { }

        // The world placement, kept until this transform or one above it changes (a changed transform marks its subtree;
        // a dirty transform's children are always dirty too, so marking stops where it finds one).
        [NonSerialized] private bool _dirty = true;
        [NonSerialized] private bool _inverseDirty = true;
        [NonSerialized] private Matrix4x4 _world;
        [NonSerialized] private Matrix4x4 _worldInverse;
        [NonSerialized] private Quaternion _worldRotation;
        [NonSerialized] internal int _version;
        private static int _versions;

        internal void Changed()
        {
            if (_dirty)
            {
                return;
            }
            _dirty = true;
            for (int i = 0; i < _children.Count; i++)
            {
                _children[i].Changed();
            }
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; Changed(); } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value.normalized; Changed(); } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; Changed(); } }

        internal Matrix4x4 LocalToWorld
        {
            get
            {
                if (_dirty)
                {
                    Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                    _world = _parent == null ? local : _parent.LocalToWorld * local;
                    _worldRotation = _parent == null ? _localRotation : _parent.rotation * _localRotation;
                    _dirty = false;
                    _inverseDirty = true;
                    _version = ++_versions;
                }
                return _world;
            }
        }

        internal Matrix4x4 WorldToLocal
        {
            get
            {
                Matrix4x4 world = LocalToWorld;
                if (_inverseDirty)
                {
                    _worldInverse = world.inverse;
                    _inverseDirty = false;
                }
                return _worldInverse;
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : LocalToWorld.MultiplyPoint3x4(Vector3.zero); }
            set { localPosition = _parent == null ? value : _parent.WorldToLocal.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get
            {
                if (_parent == null)
                {
                    return _localRotation;
                }
                if (_dirty)
                {
                    Matrix4x4 world = LocalToWorld;
                }
                return _worldRotation;
            }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Multiplies local scales up the chain axis by axis and ignores rotation, so a rotated
            // child under a non-uniformly scaled parent can get a different value than in Unity,
            // which estimates the scale from the world matrix.
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Vector3 TransformPoint(Vector3 position) { return LocalToWorld.MultiplyPoint3x4(position); }
        public Vector3 InverseTransformPoint(Vector3 position) { return WorldToLocal.MultiplyPoint3x4(position); }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1E-10f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return _children.Count; } }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent || (parent != null && parent.IsChildOf(this)))
            {
                return;
            }
            bool wasLive = _gameObject.IsLive;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Reparent(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            if (wasLive != _gameObject.IsLive)
            {
                EngineLoop.ActiveChanged(_gameObject, !wasLive);
            }
        }

        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        internal void Reparent(Transform parent)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            Changed();
            GameObject.HierarchyChanged();
        }

        public Transform GetChild(int index) { return _children[index]; }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in _children.ToArray())
            {
                foreach (Transform t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }
}
