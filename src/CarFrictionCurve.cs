/*
 * Holds tyre grip and drift values; driftSlope keeps the float default of zero.
 */
using UnityEngine;

[System.Serializable]
public class CarFrictionCurve
{
    public float grip;
    public float gripRange;
    public float drift;
    public float driftSlope;

    public CarFrictionCurve()
    {
        grip = 800;
        gripRange = 5;
        drift = 150;
    }
}
