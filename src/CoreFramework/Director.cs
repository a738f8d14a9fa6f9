using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Shared base of the global and local directors: both own the factories they register.
	/// </summary>
	public abstract class Director : MonoBehaviour
	{
		protected FactorySupplier m_factorySupplier = null;

		protected Director()
		{
			m_factorySupplier = new FactorySupplier(this);
		}
	}

	/// <summary>
	/// Creates and holds the global director's services. A lookup by type also finds a
	/// registered subclass of it.
	/// </summary>
	public sealed class ServiceSupplier
	{
		private List<Service> m_services = new List<Service>();

		public T RegisterService<T>() where T : Service, new()
		{
			var service = new T();
			m_services.Add(service);
			return service;
		}

		public T GetService<T>() where T : Service
		{
			foreach (var service in m_services)
			{
				if (service is T)
				{
					return (T)service;
				}
			}
			return null;
		}

		internal List<Service> Services
		{
			get
			{
				return m_services;
			}
		}
	}

	/// <summary>
	/// Creates and holds the factories of one director.
	/// </summary>
	public sealed class FactorySupplier
	{
		private Director m_ownerDirector = null;
		private List<Factory> m_factories = new List<Factory>();

		public FactorySupplier(Director ownerDirector)
		{
			m_ownerDirector = ownerDirector;
		}

		public T RegisterFactory<T>() where T : Factory, new()
		{
			var factory = new T();
			factory.SetOwner(m_ownerDirector);
			m_factories.Add(factory);
			return factory;
		}

		public T GetFactory<T>() where T : Factory
		{
			foreach (var factory in m_factories)
			{
				if (factory is T)
				{
					return (T)factory;
				}
			}
			return null;
		}

		internal void CompleteInitialisation()
		{
			foreach (var factory in m_factories)
			{
				factory.CompleteInitialisation();
			}
		}
	}

	/// <summary>
	/// Builds objects for the director that registered it. Services and loaders are fetched in
	/// OnCompleteInitialisation, which runs once the director's services exist.
	/// </summary>
	public abstract class Factory
	{
		protected Director m_ownerDirector = null;

		internal void SetOwner(Director ownerDirector)
		{
			m_ownerDirector = ownerDirector;
		}

		internal void CompleteInitialisation()
		{
			OnCompleteInitialisation();
		}

		protected virtual void OnCompleteInitialisation()
		{
		}
	}
}
