/*
 * Wraps an angle in radians into 0 to 2π by adding or subtracting whole turns, so -1 becomes about
 * 5.28.
 */
using System;

namespace Gauntlet
{
    public static class FastMath
    {
        public static float NormalizeRotation(float value)
        {
            while (value < 0)
                value += (float)(Math.PI * 2);
            while (value > (float)(Math.PI * 2))
                value -= (float)(Math.PI * 2);
            return value;
        }
    }
}
