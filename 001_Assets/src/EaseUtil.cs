using UnityEngine;

/// <summary>
/// イージングの種類
/// </summary>
public enum EasingType
{
    Linear,
    EaseOutCubic,
}

/// <summary>
/// start から end へ t (0..1) の割合で補間するイージング
/// </summary>
public static class EaseUtil
{
    public delegate float EasingFunc(float start, float end, float t);

    public static float Easing(EasingType type, float start, float end, float t)
    {
        return GetEasingFunc(type)(start, end, t);
    }

    public static EasingFunc GetEasingFunc(EasingType type)
    {
        switch (type)
        {
            case EasingType.EaseOutCubic:
                return EaseOutCubic;
            default:
                return Linear;
        }
    }

    static float Linear(float start, float end, float t)
    {
        return start + (end - start) * Mathf.Clamp01(t);
    }

    static float EaseOutCubic(float start, float end, float t)
    {
        float u = Mathf.Clamp01(t) - 1f;
        return start + (end - start) * (u * u * u + 1f);
    }
}
