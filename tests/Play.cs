// Drives the game as the Player does: its scene builders, its commands, and what the scene then holds.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public static class Play
{
    static readonly StringWriter Out = new StringWriter();
    static readonly Commands Commands = new Commands(Out);

    static Play()
    {
        Harness.Init();
        Scenes.RegisterAll();
    }

    /// <summary>Runs Player commands; returns the game's lines printed meanwhile. No game error may be printed.</summary>
    public static List<string> Run(params string[] commands)
    {
        Harness.Lines.Clear();
        foreach (var command in commands)
        {
            Out.GetStringBuilder().Clear();
            Commands.Run(command);
            Assert.True(Out.ToString().Length == 0 || command.StartsWith("dump"), command + ": " + Out);
        }
        Assert.DoesNotContain(Harness.Lines, line => line.Contains("Exception"));
        return new List<string>(Harness.Lines);
    }

    /// <summary>What `dump NAME` prints: the object's active subtree, one object a line.</summary>
    public static string Dump(string name)
    {
        Out.GetStringBuilder().Clear();
        Commands.Run("dump " + name);
        return Out.ToString();
    }

    /// <summary>The active scene component of that type, or null.</summary>
    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
}
