using System;
using System.Collections.Generic;

using CoreFramework.Json;
using FrameworkOverlay;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// In-app purchases. The product list (ids and rewards) is the data file IAP/Products; the store
	/// gives each product's localised texts and price. A paid purchase deposits the product's rewards
	/// and marks the player as one who has purchased.
	/// </summary>
	public class IAPService : Service
	{
		private const string k_productsPath = "IAP/Products";

		private bool m_initialised = false;
		private List<Action> m_initialisedCallbacks = new List<Action>();
		private List<IAPProductData> m_products = new List<IAPProductData>();

		public override void OnCompleteInitialisation()
		{
			var productList = JsonWrapper.ParseJsonFromTextAsset(Resources.Load<TextAsset>(k_productsPath)).AsDictionary();
			var rewards = new Dictionary<string, RewardsContainer>();
			foreach (var product in (List<object>)productList.GetValue("Products"))
			{
				var productData = product.AsDictionary();
				rewards.Add(productData.GetString("ID"), new RewardsContainer() { m_currencies = productData.GetValue("Rewards").AsDictionary<string, int>() });
			}

			Backends.BillingStub.FetchProducts(storeProducts =>
			{
				foreach (var storeProduct in storeProducts)
				{
					m_products.Add(new IAPProductData()
					{
						m_id = storeProduct.ID,
						m_localisedTitle = storeProduct.Title,
						m_localisedDescription = storeProduct.Description,
						m_localisedPriceString = storeProduct.Price,
						m_rewards = rewards[storeProduct.ID]
					});
				}

				m_initialised = true;
				var callbacks = m_initialisedCallbacks;
				m_initialisedCallbacks = new List<Action>();
				foreach (var callback in callbacks)
				{
					callback.SafeInvoke();
				}
			});
		}

		/// <summary>
		/// Runs the callback at once if the products are known, otherwise once they are.
		/// </summary>
		public void CallWhenInitialised(Action callback)
		{
			if (m_initialised)
			{
				callback.SafeInvoke();
			}
			else
			{
				m_initialisedCallbacks.Add(callback);
			}
		}

		public void CancelCallback(Action callback)
		{
			m_initialisedCallbacks.Remove(callback);
		}

		public List<IAPProductData> GetProducts()
		{
			return m_products;
		}

		public void BuyProductID(string productID, Action<PurchaseStatus> callback)
		{
			Backends.BillingStub.Purchase(productID, answer =>
			{
				var status = PurchaseStatus.Failed;
				if (answer == Backends.BillingStub.Answer.Paid)
				{
					var bankService = GlobalDirector.Service<BankService>();
					foreach (var reward in m_products.Find(p => p.m_id == productID).m_rewards.m_currencies)
					{
						bankService.Deposit(reward.Key, reward.Value);
					}
					GlobalDirector.Service<PlayerProgressionService>().SetPurchaseMade();
					status = PurchaseStatus.Success;
				}
				else if (answer == Backends.BillingStub.Answer.InvalidReceipt)
				{
					status = PurchaseStatus.InvalidReceipt;
				}
				callback.SafeInvoke(status);
			});
		}
	}
}
