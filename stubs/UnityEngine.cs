// Stand-in for the Unity engine: the members MassReplant and its host side use. No engine runs here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine;

public class Object { public string name; }

public class GameObject : Object
{
    public Transform transform = new Transform();
    readonly List<Component> components = new List<Component>();

    public GameObject(string name) { this.name = name; }

    public T GetComponent<T>() where T : Component
    {
        foreach (Component c in components) if (c is T) return (T)c;
        return null;
    }

    // As the engine does: attach, then run the component's Awake.
    public T AddComponent<T>() where T : Component, new()
    {
        // The name is copied at attach, so renaming the object afterwards does not reach its
        // components, unlike Unity.
        T c = new T(); c.gameObject = this; c.transform = transform; c.name = name;
        components.Add(c);
        MethodInfo awake = typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
        if (awake != null) awake.Invoke(c, null);
        return c;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform;
}

public class Transform
{
    public Vector3 position;
    public Quaternion rotation;
}

public class MonoBehaviour : Component
{
    // Suspended coroutines and when each resumes.
    static readonly List<(float at, IEnumerator routine)> waiting = new List<(float, IEnumerator)>();

    public void StartCoroutine(IEnumerator routine) { Resume(routine); }

    static void Resume(IEnumerator routine)
    {
        // Any yielded value but a WaitForSeconds makes this cast throw, null included, whereas
        // Unity resumes after null on the next frame.
        if (routine.MoveNext()) waiting.Add((Time.time + ((WaitForSeconds)routine.Current).seconds, routine));
    }

    // Host side: one frame of deltaTime seconds.
    public static void Frame(float deltaTime)
    {
        Time.time += deltaTime;
        foreach ((float at, IEnumerator routine) w in waiting.ToArray())
            if (w.at <= Time.time) { waiting.Remove(w); Resume(w.routine); }
    }
}

public class WaitForSeconds
{
    public readonly float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

/// <summary>
/// Written by Frame here; Unity's Time.time is read-only.
/// </summary>
public static class Time { public static float time; }

public static class Mathf
{
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
}

public enum KeyCode { None, LeftAlt, LeftShift }

public static class Input
{
    public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

    public static bool GetKey(KeyCode key) { return held.Contains(key); }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static float Distance(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
        return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
}

public struct Quaternion { public float x, y, z, w; }
