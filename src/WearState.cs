/// <summary>
/// Eight named states numbered 0 to 7, starting with None.
/// </summary>
public enum WearState
{
    None,
    Player,
    Inventory,
    Bag,
    AllBuyItems,
    ItemsForBuy,
    AllSaleItems,
    ItemsForSale
}
