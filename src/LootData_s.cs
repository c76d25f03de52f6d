/// <summary>
/// Save form of one loot entry: item id, ratio and item count.
/// </summary>
public class LootData_s {

	public int itemId;
	public int ratio;
	public int itemCount;

	public LootData_s (LootData ld) {
		itemId = ld.itemId;
		ratio = ld.ratio;
		itemCount = ld.itemCount;
	}
}
