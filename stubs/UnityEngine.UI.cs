// Stand-in for Unity's UI, events and TextMeshPro (no Unity here): only the members that the game calls,
// and Button.Press, the tap that the input system would send.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            listeners.ToList().ForEach(l => l());
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public enum Origin360
        {
            Bottom,
            Right,
            Top,
            Left
        }
    }

    public class Selectable : Component
    {
        public bool interactable = true;
        public Image image;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// A tap: nothing happens unless the button is active, interactable and under no non-interactable CanvasGroup.
        /// </summary>
        public void Press()
        {
            if (!interactable || !gameObject.activeInHierarchy)
                return;
            for (Transform t = transform; t; t = t.parent)
                if (t.gameObject.components.OfType<CanvasGroup>().Any(g => !g.interactable))
                    return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;

        public float alpha
        {
            get { return color.a; }
            set { color.a = value; }
        }
    }
}
