// Stand-in for the Unity engine, which cannot run here: only what the game calls, plus Engine, the
// frame loop and text renderer that a host program drives in the engine's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>Clones the whole hierarchy, active, points fields into it at the copies, then wakes them.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = Clone(root, null, copies);
            copy.name = root.name + "(Clone)";
            // The clone's root is always activated, unlike Unity, where a clone keeps the
            // original's active state, so inactive prefabs here yield active copies.
            copy.SetActive(true);
            foreach (var component in copies.Values.OfType<Component>().Where(c => c is not Transform))
            {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object target && copies.TryGetValue(target, out var mapped))
                            field.SetValue(component, mapped);
            }
            foreach (var behaviour in copies.Values.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy))
                Engine.Awake(behaviour);
            return (T)copies[original];
        }

        private static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.SetActive(original.activeSelf);
            foreach (var component in original.components)
            {
                // MemberwiseClone copies every field, private and unserialized ones too, while
                // Unity's Instantiate carries over only serialized state. Lists and other
                // references that are not Objects stay shared with the original.
                var clone = (Component)component.MemberwiseClone();
                copy.Attach(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform)
                Clone(child.gameObject, copy.transform, copies);
            return copy;
        }

        /// <summary>
        /// Takes effect at once, unlike Unity, which finishes destruction after the current Update
        /// loop, and no OnDestroy is sent. A destroyed component stays in its object's list, and
        /// GetComponent still returns it.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go)
            {
                go.transform.SetParent(null);
                Engine.Remove(go);
            }
            o.destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag. Unlike Unity, activating an object runs no Awake or OnEnable there
        /// and then; Awake waits for the next Engine.Step.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Unlike Unity, which calls Awake inside AddComponent on an active object, Awake here runs
        /// at the next Engine.Step or Instantiate.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.Components.Add(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    /// <summary>Scale is not passed on to children: a child's position is its parent's plus its own.</summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new();

        public Vector3 localPosition;

        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) / distance * maxDistanceDelta;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
    }

    public record struct Vector3(float x, float y, float z = 0)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);

        public static Vector3 Min(Vector3 a, Vector3 b) => new(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new(1, 1, 1);
        public static Color green => new(0, 1, 0);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a);
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;

        public bool Overlaps(Rect other) => other.x < x + width && x < other.x + other.width && other.y < y + height && y < other.y + other.height;
    }

    public struct LayerMask { }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;

        public static float Cos(float f) => MathF.Cos(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Abs(float f) => MathF.Abs(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Fixed at 0.02 s, so 50 Steps make one second of Time.time; in Unity it is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    /// <summary>The host sets the mouse; Down and Up hold for the one frame after the change.</summary>
    public static class Input
    {
        private static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        public static void SetMouseButton(int button, bool pressed)
        {
            held[button] = pressed;
            (pressed ? down : up)[button] = true;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held);
        }
    }

    /// <summary>Orthographic: the 1600x1000 px screen shows 100 px a world unit, its centre at world (0,0).</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// The last Camera made becomes main, unlike Unity, where main is the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public Camera() => main = this;

        public static Camera main { get; private set; }

        /// <summary>
        /// The camera's own position and size play no part, unlike in Unity. For example, screen
        /// (1000, 700) gives world (2, 2).
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => new((position.x - 800) / 100, (position.y - 500) / 100);
    }

    public class SerializeField : Attribute { }

    public class SpaceAttribute : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    /// <summary>Not Unity API: the frame loop and the renderer's place, driven by the host.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Component> Components = new();
        private static readonly HashSet<Component> awake = new(), started = new();
        private static HashSet<(BoxCollider2D trigger, BoxCollider2D other)> touching = new();
        private static Collider2D pressed;

        public static void Reset()
        {
            Objects.Clear();
            Components.Clear();
            awake.Clear();
            started.Clear();
            touching.Clear();
            Time.time = 0;
            Input.Reset();
        }

        /// <summary>One frame: Awake, Start, trigger and mouse messages, Update, then time moves on.</summary>
        public static void Step()
        {
            foreach (var behaviour in Live<MonoBehaviour>()) Awake(behaviour);
            foreach (var behaviour in Live<MonoBehaviour>())
                if (started.Add(behaviour)) Call(behaviour, "Start");

            // Unlike Unity, no Rigidbody2D is needed, and only the trigger's own object gets the
            // enter and exit messages, not the other collider's. The other collider may itself be
            // a trigger.
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            var boxes = Live<BoxCollider2D>();
            foreach (var trigger in boxes.Where(b => b.isTrigger))
                foreach (var other in boxes.Where(b => b != trigger && b.Bounds.Overlaps(trigger.Bounds)))
                    now.Add((trigger, other));
            foreach (var (trigger, other) in now.Except(touching)) Send(trigger.gameObject, "OnTriggerEnter2D", other);
            foreach (var (trigger, other) in touching.Except(now)) Send(trigger.gameObject, "OnTriggerExit2D", other);
            touching = now;

            var under = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider;
            if (Input.GetMouseButtonDown(0)) pressed = under;
            if (Input.GetMouseButtonUp(0) && pressed && under == pressed) Send(pressed.gameObject, "OnMouseUpAsButton");

            foreach (var behaviour in Live<MonoBehaviour>())
                if (behaviour) Call(behaviour, "Update");

            Time.time += Time.deltaTime;
            Input.EndFrame();
        }

        /// <summary>A line for each active object with a sprite, an enabled line or a text.</summary>
        public static void Draw(TextWriter writer)
        {
            foreach (var go in Objects.Where(o => o.activeInHierarchy))
            {
                var sprite = go.GetComponent<SpriteRenderer>();
                var line = go.GetComponent<LineRenderer>();
                if (line && !line.enabled) line = null;
                var text = go.GetComponent<UI.Text>();
                if (!sprite && !line && !text) continue;
                var shown = $"{go.name} at {(Vector2)go.transform.position} scale {(Vector2)go.transform.localScale}";
                if (sprite) shown += $" {sprite.color}";
                if (line)
                    shown += " line " + string.Join(" ", Enumerable.Range(0, line.positionCount).Select(i => (Vector2)line.GetPosition(i)));
                if (text) shown += $" \"{text.text}\"";
                writer.WriteLine(shown);
            }
        }

        internal static List<T> Live<T>() where T : Component =>
            Components.OfType<T>().Where(c => c && c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled)).ToList();

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (awake.Add(behaviour)) Call(behaviour, "Awake");
        }

        internal static void Remove(GameObject go)
        {
            foreach (Transform child in go.transform) Remove(child.gameObject);
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            Objects.Remove(go);
            Components.RemoveAll(go.components.Contains);
        }

        private static void Send(GameObject go, string message, params object[] args)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().Where(b => b)) Call(behaviour, message, args);
        }

        private static void Call(Component behaviour, string message, params object[] args) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
    }
}
