using System;

/// <summary>
/// Where a sprite name lives: its atlas and the index in it.
/// </summary>
public class GJAtlasDictItem
{
	public exAtlas atlas;
	public int index;

	public GJAtlasDictItem(exAtlas atlas, int index)
	{
		this.atlas = atlas;
		this.index = index;
	}
}
