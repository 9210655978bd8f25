// Stands in for Unity's UI controls UnityEngine.UI.Selectable, Button and InputField: state and events, no input handling of their own.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>
    /// The host presses it by invoking onClick (after its own checks of active and interactable).
    /// </summary>
    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>
    /// The host types into it by setting text and invoking onValueChanged / onEndEdit.
    /// </summary>
    public class InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [System.Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public void ActivateInputField()
        {
        }
    }
}
