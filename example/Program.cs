/*
 * The start: does the engine's part for the scripts in src/. It registers the scenes, loads the
 * first one, runs the frames and reads commands from standard input, one a line, until it ends:
 *   wait SECONDS | click METHOD | tap NAME | tap X Y | toggle NAME | type NAME TEXT | look
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scenes.Register();
        Engine.Start("Load");
        float waitUntil = 0;
        while (!commands.IsCompleted || Time.time < waitUntil)
        {
            if (Time.time >= waitUntil && commands.TryTake(out string line))
            {
                string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0 && words[0] == "wait" && words.Length > 1)
                {
                    waitUntil = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture);
                }
                else if (words.Length > 0)
                {
                    Run(words);
                }
            }
            Engine.Frame();
        }
        PlayerPrefs.Save();
    }

    static void Run(string[] w)
    {
        Console.WriteLine("> " + string.Join(" ", w));
        bool done = false;
        switch (w[0])
        {
            case "click" when w.Length == 2:
                done = Host.Click(w[1]);
                break;
            case "tap" when w.Length == 3:
                Host.Press(new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)));
                done = true;
                break;
            case "tap" when w.Length == 2:
            case "toggle" when w.Length == 2:
                done = Host.Tap(w[1]);
                break;
            case "type" when w.Length >= 2:
                done = Host.Type(w[1], w.Length == 3 ? w[2] : string.Empty);
                break;
            case "look":
                Console.WriteLine("screen: " + Engine.SceneName);
                foreach (string l in Host.Look())
                {
                    Console.WriteLine("  " + l);
                }
                done = true;
                break;
        }
        if (!done)
        {
            Console.WriteLine("not found or not understood: " + string.Join(" ", w));
        }
    }
}
