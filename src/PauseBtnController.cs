/*
 * Deactivates the GameController's pause button once FadeOutDone is called.
 */
using UnityEngine;

public class PauseBtnController : MonoBehaviour
{
	public PauseBtnController ()
	{
	}

	public void FadeOutDone ()
	{
		GameController.Instance.pauseBtn.gameObject.SetActive (false);
	}
}
