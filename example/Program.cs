// Starts the game at level 0 and plays the commands typed on standard input, one a line.
using System;

public static class Program
{
    public static void Main()
    {
        Game.Load(0);
        Console.WriteLine(Game.Command("help"));
        string line;
        while ((line = Console.ReadLine()) != null && (line = Game.Command(line)) != null) Console.WriteLine(line);
    }
}
