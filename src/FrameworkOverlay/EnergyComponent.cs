/*
 * Shows the amount held by one DropEnergyService container as text and, when a time label is
 * assigned, a countdown to the container's next drop. Once the director is ready and the service
 * has connected, it subscribes to that container's amount changes and shows the current value.
 * Update redraws the countdown every frame while m_updateTimer is on. The collect button goes
 * through CollectEnergy and raises OnCollected with the amount returned, and OnDestroy removes the
 * listener.
 */
using System;
using System.Collections.Generic;

using TMPro;

using UnityEngine;

using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// UI component that displays the current amount in an energy container.
	/// It also provides a button for collecting the amount accrued.
	/// </summary>
	public sealed class EnergyComponent : LocalisedTextUI
	{
		private enum TimeFormat
		{
			Hours,
			Minutes,
			Seconds
		}

		public event Action<int> OnCollected;

		/// <summary>
		/// Arguments are passed as seconds, minutes, hours, so {0} is seconds. For example, 1 h 2
		/// min 5 s shows as 01:02:05 in Hours, as 02:05 in Minutes (whole hours left out) and as
		/// 05s in Seconds.
		/// </summary>
		private readonly Dictionary<TimeFormat, string> k_timeFormat = new Dictionary<TimeFormat, string>()
		{
			{TimeFormat.Hours, 	 "{2:00}:{1:00}:{0:00}"},
			{TimeFormat.Minutes, "{1:00}:{0:00}"},
			{TimeFormat.Seconds, "{0:00}s"}
		};
			
		[SerializeField] private string m_energyID = string.Empty;
		[SerializeField] private string m_fullCategory 	= LocalisationService.k_categoryFramework;
		[SerializeField] private string m_fullKey    	= "EnergyFull";
		[SerializeField] private TextMeshProUGUI m_timeLeftText = null;

		[SerializeField] private TimeFormat m_timeFormat = TimeFormat.Hours;

		private DropEnergyService m_energyService = null;

		private int m_amount = 0;

		private DateTime m_dropTime = DateTime.MinValue;

		private bool m_updateTimer = false;

		private void OnDestroy()
		{
			if(m_energyService != null)
			{
				m_energyService.RemoveAmountChangedListener(m_energyID, OnAmountChanged);
			}

			base.OnDestroy();
		}

		private void Update()
		{
			UpdateTimer();
		}

		protected override void OnDirectorReady()
		{
			// With no ID the service is never fetched, and UpdateTimer then stays idle because it
			// requires the service.
			if(m_energyID != string.Empty)
			{
				m_energyService = GlobalDirector.Service<DropEnergyService>();
				m_energyService.CallWhenConnected(() =>
					{
						m_energyService.AddAmountChangedListener(m_energyID, OnAmountChanged);

						m_amount = m_energyService.GetCurrentAmount(m_energyID);
						UpdateAmount();
					});
			}

			base.OnDirectorReady();
		}

		protected override void OnLanguageChanged()
		{
			m_updateTimer = true;
			UpdateAmount();
		}

		#region Input
		public void OnCollectPressed()
		{
			int amount = m_energyService.CollectEnergy(m_energyID);

			OnCollected.SafeInvoke(amount);
		}
		#endregion

		private void UpdateAmount()
		{
			var amountString = TextUtils.GetFormattedCurrencyString(m_amount);

			if(m_textKey != string.Empty)
			{
				Initialise(m_category, m_textKey, amountString);
			}
			else
			{
				SetText(amountString);
			}
		}

		#region Callbacks
		private void OnAmountChanged(EnergyContainer container, int amount)
		{
			m_amount = amount;

			UpdateAmount();

			// The countdown starts once the amount falls to 0, as after a collection, and
			// UpdateTimer switches it off again when the container reports full.
			if(!m_updateTimer && m_amount == 0)
			{
				m_updateTimer = true;
			}
		}

		private void UpdateTimer()
		{
			if(m_updateTimer && m_energyService != null && m_timeLeftText != null)
			{
				if(m_energyService.IsFull(m_energyID))
				{
					m_timeLeftText.SafeText(LocalisationExtension.Localise(m_fullKey, m_fullCategory));
					m_updateTimer = false;
				}
				else
				{
					m_dropTime = m_energyService.GetDropTime(m_energyID);

					// A drop time that has already passed is not drawn, so the label keeps its
					// last text until the drop time moves forward.
					if(m_dropTime >= DateTime.Now)
					{
						var timeLeft = m_dropTime - DateTime.Now;
						m_timeLeftText.SafeText(k_timeFormat[m_timeFormat], timeLeft.Seconds, timeLeft.Minutes, timeLeft.Hours);
					}
				}
			}
		}
		#endregion
	}
}
