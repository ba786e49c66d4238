// A plain stand-in for the system's central unit, not the real one: it answers the tablet menu
// from its data file, central.txt, so the menu can be tried without the real system.
using System;
using System.Threading;

namespace Central;

static class Program
{
    static void Main()
    {
        CentralUnit unit = new CentralUnit(CentralUnit.DefaultDataFile);
        unit.Start();
        Console.WriteLine("Central stand-in listening on 127.0.0.1 (UDP 2235, TCP 2238); each line typed is sent as feedback.");
        string line;
        while ((line = Console.ReadLine()) != null)
            unit.Feedback(line);
        Thread.Sleep(Timeout.Infinite);
    }
}
