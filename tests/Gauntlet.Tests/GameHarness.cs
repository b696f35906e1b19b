/*
 * Starts the real MyGame as Program.Main does and runs it frame by frame (RunOneFrame) on the
 * test's thread, under Xvfb. Keys are held through MonoGame's own keyboard list, so input goes the
 * whole way through CController and CKeyStatus. MonoGame allows one game per process: tests/run
 * runs each test of namespace Gauntlet.Tests.Game in a process of its own.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace Gauntlet.Tests
{
    public static class GameHarness
    {
        public static void Run(Action<MyGame> body)
        {
            using (Program.game = new MyGame())
            {
                Program.game.RunOneFrame();
                body(Program.game);
            }
        }

        /// <summary>Runs n frames of one update each; undrawn ones are quicker (llvmpipe is slow).</summary>
        public static void Frames(int n, bool draw = true)
        {
            for (int i = 0; i < n; i++)
            {
                OneStep();
                if (!draw)
                {
                    Program.game.SuppressDraw();
                }
                Program.game.RunOneFrame();
            }
        }

        // MonoGame's Tick catches up on real time with several updates when a frame is slow: a
        // stopped clock with one step of time due makes each frame exactly one update.
        static void OneStep()
        {
            var f = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(Microsoft.Xna.Framework.Game).GetField("_gameTimer", f).SetValue(Program.game, new System.Diagnostics.Stopwatch());
            typeof(Microsoft.Xna.Framework.Game).GetField("_previousTicks", f).SetValue(Program.game, 0L);
            typeof(Microsoft.Xna.Framework.Game).GetField("_accumulatedElapsedTime", f).SetValue(Program.game, Program.game.TargetElapsedTime);
        }

        /// <summary>
        /// Goes into the stage of MainGame.stage_num as the title menu does, with fixed random numbers;
        /// waits out the 180-frame start picture (its last frame drawn) unless told not to.
        /// </summary>
        public static void EnterStage(bool wait = true)
        {
            MyGame.MainSeq = new MainGame();
            MyGame.MainSeq.LoadContents();
            MyGame.rand = new Random(1);
            Particle.rand = new Random(1);
            if (wait)
            {
                Frames(179, false);
                Frames(1);
            }
        }

        /// <summary>Runs frames until the condition holds; fails after max frames.</summary>
        public static void Until(Func<bool> condition, int max = 2000)
        {
            for (int i = 0; !condition(); i++)
            {
                if (i == max)
                {
                    throw new TimeoutException("condition not met in " + max + " frames");
                }
                OneStep();
                Program.game.RunOneFrame();
            }
        }

        /// <summary>Holds exactly these keys from now on (none releases all).</summary>
        public static void Hold(params Keys[] keys)
        {
            var list = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (list == null)
            {
                list = new List<Keys>();
                typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, list);
            }
            list.Clear();
            list.AddRange(keys);
        }

        /// <summary>Presses the keys for two frames, then releases them for two.</summary>
        public static void Press(params Keys[] keys)
        {
            Hold(keys);
            Frames(2);
            Hold();
            Frames(2);
        }

        /// <summary>Switches the store stand-in to paid: test code only.</summary>
        public static void SetPaid()
        {
            typeof(Microsoft.Xna.Framework.GamerServices.Guide).GetField("trialMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
    }
}
