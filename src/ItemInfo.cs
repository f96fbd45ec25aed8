/// <summary>
/// Plain holder for an item's ID, name and text; the empty constructor leaves all three null.
/// </summary>
public class ItemInfo {
	public ItemInfo () {}

	public ItemInfo (string id, string name, string text) {
		this.ID = id;
		this.Name = name;
		this.Text = text;
	}

	public string ID {
		get;
		set;
	}

	public string Name {
		get;
		set;
	}

	public string Text {
		get;
		set;
	}
}
