// Stand-in for Unity's UI, events and event-system namespaces (not the real engine): the controls
// the Memoryer scripts use, with the behaviour Unity documents for the members they call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (var c in calls.ToList()) Engine.Run(() => c()); }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg) { foreach (var c in calls.ToList()) Engine.Run(() => c(arg)); }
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
        public Color color = Color.white;
        public VertexHelper mesh;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        /// <summary>
        /// This stub rebuilds the mesh at once, unlike Unity, which only marks the graphic for
        /// rebuilding at the next canvas update.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
            mesh = new VertexHelper();
            OnPopulateMesh(mesh);
        }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        // a simple estimate: half the font size for a narrow character, the whole size for a wide one
        public float preferredWidth { get { return text.Sum(ch => ch < 0x2E80 ? fontSize * 0.5f : fontSize); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public struct SpriteState
    {
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
        public Image image { get { return GetComponent<Image>(); } }
        public bool IsInteractable() { return interactable && enabled && gameObject.activeInHierarchy; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn;
        ToggleGroup _group;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_group != null && !value && _group.toggles.All(t => t == this || !t.isOn)) value = true;
                if (_isOn == value) return;
                _isOn = value;
                if (value && _group != null) _group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null) _group.toggles.Remove(this);
                _group = value;
                if (value == null) return;
                value.toggles.Add(this);
                if (_isOn) value.NotifyToggleOn(this);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToList()) if (t != toggle && t) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        string _text = "";
        internal static InputField focused;
        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
        public bool isFocused { get { return focused == this; } }
        public void Select() { focused = this; }
    }

    public class VertexHelper
    {
        public List<UIVertex> vertices = new List<UIVertex>();
        public int currentVertCount { get { return vertices.Count; } }
        public void Clear() { vertices.Clear(); }
        public void AddUIVertexQuad(UIVertex[] verts) { vertices.AddRange(verts); }
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }
}
