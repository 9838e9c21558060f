// A stand-in for the Unity engine: the members that the scripts in src/ call, and the engine's part
// that a host drives (Engine: the scene and the frame loop; Input: the keys and touches of a frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// The host's side: the objects in the scene and the frame loop that runs their scripts.
/// </summary>
public static class Engine
{
    public static readonly List<GameObject> scene = new List<GameObject>();
    public static bool quit;
    internal static readonly List<GameObject> doomed = new List<GameObject>();

    public static void Reset()
    {
        scene.Clear();
        quit = false;
    }

    /// <summary>
    /// Takes the object and its children out of the scene, so that it serves as a prefab.
    /// </summary>
    public static void Prefab(GameObject obj)
    {
        scene.RemoveAll(obj.Tree().Contains);
    }

    /// <summary>
    /// Start where due, one fixed step, Update, then the frame's destroys and input are cleared.
    /// </summary>
    public static void Frame()
    {
        Send("FixedUpdate");
        Send("Update");
        foreach (var obj in doomed.SelectMany(obj => obj.Tree()).Where(scene.Remove).ToList())
        {
            obj.components.OfType<MonoBehaviour>().ToList().ForEach(script => Call(script, "OnDestroy"));
        }
        doomed.Clear();
        Input.pressed.Clear();
        Input.released.Clear();
        Input.touches = new Touch[0];
    }

    private static void Send(string message)
    {
        foreach (var script in scene.SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList())
        {
            if (!script.started)
            {
                script.started = true;
                Call(script, "Start");
            }
            Call(script, message);
        }
    }

    private static void Call(MonoBehaviour script, string message)
    {
        try
        {
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(script, null);
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
        }
    }
}

public class Object
{
    public static void Destroy(GameObject obj)
    {
        Engine.doomed.Add(obj);
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = Instantiate(original);
        copy.transform.position = position;
        return copy;
    }

    /// <summary>
    /// Copies the object with its children and components into the scene. Public fields that
    /// point inside the original point at the copy's part; the others keep their value.
    /// </summary>
    public static GameObject Instantiate(GameObject original)
    {
        var parts = new Dictionary<object, object>();
        GameObject copy = Copy(original, parts);
        copy.name += "(Clone)";
        foreach (var part in parts.Where(part => part.Key is Component))
        {
            foreach (var field in part.Key.GetType().GetFields())
            {
                object value = field.GetValue(part.Key);
                field.SetValue(part.Value, value != null && parts.ContainsKey(value) ? parts[value] : value);
            }
        }
        return copy;
    }

    private static GameObject Copy(GameObject original, Dictionary<object, object> parts)
    {
        var copy = new GameObject(original.name) { tag = original.tag };
        parts[original] = copy;
        foreach (var component in original.components)
        {
            parts[component] = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
        }
        foreach (var child in original.transform.children)
        {
            Copy(child.gameObject, parts).transform.parent = copy.transform;
        }
        return copy;
    }
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public Transform transform => (Transform)components[0];

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public static GameObject Find(string name) => Engine.scene.FirstOrDefault(obj => obj.name == name);

    public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.FirstOrDefault(obj => obj.tag == tag);

    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string name => gameObject.name;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    internal bool started;
}

/// <summary>
/// Position and scale are the world's: views stay at the origin with scale 1.
/// </summary>
public class Transform : Component
{
    public Vector3 position, localScale = new Vector3(1, 1, 1);
    internal readonly List<Transform> children = new List<Transform>();
    private Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
}

public class Camera : Component
{
    public float orthographicSize = 5;

    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    /// <summary>
    /// Pixels, origin bottom left, to world units, for an orthographic camera.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 point)
    {
        float unit = orthographicSize * 2 / Screen.height;
        Vector3 at = transform.position;
        return new Vector3(at.x + (point.x - Screen.width / 2f) * unit, at.y + (point.y - Screen.height / 2f) * unit, at.z + point.z);
    }
}

public static class Screen
{
    public static int width = 480, height = 800;
}

/// <summary>
/// A circle whose radius scales with its object.
/// </summary>
public class Collider2D : Component
{
    public float radius = 0.5f;
    public bool enabled = true;

    internal bool Holds(Vector2 point)
    {
        float x = point.x - transform.position.x, y = point.y - transform.position.y, r = radius * transform.localScale.x;
        return x * x + y * y <= r * r;
    }
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Transform transform => collider?.transform;
}

public static class Physics2D
{
    /// <summary>
    /// With no direction, as the scripts call it: the hit is the first collider holding the point.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
    {
        collider = Engine.scene.Select(obj => obj.GetComponent<Collider2D>()).FirstOrDefault(collider => collider?.enabled == true && collider.Holds(origin))
    };
}

public enum KeyCode
{
    Mouse0,
    Escape
}

public enum TouchPhase
{
    Began,
    Stationary
}

public struct Touch
{
    public Vector2 position;
    public TouchPhase phase;
}

public static class Input
{
    public static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
    public static Vector3 mousePosition;
    public static bool touchSupported;
    public static Touch[] touches = new Touch[0];

    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

    public static bool GetKeyUp(KeyCode key) => released.Contains(key);
}

public struct Vector2
{
    public float x, y;
    public static readonly Vector2 zero;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

    public static implicit operator Vector2(Vector3 v) => new Vector2 { x = v.x, y = v.y };

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
}

public struct Quaternion
{
    public static readonly Quaternion identity;
}

public struct Color
{
    public float r, g, b, a;
}

public class Material
{
    public Color color;
}

public class Renderer : Component
{
    public Material material;
}

public class AudioClip : Object
{
    public string name;
}

/// <summary>
/// Devices, plain stand-ins: sound and vibration are printed, Quit tells the host to stop.
/// </summary>
public class AudioSource : Component
{
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound " + clip.name);
}

public static class Handheld
{
    public static void Vibrate() => Console.WriteLine("vibration");
}

public static class Application
{
    public static string persistentDataPath = Environment.CurrentDirectory;

    public static void Quit() => Engine.quit = true;
}
