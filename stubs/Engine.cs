// Stand-in for the Unity engine's object model and player loop: objects, components, transforms,
// the Awake/OnEnable/Start/FixedUpdate/Update/OnDisable messages, coroutines and the frames.
// Not the engine: only what the game's scripts, example/ and tests/ call, written from those callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public Type Type { get; }

        public RequireComponent(Type type)
        {
            Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Gives the bare name. Unity's Object.ToString adds the type in parentheses, so Debug.Log
        /// of an object prints only its name here.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Unlike Unity, fields that point at objects inside the copied tree still point at the
        /// original's objects, not the copy's. Every instance field is copied, not only serialized
        /// ones.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = original.CloneTree(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (copy.activeInHierarchy)
            {
                World.Activate(copy, true);
            }
            return copy;
        }

        /// <summary>
        /// The copy keeps the original's local position, now relative to the parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = original.CloneTree(parent);
            if (copy.activeInHierarchy)
            {
                World.Activate(copy, true);
            }
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            World.doomed.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go && !go.destroyed)
            {
                if (go.activeInHierarchy)
                {
                    World.Activate(go, false);
                }
                go.transform.Attach(null);
                go.DestroyTree();
            }
        }

        /// <summary>
        /// Does nothing here. Unity moves the object to a scene that is kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Component
        {
            return World.objects.Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// typeof(RectTransform) among the types gives the object a RectTransform, as UI objects have.
        /// </summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            World.objects.Add(this);
            foreach (var type in types.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                World.Activate(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var required = type.GetCustomAttribute<RequireComponent>();
            if (required != null && components.All(c => !required.Type.IsInstanceOfType(c)))
            {
                AddComponent(required.Type);
            }
            var component = (Component)Activator.CreateInstance(type);
            // As the serializer does: the public or [SerializeField] lists that are null start empty.
            foreach (var field in Fields(type).Where(f => f.GetValue(component) == null && f.FieldType.IsGenericType
                && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
            {
                field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy && !World.loading)
            {
                World.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object first, then its active children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Returns this object's own component even when the object is inactive. Unity's
            // GetComponentInChildren() returns only components on active objects.
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            return transform.children.Where(c => c.gameObject.active)
                .Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                World.behaviours.Add(behaviour);
            }
        }

        /// <summary>
        /// The fields of a component's own classes, below the engine's base classes.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        /// <summary>
        /// Copies this object, its children and components with their field values; lists and arrays
        /// into new ones. No messages are sent here.
        /// </summary>
        internal GameObject CloneTree(Transform parent)
        {
            var copy = new GameObject(name + "(Clone)", transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = tag, active = active };
            copy.transform.Attach(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            foreach (var component in components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                foreach (var field in Fields(component.GetType()))
                {
                    var value = field.GetValue(component);
                    if (value is Array array)
                    {
                        value = array.Clone();
                    }
                    else if (value is IList)
                    {
                        value = Activator.CreateInstance(field.FieldType, value);
                    }
                    field.SetValue(clone, value);
                }
                copy.Attach(clone);
            }
            foreach (var child in transform.children.ToList())
            {
                child.gameObject.CloneTree(copy.transform);
            }
            return copy;
        }

        internal void DestroyTree()
        {
            destroyed = true;
            World.objects.Remove(this);
            foreach (var component in components)
            {
                component.destroyed = true;
                World.behaviours.Remove(component as MonoBehaviour);
            }
            foreach (var child in transform.children.ToList())
            {
                child.gameObject.DestroyTree();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            World.Resume(this, routine);
        }
    }

    /// <summary>
    /// Positions add up through the parents; rotation and scale are kept but not applied.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>
        /// Setting it keeps the world position.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                Attach(value);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime => timeScale / 60f;
        public static float time => (float)World.time;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("[error] " + exception.GetType().Name + ": " + exception.Message);
        }
    }

    /// <summary>
    /// The player loop, run by the host: one Frame() call a frame, a fixed step of 1/60 s of game time.
    /// </summary>
    public static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double until)> coroutines = new List<(MonoBehaviour, IEnumerator, double)>();
        static readonly List<(Transform target, Vector3 from, Vector3 to, float duration, float elapsed)> tweens = new List<(Transform, Vector3, Vector3, float, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        internal static double time;

        /// <summary>
        /// True while a coroutine or a tween is still running.
        /// </summary>
        public static bool Busy => coroutines.Count > 0 || tweens.Count > 0;

        /// <summary>
        /// Starts a new launch from an empty world, as a new process would: no objects, the static
        /// fields of the scripts that held objects emptied, time at zero, and PlayerPrefs read from
        /// the file that PLAYERPREFS names (playerprefs.txt in the working directory by default).
        /// </summary>
        public static void Launch()
        {
            foreach (var type in behaviours.Select(b => b.GetType()).Distinct())
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => typeof(Object).IsAssignableFrom(f.FieldType) && !f.IsLiteral))
                {
                    field.SetValue(null, null);
                }
            }
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
            coroutines.Clear();
            tweens.Clear();
            time = 0;
            Time.timeScale = 1f;
            Input.Clear();
            PlayerPrefs.Load(Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt");
        }

        /// <summary>
        /// Loads a scene: the objects that build creates get their fields set before any message,
        /// then each behaviour active in the hierarchy gets Awake and OnEnable, in creation order.
        /// </summary>
        public static void Load(Action build)
        {
            loading = true;
            build();
            loading = false;
            foreach (var behaviour in behaviours.ToList().Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                Wake(behaviour);
            }
        }

        public static void Frame()
        {
            time += Time.deltaTime;
            for (int i = 0; i < behaviours.Count; i++)
            {
                var behaviour = behaviours[i];
                if (!behaviour.started && behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var message in new[] { "FixedUpdate", "Update" })
            {
                foreach (var behaviour in behaviours.Where(b => b.started).ToList())
                {
                    if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    {
                        Send(behaviour, message);
                    }
                }
            }
            for (int i = 0; i < tweens.Count; i++)
            {
                var tween = tweens[i];
                tween.elapsed += Time.deltaTime;
                tween.target.position = Vector3.Lerp(tween.from, tween.to, tween.elapsed / tween.duration);
                tweens[i] = tween;
            }
            tweens.RemoveAll(t => t.elapsed >= t.duration || t.target.destroyed);
            foreach (var coroutine in coroutines.ToList())
            {
                coroutines.Remove(coroutine);
                if (!coroutine.owner.destroyed && coroutine.owner.gameObject.activeInHierarchy)
                {
                    if (time < coroutine.until)
                    {
                        coroutines.Add(coroutine);
                    }
                    else
                    {
                        Resume(coroutine.owner, coroutine.routine);
                    }
                }
            }
            Input.EndFrame();
            foreach (var obj in doomed.ToList())
            {
                Object.DestroyImmediate(obj);
            }
            doomed.Clear();
        }

        /// <summary>
        /// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds that much game time.
        /// </summary>
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    double wait = routine.Current is WaitForSeconds w ? w.seconds - 1e-4 : 1e-4;
                    coroutines.Add((owner, routine, time + wait));
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Tween(Transform target, Vector3 to, float duration)
        {
            tweens.Add((target, target.position, to, duration, 0f));
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
            Send(behaviour, "OnEnable");
        }

        /// <summary>
        /// Sends OnEnable (with Awake first on a first activation) or OnDisable to the behaviours of
        /// an object and of its active children.
        /// </summary>
        internal static void Activate(GameObject go, bool on)
        {
            if (loading)
            {
                return;
            }
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (on && !behaviour.awoken)
                {
                    Wake(behaviour);
                }
                else if (behaviour.awoken)
                {
                    Send(behaviour, on ? "OnEnable" : "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList().Where(c => c.gameObject.active))
            {
                Activate(child.gameObject, on);
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = behaviour.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
