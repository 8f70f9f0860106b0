// The start: registers the scenes, loads "Splash", then runs commands from a file or standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Scenes must be registered before any LoadScene call.
        Scenes.RegisterAll();
        Host.LoadScene("Splash");
        // A file path argument is read first; otherwise standard input.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        // Echoes each command when it is not typed live, so the output reads as a transcript.
        bool echo = args.Length > 0 || Console.IsInputRedirected;
        var commands = new Commands(Console.Out);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (echo && line.Trim().Length > 0)
                Console.WriteLine("> " + line.Trim());
            try
            {
                if (!commands.Run(line))
                    return;
            }
            catch (Exception e)
            {
                // A failing command is reported and the loop goes on with the next line.
                Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
            }
        }
        // Reached only at end of input; "quit" returns earlier after its own Host.Quit.
        Host.Quit();
    }
}
