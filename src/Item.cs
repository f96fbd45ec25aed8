using UnityEngine;

/// <summary>
/// A pickup lying in the room: either a PassiveItem or an ActiveItem.
/// </summary>
public abstract class Item : MonoBehaviour
{
    public ItemConfig ItemConfig { get; set; }

    public bool IsLooted { get; private set; }

    public virtual void Looted()
    {
        IsLooted = true;
    }

    public abstract void Prepare();

    public virtual void Clear()
    {
    }
}
