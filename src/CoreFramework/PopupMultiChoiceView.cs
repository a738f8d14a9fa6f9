using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// A popup offering several choices, one button each. A pressed choice is reported by its
	/// id ("ad", "premium", ...) and closes the popup.
	/// </summary>
	public class PopupMultiChoiceView : PopupView
	{
		public event Action<string> OnPopupDecided = null;

		[SerializeField] private List<PopupChoiceButton> m_buttons = new List<PopupChoiceButton>();

		private void Awake()
		{
			foreach (PopupChoiceButton button in m_buttons)
			{
				button.OnPressed += OnChoicePressed;
			}
		}

		public void OnChoicePressed(string choiceID)
		{
			OnPopupDecided.SafeInvoke(choiceID);
			RequestDismiss();
		}
	}
}
