/*
 * Shared math helpers: wrapping angles into degrees, drawing random numbers from one shared
 * generator, and turning an angle into a direction vector.
 */
using System;
using Microsoft.Xna.Framework;

namespace Johnnys_Skydiving_Lessons
{
    static class MyMath
    {
        static Random Random = new Random();

        public static float WrapAngle360(float angle)
        {
            // % keeps the sign of its left side, so -30 stays -30 and is lifted to 330 below.
            angle %= 360;
            if (angle < 0)
                angle += 360;
            return angle;
        }

        public static int GetRandomInteger(int min, int max)
        {
            // Next excludes its upper bound; adding one lets max itself come out.
            return Random.Next(min, max + 1);
        }

        public static float Lerp(float a, float b)
        {
            return MathHelper.Lerp(a, b, (float)Random.NextDouble());
        }

        // 0 points up the screen; positive angles turn clockwise.
        public static Vector2 GetVector(float radians)
        {
            return new Vector2((float)Math.Sin(radians), -(float)Math.Cos(radians));
        }
    }
}
