// The start: does the engine's part for the tablet menu. It builds the scene, runs about 30 frames
// a second, takes each typed line as a tap and prints the screen whenever it changes.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameObject scene = Scene.Build();
        ConcurrentQueue<string> taps = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string typed;
            while ((typed = Console.ReadLine()) != null)
            {
                taps.Enqueue(typed);
            }
        }) { IsBackground = true }.Start();

        string shown = null;
        while (true)
        {
            string tap;
            while (taps.TryDequeue(out tap))
            {
                Scene.Tap(tap);
            }
            PlayerLoop.RunFrame();
            string screen = Scene.Screen(scene);
            if (screen != shown)
            {
                Console.WriteLine("-- screen --");
                Console.Write(screen);
                shown = screen;
            }
            Thread.Sleep(33);
        }
    }
}
