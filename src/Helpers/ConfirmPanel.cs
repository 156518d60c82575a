/*
 * A reusable confirmation dialog. Init writes the message and button labels, shows a button only
 * when its label is non-null, stores the callbacks and can show the panel. Each click hides the
 * panel, then runs the stored callback, then the inspector event.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using System;

namespace Template.Helpers
{
	public class ConfirmPanel : MonoBehaviour
	{
		public GameObject blocker;

		public TextMeshProUGUI confirmTxt;

		public TextMeshProUGUI confirmButtonTxt;
		public TextMeshProUGUI cancelButtonTxt;

		public Button confirmButton;
		public Button cancelButton;

		public UnityEngine.Events.UnityEvent onConfirmButton;
		public UnityEngine.Events.UnityEvent onCancelButton;

		Action confirmAction;
		Action cancelAction;


		public void Init(string messageTxt, string confirmButtonTxt = null, string cancelButtonTxt = null,
			Action confirmAction = null, Action cancelAction = null, bool enableBlocker = true, bool show = true) {
			if (confirmTxt)
				Tools.UpdateText(confirmTxt, messageTxt);

			// A null label hides its button, but an empty string still shows it.
			confirmButton?.gameObject.SetActive(confirmButtonTxt != null);
			cancelButton?.gameObject.SetActive(cancelButtonTxt != null);

			if (this.confirmButtonTxt)
				Tools.UpdateText(this.confirmButtonTxt, confirmButtonTxt);
			if (this.cancelButtonTxt)
				Tools.UpdateText(this.cancelButtonTxt, cancelButtonTxt);

			// Resetting before += drops callbacks from an earlier Init, so a reused panel never
			// fires stale actions.
			this.confirmAction = null;
			this.cancelAction = null;
			this.confirmAction += confirmAction;
			this.cancelAction += cancelAction;
			blocker?.gameObject.SetActive(enableBlocker);

			if(show)
			Show(true);
		}

		public void Show(bool enable) {
			gameObject.SetActive(enable);
		}

		public void ConfirmButtonClicked() {
			// Hiding happens first, so a callback that calls Init again to open another dialog
			// keeps it visible.
			Show(false);
			confirmAction?.Invoke();

			onConfirmButton?.Invoke();
		}

		public void CancelButtonClicked() {
			Show(false);
			cancelAction?.Invoke();

			onCancelButton?.Invoke();
		}

	}
}
