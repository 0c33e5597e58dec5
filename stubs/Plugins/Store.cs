// Stand-in for the billing SDK's Unity plug-in (com.soomla.unity and its example package): a
// store that keeps the assets it is initialised with and a market that never takes payment, so
// every purchase answers unpaid and nothing is credited. No billing service is rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;
using com.soomla.unity;
using com.soomla.unity.example;

namespace com.soomla.unity
{
	public interface IStoreAssets
	{
		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	public class MarketItem
	{
		public string ProductId { get; private set; }
		public double Price { get; private set; }
		public MarketItem(string productId, double price) { ProductId = productId; Price = price; }
	}

	public class VirtualCurrencyPack
	{
		public string Name { get; private set; }
		public MarketItem MarketItem { get; private set; }
		public VirtualCurrencyPack(string name, MarketItem marketItem) { Name = name; MarketItem = marketItem; }
	}

	public static class StoreEvents
	{
		public static event Action OnOpeningStore, OnClosingStore;
		public static event Action<VirtualCurrencyPack> OnMarketPurchaseCancelled;
		internal static void OpeningStore() { OnOpeningStore?.Invoke(); }
		internal static void ClosingStore() { OnClosingStore?.Invoke(); }
		internal static void MarketPurchaseCancelled(VirtualCurrencyPack pack) { OnMarketPurchaseCancelled?.Invoke(pack); }
	}

	public static class StoreController
	{
		internal static IStoreAssets Assets { get; private set; }

		public static void Initialize(IStoreAssets storeAssets) { Assets = storeAssets; }
		public static void StoreOpening() { StoreEvents.OpeningStore(); }
		public static void StoreClosing() { StoreEvents.ClosingStore(); }

		/// <summary>The market stand-in answers every purchase unpaid.</summary>
		public static void BuyMarketItem(string productId)
		{
			VirtualCurrencyPack pack = Array.Find(Assets.GetCurrencyPacks(), p => p.MarketItem.ProductId == productId);
			if (pack == null) throw new ArgumentException("No market item with product id " + productId);
			// The cancel event fires before BuyMarketItem returns; with the SOOMLA store the
			// market's answer comes later, from the billing service.
			StoreEvents.MarketPurchaseCancelled(pack);
		}
	}
}

namespace com.soomla.unity.example
{
	public class MuffinRushAssets : IStoreAssets
	{
		public VirtualCurrencyPack[] GetCurrencyPacks()
		{
			return new[] {
				new VirtualCurrencyPack("1000 Coins", new MarketItem("coins_1000", 0.99)),
				new VirtualCurrencyPack("5000 Coins", new MarketItem("coins_5000", 3.99)),
				new VirtualCurrencyPack("20000 Coins", new MarketItem("coins_20000", 9.99)),
			};
		}
	}

	public class ExampleEventHandler
	{
		public ExampleEventHandler()
		{
			StoreEvents.OnOpeningStore += () => Debug.Log("Store opened");
			StoreEvents.OnClosingStore += () => Debug.Log("Store closed");
			StoreEvents.OnMarketPurchaseCancelled += pack => Debug.Log("Purchase of " + pack.Name + " was not paid: nothing is credited");
		}
	}

	public static class ExampleLocalStoreInfo
	{
		public static List<VirtualCurrencyPack> VirtualCurrencyPacks { get; private set; } = new List<VirtualCurrencyPack>();
		public static void Init() { VirtualCurrencyPacks = new List<VirtualCurrencyPack>(StoreController.Assets.GetCurrencyPacks()); }
	}
}

/// <summary>The example package's store window: each pack with a buy button.</summary>
public class ExampleWindow : MonoBehaviour
{
	public static void OpenWindow() { new GameObject("ExampleWindow").AddComponent(typeof(ExampleWindow)); }

	void OnGUI()
	{
		GUI.Box(new Rect(262, 100, 500, 80 + 70 * ExampleLocalStoreInfo.VirtualCurrencyPacks.Count), "Example store", "box");
		float y = 160;
		foreach (VirtualCurrencyPack pack in ExampleLocalStoreInfo.VirtualCurrencyPacks)
		{
			if (GUI.Button(new Rect(312, y, 400, 60), pack.Name + " = " + pack.MarketItem.Price + " $", "button"))
				StoreController.BuyMarketItem(pack.MarketItem.ProductId);
			y += 70;
		}
	}
}
