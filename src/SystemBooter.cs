/*
 * Stores the paired server MAC in PlayerPrefs and wakes that machine with a Wake-on-LAN magic
 * packet over UDP. An empty or missing ServerMac means not coupled. SetMacAddress and ClearMacLink
 * save to PlayerPrefs at once. BootDaltabexSystem does nothing unless coupled, and returns true
 * only when the packet was handed to the socket without an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class SystemBooter
{
    public static bool IsCoupled()
    {
        return !PlayerPrefs.GetString("ServerMac", string.Empty).Equals(string.Empty);
    }

    public static void SetMacAddress(string mac)
    {
        PlayerPrefs.SetString("ServerMac", mac);
        PlayerPrefs.Save();
    }

    public static void ClearMacLink()
    {
        PlayerPrefs.SetString("ServerMac", string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Where the wake packet and the search for the central go: PlayerPrefs BroadcastAddress, by
    /// default the broadcast address.
    /// </summary>
    public static IPAddress BroadcastAddress()
    {
        return IPAddress.Parse(PlayerPrefs.GetString("BroadcastAddress", IPAddress.Broadcast.ToString()));
    }

    public static bool BootDaltabexSystem()
    {
        bool sent = false;
        if (IsCoupled())
        {
            string mac = PlayerPrefs.GetString("ServerMac", string.Empty);
            using UdpClient udpClient = new UdpClient();
            // 102 bytes: six 0xFF bytes followed by the MAC repeated 16 times (6 + 16 × 6).
            byte[] datagram = new byte[102];
            for (int index = 0; index <= 5; ++index)
                datagram[index] = byte.MaxValue;
            string[] macParts;
            // Accepts MACs separated by dashes or colons, or twelve hex digits with no separator,
            // which are read two at a time.
            if (mac.Contains("-"))
                macParts = mac.Split('-');
            else if (mac.Contains(":"))
            {
                macParts = mac.Split(':');
            }
            else
            {
                var partList = new List<string>();
                for (int index = 0; index <= 5; ++index)
                {
                    partList.Add(mac.Substring(index * 2, 2));
                }
                macParts = partList.ToArray();
            }
            // A separated MAC that does not split into exactly six parts sends nothing and returns
            // false.
            if (macParts.Length != 6)
            {
                mac = string.Empty;
            }
            else
            {
                int offset = 6;
                // Each repetition writes six bytes after the 6-byte header. For example,
                // repetition 2, byte 1 lands at index 6 + 12 + 1 = 19. Each part is parsed as
                // hexadecimal.
                for (int repetition = 0; repetition < 16; ++repetition)
                {
                    for (int byteIndex = 0; byteIndex < 6; ++byteIndex)
                        datagram[offset + repetition * 6 + byteIndex] = (byte)Convert.ToInt32(macParts[byteIndex], 16);
                }
                try
                {
                    // Sent to the broadcast address on UDP port 3; a send failure just
                    // leaves the result false.
                    udpClient.Send(datagram, datagram.Length, new IPEndPoint(BroadcastAddress(), 3));
                    sent = true;
                }
                catch (Exception)
                {
                }
            }
        }
        return sent;
    }
}
