/*
 * Holds a 2D position and a float scale, with no behaviour of its own.
 */
using Microsoft.Xna.Framework;

namespace Johnnys_Skydiving_Lessons
{
    class line
    {
        public Vector2 Position;
        public float Scale;
    }
}
