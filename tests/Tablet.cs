using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Central;
using UnityEngine;
using Xunit;

// The tests share the central's fixed ports and the engine's one hierarchy, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The player's scene booted against the central stand-in on 127.0.0.1, run frame by frame.
/// </summary>
public sealed class Tablet : IDisposable
{
    public readonly CentralUnit Central = new CentralUnit(CentralUnit.DefaultDataFile);
    public readonly GameObject Root;
    public readonly List<string> BootLabels = new List<string>();

    public string LabelBeforeCentral;

    public Tablet(string mac = "", bool? login = true, bool boot = true, bool central = true)
    {
        PlayerPrefs.SetString("BroadcastAddress", "127.0.0.1");
        PlayerPrefs.SetString("ServerMac", mac);
        PlayerPrefs.SetString("Language", "en");
        if (login.HasValue)
        {
            LockView.UserLoginEnabled = login.Value;
        }
        if (central)
        {
            Central.Start();
        }
        Root = Scene.Build();
        if (boot)
        {
            Until(() => Active("LockView") || Active("MainView"));
            Frame();
        }
    }

    /// <summary>
    /// Starts the central a second from now, noting the boot label just before: while the central
    /// is away the tablet's search for it holds the frame, so that label stays on until then.
    /// </summary>
    public Timer CentralBackInASecond()
    {
        return new Timer(_ =>
        {
            LabelBeforeCentral = Controller.BnRmanager.Label.text;
            Central.Start();
        }, null, 1000, Timeout.Infinite);
    }

    public MenuController Controller { get { return MenuController.Instance; } }

    public string Screen { get { return Scene.Screen(Root); } }

    public void Frame()
    {
        PlayerLoop.RunFrame();
        string label = Controller.BnRmanager.Label.text;
        if (BootLabels.Count == 0 || BootLabels[BootLabels.Count - 1] != label)
        {
            BootLabels.Add(label);
        }
        Thread.Sleep(5);
    }

    public void Until(Func<bool> done, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out on the screen:\n" + Screen);
            Frame();
        }
    }

    public void Tap(params string[] taps)
    {
        foreach (string tap in taps)
        {
            Scene.Tap(tap);
            Frame();
        }
    }

    public void Pin(string view, string pin)
    {
        Tap(view + " BT_KeypadNr_Click " + pin, view + " BT_Enter_Clicked");
    }

    /// <summary>Logs in with an admin PIN and opens that panel of the admin view.</summary>
    public void Admin(int panel)
    {
        Pin("LockView", "1234");
        Tap("AdminView ChangePanel " + panel);
    }

    /// <summary>Logs in as a user and opens the game Football (101) with its settings.</summary>
    public void OpenFootball()
    {
        Pin("LockView", "1111");
        Tap("100 Clicked", "101 Clicked");
        Until(() => Shows("SettingName2: Time"));
    }

    public bool Shows(string line)
    {
        return ("\n" + Screen).Contains("\n" + line + "\n");
    }

    public bool Active(string name)
    {
        return GameObject.Find(name) != null;
    }

    public bool Got(string request)
    {
        return Array.IndexOf(Central.Requests, request) >= 0;
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(Root);
        Central.Stop();
        // Lets the gateway of this scene see the reset before the next scene takes over.
        Thread.Sleep(200);
    }
}
