// Starts the game as Unity would and reads commands, one a line, from a file or standard input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Host.Start();
        string line;
        while ((line = input.ReadLine()) != null && Host.Execute(line, Console.WriteLine))
        {
        }
        return 0;
    }
}
