using System;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// The engine's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scenes
{
    public static StringWriter log;

    /// <summary>Loads a scene through the example's code on fresh saved progress unless the test
    /// saved some first, with the log captured.</summary>
    public static GameScene Load(string name = "Main", bool fresh = true)
    {
        if (fresh)
            PlayerPrefs.DeleteAll();
        // IAPManager keeps its store connection in two private statics, so a later IAPManager
        // skips initialization: the one place where tests reach into private state.
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(IAPManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        PlayGamesPlatform.Instance.Achievements.Clear();
        PlayGamesPlatform.Instance.Steps.Clear();
        PlayGamesPlatform.Instance.Scores.Clear();
        Console.SetOut(log = new StringWriter());
        return GameScene.Load(name);
    }

    public static string Log => log.ToString();
}
