// Starts the real Game1 with the stand-in controller (VirtualGamePad) plugged in as player one, and
// carries out the commands read from standard input, one a line, counted in game frames:
// press start|back|a|b|lb [FRAMES], stick X [FRAMES], wait FRAMES, unplug, plug.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Johnnys_Skydiving_Lessons
{
    class Pad_Commands : GameComponent
    {
        static readonly Dictionary<string, int> Buttons = new Dictionary<string, int>() { { "start", VirtualGamePad.Start }, { "back", VirtualGamePad.Back }, { "a", VirtualGamePad.A }, { "b", VirtualGamePad.B }, { "lb", VirtualGamePad.LB } };
        ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        VirtualGamePad Pad;
        int Frames_Left;
        Action Release;

        public Pad_Commands(Game game, VirtualGamePad pad)
            : base(game)
        {
            Pad = pad;
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    Lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public override void Update(GameTime gameTime)
        {
            if (Frames_Left > 0 && --Frames_Left > 0)
                return;
            if (Release != null)
            {
                Release();
                Release = null;
            }
            string line;
            if (!Lines.TryDequeue(out line))
                return;
            string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int button;
            float x;
            if (word.Length == 0)
                return;
            int frames = word.Length > 2 ? int.Parse(word[2]) : 5;
            if (word[0] == "press" && word.Length > 1 && Buttons.TryGetValue(word[1], out button))
            {
                Pad.Set_Button(button, true);
                Release = () => Pad.Set_Button(button, false);
                Frames_Left = frames;
            }
            else if (word[0] == "stick" && word.Length > 1 && float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
            {
                Pad.Set_Stick_X(x);
                Release = () => Pad.Set_Stick_X(0);
                Frames_Left = frames;
            }
            else if (word[0] == "wait" && word.Length > 1)
                Frames_Left = int.Parse(word[1]);
            else if (word[0] == "unplug")
                Pad.Unplug();
            else if (word[0] == "plug")
                Pad.Plug();
            else
                Console.WriteLine("Unknown command: " + line);
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                VirtualGamePad pad = new VirtualGamePad();
                pad.Plug();
                // Where Program in src only runs Game1, this Main also adds Pad_Commands as a
                // component, so each frame first lets a finished press or stick go and then
                // carries out at most one queued line.
                game.Components.Add(new Pad_Commands(game, pad));
                game.Run();
            }
        }
    }
}
