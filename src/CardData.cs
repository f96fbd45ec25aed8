/*
 * Stores a card ID with how many times it was found; equality compares IDs only.
 */
using UnityEngine;

public class CardData {

    public CardData(string iD, int foundCount)
    {
        ID = iD;
        FoundCount = foundCount;
    }

    public string ID { get; set; }

    public int FoundCount { get; set; }

    /// <summary>
    /// FoundCount is ignored, so two entries with the same ID are equal, and a CardView equals a
    /// CardData with its ID.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is CardData))
        {
            return false;
        }
        return ID == ((CardData)obj).ID;
    }
}
