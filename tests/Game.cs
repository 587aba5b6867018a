/*
 * Open registers the program's scenes only on its first call, clears saved prefs unless keepPrefs
 * is set, sends console output to a writer that Shown returns, and starts the scene; Play then
 * passes each line to the host in order. Tests run one at a time because they share this static
 * state and the console.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the example's scenes as the program does, with the screen kept for the test to read.
static class Game
{
    static bool added;
    static StringWriter screen;

    public static string Shown { get { return screen.ToString(); } }

    public static void Open(string scene, bool keepPrefs = false)
    {
        if (!added) Program.AddScenes();
        added = true;
        if (!keepPrefs) PlayerPrefs.DeleteAll();
        screen = new StringWriter();
        Console.SetOut(screen);
        Host.Start(scene);
    }

    public static void Play(params string[] lines)
    {
        foreach (string line in lines) Host.Play(line);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static Hitt Spawn(Vector3 position)
    {
        Hitt hitt = Find<HittPool>().GetHitt();
        hitt.transform.position = position;
        hitt.gameObject.SetActive(true);
        hitt.Init();
        Play("1");
        return hitt;
    }

    public static void Kill(Hitt hitt)
    {
        // Three punches from the origin at the hitt's own position, the number the combat tests
        // show it takes to kill a hitt.
        for (int i = 0; i < 3; i++) hitt.PunchAt(Vector3.zero, hitt.transform.position);
    }
}
