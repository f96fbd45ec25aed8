/*
 * Loads the drop chance tables from one XML resource into a static instance. Init has to run
 * before Instance is read, because Instance stays null until then. Each table maps an id to a
 * chance and comes in a Level and a Boss version for each kind of drop.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// The drop chances from Config/Items/DropChances: one table per kind of drop, for normal rooms
/// (Level) and boss rooms (Boss). Each entry is one independent roll, by id.
/// </summary>
public class ItemDropChanceConfig
{
    public static ItemDropChanceConfig Instance { get; private set; }

    public Dictionary<string, float> ActiveLevel { get; private set; }
    public Dictionary<string, float> ActiveBoss { get; private set; }
    public Dictionary<string, float> PassiveLevel { get; private set; }
    public Dictionary<string, float> PassiveBoss { get; private set; }
    public Dictionary<string, float> HeartContainerLevel { get; private set; }
    public Dictionary<string, float> HeartContainerBoss { get; private set; }
    public Dictionary<string, float> HeartLevel { get; private set; }
    public Dictionary<string, float> HeartBoss { get; private set; }
    public Dictionary<string, float> HalfHeartLevel { get; private set; }
    public Dictionary<string, float> HalfHeartBoss { get; private set; }
    public Dictionary<string, float> ShieldLevel { get; private set; }
    public Dictionary<string, float> ShieldBoss { get; private set; }
    public Dictionary<string, float> CardLevel { get; private set; }
    public Dictionary<string, float> CardBoss { get; private set; }

    /// <summary>
    /// Each &lt;table name="ActiveLevel"&gt; holds &lt;drop id="..." chance="0.3"/&gt; entries; a
    /// table that is missing stays empty.
    /// </summary>
    public static void Init()
    {
        var xmlDoc = new XmlDocument();
        // Throws when the resource is missing or holds malformed XML, and Instance then keeps its
        // earlier value.
        xmlDoc.LoadXml(Resources.Load<TextAsset>("Config/Items/DropChances").text);

        var config = new ItemDropChanceConfig();
        config.ActiveLevel = ReadTable(xmlDoc, "ActiveLevel");
        config.ActiveBoss = ReadTable(xmlDoc, "ActiveBoss");
        config.PassiveLevel = ReadTable(xmlDoc, "PassiveLevel");
        config.PassiveBoss = ReadTable(xmlDoc, "PassiveBoss");
        config.HeartContainerLevel = ReadTable(xmlDoc, "HeartContainerLevel");
        config.HeartContainerBoss = ReadTable(xmlDoc, "HeartContainerBoss");
        config.HeartLevel = ReadTable(xmlDoc, "HeartLevel");
        config.HeartBoss = ReadTable(xmlDoc, "HeartBoss");
        config.HalfHeartLevel = ReadTable(xmlDoc, "HalfHeartLevel");
        config.HalfHeartBoss = ReadTable(xmlDoc, "HalfHeartBoss");
        config.ShieldLevel = ReadTable(xmlDoc, "ShieldLevel");
        config.ShieldBoss = ReadTable(xmlDoc, "ShieldBoss");
        config.CardLevel = ReadTable(xmlDoc, "CardLevel");
        config.CardBoss = ReadTable(xmlDoc, "CardBoss");
        // Instance is set only after every table is read, so a reader never sees a config that is
        // only partly filled.
        Instance = config;
    }

    private static Dictionary<string, float> ReadTable(XmlDocument xmlDoc, string name)
    {
        var table = new Dictionary<string, float>();
        // Selects the drop children of the table whose name attribute matches, at any depth in the
        // document. A name with no matching table gives no nodes and an empty dictionary.
        foreach (XmlNode drop in xmlDoc.SelectNodes("//table[@name='" + name + "']/drop"))
        {
            // Dictionary.Add throws on an id that appears twice in one table. The chance is parsed
            // with the invariant culture, so "0.3" reads as 0.3 on any machine.
            table.Add(drop.Attributes["id"].Value, float.Parse(drop.Attributes["chance"].Value, CultureInfo.InvariantCulture));
        }
        return table;
    }
}
