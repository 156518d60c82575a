// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TMP_InputField, the link info parsed from
// <link="id"> tags, and TMP_TextUtilities.FindIntersectingLink. The text keeps its rich-text tags; nothing is laid
// out or drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;

        /// <summary>Only the links are filled in: the stand-in has no characters' layout.</summary>
        public TMP_TextInfo textInfo => TMP_TextInfo.Parse(this);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        static readonly Regex linkTag = new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>(.*?)</link>", RegexOptions.Singleline);

        internal static TMP_TextInfo Parse(TMP_Text text)
        {
            TMP_TextInfo info = new TMP_TextInfo();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            foreach (Match m in linkTag.Matches(text.text ?? ""))
            {
                string id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                links.Add(new TMP_LinkInfo { linkId = id });
            }
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            return info;
        }
    }

    public struct TMP_LinkInfo
    {
        internal string linkId;

        public string GetLinkID() => linkId;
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
            Password
        }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        protected virtual void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (value == m_Text) return;
            m_Text = value;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>What typing into the field and pressing Enter does (the text screen's type command): the text.</summary>
        internal void EnterText(string value)
        {
            SetText(value, true);
        }
    }
}
