/*
 * Hides the bubble by deactivating its own GameObject when DisableMe is called.
 */
using UnityEngine;

public class HeroSpeechBubbleController : MonoBehaviour
{
	public HeroSpeechBubbleController ()
	{
	}

	public void DisableMe ()
	{

		gameObject.SetActive (false);
	}
}
