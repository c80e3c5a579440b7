// Stand-in for the app store's in-app billing. It lists the products entered in its catalogue and
// answers every purchase as unpaid; only a test's own call (SetPaymentsAccepted) makes it accept.
using System.Collections.Generic;

namespace ServiceStandIns
{
	public static class BillingStore
	{
		public class Product
		{
			public string Id;
			public double Price;
			public string FormattedPrice;
			public string Currency;
		}

		private static readonly Dictionary<string, Product> s_catalogue = new Dictionary<string, Product>();
		private static bool s_paymentsAccepted;
		private static int s_receipts;

		public static bool Supported = true;

		public static void AddProduct(string id, double price, string currency)
		{
			s_catalogue[id] = new Product { Id = id, Price = price, FormattedPrice = price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Currency = currency };
		}

		/// <summary>Only a test's own call may make purchases go through.</summary>
		public static void SetPaymentsAccepted(bool accepted)
		{
			s_paymentsAccepted = accepted;
		}

		public static void Reset()
		{
			s_catalogue.Clear();
			s_paymentsAccepted = false;
			Supported = true;
		}

		public static List<Product> QueryProducts(IEnumerable<string> ids)
		{
			List<Product> products = new List<Product>();
			foreach (string id in ids)
			{
				Product product;
				if (s_catalogue.TryGetValue(id, out product))
				{
					products.Add(product);
				}
			}
			return products;
		}

		/// <summary>Returns the transaction receipt, or null with the reason when the purchase is not paid.</summary>
		public static string Purchase(string productId, out string error)
		{
			if (!s_catalogue.ContainsKey(productId))
			{
				error = "unknown product";
				return null;
			}
			if (!s_paymentsAccepted)
			{
				error = "unpaid";
				return null;
			}
			error = null;
			return "receipt-" + productId + "-" + (++s_receipts);
		}
	}
}
