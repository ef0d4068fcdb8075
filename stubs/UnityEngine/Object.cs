// A stand-in for Unity: the base Object with Unity's null rule, Instantiate and Destroy, and
// ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";

        /// <summary>
        /// Set once a destroy has taken effect; from then on the object equals null.
        /// </summary>
        internal bool isDestroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This returns the bare name, whereas Unity's ToString adds the type in parentheses after
        /// it.
        /// </summary>
        public override string ToString() => name;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        /// <summary>
        /// Takes effect at the end of the frame; a component is removed, a GameObject goes with its
        /// children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Engine.QueueDestroy(obj);
        }

        /// <summary>
        /// A null original fails with a NullReferenceException in CopyObjects, where Unity throws
        /// an ArgumentException.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => Clone(original, null, null, null, out _);

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Clone(original, parent, null, null, out _);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, position, rotation, out _);

        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            Clone(original.gameObject, parent, null, null, out Dictionary<Object, Object> map);
            return (T)map[original];
        }

        /// <summary>
        /// Copies the hierarchy: new components with their own initialisers, then their serialised
        /// fields, with references into the copied hierarchy pointed at the copies.
        /// </summary>
        private static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation,
            out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = CopyObjects(original, map, pairs);
            root.name = original.name + "(Clone)";

            foreach ((Component from, Component to) in pairs)
                CopyFields(from, to, map);

            if (parent != null)
                root.transform.SetParent(parent, false);
            if (position.HasValue)
                root.transform.position = position.Value;
            if (rotation.HasValue)
                root.transform.rotation = rotation.Value;

            Engine.Activate(root);
            return root;
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map,
            List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;

            foreach (Component component in source.components)
            {
                if (component is Transform)
                    continue;
                Component added = copy.AttachSilently(component.GetType());
                map[component] = added;
                pairs.Add((component, added));
            }

            foreach (Transform child in source.transform.children)
                CopyObjects(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);

            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                           BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialised = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (serialised && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;

            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }

            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }

            // Any other reference, such as an instance of a Serializable class, is shared with the
            // original. Unity's Instantiate gives the clone its own deep copy of such fields.
            return value;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // This names the instance after its type, which Unity's CreateInstance does not do.
            return new T { name = typeof(T).Name };
        }
    }
}
