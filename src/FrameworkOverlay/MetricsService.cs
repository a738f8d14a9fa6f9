/*
 * Collects currency IDs and item types until OnCompleteInitialisation hands both lists to
 * Backends.AnalyticsStub.Configure. After that, each logging call becomes an AnalyticsStub.Event
 * tagged Design, Sink, Source or one of three progression categories.
 */
using System.Collections.Generic;

using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// Game analytics. The currencies and item types registered before initialisation configure the
	/// analytics; then design, resource (sink/source) and progression events are sent to it.
	/// </summary>
	public class MetricsService : Service
	{
		private List<string> m_currencies = new List<string>();
		private List<string> m_itemTypes = new List<string>();

		/// <summary>
		/// The lists are read only here, so anything registered after this call never reaches
		/// Configure.
		/// </summary>
		public override void OnCompleteInitialisation()
		{
			Backends.AnalyticsStub.Configure(m_currencies, m_itemTypes);
		}

		public void RegisterCurrency(string currencyID)
		{
			// There is no duplicate check: a currency registered twice is passed to Configure
			// twice.
			m_currencies.Add(currencyID);
		}

		public void RegisterItemType(string itemType)
		{
			m_itemTypes.Add(itemType);
		}

		public void LogEvent(string eventName, params string[] values)
		{
			// Values are joined with colons, so LogEvent("Shop", "open", "credits") sends
			// "open:credits". With no values the detail is an empty string.
			Backends.AnalyticsStub.Event("Design", eventName, string.Join(":", values));
		}

		public void LogSinkEvent(string currencyID, int amount, string itemType, string itemID)
		{
			Backends.AnalyticsStub.Event("Sink", currencyID, amount, itemType, itemID);
		}

		public void LogSourceEvent(string currencyID, int amount, string itemType, string itemID)
		{
			Backends.AnalyticsStub.Event("Source", currencyID, amount, itemType, itemID);
		}

		public void LogSourceCreditsEvent(int amount, string itemType, string itemID)
		{
			LogSourceEvent(OverlayBankIdentifiers.k_currencyCredits, amount, itemType, itemID);
		}

		public void LogProgressStartEvent(string league, string opponent)
		{
			Backends.AnalyticsStub.Event("ProgressStart", league, opponent);
		}

		public void LogProgressFailEvent(string league, string opponent)
		{
			Backends.AnalyticsStub.Event("ProgressFail", league, opponent);
		}

		public void LogProgressCompleteEvent(string league, string opponent)
		{
			Backends.AnalyticsStub.Event("ProgressComplete", league, opponent);
		}
	}
}
