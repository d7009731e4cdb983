// Stand-in for the engine's Instantiate: copies a whole object tree and points the copy's
// references to parts of the original tree at the matching copied parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Anything other than a GameObject or a Component throws, while Unity's Instantiate
            // copies any Object, such as a ScriptableObject or a material.
            if (source == null) throw new ArgumentException("Instantiate: only objects and components can be copied");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasSuspended = FrameDriver.suspended;
            FrameDriver.suspended = true;
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c) FixFields(c, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            FrameDriver.suspended = wasSuspended;
            FrameDriver.Refresh(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform st = source.transform, ct = copy.transform;
            if (st is RectTransform sr)
            {
                copy.components.Remove(ct);
                var rt = new RectTransform { anchoredPosition = sr.anchoredPosition, sizeDelta = sr.sizeDelta };
                rt.gameObject = copy;
                copy.components.Insert(0, rt);
                copy.transform = rt;
                ct = rt;
                map[source.transform] = rt;
            }
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            if (parent != null)
            {
                ct.parentTransform = parent;
                parent.children.Add(ct);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = c is MonoBehaviour ? SerializedCopy(c) : (Component)MemberwiseCloneOf(c);
                cc.gameObject = copy;
                cc.destroyed = false;
                cc.OnCloned();
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, ct, map);
            if (!source.activeSelf) copy.SetActive(false);
            return copy;
        }

        /// <summary>A new script that has only the serialized fields of the original, as the engine copies.</summary>
        static Component SerializedCopy(Component original)
        {
            var copy = (Component)Activator.CreateInstance(original.GetType());
            ((Behaviour)copy).isEnabled = ((Behaviour)original).isEnabled;
            // Public fields are copied even when they are readonly, and fields of any type are
            // copied. Unity serializes no readonly field and only the field types it supports, so
            // such fields keep their initializer values there.
            for (Type t = original.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(copy, f.GetValue(original));
            return copy;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object o) => memberwise.Invoke(o, null);

        static void FixFields(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType && !f.FieldType.IsGenericType) continue;
                    f.SetValue(target, CopyValue(f.GetValue(target), map));
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate) return v;
            if (v is Object) return map.TryGetValue(v, out object mapped) ? mapped : v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            Type type = v.GetType();
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsClass && Attribute.IsDefined(type, typeof(SerializableAttribute)) && type.Namespace != "System")
            {
                object copy = MemberwiseCloneOf(v);
                FixFields(copy, map);
                return copy;
            }
            return v;
        }
    }
}
