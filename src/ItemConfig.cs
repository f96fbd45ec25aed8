/// <summary>
/// Static data of one item type from Config/Items, with its translated name and text.
/// </summary>
public class ItemConfig
{
    public string ID { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }
    public string Prefab { get; set; }
    public int Ranking { get; set; }
    public float Duration { get; set; }
}
