/*
 * Orders floats largest first by swapping the arguments passed to CompareTo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DescendingComparer : IComparer<float>
{
    public DescendingComparer()
    {
    }

    public int Compare(float a, float b)
    {
        return b.CompareTo(a);
    }
}
