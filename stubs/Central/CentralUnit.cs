// A plain stand-in for the system's central unit, not the real one: it answers the tablet menu's
// requests (see src/CentralGateway.cs) from a small data file and keeps a log of them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using State = MessageLayout.MessageState;

namespace Central;

public class CentralUnit
{
    class Entry { public byte Icon; public short Id; public List<Entry> Children = new List<Entry>(); }

    public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "central.txt");

    // State, guarded by _lock.
    public byte Beamer;
    public bool Calibrated;
    public float[] Corners = { 0.1f, 0.1f, 0.9f, 0.1f, 0.1f, 0.9f, 0.9f, 0.9f };
    public List<short> Pins = new List<short>();
    public byte DSoftStatus = 1;
    public short Offset = 0;
    public short Distance = 200;
    public byte HalfSize = 0;
    public string Language;

    readonly object _lock = new object();
    readonly List<Entry> _root = new List<Entry>();
    readonly Dictionary<short, string> _settings = new Dictionary<short, string>();
    readonly List<string> _requests = new List<string>();
    readonly List<Socket> _clients = new List<Socket>();
    readonly List<Timer> _timers = new List<Timer>();
    UdpClient _udp;
    TcpListener _listener;
    volatile bool _stopped;

    public CentralUnit(string dataFile)
    {
        List<List<Entry>> levels = new List<List<Entry>> { _root };
        foreach (string raw in File.ReadAllLines(dataFile))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts[0] == "pins")
            {
                for (int i = 1; i < parts.Length; i++) Pins.Add(short.Parse(parts[i]));
                continue;
            }
            int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
            Entry e = new Entry { Icon = byte.Parse(parts[1]), Id = short.Parse(parts[2]) };
            levels[depth].Add(e);
            levels.RemoveRange(depth + 1, levels.Count - depth - 1);
            levels.Add(e.Children);
            int hash = line.IndexOf(" #");
            if (parts[0] == "game") _settings[e.Id] = hash < 0 ? "" : line.Substring(hash + 1);
        }
    }

    public string[] Requests { get { lock (_lock) return _requests.ToArray(); } }

    public string Settings(short gameId)
    {
        lock (_lock) return _settings.GetValueOrDefault(gameId, "");
    }

    public void Start()
    {
        _stopped = false;
        UdpClient udp = _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 2235));
        TcpListener listener = _listener = new TcpListener(IPAddress.Loopback, 2238);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        Run(() => UdpLoop(udp));
        Run(() => AcceptLoop(listener));
    }

    public void Stop()
    {
        Socket[] clients;
        lock (_lock)
        {
            _stopped = true;
            foreach (Timer t in _timers) t.Dispose();
            _timers.Clear();
            clients = _clients.ToArray();
            _clients.Clear();
        }
        _udp?.Close();
        _listener?.Stop();
        foreach (Socket s in clients)
        {
            try { s.LingerState = new LingerOption(true, 0); s.Close(); }
            catch (Exception) { }
        }
    }

    public void Send(byte[] message)
    {
        Socket[] clients;
        lock (_lock) clients = _clients.ToArray();
        foreach (Socket s in clients) Write(s, message);
    }

    public void Feedback(string line)
    {
        byte[] text = Encoding.ASCII.GetBytes(line);
        if (text.Length > 255) text = text[..255];
        Send(Msg(State.newMenuFeedback, Join(new[] { (byte)text.Length }, text)));
    }

    static void Run(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();

    static void Write(Socket s, byte[] m)
    {
        lock (s)
        {
            try { s.Send(m); }
            catch (Exception) { }
        }
    }

    void UdpLoop(UdpClient udp)
    {
        while (true)
        {
            try
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] d = udp.Receive(ref from);
                if (d.Length > 0 && d[0] == 24) udp.Send(new byte[] { 24 }, 1, from);
            }
            catch (SocketException) { if (_stopped) return; }
            // Closed by Stop: disposed, or with its socket already dropped (a null reference).
            catch (Exception) { return; }
        }
    }

    void AcceptLoop(TcpListener listener)
    {
        while (true)
        {
            Socket s;
            try { s = listener.AcceptSocket(); }
            catch (Exception) { return; }
            s.NoDelay = true;
            string who = s.RemoteEndPoint.ToString();
            lock (_lock)
            {
                if (_stopped) { s.Close(); return; }
                _clients.Add(s);
            }
            Console.WriteLine("tablet connected " + who);
            Run(() => ReadLoop(s, who));
        }
    }

    void ReadLoop(Socket s, string who)
    {
        byte[] buf = new byte[65536];
        try
        {
            int n;
            while ((n = s.Receive(buf)) > 0) Handle(s, buf, n);
        }
        catch (Exception) { }
        lock (_lock) _clients.Remove(s);
        s.Close();
        Console.WriteLine("tablet disconnected " + who);
    }

    static readonly byte[] OneByte = { 1, 2, 6, 7, 8, 11, 12, 16, 19, 20, 21, 22, 23, 25, 27, 31, 36 };
    static readonly byte[] TwoBytes = { 13, 14, 15, 18, 24, 30, 32, 34 };
    static readonly byte[] ThreeBytes = { 3, 9, 10, 17, 26, 28, 35 };

    static int TextEnd(byte[] b, int i, int n)
    {
        while (i < n && b[i] >= 32) i++;
        return i;
    }

    // Parses one read as a sequence of requests and answers each one.
    void Handle(Socket s, byte[] b, int n)
    {
        for (int i = 0; i < n;)
        {
            byte code = b[i];
            int length = Array.IndexOf(OneByte, code) >= 0 ? 1 : Array.IndexOf(TwoBytes, code) >= 0 ? 2
                : Array.IndexOf(ThreeBytes, code) >= 0 ? 3 : code == 4 ? 33
                : code == 29 ? TextEnd(b, i + 1, n) - i : code == 33 && i + 3 <= n ? TextEnd(b, i + 3, n) - i : 0;
            if (length == 0)
            {
                lock (_lock) Log(code + " unknown");
                return;
            }
            if (i + length > n) return;
            List<byte[]> replies = new List<byte[]>();
            lock (_lock) Execute(s, code, b, i + 1, length - 1, replies);
            foreach (byte[] r in replies) Write(s, r);
            i += length;
        }
    }

    void Log(string line)
    {
        _requests.Add(line);
        Console.WriteLine(line);
    }

    static byte[] Join(byte[] a, byte[] b)
    {
        byte[] m = new byte[a.Length + b.Length];
        a.CopyTo(m, 0);
        b.CopyTo(m, a.Length);
        return m;
    }

    static byte[] Msg(State state, params byte[] data) => Join(new[] { (byte)state }, data);

    // Called under _lock; p is where the arguments start, count how many bytes they take.
    void Execute(Socket s, byte code, byte[] b, int p, int count, List<byte[]> r)
    {
        bool flag = count > 0 && b[p] != 0;
        short value = count >= 2 ? BitConverter.ToInt16(b, p) : (short)0;
        byte[] stopLoading = Msg(State.newMenuStopLoading);
        switch (code)
        {
            case 1: Log("1 reset depth"); r.Add(Msg(State.dataCallibrate)); break;
            case 2:
                Log("2 corners");
                byte[] d = new byte[32];
                for (int k = 0; k < 8; k++) BitConverter.GetBytes(Corners[k]).CopyTo(d, 4 * k);
                r.Add(Msg(State.newMenuPlayArea, d));
                break;
            case 3: Log("3 settings " + b[p] + " " + b[p + 1]); break;
            case 4:
                for (int k = 0; k < 8; k++) Corners[k] = BitConverter.ToSingle(b, p + 4 * k);
                Log("4 calibrate " + string.Join(" ", Array.ConvertAll(Corners, f => f.ToString(CultureInfo.InvariantCulture))));
                Calibrated = true;
                r.Add(Msg(State.newMenuPlayStatus, 1));
                break;
            case 6: Log("6 issue"); break;
            case 7: Log("7 get pins"); r.Add(PinsReply()); break;
            case 8:
                Log("8 clear pins");
                if (Pins.Count > 2) Pins.RemoveRange(2, Pins.Count - 2);
                r.Add(PinsReply());
                break;
            case 9: Log("9 remove pin " + value); Pins.Remove(value); r.Add(PinsReply()); break;
            case 10: Log("10 add pin " + value); Pins.Add(value); r.Add(PinsReply()); break;
            case 11: Log("11 stop game"); break;
            case 12: Log("12 system status"); r.Add(Msg(State.menuSystemStatus, 1)); break;
            case 13: Log("13 keystone " + (flag ? "up" : "down")); r.Add(stopLoading); break;
            case 14: Log("14 focus " + (flag ? "up" : "down")); r.Add(stopLoading); break;
            case 15: Log("15 zoom " + (flag ? "in" : "out")); r.Add(stopLoading); break;
            case 16:
                Log("16 menu structure");
                List<byte> m = new List<byte>();
                AddEntries(m, _root);
                r.Add(Msg(State.newMenuStructure, Join(BitConverter.GetBytes((short)m.Count), m.ToArray())));
                break;
            case 17: Log("17 boot game " + value); break;
            case 18: Log("18 volume " + (flag ? "up" : "down")); r.Add(stopLoading); break;
            case 19: Log("19 play area status"); r.Add(Msg(State.newMenuPlayStatus, (byte)(Calibrated ? 1 : 0))); break;
            case 20: Log("20 reboot"); break;
            case 21: Log("21 shutdown"); break;
            case 22: Log("22 mac address"); r.Add(Msg(State.newMenuMacAddress, Encoding.ASCII.GetBytes(MacAddress()))); break;
            case 23: Log("23 beamer query"); r.Add(Msg(State.newMenuBeamerPower, Beamer)); break;
            case 24:
                Log("24 beamer power " + (flag ? "on" : "off"));
                if (flag && Beamer == 0) BeamerLater(s, 3, 1);
                else if (!flag && Beamer == 1) BeamerLater(s, 2, 0);
                r.Add(Msg(State.newMenuBeamerPower, Beamer));
                r.Add(stopLoading);
                break;
            case 25: Log("25 get detection distance"); r.Add(Msg(State.newMenuDetectionSize, (byte)Distance)); break;
            case 26: Log("26 set detection distance " + value); Distance = value; break;
            case 27: Log("27 get detection offset"); r.Add(Msg(State.newMenuDetectionOffset, BitConverter.GetBytes(Offset))); break;
            case 28:
                Log("28 set detection offset " + value);
                Offset = value;
                r.Add(Msg(State.newMenuDetectionOffset, BitConverter.GetBytes(Offset)));
                break;
            case 29: Language = Encoding.ASCII.GetString(b, p, count); Log("29 language " + Language); break;
            case 30: Log("30 half size " + b[p]); HalfSize = b[p]; break;
            case 31: Log("31 get detection software state"); r.Add(Msg(State.newMenuDSoftStatus, DSoftStatus)); break;
            case 32: Log("32 set detection software state " + b[p]); DSoftStatus = b[p]; break;
            case 33:
                string text = Encoding.ASCII.GetString(b, p + 2, count - 2);
                Log("33 game settings " + value + " " + text);
                if (_settings.TryGetValue(value, out string all)) _settings[value] = SetSetting(all, text);
                break;
            case 34: Log("34 beamer input " + (flag ? "hdmi1" : "hdmi2")); r.Add(stopLoading); break;
            case 35:
                Log("35 get game settings " + value);
                r.Add(Msg(State.newMenuSettingsData, Encoding.ASCII.GetBytes(Settings(value))));
                break;
            case 36: Log("36 calibration aid"); break;
        }
    }

    byte[] PinsReply()
    {
        List<byte> m = new List<byte> { (byte)State.newMenuPins, (byte)Pins.Count };
        foreach (short pin in Pins) m.AddRange(BitConverter.GetBytes(pin));
        return m.ToArray();
    }

    // Count byte, then for each entry: icon, id, and its own entries, depth first.
    static void AddEntries(List<byte> m, List<Entry> entries)
    {
        m.Add((byte)entries.Count);
        foreach (Entry e in entries)
        {
            m.Add(e.Icon);
            m.AddRange(BitConverter.GetBytes(e.Id));
            AddEntries(m, e.Children);
        }
    }

    // Sets the beamer to the in-between state now and to the final one 2 s later (under _lock).
    void BeamerLater(Socket s, byte now, byte later)
    {
        Beamer = now;
        Timer t = null;
        t = new Timer(_ =>
        {
            lock (_lock)
            {
                if (_stopped) return;
                Beamer = later;
                _timers.Remove(t);
                t.Dispose();
            }
            Write(s, Msg(State.newMenuBeamerPower, later));
        });
        _timers.Add(t);
        t.Change(2000, Timeout.Infinite);
    }

    // The text is "#name$value": sets that setting's current value and keeps the rest.
    static string SetSetting(string all, string text)
    {
        string[] nv = text.TrimStart('#').Split('$');
        string[] parts = all.Split('#');
        for (int k = 1; k < parts.Length; k++)
        {
            string[] f = parts[k].Split('$');
            if (nv.Length < 2 || f.Length < 2 || f[0] != nv[0]) continue;
            f[1] = nv[1];
            parts[k] = string.Join("$", f);
        }
        return string.Join("#", parts);
    }

    static string MacAddress()
    {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            byte[] a = ni.GetPhysicalAddress().GetAddressBytes();
            if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && a.Length == 6 && Array.Exists(a, x => x != 0))
                return Convert.ToHexString(a);
        }
        return "000000000000";
    }
}
