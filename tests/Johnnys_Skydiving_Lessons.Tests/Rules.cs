/*
 * Checks MyMath's angle wrapping and random integers directly, and, through a running game, that
 * the click cue ends while the title music keeps looping.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Johnnys_Skydiving_Lessons.Tests
{
    public class Rules
    {
        [Fact]
        public void Angles_wrap_into_0_to_360_and_random_integers_reach_both_ends()
        {
            // 365 becomes 5 and 360 becomes 0, so 360 itself is never returned.
            Assert.Equal(350, MyMath.WrapAngle360(-10));
            Assert.Equal(5, MyMath.WrapAngle360(365));
            Assert.Equal(0, MyMath.WrapAngle360(360));
            HashSet<int> seen = new HashSet<int>();
            // A thousand draws from GetRandomInteger(0, 2) must hit 0, 1 and 2, so both bounds are
            // included.
            for (int i = 0; i < 1000; i++)
                seen.Add(MyMath.GetRandomInteger(0, 2));
            Assert.Equal(new[] { 0, 1, 2 }, seen.OrderBy(n => n));
        }

        [Fact]
        public void Continuous_cues_loop_until_stopped_and_the_others_play_once()
        {
            Game_Run.Play(run =>
            {
                run.To_Menu();
                Assert.Contains("click", run.Playing_Cues());
                // The click from the Start press must have ended after one second of real time.
                Thread.Sleep(1000);
                run.Frame();
                Assert.DoesNotContain("click", run.Playing_Cues());
                Assert.True(run.Get<Cue>("Title_Music").IsPlaying);
            });
        }
    }
}
