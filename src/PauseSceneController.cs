using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause overlay. It keeps the items collected in this run (one active, any number of
/// passive) and lists them, active first, each time the pause opens.
/// </summary>
public class PauseSceneController : SceneController
{
    [Header("Links")]
    public Transform itemsContainer;
    public GameObject itemEntryPrefab;
    public Button resumeBtn;
    public Text headerTxt;

    public PassiveItemEntry ActiveItem { get; private set; }

    public List<PassiveItemEntry> PassiveItems { get; private set; } = new List<PassiveItemEntry>();

    void Awake()
    {
        Init();
    }

    public override void InitStaticI18N()
    {
    }

    public void AddActiveItem(ItemConfig config, Sprite sprite)
    {
        ActiveItem = new PassiveItemEntry(config, sprite);
    }

    public void AddPassiveItem(ItemConfig config, Sprite sprite)
    {
        PassiveItems.Add(new PassiveItemEntry(config, sprite));
    }

    /// <summary>
    /// Rebuilds the item list: one entry per item, with its icon, name and text.
    /// </summary>
    public void PrepareOpen()
    {
        for (int i = itemsContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(itemsContainer.GetChild(i).gameObject);
        }

        var entries = new List<PassiveItemEntry>();
        if (ActiveItem != null)
        {
            entries.Add(ActiveItem);
        }
        entries.AddRange(PassiveItems);

        foreach (PassiveItemEntry entry in entries)
        {
            GameObject entryGO = Instantiate(itemEntryPrefab);
            entryGO.transform.SetParent(itemsContainer);
            entryGO.GetComponentInChildren<Image>().sprite = entry.ItemSprite;
            entryGO.GetComponentInChildren<Text>().text = entry.Config.Name + "\n" + entry.Config.Text;
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        resumeBtn.Select();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
