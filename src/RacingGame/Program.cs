namespace RacingGame
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (RacingGame game = new RacingGame())
            {
                game.Run();
            }
        }
    }
#endif
}
