/*
 * Sends the object back through PoolMe five seconds after each enable; disabling it first stops
 * the pending timer.
 */
using UnityEngine;
using System.Collections;

public class ShellController : SelfPooler{

    void OnEnable() {
        StartCoroutine(TimePool());
    }

    IEnumerator TimePool() {
        yield return new WaitForSeconds(5.0f);
        PoolMe();
    }

    private void OnDisable() {
        StopAllCoroutines();
    }
}
