/*
 * Lists avatar choices in a panel and pages through them, and records which avatar the player
 * picks. Zenject injects the settings and an item factory through Construct. InitAvatarList sorts
 * the avatars and keeps a copy of their settings, then counts the pages. CreatePageItems clears
 * the panel and uses that copy to rebuild only one page of items. AvatarClicked stores the chosen
 * id and enables the OK button, and the OK and Cancel handlers raise their events and can hide the
 * panel.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class AvatarPanel : MonoBehaviour
    {
        public Transform itemParent;
        public ToggleGroup group;
        public ClearChildren clearChildren;
        [SerializeField] Button OKButton;

        public UnityEvent onOKButtonClicked;
        public UnityEvent onCancelButtonClicked;
        public UnityEvent clickSFX;

        [Header("Page Layout")]
        public TextMeshProUGUI pageTxt;

        public int activePageIndex;
        public int totalPages;

        AvatarItem.Factory avatarItemFactory;

        /// <summary>
        /// Zenject calls this when it injects the component, so settings and the factory are set
        /// before any other method here can use them.
        /// </summary>
        [Inject]
        public void Construct(Settings settings, AvatarItem.Factory avatarItemFactory)
        {
            this.settings = settings;
            this.avatarItemFactory = avatarItemFactory;
        }

        public void Show(bool enable)
        {
            if(settings.debugOn)Debug.Log($"Show AvatarPanel: {enable.ToString()}");
            // OK stays disabled every time the panel is shown or hidden, until AvatarClicked turns
            // it back on.
            OKButton.interactable = false;
            gameObject.SetActive(enable);
        }

        [HideInInspector] public int selectedAvatar = -1;

        /// <summary>
        /// Creates avatars iTem in panel
        /// </summary>
        public void CreateAvatars(List<AvatarItem.Settings> avatars, bool clear = true)
        {
            // With clear set to false, the new items are added after those already in avatarItems.
            if (clear)
            {
                ClearPanel();
            }
            //Set selected avi index to -1, when editProfile, it gets current avatarid
            selectedAvatar = -1;
            foreach (AvatarItem.Settings avi in avatars)
            {
                CreateAvatarItem(avi);
            }
        }

        /// <summary>
        /// Builds one item from the factory and parents it with worldPositionStays false, so it
        /// takes the parent's layout. It joins the shared toggle group so only one avatar can be on
        /// at a time, and it is appended to avatarItems.
        /// </summary>
        public void CreateAvatarItem(AvatarItem.Settings avatar)
        {
            var item = avatarItemFactory.Create();
            item.transform.SetParent(itemParent, false);
            item.UpdateAvatarItem(avatar.id, avatar.sprite);
            item.UpdateToggleGroup(group);
            avatarItems.Add(item);
        }

        /// <summary>
        /// Holds only the items that are built at present, so after CreatePageItems it holds just
        /// the current page.
        /// </summary>
        public List<AvatarItem> avatarItems = new List<AvatarItem>();
        /// <summary>
        /// The full, sorted list of avatar settings that each page is sliced from.
        /// </summary>
        List<AvatarItem.Settings> pageAvatars = new List<AvatarItem.Settings>();

        /// <summary>
        /// ToList builds new lists, so clearing avatarItems later does not empty the caller's list
        /// or pageAvatars. A selectedAvatarId of -1 keeps the current selection.
        /// </summary>
        public void InitAvatarList(List<AvatarItem> avatarList, int selectedAvatarId = -1)
        {
            avatarItems = avatarList.OrderBy(item => item.settings.id).ToList();
            pageAvatars = avatarItems.Select(item => item.settings).ToList();
            if (selectedAvatarId != -1)
            {
                selectedAvatar = selectedAvatarId;
            }

            if (settings.itemsPerPage != 0)
            {
                // Rounds the page count up: 7 avatars at 3 per page gives 7 / 3 = 2, plus 1 for
                // the remainder of 1, so 3 pages. If itemsPerPage is 0, totalPages keeps its old
                // value.
                totalPages = avatarList.Count / settings.itemsPerPage + (avatarList.Count % settings.itemsPerPage > 0 ? 1 : 0);
            }

            // Pages show as the index plus one, as in CreatePageItems.
            UpdatePageText(activePageIndex + 1);
        }

        void UpdatePageText(int activePage)
        {
            // Joins the numbers with the separator: page 2 of 3 with "/" shows "2/3".
            Tools.UpdateText(pageTxt, activePage + settings.pageTextSeparator + totalPages);
        }

        public void CreatePageItems(int pageIndex)
        {

            if(pageIndex > totalPages - 1)
            {
                UnityEngine.Debug.LogWarning("Invalid avatar panel page index: " + pageIndex);
                return;
            }
            // ClearPanel empties avatarItems, so the pages are read from the avatars kept by
            // InitAvatarList.
            ClearPanel();
            activePageIndex = pageIndex;
            UpdatePageText(activePageIndex + 1);

            // Slices the page from pageAvatars. With 7 avatars at 3 per page, page index 2 gives
            // start 6 and number min(3, 7 - 6) = 1.
            int start = pageIndex * settings.itemsPerPage;
            int number = Mathf.Min(settings.itemsPerPage, pageAvatars.Count - start);

            for (int i = 0; i < number; i++)
            {
                CreateAvatarItem(pageAvatars[start + i]);
            }
        }

        /// <summary>
        /// Unity serializes this field and Zenject replaces it in Construct. okClosePanel and
        /// cancelClosePanel decide whether the OK and Cancel buttons hide the panel.
        /// </summary>
        public AvatarPanel.Settings settings = new Settings();

        [System.Serializable]
        public class Settings : BaseSettings
        {
            public bool okClosePanel;
            public bool cancelClosePanel;
            public GameObject avatarItemPrefab;

            public int itemsPerPage;
            public string pageTextSeparator;
        }

        public void PrevPageButtonClicked()
        {
            if(activePageIndex <= 0)
            {
                if(settings.debugOn)Debug.Log($"Active Page index: {activePageIndex.ToString()}, no previous page");
                return;
            }
            // The pre-decrement passes the new index, which CreatePageItems stores again as
            // activePageIndex.
            CreatePageItems(--activePageIndex);
        }
        public void NextPageButtonClicked()
        {
            // Index 2 of 3 pages gives 2 + 1 >= 3, so there is no next page.
            if(activePageIndex + 1 >= totalPages)
            {
                if (settings.debugOn) Debug.Log($"Active Page index: {activePageIndex.ToString()}, no next page");
                return;
            }
            CreatePageItems(++activePageIndex);
        }

        public void ClearPanel()
        {
            // Removes the built item objects through ClearChildren and drops their references,
            // while pageAvatars stays as it is.
            clearChildren.Clear();
            avatarItems.Clear();
        }

        public void AvatarClicked(AvatarItem clickedItem)
        {
            if (settings.debugOn) Debug.Log($"AvatarItem clicked: {clickedItem.settings.id.ToString()}");
            // The click sound plays only when an avatar was already selected, so the first pick
            // after CreateAvatars makes no sound.
            if(selectedAvatar != -1)
            {
                clickSFX?.Invoke();
            }
            selectedAvatar = clickedItem.settings.id;
            OKButton.interactable = true;
        }

        public void OkButtonClicked()
        {
            onOKButtonClicked?.Invoke();

            if (settings.okClosePanel)
            {
                Show(false);
            }
        }

        public void CancelButtonClicked()
        {
            onCancelButtonClicked?.Invoke();

            if (settings.cancelClosePanel)
            {
                Show(false);
            }
        }
    }
}
