using System;

namespace Example
{
    /// <summary>
    /// The example player: reads commands from standard input, one a line, and prints the screen
    /// after each: click NAME, swipe left|right, wait SECONDS, quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var player = new Player();
            Console.Write(player.Screen());
            string line;
            while (!player.Quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                if (!player.Do(line)) Console.WriteLine("commands: click NAME | swipe left | swipe right | wait SECONDS | quit");
                else if (!player.Quit) Console.Write(player.Screen());
            }
            if (!player.Quit) player.Do("quit");
        }
    }
}
