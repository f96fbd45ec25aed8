/*
 * Represents one wave in the level editor, with index as the wave number that Save writes as
 * subwave. AddEnemy creates an enemy child of the given type with default settings and one
 * waypoint that shows that type's sprite.
 */
using UnityEngine;

public class WaveEditorObject : MonoBehaviour
{


	public int index;


	public EnemyType Enemy { get; set; }


	public void AddEnemy (EnemyType enemyType)
	{
		this.Enemy = enemyType;
		var prefab = Resources.Load<GameObject> ("LevelEditor/Enemy");
		// Renames the loaded prefab asset itself, so the new enemy's name starts with the type
		// name.
		prefab.name = Enemy + "";
		GameObject prefabWayPoint = Resources.Load<GameObject> ("LevelEditor/WayPoint");

		Sprite[] allMinionPngs = Resources.LoadAll<Sprite> ("Minions/characters");
		Sprite chosenAvatar = null;
		if (Enemy == EnemyType.BigDrone) {
			chosenAvatar = filter (allMinionPngs, "BigDrone-body");
		} else if (Enemy == EnemyType.MiniDrone) {
			chosenAvatar = filter (allMinionPngs, "MiniDrone-MiniDrone_1");

		} else if (Enemy == EnemyType.RoboCube) {
			chosenAvatar = filter (allMinionPngs, "RoboCube-robocube_1");
		} else {
			chosenAvatar = filter (allMinionPngs, Enemy + "-walk_1");
		}
		Debug.Log ("Sprite: " + chosenAvatar);

		GameObject go = Instantiate (prefab, new Vector2 (0, 0), Quaternion.identity) as GameObject;
		go.transform.SetParent (this.transform);
		EnemyEditorObject component = go.GetComponent<EnemyEditorObject> ();
		component.Enemy = enemyType;
		component.health = 1;
		component.repeatTimes = 1;
		component.shootPattern = "a_downSlow";

		// The first waypoint sits at the world origin and carries the sprite, because no sprite is
		// set on the enemy object here.
		GameObject go2 = Instantiate (prefabWayPoint, new Vector2 (0, 0), Quaternion.identity) as GameObject;
		go2.GetComponent<SpriteRenderer> ().sprite = chosenAvatar;
		go2.transform.SetParent (go.transform);

	}

	Sprite filter (Sprite[] allMinionPngs, string filter)
	{
		for (int i = 0; i < allMinionPngs.Length; i++) {
			if (allMinionPngs [i].name == filter) {
				return allMinionPngs [i];
			}
		}
		return null;
	}
}
