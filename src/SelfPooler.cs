/*
 * Returns its GameObject to the pool through Recycle; subclasses may override PoolMe.
 */
using UnityEngine;

public class SelfPooler : MonoBehaviour
{
	public virtual void PoolMe()
	{
        this.gameObject.Recycle();
	}
}
