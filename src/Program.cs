/*
 * Entry point: creates the single game instance, keeps it in a static field, runs its loop, and
 * disposes it when the loop returns.
 */
namespace Gauntlet
{
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        public static MyGame game;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            using (game = new MyGame ())
            {
                game.Run();
            }
        }


        
        
    }
}
