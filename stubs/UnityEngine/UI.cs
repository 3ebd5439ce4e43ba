// Stand-in for UnityEngine.UI: the widgets as data holders with working events. Nothing is drawn; Button and
// Toggle take the event system's click (sent by the player's tap command) the way Unity's do.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        [field: SerializeField] public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] float m_FillAmount = 1;
        [field: SerializeField] public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = value < 0 ? 0 : value > 1 ? 1 : value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1;
        TextGenerator generator;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        [field: SerializeField] public Font font { get; set; }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator()); } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        Image m_Image;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image
        {
            get { return m_Image ? m_Image : (m_Image = GetComponent<Image>() ?? gameObject.AddComponent<Image>()); }
            set { m_Image = value; }
        }
        public virtual bool IsInteractable() { return m_Interactable; }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        readonly ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); } }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        readonly SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
        // The Text that shows what is typed (scenes point game code at it).
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent) m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    // The caption Text shows the chosen option. A tap opens the list, as Unity's does: a child "Dropdown List" with a
    // Toggle "Item i: text" per option (the chosen one on); tapping an item chooses it and closes the list.
    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData { public OptionData(string text) { this.text = text; } public string text { get; set; } }
        public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int m_Value;
        List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] Text m_CaptionText;
        GameObject m_List;
        readonly DropdownEvent m_OnValueChanged = new DropdownEvent();
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public int value
        {
            get { return m_Value; }
            set { if (m_Options.Count == 0) return; value = Mathf.Clamp(value, 0, m_Options.Count - 1); if (m_Value == value) return; m_Value = value; RefreshShownValue(); m_OnValueChanged.Invoke(value); }
        }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var o in options) m_Options.Add(new OptionData(o)); RefreshShownValue(); }
        public void RefreshShownValue() { if (m_CaptionText) m_CaptionText.text = m_Options.Count > 0 ? m_Options[m_Value].text : ""; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || m_List) return;
            var list = m_List = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + m_Options[i].text).AddComponent<Toggle>();
                item.transform.SetParent(list.transform, false);
                item.isOn = i == m_Value;
                item.onValueChanged.AddListener(on => { value = index; Destroy(list); });
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] bool m_Horizontal = true;
        Vector2 m_NormalizedPosition = new Vector2(0, 1); // content at the top left, as a laid-out scroll view starts
        readonly ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { if (m_NormalizedPosition.x == value.x && m_NormalizedPosition.y == value.y) return; m_NormalizedPosition = value; m_OnValueChanged.Invoke(value); }
        }
    }

    public class LayoutElement : UIBehaviour { [field: SerializeField] public virtual float preferredWidth { get; set; } = -1; }
    public class CanvasScaler : UIBehaviour { [field: SerializeField] public float matchWidthOrHeight { get; set; } }
    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100, 100); }
    public class RectMask2D : UIBehaviour { }
    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect { [field: SerializeField] public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f); }
    public class Outline : Shadow { }
}
