/*
 * Shared, changeable distances; a change made by any script is seen by all.
 */
using UnityEngine;

public static class DistancesFromHand
{
    public static float drink = 0.2f;
    public static float other = 1.3f;
}
