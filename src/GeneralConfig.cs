/*
 * Loads one shared config from the XML resource Config/General on the first read of Config and
 * hands out hint texts at random: Init parses it, GetActiveItemHintTxts collects keys, and
 * GetActiveItemHintTxt passes one to I18N.Instance.Get.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GeneralConfig {
    private static GeneralConfig _config;
    public static GeneralConfig Config {
        get {
            if (_config == null) Init();

            return _config;
        }

        private set { _config = value; }
    }

    #region Boost Definitions

    public List<string> ActiveItemHintTxts { get; private set; }

    #endregion

    public GeneralConfig() { }

    #region Parse config

    public string GetActiveItemHintTxt() {
        // Random.Range with ints excludes its upper bound, so with 3 keys the index is 0, 1 or 2;
        // an empty list makes the indexer throw.
        return I18N.Instance.Get(ActiveItemHintTxts[Random.Range(0, ActiveItemHintTxts.Count)]);
    }

    public static void Init() {
        var xml = Resources.Load("Config/General") as TextAsset;

        var xmlDoc = new XmlDocument();

        xmlDoc.LoadXml(xml.text);


        Config = new GeneralConfig
        {
            ActiveItemHintTxts = GetActiveItemHintTxts(xmlDoc)
        };
    }

    private static List<string> GetActiveItemHintTxts(XmlDocument xmlDoc) {
        var hintTxtsList = new List<string>();

        var heroUpgradeNodeList = xmlDoc.GetElementsByTagName("activeitem");
        for (var i = 0; i < heroUpgradeNodeList.Count; i++) {
            var childNote = heroUpgradeNodeList[i].ChildNodes;
            for (var j = 0; j < childNote.Count; j++) {
                // Only direct children named text under each activeitem element are kept, in
                // document order.
                if (childNote[j].Name == "text") hintTxtsList.Add(childNote[j].InnerText);
            }
        }

        return hintTxtsList;
    }

    #endregion
}
