/*
 * Holds a card's ID and display name.
 */
using UnityEngine;

public class CardInfo
{
    public CardInfo(string iD, string name)
    {
        ID = iD;
        Name = name;
    }

    public string ID { get; set; }
    public string Name { get; set; }
}
