/*
 * The screen flow: logo, loading and title menu, how to play, credits, and the end of a stage in
 * trial and paid mode, driven through the keyboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Gauntlet.Tests.GameHarness;

namespace Gauntlet.Tests.Game
{
    /// <summary>
    /// Each test drives the game through Run, Press, Hold and Frames, then reads the shared static
    /// state on MyGame, MainGame and TitleGame to check which screen and music are active.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// The as-cast gives null whenever the active sequence is not a TitleGame, which is why
        /// ToMenu reads the state through ?.
        /// </summary>
        static TitleGame Title => MyGame.MainSeq as TitleGame;

        static void ToMenu()
        {
            // Steps one frame at a time until the title reaches PUSH_START, giving up after 400
            // frames; the assert below then fails instead of hanging.
            for (int i = 0; i < 400 && Title?.state != TITLE_STATE.PUSH_START; i++) Frames(1, false);
            Assert.Equal(TITLE_STATE.PUSH_START, Title.state);
        }

        static int CursorAfter(Keys key)
        {
            Press(key);
            // cur_pos is a private static field, so it is read by reflection with a null target
            // after each key press.
            return (int)typeof(TitleGame).GetField("cur_pos", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        static void ClearStage()
        {
            // StageClear starts the stage-end wait. After 179 more frames the stage is still
            // running, and the frame after that moves on, as the defeat test in StageTests also
            // shows.
            MainGame.StageClear();
            Frames(179, false);
            Frames(1);
        }

        [Fact]
        public void StartShowsLogoThenLoadingThenTitleWithMusic()
        {
            Run(game =>
            {
                // The game opens on the company logo. It is still showing after 203 frames and
                // gives way on the 204th.
                Assert.Equal(TITLE_STATE.COMPANY_LOGO, Title.state);
                Frames(203);
                Assert.Equal(TITLE_STATE.COMPANY_LOGO, Title.state);
                Frames(1);
                var ldids = new List<int>();
                FieldInfo ldid = typeof(TitleGame).GetField("ldid", BindingFlags.NonPublic | BindingFlags.Instance);
                // Records each distinct ldid value seen while loading. It also checks that no
                // music plays until loading is over.
                while (Title.state == TITLE_STATE.LOADING)
                {
                    int n = (int)ldid.GetValue(Title);
                    if (!ldids.Contains(n)) ldids.Add(n);
                    Assert.Null(MyGame.BGMCue);
                    Frames(1);
                }
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, ldids); // 9 shows "Loading...100.0%"
                Assert.Equal(TITLE_STATE.PUSH_START, Title.state);
                Assert.Equal("title", MyGame.BGMCue.Name);
                Assert.True(MyGame.BGMCue.IsPlaying);
            });
        }

        [Fact]
        public void MenuCursorStopsAtEndsAndStartPicksGame()
        {
            Run(game =>
            {
                ToMenu();
                // The menu has three entries, 0 to 2, and the cursor stops at each end instead of
                // wrapping: 0→1→2→2 going down, then 2→1→0→0 going up.
                Assert.Equal(new[] { 1, 2, 2, 1, 0, 0 }, new[] { CursorAfter(Keys.Down), CursorAfter(Keys.Down), CursorAfter(Keys.Down),
                    CursorAfter(Keys.Up), CursorAfter(Keys.Up), CursorAfter(Keys.Up) });
                // With the cursor back on entry 0, Enter starts stage 1 in its opening wait.
                Press(Keys.Enter);
                Assert.IsType<MainGame>(MyGame.MainSeq);
                Assert.Equal(1, MainGame.stage_num);
                Assert.Equal(MainGame.MAINGAME_STATE.START_WAIT, MainGame.state);
            });
        }

        [Fact]
        public void HowToPlayAndBackToMenu()
        {
            Run(game =>
            {
                ToMenu();
                var music = MyGame.BGMCue;
                // Down moves to entry 1; A selects it as Enter does.
                Press(Keys.Down);
                Press(Keys.A);
                Assert.IsType<Howtoplay>(MyGame.MainSeq);
                Press(Keys.B);
                Assert.Equal(TITLE_STATE.PUSH_START, Title.state);
                // The same cue object still playing shows the title music was neither stopped nor
                // restarted by the visit.
                Assert.Same(music, MyGame.BGMCue);
                Assert.True(music.IsPlaying);
            });
        }

        [Fact]
        public void CreditsBackToMenuOrAfterLastStageToLogo()
        {
            Run(game =>
            {
                ToMenu();
                var music = MyGame.BGMCue;
                // Two presses of Down reach entry 2, the credits.
                Press(Keys.Down);
                Press(Keys.Down);
                Press(Keys.Enter);
                Assert.IsType<Credit>(MyGame.MainSeq);
                Press(Keys.Enter);
                Assert.Equal(TITLE_STATE.PUSH_START, Title.state);
                Assert.Same(music, MyGame.BGMCue);
                Assert.True(music.IsPlaying);

                MainGame.stage_num = 7; // as the last stage's clear leaves it
                // The cursor is still on entry 2 after returning, so Enter opens the credits
                // again. This time stage_num is 7.
                Press(Keys.Enter);
                Assert.IsType<Credit>(MyGame.MainSeq);
                Press(Keys.B);
                // Leaving the credits with stage_num at 7 goes back to the logo instead of the
                // menu, stops the music and resets the stage to 1.
                Assert.Equal(TITLE_STATE.COMPANY_LOGO, Title.state);
                Assert.Null(MyGame.BGMCue);
                Assert.Equal(1, MainGame.stage_num);
            });
        }

        [Fact]
        public void TrialEndsOnPurchaseScreen()
        {
            Run(game =>
            {
                ToMenu();
                Press(Keys.Enter);
                // 180 frames pass stage 1's opening wait, after which the stage music is playing.
                Frames(180, false);
                Assert.NotNull(MyGame.BGMCue);
                ClearStage();
                // Clearing stage 1 in trial mode ends on Konyu with no music.
                Assert.IsType<Konyu>(MyGame.MainSeq);
                Assert.Null(MyGame.BGMCue);
                var output = new StringWriter();
                // Captures console output so the text written by the X action can be checked.
                Console.SetOut(output);
                Press(Keys.X);
                Assert.Contains("Store (stand-in)", output.ToString());
                Assert.IsType<Konyu>(MyGame.MainSeq);
                // X writes the store line but neither leaves Konyu nor ends trial mode.
                Assert.True(Guide.IsTrialMode);
                Press(Keys.B);
                Assert.Equal(TITLE_STATE.COMPANY_LOGO, Title.state);
                Assert.Equal(1, MainGame.stage_num);
            });
        }

        [Fact]
        public void PaidPlaysStagesTwoToSixThenCreditsWithEnding()
        {
            Run(game =>
            {
                ToMenu();
                Press(Keys.Enter);
                // Switching to paid mode after stage 1 has begun lets its clear lead on to stage
                // 2.
                SetPaid();
                // Each clear in paid mode advances stage_num by one and stays in MainGame, for
                // stages 2 to 6.
                for (int stage = 2; stage <= 6; stage++)
                {
                    ClearStage();
                    Assert.IsType<MainGame>(MyGame.MainSeq);
                    Assert.Equal(stage, MainGame.stage_num);
                }
                // Clearing stage 6 opens the credits with the ending music playing.
                ClearStage();
                Assert.IsType<Credit>(MyGame.MainSeq);
                Assert.Equal("ending", MyGame.BGMCue.Name);
                Assert.True(MyGame.BGMCue.IsPlaying);
            });
        }
    }
}
