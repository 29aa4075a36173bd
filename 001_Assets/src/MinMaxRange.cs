/*
 * Serializable float range that yields a random value between its bounds, or the exact value when
 * both bounds are equal.
 */
using UnityEngine;

[System.Serializable]
public class MinMaxRange
{
    public float minValue;
    public float maxValue;

    public MinMaxRange(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public MinMaxRange(float value)
    {
        SetMinMaxValue(value);
    }

    public void SetMinMaxValue(float value)
    {
        minValue = value;
        maxValue = value;
    }

    public float GetRandomValue()
    {
        if (minValue == maxValue)
        {
            return minValue;
        }

        // Unity's float Range includes both ends.
        return UnityEngine.Random.Range(minValue, maxValue);
    }
}
