/*
 * Defines the store content handed to SoomlaStore.Initialize: one coin currency, seven goods
 * bought with coins, two categories and no currency packs. Static fields initialize in the order
 * they are written, so the currency is built before the goods that read its ItemId, and the goods
 * before the categories that list theirs.
 */
using SoomlaStore = Soomla.Store;

using System.Collections.Generic;

/// <summary>
/// This class defines our game's economy and the assets in our game, and what you'll be able to
/// purchase.
/// </summary>
public class SFStoreAssets : SoomlaStore.IStoreAssets 
{
	public const string COIN_CURRENCY_ITEM_ID = "coin_currency_item_id";
	public const string RED_BOOTS_ITEM_ID = "red_boots_item_id";
	public const string PURPLE_HAT_ITEM_ID = "purple_hat_item_id";
	public const string STRONG_MAN_ITEM_ID = "strong_man_item_id";
	public const string COIN_MAGNET_ITEM_ID = "coin_magnet_item_id";
	public const string EXTRA_LIFE_ONE_ITEM_ID = "extra_life_one_item_id";
	public const string EXTRA_LIFE_THREE_ITEM_ID = "extra_life_three_item_id";
	public const string EXTRA_LIFE_FIVE_ITEM_ID = "extra_life_five_item_id";

	/// <summary>
	/// Must stay above every good, since each good reads COIN_CURRENCY.ItemId while static fields
	/// initialize; placed after them, that read would hit a null field and throw.
	/// </summary>
	public static SoomlaStore.VirtualCurrency COIN_CURRENCY = new SoomlaStore.VirtualCurrency(
		"Coin",
		"Coin currency",
		COIN_CURRENCY_ITEM_ID
	);
	
	/// <summary>
	/// Lifetime goods are bought once and kept; this one costs 225 coins, taken through
	/// PurchaseWithVirtualItem.
	/// </summary>
	public static SoomlaStore.LifetimeVG PURPLE_HAT = new SoomlaStore.LifetimeVG(
		"Purple hat",
		"A nice purple hat",
		PURPLE_HAT_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 225)
	);

	public static SoomlaStore.LifetimeVG RED_BOOTS = new SoomlaStore.LifetimeVG(
		"Red boots",
		"Makes you look fantastic",
		RED_BOOTS_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 100)
	);
	public static SoomlaStore.LifetimeVG COIN_MAGNET = new SoomlaStore.LifetimeVG(
		"Coin Magnet",
		"Let the coins to come to me",
		COIN_MAGNET_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 300)
	);
	public static SoomlaStore.LifetimeVG STRONG_MAN = new SoomlaStore.LifetimeVG(
		"Strong Man",
		"Nothing can stop you",
		STRONG_MAN_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 300)
	);

	/// <summary>
	/// Single-use goods are consumables that can be bought again and again; each purchase here
	/// costs 50 coins.
	/// </summary>
	public static SoomlaStore.SingleUseVG EXTRA_LIFE_ONE = new SoomlaStore.SingleUseVG(
		"One extra life",
		"A second chance for you",
		EXTRA_LIFE_ONE_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 50)
	);

	public static SoomlaStore.SingleUseVG EXTRA_LIFE_THREE = new SoomlaStore.SingleUseVG(
		"Three extra lifes",
		"More chances for you",
		EXTRA_LIFE_THREE_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 120)
	);

	public static SoomlaStore.SingleUseVG EXTRA_LIFE_FIVE = new SoomlaStore.SingleUseVG(
		"Five extra lifes",
		"Extra lifes are never enough",
		EXTRA_LIFE_FIVE_ITEM_ID,
		new SoomlaStore.PurchaseWithVirtualItem (COIN_CURRENCY.ItemId, 120)
	);

	/// <summary>
	/// Categories hold goods by ItemId only, so each id listed must belong to a good that GetGoods
	/// returns.
	/// </summary>
	public static SoomlaStore.VirtualCategory APPAREL_CATEGORY = new SoomlaStore.VirtualCategory
	(
		"Apparel", 
		new List<string>() 
			{ PURPLE_HAT.ItemId,
				RED_BOOTS.ItemId
			}
	);
	
	public static SoomlaStore.VirtualCategory UPGRADES_CATEGORY = new SoomlaStore.VirtualCategory
	(
		"Upgrades", 
		new List<string>() 
			{ 
				COIN_MAGNET.ItemId,
				STRONG_MAN.ItemId,
				EXTRA_LIFE_ONE.ItemId,
				EXTRA_LIFE_THREE.ItemId,
				EXTRA_LIFE_FIVE.ItemId
			}
	);
	
	/** IStoreAssets Implementation **/
	
	public int GetVersion() 
	{
		return 0;
	}
	
	public SoomlaStore.VirtualCurrency[] GetCurrencies() 
	{
		// The coin is the only currency, and every price above is paid in it.
		return new SoomlaStore.VirtualCurrency[] { COIN_CURRENCY };
	}
	
	public SoomlaStore.VirtualGood[] GetGoods() 
	{
		// Lists each of the seven goods defined above exactly once; a good left out of this array
		// is not part of the store.
		return new SoomlaStore.VirtualGood[] {
			RED_BOOTS, PURPLE_HAT, STRONG_MAN, COIN_MAGNET, EXTRA_LIFE_ONE, EXTRA_LIFE_THREE, EXTRA_LIFE_FIVE
		};
	}
	
	public SoomlaStore.VirtualCurrencyPack[] GetCurrencyPacks() 
	{
		// With no packs, coins cannot be bought as currency packs through this store.
		return new SoomlaStore.VirtualCurrencyPack[] {};
	}
	
	public SoomlaStore.VirtualCategory[] GetCategories() 
	{
		return new SoomlaStore.VirtualCategory[] { APPAREL_CATEGORY, UPGRADES_CATEGORY };
	}
}
