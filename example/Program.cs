using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Rewired;
using UnityEngine;

/// <summary>
/// The host: loads a scene and runs 60 frames a second; each typed line presses that Rewired action
/// for one frame. The console is the screen.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var typed = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) { typed.Add(line.Trim()); }
            typed.CompleteAdding();
        }) { IsBackground = true }.Start();
        bool quit = false;
        Application.quitting += () => quit = true;

        Scenes.Register();
        Host.Start(args.Length > 0 ? args[0] : "Title");
        var clock = Stopwatch.StartNew();
        for (long frame = 1; !quit && !typed.IsCompleted; frame++)
        {
            while (typed.TryTake(out string action)) { ReInput.players.GetPlayer("Player").Press(action); }
            Host.Step();
            Thread.Sleep((int)Math.Max(0, frame * 1000 / 60 - clock.ElapsedMilliseconds));
        }
    }
}
