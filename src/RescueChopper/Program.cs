/*
 * Entry point: creates the game, runs its loop until it exits, then disposes it.
 */
namespace RescueChopper
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (RescueChopperMain game = new RescueChopperMain())
            {
                game.Run();
            }
        }
    }
}
