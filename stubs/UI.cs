// Stand-in for Unity's UI (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems) and
// TextMeshPro (TMPro): events, buttons, the selected object, texts, input fields and dropdowns.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Delegate>(calls);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() => calls.ToList().ForEach(c => ((UnityAction)c)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) => calls.ToList().ForEach(c => ((UnityAction<T0>)c)(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;

        void OnEnable() => current = this;

        // Selecting another object deselects the selected input field, which raises its onDeselect.
        public void SetSelectedGameObject(GameObject selected)
        {
            var old = this.selected;
            this.selected = selected;
            var field = old != null && old != selected ? old.GetComponent<TMPro.TMP_InputField>() : null;
            field?.onDeselect.Invoke(field.text);
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Behaviour
    {
        string value = "";

        public string text { get => value; set => this.value = value ?? ""; }
        public UnityEvent<string> onSubmit { get; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
        public UnityEvent<string> onDeselect { get; } = new UnityEvent<string>();

        public void ActivateInputField() => EventSystem.current.SetSelectedGameObject(gameObject);
        /// <summary>
        /// This does nothing in this stub. TextMeshPro's version takes the field out of editing so
        /// it stops receiving keyboard input.
        /// </summary>
        public void DeactivateInputField() { }
    }

    public class TMP_Dropdown : Behaviour
    {
        /// <summary>
        /// Setting value in this stub stores any int and raises no event. TextMeshPro clamps the
        /// value to the option range and invokes onValueChanged.
        /// </summary>
        public int value { get; set; }
    }

    public static class TMPro_ExtensionMethods
    {
        // One char code per character.
        public static int[] ToIntArray(this string text) => text.Select(c => (int)c).ToArray();
    }
}
