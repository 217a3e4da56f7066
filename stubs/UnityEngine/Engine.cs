// Stand-in for the Unity engine's player loop and services (Time, Resources, Application, Debug,
// SerializeField). The host calls Engine.Frame for each frame of 0.02 s: FixedUpdate, the physics step,
// Update, due invokes, due destroys, then a scene load that was asked for. Scripts get Start first.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();

        /// <summary>
        /// Each frame runs FixedUpdate exactly once and always lasts 0.02 s, where Unity runs
        /// FixedUpdate zero or more times per frame and lets deltaTime vary.
        /// </summary>
        public static void Frame()
        {
            Time.Tick();
            Call("FixedUpdate");
            Physics();
            Call("Update");
            foreach (var i in invokes.Where(i => Due(i.due)).ToList())
            {
                invokes.Remove(i);
                if (!i.target)
                {
                    continue;
                }
                i.target.Receive(i.method);
            }
            foreach (var d in destroys.Where(d => Due(d.due)).ToList())
            {
                destroys.Remove(d);
                Kill(d.target);
            }
            SceneManager.Load();
        }

        private static bool Due(float due) => due <= Time.time + Time.deltaTime / 2;

        internal static List<Component> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();

        private static void Call(string method)
        {
            foreach (MonoBehaviour m in Live().OfType<MonoBehaviour>())
            {
                if (!m.started)
                {
                    m.started = true;
                    m.Receive("Start");
                }
                m.Receive(method);
            }
        }

        // Dynamic bodies move by their velocity; a trigger circle that overlaps the collider of a dynamic
        // body tells its own object and the object above it that holds the Rigidbody2D.
        private static void Physics()
        {
            List<Component> live = Live();
            // Bodies get no gravity and no collision response here, unlike Unity's Rigidbody2D,
            // which falls with gravityScale 1 by default and is stopped by solid colliders.
            foreach (Rigidbody2D body in live.OfType<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                body.position += body.velocity * Time.fixedDeltaTime;
            }
            foreach (Collider2D trigger in live.OfType<Collider2D>().Where(c => c.isTrigger))
            {
                foreach (Collider2D other in live.OfType<Collider2D>())
                {
                    Rigidbody2D body = other.GetComponent<Rigidbody2D>();
                    Vector2 apart = other.transform.position - trigger.transform.position;
                    if (body == null || body.isKinematic || apart.magnitude >= other.radius + trigger.radius)
                    {
                        continue;
                    }
                    Transform owner = trigger.transform;
                    while (owner != null && owner.GetComponent<Rigidbody2D>() == null)
                    {
                        owner = owner.parent;
                    }
                    // Only the trigger's side hears OnTriggerStay2D; Unity also sends it to the
                    // other collider's object.
                    trigger.gameObject.SendMessage("OnTriggerStay2D", other);
                    if (owner != null && owner != trigger.transform)
                    {
                        owner.gameObject.SendMessage("OnTriggerStay2D", other);
                    }
                }
            }
        }

        internal static void Kill(Object target)
        {
            target.destroyed = true;
            if (target is GameObject g)
            {
                objects.Remove(g);
                g.components.ForEach(c => c.destroyed = true);
                g.transform.children.ForEach(c => Kill(c.gameObject));
            }
        }
    }

    public static class Time
    {
        public const float deltaTime = 0.02f;
        public const float fixedDeltaTime = 0.02f;
        public static float time { get; private set; }

        internal static void Tick() => time += deltaTime;
    }

    // The host registers each prefab under its path; as an asset it is out of the scene.
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

        public static void Add(string path, GameObject asset)
        {
            assets[path] = asset;
            LeaveScene(asset.transform);
        }

        private static void LeaveScene(Transform t)
        {
            Engine.objects.Remove(t.gameObject);
            t.children.ForEach(LeaveScene);
        }

        /// <summary>
        /// A path that was never added throws KeyNotFoundException here, where Unity's
        /// Resources.Load returns null.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)(Object)assets[path];

        public static T[] LoadAll<T>(string path) where T : Object => assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => (T)(Object)a.Value).ToArray();
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
