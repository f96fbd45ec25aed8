/*
 * Pairs an item configuration with the sprite used to show it.
 */
using UnityEngine;

public class PassiveItemEntry
{
	public PassiveItemEntry (ItemConfig config, Sprite itemSprite)
	{
		this.Config = config;
		this.ItemSprite = itemSprite;
	}

	public ItemConfig Config {
		get;
		set;
	}

	public Sprite ItemSprite {
		get;
		set;
	}
}
