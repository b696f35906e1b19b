/*
 * The placeholder XACT banks: every cue the game names is in the sound bank and plays, and only
 * the music cues loop past the end of their half-second tone.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Gauntlet.Tests.Game
{
    public class SoundTests
    {
        static readonly string[] Music = { "title", "boss", "ending", "rusted_bash", "blood", "motome", "kurikaesu", "dance", "rock" };
        static readonly string[] Effects = { "start_pushed", "punch", "jump", "naguru", "nagurare", "nage", "special", "tarubroken" };

        [Fact]
        public void EveryCuePlaysAndMusicLoops()
        {
            GameHarness.Run(game =>
            {
                Cue[] cues = Music.Concat(Effects).Select(name => MyGame.soundBank.GetCue(name)).ToArray();
                foreach (Cue cue in cues)
                {
                    cue.Play();
                    Assert.True(cue.IsPlaying, cue.Name);
                }
                Thread.Sleep(800);
                MyGame.audioEngine.Update();
                foreach (Cue cue in cues)
                {
                    Assert.True(cue.IsPlaying == Music.Contains(cue.Name), cue.Name);
                    cue.Stop(AudioStopOptions.Immediate);
                }
            });
        }
    }
}
