using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// One per game, surviving scene loads. On Awake it registers its services, then calls each
	/// OnCompleteInitialisation (services first, then factories), then runs the callbacks waiting
	/// for it; every frame it calls each service's ServiceUpdate. Its static facade gives the rest
	/// of the game services, factories and coroutines.
	/// </summary>
	public abstract class GlobalDirector : Director
	{
		private static GlobalDirector s_instance = null;
		private static List<Action> s_readyCallbacks = new List<Action>();

		protected ServiceSupplier m_serviceSupplier = new ServiceSupplier();
		protected MetadataService m_metadataService = null;

		private bool m_ready = false;

		#region Static facade
		public static T Service<T>() where T : Service
		{
			return s_instance.m_serviceSupplier.GetService<T>();
		}

		public static T Factory<T>() where T : Factory
		{
			return s_instance.m_factorySupplier.GetFactory<T>();
		}

		/// <summary>
		/// Runs the callback once every service exists: at once when already so.
		/// </summary>
		public static void CallWhenReady(Action callback)
		{
			if (s_instance != null && s_instance.m_ready)
			{
				callback.SafeInvoke();
			}
			else
			{
				s_readyCallbacks.Add(callback);
			}
		}

		public static Coroutine ExecuteCoroutine(IEnumerator routine)
		{
			return s_instance.StartCoroutine(routine);
		}

		public static void StopExecutingCoroutine(Coroutine coroutine)
		{
			if (coroutine != null && s_instance != null)
			{
				s_instance.StopCoroutine(coroutine);
			}
		}

		/// <summary>
		/// Calls back after the given seconds of scaled time.
		/// </summary>
		public static Coroutine WaitFor(float seconds, Action callback)
		{
			return ExecuteCoroutine(WaitForInternal(new WaitForSeconds(seconds), callback));
		}

		/// <summary>
		/// Calls back after the given seconds of real time, whatever the time scale.
		/// </summary>
		public static Coroutine WaitForRealTime(float seconds, Action callback)
		{
			return ExecuteCoroutine(WaitForRealTimeInternal(seconds, callback));
		}

		public static Coroutine WaitForFrame(Action callback)
		{
			return ExecuteCoroutine(WaitForInternal(null, callback));
		}
		#endregion

		#region MonoBehaviour methods
		protected virtual void Awake()
		{
			s_instance = this;
			DontDestroyOnLoad(gameObject);

			OnStartAddServicesState();

			foreach (var service in m_serviceSupplier.Services)
			{
				service.OnCompleteInitialisation();
			}
			m_factorySupplier.CompleteInitialisation();

			m_ready = true;
			var callbacks = new List<Action>(s_readyCallbacks);
			s_readyCallbacks.Clear();
			foreach (var callback in callbacks)
			{
				callback.SafeInvoke();
			}
		}

		protected virtual void Update()
		{
			foreach (var service in m_serviceSupplier.Services)
			{
				service.ServiceUpdate();
			}
		}

		protected virtual void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
				s_readyCallbacks.Clear();
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Registers the services. Subclasses call base first, so the framework's come first.
		/// </summary>
		protected virtual void OnStartAddServicesState()
		{
		}

		protected T GetService<T>() where T : Service
		{
			return m_serviceSupplier.GetService<T>();
		}
		#endregion

		#region Private methods
		private static IEnumerator WaitForInternal(object wait, Action callback)
		{
			yield return wait;
			callback.SafeInvoke();
		}

		private static IEnumerator WaitForRealTimeInternal(float seconds, Action callback)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end)
			{
				yield return null;
			}
			callback.SafeInvoke();
		}
		#endregion
	}
}
