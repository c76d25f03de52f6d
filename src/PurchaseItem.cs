using System;
using System.Globalization;
using System.Linq;
using UnityEngine.Purchasing;

/// <summary>
/// One row of Data/PurchaseItemData: a store product. A Ticket is a consumable pack of time-shuttle
/// tickets; a Single is a lead character that is bought once (its itemId is the character id).
/// Row: itemId|itemType|uniqueIdentifier|price|currencyCode|bonusTickets|itemIcon|conditionData
/// </summary>
public class PurchaseItem
{
    public enum ItemType
    {
        Ticket,
        Single
    }

    public int itemId;
    public ItemType itemType;
    /// <summary>
    /// The store's product id.
    /// </summary>
    public string uniqueIdentifier;
    public float price;
    public string currencyCode;
    /// <summary>
    /// Tickets granted by one purchase of a Ticket item.
    /// </summary>
    public int bonusTickets;
    /// <summary>
    /// Sprite name without the owned suffix; CharacterHeadItemWidget adds "_1" or "_0".
    /// </summary>
    public string itemIcon;
    /// <summary>
    /// The lead whose completed game unlocks this item (the code CompleteGameManager compares with
    /// "ShowNewChaDialog"); 0 means no such unlock.
    /// </summary>
    public int conditionData;

    public PurchaseItem(string line)
    {
        string[] pars = line.Replace("\r", string.Empty).Split('|');
        itemId = int.Parse(pars[0]);
        itemType = (ItemType)Enum.Parse(typeof(ItemType), pars[1]);
        uniqueIdentifier = pars[2];
        price = float.Parse(pars[3], CultureInfo.InvariantCulture);
        currencyCode = pars[4];
        bonusTickets = int.Parse(pars[5]);
        itemIcon = pars[6];
        conditionData = int.Parse(pars[7]);
    }

    /// <summary>
    /// Only a Single can be owned. It is owned when it costs nothing and needs no completed game,
    /// when the game of its condition lead has been completed, or when the store holds a receipt for
    /// it. Tickets are used up, so they are never owned.
    /// </summary>
    public bool isOwned
    {
        get
        {
            if (itemType != ItemType.Single)
            {
                return false;
            }
            if (price <= 0 && conditionData == 0)
            {
                return true;
            }
            if (conditionData != 0 && GameManager.instance.IsCharacterComplete(conditionData))
            {
                return true;
            }
            Product product = IAPManager.instance.GetProductById(uniqueIdentifier);
            return product != null && !string.IsNullOrEmpty(product.receipt);
        }
    }

    public static PurchaseItem GetPurchaseItemByUniqueId(string uniqueId)
    {
        return GameDataManager.instance.purchaseItemDic.Values.FirstOrDefault(item => item.uniqueIdentifier == uniqueId);
    }
}
