/*
 * Maps one SQLite row: an auto-incremented _id key, display text, code and code2 strings and an
 * integer cnt, all listed by ToString.
 */
using UnityEngine;
using SQLite4Unity3d;

public class CHTData
{
	[PrimaryKey, AutoIncrement]
	public int _id { get; set; }
	public string display { get; set; }
	public string code { get; set; }
	public string code2 { get; set; }
	public int cnt { get; set; }

    public override string ToString()
    {
        return string.Format("[CHTData: _id={0}, display={1}, code={2}, code2={3}, cnt={4}]", _id, display, code, code2, cnt);
    }
}
