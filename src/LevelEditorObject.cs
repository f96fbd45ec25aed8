/*
 * Builds a level as a scene hierarchy and converts it to and from XML. Child objects with
 * WaveEditorObject stand for waves, their children with EnemyEditorObject for enemies, and those
 * enemies' RouteEntry children for waypoints. Save walks this hierarchy and writes one flat list
 * of enemy elements, marks wave membership with a subwave attribute, and writes each waypoint's
 * stand time as an extra moveTo element. Load reverses this: it removes the existing waves, parses
 * FileToLoad, and recreates each enemy under the wave FindWave returns for its subwave. It also
 * folds each stand-time element back into the waypoint before it.
 */
using UnityEngine;
using System.Xml;
using System;
using System.IO;


public class LevelEditorObject : MonoBehaviour
{
 


	/// <summary>
	/// Base name of the file Save writes; Save adds the folder and the .xml extension.
	/// </summary>
	public string FileName { get; set; }
	/// <summary>
	/// XML asset that Load parses; it must be assigned before Load is called.
	/// </summary>
	public TextAsset FileToLoad; 



	/// <summary>
	/// Adds the wave
	/// </summary>
	public void AddWave ()
	{
		
		// Counts every active WaveEditorObject in the scene, not only this object's children. With
		// two waves present, the new one gets index 3 and the name "Wave3".
		int wavecount = (FindObjectsOfType<WaveEditorObject> ().Length + 1);
		var subwave = new GameObject ();
		subwave.transform.SetParent (this.transform);
		var component = subwave.AddComponent<WaveEditorObject> ();
		component.index = wavecount;
		subwave.name = "Wave" + wavecount;
	}


	/// <summary>
	/// Linear search by exact sprite name that returns the first match or null, so a missing sprite
	/// leaves the waypoint without one.
	/// </summary>
	Sprite filter (Sprite[] allMinionPngs, string filter)
	{
		for(int i = 0; i < allMinionPngs.Length; i++){
			if (allMinionPngs [i].name == filter) {
				return allMinionPngs [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Saves Level To a File
	/// </summary>
	public void Save ()
	{
		XmlDocument xmlDocument = new XmlDocument ();
		//root
		XmlNode root = xmlDocument.AppendChild (xmlDocument.CreateElement ("enemies"));

		// Waves come in hierarchy order. Every enemy element goes directly under the root, so an
		// enemy's wave is carried only by its subwave attribute, not by nesting.
		WaveEditorObject[] waves = transform.GetComponentsInChildren<WaveEditorObject> ();

		for (int i = 0; i < waves.Length; i++) {
			
			//enemies
			EnemyEditorObject[] enemies = waves [i].GetComponentsInChildren<EnemyEditorObject> ();
			for (int j = 0; j < enemies.Length; j++) {
				
				XmlNode enemy = root.AppendChild (xmlDocument.CreateElement ("enemy"));
				// The id restarts at 0 in each wave, so ids are unique only within one wave.
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "id", "" + j));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "name", enemies [j].Enemy + ""));
				// Wave 1 writes no subwave attribute; Load treats a missing one as 1, so the round
				// trip keeps the wave.
				if (waves [i].index > 1) {
					//subwaves and count for subwave
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "subwave", "" + waves [i].index));
					// This value is the wave index plus one: wave 3 writes subwave="3" and
					// count4Subwave="4". Load does not read it.
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "count4Subwave", "" + (waves [i].index + 1)));
				}
				String type;
				// Only the three drone types keep their own type name, and every other enemy is
				// written as MinionBase. Load ignores this attribute and takes the type from name.
				if (enemies [j].Enemy == EnemyType.BigDrone) {
					type = "BigDrone";
				} else if (enemies [j].Enemy == EnemyType.MiniDrone) {
					type = "MiniDrone";
				} else if (enemies [j].Enemy == EnemyType.RoboCube) {
					type = "RoboCube";
				} else {
					type = "MinionBase";
				}

				enemy.Attributes.Append (CreateAttribute (xmlDocument, "type", type));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "health", "" + enemies [j].health));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "repeatTimes", "" + enemies [j].repeatTimes));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "shootsAtPosition", "" + enemies [j].shootsAtPosition));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "respawnatstart", "" + enemies [j].respawnAtStart));

				// Optional attributes are written only when set (yModifier when not zero, the others
				// when positive), so unset values are left out and Load keeps the component defaults.
				if (enemies [j].yModifier != 0) {
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "yModifier", "" + enemies [j].yModifier));
				}
				if (enemies [j].missileEverySeconds > 0) {
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "missileEverySeconds", "" + enemies [j].missileEverySeconds));
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "missileHealth", "" + enemies [j].missileHealth));
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "missileColour", enemies [j].missileColor));
				}
				//common attributes
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "delayStart", "" + enemies [j].delayStart));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "shootDelay", "" + enemies [j].delayShoot));
				enemy.Attributes.Append (CreateAttribute (xmlDocument, "shootPattern", enemies [j].shootPattern));
				// Colour is written only for BigDrone, and Load reads it for BigDrone without
				// checking that it exists, so the two must stay in step.
				if (enemies [j].Enemy == EnemyType.BigDrone) {
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "useColour", "" + enemies [j].color));
				}
				if (enemies [j].Enemy == EnemyType.BigDrone || enemies [j].Enemy == EnemyType.MiniDrone) {
					enemy.Attributes.Append (CreateAttribute (xmlDocument, "flyInCurves", "" + enemies [j].flyInCurves));
				}
				// Waypoint coordinates are world positions. Load sets transform.position after
				// parenting, so the waypoints come back in the same place.
				RouteEntry[] entries = enemies [j].GetComponentsInChildren<RouteEntry> ();
				for (int k = 0; k < entries.Length; k++) {
					XmlNode moveTo = enemy.AppendChild (xmlDocument.CreateElement ("moveTo"));
					moveTo.Attributes.Append (CreateAttribute (xmlDocument, "x", "" + entries [k].transform.position.x));
					moveTo.Attributes.Append (CreateAttribute (xmlDocument, "y", "" + entries [k].transform.position.y));
					moveTo.Attributes.Append (CreateAttribute (xmlDocument, "shoot", "" + entries [k].shoot));
					// A zero or negative walkDuration is left out, and Load then keeps the
					// prefab's value.
					if (entries [k].walkDuration > 0) {
						moveTo.Attributes.Append (CreateAttribute (xmlDocument, "seconds", "" + entries [k].walkDuration));
					}
					if (entries [k].standTime > 0) {
						// A stand time becomes a second moveTo element with no x or y, placed
						// right after its waypoint, and Load's lookahead depends on this order.
						// For example, standTime 2 gives a moveTo with x, y and shoot followed by
						// a moveTo with standTime="2".
						XmlNode standTime = enemy.AppendChild (xmlDocument.CreateElement ("moveTo"));

						standTime.Attributes.Append (CreateAttribute (xmlDocument, "standTime", "" + entries [k].standTime));
						// The laser target is written only when lazer is set; Load turns lazer on
						// from the presence of lazerToX.
						if (entries [k].lazer) {
							standTime.Attributes.Append (CreateAttribute (xmlDocument, "lazerToX", "" + entries [k].lazerTo.x));
							standTime.Attributes.Append (CreateAttribute (xmlDocument, "lazerToY", "" + entries [k].lazerTo.y));
						}

					}


				}
			}
		}
		// The path is relative to the working directory, which in the Unity editor is the project
		// folder. An existing file with the same name is overwritten.
		File.WriteAllText ("Assets/Resources/Levels/MinionRooms/easy/" + FileName + ".xml", xmlDocument.OuterXml);

	}



	public void Load ()
	{


		// Existing waves are removed first. DestroyImmediate removes them at once, so FindWave's
		// scene search in this same call no longer finds them.
		var waves = transform.GetComponentsInChildren<WaveEditorObject> ();
		for (int i = 0; i < waves.Length; i++) {
			if (waves [i])
				DestroyImmediate (waves [i].gameObject);
		}
		Sprite[] allMinionPngs = Resources.LoadAll<Sprite> ("Minions/characters");


		XmlDocument xmlDoc = new XmlDocument ();

		// The whole text of FileToLoad is parsed as one XML document.
		xmlDoc.LoadXml (FileToLoad.text);
		GameObject prefabEnemy = Resources.Load<GameObject> ("LevelEditor/Enemy");
		GameObject wayPointPrefab = Resources.Load<GameObject> ("LevelEditor/WayPoint");



		// GetElementsByTagName finds enemy elements at any depth, in document order.
		XmlNodeList Enemies = xmlDoc.GetElementsByTagName ("enemy");
		for (int i = 0; i < Enemies.Count; i++) {

			XmlNode enemy = Enemies [i];
			XmlAttributeCollection enemyAttributes = enemy.Attributes;
			// Each enemy is cloned from the editor prefab, which must carry an EnemyEditorObject.
			var enemyObj = Instantiate (prefabEnemy);

			int subwave = 1;
			if (enemyAttributes.GetNamedItem ("subwave") != null) {
				subwave = Convert.ToInt32 (enemyAttributes.GetNamedItem ("subwave").Value);
			}

			// FindWave returns the wave with this index or creates it, so new waves appear in the
			// order their first enemy is read.
			enemyObj.transform.SetParent (FindWave (subwave).transform);

			EnemyEditorObject component = enemyObj.GetComponent<EnemyEditorObject> ();
			// The name attribute is required. It sets both the GameObject's name and the enemy
			// type, and GetEnemyType turns an unknown name into Biker.
			component.name = enemyAttributes.GetNamedItem ("name").Value;
			component.Enemy = GetEnemyType (enemyAttributes.GetNamedItem ("name").Value);
			// Health is required, while a missing repeatTimes becomes 1 and the other missing
			// scalars keep the prefab's values.
			component.health = Convert.ToSingle (enemyAttributes.GetNamedItem ("health").Value);
			if (enemyAttributes.GetNamedItem ("repeatTimes") != null) {
				component.repeatTimes = Convert.ToInt32 (enemyAttributes.GetNamedItem ("repeatTimes").Value);
			} else {
				component.repeatTimes = 1;
			}
			if (enemyAttributes.GetNamedItem ("shootsAtPosition") != null) {
				component.shootsAtPosition = Convert.ToBoolean (enemyAttributes.GetNamedItem ("shootsAtPosition").Value);
			}
			if (enemyAttributes.GetNamedItem ("respawnatstart") != null) {
				component.respawnAtStart = Convert.ToBoolean (enemyAttributes.GetNamedItem ("respawnatstart").Value);
			}
			if (enemyAttributes.GetNamedItem ("yModifier") != null) {
				component.yModifier = Convert.ToSingle (enemyAttributes.GetNamedItem ("yModifier").Value);
			}
			if (enemyAttributes.GetNamedItem ("missileEverySeconds") != null) {
				component.missileEverySeconds = Convert.ToSingle (enemyAttributes.GetNamedItem ("missileEverySeconds").Value);
				// missileHealth must be present whenever missileEverySeconds is, matching Save,
				// which writes both together.
				component.missileHealth = Convert.ToSingle (enemyAttributes.GetNamedItem ("missileHealth").Value);
				if (enemyAttributes.GetNamedItem ("missileColour") != null) {
					component.missileColor = enemyAttributes.GetNamedItem ("missileColour").Value;
				}
			}

			if (enemyAttributes.GetNamedItem ("delayStart") != null) {
				component.delayStart = Convert.ToSingle (enemyAttributes.GetNamedItem ("delayStart").Value);
			}
			if (enemyAttributes.GetNamedItem ("shootDelay") != null) {
				component.delayShoot = Convert.ToSingle (enemyAttributes.GetNamedItem ("shootDelay").Value);
			}
			if (enemyAttributes.GetNamedItem ("shootPattern") != null) {
				component.shootPattern = enemyAttributes.GetNamedItem ("shootPattern").Value;
			}
			if (component.Enemy == EnemyType.BigDrone) {
				// useColour is required for BigDrone, and GetEnemyColor turns an unknown value
				// into red.
				component.color = GetEnemyColor (enemyAttributes.GetNamedItem ("useColour").Value);
			}
			if (component.Enemy == EnemyType.BigDrone || component.Enemy == EnemyType.MiniDrone) {
				if (enemyAttributes.GetNamedItem ("flyInCurves") != null) {
					Debug.Log ("FlyInCurves: " + enemyAttributes.GetNamedItem ("flyInCurves").Value);
					component.flyInCurves = Convert.ToBoolean (enemyAttributes.GetNamedItem ("flyInCurves").Value);

				}
			}

			// Every child node is read as a waypoint, so an enemy element must hold only moveTo
			// elements.
			XmlNodeList waypoints = enemy.ChildNodes;
			for (int j = 0; j < waypoints.Count; j++) {

				XmlNode waypoint = waypoints [j];
				XmlAttributeCollection waypointAttributes = waypoint.Attributes;

				GameObject go = Instantiate (wayPointPrefab);
				go.transform.SetParent (enemyObj.transform);

				// All waypoints of one enemy share the sprite chosen by its type. Other types look
				// up "<type>-walk_1", for example "Hipster-walk_1".
				Sprite chosenAvatar;
				if (component.Enemy == EnemyType.BigDrone) {
					chosenAvatar = filter (allMinionPngs, "BigDrone-body");
				} else if (component.Enemy == EnemyType.MiniDrone) {
					chosenAvatar = filter (allMinionPngs, "MiniDrone-MiniDrone_1");

				} else if (component.Enemy == EnemyType.RoboCube) {
					chosenAvatar = filter (allMinionPngs, "RoboCube-robocube_1");
				} else {
					chosenAvatar = filter (allMinionPngs, component.Enemy + "-walk_1");
				}

				go.GetComponent<SpriteRenderer> ().sprite = chosenAvatar;
				RouteEntry comp = go.GetComponent<RouteEntry> ();
				if (waypointAttributes.GetNamedItem ("shoot") != null) {
					comp.shoot = Convert.ToBoolean(waypointAttributes.GetNamedItem ("shoot").Value);
				}
				if (waypointAttributes.GetNamedItem ("seconds") != null) {
					comp.walkDuration = Convert.ToSingle (waypointAttributes.GetNamedItem ("seconds").Value);
				}

				// x and y are required on every waypoint element that the lookahead below does not
				// consume as a stand-time element.
				go.transform.position = new Vector2 (Convert.ToSingle (waypointAttributes.GetNamedItem ("x").Value), Convert.ToSingle (waypointAttributes.GetNamedItem ("y").Value));



				// Looks one element ahead: if the next element holds standTime, it belongs to this
				// waypoint and j++ skips it. For example, children [A, standTime 2, B] give two
				// waypoints: A with standTime 2, and B with none.
				if (j + 1 < waypoints.Count) {
					XmlNode standTimeNode = waypoints [j + 1];
					XmlAttributeCollection standTimeAttributs = standTimeNode.Attributes;
					if (standTimeAttributs.GetNamedItem ("standTime") != null) {
						comp.standTime = Convert.ToSingle (standTimeAttributs.GetNamedItem ("standTime").Value);
						// Only lazerToX turns lazer on, and lazerToY must then be present too.
						if (standTimeAttributs.GetNamedItem ("lazerToX") != null) {
							comp.lazer = true;
							comp.lazerTo = new Vector2 (Convert.ToSingle (standTimeAttributs.GetNamedItem ("lazerToX").Value), Convert.ToSingle (standTimeAttributs.GetNamedItem ("lazerToY").Value));

						}
						j++;
					}

				}
			}

		}
	}


	/// <summary>
	/// Finds the wave.
	/// </summary>
	/// <returns>The wave.</returns>
	/// <param name="index">Index.</param>
	public GameObject FindWave (int index)
	{
		// Searches the whole scene, not just this object's children. When no wave has this index,
		// it creates one under this object named "Wave" plus the index, for example "Wave2".
		WaveEditorObject[] waves = FindObjectsOfType<WaveEditorObject> ();
		for (int i = 0; i < waves.Length; i++) {
			if (waves [i].index == index) {
				return waves [i].gameObject;
			}
		}
		var newWave = new GameObject ();
		newWave.transform.SetParent (this.transform);
		var component = newWave.AddComponent<WaveEditorObject> ();
		component.index = index;
		newWave.name = "Wave" + index;
		return newWave;
	}
	/// <summary>
	/// Gets the color of the enemy.
	/// </summary>
	/// <returns>The enemy color.</returns>
	/// <param name="value">Value.</param>
	public EnemyColor GetEnemyColor (string value)
	{
		// Only the exact strings "red" and "blue" are recognised; any other value becomes red.
		switch (value) {
		case "red":
			return EnemyColor.red;
		case "blue":
			return EnemyColor.blue;
		}
		return EnemyColor.red;
	}

	/// <summary>
	/// Gets the type of the enemy.
	/// </summary>
	/// <returns>The enemy type.</returns>
	/// <param name="value">Value.</param>
	public EnemyType GetEnemyType (string value)
	{
		// Matches enum names exactly as Save writes them with Enemy + "", and an unrecognised name
		// becomes Biker.
		switch (value) {
		case "BigDrone":
			return EnemyType.BigDrone;
		case "MiniDrone":
			return EnemyType.MiniDrone;
		case "RoboCube":
			return EnemyType.RoboCube;
		case "Biker":			
			return EnemyType.Biker;
		case "Popgirl":			
			return EnemyType.Popgirl;
		case "Redneck":			
			return EnemyType.Redneck;
		case "Girl":			
			return EnemyType.Girl;
		case "Hipster":			
			return EnemyType.Hipster;
		case "Bodyguard":			
			return EnemyType.Bodyguard;
		case "Horsehead":			
			return EnemyType.Horsehead;
		}
		return EnemyType.Biker;
	}

	/// <summary>
	/// Creates a detached attribute with its value set; callers append it to an element's
	/// Attributes.
	/// </summary>
	XmlAttribute CreateAttribute (XmlDocument doc, string key, string value)
	{
		XmlAttribute attribute = doc.CreateAttribute (key);
		attribute.Value = value;

		return attribute;
	}
}
