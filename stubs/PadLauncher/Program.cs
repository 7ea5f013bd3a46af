// Stand-in launcher: starts the real game as src/Program.cs does, with two virtual Xbox pads
// (VirtualPads) so the game can be played from the keyboard on a machine without a pad.
namespace XnaAnimationCreator.Stubs
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Components.Add(new VirtualPads(game));
                game.Run();
            }
        }
    }
}
