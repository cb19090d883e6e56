/*
 * Evaluates quadratic and cubic Bezier curves and their first derivatives for the track maths.
 * Every method clamps t into 0 to 1, so a t past either end gives the end point or the end
 * tangent.
 */
using UnityEngine;

public static class Bezier
{

    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        // At t = 0.5 the weights are 0.25, 0.5 and 0.25, so the point is pulled halfway toward p1
        // from the chord midpoint.
        return
                oneMinusT * oneMinusT * p0 + // (1-t)^2 * p0
            2f * oneMinusT * t * p1 + // 2*(1-t) * t * p1
            t * t * p2; // t^2 * p2
    }

    // first derivative of a Bezier. This is a vector of velocity and direction.
    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        t = Mathf.Clamp01(t);
        return
            2f * (1f - t) * (p1 - p0) +
            2f * t * (p2 - p1)
            ;
    }

    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return
            oneMinusT * oneMinusT * oneMinusT * p0 +
            3f * oneMinusT * oneMinusT * t * p1 +
            3f * oneMinusT * t * t * p2 +
            t * t * t * p3;
    }

    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        // The length of the result scales with control-point spacing, so normalise it to get a
        // pure direction; at t = 0 it equals 3 * (p1 - p0).
        return
            3f * oneMinusT * oneMinusT * (p1 - p0) +
            6f * oneMinusT * t * (p2 - p1) +
            3f * t * t * (p3 - p2)
            ;
    }

}
