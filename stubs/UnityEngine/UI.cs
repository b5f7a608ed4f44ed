// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and pointer events
// (UnityEngine.EventSystems): state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        /// <summary>
        /// Stays null until it is set, whereas Unity's Graphic returns a default material when none
        /// is assigned.
        /// </summary>
        public Material material { get; set; }
    }

    public class Button : Behaviour
    {
        [System.NonSerialized]
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class CanvasScaler : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public Vector3 worldPosition;
    }

    public class PointerEventData
    {
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
