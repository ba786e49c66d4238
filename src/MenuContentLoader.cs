using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the menu tree from the structure the central sends, and the buttons of one of its entries.
/// </summary>
public class MenuContentLoader
{
    private GameObject _ButtonBase;

    public StructureEntry Root;

    public MenuContentLoader(GameObject buttonBase)
    {
        _ButtonBase = buttonBase;
    }

    /// <summary>
    /// The structure is a count byte for the entries below the root, then for each entry its icon
    /// id (byte), its id (Int16, which is its path) and, in the same form, the entries below it.
    /// </summary>
    public void BuildStructure(byte[] data)
    {
        int position = 0;
        Root = StructureEntry.GetRootEntry();
        ReadEntries(Root, data, ref position);
        MenuController.Instance.MenuSctructureBuild();
    }

    private void ReadEntries(StructureEntry entryAbove, byte[] data, ref int position)
    {
        byte count = data[position++];
        for (short slot = 0; slot < count; slot++)
        {
            StructureEntry entry = new StructureEntry(entryAbove, data[position], BitConverter.ToInt16(data, position + 1).ToString());
            position += 3;
            entryAbove.AddEntry(entry, slot);
            ReadEntries(entry, data, ref position);
        }
    }

    /// <summary>
    /// A clone of the button base for each entry below the given one, named after the entry's
    /// path, with the entry's slot as its code and the entry's icon.
    /// </summary>
    public List<GameObject> LoadPath(StructureEntry entry)
    {
        List<GameObject> buttons = new List<GameObject>();
        StructureEntry[] entries = entry.GetEntriesBelow();
        for (int slot = 0; slot < entries.Length; slot++)
        {
            if (entries[slot] == null)
            {
                continue;
            }
            GameObject button = GameObject.Instantiate(_ButtonBase);
            button.name = entries[slot].GetPath();
            button.GetComponent<CustomButton>().code = slot.ToString();
            button.GetComponent<Image>().sprite = MenuController.Instance.TH.ButtonIcons[entries[slot].IconId];
            buttons.Add(button);
        }
        return buttons;
    }
}
