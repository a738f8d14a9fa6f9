using System;
using UnityEngine;
using UnityEngine.UI;

namespace CoreFramework
{
	/// <summary>
	/// A choice button: its press (OnButtonPressed, wired to the button) is reported with its id.
	/// </summary>
	public class PopupChoiceButton : MonoBehaviour
	{
		public event Action<string> OnPressed = null;

		[SerializeField] private string m_id = string.Empty;
		[SerializeField] private Button m_button = null;

		public string ID
		{
			get
			{
				return m_id;
			}
		}

		public void Enable()
		{
			m_button.interactable = true;
		}

		public void Disable()
		{
			m_button.interactable = false;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnButtonPressed()
		{
			OnPressed.SafeInvoke(m_id);
		}
	}
}
