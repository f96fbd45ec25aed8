/*
 * Stops animation on this object by disabling its Animator when DisableAnim runs.
 */
using UnityEngine;

public class HomeSceneAnimController : MonoBehaviour
{
	public HomeSceneAnimController ()
	{
	}

	public void DisableAnim ()
	{
		GetComponent<Animator> ().enabled = false;
	}

}
