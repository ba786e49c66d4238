using UnityEngine;

/// <summary>
/// Node in the menu tree. Each node has at most 10 children, addressed by slot index.
/// </summary>
public class StructureEntry
{
    //Parent object, null if this is root
    private StructureEntry _EntryAbove;

    //Stuff it holds
    private StructureEntry[]    _EntriesBelow = new StructureEntry[10];
    private string              _Path         = "Root";
    private byte                _IconId;

    public byte IconId { get { return _IconId; } set { _IconId = value; } }

    //Getters and setters
    //Static method is getting new instance of root, since root objects are single use
    public static StructureEntry GetRootEntry()
    {
        return new StructureEntry();
    }

    //Private constructor, only accesable for static method
    private StructureEntry()
    {
    }

    public StructureEntry(StructureEntry entryAbove, byte iconId, string path)
    {
        _EntryAbove = entryAbove;
        _IconId = iconId;
        _Path = path;
    }

    public void AddEntry(StructureEntry entry, short index)
    {
        // An index outside 0 to 9 throws.
        _EntriesBelow[index] = entry;
    }

    /// <summary>
    /// Returns null for an empty slot or an index of 10 or more. A negative index throws.
    /// </summary>
    public StructureEntry GetEntry(short option)
    {
        if (option >= _EntriesBelow.Length)
        {
            return null;
        }
        return _EntriesBelow[option];
    }

    public StructureEntry GetMasterEntry()
    {
        return _EntryAbove;
    }

    public StructureEntry[] GetEntriesBelow()
    {
        // Returns the internal array itself, with null slots included.
        return _EntriesBelow;
    }

    public string GetPath()
    {
        return _Path;
    }
}
