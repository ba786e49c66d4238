using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu tree: the entries of the open folder are laid out as buttons in the grid.
/// </summary>
public class MainView : View
{
    public ScalingGridLayout Grid;

    private StructureEntry _OpenEntry;

    public void Setup()
    {
        ShowEntry(MenuController.Instance.GetMenuRoot());
    }

    private void ShowEntry(StructureEntry entry)
    {
        _OpenEntry = entry;
        Grid.Clear();
        List<GameObject> buttons = MenuController.Instance.LoadMenuButtonsWithPath(entry);
        foreach (GameObject button in buttons)
        {
            button.GetComponent<CustomButton>().onClick.AddListener(EntryClicked);
        }
        Grid.AddItems(buttons.ToArray());
    }

    /// <summary>
    /// A folder opens. An entry with nothing below it is a game, whose options are shown.
    /// </summary>
    private void EntryClicked(string code)
    {
        StructureEntry entry = _OpenEntry.GetEntry(Int16.Parse(code));
        if (Array.Exists(entry.GetEntriesBelow(), below => below != null))
        {
            ShowEntry(entry);
        }
        else
        {
            MenuController.Instance.ShowGameOptions(entry.GetPath(), entry.IconId);
        }
    }

    public void BT_Back_Clicked()
    {
        if (_OpenEntry.GetMasterEntry() != null)
        {
            ShowEntry(_OpenEntry.GetMasterEntry());
        }
    }

    /// <summary>
    /// With login on the tablet locks; with login off the button stops the running game instead.
    /// </summary>
    public void BT_Lock_Clicked()
    {
        if (LockView.UserLoginEnabled)
        {
            MenuController.Instance.ChangeView(this, 1);
        }
        else
        {
            MenuController.Instance.StopGame();
        }
    }

    public void BT_Admin_Clicked()
    {
        Hide();
        MenuController.Instance._LockAdminView.Show();
    }
}
