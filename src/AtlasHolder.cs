using System.Linq;
using UnityEngine;

/// <summary>
/// Lazy singleton that loads the explosion sprites once and hands out animation frames by name
/// prefix, in name order.
/// </summary>
public class AtlasHolder
{
    private static AtlasHolder _instance;

    public static AtlasHolder Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AtlasHolder();
            }
            return _instance;
        }
    }

    public Sprite[] allExplosionPngs;

    public void loadAllAtlanten()
    {
        if (allExplosionPngs == null || allExplosionPngs.Length == 0)
        {
            allExplosionPngs = Resources.LoadAll<Sprite>("Graphics/Explosions");
        }
    }

    public Sprite[] Filter(Sprite[] all, string namePrefix)
    {
        return all.Where(sprite => sprite.name.StartsWith(namePrefix)).OrderBy(sprite => sprite.name).ToArray();
    }
}
