/*
 * Maps animation progress p, meant to run 0..1, onto eased values that start at 0 and end at 1.
 * Interpolate picks a curve by the Functions value and returns p itself for Linear. BackEaseOut
 * and BackEaseInOut reuse BackEaseIn, mirrored about the end point, while QuarticEaseInOut is only
 * reached by a direct call.
 */
using UnityEngine;

/// <summary>
/// Standard easing curves: each maps progress p from 0..1 to 0..1 (back and elastic overshoot on
/// the way).
/// </summary>
public static class Easings
{
    public enum Functions
    {
        Linear,
        BackEaseOut,
        BackEaseInOut,
        ElasticEaseOut,
        SineEaseIn,
        CubicEaseInOut
    }

    public static float Interpolate(float p, Functions function)
    {
        switch (function)
        {
            case Functions.BackEaseOut:
                return BackEaseOut(p);
            case Functions.BackEaseInOut:
                return BackEaseInOut(p);
            case Functions.ElasticEaseOut:
                return ElasticEaseOut(p);
            case Functions.SineEaseIn:
                return SineEaseIn(p);
            case Functions.CubicEaseInOut:
                return CubicEaseInOut(p);
            default:
                return p;
        }
    }

    public static float QuarticEaseInOut(float p)
    {
        if (p < 0.5f)
        {
            return 8 * p * p * p * p;
        }
        float f = p - 1;
        return -8 * f * f * f * f + 1;
    }

    private static float BackEaseIn(float p)
    {
        // Dips below 0 early: at p = 0.5 it gives 0.125 - 0.5 = -0.375.
        return p * p * p - p * Mathf.Sin(p * Mathf.PI);
    }

    private static float BackEaseOut(float p)
    {
        return 1 - BackEaseIn(1 - p);
    }

    private static float BackEaseInOut(float p)
    {
        if (p < 0.5f)
        {
            return 0.5f * BackEaseIn(2 * p);
        }
        return 0.5f * (1 - BackEaseIn(2 - 2 * p)) + 0.5f;
    }

    private static float ElasticEaseOut(float p)
    {
        // At p = 0 this is sin(-6.5 pi) + 1 = 0; the 2^(-10p) factor damps the swing toward 1.
        return Mathf.Sin(-13 * Mathf.PI / 2 * (p + 1)) * Mathf.Pow(2, -10 * p) + 1;
    }

    private static float SineEaseIn(float p)
    {
        return Mathf.Sin((p - 1) * Mathf.PI / 2) + 1;
    }

    private static float CubicEaseInOut(float p)
    {
        if (p < 0.5f)
        {
            return 4 * p * p * p;
        }
        // f runs from -1 to 0 over the second half, so p = 0.5 gives 0.5 from both branches.
        float f = 2 * p - 2;
        return 0.5f * f * f * f + 1;
    }
}
