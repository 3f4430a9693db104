// Stand-in for Unity's Input System package and the input devices: the host sets a control's value by its path, and
// every enabled action bound to that control reacts as the package's actions do.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputDevice { }
    public class Keyboard : InputDevice { }
    public class Mouse : InputDevice { }
    public class Gamepad : InputDevice { }

    public class InputControl
    {
        public InputDevice device { get; internal set; }
        internal Vector2 value;
    }

    public static class InputSystem
    {
        static readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>();
        static readonly InputDevice[] devices = { new Keyboard(), new Mouse(), new Gamepad() };
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        internal static InputControl Control(string path)
        {
            if (!controls.TryGetValue(path, out InputControl control))
                controls[path] = control = new InputControl { device = Array.Find(devices, d => path.StartsWith($"<{d.GetType().Name}>")) };
            return control;
        }

        /// <summary>Stand-in only: sets a control, such as "&lt;Keyboard&gt;/r" or "&lt;Gamepad&gt;/leftStick", to a value.</summary>
        public static void SetControl(string path, Vector2 value)
        {
            InputControl control = Control(path);
            control.value = value;
            foreach (InputAction action in enabledActions.ToArray()) action.OnControlChanged(path, control);
        }

        internal static void Reset()
        {
            controls.Clear();
            enabledActions.Clear();
        }
    }

    public class InputActionMap
    {
        public string name { get; }
        readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name) { this.name = name; }

        public InputAction AddAction(string name, params string[] bindings)
        {
            var action = new InputAction();
            foreach (string binding in bindings) action.bindings.Add(new[] { binding });
            actions.Add(action);
            return action;
        }

        public void Enable()
        {
            foreach (InputAction action in actions)
                if (!InputSystem.enabledActions.Contains(action)) InputSystem.enabledActions.Add(action);
        }

        public void Disable()
        {
            foreach (InputAction action in actions)
            {
                InputSystem.enabledActions.Remove(action);
                // Disabling zeroes the value without raising canceled. In Unity's Input System,
                // disabling an action that is in progress cancels it and invokes canceled.
                action.value = Vector2.zero;
            }
        }
    }

    public class InputAction
    {
        public event Action<CallbackContext> started, performed, canceled;
        // Each binding is one control path, or the up, down, left and right parts of a composite.
        internal readonly List<string[]> bindings = new List<string[]>();
        internal Vector2 value;

        /// <summary>A composite that reads (right - left, up - down); a part may be null.</summary>
        public InputAction AddCompositeBinding(string up, string down, string left, string right)
        {
            bindings.Add(new[] { up, down, left, right });
            return this;
        }

        internal void OnControlChanged(string path, InputControl control)
        {
            foreach (string[] binding in bindings)
            {
                if (Array.IndexOf(binding, path) < 0) continue;
                Vector2 next = binding.Length == 1 ? control.value : new Vector2(Part(binding[3]) - Part(binding[2]), Part(binding[0]) - Part(binding[1]));
                if (next.Equals(value)) continue;
                bool wasAtRest = value.magnitude == 0;
                value = next;
                var context = new CallbackContext { control = control, value = next };
                if (next.magnitude == 0) canceled?.Invoke(context.In(3));
                else
                {
                    if (wasAtRest) started?.Invoke(context.In(1));
                    performed?.Invoke(context.In(2));
                }
            }
        }

        static float Part(string path) => path == null ? 0 : InputSystem.Control(path).value.x;

        public struct CallbackContext
        {
            int phase;
            internal Vector2 value;
            public InputControl control { get; internal set; }
            public bool started => phase == 1;
            public bool performed => phase == 2;
            public bool canceled => phase == 3;

            internal CallbackContext In(int phase) => new CallbackContext { phase = phase, value = value, control = control };
            public T ReadValue<T>() where T : struct => (T)(object)(typeof(T) == typeof(float) ? value.x : value);
            public bool ReadValueAsButton() => value.magnitude >= 0.5f;
        }
    }
}
