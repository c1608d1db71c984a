// Stand-in for Unity (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool engineDestroyed;
        [NonSerialized] private string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.engineDestroyed;
            bool bNull = b is null || b.engineDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj != null) Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);
        public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindObjectOfType(typeof(T));
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        /// <summary>
        /// worldPositionStays is dropped and only parent reaches Engine.Clone; in Unity it decides
        /// whether the copy keeps its world or its local placement.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rect;
        internal bool activeFlag = true;
        internal bool isTemplate;
        internal bool keepOnLoad;
        private string tagName = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool addToWorld)
        {
            this.name = name;
            isTemplate = Engine.templateDepth > 0;
            rect = new RectTransform();
            rect.attachedObject = this;
            components.Add(rect);
            if (addToWorld && !isTemplate) Engine.roots.Add(this);
        }

        public Transform transform => rect;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which reports an error for a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }
        public int layer { get; set; }
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => !engineDestroyed && activeFlag && (rect.parentTransform == null || rect.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            var before = Engine.Snapshot(this);
            activeFlag = value;
            Engine.ApplyActivation(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rect;
            var c = (Component)Activator.CreateInstance(type, true);
            c.attachedObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.engineDestroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.engineDestroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.engineDestroyed) list.Add(t);
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.engineDestroyed) Engine.Send(mb, methodName, value);
        }

        public static GameObject Find(string name) => Engine.FindByName(name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.FindWithTag(tag);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject attachedObject;

        public GameObject gameObject => attachedObject;
        public Transform transform => attachedObject.rect;
        public override string name { get => attachedObject.name; set => attachedObject.name = value; }
        public string tag { set => attachedObject.tag = value; }

        public T GetComponent<T>() => attachedObject.GetComponent<T>();
        public T[] GetComponents<T>() => attachedObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool engineAwoken;
        [NonSerialized] internal bool engineStarted;
        [NonSerialized] internal bool engineStartQueued;
        [NonSerialized] internal bool engineEnabledSent;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] internal Vector3 localPos;
        [NonSerialized] internal Vector3 localScaleValue = Vector3.one;
        [NonSerialized] internal Vector3 localEuler;

        public Transform parent => parentTransform;
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        /// <summary>
        /// Only offsets are summed up the parent chain, without parent rotation or scale as Unity
        /// applies them: local (1, 0, 0) under a parent at (5, 0, 0) turned 90 degrees about Z is
        /// (6, 0, 0) here, not (5, 1, 0).
        /// </summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.position + localPos;
            set => localPos = parentTransform == null ? value : value - parentTransform.position;
        }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        public Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);
        /// <summary>
        /// Angles are summed per axis without normalising, whereas Unity composes rotations and
        /// returns 0..360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler;
            set => localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }
        public Quaternion localRotation { set => localEuler = value.eulerAngles; }
        public Quaternion rotation { set => eulerAngles = value.eulerAngles; }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            Vector3 worldPos = position;
            Vector3 worldEuler = eulerAngles;
            var before = Engine.Snapshot(gameObject);
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (!gameObject.isTemplate) Engine.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = worldPos;
                eulerAngles = worldEuler;
            }
            Engine.ApplyActivation(before);
        }

        private List<Transform> Siblings => parentTransform != null ? parentTransform.children : null;
        /// <summary>
        /// On an object with no parent this does nothing, while Unity reorders root objects in the
        /// scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() { var s = Siblings; if (s != null) SetSiblingIndex(s.Count); }

        /// <summary>
        /// Matches only direct children by exact name; Unity also accepts paths such as "a/b" here.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (var c in children) if (c.name == name && !c.engineDestroyed) return c;
            return null;
        }

        public void Rotate(Vector3 euler) => localEuler = localEuler + euler;
        /// <summary>
        /// axis is ignored: the point always turns in the XY plane about Z and angle is added to
        /// local Z, unlike Unity, which rotates around the given axis.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            float rad = angle * Mathf.Deg2Rad;
            Vector3 p = position;
            float dx = p.x - point.x, dy = p.y - point.y;
            position = new Vector3(point.x + dx * Mathf.Cos(rad) - dy * Mathf.Sin(rad), point.y + dx * Mathf.Sin(rad) + dy * Mathf.Cos(rad), p.z);
            localEuler = localEuler + new Vector3(0, 0, angle);
        }
    }

    /// <summary>Every GameObject's transform; sizeDelta is the UI size in pixels.</summary>
    public class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 size = new Vector2(100, 100);

        public Vector2 sizeDelta { get => size; set => size = value; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction { }
}
