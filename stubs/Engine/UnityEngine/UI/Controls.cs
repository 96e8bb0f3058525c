// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, InputField, Slider, Dropdown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A click as the event system delivers it: ignored unless the button is active and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity reacts only to the left button, but eventData is ignored here, so every
            // delivered click counts.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    // value stays within 0..maxValue; changing maxValue clamps it again.
    public class Slider : Selectable
    {
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }
        /// <summary>
        /// Unlike Unity's slider, the floor is fixed at 0, with no minValue, no wholeNumbers
        /// rounding and no onValueChanged callback.
        /// </summary>
        void Set(float v) { m_Value = Mathf.Clamp(v, 0f, m_MaxValue); }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        // The index of the chosen option, kept within the options.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
            }
        }
    }
}
