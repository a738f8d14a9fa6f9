using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// One per scene. Once the global director is ready it registers the scene's local services
	/// and factories, then starts the scene. It updates every controller created for it and, when
	/// its scene unloads, disposes them and calls OnDirectorDispose.
	/// </summary>
	public abstract class LocalDirector : Director
	{
		private List<Controller> m_controllers = new List<Controller>();

		#region MonoBehaviour methods
		protected virtual void Start()
		{
			GlobalDirector.CallWhenReady(() =>
			{
				OnRegisteringLocalServices();
				m_factorySupplier.CompleteInitialisation();
				StartInitialisedState();
			});
		}

		protected virtual void Update()
		{
			foreach (var controller in new List<Controller>(m_controllers))
			{
				controller.Update();
			}
		}

		protected virtual void OnDestroy()
		{
			foreach (var controller in new List<Controller>(m_controllers))
			{
				controller.OnDispose();
			}
			m_controllers.Clear();

			OnDirectorDispose();
		}
		#endregion

		#region Public methods
		public T GetFactory<T>() where T : Factory
		{
			return m_factorySupplier.GetFactory<T>();
		}
		#endregion

		#region Protected methods
		protected abstract void OnRegisteringLocalServices();

		protected abstract void StartInitialisedState();

		protected virtual void OnDirectorDispose()
		{
		}
		#endregion

		#region Internal methods
		internal void AddController(Controller controller)
		{
			m_controllers.Add(controller);
		}
		#endregion
	}

	/// <summary>
	/// Base of the scene controllers. Nothing stores a controller, so it registers itself with its
	/// local director, which updates and disposes it.
	/// </summary>
	public abstract class Controller
	{
		protected LocalDirector m_localDirector = null;

		protected Controller(LocalDirector localDirector)
		{
			m_localDirector = localDirector;
			m_localDirector.AddController(this);
		}

		public virtual void Update()
		{
		}

		public virtual void OnDispose()
		{
		}
	}
}
