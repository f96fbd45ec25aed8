using System;


/// <summary>
/// Sort order: highest points first.
/// </summary>
public class HighScoreEntry : IComparable<HighScoreEntry>
{
    public HighScoreEntry()
    {

    }

    public string UserName { get; set; }	//User ID
    public string Alias { get; set; }		//Display name
    public int Points { get; set; }			//Points

    /**
     * used to decending sort the list by points
     */
    public int CompareTo(HighScoreEntry other)
    {
        // Null sorts before every entry. Swapping the operands gives descending order, so 300
        // comes before 100.
        if (other == null)
            return 1;
        else
            return other.Points.CompareTo(Points);
    }
}
