/*
 * Relays three calls on this object to the linked EnemyController, which performs the laser and
 * fireball actions.
 */
using UnityEngine;

public class NuckAnimationController : MonoBehaviour {

	public EnemyController nuckController;
	
	public void StartNuckLazer () {	
		nuckController.StartNuckLazer();
	}

	public void StopNuckLazer () {	
		nuckController.StopNuckLazer();
	}

	public void ShootFireBall () {
		nuckController.ShootFireBall();
	}
}
