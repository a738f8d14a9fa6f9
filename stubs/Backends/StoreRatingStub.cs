// Stand-in for the app store's rating page: records each time it is opened, for a test to read.
using System.Collections.Generic;

namespace Backends
{
	public static class StoreRatingStub
	{
		public static readonly List<string> s_calls = new List<string>();

		public static void OpenRatingPage()
		{
			s_calls.Add("OpenRatingPage");
		}
	}
}
