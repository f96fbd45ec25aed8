using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Lazy singleton. Gives a boss's portrait and loads one of its taunt conversations from
/// Config/TauntScene/TauntConversations into Texts, translated. A boss with no conversation of its
/// own uses the one named "default".
/// </summary>
public class TauntSceneUtil
{
    private static TauntSceneUtil _instance;

    private XmlDocument conversations;

    public static TauntSceneUtil Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TauntSceneUtil();
            }
            return _instance;
        }
    }

    public List<string> Texts { get; private set; }

    private TauntSceneUtil()
    {
        Texts = new List<string>();
        conversations = new XmlDocument();
        conversations.LoadXml(Resources.Load<TextAsset>("Config/TauntScene/TauntConversations").text);
    }

    public Sprite GetTauntSceneImage(string bossName)
    {
        return Resources.Load<Sprite>("Graphics/UI/TauntScene/EnemyStand/" + bossName);
    }

    /// <summary>
    /// Picks one of the boss's conversations at random.
    /// </summary>
    public void SetTauntSceneText(string bossName)
    {
        SetTauntSceneText(bossName, Random.Range(0, GetConversations(bossName).Count));
    }

    public void SetTauntSceneText(string enemy, int conversationNumber)
    {
        Texts = new List<string>();
        XmlNode conversation = GetConversations(enemy)[conversationNumber];
        foreach (XmlNode text in conversation.SelectNodes("text"))
        {
            Texts.Add(I18N.Instance.Get(text.InnerText));
        }
    }

    private XmlNodeList GetConversations(string bossName)
    {
        XmlNodeList list = conversations.SelectNodes("//boss[@name='" + bossName.Replace("'", "") + "']/conversation");
        if (list.Count == 0)
        {
            list = conversations.SelectNodes("//boss[@name='default']/conversation");
        }
        return list;
    }
}
