/*
 * Base for scene controllers whose Init calls the InitStaticI18N supplied by the subclass;
 * overrides can extend Init.
 */
using UnityEngine;

public abstract class SceneController : MonoBehaviour
{
    public abstract void InitStaticI18N();

    public virtual void Init()
    {
        InitStaticI18N();
    }
}
