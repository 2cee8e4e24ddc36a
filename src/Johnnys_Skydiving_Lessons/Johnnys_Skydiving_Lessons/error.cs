/*
 * Holds one message box's player, title, text, buttons and icon, as taken by
 * Guide.BeginShowMessageBox, plus flags and its pending result.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Johnnys_Skydiving_Lessons
{
    class error
    {
        public PlayerIndex Player;
        public bool Show, Requested;
        public string Title, Text;
        public List<string> Buttons;
        public MessageBoxIcon Alert;
        public IAsyncResult Result;
    }
}
