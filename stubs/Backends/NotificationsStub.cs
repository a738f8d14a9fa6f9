// Stand-in for the device's local notifications: records each cancel and schedule, for a test to read.
using System;
using System.Collections.Generic;

namespace Backends
{
	public static class NotificationsStub
	{
		public static readonly List<string> s_calls = new List<string>();

		public static void CancelAll()
		{
			s_calls.Add("CancelAll");
		}

		public static void Schedule(string id, TimeSpan delay)
		{
			s_calls.Add("Schedule " + id + " " + delay);
		}
	}
}
