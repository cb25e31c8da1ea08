/*
 * Runs the game as the start does: the example's scenes on the engine stand-in, with a fresh game
 * server stand-in on a free loopback port that WWW is pointed at, and empty saved settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}

public static class Play
{
    public static GameServer Server;
    public static string AppsFile;

    public static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // Starts from the first scene and runs until Title is up and, unless told not to, faded in.
    public static void Start(bool withServer = true, bool faded = true)
    {
        Serve(withServer);
        PlayerPrefs.DeleteAll();
        CommonItem.tweetURL = string.Empty;
        CommonItem.rankSeniKbn = 0;
        Scenes.Register();
        Engine.Start("Load");
        Assert.True(Until(() => Engine.SceneName == "Title", 5));
        Engine.Frame();
        Assert.True(!faded || Until(() => !FDManager.nowFadeFlg, 2));
    }

    // What the game printed since the last Serve.
    public static StringWriter Output;

    // A fresh server stand-in that WWW is pointed at, or none.
    public static void Serve(bool withServer = true)
    {
        Output = new StringWriter();
        Console.SetOut(Output);
        Server?.Stop();
        Server = null;
        Environment.SetEnvironmentVariable("WWW_SERVER", null);
        if (withServer)
        {
            AppsFile = Path.GetTempFileName();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "apps.txt"), AppsFile, true);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "banner.png"), Path.Combine(Path.GetDirectoryName(AppsFile), "banner.png"), true);
            int port = FreePort();
            Server = new GameServer(port, AppsFile);
            Server.Start();
            Environment.SetEnvironmentVariable("WWW_SERVER", "http://127.0.0.1:" + port);
        }
    }

    static HttpListener replier;

    // Points WWW at a server that answers every request with this text.
    public static void Reply(string text)
    {
        replier?.Close();
        int port = FreePort();
        HttpListener l = replier = new HttpListener();
        l.Prefixes.Add("http://127.0.0.1:" + port + "/");
        l.Start();
        Task.Run(() =>
        {
            while (l.IsListening)
            {
                HttpListenerContext c = l.GetContext();
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
                c.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable("WWW_SERVER", "http://127.0.0.1:" + port);
    }

    // Runs frames until the condition holds or the seconds pass; says whether it held.
    public static bool Until(Func<bool> condition, float seconds)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            if (Time.time > end)
            {
                return false;
            }
            Engine.Frame();
        }
        return true;
    }

    // Runs until that scene is loaded anew and its fade-in, which its Start begins, has ended.
    public static void Scene(string name)
    {
        Camera old = Camera.main;
        Assert.True(Until(() => Engine.SceneName == name && Camera.main != old, 5), "no scene " + name);
        Engine.Frame();
        Assert.True(Until(() => !FDManager.nowFadeFlg, 2));
    }

    public static GameObject Find(string name) => Engine.Objects.First(o => o.name == name && o.activeInHierarchy);

    public static bool Shown(string name) => Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);

    public static string Text(string name) => Find(name).GetComponent<Text>().text;

    public static T Field<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    public static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    public static void Click(string method) => Assert.True(Host.Click(method), "no button for " + method);
}
