// A plain stand-in for the part of Unity's engine that the scripts in src/ use. Unity can't be had
// here: nothing is drawn or heard, and Engine, which Unity has no counterpart of, lets the host run
// frames and load a fresh scene.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(System.Math.PI / 180);
        public static float Cos(float f) { return (float)System.Math.Cos(f); }
        public static float Sin(float f) { return (float)System.Math.Sin(f); }
        public static float Abs(float f) { return System.Math.Abs(f); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        // max is excluded.
        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        // Takes the object out of play at once.
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject game_object)
            {
                foreach (Component component in game_object.components)
                {
                    component.destroyed = true;
                }
                Engine.objects.Remove(game_object);
            }
        }

        public static GameObject Instantiate(GameObject original) { return original.clone(); }

        // A destroyed object is equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool a_null = a is null || a.destroyed;
            bool b_null = b is null || b.destroyed;
            if (a_null || b_null) return a_null && b_null;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        // The first activation wakes the components that have not been woken yet.
        public void SetActive(bool value)
        {
            active = value;
            if (!value) return;
            foreach (Component component in components.ToArray())
            {
                Engine.awake(component);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)add(new T());
        }

        Component add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (active) Engine.awake(component);
            return component;
        }

        // New components with the public fields copied, as Unity serializes them; the copy wakes
        // once all are in place.
        internal GameObject clone()
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.active = false;
            copy.transform.localPosition = transform.position;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components)
            {
                Component new_component = (Component)System.Activator.CreateInstance(component.GetType());
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(new_component, field.GetValue(component));
                }
                copy.add(new_component);
            }
            copy.SetActive(active);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // The parent's position plus the local one; there is no rotation.
        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent is null ? value : value - parent.position; }
        }

        // Keeps the world position.
        public void SetParent(Transform parent)
        {
            Vector3 world = position;
            this.parent = parent;
            position = world;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        // Runs the routine at once up to its first yield; Engine.Frame resumes it when its wait is
        // over.
        public void StartCoroutine(IEnumerator routine) { Engine.resume(this, routine); }
    }

    public class Sprite : Object
    {
        internal Vector3 size;

        // A blank, named placeholder of the given size.
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            size = new Vector3(width, height, 0);
        }
    }

    public class AudioClip : Object
    {
        // A blank, named placeholder.
        public AudioClip(string name) { this.name = name; }
    }

    public abstract class Renderer : Component
    {
        public int sortingOrder;
        public abstract Bounds bounds { get; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);

        // The sprite's size times the object's scale.
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.localScale;
                return new Bounds { size = new Vector3(sprite.size.x * scale.x, sprite.size.y * scale.y, 0) };
            }
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        // There is no sound device: clip is left telling what played last.
        public void Play() { }
    }

    /// <summary>
    /// The host's part of the engine: the objects in play, the game clock and the coroutines.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, double at)> coroutines = new List<(MonoBehaviour, IEnumerator, double)>();
        static double time;

        /// <summary>
        /// Runs one frame: Start for new behaviours, Update on active ones, then the coroutines that
        /// are due.
        /// </summary>
        public static void Frame(float delta_time)
        {
            Time.deltaTime = delta_time;
            time += delta_time;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject game_object in objects.ToArray())
            {
                foreach (Component component in game_object.components)
                {
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (inPlay(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (inPlay(behaviour)) call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.at > time) continue;
                coroutines.Remove(coroutine);
                if (!coroutine.owner.destroyed) resume(coroutine.owner, coroutine.routine);
            }
        }

        /// <summary>
        /// Destroys what the last scene left, as loading a scene does.
        /// </summary>
        public static void NewScene()
        {
            foreach (GameObject game_object in objects.ToArray())
            {
                Object.Destroy(game_object);
            }
            coroutines.Clear();
        }

        internal static void resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            coroutines.Add((owner, routine, time + (wait == null ? 0 : wait.seconds)));
        }

        internal static void awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                call(behaviour, "Awake");
            }
        }

        static bool inPlay(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.gameObject.activeSelf;
        }

        // Finds the message by name, private ones too, on the class or the nearest base class.
        static void call(MonoBehaviour behaviour, string message)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (System.Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, flags, null, System.Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }
}
