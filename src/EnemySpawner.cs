/*
 * Reads a BulletML pattern's XML and, for every bullet element, looks up its label in the bullet
 * manager's bank and pre-creates 20 instances of that prefab. A null resolver stops external
 * entities from loading.
 */
using UnityEngine;
using System.Xml;
using Pixelnest.BulletML;

public class EnemySpawner {
	public void PoolBullets(TextAsset bulletPattern){
		XmlDocument xml = new XmlDocument ();
		xml.XmlResolver = null;
		xml.LoadXml (bulletPattern.text);
		
		BulletManagerScript bulletManager = BulletManagerScript.Instance;
		
		XmlNodeList bulletNodes = xml.GetElementsByTagName ("bullet");
		
		foreach (XmlNode bulletNode in bulletNodes ){
			BulletBankEntry bulletId = bulletManager.GetBulletPrefabFromBank (bulletNode.Attributes.GetNamedItem ("label").Value);
			bulletId.prefab.CreatePool (20);
		}
	}
}
