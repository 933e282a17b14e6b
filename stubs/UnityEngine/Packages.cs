// Stand-ins for Unity's packages: Input System (InputAction fed by a device side that the host drives),
// UnityEvent, SceneManagement, TextMeshPro's TMP_Text and Cinemachine's camera: plain records.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action.name };
    }

    public class InputAction
    {
        public readonly string name;
        private Vector2 stick;
        private int pressedFrame = -1;

        public InputAction(string name) => this.name = name;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() { }
        public T ReadValue<T>() where T : struct => (T)(object)stick;
        public bool WasPressedThisFrame() => pressedFrame == Time.frameCount;

        // The device side, driven by the host.
        public void Press()
        {
            pressedFrame = Time.frameCount + 1;
            performed?.Invoke(default);
        }

        public void Release() => canceled?.Invoke(default);
        public void Hold(Vector2 value) => stick = value;

        public struct CallbackContext { }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> calls = new List<Action>();

        public void AddListener(Action call) => calls.Add(call);

        public void Invoke() => new List<Action>(calls).ForEach(c => c());
    }
}

namespace UnityEngine.SceneManagement
{
    // GameManager names this namespace and calls nothing in it; no scene loads here.
    public static class SceneManager { }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : Behaviour
    {
        public int Priority;
    }
}
