using System;

namespace Example
{
    /// <summary>dotnet run --project example [-- sdk]: plays the game from typed commands, or makes the SDK calls once.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "sdk")
            {
                Sdk.Run();
                return;
            }
            Game.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Commands.Run(line);
            }
            Game.Stop();
        }
    }
}
