using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app as the player joins it, with the backend stand-in on a loopback port and the saved files in
/// a folder of its own. Frames run on simulated time; requests go to the real server.
/// </summary>
public static class World
{
    public static readonly string Repo = FindRepo();
    public static readonly string Save = Path.Combine(Path.GetTempPath(), "lessons-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly Service.Server Server;
    public static readonly string Url;

    static World()
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        Environment.SetEnvironmentVariable("HTTP_SERVICE_URL", Url);
        ServicePointManager.Expect100Continue = false;
        ServicePointManager.UseNagleAlgorithm = false;
        Server = new Service.Server(Url, Path.Combine(Repo, "stubs", "Service", "data"));
        Server.Start();
        Application.persistentDataPath = Save;
        Debug.Output = TextWriter.Null;
        Scenes.Register();
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static string FindRepo()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Lessons.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>Wipes the saved files and loads the scene.</summary>
    public static void Start(string scene, bool keepSaved = false)
    {
        if (!keepSaved && Directory.Exists(Save)) Directory.Delete(Save, true);
        Directory.CreateDirectory(Save);
        AndroidJavaObject.LastToast = null;
        Runtime.LoadScene(scene);
        Frame();
    }

    public static void Frame(float dt = Runtime.FixedStep)
    {
        Runtime.Frame(dt);
    }

    /// <summary>Runs frames for the given game time.</summary>
    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += Runtime.FixedStep) Frame();
    }

    /// <summary>Runs frames until the condition holds; fails after ten real seconds.</summary>
    public static void Until(Func<bool> condition, string what)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            if (DateTime.Now > end) throw new TimeoutException("waited for " + what);
            Frame();
            Thread.Sleep(1);
        }
    }

    public static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, "no active object named " + name);
        return go;
    }

    public static void Click(string name)
    {
        Runtime.Click(Find(name));
        Frame();
    }

    public static void Type(string name, string text)
    {
        Runtime.Type(Find(name), text);
        Frame();
    }

    public static bool Active(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static string Toast { get { return AndroidJavaObject.LastToast; } }
}
