/*
 * Tracks one timed refill resource: every m_dropSeconds it adds m_dropAmount, up to m_maxCapacity,
 * counting from m_lastDropped. UpdateCurrentAmount works out accrual from wall-clock time, and
 * ScheduleNextDrop starts a real-time wait whose end calls it again and reschedules. Amount
 * changes and drops are raised as events. With m_autoCollect, the bank balance also counts toward
 * being full, and bank changes can pause or restart refilling through m_active. Serialize and
 * Deserialize write and read the state as a JSON dictionary.
 */
using System;

using UnityEngine;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// Container for an individual energy item, e.g. Lives.
	/// It will provide the current amount of that energy, next drop time, full time, etc
	/// </summary>
	public sealed class EnergyContainer : ISerializable, IDisposable
	{
		private const string k_keyID	 		  = "ID";
		private const string k_keyMaxCapacity 	  = "Max";
		private const string k_keyCurrentAmount   = "Current";
		private const string k_keyDropAmount	  = "Drop";
		private const string k_keyDropSeconds	  = "Seconds";
		private const string k_keyLastDropped 	  = "DropTime";
		private const string k_keyAutoCollect	  = "Auto";

		public event Action<EnergyContainer, int> OnAmountChanged;
		public event Action<EnergyContainer, int> OnDropped;

		public bool m_autoCollect = false;

		public string m_currencyID  = string.Empty;
		/// <summary>
		/// Outside Deserialize, this changes only through SetCurrentAmount, which raises
		/// OnAmountChanged each time.
		/// </summary>
		public int m_currentAmount { get; private set; }
		public int m_maxCapacity 	= 10;
		public int m_dropAmount 	= 1;
		public int m_dropSeconds 	= 3600;
		public bool m_active = true;

		public DateTime m_lastDropped = DateTime.MinValue;

		private Coroutine m_coroutine = null;

		private BankService m_bankService = null;

		public EnergyContainer()
		{
			m_currentAmount = 0;
		}

		public void Dispose()
		{
			m_coroutine.Stop();

			if(m_bankService != null)
			{
				m_bankService.RemoveCurrencyListener(m_currencyID, OnCurrencyChanged);
			}
		}

		public void OnRegistered()
		{
			if(m_autoCollect)
			{
				m_bankService = GlobalDirector.Service<BankService>();
				m_bankService.AddCurrencyListener(m_currencyID, OnCurrencyChanged);
			}
		}

		public void UpdateCurrentAmount()
		{
			// Counts the whole intervals elapsed since m_lastDropped using integer division. For
			// example, 1000 s with m_dropSeconds 450 gives 2 drops.
			int amountAccrued = Mathf.FloorToInt((float)(DateTime.Now - m_lastDropped).TotalSeconds) / m_dropSeconds;

			if(amountAccrued > 0)
			{
				Drop(amountAccrued);
			}
		}

		/// <summary>
		/// Determines whether this container is full.
		/// </summary>
		/// <returns><c>true</c> if this instance is full; otherwise, <c>false</c>.</returns>
		public bool IsFull()
		{
			// With auto-collect, a bank balance at or over capacity counts as full even when
			// m_currentAmount is 0. m_bankService is assigned only by OnRegistered, and only for
			// auto-collect containers.
			return (m_currentAmount >= m_maxCapacity || 
					(m_autoCollect && m_bankService.GetBalance(m_currencyID) >= m_maxCapacity));
		}

		/// <summary>
		/// Sets the collected: reset the drop time and set the amount to zero
		/// </summary>
		public void SetCollected()
		{
			// When the container is full at collection, the drop clock restarts from now, so the
			// next drop comes a whole interval after collecting. Setting m_active to false marks
			// the pause for OnCurrencyChanged.
			if(IsFull())
			{
				m_active = false;
				ResetLastDropTime();
			}

			SetCurrentAmount(0);
			ScheduleNextDrop();
		}

		public void ScheduleNextDrop()
		{
			m_coroutine.Stop();

			if(!IsFull())
			{
				var remainingTime = GetTimeUntilNextDrop();

				m_coroutine = GlobalDirector.WaitForRealTime((float)remainingTime.TotalSeconds, OnTimerEnded);
			}
		}

		public DateTime GetNextDropTime()
		{
			var dropTime = DateTime.MinValue;

			if(!IsFull())
			{
				// A full container reports DateTime.MinValue, which DropEnergyService.GetDropTime
				// passes on unchanged.
				dropTime = m_lastDropped + TimeSpan.FromSeconds(m_dropSeconds);
			}

			return dropTime;
		}

		public TimeSpan GetTimeUntilNextDrop()
		{
			var remainingTime = TimeSpan.Zero;

			if(!IsFull())
			{
				remainingTime = GetNextDropTime() - DateTime.Now;
			}

			return remainingTime;
		}

		public TimeSpan GetTimeUntilFull()
		{
			var remainingTime = TimeSpan.Zero;

			if(!IsFull())
			{
				// The next drop plus one interval for each further drop needed. E.g. 2 of 5 held with
				// 450s intervals needs three drops of 1, that is next drop + 900s, or two drops of 2,
				// that is next drop + 450s.
				remainingTime = GetTimeUntilNextDrop() + TimeSpan.FromSeconds(m_dropSeconds * ((m_maxCapacity - m_currentAmount + m_dropAmount - 1) / m_dropAmount - 1));
			}

			return remainingTime;
		}

		#region ISerializable
		public object Serialize()
		{
			return ( new JsonDictionary()
				{
					{k_keyID, m_currencyID},
					{k_keyMaxCapacity, m_maxCapacity},
					{k_keyCurrentAmount, m_currentAmount},
					{k_keyDropAmount, m_dropAmount},
					{k_keyDropSeconds, m_dropSeconds},
					{k_keyLastDropped, m_lastDropped.ToString("o")},
					{k_keyAutoCollect, m_autoCollect}
				});
		}

		public void Deserialize(object data)
		{
			var dictionary = data.AsDictionary(true);

			m_currencyID 	= dictionary.GetString(k_keyID);
			m_maxCapacity 	= dictionary.GetInt(k_keyMaxCapacity);
			m_currentAmount = dictionary.GetInt(k_keyCurrentAmount);
			m_dropAmount 	= dictionary.GetInt(k_keyDropAmount);
			m_dropSeconds 	= dictionary.GetInt(k_keyDropSeconds);
			m_lastDropped 	= dictionary.GetDateTime(k_keyLastDropped);

			// If the Auto key is absent, m_autoCollect keeps its current value.
			if(dictionary.ContainsKey(k_keyAutoCollect))
			{
				m_autoCollect = dictionary.GetBool(k_keyAutoCollect);
			}
		}
		#endregion

		#region Callbacks
		private void OnTimerEnded()
		{
			UpdateCurrentAmount();
			ScheduleNextDrop();
		}

		private void OnCurrencyChanged(string currencyID, BankService.Balance balance)
		{
			// For auto-collect containers, a balance at or over capacity pauses refilling and
			// keeps the clock at now. Once the balance falls below capacity again, a paused
			// container restarts empty with a fresh interval.
			if(IsFull())
			{
				m_active = false;
				ResetLastDropTime();
			}
			else if(!m_active)
			{
				m_active = true;
				ResetLastDropTime();
				SetCurrentAmount(0);
				ScheduleNextDrop();
			}
		}
		#endregion

		#region Internal
		private void Drop(int times)
		{
			// The clock advances by whole intervals instead of jumping to now, so partial progress
			// carries over. For example, 1000 s at 450 s per drop moves it 900 s and keeps 100 s
			// toward the next drop.
			m_lastDropped += TimeSpan.FromSeconds(times * m_dropSeconds);

			// Capped at capacity. For example, 4 held plus 3 drops of 1 with capacity 5 gives 5.
			SetCurrentAmount(Math.Min(m_currentAmount + m_dropAmount * times, m_maxCapacity));

			OnDropped.SafeInvoke(this, m_currentAmount);
		}

		private void SetCurrentAmount(int amount)
		{
			m_currentAmount = amount;

			OnAmountChanged.SafeInvoke(this, m_currentAmount);
		}

		private void ResetLastDropTime()
		{
			// This only moves the time forward; an m_lastDropped already in the future is kept.
			if(m_lastDropped < DateTime.Now)
			{
				m_lastDropped = DateTime.Now;
			}
		}
		#endregion
	}
}
