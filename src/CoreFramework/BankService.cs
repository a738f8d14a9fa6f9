/*
 * Keeps an integer balance per currency ID and calls per-currency listeners when it changes. Every
 * change of an amount goes through SetBalance, which creates the entry on first use and then calls
 * OnBalanceChanged, a hook a subclass can override. The pending figure is a separate counter:
 * AddPending only raises it, and FlushPendingCurrencies zeroes each nonzero one and notifies that
 * currency's listeners.
 */
using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Holds the player's currency balances. Listeners of a currency hear of every change of its
	/// balance. Pending amounts are already in the balance; they only mark what a screen has yet
	/// to show, until FlushPendingCurrencies.
	/// </summary>
	public class BankService : Service
	{
		public sealed class Balance
		{
			public int m_amount = 0;
			public int m_pending = 0;
		}

		protected Dictionary<string, Balance> m_balances = new Dictionary<string, Balance>();

		private Dictionary<string, Action<string, Balance>> m_listeners = new Dictionary<string, Action<string, Balance>>();

		/// <summary>
		/// Compares against GetBalance, so an unknown currency counts as 0: CanAfford("x", 0) is
		/// true and any positive amount is false.
		/// </summary>
		public bool CanAfford(string currencyID, int amount)
		{
			return GetBalance(currencyID) >= amount;
		}

		public bool CanAfford(CurrencyItem item)
		{
			return CanAfford(item.m_currencyID, item.m_value);
		}

		public void Deposit(string currencyID, int amount)
		{
			SetBalance(currencyID, GetBalance(currencyID) + amount);
		}

		public void Deposit(CurrencyItem item)
		{
			Deposit(item.m_currencyID, item.m_value);
		}

		/// <summary>
		/// Nothing stops the balance going below zero: withdrawing 150 from 100 leaves -50.
		/// </summary>
		public void Withdraw(string currencyID, int amount)
		{
			SetBalance(currencyID, GetBalance(currencyID) - amount);
		}

		public void Withdraw(CurrencyItem item)
		{
			Withdraw(item.m_currencyID, item.m_value);
		}

		/// <summary>
		/// Reads without creating an entry, unlike SetBalance and AddPending.
		/// </summary>
		public int GetBalance(string currencyID)
		{
			return m_balances.ContainsKey(currencyID) ? m_balances[currencyID].m_amount : 0;
		}

		public void SetBalance(string currencyID, int amount)
		{
			GetOrAddBalance(currencyID).m_amount = amount;
			OnBalanceChanged(currencyID);
		}

		public void AddPending(string currencyID, int amount)
		{
			// Leaves m_amount alone and notifies no one; listeners hear of it only from
			// FlushPendingCurrencies.
			GetOrAddBalance(currencyID).m_pending += amount;
		}

		public void AddPending(CurrencyItem item)
		{
			AddPending(item.m_currencyID, item.m_value);
		}

		public void FlushPendingCurrencies()
		{
			// Iterates a copy because a listener may add currencies during the loop, which would
			// break enumeration of m_balances itself.
			foreach (var balance in new List<KeyValuePair<string, Balance>>(m_balances))
			{
				if (balance.Value.m_pending != 0)
				{
					balance.Value.m_pending = 0;
					GetListeners(balance.Key).SafeInvoke(balance.Key, balance.Value);
				}
			}
		}

		public void AddCurrencyListener(string currencyID, Action<string, Balance> callback)
		{
			// Delegate combination: adding a callback twice makes it run twice per change, and one
			// removal leaves one copy. Removing the last callback stores null for that ID.
			m_listeners[currencyID] = GetListeners(currencyID) + callback;
		}

		public void RemoveCurrencyListener(string currencyID, Action<string, Balance> callback)
		{
			m_listeners[currencyID] = GetListeners(currencyID) - callback;
		}

		protected virtual void OnBalanceChanged(string currencyID)
		{
			// Relies on the entry existing, which SetBalance ensures by creating it first.
			GetListeners(currencyID).SafeInvoke(currencyID, m_balances[currencyID]);
		}

		protected Balance GetOrAddBalance(string currencyID)
		{
			if (!m_balances.ContainsKey(currencyID))
			{
				m_balances.Add(currencyID, new Balance());
			}

			return m_balances[currencyID];
		}

		private Action<string, Balance> GetListeners(string currencyID)
		{
			Action<string, Balance> listeners = null;
			m_listeners.TryGetValue(currencyID, out listeners);
			return listeners;
		}
	}
}
