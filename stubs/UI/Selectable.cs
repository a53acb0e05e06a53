// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle and InputField.
// They answer the pointer events a host hands over through ExecuteEvents: a press selects the
// control (when the scene has an EventSystem), a click presses a button or flips a toggle.
// Nothing is drawn for their states; there is no keyboard, so an input field's text is set by code.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>An on/off switch; its graphic shows while it is on.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        /// <summary>Setting a new value shows or hides the graphic and fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                ShowGraphic();
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>Sets the value and its graphic without firing onValueChanged.</summary>
        public void SetIsOnWithoutNotify(bool value)
        {
            m_IsOn = value;
            ShowGraphic();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ShowGraphic();
        }

        void ShowGraphic()
        {
            if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1 : 0, 0, true);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>
    /// A text box. Selecting it starts an edit; deselecting it ends the edit and fires onEndEdit.
    /// Number content types keep only what makes a number.
    /// </summary>
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] int m_Caret;

        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; text = m_Text; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get; private set; }

        /// <summary>Setting a different text fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = Validate(value ?? string.Empty);
                if (m_Text == value) return;
                m_Text = value;
                m_Caret = Mathf.Min(m_Caret, m_Text.Length);
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        string Validate(string s)
        {
            bool integer = m_ContentType == ContentType.IntegerNumber, decimalNumber = m_ContentType == ContentType.DecimalNumber;
            if (!integer && !decimalNumber) return s;
            var sb = new StringBuilder();
            foreach (char c in s)
                if (char.IsDigit(c) || (c == '-' && sb.Length == 0) || (c == '.' && decimalNumber && !sb.ToString().Contains(".")))
                    sb.Append(c);
            return sb.ToString();
        }

        public void MoveTextEnd(bool shift) => m_Caret = m_Text.Length;

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            isFocused = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (isFocused)
            {
                isFocused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
        }
    }
}
