/*
 * Helpers that pick targets from GameController's list of alive enemies. The FindNearestEnemy
 * overloads scan the whole list and keep the smallest squared distance. They skip entries outside
 * the ±MaximumScreen box, the reference point or enemy itself, and any ignore list, and return
 * null when nothing qualifies. The random pickers return one enemy from the same list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyUtils {

	public static EnemyController FindNearestEnemy(Vector3 position) {
		float minDistanceSqr =Mathf.Infinity;

		EnemyController nearestEnemy = null;
		var list = GameController.Instance.AliveEnemies;
		for (int i=0; i<GameController.Instance.AliveEnemies.Count; i++) {
			// Only this overload tolerates null entries. An enemy standing exactly on the query
			// position is treated as the caller and skipped.
			if (list[i]==null || list[i].transform.position == position) continue;
			if (list[i].transform.position.x < -GameController.MaximumScreen.x || list[i].transform.position.x > GameController.MaximumScreen.x || list[i].transform.position.y < -GameController.MaximumScreen.y ||list[i].transform.position.y > GameController.MaximumScreen.y) continue;
			
			Vector3 diff = (list[i].transform.position - position);
			float distanceSqr = diff.sqrMagnitude;
			// Strict less-than keeps the earliest list entry when two enemies are equally close.
			// Squared distance avoids a square root without changing the order.
			if(distanceSqr< minDistanceSqr) {
				minDistanceSqr = distanceSqr;
				nearestEnemy = list[i];
			}
		}
		return nearestEnemy;
	}
	
	public static EnemyController FindNearestEnemy(Vector3 position, List<EnemyController> ignoreList) {
		float minDistanceSqr =Mathf.Infinity;

		EnemyController nearestEnemy = null;
        var list = GameController.Instance.AliveEnemies;
		for (int i=0; i<GameController.Instance.AliveEnemies.Count; i++) {
			// Unlike the overload above, a null list entry is not skipped here.
			if (list[i].transform.position == position) continue;
			if (list[i].transform.position.x < -GameController.MaximumScreen.x || list[i].transform.position.x > GameController.MaximumScreen.x || list[i].transform.position.y < -GameController.MaximumScreen.y ||list[i].transform.position.y > GameController.MaximumScreen.y) continue;
			
			if (ignoreList.Contains(list[i])) continue;

			Vector3 diff = (list[i].transform.position - position);
			float distanceSqr = diff.sqrMagnitude;
			if(distanceSqr< minDistanceSqr) {
				minDistanceSqr = distanceSqr;
				nearestEnemy = list[i];
			}
		}
		return nearestEnemy;
	}

	public static EnemyController FindNearestEnemy(EnemyController enemy, List<EnemyController> ignoreList) {
		float minDistanceSqr =Mathf.Infinity;
		
        EnemyController nearestEnemy = null;
        var list = GameController.Instance.AliveEnemies;
		for (int i=0; i<GameController.Instance.AliveEnemies.Count; i++) {
            // The comparison is by reference, so the given enemy never picks itself.
            if (list[i] == enemy) continue;
			if (IsEnemyOutOfScreen (list[i])) continue;

			if (ignoreList.Contains(list[i])) continue;

			Vector3 diff = (list[i].transform.position - enemy.transform.position);
			float distanceSqr = diff.sqrMagnitude;
			if(distanceSqr < minDistanceSqr) {
				minDistanceSqr = distanceSqr;
				nearestEnemy = list[i];
			}
		}
		return nearestEnemy;
	}


	public static EnemyController FindNearestEnemy(EnemyController enemy) {
		float minDistanceSqr =Mathf.Infinity;
		
        EnemyController nearestEnemy =null;
        var list = GameController.Instance.AliveEnemies;
		for (int i=0; i<GameController.Instance.AliveEnemies.Count; i++) {
            if (list[i] == enemy) continue;
			if (IsEnemyOutOfScreen(list[i])) continue;

			Vector3 diff = (list[i].transform.position - enemy.transform.position);
			float distanceSqr = diff.sqrMagnitude;
			if(distanceSqr< minDistanceSqr) {
				minDistanceSqr = distanceSqr;
				nearestEnemy = list[i];
			}
		}
		return nearestEnemy;
	}
	
	/// <summary>
	/// True when outside the rectangle from -MaximumScreen to +MaximumScreen; points exactly on the
	/// edge count as on screen.
	/// </summary>
	public static bool IsEnemyOutOfScreen(EnemyController enemy){
		return (enemy.transform.position.x < -GameController.MaximumScreen.x 
		        || enemy.transform.position.x > GameController.MaximumScreen.x 
		        || enemy.transform.position.y < -GameController.MaximumScreen.y 
		        || enemy.transform.position.y > GameController.MaximumScreen.y);
	}
	
	/// <summary>
	/// Walks the list in order and accepts each visible, living enemy with chance 1/Count. With 4
	/// enemies each candidate passes with 0.25. If none passes, a visible, living last entry is
	/// returned anyway; otherwise the result is null.
	/// </summary>
	public static EnemyController FindRandomVisibleEnemy() {
		var list = GameController.Instance.AliveEnemies;
		for (int i=0; i<list.Count; i++) {

			if (list[i] && !IsEnemyOutOfScreen(list[i]) && !list[i].IsDead){
				if (i==list.Count-1){
					return list[i];
				}
				if (UnityEngine.Random.Range(0.0f,1.0f) <= 1.0f/list.Count){
					return list[i];
				}
			}	
		}
		return null;
	}
	
	public static EnemyController FindRandomEnemy() {
		// The integer Random.Range excludes its upper bound, so the index is 0 to Count-1. Dead,
		// null or off-screen entries can be returned, and an empty list makes index 0 fail.
		return GameController.Instance.AliveEnemies[UnityEngine.Random.Range(0,GameController.Instance.AliveEnemies.Count)];
	}
	
}
