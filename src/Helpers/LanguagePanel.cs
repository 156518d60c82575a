/*
 * Builds a list of language entries from key/value pairs and records the user's pick. Each
 * factory-made LanguageItem is placed under itemParent, named after the pair's value and given the
 * pair. A click stores that pair, raises languageSelected and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using System;

namespace Template.Helpers
{
	public class LanguagePanel : MonoBehaviour
	{
		public Transform itemParent;
		public ClearChildren clearChildren;
		public UnityEngine.Events.UnityEvent languageSelected;
		[HideInInspector] public KeyValuePair<string, string> selectedLanguage;

		public Settings settings;
		private LanguageItem.Factory languageItemFactory;

		[System.Serializable]
		public class Settings : BaseSettings
		{
			public GameObject itemPrefab;
		}

		[Inject]
		public void Construct(Settings settings, LanguageItem.Factory languageItemFactory) {
			this.settings = settings;
			this.languageItemFactory = languageItemFactory;
		}

		public void Init(List<KeyValuePair<string, string>> languages) {
			CreateItems(languages);

		}

		/// <summary>
		/// With clear false, existing items stay and the new ones are added alongside them.
		/// </summary>
		public void CreateItems(List<KeyValuePair<string, string>> languages, bool clear = true) {
			if (clear)
				ClearItems();

			foreach (var item in languages) {

				CreateItem(item);
			}
		}
		
		public void CreateItem(KeyValuePair<string, string> item) {

			LanguageItem itemView = languageItemFactory.Create();

			Tools.PositionToParent(itemView.transform, itemParent);

			itemView.gameObject.name = item.Value;

			itemView.UpdateContent(item);
		}

		public void LanguageItemClicked(LanguageItem item) {
			// Set before the event fires so that listeners can read the choice from
			// selectedLanguage.
			selectedLanguage = item.keyValuePair;

			languageSelected?.Invoke();

			Show(false);
		}

		public void ClearItems() {
			clearChildren.Clear();
		}

		public void Show(bool enable) {
			gameObject.SetActive(enable);
		}

	}
}
