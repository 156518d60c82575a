// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TMP_InputField, the link info parsed from
// <link="id"> tags, and TMP_TextUtilities.FindIntersectingLink. The text keeps its rich-text tags; nothing is laid
// out or drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        /// <summary>Only the links are filled in: the stand-in has no characters' layout.</summary>
        public TMP_TextInfo textInfo => TMP_TextInfo.Parse(this);

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        static readonly Regex linkTag = new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>(.*?)</link>", RegexOptions.Singleline);

        internal static TMP_TextInfo Parse(TMP_Text text)
        {
            TMP_TextInfo info = new TMP_TextInfo { textComponent = text };
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            foreach (Match m in linkTag.Matches(text.text ?? ""))
            {
                string id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                links.Add(new TMP_LinkInfo { textComponent = text, linkId = id, linkText = Regex.Replace(m.Groups[4].Value, "<[^>]*>", "") });
            }
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            return info;
        }
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        internal string linkId;
        internal string linkText;

        public string GetLinkID() => linkId;
        public string GetLinkText() => linkText;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The stand-in lays nothing out, so no position can be tested against the characters: a pointer on the text
        /// is taken to be on its first link. Returns 0 when the text has a link, else -1.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return text != null && text.textInfo.linkCount > 0 ? 0 : -1;
        }
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        bool m_IsFocused;

        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
        public bool isFocused => m_IsFocused;

        /// <summary>0 means no limit; a lower limit cuts the text.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) SetText(m_Text, true);
            }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        protected virtual void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text) return;
            m_Text = value;
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>The text component shows the text (masked for passwords); the placeholder only while empty.</summary>
        void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            m_IsFocused = false;
            base.OnDisable();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_IsFocused = true;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_IsFocused) return;
            m_IsFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>What typing into the field and pressing Enter does (the text screen's type command): the text, then submit, then the edit ends.</summary>
        internal void EnterText(string value)
        {
            ActivateInputField();
            SetText(value, true);
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }
}
