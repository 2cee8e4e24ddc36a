// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the console's guide
// and its message boxes, the marketplace and trial mode), which MonoGame does not have. Nobody is
// signed in, the game is always a trial, the marketplace can't be reached, and a message box is
// printed to standard output and closed by its player's A button.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive { get; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public static class Guide
    {
        class message_box : IAsyncResult
        {
            public PlayerIndex Player;
            public int Focus_Button;
            public bool A_Down;
            public AsyncCallback Callback;
            public bool IsCompleted { get; set; }
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(false);
            public bool CompletedSynchronously { get { return false; } }
        }

        static message_box Box;

        public static bool IsTrialMode
        {
            get { return true; }
        }

        public static bool IsVisible
        {
            get { return Box != null && !Box.IsCompleted; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("The marketplace can't be reached here, for " + player + ".");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(text);
            Console.WriteLine("[" + string.Join("] [", buttons) + "]");
            Box = new message_box { Player = player, Focus_Button = focusButton, Callback = callback, AsyncState = state };
            return Box;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((message_box)result).Focus_Button;
        }

        // Called every frame by GamerServicesComponent: A pressed and let go closes the open box.
        internal static void Update()
        {
            if (!IsVisible)
                return;
            bool a_down = GamePad.GetState(Box.Player).Buttons.A == ButtonState.Pressed;
            if (Box.A_Down && !a_down)
            {
                Box.IsCompleted = true;
                ((ManualResetEvent)Box.AsyncWaitHandle).Set();
                if (Box.Callback != null)
                    Box.Callback(Box);
            }
            Box.A_Down = a_down;
        }
    }
}
