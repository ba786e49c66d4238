/*
 * Checks the rules under the jobs directly on MenuController, SystemBooter, the grid and the boot
 * manager, with CentralUnit only as the other end of the link. Each test builds its input by hand,
 * such as raw reply bytes, a settings string or MAC forms. It then asserts the parsed result or
 * the refusal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void CheckPin_ranks_the_first_two_as_admin_and_AddPin_refuses_known_PINs_and_a_full_list()
    {
        using (Tablet t = new Tablet())
        {
            MenuController menu = t.Controller;
            // The first two PINs, 1234 and 4321, rank 2, 2222 ranks 1, and an unknown PIN ranks 0.
            Assert.Equal(new byte[] { 2, 2, 1, 0 }, new[] { menu.CheckPin(1234), menu.CheckPin(4321), menu.CheckPin(2222), menu.CheckPin(9999) });
            Assert.False(menu.AddPin(1111));
            Assert.True(menu.AddPin(3333));
            // The new PIN is awaited, not asserted at once, so its rank of 1 may arrive a frame or
            // more later.
            t.Until(() => menu.CheckPin(3333) == 1);
            // Eight PINs fill the list, so AddPin refuses 9 without sending "10 add pin 9".
            menu.NewPins(new List<short> { 1, 2, 3, 4, 5, 6, 7, 8 });
            Assert.False(menu.AddPin(9));
            Assert.False(t.Got("10 add pin 9"));
        }
    }

    [Fact]
    public void Two_replies_in_one_read_are_both_handled_and_one_cut_over_two_reads_is_joined()
    {
        using (Tablet t = new Tablet())
        {
            // Two messages arrive in one send: 7 with 1 marks the area calibrated, and 12 with 150
            // sets the distance.
            t.Central.Send(new byte[] { 7, 1, 12, 150 });
            t.Until(() => t.Controller.IsCallibrated && t.Controller.DetectDistance == 150);
            // A ball size, then the first part of a menu structure holding a game 300 (icon 4).
            t.Central.Send(new byte[] { 12, 190, 2, 5, 0, 1, 4 });
            t.Until(() => t.Controller.DetectDistance == 190);
            // The structure's length of 5 (5, 0) covers 1, 4, 44, 1, 0; only these last three, id
            // 300 as 44 + 1 × 256 and no children, arrive in this read.
            t.Central.Send(new byte[] { 44, 1, 0 });
            t.Until(() => t.Controller.GetMenuRoot().GetEntry(0).GetPath() == "300");
            Assert.False(t.Got("6 issue"));
        }
    }

    [Fact]
    public void The_menu_structure_is_parsed_into_nested_entries_by_slot()
    {
        using (Tablet t = new Tablet())
        {
            // A folder 5 (icon 1) holding games 6 and 7 (icons 2 and 3), then a game 300 (icon 4).
            t.Controller.RecieveMenuStructure(new byte[] { 2, 1, 5, 0, 2, 2, 6, 0, 0, 3, 7, 0, 0, 4, 44, 1, 0 });
            StructureEntry root = t.Controller.GetMenuRoot();
            StructureEntry folder = root.GetEntry(0);
            // Ids are little-endian pairs, so 44, 1 is 300; GetPath gives the id, and a slot past
            // the end gives null.
            Assert.Equal(new[] { "5", "7", "300" }, new[] { folder.GetPath(), folder.GetEntry(1).GetPath(), root.GetEntry(1).GetPath() });
            Assert.Equal(new byte[] { 1, 3, 4 }, new[] { folder.IconId, folder.GetEntry(1).IconId, root.GetEntry(1).IconId });
            Assert.Same(folder, folder.GetEntry(1).GetMasterEntry());
            Assert.Null(root.GetEntry(2));
            Assert.Null(root.GetEntry(1).GetEntry(0));
        }
    }

    [Fact]
    public void Game_settings_past_the_rows_are_dropped_and_the_options_start_at_the_fourth_field()
    {
        using (Tablet t = new Tablet())
        {
            t.OpenFootball();
            // Only three rows exist, so D is dropped, and B's options start at its fourth field:
            // x, y, z.
            t.Controller.ReceiveGameSettings("#A$1$list$1$2#B$x$list$x$y$z#C$on$toggle$on$off#D$0$list$0");
            t.Tap("SettingRow2 BT_ChangeSetting_Clicked");
            Assert.True(t.Shows("SettingName3: C") && t.Shows("SettingValue2: x"));
            Transform menu = GameObject.Find("OptionsMenu(Clone)").transform;
            Assert.Equal(new[] { "x", "y", "z" }, Enumerable.Range(0, menu.childCount).Select(i => menu.GetChild(i).name));
        }
    }

    [Fact]
    public void The_grid_puts_four_items_in_one_row_and_five_in_two()
    {
        ScalingGridLayout grid = new GameObject("Grid").AddComponent<ScalingGridLayout>();
        grid.Canvas = grid.transform;
        grid.Items = new List<GameObject>();
        grid.MaxAnchors = new Vector2(1, 1);
        grid.AddItems(Enumerable.Range(0, 4).Select(i => new GameObject()).ToArray());
        // Four items share one bottom anchor, so they form one row; five items split into a top
        // row of 2 and a bottom row of 3.
        Assert.Single(grid.Items.Select(item => item.GetComponent<RectTransform>().anchorMin.y).Distinct());
        grid.Clear();
        grid.AddItems(Enumerable.Range(0, 5).Select(i => new GameObject()).ToArray());
        float[] bottoms = grid.Items.Select(item => item.GetComponent<RectTransform>().anchorMin.y).ToArray();
        Assert.Equal(2, bottoms.Count(y => y >= 0.5f));
        Assert.Equal(3, bottoms.Skip(2).Count(y => y < 0.5f));
        Object.Destroy(grid.gameObject);
    }

    [Fact]
    public void The_wake_packet_is_the_same_for_each_MAC_form_and_none_goes_out_for_a_bad_one()
    {
        PlayerPrefs.SetString("BroadcastAddress", "127.0.0.1");
        using (UdpClient wake = new UdpClient(new IPEndPoint(IPAddress.Loopback, 3)))
        {
            wake.Client.ReceiveTimeout = 2000;
            // Six 0xFF bytes, then the MAC sixteen times, 102 bytes, the same for every form of
            // the address.
            byte[] expected = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB }, 16).SelectMany(mac => mac)).ToArray();
            foreach (string mac in new[] { "01-23-45-67-89-AB", "01:23:45:67:89:ab", "0123456789AB" })
            {
                SystemBooter.SetMacAddress(mac);
                Assert.True(SystemBooter.BootDaltabexSystem());
                IPEndPoint from = null;
                Assert.Equal(expected, wake.Receive(ref from));
            }
            // A MAC that is too short, or none after ClearMacLink, makes the boot return false.
            SystemBooter.SetMacAddress("01-23-45");
            Assert.False(SystemBooter.BootDaltabexSystem());
            SystemBooter.ClearMacLink();
            Assert.False(SystemBooter.BootDaltabexSystem());
        }
    }

    [Fact]
    public void Boot_shows_the_first_step_not_yet_done_and_nothing_before_connecting()
    {
        using (Tablet t = new Tablet(boot: false))
        {
            // No frame runs, so no reply of the central's is handled; the steps are set by hand.
            t.Controller.language.StartUp();
            t.Controller.gameObject.SetActive(false);
            BootAndReconnectManager boot = t.Controller.BnRmanager;
            // Pins are marked done early, yet the label stays empty until Connected and then names
            // the first step not yet done.
            boot.SystemIsReady = true;
            boot.PinsReceived = true;
            Assert.Equal("", boot.Label.text);
            boot.Connected = true;
            Assert.Equal("Loading software...", boot.Label.text);
            boot.MenuIsBuild = true;
            boot.BeamerStatusReceived = true;
            Assert.Equal("Researching ball status...", boot.Label.text);
            boot.BallSizeReceived = true;
            Assert.Equal("Researching play area status...", boot.Label.text);
        }
    }
}
