using System;
using TMPro;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// A popup with a header and a body. The popup service shows it when it reaches the front of
	/// the queue; RequestDismiss closes it.
	/// </summary>
	public class PopupView : MonoBehaviour
	{
		public event Action<PopupView> OnPopupDismissed = null;

		[SerializeField] private TextMeshProUGUI m_headerText = null;
		[SerializeField] private TextMeshProUGUI m_bodyText = null;

		public string HeaderText
		{
			get
			{
				return m_headerText.text;
			}
		}

		public string BodyText
		{
			get
			{
				return m_bodyText.text;
			}
		}

		public void SetHeaderText(string text)
		{
			m_headerText.SafeText(text);
		}

		public void SetBodyText(string text)
		{
			m_bodyText.SafeText(text);
		}

		public void SetLocalisedHeaderText(string key, params object[] args)
		{
			SetHeaderText(key.LocaliseGame(args));
		}

		public void SetLocalisedBodyText(string key, params object[] args)
		{
			SetBodyText(key.LocaliseGame(args));
		}

		public void RequestDismiss()
		{
			OnPopupDismissed.SafeInvoke(this);
		}
	}
}
