// Stand-in for the analytics SDK: records its configuration and every event, for a test to read.
using System.Collections.Generic;

namespace Backends
{
	public static class AnalyticsStub
	{
		public static readonly List<string> s_calls = new List<string>();

		public static void Configure(List<string> currencies, List<string> itemTypes)
		{
			s_calls.Add("Configure " + string.Join(",", currencies) + " " + string.Join(",", itemTypes));
		}

		public static void Event(string kind, params object[] values)
		{
			s_calls.Add(kind + " " + string.Join(",", values));
		}
	}
}
