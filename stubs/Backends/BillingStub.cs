// Stand-in for the app store's billing: its product list, with localised titles, descriptions and
// prices, comes from the data file Resources/IAP/Products.json. Every purchase answers NotPaid; only a
// test may set s_testAnswer to another answer. Purchases asked for are recorded in s_calls.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Backends
{
	public static class BillingStub
	{
		public enum Answer { NotPaid, Paid, InvalidReceipt }

		public class Product
		{
			public string ID { get; set; }
			public string Title { get; set; }
			public string Description { get; set; }
			public string Price { get; set; }
		}

		private class Catalogue
		{
			public List<Product> Products { get; set; }
		}

		public static Answer s_testAnswer = Answer.NotPaid;
		public static readonly List<string> s_calls = new List<string>();

		public static void FetchProducts(Action<List<Product>> onFetched)
		{
			var file = UnityEngine.Resources.Load<UnityEngine.TextAsset>("IAP/Products");
			onFetched(JsonSerializer.Deserialize<Catalogue>(file.text).Products);
		}

		public static void Purchase(string productID, Action<Answer> onAnswered)
		{
			s_calls.Add(productID);
			onAnswered(s_testAnswer);
		}
	}
}
