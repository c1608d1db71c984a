// Stand-in for Unity UI (UnityEngine.UI) and UnityEvent (UnityEngine.Events): the widgets' state and
// their persistent calls, as a scene file holds them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call set in the editor: target object, method name and an optional fixed argument.</summary>
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> calls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentListener(Object target, string methodName, object argument) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });

        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in calls)
                copy.calls.Add(new PersistentCall { target = (Object)remap(c.target), methodName = c.methodName, hasArgument = c.hasArgument, argument = remap(c.argument) });
            return copy;
        }

        // Calls each method by name: with the fixed argument, or without arguments.
        protected void InvokeAll()
        {
            foreach (var call in calls.ToArray())
            {
                if (call.target == null) continue;
                int count = call.hasArgument ? 1 : 0;
                var method = call.target.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length == count);
                if (method == null)
                {
                    Engine.Print("[error] no method " + call.methodName + " on " + call.target);
                    continue;
                }
                try { method.Invoke(call.target, call.hasArgument ? new[] { call.argument } : null); }
                catch (Exception e) { Engine.Fail(e); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokeAll();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// arg0 is dropped: each persistent call gets only its fixed argument or none, whereas
        /// Unity can also pass the event's value to dynamic listeners.
        /// </summary>
        public void Invoke(T0 arg0) => InvokeAll();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public bool raycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;
        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }

    public class Outline : Behaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] private float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                // The lower bound is always 0 in this stub, which has no minValue as Unity's
                // Slider does.
                float v = Mathf.Clamp(value, 0f, maxValue);
                if (wholeNumbers) v = (float)Math.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? string.Empty;
                if (textComponent != null) textComponent.text = m_Text;
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1f;
    }
}
