using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Johnnys_Skydiving_Lessons.Tests
{
    public class Game_Play
    {
        [Fact]
        public void Start_loads_and_shows_the_title_with_its_music()
        {
            Game_Run.Play(run =>
            {
                // The script starts inside Game_Run's first Update, before any frame is stepped,
                // so State must still be Load and the back buffer already 1280 by 720.
                Assert.Equal("Load", run.State);
                Assert.Equal(1280, run.Game1.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, run.Game1.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // Fading is true while Fade or FadeTarget is non-zero, so this waits up to 100
                // frames for the title with no fade under way.
                run.Until(() => run.State == "Title" && !run.Fading, 100, "the title screen");
                Assert.True(run.Get<bool>("Press_Start"));
                Assert.True(run.Get<Cue>("Title_Music").IsPlaying);
            });
        }

        [Fact]
        public void Start_on_any_pad_claims_it_and_opens_the_menu_and_Back_returns()
        {
            Game_Run.Play(run =>
            {
                // A pad attached after run.Pad is expected to be the second controller, so
                // claiming the menu with it sets Primary_Pad to 1.
                VirtualGamePad second = new VirtualGamePad();
                second.Plug();
                run.Until(() => run.State == "Title" && !run.Fading, 100, "the title screen");
                run.Press(VirtualGamePad.Start, second);
                Assert.False(run.Get<bool>("Press_Start"));
                Assert.Equal(1, run.Get<int>("Primary_Pad"));
                // Back on the first pad, which did not claim the menu, leaves it open; only Back
                // on the claiming pad brings Press Start back.
                run.Press(VirtualGamePad.Back);
                Assert.False(run.Get<bool>("Press_Start"));
                run.Press(VirtualGamePad.Back, second);
                Assert.True(run.Get<bool>("Press_Start"));
                Assert.Equal("Title", run.State);
                second.Unplug();
            });
        }

        [Fact]
        public void LB_switches_the_music_off_and_on()
        {
            Game_Run.Play(run =>
            {
                run.To_Menu();
                // Each Press holds LB for three frames and then lets go for three, so two presses
                // turn the music off and on again, stopping and restarting the title cue.
                run.Press(VirtualGamePad.LB);
                Assert.False(run.Get<bool>("Music_Is_On"));
                Assert.False(run.Get<Cue>("Title_Music").IsPlaying);
                run.Press(VirtualGamePad.LB);
                Assert.True(run.Get<bool>("Music_Is_On"));
                Assert.True(run.Get<Cue>("Title_Music").IsPlaying);
            });
        }

        [Fact]
        public void B_in_the_trial_with_nobody_signed_in_shows_the_message_until_A()
        {
            Game_Run.Play(run =>
            {
                run.To_Menu();
                run.Press(VirtualGamePad.B);
                Assert.Contains("MESSAGE FOR PLAYER 1", run.Output.ToString());
                Assert.Contains("A signed in gamer profile is required", run.Output.ToString());
                run.Frame(30);
                Assert.True(Guide.IsVisible);
                run.Press(VirtualGamePad.A);
                Assert.False(Guide.IsVisible);
                // FadeTarget 0 shows that closing the box started no fade to another screen.
                Assert.False(run.Get<error>("Error").Show);
                Assert.Equal("Title", run.State);
                Assert.Equal(0, run.Get<int>("FadeTarget"));
            });
        }

        [Fact]
        public void Back_opens_the_help_screen_and_Back_there_exits()
        {
            Game_Run.Play(run =>
            {
                run.Until(() => run.State == "Title" && !run.Fading, 100, "the title screen");
                run.Press(VirtualGamePad.Back);
                run.Until(() => run.State == "Upsell" && !run.Fading, 60, "the help screen");
                // Back is held, not let go; the game must end within five frames, which Until sees
                // through Ended, set once Run returns.
                run.Pad.Set_Button(VirtualGamePad.Back, true);
                run.Until(() => run.Ended, 5, "the end of Run");
            });
        }

        // Steers Johnny under the backpack and presses A as it passes, until Johnny has landed.
        static void Catch_And_Land(Game_Run run)
        {
            // The loop runs until Safe_Counter reaches 0.
            for (int frame = 0; run.Get<float>("Safe_Counter") > 0; frame++)
            {
                Vector2 johnny = run.Get<Vector2>("Johnny_Position"), backpack = run.Get<Vector2>("Backpack_Position");
                // Passing means no catch is counting down and Johnny is within 56 units of the
                // backpack.
                bool passing = run.Get<float>("Catch_Counter") == 0 && Vector2.Distance(johnny, backpack) < 56;
                // Steering is proportional: a backpack 5 units to the right gives 0.5, 100 units
                // gives 10, which Set_Stick_X clamps to 1; once caught the stick is centred.
                run.Pad.Set_Stick_X(run.Get<bool>("Caught") ? 0 : (backpack.X - johnny.X) / 10);
                // While passing, A goes down on even frames and up on odd ones, so it is pressed
                // again and again rather than held.
                run.Pad.Set_Button(VirtualGamePad.A, passing && frame % 2 == 0);
                // Fails after 3000 frames or once Death_Counter has reached 0.
                Assert.True(frame < 3000 && run.Get<float>("Death_Counter") > 0, "Johnny did not land");
                run.Frame();
            }
            run.Pad.Set_Button(VirtualGamePad.A, false);
        }

        [Fact]
        public void A_lesson_caught_and_landed_is_a_success_and_A_starts_a_faster_level()
        {
            Game_Run.Play(run =>
            {
                run.To_Level();
                Assert.Equal(1, run.Get<float>("Level"));
                // The first lesson's backpack speed is kept to compare with level 2's.
                float speed = Math.Abs(run.Get<float>("Backpack_Speed_X"));
                Catch_And_Land(run);
                Assert.True(run.Get<bool>("Caught"));
                run.Frame(2);
                Assert.Contains("win", run.Playing_Cues());
                run.Press(VirtualGamePad.A);
                run.Until(() => run.Get<float>("Level") == 2 && !run.Fading, 60, "level 2");
                Assert.True(Math.Abs(run.Get<float>("Backpack_Speed_X")) > speed);
            });
        }

        [Fact]
        public void A_lesson_missed_ends_in_a_crash_and_A_returns_to_the_title()
        {
            Game_Run.Play(run =>
            {
                run.To_Level();
                // With no input the lesson must crash, Death_Counter reaching 0, within 4000
                // frames.
                run.Until(() => run.Get<float>("Death_Counter") == 0, 4000, "the crash");
                Assert.Equal(80, run.Get<List<shrapnel>>("Shrapnel").Count);
                // Screen Y grows downward in XNA, so a negative Y direction sends each piece up.
                Assert.All(run.Get<List<shrapnel>>("Shrapnel"), piece => Assert.True(piece.Direction.Y < 0, "shrapnel flies up out of the ground"));
                Assert.Contains("thud", run.Playing_Cues());
                Assert.False(run.Get<Cue>("Wind").IsPlaying);
                run.Frame(2);
                run.Press(VirtualGamePad.A);
                run.Until(() => run.State == "Title" && !run.Fading, 60, "the title screen");
            });
        }

        [Fact]
        public void Start_pauses_the_lesson_and_its_sounds_and_resumes_them()
        {
            Game_Run.Play(run =>
            {
                run.To_Level();
                run.Frame(10);
                run.Press(VirtualGamePad.Start);
                Assert.True(run.Get<bool>("Paused"));
                Assert.True(run.Get<Cue>("Plane").IsPaused);
                // While paused, the plane's X must not change over ten frames; after a second
                // Start it must have moved left.
                float plane_x = run.Get<Vector2>("Plane_Position").X;
                run.Frame(10);
                Assert.Equal(plane_x, run.Get<Vector2>("Plane_Position").X);
                run.Press(VirtualGamePad.Start);
                Assert.False(run.Get<bool>("Paused"));
                Assert.False(run.Get<Cue>("Plane").IsPaused);
                Assert.True(run.Get<Cue>("Plane").IsPlaying);
                Assert.True(run.Get<Vector2>("Plane_Position").X < plane_x);
                // Pausing must still work once Flyby_Counter has run down.
                run.Until(() => run.Get<float>("Flyby_Counter") <= 0, 3000, "the backpack to pass");
                run.Press(VirtualGamePad.Start);
                Assert.True(run.Get<bool>("Paused"));
            });
        }

        [Fact]
        public void Back_quits_the_lesson_silences_it_and_returns_to_the_title()
        {
            Game_Run.Play(run =>
            {
                run.To_Level();
                Assert.True(run.Get<Cue>("Plane").IsPlaying);
                run.Press(VirtualGamePad.Back);
                // The plane cue must stop at once, before the fade to the title ends.
                Assert.False(run.Get<Cue>("Plane").IsPlaying);
                run.Until(() => run.State == "Title" && !run.Fading, 60, "the title screen");
            });
        }

        [Fact]
        public void A_lost_controller_pauses_the_lesson_with_a_message_until_A_on_it_plugged_back()
        {
            Game_Run.Play(run =>
            {
                run.To_Level();
                run.Pad.Unplug();
                // One more frame is stepped after the message appears before its text is looked
                // for.
                run.Until(() => Guide.IsVisible, 10, "the message");
                run.Frame();
                Assert.Contains("CONTROLLER 1 DISCONNECTED", run.Output.ToString());
                Assert.True(run.Get<bool>("Paused"));
                Assert.True(run.Get<Cue>("Plane").IsPaused);
                // Plugging the pad back in does not close the message; A on it does, and the
                // lesson stays paused.
                run.Pad.Plug();
                run.Frame(5);
                Assert.True(Guide.IsVisible);
                run.Press(VirtualGamePad.A);
                Assert.False(Guide.IsVisible);
                Assert.False(run.Get<error>("Error").Show);
                Assert.True(run.Get<bool>("Paused"));
            });
        }

        [Fact]
        public void A_controller_lost_while_the_guide_is_open_as_the_backpack_passes_is_shown_once_the_guide_closes()
        {
            Game_Run.Play(run =>
            {
                run.To_Level();
                // Waits until no catch is counting down and Flyby_Counter has dropped below its
                // maximum.
                run.Until(() => run.Get<float>("Catch_Counter") == 0 && run.Get<float>("Flyby_Counter") < run.Get<float>("Flyby_Counter_Max"), 3000, "the backpack");
                // the player opens the guide, which doesn't pause the game while the backpack passes
                Guide.BeginShowMessageBox(PlayerIndex.One, "GUIDE", "", new List<string>() { "Ok" }, 0, MessageBoxIcon.Alert, null, null);
                // While this box is open, the lost pad sets Error.Show but no disconnect message
                // is printed.
                run.Pad.Unplug();
                run.Frame(5);
                Assert.True(run.Get<error>("Error").Show);
                Assert.DoesNotContain("CONTROLLER 1 DISCONNECTED", run.Output.ToString());
                run.Pad.Plug();
                run.Frame(5);
                // The first A closes the guide's box, and only then is the disconnect message
                // shown; a second A closes it and clears the error.
                run.Press(VirtualGamePad.A);
                Assert.Contains("CONTROLLER 1 DISCONNECTED", run.Output.ToString());
                Assert.True(Guide.IsVisible);
                run.Press(VirtualGamePad.A);
                Assert.False(Guide.IsVisible);
                Assert.False(run.Get<error>("Error").Show);
            });
        }
    }
}
