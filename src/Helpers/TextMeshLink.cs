/*
 * Styles hyperlinks in a TextMeshPro text and opens them in the browser when clicked. At the end
 * of the frame after enabling, EnrichText looks for a span of text between '>' and '<'. It wraps
 * either that span, or a shortened form of the first URL in the text, in blue, underlined, bold
 * markup just before the closing link tag. OnPointerClick asks TextMeshPro which link lies under
 * the pointer, turns its link ID into a URL and passes it to Application.OpenURL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Template.Helpers
{
    [RequireComponent(typeof(TMP_Text))]
    public class TextMeshLink : MonoBehaviour, IPointerClickHandler
    {
        public TMP_Text linkText;
        public Camera viewcamera;
        public bool debugOn;

        public WebCallMethod webCallMethod;

        void Awake()
        {
            CheckReferences();
        }
        void OnEnable()
        {
            StartCoroutine(EnrichTextCR());
        }

        IEnumerator EnrichTextCR()
        {
            yield return new WaitForEndOfFrame();
            EnrichText();
        }
        public void EnrichText()
        {
            // An empty result means no span matched, which selects the branch that styles the URL
            // found anywhere in the text.
            string strippedTxt = GetStringBetweenCharacters(linkText.text, '>', '<');
            if (Tools.IsNullOrEmpty(strippedTxt))
                linkText.SetText(linkText.text.Replace("</link>", TextTypo(linkText.text, true)));
            else
                // has link tags
                linkText.SetText(linkText.text.Replace(strippedTxt + "</link>", TextTypo(strippedTxt, false)));
        }
        string TextTypo(string txt, bool shortLink)
        {
            // The result ends with the closing link tag, so each Replace in EnrichText keeps the
            // link closed while inserting the style tags before it.
            return "<color=blue><u><b>" + (shortLink ? ShortenLink(GetLink(txt)) : txt) + "</b></u></color></link>";
        }

        string GetLink(string txt)
        {
            if (Tools.IsNullOrEmpty(txt))
                return "";

            // extract link for http and www.
            Regex regex = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (regex.Matches(txt).Count > 0)
                return regex.Matches(txt)[0].Value;
            else
                return string.Empty;
        }

        public static bool HasLink(string txt)
        {
            if (Tools.IsNullOrEmpty(txt))
                return false;

            // extract link for http and www.
            Regex regex = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (regex.Matches(txt).Count > 0)
                return true;
            else
                return false;
        }

        string ShortenLink(string link)
        {
            if (link.Contains("www."))
                link = link.Replace("www.", "");

            return link;
        }
        string GetStringBetweenCharacters(string txt, char charFrom, char charTo)
        {
            // Matches the shortest text from charFrom to charTo where each sits at a word
            // boundary. Trim then strips those two characters from both ends of the first match.
            Regex regex = new Regex(@"\b" + charFrom + "(.+?)" + @"\b" + charTo, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (regex.Matches(txt).Count > 0)
                return regex.Matches(txt)[0].Value.Trim(charFrom, charTo); // strips
            else
                return string.Empty;
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(linkText, eventData.position, viewcamera);
            if (linkIndex != -1) // was a link clicked?
            {
                TMP_LinkInfo linkInfo = linkText.textInfo.linkInfo[linkIndex];
                // open the link id as a url, which is the metadata we added in the text field
                if (debugOn)
                    Debug.Log("Original Link: " + linkInfo.GetLinkID());

                string url = linkInfo.GetLinkID().Contains("http://") || linkInfo.GetLinkID().Contains("https://") ? linkInfo.GetLinkID() : "http://" + linkInfo.GetLinkID();
                OpenURL(url);
            }
        }

        void OpenURL(string url)
        {
            if (debugOn)
            {
                Debug.Log("Open Url: " + url);
                Debug.Log("WebCallMethod: " + webCallMethod);
            }

            Application.OpenURL(url);
        }
        public void ToggleSelection(bool enable)
        {
            // In this class, webCallMethod is read only for debug logging and does not change how
            // OpenURL opens the link.
            webCallMethod = enable ? WebCallMethod.js : WebCallMethod.eval;
            if (debugOn)
                Debug.Log("Toggle WebCallMethod to: " + webCallMethod);
        }

        void CheckReferences()
        {
            if (linkText == null)
                linkText = GetComponent<TMP_Text>();
        }

        public enum WebCallMethod
        {
            js,
            eval
        }
    }
}
