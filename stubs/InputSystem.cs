// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions bound to keys of the
// stand-in keyboard, a button or a composite 2D vector, read once a frame while enabled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction
    {
        static readonly List<InputAction> enabledActions = new List<InputAction>();
        readonly List<(string part, KeyCode key)> bindings = new List<(string, KeyCode)>();
        Vector2 value;

        /// <summary>
        /// The name and type are ignored in this stub, so a Button action reads as a Vector2.
        /// Unity's InputAction keeps both.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            if (binding != null) bindings.Add(("", Key(binding)));
        }

        public bool triggered { get; private set; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() { if (!enabledActions.Contains(this)) enabledActions.Add(this); }
        public void Disable() => enabledActions.Remove(this);

        /// <summary>
        /// The composite's name is ignored, and any part other than Up, Down or Left counts as
        /// Right. Unity builds the named composite.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        // "<Keyboard>/leftShift" names KeyCode.LeftShift.
        static KeyCode Key(string path) => Enum.Parse<KeyCode>(path.Substring(path.IndexOf('/') + 1), true);

        internal static void Poll() => enabledActions.ToList().ForEach(a => a.Read());

        // Performed when the value changes to non-zero, canceled when it returns to zero.
        void Read()
        {
            triggered = false;
            var v = Vector2.zero;
            foreach (var (part, key) in bindings.Where(b => Engine.held.Contains(b.key)))
                switch (part)
                {
                    case "Up": v.y += 1; break;
                    case "Down": v.y -= 1; break;
                    case "Left": v.x -= 1; break;
                    default: v.x += 1; break;
                }
            if (v.x == value.x && v.y == value.y) return;
            value = v;
            if (v.x == 0 && v.y == 0) { canceled?.Invoke(new CallbackContext(v)); return; }
            triggered = true;
            performed?.Invoke(new CallbackContext(v));
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;

            internal CompositeSyntax(InputAction action) { this.action = action; }

            public CompositeSyntax With(string name, string binding)
            {
                action.bindings.Add((name, Key(binding)));
                return this;
            }
        }

        public struct CallbackContext
        {
            readonly Vector2 value;

            internal CallbackContext(Vector2 value) { this.value = value; }

            public T ReadValue<T>() where T : struct => (T)(object)value;
        }
    }
}
