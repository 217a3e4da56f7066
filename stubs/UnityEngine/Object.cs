// Stand-in for the Unity engine's objects (UnityEngine.Object, GameObject, Component, MonoBehaviour,
// Transform): a destroyed object counts as null, Instantiate copies a whole hierarchy and points its
// inner references at the copy, Destroy waits for the end of the frame. Engine.cs runs them.
#pragma warning disable CS0660, CS0661
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<Object, Object>();
            // The top copy keeps the original's parent field without joining that parent's
            // children, where Unity's Instantiate without a parent makes a root object.
            Copy(original.transform, copies);
            foreach (Object copy in copies.Values)
            {
                Repoint(copy, copies);
            }
            foreach (Object copy in copies.Values)
            {
                (copy as MonoBehaviour)?.Receive("Awake");
            }
            return (GameObject)copies[original];
        }

        private static void Copy(Transform original, Dictionary<Object, Object> copies)
        {
            // Every copy keeps its original's name here, where Unity adds (Clone) to the name of
            // the top object.
            GameObject copy = (GameObject)original.gameObject.MemberwiseClone();
            copies[original.gameObject] = copy;
            Engine.objects.Add(copy);
            foreach (Component c in original.gameObject.components)
            {
                copies[c] = (Object)c.MemberwiseClone();
            }
            original.children.ForEach(child => Copy(child, copies));
        }

        // Fields that point into the original hierarchy point into the copy; lists get their own copy.
        private static void Repoint(Object copy, Dictionary<Object, Object> copies)
        {
            object Map(object v) => v is Object o && copies.TryGetValue(o, out Object c) ? c : v;
            for (Type t = copy.GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is IList list && !(v is Array))
                    {
                        IList own = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list)
                        {
                            own.Add(Map(e));
                        }
                        v = own;
                    }
                    f.SetValue(copy, Map(v));
                }
            }
        }

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            (c as MonoBehaviour)?.Receive("Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;

        // Calls the method on every script of this object, public or not, with or without the value.
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no script answers passes silently here, where Unity's SendMessage by
            // default logs an error for want of a receiver.
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
            {
                m.Receive(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        internal void Receive(string methodName, object value = null)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position
        {
            // Parents' localScale plays no part in world position here, where Unity scales
            // localPosition by each parent's scale.
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        /// <summary>
        /// Only a direct child's exact name matches; Unity's Find also takes a path such as a/b.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
    }
}
