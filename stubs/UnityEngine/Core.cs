// Stand-in for the engine's (Unity's) object model: objects, game objects, components, behaviours
// and transforms. Lifecycle messages and coroutines are run by FrameDriver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, position, rotation);

        /// <summary>Destruction happens at the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj) => FrameDriver.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // The root of the tree is marked even when obj sits under a parent, while Unity
            // applies DontDestroyOnLoad only to root objects and otherwise logs a warning.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            FrameDriver.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, keepOnLoad;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; internal set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            FrameDriver.objects.Add(this);
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            FrameDriver.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            FrameDriver.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            // The object's own component is returned even when the object is inactive, while Unity
            // by default returns a component only from an active object.
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
                if (child.gameObject.activeInHierarchy)
                {
                    T found = child.gameObject.GetComponentInChildren<T>();
                    if (found != null) return found;
                }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        /// <summary>Called on a fresh copy made by Instantiate.</summary>
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        /// <summary>
        /// Here enabled can only be read, while Unity also lets a script set it.
        /// </summary>
        public bool enabled => isEnabled;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int resumeFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine) => FrameDriver.StartCoroutine(this, routine);

        internal override void OnCloned() { awoken = started = enabledState = false; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPos : parent.TransformPoint(localPos);
            set => localPos = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRot : parent.rotation * localRot;
            set => localRot = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only world position and rotation are kept, not scale, while Unity also adjusts
            // localScale so that the world scale stays the same.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            FrameDriver.Refresh(gameObject);
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found, while Unity's Find also
        /// follows paths such as "a/b" down the tree.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// The attribute has no effect here, because AddComponent never adds the required types, while
    /// Unity adds them first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
