// Stands in for the Unity engine (no engine runs here): UnityEngine.Events, the UI controls of
// UnityEngine.UI (plain state, nothing drawn) and UnityEngine.EventSystems.
using System;
using System.Collections.Generic;
using EngineStandIn;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time, called in the order they were added.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> _listeners = new List<Delegate>();

        /// <summary>Each listener is called; one that throws is logged (as the engine's event system does) and the others still run.</summary>
        internal void InvokeAll(params object[] args)
        {
            foreach (Delegate listener in _listeners.ToArray())
            {
                try { listener.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Engine.ReportException(e.InnerException ?? e, "event listener"); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void Invoke() { InvokeAll(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        private Color _color = Color.white;

        public virtual Color color { get { return _color; } set { _color = value; } }

        /// <summary>Nothing is drawn, so nothing fades.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private Sprite _sprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture _texture;

        public Texture texture { get { return _texture; } set { _texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class Selectable : UIBehaviour
    {
        private bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [NonSerialized] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            private string _text;

            public OptionData(string text) { _text = text; }

            public string text { get { return _text; } set { _text = value; } }
        }

        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> _options = new List<OptionData>();
        private int _value;
        [NonSerialized] private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return _options; } set { _options = value ?? new List<OptionData>(); } }

        public DropdownEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        /// <summary>Clamped to the options; onValueChanged fires only when the value changes.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                // With no options this stub stores the value as given and fires onValueChanged,
                // unlike Unity's Dropdown, which leaves the value unchanged while the game runs
                // when the list is empty.
                int clamped = _options.Count == 0 ? value : Mathf.Clamp(value, 0, _options.Count - 1);
                if (clamped == _value) return;
                _value = clamped;
                _onValueChanged.Invoke(_value);
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";
        [NonSerialized] private SubmitEvent _onEndEdit = new SubmitEvent();

        public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }

        /// <summary>Ending the edit, onEndEdit, is the host's part.</summary>
        public string text { get { return _text; } set { _text = value ?? ""; } }
    }
}
