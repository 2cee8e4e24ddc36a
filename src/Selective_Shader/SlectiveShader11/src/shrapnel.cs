/*
 * Holds the state of one spinning sprite piece (angle, spin rate, position, direction and texture)
 * as public fields, with no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Johnnys_Skydiving_Lessons
{
    class shrapnel
    {
        public float Rotation;
        public float Rot_Speed;
        public Vector2 Position, Direction;
        public Texture2D Image;



    }
}
