/*
 * Relays SpawnLazer on this object to the linked EnemyController's ShowNuckLazer.
 */
using UnityEngine;

public class NuckLazerAnimController : MonoBehaviour {
	public EnemyController nuckController;
	
	public void SpawnLazer () {	
		nuckController.ShowNuckLazer();
	}
}
