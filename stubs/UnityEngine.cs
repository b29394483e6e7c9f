/*
 * Plain stand-in for the Unity engine, which is a host and is not rebuilt: objects with Unity's bool
 * test, components on game objects, the Awake and OnDestroy calls the engine makes, and SendMessage,
 * which the host uses in place of the physics step that sends trigger callbacks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
namespace UnityEngine;
public enum FindObjectsInactive { Exclude, Include }
public enum FindObjectsSortMode { None }
public class Object
{
    private bool destroyed;
    public static implicit operator bool([NotNullWhen(true)] Object? obj) => obj is not null && !obj.destroyed;
    // Immediate here; a game object takes its components with it, and each gets OnDestroy.
    public static void Destroy(Object obj)
    {
        if (!obj) return;
        obj.destroyed = true;
        if (obj is GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray()) Destroy(component);
        }
        else if (obj is Component component)
        {
            component.gameObject.components.Remove(component);
            GameObject.Call(component, "OnDestroy");
        }
    }
    public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sort) where T : Object =>
        GameObject.All.Where(o => o && (inactive == FindObjectsInactive.Include || o.activeSelf))
            .SelectMany(o => o.components.OfType<T>()).ToArray();
}
public sealed class GameObject : Object
{
    internal static readonly List<GameObject> All = new();
    internal readonly List<Component> components = new();
    public GameObject()
    {
        All.Add(this);
        transform = AddComponent<Transform>();
    }
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public void SetActive(bool value) => activeSelf = value;
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new() { gameObject = this };
        components.Add(component);
        Call(component, "Awake");
        return component;
    }
    public void SendMessage(string methodName, object? value)
    {
        foreach (Component component in components.ToArray()) Call(component, methodName, value);
    }
    internal static void Call(Component component, string methodName, params object?[] args) =>
        component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(component, args);
}
public class Component : Object
{
    public GameObject gameObject { get; internal set; } = null!;
    public Transform transform => gameObject.transform;
    public bool TryGetComponent<T>(out T component)
    {
        component = gameObject.components.OfType<T>().FirstOrDefault()!;
        return component is not null;
    }
}
public class Behaviour : Component
{
    public bool enabled = true;
    public bool isActiveAndEnabled => enabled && gameObject.activeSelf;
}
public class MonoBehaviour : Behaviour
{
}
public sealed class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 lossyScale = new(1f, 1f, 1f);
    public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation) =>
        (position, rotation) = (newPosition, newRotation);
}
public class Collider : Component
{
    public bool isTrigger;
    // The body this collider moves with, on its own object or a parent's.
    public Rigidbody? attachedRigidbody;
}
public sealed class CapsuleCollider : Collider
{
    public float radius;
    public float height;
    public Vector3 center;
    public int direction;
}
public sealed class Rigidbody : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public bool isKinematic;
    public Vector3 linearVelocity;
    public Vector3 angularVelocity;
}
public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => default;
    public static Vector3 up => new(0f, 1f, 0f);
    public static Vector3 forward => new(0f, 0f, 1f);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}
public record struct Quaternion(float x, float y, float z, float w)
{
    // Rotates v by this unit quaternion: v + w t + q x t, with t = 2 q x v.
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 t = new(2f * (q.y * v.z - q.z * v.y), 2f * (q.z * v.x - q.x * v.z), 2f * (q.x * v.y - q.y * v.x));
        return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
    }
}
public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Max(float a, float b) => Math.Max(a, b);
}
public static class Time
{
    public static float time { get; set; }
}
