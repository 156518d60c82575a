using UnityEngine;

namespace Template.Helpers
{
    public class UrlLink : MonoBehaviour
    {
        public string url;

        /// <summary>
        /// Open the url link
        /// </summary>
        public void OpenLink()
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// Open url link immediately
        /// </summary>
        public void OpenLinkImmediate(string url)
        {
            // Uses the parameter, which hides the url field.
            Application.OpenURL(url);
        }
    }
}
