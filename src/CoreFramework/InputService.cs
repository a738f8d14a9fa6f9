using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// The device back button. Listeners stack up: a press goes to the newest one only, so a
	/// screen opened on top takes the button until it removes its listener.
	/// </summary>
	public class InputService : Service
	{
		private List<Action> m_backButtonListeners = new List<Action>();

		public void AddBackButtonListener(Action callback)
		{
			m_backButtonListeners.Add(callback);
		}

		public void RemoveBackButtonListener(Action callback)
		{
			int index = m_backButtonListeners.LastIndexOf(callback);
			if (index >= 0)
			{
				m_backButtonListeners.RemoveAt(index);
			}
		}

		/// <summary>
		/// The device back button was pressed (Escape on the device; a host may call it directly).
		/// </summary>
		public void OnBackButtonPressed()
		{
			if (m_backButtonListeners.Count > 0)
			{
				m_backButtonListeners[m_backButtonListeners.Count - 1].SafeInvoke();
			}
		}

		public override void ServiceUpdate()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackButtonPressed();
			}
		}
	}
}
