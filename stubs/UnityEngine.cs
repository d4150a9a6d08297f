// Stand-in for the Unity engine, which can't be had here: the members that the game's scripts call, and Engine.Frame
// in place of Unity's player loop. It is not Unity: nothing renders, simulates physics or plays sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) {
    }
}

public static class Engine
{
    internal static readonly List<GameObject> scene = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    private static readonly string[] messages = { "Awake", "Start", "Update" };

    // Awake for behaviours new to the scene, Start once each, Update, then the coroutines whose wait is over.
    public static void Frame(float deltaTime) {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        for (int i = 0; i < messages.Length; i++) {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>()) {
                if (behaviour.calls == i && scene.Contains(behaviour.gameObject)) {
                    behaviour.calls = Math.Min(i + 1, 2);
                    Call(behaviour, messages[i], null);
                }
            }
        }
        foreach (Coroutine coroutine in coroutines.ToArray()) {
            if (coroutine.wake <= Time.time && coroutines.Contains(coroutine)) {
                coroutine.Step();
            }
        }
    }

    internal static void Call(Component target, string method, object value) {
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(
            target, value == null ? null : new[] { value });
    }
}

public class Object
{
    public string name;

    /// <summary>
    /// The copy starts at the origin, with no children and the original's name, unlike Unity, which
    /// copies the transform and children and appends (Clone) to the name.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent = null) {
        GameObject copy = new GameObject(original.name) { tag = original.tag };
        copy.transform.parent = parent;
        foreach (Component component in original.components) {
            Component clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        return copy;
    }

    /// <summary>
    /// Destroys at once, unlike Unity, which destroys at the end of the frame.
    /// </summary>
    public static void Destroy(GameObject obj) {
        if (!Engine.scene.Remove(obj)) {
            return;
        }
        foreach (Component component in obj.components) {
            Engine.Call(component, "OnDestroy", null);
        }
        foreach (GameObject child in Engine.scene.Where(g => g.transform.parent == obj.transform).ToArray()) {
            Destroy(child);
        }
    }

    public static void DontDestroyOnLoad(GameObject target) {
        target.kept = true;
    }

    public static T[] FindObjectsOfType<T>() {
        return Engine.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public static T FindObjectOfType<T>() {
        return FindObjectsOfType<T>().FirstOrDefault();
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    public Transform transform { get; } = new Transform();
    public string tag;
    internal bool kept;
    public bool activeSelf { get; private set; } = true;

    // A prefab is an asset, not a scene object: nothing updates or finds it.
    public GameObject(string name, bool prefab = false) {
        this.name = name;
        if (!prefab) {
            Engine.scene.Add(this);
        }
    }

    public static GameObject[] FindGameObjectsWithTag(string tag) {
        return Engine.scene.Where(g => g.activeSelf && g.tag == tag).ToArray();
    }

    /// <summary>
    /// Only sets the flag; Unity also calls OnEnable or OnDisable.
    /// </summary>
    public void SetActive(bool value) {
        activeSelf = value;
    }

    public T GetComponent<T>() {
        return components.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Awake waits for the next Engine.Frame here, unlike Unity, which runs it inside AddComponent
    /// on an active object.
    /// </summary>
    public T AddComponent<T>() where T : Component, new() {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    /// <summary>
    /// A message that no component handles is ignored here, unlike Unity, which by default logs an
    /// error.
    /// </summary>
    public void SendMessage(string methodName, object value = null) {
        foreach (Component component in components.ToArray()) {
            Engine.Call(component, methodName, value);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class Transform
{
    public Vector3 position;
    public Quaternion rotation;
    public Transform parent;
}

public class MonoBehaviour : Component
{
    internal int calls;

    public Coroutine StartCoroutine(IEnumerator routine) {
        Coroutine coroutine = new Coroutine { owner = this, routine = routine };
        Engine.coroutines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopCoroutine(Coroutine routine) {
        Engine.coroutines.Remove(routine);
    }
}

public class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal float wake;

    internal void Step() {
        // A coroutine stops only when its owner's object leaves the scene; Unity also stops it
        // when the object is deactivated.
        if (!Engine.scene.Contains(owner.gameObject) || !routine.MoveNext()) {
            Engine.coroutines.Remove(this);
            return;
        }
        wake = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) {
        this.seconds = seconds;
    }
}

public static class Time
{
    public static float deltaTime;
    public static float time;
}

public class Collider : Component
{
}

public class Animator : Component
{
    public string state;
    public readonly Dictionary<string, int> integers = new Dictionary<string, int>();

    public void Play(string stateName, int layer) {
        state = stateName;
    }

    public void SetInteger(string name, int value) {
        integers[name] = value;
    }
}

public class AudioSource : Component
{
    public float volume = 1;
    public bool isPlaying { get; private set; }

    public void Play() {
        isPlaying = true;
    }

    public void Stop() {
        isPlaying = false;
    }
}

public class TextAsset : Object
{
    public string text { get; }

    public TextAsset(string text) {
        this.text = text;
    }
}

public class Texture2D : Object
{
}

public static class Debug
{
    public static void Log(object message) {
        Console.WriteLine(message);
    }

    public static void LogError(object message) {
        Console.WriteLine("Error: " + message);
    }
}

public static class JsonUtility
{
    public static T FromJson<T>(string json) {
        return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
        Vector3 way = target - current;
        float part = maxDistanceDelta / way.magnitude;
        return way.magnitude <= maxDistanceDelta ? target : new Vector3(current.x + way.x * part, current.y + way.y * part, current.z + way.z * part);
    }

    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

// A rotation is kept as the direction it looks along: nothing renders it.
public struct Quaternion
{
    public Vector3 forward;

    public static Quaternion LookRotation(Vector3 forward) {
        return new Quaternion { forward = forward };
    }
}
