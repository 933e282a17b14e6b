/*
 * A serializable float min/max pair that gives a random value and a width, plus a slider attribute
 * whose bounds are never reversed.
 */
using UnityEngine;

[System.Serializable]
public struct FloatRange
{
    public float min, max;
    
    public float RandomValueInRange { get { return Random.Range(min, max); } }
    public float Range { get { return max - min; } }
    
    /// <summary>
    /// Unlike IntRange, the bounds are stored as given, so Range is negative when max is below min.
    /// </summary>
    public FloatRange(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

public class FloatRangeSliderAttribute : PropertyAttribute
{
    public float Min { get; private set; }
    public float Max { get; private set; }

    public FloatRangeSliderAttribute(float min, float max)
    {
        if (max < min) max = min;

        Min = min;
        Max = max;
    }
}
