/*
 * Pooled item pickup display that clears the hero's looting flag before returning itself to the
 * pool; PoolPickupScene takes the same path.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPickup : SelfPooler
{
	public Image itemIcon;
	public Text itemName;
	public Text itemText;

	public override void PoolMe ()
	{
		HeroController.Instance.HeroLoot.IsLooting = false;
		base.PoolMe();
	}

	public void PoolPickupScene()
	{
		PoolMe();
	}
}
