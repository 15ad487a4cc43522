// Small replacement of the Soomla SDK: the Store types SFStoreAssets names, and SoomlaStore.Initialize,
// which refuses a category naming an unknown good and marks the store Initialized.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
		{
		}
	}

	/// <summary>
	/// Empty in this stub; Soomla's VirtualCurrencyPack carries a name, id, amount, currency and
	/// purchase type.
	/// </summary>
	public class VirtualCurrencyPack
	{
	}

	public class PurchaseWithVirtualItem
	{
		public string TargetItemId;
		public int Amount;

		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}
	}

	public abstract class VirtualGood : VirtualItem
	{
		public PurchaseWithVirtualItem PurchaseType;

		protected VirtualGood(string name, string description, string itemId, PurchaseWithVirtualItem purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	/// <summary>Bought once and kept.</summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseWithVirtualItem purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	/// <summary>Consumed on use; can be bought again.</summary>
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseWithVirtualItem purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}

	public static class SoomlaStore
	{
		public static bool Initialized { get; private set; }

		/// <summary>
		/// Only checks categories and sets the flag; Soomla's also registers the assets and starts
		/// billing.
		/// </summary>
		public static void Initialize(IStoreAssets storeAssets)
		{
			VirtualGood[] goods = storeAssets.GetGoods();
			foreach (VirtualCategory category in storeAssets.GetCategories())
			{
				string unknown = category.GoodItemIds.FirstOrDefault(id => !goods.Any(g => g.ItemId == id));
				if (unknown != null)
				{
					throw new ArgumentException("Category " + category.Name + " names " + unknown + ", which is not one of the goods");
				}
			}
			Initialized = true;
		}
	}
}
