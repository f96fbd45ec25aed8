/*
 * Adds a name to card data; equality still compares IDs only.
 */
using UnityEngine;

public class CardView : CardData
{
    public CardView(string id, int foundCount, string name) : base(id, foundCount)
    {
        Name = name;
    }

    public string Name { get; set; }
}
