/*
 * Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks: the store and its
 * trial flag. It always answers unpaid (IsTrialMode stays true) and its store sells nothing, so the
 * purchase screen and the end of the trial stay in force.
 */
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        static bool trialMode = true;

        public static bool IsTrialMode
        {
            get { return trialMode; }
        }

        /// <summary>
        /// Opens the store stand-in, which has nothing for sale: the trial stays on.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Store (stand-in): nothing for sale to player " + player + "; the trial stays on.");
        }
    }
}
