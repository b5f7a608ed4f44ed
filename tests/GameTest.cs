using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, a new save folder and an English device, and plays the
/// scenes that the start builds.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "six-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        Engine.Reset();
        Scenes.Register();
        Advertisement.SetReady(true);
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadSceneAsync(scene);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>The main scene, past its intro.</summary>
    protected static GameManager Play()
    {
        Load("main");
        Engine.Run(1.5f);
        return Game;
    }

    protected static GameManager Game { get { return UnityEngine.Object.FindObjectOfType<GameManager>(); } }

    protected static TotalManager Total { get { return SingletonBehaviour<TotalManager>.Instance; } }

    protected static string Do(string line) { return Player.Do(line); }

    protected static UserData Saved(Action<UserData> change = null)
    {
        var user = LocalPrefs.GetCategory<UserData>();
        if (change != null)
        {
            change(user);
            user.Save();
        }
        return user;
    }
}
