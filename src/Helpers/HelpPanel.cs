/*
 * A closable help panel that gets Localization through Zenject injection. Closing raises
 * onClosePressed before the GameObject is deactivated, so listeners run while it is still active.
 */
using UnityEngine;
using Zenject;
using DG.Tweening;
using System;
using Template.Helpers;

namespace Template.Helpers
{
	public class HelpPanel : MonoBehaviour
	{
		[System.Serializable]
		public class Settings : BaseSettings
		{
		}

		protected Localization localization;

		public UnityEngine.Events.UnityEvent onClosePressed;
		public UnityEngine.Events.UnityEvent clickSfx;

		[Inject]
		public void Construct(Localization localization) {
			this.localization = localization;
		}

		public void Show(bool enable) {
			gameObject.SetActive(enable);
		}

		public void CloseButtonClicked() {
			onClosePressed?.Invoke();
			Show(false);
		}
	}
}
