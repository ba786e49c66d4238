/*
 * Keeps the menu's TCP link to a central server. It finds the server with a UDP broadcast,
 * connects asynchronously with up to five attempts, and sends each command as one type byte
 * followed by fixed-layout arguments. Only one send is in flight at a time: SendMessage queues the
 * others and DoneSending starts the next one. Each read goes to ProcessMessage, which takes one
 * message at a time and stores a cut-off tail in _Incomplete for the next read. Socket callbacks
 * reach the UI only through MenuController.RunMethodOnMainThread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Holds the buffer for one asynchronous read, and a new container is made for each BeginReceive. A
/// single read takes at most BufferSize bytes, so a longer message arrives over several reads.
/// </summary>
public class AsyncSocketStateContainer
{
    public const int BufferSize = 65536;
    public byte[] Buffer = new byte[BufferSize];
}
class CentralGateway
{
    private TcpClient _Central;

    /// <summary>
    /// Holds outgoing messages that wait for the connection or for the current send to finish. Its
    /// lock also guards IsSending.
    /// </summary>
    private Queue<byte[]> _Queue = new Queue<byte[]>();
    /// <summary>
    /// Holds the start of a received message that ended before its declared length. RecieveMessage
    /// puts it in front of the bytes from the next read.
    /// </summary>
    private List<byte> _Incomplete = new List<byte>();
    private byte _MaxConnectionAttempts = 5;
    /// <summary>
    /// Counts connection and discovery attempts since the last success. ConnectedToCentral resets
    /// it to zero.
    /// </summary>
    private byte _ConnectionAttempts;
    private bool _HaveConnected;
    /// <summary>
    /// True while a BeginSend is outstanding. It is set and cleared under the _Queue lock, so at
    /// most one send is in flight.
    /// </summary>
    private volatile bool IsSending;
    /// <summary>
    /// Set by ResetDepth. ProcessMessage acts on a dataCallibrate reply only while this is set, and
    /// then clears it.
    /// </summary>
    private bool RequestedCallibration;

    /// <summary>
    /// Static, so the most recently found address is shared by every instance.
    /// </summary>
    public static string serverIp;

    public CentralGateway()
    {
    }

    /// <summary>
    /// Each call counts as one attempt. A failed discovery and a BeginConnect that throws both
    /// retry by calling this method again, and each discovery can block for up to a second. If a
    /// connect still fails on the fifth attempt, the central is reported missing and the client is
    /// torn down. A fifth failed discovery simply returns.
    /// </summary>
    public void StartConnecting()
    {
        if (_Central == null)
        {
            _Central = new TcpClient();
        }
        _ConnectionAttempts++;

        serverIp = FindServerOnNetwork();

        if (serverIp != null)
        {
            try
            {
                // Success or failure of the connect arrives later in ConnectedToCentral, on a
                // socket thread.
                _Central.BeginConnect(serverIp, 2238, new AsyncCallback(ConnectedToCentral), _Central);
            }
            catch(SocketException)
            {
                if (_ConnectionAttempts < _MaxConnectionAttempts)
                {
                    StartConnecting();
                }
                else
                {
                    MenuController.Instance.RecieveFeedback("Central not found");
                    LostConnection();
                }      
            }
        }
        else if (_ConnectionAttempts < _MaxConnectionAttempts)
        {
            Debug.Log("no central found.");
            StartConnecting();
        }
    }

    /// <summary>
    /// Will try to find the central on the network. Will return null if no server was found.
    /// </summary>
    private string FindServerOnNetwork()
    {
        // Broadcasts a one-byte probe and waits for a single reply. The sender becomes the server
        // address only if the first byte of the reply matches the probe.
        string serverIP = null;
        UdpClient client = new UdpClient();
        // Receive gives up after 1000 ms by throwing a SocketException, and the catch below turns
        // that into a null result.
        client.Client.ReceiveTimeout = 1000;
        Byte[] sendBytes = new Byte[] { 24 };

        IPEndPoint incomingMessageIPEndPoint = new IPEndPoint(IPAddress.Any, 0);

        client.EnableBroadcast = true;

        try
        {
            client.Send(sendBytes, 1, new IPEndPoint(SystemBooter.BroadcastAddress(), 2235));

            Byte[] responseBytes = client.Receive(ref incomingMessageIPEndPoint);

            // The first reply received decides the outcome. If another sender answers first with a
            // different byte, this attempt returns null.
            if(responseBytes[0] == 24)
            {
                serverIP = incomingMessageIPEndPoint.Address.ToString();
            }
            client.Close();
        }
        catch(SocketException)
        {
            //No server was found
        }

        client.Close();

        return serverIP;
    }

    /// <summary>
    /// Runs on a socket thread when BeginConnect completes, and EndConnect throws if the connect
    /// failed. On success it clears any old partial message, starts the receive loop and sends the
    /// oldest queued message.
    /// </summary>
    private void ConnectedToCentral(IAsyncResult result)
    {
        try
        {
            Debug.Log("central connected");
            _Central.EndConnect(result);
            _HaveConnected = true;
            _ConnectionAttempts = 0;
            _Incomplete.Clear();
            AsyncSocketStateContainer state = new AsyncSocketStateContainer();
            // RecieveMessage starts the next read itself, so this one call keeps reading going for
            // the whole connection.
            _Central.Client.BeginReceive(state.Buffer, 0, state.Buffer.Length, 0, new AsyncCallback(RecieveMessage), state);

            // Only one message is started here. SendMessage sets IsSending, and DoneSending sends
            // the remaining queued messages in order.
            lock (_Queue)
            {
                if(_Queue.Count > 0)
                {
                    SendMessage(_Queue.Dequeue());
                }
            }

            MenuController.RunMethodOnMainThread(() =>
            {
                MenuController.Instance.ConnectedToCentral();
            });
        }
        catch(SocketException e)
        {
            Debug.Log(e.Message);
            if (_ConnectionAttempts < _MaxConnectionAttempts)
            {
                StartConnecting();
                return;
            }

            LostConnection();
        }
    }

    /// <summary>
    /// Closes the client and sets it to null, so the next StartConnecting creates a new TcpClient.
    /// A read still pending then hits a NullReferenceException, which RecieveMessage treats as the
    /// end of its loop.
    /// </summary>
    void LostConnection()
    {
        Debug.Log("lost connection");
        _HaveConnected = false;
        _Central.Close();
        _Central = null;
        MenuController.RunMethodOnMainThread(() =>
        {
            MenuController.Instance.LostConnectionWithCentral();
        });
    }

    /// <summary>
    /// Setting the flag lets the later dataCallibrate reply hide the loading screen.
    /// </summary>
    public void ResetDepth()
    {
        List<byte> msg = new List<byte>();
        msg.Add(1);
        RequestedCallibration = true;
        SendMessage(msg.ToArray());
    }

    public void GetPlayAreaCorners()
    {
        List<byte> msg = new List<byte>();
        msg.Add(2);
        SendMessage(msg.ToArray());
    }

    public void SetSettings(byte filter, byte minSize)
    {
        List<byte> msg = new List<byte>();
        msg.Add(3);
        msg.Add(filter);
        msg.Add(minSize);
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// Each corner becomes eight bytes: x, then 1 - y, as four-byte floats in machine byte order.
    /// For example, corner (0.2, 0.3) is sent as 0.2 and 0.7, and ProcessMessage flips y back the
    /// same way.
    /// </summary>
    public void Callibrate(List<Vector2> corners)
    {
        List<byte> msg = new List<byte>();
        msg.Add(4);
        foreach(Vector2 corner in corners)
        {
            msg.AddRange(BitConverter.GetBytes(corner.x));
            msg.AddRange(BitConverter.GetBytes(1 - corner.y));
        }
        SendMessage(msg.ToArray());
    }

    public void LogIssue(string issue)
    {
        List<byte> msg = new List<byte>();
        msg.Add(6);
        SendMessage(msg.ToArray());
    }

    public void GetPINs()
    {
        List<byte> msg = new List<byte>();
        msg.Add(7);
        SendMessage(msg.ToArray());
    }

    public void ClearUserPINs()
    {
        List<byte> msg = new List<byte>();
        msg.Add(8);
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// The PIN follows the type byte as two bytes, so the message is three bytes long.
    /// </summary>
    public void RemovePIN(short pin)
    {
        List<byte> msg = new List<byte>();
        msg.Add(9);
        msg.AddRange(BitConverter.GetBytes(pin));
        SendMessage(msg.ToArray());
    }

    public void AddPIN(short pin)
    {
        List<byte> msg = new List<byte>();
        msg.Add(10);
        msg.AddRange(BitConverter.GetBytes(pin));
        SendMessage(msg.ToArray());
    }

    public void StopCurrentGame()
    {
        List<byte> msg = new List<byte>();
        msg.Add(11);
        SendMessage(msg.ToArray());
    }

    public void CheckSystemStatus()
    {
        List<byte> msg = new List<byte>();
        msg.Add(12);
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// BitConverter.GetBytes(bool) yields one byte, 1 for true and 0 for false, so each beamer
    /// command is two bytes long.
    /// </summary>
    public void BeamerKeyStone(bool up)
    {
        List<byte> msg = new List<byte>();
        msg.Add(13);
        msg.AddRange(BitConverter.GetBytes(up));
        SendMessage(msg.ToArray());
    }

    public void BeamerFocus(bool up)
    {
        List<byte> msg = new List<byte>();
        msg.Add(14);
        msg.AddRange(BitConverter.GetBytes(up));
        SendMessage(msg.ToArray());
    }

    public void BeamerZoom(bool zoomIn)
    {
        List<byte> msg = new List<byte>();
        msg.Add(15);
        msg.AddRange(BitConverter.GetBytes(zoomIn));
        SendMessage(msg.ToArray());
    }

    public void GetMenuStructure()
    {
        List<byte> msg = new List<byte>();
        msg.Add(16);
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// The path must be a decimal number within short range, or Int16.Parse throws before anything
    /// is sent. For example, "12" gives type 17 followed by the two bytes of 12.
    /// </summary>
    public void BootGame(string path)
    {
        List<byte> msg = new List<byte>();
        msg.Add(17);
        msg.AddRange(BitConverter.GetBytes(Int16.Parse(path)));
        SendMessage(msg.ToArray());
    }

    public void BeamerVolume(bool up)
    {
        List<byte> msg = new List<byte>();
        msg.Add(18);
        msg.AddRange(BitConverter.GetBytes(up));
        SendMessage(msg.ToArray());
    }

    public void GetPlayAreaStatus()
    {
        List<byte> msg = new List<byte>();
        msg.Add(19);
        SendMessage(msg.ToArray());
    }

    public void RebootSystem()
    {
        List<byte> msg = new List<byte>();
        msg.Add(20);
        SendMessage(msg.ToArray());
    }

    public void ShutdownSystem()
    {
        List<byte> msg = new List<byte>();
        msg.Add(21);
        SendMessage(msg.ToArray());
    }

    public void GetMacAddressForCoupling()
    {
        List<byte> msg = new List<byte>();
        msg.Add(22);
        SendMessage(msg.ToArray());
    }

    public void BeamerPowerQuery()
    {
        List<byte> msg = new List<byte>();
        msg.Add(23);
        SendMessage(msg.ToArray());
    }

    public void BeamerPower(bool on)
    {
        List<byte> msg = new List<byte>();
        msg.Add(24);
        msg.AddRange(BitConverter.GetBytes(on));
        SendMessage(msg.ToArray());
    }

    public void GetDetectionDistance()
    {
        List<byte> msg = new List<byte>();
        msg.Add(25);
        SendMessage(msg.ToArray());
    }

    public void SetDetectionDistance(short distance)
    {
        List<byte> msg = new List<byte>();
        msg.Add(26);
        msg.AddRange(BitConverter.GetBytes(distance));
        SendMessage(msg.ToArray());
    }

    public void GetDetectionOffset()
    {
        List<byte> msg = new List<byte>();
        msg.Add(27);
        SendMessage(msg.ToArray());
    }

    public void SetDetectionOffset(short offset)
    {
        List<byte> msg = new List<byte>();
        msg.Add(28);
        msg.AddRange(BitConverter.GetBytes(offset));
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// The ASCII bytes of the code follow with no length field, so the rest of the message is the
    /// code.
    /// </summary>
    public void SetLanguage(string code)
    {
        List<byte> msg = new List<byte>();
        msg.Add(29);
        msg.AddRange(System.Text.Encoding.ASCII.GetBytes(code));
        SendMessage(msg.ToArray());
    }

    public void SetHalfsize(byte halfsize)
    {
        List<byte> msg = new List<byte>();
        msg.Add(30);
        msg.Add(halfsize);
        SendMessage(msg.ToArray());
    }

    public void GetDSoftState()
    {
        List<byte> msg = new List<byte>();
        msg.Add(31);
        SendMessage(msg.ToArray());
    }

    public void SetDSoftState(byte state)
    {
        List<byte> msg = new List<byte>();
        msg.Add(32);
        msg.Add(state);
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// Sends two bytes of game number, then the settings text running to the end of the message.
    /// </summary>
    public void SendGameSettings(string path, string settingData)
    {
        List<byte> msg = new List<byte>();
        msg.Add(33);
        msg.AddRange(BitConverter.GetBytes(Int16.Parse(path)));
        msg.AddRange(System.Text.Encoding.ASCII.GetBytes(settingData));
        SendMessage(msg.ToArray());
    }

    public void SetBeamerInput(bool isHDMI1)
    {
        List<byte> msg = new List<byte>();
        msg.Add(34);
        msg.AddRange(BitConverter.GetBytes(isHDMI1));
        SendMessage(msg.ToArray());
    }

    public void GetGameSettings(string path)
    {
        List<byte> msg = new List<byte>();
        msg.Add(35);
        msg.AddRange(BitConverter.GetBytes(Int16.Parse(path)));
        SendMessage(msg.ToArray());

    }

    public void BootCallibrationAid()
    {
        List<byte> msg = new List<byte>();
        msg.Add(36);
        SendMessage(msg.ToArray());
    }

    /// <summary>
    /// Takes the single send slot under the lock, or queues the data if a send is in flight.
    /// BeginSend runs outside the lock. If it throws, the slot is released and the data is handled
    /// one of three ways. A link that was up and is now down is torn down. Data sent before any
    /// connection is queued, which includes the case where _Central is still null. Otherwise the
    /// data is dropped.
    /// </summary>
    private void SendMessage(byte[] data)
    {
        lock (_Queue)
        {
            if (IsSending)
            {
                _Queue.Enqueue(data);
                return;
            }

            IsSending = true;
        }

        try
        {
            _Central.Client.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(DoneSending), _Central);
        }
        catch (Exception)
        {
            IsSending = false;
            Debug.Log("failed to send");
            if (_HaveConnected && !_Central.Connected)
            {
                LostConnection();
            }
            else if (!_HaveConnected)
            {
                // Not connected yet: ConnectedToCentral sends what waits here.
                lock (_Queue)
                {
                    _Queue.Enqueue(data);
                }
            }
        }
    }

    /// <summary>
    /// Finishes a send on a socket thread and ignores send errors. The finally block always
    /// releases the slot and starts the oldest queued message, which keeps the queue draining in
    /// order.
    /// </summary>
    private void DoneSending(IAsyncResult ar)
    {
        try
        {
            _Central.Client.EndSend(ar);
        }
        catch (Exception)
        {
            
        }
        finally
        {
            lock (_Queue)
            {
                IsSending = false;
                if (_Queue.Count > 0)
                {
                    SendMessage(_Queue.Dequeue());
                }
            }
        }       
    }

    /// <summary>
    /// Finishes one read, passes the bytes to ProcessMessage and starts the next read with a new
    /// buffer. A socket error while still connected is logged, and reading continues. Zero bytes on
    /// a live socket is also logged, and reading goes on. Zero bytes with no connection tears the
    /// link down and stops the loop.
    /// </summary>
    void RecieveMessage(IAsyncResult result)
    {
        AsyncSocketStateContainer state = (AsyncSocketStateContainer)result.AsyncState;

        int NumOfBytes = 0;

        try
        {
            NumOfBytes = _Central.Client.EndReceive(result);
        }
        catch (SocketException e)
        {
            if (!_Central.Connected)
            {
                LostConnection();
                return;
            }
            else
                LogIssue(e.Message);
        }
        catch (NullReferenceException)
        {
            return;
        }

        //Check if central lost connection

        if (NumOfBytes > 0)
        {
            // A message cut off at the end of the last read is completed by this one.
            _Incomplete.AddRange(new ArraySegment<byte>(state.Buffer, 0, NumOfBytes));
            // For example, 20 bytes kept from the last read plus 30 new bytes are parsed as one
            // 50-byte block.
            byte[] received = _Incomplete.ToArray();
            _Incomplete.Clear();
            ProcessMessage(received, received.Length);
        }
        else if (_Central.Connected)
        {
            LogIssue("Local Gui recieved empty message from central.");
        }
        else
        {
            LostConnection();
            return;
        }

        AsyncSocketStateContainer newState = new AsyncSocketStateContainer();
        _Central.Client.BeginReceive(newState.Buffer, 0, newState.Buffer.Length, 0, new AsyncCallback(RecieveMessage), newState);
    }

    /// <summary>
    /// Checks whether payload holds at least needed bytes. On a shortfall the whole payload goes to
    /// _Incomplete so the next read can complete it. A negative needed comes from a negative length
    /// field; it is logged and the bytes are dropped.
    /// </summary>
    private bool HasBytes(List<byte> payload, int needed)
    {
        if (needed >= 0 && payload.Count >= needed)
        {
            return true;
        }
        if (needed >= 0)
        {
            // Kept until the rest of the message arrives with the next read.
            _Incomplete.AddRange(payload);
            return false;
        }
        LogIssue("Local Gui recieved incomplete message from central.");
        return false;
    }

    /// <summary>
    /// Parses one message from the front of data, passes its values to MenuController, and recurses
    /// on the bytes after it. count is the number of bytes the message used. Messages without
    /// arguments, unknown types and an unrequested calibration reply leave count at 1, so only the
    /// type byte is consumed. If a message is short, parsing stops until the next read.
    /// </summary>
    void ProcessMessage(byte[] data, int recievedBytes)
    {
        List<byte> payload = new List<byte>(data);

        payload.RemoveRange(recievedBytes, data.Length - recievedBytes);


        //Catches the first message with does nothing.
        int count = 1;
        switch (data[0])
        {
            case (byte)MessageLayout.MessageState.newMenuPlayArea:
                {
                    // A type byte plus four corners of two floats each, 33 bytes in all.
                    if (!HasBytes(payload, 1 + 8 * 4))
                    {
                        return;
                    }
                    List<Vector2> corners = new List<Vector2>();
                    // a steps through 0, 2, 4 and 6. x sits at a*4+1 and y four bytes later, so
                    // the corner at a = 2 reads x at offset 9 and y at 13. Using 1 - y undoes the
                    // flip done in Callibrate.
                    for (int a = 0; a < 8; a += 2)
                    {
                        float xValue = BitConverter.ToSingle(payload.ToArray(), (a * 4) + 1);
                        float yValue = 1 - BitConverter.ToSingle(payload.ToArray(), (a + 1) * 4 + 1);
                        corners.Add(new Vector2(xValue, yValue));
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.RecievePlayArea(corners);
                    });
                    count = 1 + 8 * 4;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuStructure:
                {
                    if (!HasBytes(payload, 3))
                    {
                        return;
                    }
                    // A two-byte length sits at offset 1 and the content starts at offset 3. For
                    // example, a length of 10 needs 13 bytes and sets count to 13.
                    short structureLength = BitConverter.ToInt16(payload.ToArray(), 1);
                    if (!HasBytes(payload, 3 + structureLength))
                    {
                        return;
                    }
                    byte[] menuStruc = new byte[structureLength];
                    Array.Copy(payload.ToArray(), 3, menuStruc, 0, menuStruc.Length);
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.RecieveMenuStructure(menuStruc);
                    });
                    count = 3 + menuStruc.Length;
                }
                break;
            case (byte)MessageLayout.MessageState.dataCallibrate:
                {
                    // A reply that was not requested is skipped, and only its type byte is
                    // consumed.
                    if (!RequestedCallibration)
                    {
                        break;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance._LoadingScreen.gameObject.SetActive(false);
                    });
                    RequestedCallibration = false;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuPins:
                {
                    // Byte 1 is the PIN count, and each PIN takes two bytes from offset 2, so
                    // three PINs need 8 bytes. The || skips the second check when the first fails,
                    // so the payload is stored only once.
                    if (!HasBytes(payload, 2) || !HasBytes(payload, 2 + payload[1] * 2))
                    {
                        return;
                    }
                    List<short> pins = new List<short>();
                    for (int i = 0; i < payload[1]; i++)
                    {
                        pins.Add(BitConverter.ToInt16(payload.ToArray(), i * 2 + 2));
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.NewPins(pins);
                    });
                    count = 2 + (payload[1] * 2);
                }
                break;
            case (byte)MessageLayout.MessageState.menuSystemStatus:
                {
                    if (!HasBytes(payload, 2))
                    {
                        return;
                    }
                    // Only a true status is passed on; a false one is consumed without any call.
                    if(BitConverter.ToBoolean(payload.ToArray(), 1))
                    {
                        MenuController.RunMethodOnMainThread(() =>
                        {
                            MenuController.Instance.SystemIsReady();
                        });
                    }
                    count = 2;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuFeedback:
                {
                    // Byte 1 is the text length and the ASCII text follows, so a length of 5 means
                    // 7 bytes in all.
                    if (!HasBytes(payload, 2) || !HasBytes(payload, 2 + payload[1]))
                    {
                        return;
                    }
                    byte[] msg = new byte[payload[1]];
                    Array.Copy(payload.ToArray(), 2, msg, 0, msg.Length);
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.RecieveFeedback(System.Text.Encoding.ASCII.GetString(msg));
                    });
                    count = 2 + payload[1];
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuPlayStatus:
                {
                    if (!HasBytes(payload, 2))
                    {
                        return;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.PlayAreaCallibrated(payload[1]);
                    });
                    count = 2;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuMacAddress:
                {
                    // A type byte plus twelve ASCII characters.
                    if (!HasBytes(payload, 13))
                    {
                        return;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        SystemBooter.SetMacAddress(System.Text.Encoding.ASCII.GetString(payload.ToArray(), 1, 12));
                    });
                    count = 13;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuBeamerPower:
                {
                    if (!HasBytes(payload, 2))
                    {
                        return;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.BeamerPowerUpdate(payload[1]);
                    });
                    count = 2;
                }
                break;
            // This message has no arguments, so count stays 1.
            case (byte)MessageLayout.MessageState.newMenuStopLoading:
                {
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.StopLoading();
                    });
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuDetectionOffset:
                {
                    // The offset is a two-byte short at position 1.
                    if (!HasBytes(payload, 3))
                    {
                        return;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.RecieveOffset(BitConverter.ToInt16(payload.ToArray(), 1));
                    });
                    count = 3;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuDetectionSize:
                {
                    if (!HasBytes(payload, 2))
                    {
                        return;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.RecieveBallSize(payload[1]);
                    });
                    count = 2;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuDSoftStatus:
                {
                    if (!HasBytes(payload, 2))
                    {
                        return;
                    }
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.RecieveDSoftStatus(payload[1]);
                    });
                    count = 2;
                }
                break;
            case (byte)MessageLayout.MessageState.newMenuSettingsData:
                {
                    // There is no length field, so everything after the type byte is the settings
                    // text. count covers the whole payload, and nothing after it is parsed.
                    MenuController.RunMethodOnMainThread(() =>
                    {
                        MenuController.Instance.ReceiveGameSettings(System.Text.Encoding.ASCII.GetString(payload.ToArray(), 1, payload.Count - 1));
                    });
                    count = payload.Count;
                }
                break;
            // Consumes one byte, and parsing continues with the next.
            case (byte)MessageLayout.MessageState.empty:
                {
                    break;
                }
            default:
                {
                    // The byte is logged and skipped, and parsing resumes at the byte after it.
                    LogIssue("Local Gui recieved invallid message from central.");
                }
                break;
        }

        // For example, 40 bytes that hold a 33-byte play-area message leave 7 bytes, which are
        // parsed as a new message starting at their first byte.
        if (recievedBytes > count)
        {
            ProcessMessage(payload.GetRange(count, recievedBytes - count).ToArray(), recievedBytes - count);
        }
    }
}
