using System;
using System.Collections.Generic;

using UnityEngine;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// Service that manages all energy containers owned by the player.
	/// </summary>
	public sealed class DropEnergyService : ConnectedService
	{
		private const string k_keyEnergies = "Energies";

		public event Action OnCleared;

		private ConnectionService 	m_connectionService 	= null;
		private ServerDataService 	m_serverDataService 	= null;
		private BankService			m_bankService			= null;

		private Dictionary<string, EnergyContainer> m_energies = new Dictionary<string, EnergyContainer>();

		/// <summary>
		/// Saves are batched: changes set this flag and ServiceUpdate writes at most once per
		/// update, however many changes happened that frame.
		/// </summary>
		private bool m_requestSave = false;

		public DropEnergyService()
		{}

		public override void OnCompleteInitialisation()
		{
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
			m_bankService 		= GlobalDirector.Service<BankService>();
			m_connectionService = GlobalDirector.Service<ConnectionService>();

			// Nothing is loaded until a server connection exists, and the service only reports
			// itself connected after the saved energies are restored.
			m_connectionService.CallWhenConnected(RetrieveEnergies);
		}

		public override void ServiceUpdate()
		{
			if(m_requestSave)
			{
				m_requestSave = false;
				UpdateProgress();
			}
		}

		/// <summary>
		/// Registers the energy.
		/// </summary>
		/// <param name="energyID">Identifier.</param>
		/// <param name="container">Container.</param>
		public void RegisterEnergy(string energyID, EnergyContainer container)
		{
			// A repeat registration does not replace the container; it is re-registered only if
			// its settings differ from the stored one.
			if(!m_energies.ContainsKey(energyID))
			{
				m_energies.Add(energyID, container);

				// A new container starts its refill clock now, so the first token comes one full
				// drop interval after registration.
				container.m_lastDropped = DateTime.Now;
				container.OnAmountChanged += OnEnergyChanged;
				container.OnDropped 	  += OnEnergyDropped;
				container.OnRegistered();

				m_requestSave = true;
			}
			else
			{
				UpdateContainerValues(energyID, container);
			}
		}

		/// <summary>
		/// Unregisters the energy.
		/// </summary>
		/// <param name="energyID">Identifier.</param>
		public void UnregisterEnergy(string energyID)
		{
			if(m_energies.ContainsKey(energyID))
			{
				// Handlers are removed before Dispose so the container can no longer trigger saves
				// from this service.
				m_energies[energyID].OnAmountChanged -= OnEnergyChanged;
				m_energies[energyID].OnDropped 		 -= OnEnergyDropped;
				m_energies[energyID].Dispose();
				m_energies.Remove(energyID);

				m_requestSave = true;
			}
		}

		/// <summary>
		/// Adds the amount changed listener.
		/// </summary>
		/// <param name="energyID">Energy identifier.</param>
		/// <param name="callback">Callback.</param>
		public void AddAmountChangedListener(string energyID, Action<EnergyContainer, int> callback)
		{
			if(m_energies.ContainsKey(energyID))
			{
				m_energies[energyID].OnAmountChanged += callback;
			}
		}

		/// <summary>
		/// Removes the amount changed listener.
		/// </summary>
		/// <param name="energyID">Energy identifier.</param>
		/// <param name="callback">Callback.</param>
		public void RemoveAmountChangedListener(string energyID, Action<EnergyContainer, int> callback)
		{
			if(m_energies.ContainsKey(energyID))
			{
				m_energies[energyID].OnAmountChanged -= callback;
			}
		}

		/// <summary>
		/// Gets the current amount for the specified energy.
		/// </summary>
		/// <returns>The current amount.</returns>
		/// <param name="energyID">Energy identifier.</param>
		public int GetCurrentAmount(string energyID)
		{
			int amount = 0;

			if(m_energies.ContainsKey(energyID))
			{
				EnergyContainer energy = m_energies[energyID];
				amount = energy.m_currentAmount;
			}

			return amount;
		}

		/// <summary>
		/// Determines whether the container is full
		/// </summary>
		/// <returns><c>true</c> if this instance is full the specified energyID; otherwise, <c>false</c>.</returns>
		/// <param name="energyID">Energy identifier.</param>
		public bool IsFull(string energyID)
		{
			bool full = false;

			if(m_energies.ContainsKey(energyID))
			{
				EnergyContainer energy = m_energies[energyID];
				full = energy.IsFull();
			}

			return full;
		}

		/// <summary>
		/// Gets the next drop time.
		/// </summary>
		/// <returns>The drop time.</returns>
		/// <param name="energyID">Energy identifier.</param>
		public DateTime GetDropTime(string energyID)
		{
			DateTime dropTime = DateTime.MinValue;

			if(m_energies.ContainsKey(energyID))
			{
				EnergyContainer energy = m_energies[energyID];
				dropTime = energy.GetNextDropTime();

			}

			return dropTime;
		}

		/// <summary>
		/// Reset the drop time and collects the current amount accrued
		/// </summary>
		/// <returns>The energy.</returns>
		/// <param name="energyID">Identifier.</param>
		public int CollectEnergy(string energyID)
		{
			int amount = 0;

			if(m_energies.ContainsKey(energyID))
			{
				EnergyContainer energy = m_energies[energyID];

				energy.UpdateCurrentAmount();
				amount = energy.m_currentAmount;

				if(energy.m_autoCollect)
				{
					// Auto-collect deposits only up to the capacity left in the bank, and nothing
					// when the balance is already over it. E.g. capacity 5, balance 3 and 4 accrued
					// gives a deposit of 2; the rest is dropped by SetCollected.
					amount = Mathf.Max(0, Mathf.Min(energy.m_maxCapacity - m_bankService.GetBalance(energy.m_currencyID), amount));
				}

				m_bankService.Deposit(energy.m_currencyID, amount);
				energy.SetCollected();

				m_requestSave = true;
			}

			return amount;
		}

		public void Clear()
		{
			// Containers are unsubscribed and disposed, and the next save writes an empty set.
			// OnCleared lets the owner register defaults again.
			foreach(var energyID in new List<string>(m_energies.Keys))
			{
				UnregisterEnergy(energyID);
			}
			m_energies.Clear();

			m_requestSave = true;

			OnCleared.SafeInvoke();
		}

		private void RetrieveEnergies()
		{
			m_serverDataService.RetrievePlayerUserData(k_keyEnergies, (data) =>
				{
					Deserialize(data);
					OnConnected();
				});
		}

		private void UpdateProgress()
		{
			m_serverDataService.UpdateUserData(k_keyEnergies, Serialize());
		}

		#region Save/Load
		private Dictionary<string, object> Serialize()
		{
			var jsonData = new JsonDictionary();

			foreach(var energyData in m_energies)
			{
				jsonData.Add(energyData.Key, energyData.Value.Serialize());
			}

			return jsonData;
		}

		private void Deserialize(Dictionary<string, object> jsonData)
		{
			foreach(var energyData in jsonData)
			{
				// Restored containers go through Add, so an ID that is already registered when the
				// data arrives would throw.
				var container = energyData.Value.AsSerializable<EnergyContainer>();

				m_energies.Add(energyData.Key, container);

				container.OnAmountChanged += OnEnergyChanged;
				container.OnDropped 	 += OnEnergyDropped;
				container.OnRegistered();
				// Catches up on drops that fell due while the game was closed, then starts the
				// timer for the next one.
				container.UpdateCurrentAmount();
				container.ScheduleNextDrop();
			}
		}
		#endregion
		
		#region Callbacks
		private void OnEnergyChanged(EnergyContainer container, int amount)
		{
			m_requestSave = true;
		}

		private void OnEnergyDropped(EnergyContainer container, int amount)
		{
			// An auto-collect container sends every drop straight to the bank. It is found by
			// reference because the container does not know its own ID.
			if(container.m_autoCollect)
			{
				foreach(var energyData in m_energies)
				{
					if(container == energyData.Value)
					{
						CollectEnergy(energyData.Key);
						break;
					}
				}
			}

			m_requestSave = true;
		}

		private void UpdateContainerValues(string energyID, EnergyContainer newContainerValues)
		{
			bool changedContainer  = false;
			var  currentContainer = m_energies[energyID];

			//Compare all values
			if(currentContainer.m_currencyID != newContainerValues.m_currencyID)
			{
				changedContainer = true;
			}
			else if(currentContainer.m_dropAmount != newContainerValues.m_dropAmount)
			{
				changedContainer = true;
			}
			else if(currentContainer.m_maxCapacity != newContainerValues.m_maxCapacity)
			{
				changedContainer = true;
			}
			else if(currentContainer.m_dropSeconds != newContainerValues.m_dropSeconds)
			{
				changedContainer = true;
			}
			else if(currentContainer.m_autoCollect != newContainerValues.m_autoCollect)
			{
				changedContainer = true;
			}

			//re-register if the values have been changed so that it gets updated locally
			if(changedContainer)
			{
				UnregisterEnergy(energyID);
				RegisterEnergy(energyID, newContainerValues);
			}
		}
		#endregion
	}
}
