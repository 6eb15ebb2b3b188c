using System;

/// <summary>
/// Starts the game and feeds it the commands read from standard input, one a line. The optional
/// first argument names the folder that keeps the PlayerPrefs.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameHost host = new GameHost();
        host.Boot(args.Length > 0 ? args[0] : null);
        string line;
        while (!host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(host.Run(line));
        }
    }
}
