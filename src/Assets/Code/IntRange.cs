/*
 * A serializable int range whose random value can equal max, because Unity's int Random.Range
 * excludes its upper bound.
 */
using UnityEngine;

[System.Serializable]
public struct IntRange
{
    public int min, max;

    public int RandomValueInRange { get { return Random.Range(min, max+1); } }

    public IntRange(int min, int max)
    {
        this.min = min;
        this.max = (min > max ? min : max);
    }
}
