using System;
using TMPro;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// A popup asking a question. Its confirm and cancel buttons call OnConfirmPressed and
	/// OnCancelPressed; either answer closes it.
	/// </summary>
	public class PopupYesNoView : PopupView
	{
		public event Action<bool> OnPopupDecided = null;
		public event Action OnPopupConfirmed = null;
		public event Action OnPopupCancelled = null;

		[SerializeField] private TextMeshProUGUI m_confirmButtonText = null;

		public void SetLocalisedConfirmButtonText(string key, params object[] args)
		{
			m_confirmButtonText.SafeText(key.LocaliseGame(args));
		}

		public void OnConfirmPressed()
		{
			OnPopupDecided.SafeInvoke(true);
			OnPopupConfirmed.SafeInvoke();
			RequestDismiss();
		}

		public void OnCancelPressed()
		{
			OnPopupDecided.SafeInvoke(false);
			OnPopupCancelled.SafeInvoke();
			RequestDismiss();
		}
	}
}
