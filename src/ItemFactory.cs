/*
 * Builds every pickup the game drops. On first access it parses the active and passive item
 * definitions from two XML text assets into lists. The drop methods then roll against the chance
 * tables in ItemDropChanceConfig and instantiate prefabs at (-10, -10). Active and passive picks
 * share one droppedItems list of IDs, so an item picked once is left out of later weighted picks
 * of either kind until Reset clears the list. Hearts, half hearts, shields and heart containers
 * are never recorded, so they can repeat freely. Active, passive and shot-modifier objects get
 * their config assigned before Prepare is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class ItemFactory {
	/// <summary>
	/// Created lazily by Instance, or replaced outright by Init(true).
	/// </summary>
	private static ItemFactory instance;
	/// <summary>
	/// IDs of active and passive items handed out by the random drop methods since the last Reset.
	/// Both weighted pickers skip these IDs, and the check runs against both kinds, so an active
	/// and a passive item with the same ID would exclude each other.
	/// </summary>
	private List<string> droppedItems = new List<string> ();
	private List<ActiveItemConfig> activeItems = new List<ActiveItemConfig> ();
	private List<ItemConfig> passiveItems = new List<ItemConfig> ();

	/// <summary>
	/// Parsing runs I18N lookups for every item, so I18N.Instance must be usable before Instance or
	/// Init is first called.
	/// </summary>
	private ItemFactory () {
		string activeItemText = Resources.Load<TextAsset> ("Config/Items/ActiveItems").text;
		string passiveItemText = Resources.Load<TextAsset> ("Config/Items/PassiveItems").text;

		InitActiveItemConfig (activeItemText);
		InitPassiveItemConfig (passiveItemText);
	}

	#region Anchor Factory
	public static ItemFactory Instance {
		get {
			if (instance == null) {
				instance = new ItemFactory ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Keeps an existing instance and its drop history.
	/// </summary>
	public static void Init () {
		Init (false);
	}

	/// <summary>
	/// Passing true discards the current instance, including its droppedItems history. The XML is
	/// parsed again, so names and texts are fetched from I18N afresh.
	/// </summary>
	public static void Init (bool forceNew) {
		if (forceNew) {
			instance = new ItemFactory ();
		} else {
			if (instance == null) {
				instance = new ItemFactory ();
			}
		}
	}
	#endregion

	/// <summary>
	/// Every &lt;item&gt; element needs id, prefab, dmg, cooldown, duration and ranking attributes.
	/// A missing one makes GetNamedItem return null and the load throws. Numbers are parsed with
	/// the invariant culture.
	/// </summary>
	private void InitActiveItemConfig (string activeItemXml) {
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.LoadXml (activeItemXml);
		XmlNodeList itemNodes = xmlDoc.GetElementsByTagName ("item");

		foreach (XmlNode itemNode in itemNodes) {
			XmlAttributeCollection attributes = itemNode.Attributes;
			ActiveItemConfig itemConfig = new ActiveItemConfig ();
			// Localized name and text come from keys built from the id, e.g. id "bomb" reads
			// "item_bomb_name" and "item_bomb_text".
			itemConfig.Name = I18N.Instance.Get ("item_" + attributes.GetNamedItem ("id").Value + "_name");
			itemConfig.ID = attributes.GetNamedItem ("id").Value;
			itemConfig.Prefab = attributes.GetNamedItem ("prefab").Value;
			itemConfig.Text = I18N.Instance.Get ("item_" + attributes.GetNamedItem ("id").Value + "_text");
			itemConfig.Damage = System.Convert.ToSingle (attributes.GetNamedItem ("dmg").Value, CultureInfo.InvariantCulture);
			itemConfig.Cooldown = System.Convert.ToSingle (attributes.GetNamedItem ("cooldown").Value, CultureInfo.InvariantCulture);
			itemConfig.Duration = System.Convert.ToSingle (attributes.GetNamedItem ("duration").Value, CultureInfo.InvariantCulture);
			itemConfig.Ranking = System.Convert.ToInt32 (attributes.GetNamedItem ("ranking").Value);
			activeItems.Add (itemConfig);
		}
	}

	private void InitPassiveItemConfig (string passiveItemXml) {
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.LoadXml (passiveItemXml);
		XmlNodeList itemNodes = xmlDoc.GetElementsByTagName ("item");

		foreach (XmlNode itemNode in itemNodes) {
			XmlAttributeCollection attributes = itemNode.Attributes;
			ItemConfig itemConfig = new ItemConfig ();
			itemConfig.Name = I18N.Instance.Get ("item_" + attributes.GetNamedItem ("id").Value + "_name");
			itemConfig.ID = attributes.GetNamedItem ("id").Value;
			itemConfig.Prefab = attributes.GetNamedItem ("prefab").Value;
			itemConfig.Ranking = System.Convert.ToInt32 (attributes.GetNamedItem ("ranking").Value);
			itemConfig.Text = I18N.Instance.Get ("item_" + attributes.GetNamedItem ("id").Value + "_text").ToUpper (); // All passive item texts should be written in big letters anyway
			passiveItems.Add (itemConfig);
		}
	}

	/// <summary>
	/// Clears only the drop history; the parsed configs stay loaded.
	/// </summary>
	public void Reset () {
		droppedItems.Clear ();
	}

	#region Active Items
	/// <summary>
	/// Each entry in ActiveLevel is an independent roll, and only its value is used. Random.value
	/// lies in [0, 1], so a chance of 1 always passes. For example, entries 0.5 and 0.2 give zero,
	/// one or two drops. Each pick is recorded before the next roll, so one call never returns the
	/// same item twice. Once the pool is exhausted (-1), passing rolls yield nothing.
	/// </summary>
	public List<GameObject> GetActiveItemsForLevel () {
		List<GameObject> itemsDropped = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.ActiveLevel) {
			if (Random.value <= entry.Value) {
				int itemIndex = GetRankedActiveItem ();
				if (itemIndex > -1) {
					ActiveItemConfig itemConfig = activeItems [itemIndex];
					droppedItems.Add (itemConfig.ID);
					itemsDropped.Add (BuildActiveItem (itemConfig));
				}
			}
		}
		return itemsDropped;
	}

	/// <summary>
	/// Same flow as GetActiveItemsForLevel, but driven by the ActiveBoss table.
	/// </summary>
	public List<GameObject> GetActiveItemsForBoss () {
		List<GameObject> itemsDropped = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.ActiveBoss) {
			if (Random.value <= entry.Value) {
				int itemIndex = GetRankedActiveItem ();
				if (itemIndex > -1) {
					ActiveItemConfig itemConfig = activeItems [itemIndex];
					droppedItems.Add (itemConfig.ID);
					itemsDropped.Add (BuildActiveItem (itemConfig));
				}
			}
		}
		return itemsDropped;
	}

	private bool IsItemAlreadyDropped (string id) {
		for (int i = 0; i < droppedItems.Count; i++) {
			if (droppedItems [i] == id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Weighted pick: every active item not yet dropped adds its index Ranking times. For example,
	/// A with rank 3 and B with rank 1 give [0,0,0,1]; the integer Random.Range excludes its max,
	/// so A wins 3 times in 4. A ranking of 0 or less never adds the item. Returns -1 when nothing
	/// is eligible.
	/// </summary>
	private int GetRankedActiveItem () {
		List<int> indexes = new List<int> ();
		for (int i = 0; i < activeItems.Count; i++) {
			if (IsItemAlreadyDropped (activeItems [i].ID)) {
				continue;
			}
			for (int j = 0; j < activeItems [i].Ranking; j++) {
				indexes.Add (i);
			}
		}
		if (indexes.Count > 0) {
			return indexes [Random.Range (0, indexes.Count)];
		}
		return -1;
	}

	/// <summary>
	/// Same weighting as GetRankedActiveItem over passive items, filtered by the same shared
	/// droppedItems list.
	/// </summary>
	private int GetRankedPassiveItem () {
		List<int> indexes = new List<int> ();
		for (int i = 0; i < passiveItems.Count; i++) {
			if (IsItemAlreadyDropped (passiveItems [i].ID)) {
				continue;
			}
			for (int j = 0; j < passiveItems [i].Ranking; j++) {
				indexes.Add (i);
			}
		}
		if (indexes.Count > 0) {
			return indexes [Random.Range (0, indexes.Count)];
		}
		return -1;
	}

	/// <summary>
	/// Looks an item up by ID and ignores droppedItems, and does not record the result. Returns
	/// null if no ID matches.
	/// </summary>
	public GameObject GetActiveItem (string id) {
		for (int i = 0; i < activeItems.Count; i++) {
			if (activeItems [i].ID == id) {
				return BuildActiveItem (i);
			}
		}
		return null;
	}

	private GameObject BuildActiveItem (int index) {
		ActiveItemConfig activeItemConfig = activeItems [index];
		return BuildActiveItem (activeItemConfig);
	}

	private GameObject BuildActiveItem (ActiveItemConfig activeItemConfig) {
		// Loads the prefab from "Items/Active/" plus the config's Prefab, which must carry an
		// ActiveItem component. The config is assigned before Prepare so Prepare can read it.
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/Active/" + activeItemConfig.Prefab), new Vector3 (-10, -10), Quaternion.identity);
		ActiveItem activeItem = go.GetComponent<ActiveItem> ();
		activeItem.ItemConfig = activeItemConfig;
		activeItem.Prepare ();
		return go;
	}
	#endregion

	#region Passive Items
	/// <summary>
	/// Same roll-and-record flow as the active drops, using the PassiveLevel table and the passive
	/// pool.
	/// </summary>
	public List<GameObject> GetPassiveItemsForLevel () {
		List<GameObject> itemsDropped = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.PassiveLevel) {
			if (Random.value <= entry.Value) {
				int itemIndex = GetRankedPassiveItem ();
				if (itemIndex > -1) {
					ItemConfig passiveItemConfig = passiveItems [itemIndex];
					droppedItems.Add (passiveItemConfig.ID);
					itemsDropped.Add (BuildPassiveItem (passiveItemConfig));
				}
			}
		}
		return itemsDropped;
	}

	public List<GameObject> GetPassiveItemsForBoss () {
		List<GameObject> itemsDropped = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.PassiveBoss) {
			if (Random.value <= entry.Value) {
				int itemIndex = GetRankedPassiveItem ();
				if (itemIndex > -1) {
					ItemConfig passiveItemConfig = passiveItems [itemIndex];
					droppedItems.Add (passiveItemConfig.ID);
					itemsDropped.Add (BuildPassiveItem (passiveItemConfig));
				}
			}
		}
		return itemsDropped;
	}

	/// <summary>
	/// Like GetActiveItem: looks up by ID, bypasses the drop history and returns null on no match.
	/// </summary>
	public GameObject GetPassiveItem (string id) {
		for (int i = 0; i < passiveItems.Count; i++) {
			if (passiveItems [i].ID == id) {
				return BuildPassiveItem (i);
			}
		}
		return null;
	}

	private GameObject BuildPassiveItem (int index) {
		return BuildPassiveItem (passiveItems [index]);
	}

	private GameObject BuildPassiveItem (ItemConfig passiveItemConfig) {
		// Prefab comes from "Items/Passive/" and must have a PassiveItem component.
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/Passive/" + passiveItemConfig.Prefab), new Vector3 (-10, -10), Quaternion.identity);
		PassiveItem passiveItem = go.GetComponent<PassiveItem> ();
		passiveItem.ItemConfig = passiveItemConfig;
		passiveItem.Prepare ();
		return go;
	}
	#endregion

	#region Heart Container
	/// <summary>
	/// One container per entry in HeartContainerLevel whose roll passes; nothing is tracked, so the
	/// count ranges from zero to the table size.
	/// </summary>
	public List<GameObject> GetHeartContainersForLevel () {
		List<GameObject> containers = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.HeartContainerLevel) {
			if (Random.value <= entry.Value) {
				containers.Add (BuildHeartContainer ());
			}
		}
		return containers;
	}

	public List<GameObject> GetHeartContainersForBoss () {
		List<GameObject> containers = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.HeartContainerBoss) {
			if (Random.value <= entry.Value) {
				containers.Add (BuildHeartContainer ());
			}
		}
		return containers;
	}

	public GameObject GetHeartContainer () {
		return BuildHeartContainer ();
	}

	private GameObject BuildHeartContainer () {
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/HeartContainer"), new Vector3 (-10, -10), Quaternion.identity);
		return go;
	}
	#endregion

	#region Shot Modifier
	/// <summary>
	/// Builds its config in code from the level number plus one. For example, currentLevel 0 gives
	/// ID "s1", the keys "item_s1_name" and "item_s1_text", and the prefab
	/// "Items/ShotModifier/ShotModifier1". Prefab stays empty because the path is derived from the
	/// level. The result is not recorded in droppedItems.
	/// </summary>
	public GameObject BuildShotModifier (int currentLevel) {
		ItemConfig itemConfig = new ItemConfig ();
		itemConfig.Name = I18N.Instance.Get ("item_s" + (currentLevel + 1) + "_name");
		itemConfig.ID = "s" + (currentLevel + 1);
		itemConfig.Prefab = string.Empty;
		itemConfig.Ranking = 1;
		itemConfig.Text = I18N.Instance.Get ("item_s" + (currentLevel + 1) + "_text").ToUpper ();
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/ShotModifier/ShotModifier" + (currentLevel + 1)), new Vector3 (-10, -10), Quaternion.identity);
		ShotModifier shotModifier = go.GetComponent<ShotModifier> ();
		shotModifier.ItemConfig = itemConfig;
		shotModifier.Prepare ();
		return go;
	}
	#endregion

	#region Heart
	/// <summary>
	/// Hearts, half hearts and shields below follow the same pattern as heart containers: one
	/// untracked object per passing roll in their level or boss table.
	/// </summary>
	public List<GameObject> GetHeartsForLevel () {
		List<GameObject> hearts = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.HeartLevel) {
			if (Random.value <= entry.Value) {
				hearts.Add (BuildHeart ());
			}
		}
		return hearts;
	}

	public List<GameObject> GetHeartsForBoss () {
		List<GameObject> hearts = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.HeartBoss) {
			if (Random.value <= entry.Value) {
				hearts.Add (BuildHeart ());
			}
		}
		return hearts;
	}

	public GameObject GetHeart () {
		return BuildHeart ();
	}

	private GameObject BuildHeart () {
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/Heart"), new Vector3 (-10, -10), Quaternion.identity);
		return go;
	}
	#endregion

	#region Half Heart
	public List<GameObject> GetHalfHeartsForLevel () {
		List<GameObject> halfHearts = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.HalfHeartLevel) {
			if (Random.value <= entry.Value) {
				halfHearts.Add (BuildHalfHeart ());
			}
		}
		return halfHearts;
	}

	public List<GameObject> GetHalfHeartsForBoss () {
		List<GameObject> halfHearts = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.HalfHeartBoss) {
			if (Random.value <= entry.Value) {
				halfHearts.Add (BuildHalfHeart ());
			}
		}
		return halfHearts;
	}

	public GameObject GetHalfHeart () {
		return BuildHalfHeart ();
	}

	private GameObject BuildHalfHeart () {
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/HalfHeart"), new Vector3 (-10, -10), Quaternion.identity);
		return go;
	}
	#endregion

	#region Shield
	public List<GameObject> GetShieldsForLevel () {
		List<GameObject> shields = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.ShieldLevel) {
			if (Random.value <= entry.Value) {
				shields.Add (BuildShield ());
			}
		}
		return shields;
	}

	public List<GameObject> GetShieldsForBoss () {
		List<GameObject> shields = new List<GameObject> ();
		foreach (KeyValuePair<string, float> entry in ItemDropChanceConfig.Instance.ShieldBoss) {
			if (Random.value <= entry.Value) {
				shields.Add (BuildShield ());
			}
		}
		return shields;
	}

	public GameObject GetShield () {
		return BuildShield ();
	}

	private GameObject BuildShield () {
		GameObject go = (GameObject)Object.Instantiate (Resources.Load ("Items/Shield"), new Vector3 (-10, -10), Quaternion.identity);
		return go;
	}
	#endregion
}
