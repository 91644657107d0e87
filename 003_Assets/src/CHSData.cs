/*
 * Maps one SQLite row through SQLite4Unity3d: an auto-incremented _id key and the keymap, display
 * and candidates text columns, printed by ToString.
 */
using UnityEngine;
using SQLite4Unity3d;

public class CHSData
{
    [PrimaryKey, AutoIncrement]
    public int _id { get; set; }
    public string keymap { get; set; }
    public string display { get; set; }
    public string candidates { get; set; }

    public override string ToString()
    {
        return string.Format("[CHTData: _id={0}, keymap={1}, display={2}, candidates={3}]", _id, keymap, display, candidates);
    }

}
