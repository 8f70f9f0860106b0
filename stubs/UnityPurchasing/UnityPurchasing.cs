// Stand-in for the Unity IAP package (UnityEngine.Purchasing): a billing service that answers unpaid unless a test sets it to pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { PurchasingUnavailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		/// <summary>
		/// This is always true in this stub; in Unity IAP it comes from the product data the store
		/// returns.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		readonly List<Product> products = new List<Product>();
		internal ProductCollection(IEnumerable<ProductDefinition> definitions) { foreach (var d in definitions) products.Add(new Product(d)); }
		public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
		/// <summary>
		/// The module argument is ignored here, while Unity's builder takes its store configuration
		/// from it.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { Products.Add(new ProductDefinition(id, type)); return this; }
	}

	public static class UnityPurchasing
	{
		// Tests set this to make the stand-in store take the payment; the game never does.
		public static bool PaymentsAccepted = false;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, new ProductCollection(builder.Products));
			// OnInitialized is called at once, inside Initialize, and OnInitializeFailed never is;
			// Unity IAP answers later and can fail.
			listener.OnInitialized(store, store);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		readonly List<Product> owned = new List<Product>();
		public ProductCollection products { get; private set; }

		public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public void InitiatePurchase(Product product)
		{
			if (!UnityPurchasing.PaymentsAccepted)
			{
				Debug.Log("Store: purchase of " + product.definition.id + " declined");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			Debug.Log("Store: purchase of " + product.definition.id + " paid");
			if (product.definition.type == ProductType.NonConsumable && !owned.Contains(product)) owned.Add(product);
			// The listener's returned result is ignored here; in Unity IAP a Pending result leaves
			// the transaction open.
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		// Hands the owned non-consumables to the listener again.
		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("Store: restore found " + owned.Count + " purchases");
			foreach (var product in owned) listener.ProcessPurchase(new PurchaseEventArgs(product));
			if (callback != null) callback(true);
		}
	}
}
