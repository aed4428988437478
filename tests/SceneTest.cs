using System;
using System.IO;
using Rewired;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the example's scenes on the stand-in host; the console is the screen.
public abstract class SceneTest
{
    private readonly StringWriter screen = new StringWriter();
    protected static GameManager manager => GameManager.Instance;

    protected void Load(string scene)
    {
        Console.SetOut(screen);
        Scenes.Register();
        Host.Start(scene);
        // Start runs on the next frame, and the NPCs it makes show their requests on the one after.
        Host.Step(2);
    }

    // What the screen printed since the last call.
    protected string Shown()
    {
        string text = screen.ToString();
        screen.GetStringBuilder().Clear();
        return text;
    }

    protected static void Press(string action)
    {
        ReInput.players.GetPlayer("Player").Press(action);
        Host.Step();
    }

    protected static void Wait(float seconds) => Host.Step((int)Math.Ceiling(seconds * 60f));

    protected static NPCController Npc(int index) => manager.npcs[index].GetComponent<NPCController>();
}
