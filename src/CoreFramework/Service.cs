using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Base of every service. The global director creates it, calls OnCompleteInitialisation once
	/// every service is registered, then ServiceUpdate every frame.
	/// </summary>
	public abstract class Service
	{
		public virtual void OnCompleteInitialisation()
		{
		}

		public virtual void ServiceUpdate()
		{
		}
	}

	/// <summary>
	/// A service that becomes usable only once it reports itself connected. Callbacks queued
	/// before that run when it connects; later ones run at once.
	/// </summary>
	public abstract class ConnectedService : Service
	{
		private bool m_connected = false;
		private List<Action> m_connectedCallbacks = new List<Action>();

		public void CallWhenConnected(Action callback)
		{
			if (m_connected)
			{
				callback.SafeInvoke();
			}
			else
			{
				m_connectedCallbacks.Add(callback);
			}
		}

		protected void OnConnected()
		{
			m_connected = true;

			var callbacks = new List<Action>(m_connectedCallbacks);
			m_connectedCallbacks.Clear();
			foreach (var callback in callbacks)
			{
				callback.SafeInvoke();
			}
		}
	}
}
