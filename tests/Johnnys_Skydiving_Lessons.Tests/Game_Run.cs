using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Johnnys_Skydiving_Lessons.Tests
{
    // Runs the real Game1 as Program does, with a VirtualGamePad plugged in as player one, and hands
    // the game to a test script one frame at a time: the game waits in Update while the script looks.
    class Game_Run : GameComponent
    {
        public Game1 Game1;
        public VirtualGamePad Pad = new VirtualGamePad();
        public StringWriter Output = new StringWriter();
        public bool Ended;
        bool Done;
        /// <summary>
        /// To_Script wakes the script when the game reaches Update, and To_Game wakes the game when
        /// the script asks for a frame, so only one side runs at a time.
        /// </summary>
        SemaphoreSlim To_Script = new SemaphoreSlim(0), To_Game = new SemaphoreSlim(0);

        Game_Run(Game1 game)
            : base(game)
        {
            Game1 = game;
        }

        // MonoGame can't start a Game again in a process where one was disposed (it crashes), so each
        // test's Game1 is left undisposed.
        public static void Play(Action<Game_Run> script)
        {
            Game_Run run = new Game_Run(new Game1());
            Exception failure = null;
            TextWriter console = Console.Out;
            // Without a fixed time step, a long wait in the script doesn't make MonoGame run
            // catch-up updates.
            run.Game1.IsFixedTimeStep = false;
            // Plugged after the Game is created, because creating it starts SDL.
            run.Pad.Plug();
            run.Game1.Components.Add(run);
            // Console output is captured so tests can search it for message box texts.
            Console.SetOut(run.Output);
            Thread thread = new Thread(() =>
            {
                // The script starts only at the first Update, after the game has initialized and
                // loaded its content.
                run.To_Script.Wait();
                try
                {
                    script(run);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                // MonoGame takes the unplugged pad off at the next game's first frame
                run.Pad.Unplug();
                // Done makes the next Update exit the game instead of waiting.
                run.Done = true;
                run.To_Game.Release();
            });
            thread.IsBackground = true;
            thread.Start();
            try
            {
                run.Game1.Run();
            }
            finally
            {
                // Ended and this release free a script still waiting in Frame when Run returns,
                // for example after the game exits by itself.
                run.Ended = true;
                run.To_Script.Release();
                // Waits at most 10 seconds, so a script that never returns doesn't hold Play
                // forever.
                thread.Join(10000);
                Console.SetOut(console);
            }
            // Rethrows the script's failure on the test thread with its stack trace kept.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public override void Update(GameTime gameTime)
        {
            if (Done)
            {
                Game.Exit();
                return;
            }
            To_Script.Release();
            To_Game.Wait();
        }

        public void Frame(int frames = 1)
        {
            for (int i = 0; i < frames && !Ended; i++)
            {
                To_Game.Release();
                To_Script.Wait();
            }
        }

        public void Until(Func<bool> condition, int max_frames, string what)
        {
            for (int i = 0; !condition(); i++)
            {
                // Fails at max_frames, or once the game has ended, since no more frames will come.
                Assert.False(i == max_frames || Ended, "not within " + max_frames + " frames: " + what);
                Frame();
            }
        }

        public void Press(int button, VirtualGamePad pad = null)
        {
            (pad ?? Pad).Set_Button(button, true);
            // Three frames down and three up, so the game sees both the press and the release.
            Frame(3);
            (pad ?? Pad).Set_Button(button, false);
            Frame(3);
        }

        public T Get<T>(string field)
        {
            // A wrong field name or type throws here.
            return (T)typeof(Game1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game1);
        }

        public string State
        {
            get { return Get<object>("State").ToString(); }
        }

        public bool Fading
        {
            get { return Get<int>("Fade") != 0 || Get<int>("FadeTarget") != 0; }
        }

        // Names of the cues that the audio engine is playing now, those started with PlayCue included.
        public string[] Playing_Cues()
        {
            AudioEngine engine = Get<AudioEngine>("MyAudioEngine");
            IList cues = (IList)typeof(AudioEngine).GetField("ActiveCues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            return cues.Cast<Cue>().Where(cue => cue.IsPlaying).Select(cue => cue.Name).ToArray();
        }

        public void To_Menu()
        {
            Until(() => State == "Title" && !Fading, 300, "the title screen");
            Press(VirtualGamePad.Start);
            Assert.False(Get<bool>("Press_Start"));
        }

        public void To_Level()
        {
            To_Menu();
            Press(VirtualGamePad.A);
            Until(() => State == "Play" && !Fading, 100, "level " + (Get<float>("Level") + 1));
        }
    }
}
