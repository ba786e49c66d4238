// Plain stand-in for the Unity engine's UI, events and input, not the engine itself: state only.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
        public Color color { get; set; }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// Setting isOn here only stores the value, whereas Unity's Toggle also raises its
        /// onValueChanged event when the value changes.
        /// </summary>
        public bool isOn { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _Listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in _Listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
