// Shared set-up: one data folder per run, no network, the printed lines, frames and starting user data.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    public static readonly List<string> Lines = new List<string>();

    static Harness()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("game-tests").FullName);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:9");
        Host.Printed += line => Lines.Add(line);
    }

    public static void Init() { }

    /// <summary>Runs the action, then the frames, and returns the lines printed meanwhile ("[  time] text").</summary>
    public static List<string> Frames(int count, Action before = null)
    {
        Lines.Clear();
        before?.Invoke();
        Host.RunFrames(count);
        return new List<string>(Lines);
    }

    /// <summary>The manager's user, reset to a new player's data.</summary>
    public static User FreshUser()
    {
        User user = Singleton<UserDataManager>.Instance.User, fresh = new User();
        foreach (var f in typeof(User).GetFields()) f.SetValue(user, f.GetValue(fresh));
        return user;
    }
}

/// <summary>A UserDataDelegate that records the events it gets.</summary>
public class Recorder : UserDataDelegate
{
    public readonly List<(UserDataEvent, object)> Events = new List<(UserDataEvent, object)>();
    public void OnUserDataChanged(UserDataEvent uEvent, object value) => Events.Add((uEvent, value));
}
