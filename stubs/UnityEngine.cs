// Stand-in for the Unity engine (no Unity here): the objects, components and services that the game calls,
// and Player, the host's player loop that Unity runs, driven by the example and the tests in fixed 1/60 s frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object; it tests false once destroyed.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        /// <summary>
        /// Copy the whole object tree of <paramref name="original"/> under <paramref name="parent"/>; references
        /// inside the copy point at the copy's own parts.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            foreach (GameObject g in source.Tree(true))
            {
                copies[g] = (Object)g.MemberwiseClone();
                foreach (Component c in g.components)
                    copies[c] = (Object)c.MemberwiseClone();
            }
            foreach (Object copy in copies.Values)
            {
                for (Type t = copy.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, Remap(f.GetValue(copy), copies));
                if (copy is GameObject g)
                    Player.gameObjects.Add(g);
            }
            GameObject root = (GameObject)copies[source];
            root.transform.parent = parent;
            if (worldPositionStays)
                root.transform.localPosition = source.transform.position - parent.position;
            if (root.activeInHierarchy)
                root.Enable(true);
            return (T)copies[original];
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o)
                return copies.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), copies), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, copies));
                return copy;
            }
            return value;
        }

        /// <summary>
        /// The first live component of type <typeparamref name="T"/> on an active object of the scene.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Player.gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// An object of the scene: a transform, components and children.
    /// </summary>
    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// A new object in the scene; listing typeof(RectTransform) gives it a UI transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Player.gameObjects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                behaviour.Enable(true);
            return component;
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Awake (once) and OnEnable on activation, OnDisable on deactivation, for every behaviour that turns so.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
                Enable(value);
        }

        internal void Enable(bool value)
        {
            foreach (MonoBehaviour behaviour in Tree(false).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                behaviour.Enable(value);
        }

        /// <summary>
        /// This object and its children, depth first; inactive children only when <paramref name="all"/>.
        /// </summary>
        internal IEnumerable<GameObject> Tree(bool all)
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                if (all || child.gameObject.activeSelf)
                    foreach (GameObject g in child.gameObject.Tree(all))
                        yield return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>
        /// The first component of type <typeparamref name="T"/> on this object or an active child, depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return gameObject.Tree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    /// <summary>
    /// Place of an object: its position is the parent's position plus its local position.
    /// </summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position => parent ? parent.position + localPosition : localPosition;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value)
                    value.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    /// <summary>
    /// A script: the player loop calls its Awake, OnEnable, OnDisable, Start, Update and OnApplicationQuit.
    /// </summary>
    public class MonoBehaviour : Component
    {
        private bool awoken;
        internal bool started;

        internal void Enable(bool value)
        {
            if (value && !awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (!value)
                Player.coroutines.ForEach(c => c.done |= c.owner == this);
            Call(value ? "OnEnable" : "OnDisable");
        }

        internal void Call(string message)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Run the routine to its first yield now, then on after each Update.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Player.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            routine.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;

        internal void Step()
        {
            if (done || (routine.Current is CustomYieldInstruction wait && wait.keepWaiting))
                return;
            done = !routine.MoveNext();
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// Waits the given seconds of game time.
    /// </summary>
    public class WaitForSeconds : CustomYieldInstruction
    {
        private readonly float end;

        public WaitForSeconds(float seconds)
        {
            end = Time.time + seconds;
        }

        public override bool keepWaiting => Time.time < end;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        public bool isEmitting { get; private set; }

        public void Play(bool withChildren = true)
        {
            isEmitting = true;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            isEmitting = false;
        }
    }

    public class Sprite : Object
    {
    }

    public static class Time
    {
        internal const int frameRate = 60;
        internal static int frameCount;

        public static float deltaTime => 1f / frameRate;
        public static float time => frameCount / (float)frameRate;
    }

    public static class Application
    {
        /// <summary>
        /// False: the game runs as a device build.
        /// </summary>
        public static bool isEditor => false;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Saved values, kept in the file PlayerPrefs.txt of the working folder so a restart sees them.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly string path = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.txt");
        private static readonly Dictionary<string, string> values = File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static void DeleteAll()
        {
            values.Clear();
            File.Delete(path);
        }
    }

    /// <summary>
    /// The host's player loop: fixed 1/60 s frames of Start, Update, tweens and coroutines.
    /// </summary>
    public static class Player
    {
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Run one frame: Start for new behaviours, then Update, then the tweens, then the waiting coroutines.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            List<MonoBehaviour> behaviours = Behaviours().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b && b.gameObject.activeInHierarchy))
                behaviour.Call("Update");
            DG.Tweening.DOTween.Update();
            coroutines.ToList().ForEach(c => c.Step());
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Run the frames of the given seconds of game time.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds * Time.frameRate); i++)
                Frame();
        }

        /// <summary>
        /// Quit the application: OnApplicationQuit on every live behaviour.
        /// </summary>
        public static void Quit()
        {
            Behaviours().ToList().ForEach(b => b.Call("OnApplicationQuit"));
        }

        /// <summary>
        /// Unload the scene: every object is destroyed and the tweens, coroutines and clock start over.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject g in gameObjects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            gameObjects.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.Clear();
            Time.frameCount = 0;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
