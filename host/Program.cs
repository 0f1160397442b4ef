using System;
using System.IO;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>The start: boots the engine stand-in, loads the first scene and runs the frame loop.</summary>
    public static class Program
    {
        public const string Usage = "usage: dotnet run --project host [-- --frames N] [--data DIR] [--input FILE] [--screen N]";

        public static int Main(string[] args)
        {
            int frames = 600, screen = 0;
            Keyboard keys = null;
            string data = Path.Combine(Directory.GetCurrentDirectory(), "run-data");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--frames" when i + 1 < args.Length && int.TryParse(args[i + 1], out var n): frames = n; i++; break;
                    case "--data" when i + 1 < args.Length: data = args[++i]; break;
                    case "--input" when i + 1 < args.Length: keys = Keyboard.Read(args[++i]); break;
                    case "--screen" when i + 1 < args.Length && int.TryParse(args[i + 1], out var s): screen = s; i++; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            Boot(data);
            for (int f = 0; f < frames && !Engine.QuitRequested; f++) { keys?.Act(Time.frameCount + 1); Engine.Step(); Screen.Show(screen); }
            Console.WriteLine($"host: stopped after {Time.frameCount} frames{(Engine.QuitRequested ? " (Application.Quit)" : "")}");
            Engine.Reset(); // the end of the run, as quitting the player: the Zenject contexts dispose their IDisposables
            return 0;
        }

        /// <summary>Does what the player does before the first frame: resets the engine, sets the data folder, calls the
        /// [RuntimeInitializeOnLoadMethod] methods, loads the first scene.</summary>
        public static void Boot(string dataPath)
        {
            Engine.Reset();
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            Analytics.Start();
            Engine.SceneRequested += (name, mode) => Console.WriteLine($"scene {name}: requested ({mode})");
            Scenes.Register();
            Engine.RunInitializeOnLoadMethods(typeof(Startup).Assembly, afterSceneLoad: false);
            Scenes.MakeProjectContext();
            Engine.LoadNow(Scenes.First);
            Engine.RunInitializeOnLoadMethods(typeof(Startup).Assembly, afterSceneLoad: true);
        }
    }
}
