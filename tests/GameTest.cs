using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine stand-in's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a new device: nothing saved, a rewarded video available and watched, a store that refuses.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        VoodooSauce.videoAvailable = true;
        VoodooSauce.videoWatchedToEnd = true;
        AppStore.pays = false;
        AppStore.owned.Clear();
    }

    /// <summary>
    /// Load the scene and run its first frame.
    /// </summary>
    protected static Scene Start()
    {
        Scene scene = Scene.Load();
        Player.Frame();
        return scene;
    }

    /// <summary>
    /// Save the time the player left the given minutes ago.
    /// </summary>
    protected static void LeftMinutesAgo(int minutes)
    {
        PlayerPrefs.SetString("Time", DateTime.UtcNow.AddMinutes(-minutes).ToBinary().ToString());
    }

    protected static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
