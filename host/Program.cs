// Starts the game as the Unity player would, then reads commands from standard input (see help).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var host = new Host(Console.Out);
        host.Boot();
        Console.WriteLine("Game started. Type help for the commands.");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!host.Execute(line)) break;
        }
        return 0;
    }
}
