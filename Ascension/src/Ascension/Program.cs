using Ascension.GameManager;
namespace Ascension
{
    #if WINDOWS || XBOX
    static class EntryPoint
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (AscensionGame game = new AscensionGame())
            {
                game.Run();
            }
        }
    }
    #endif
}
