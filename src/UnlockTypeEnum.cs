/// <summary>
/// What a new level or a beaten rival unlocks in the shop; ShopItem stands for several at once.
/// </summary>
public enum UnlockTypeEnum
{
	ShopItem,
	ShopItemFlightStyle,
	ShopItemFlightSeries,
	ShopItemShaftStyle,
	ShopItemShaftSeries,
	ShopItemBarrelStyle,
	ShopItemBarrelSeries,
	ShopItemOpponentFlight
}
