/*
 * Holds one enemy's editor settings, which LevelEditorObject.Save reads from each enemy object and
 * Load writes back. AddWayPoint adds a waypoint child at the world origin that shows the sprite
 * picked for the enemy's type.
 */
using UnityEngine;


public class EnemyEditorObject : MonoBehaviour
{

	public EnemyType Enemy;
	public bool shootsAtPosition= false;
	public bool respawnAtStart = false;
	public float yModifier = 0;
	public bool flyInCurves = false;
	public EnemyColor color;


	[Header ("Missile")]
	public float missileEverySeconds;
	public float missileHealth;
	public string missileColor;

	[Header ("Delays")]

	public float delayStart = 0;
	public float delayShoot = 0;
	public float health = 1f;
	public int repeatTimes = 1;

	[Header ("Pattern")]

	public string shootPattern = "a_downSlow";

	public void AddWayPoint ()
	{
		GameObject prefab = Resources.Load<GameObject> ("LevelEditor/WayPoint");


		Sprite[] allMinionPngs = Resources.LoadAll<Sprite> ("Minions/characters");
		Sprite chosenAvatar = null;
		if (Enemy == EnemyType.BigDrone) {
			chosenAvatar = filter (allMinionPngs, "BigDrone-body");
		} else if (Enemy == EnemyType.MiniDrone) {
			chosenAvatar = filter (allMinionPngs, "MiniDrone-MiniDrone_1");

		} else if (Enemy == EnemyType.RoboCube) {
			chosenAvatar = filter (allMinionPngs, "RoboCube-robocube_1");
		} else {
			// Types other than the three drone types look up "<type>-walk_1". For example, Biker
			// looks up "Biker-walk_1", and when no sprite matches, the sprite is left null.
			chosenAvatar = filter (allMinionPngs, Enemy + "-walk_1");
		}

		GameObject go = Instantiate (prefab, new Vector2 (0, 0), Quaternion.identity) as GameObject;
		go.GetComponent<SpriteRenderer> ().sprite = chosenAvatar;
		// Parenting after creation keeps the origin as the waypoint's world position.
		go.transform.SetParent (this.transform);

	}


	/// <summary>
	/// Returns the first sprite whose name matches exactly, or null when none does.
	/// </summary>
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
