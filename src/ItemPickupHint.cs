/*
 * Returns a translated hint for a random key in hintKeys, or null when the array is null or empty.
 */
using UnityEngine;

public class ItemPickupHint : MonoBehaviour
{
	public string[] hintKeys;

	public ItemPickupHint ()
	{

	}

	public string GetRandomPickUpText ()
	{
		if (hintKeys != null && hintKeys.Length > 0) {
			return I18N.Instance.Get (hintKeys [Random.Range (0, hintKeys.Length)]);
		}
		return null;
	}
}
