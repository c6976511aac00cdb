// Part of the stand-ins (not of a library): runs the native plugins' and the Facebook SDK's answers on the next
// frame of the engine stand-in, as their native sides would answer later.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NextFrameDispatcher : MonoBehaviour
{
    static NextFrameDispatcher runner;
    static readonly List<Action> queue = new List<Action>();

    static NextFrameDispatcher()
    {
        Engine.Resetting += () =>
        {
            queue.Clear();
            runner = null;
        };
    }

    internal static void NextFrame(Action action)
    {
        queue.Add(action);
        if (runner != null) return;
        var go = new GameObject("[NextFrame]");
        DontDestroyOnLoad(go);
        runner = go.AddComponent<NextFrameDispatcher>();
    }

    void Update()
    {
        Action[] due = queue.ToArray();
        queue.Clear();
        foreach (Action action in due) action();
    }
}
