// Stand-ins for Unity's plain parts: records with no engine behind them (Animator, audio, particles, UI, camera,
// cursor, application, time, debug log, legacy input) and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();
        public string state;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The clips' animation events, set by the host: a clip plays on Play(state) or on the trigger that leads to it.
        public readonly List<(string clip, float time, string method)> events = new List<(string, float, string)>();

        public static int StringToHash(string name)
        {
            // Uses string.GetHashCode, unlike Unity's own hash, and SetFloat by id finds only
            // names hashed here first.
            hashes[name.GetHashCode()] = name;
            return name.GetHashCode();
        }

        public void Play(string stateName)
        {
            state = stateName;
            PlayClip(stateName);
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            PlayClip(name);
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(int id, float value) => parameters[hashes[id]] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;

        private void PlayClip(string clip)
        {
            foreach (var e in events.Where(e => e.clip == clip))
            {
                World.After(e.time, () => gameObject.SendMessage(e.method));
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = enabled;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Texture2D : Object
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Checks only that the object is active and tagged; Unity also requires the Camera
        /// component to be enabled.
        /// </summary>
        public static Camera main => World.Objects.FirstOrDefault(g => g.activeInHierarchy && g.CompareTag("MainCamera"))?.GetComponent<Camera>();

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float f = Screen.height / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + v.x / v.z * f, Screen.height / 2f + v.y / v.z * f, v.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size here; Unity reports the current game window's size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed here; in Unity fixedDeltaTime is settable, 0.02 by default.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale = 1;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum KeyCode { Alpha1 = 49, Alpha2, Alpha3 }

    public static class Input
    {
        internal static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out int f) && f == Time.frameCount;

        // Host: the key is down for the next frame.
        public static void PressKey(KeyCode key) => downFrame[key] = Time.frameCount + 1;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) => this.type = type;
    }
}
