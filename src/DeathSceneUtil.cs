/*
 * Builds a random death-screen entry from an XML resource. It picks one deathscene element, then
 * one of that element's translated text entries, and attaches the sprite named by the element's
 * image attribute.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class DeathSceneUtil
{

	public DeathSceneUtil ()
	{

	}

	public static DeathSceneDetails GetDeathScene ()
	{
		TextAsset txt = Resources.Load ("Config/DeathScenes/DeathScenes") as TextAsset;
		XmlDocument xmlDocument = new XmlDocument ();
		xmlDocument.LoadXml (txt.text);		

		XmlNodeList deathScenes = xmlDocument.GetElementsByTagName ("deathscene");

		// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count-1;
		// the resource needs at least one deathscene element.
		XmlNode deathSceneNode = deathScenes [Random.Range (0, deathScenes.Count)];


		DeathSceneDetails details = GetTextDetails (deathSceneNode);

		string imgPath = deathSceneNode.Attributes.GetNamedItem ("image").Value;

		details.Image = Resources.Load<Sprite> ("Graphics/UI/DeathScenes/Memes/" + imgPath);

		return details;
	}

	/// <summary>
	/// Treats every text element under a texts child as an I18N key, translates each one, and
	/// returns one at random; a deathscene needs at least one text.
	/// </summary>
	private static DeathSceneDetails GetTextDetails (XmlNode deathSceneNode)
	{
		List<DeathSceneDetails> detailList = new List<DeathSceneDetails> ();
		
		XmlNodeList childNodes = deathSceneNode.ChildNodes;
		for (int i = 0; i < childNodes.Count; i++) {

			if (childNodes [i].Name == "texts") {
				XmlNodeList textChildNodes = childNodes [i].ChildNodes;

				for (int j = 0; j < textChildNodes.Count; j++) {
					if (textChildNodes [j].Name == "text") {
						DeathSceneDetails det = new DeathSceneDetails ();

						det.Text = I18N.Instance.Get (textChildNodes [j].InnerText);

						detailList.Add (det);
					}
				}
			}
		}

		return detailList [Random.Range (0, detailList.Count)];
	}
}
