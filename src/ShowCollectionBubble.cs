using System;

/// <summary>
/// The fairy tells which collection a picked-up item belongs to and shows that collection's
/// items; her button opens the collections dialog at it.
/// </summary>
[Serializable]
public class ShowCollectionBubble : SideFairyBubble
{
	private GameItem item;

	private ItemsCollection collection;

	public ShowCollectionBubble(GameItem item)
	{
		this.item = item;
		collection = MainGame.game_data.GetCollectionByOneItemId(item.id);
	}

	protected override void Draw()
	{
		if (collection == null)
		{
			return;
		}
		Show(GJL.L("COLLECTION_ITEM_FOUND", GJL.L(item.name), GJL.L(collection.name)), string.Join(",", collection.items), GJL.L("COLLECTION_BTN"), OpenCollection, false);
	}

	private void OpenCollection()
	{
		new CollectionsDialog(collection.id);
	}
}
