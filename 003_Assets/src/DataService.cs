using System.Collections.Generic;
using UnityEngine;
using SQLite4Unity3d;
using System.IO;

/// <summary>
/// SQL Initial
/// </summary>
public class DataService
{

	private SQLiteConnection _connection;

    public DataService(string DatabaseName){
    
        // The database is read from persistentDataPath. If it is not there yet, it is first copied
        // from the data folder, and the copy throws if that source is absent.
        var dbPath = string.Format(@"{0}/{1}", Application.persistentDataPath,  DatabaseName);

        //確認是否有文件
        if (!System.IO.File.Exists(dbPath))
            {
                Debug.Log("Database not in Persistent path");
                // Copy form "/Resources/Data/StreamingAssets/"
                System.IO.File.Copy(Application.dataPath + "/Resources/Data/StreamingAssets/" + DatabaseName, dbPath);
                Debug.Log("Database written");
            }
        var dbUri = dbPath;

        // Read-only: this class only runs queries.
        _connection = new SQLiteConnection(dbUri, SQLiteOpenFlags.ReadOnly);

        Debug.Log("Final PATH: " + dbUri);   
    }

	/// <summary>
	/// Use CHTQuery to get query result
	/// </summary>
	/// <returns>The query result.</returns>
	/// <param name="phoneticSymbol">Phonetic symbol.</param>
	public List<CHTData> CHTQueryResult(string phoneticSymbol){
        // Prefix match: "ab" finds every code starting with ab, highest cnt first.
        string param = phoneticSymbol + "%";
        return _connection.Query<CHTData>("select * from BPMFBase where code like ? order by cnt desc", param);
	}
	/// <summary>
	/// Use CHSQuery to get query result
	/// </summary>
	/// <returns>The query result.</returns>
	/// <param name="phoneticSymbol">Phonetic symbol.</param>
	public List<CHSData> CHSQueryResult(string phoneticSymbol){
        // Exact match on keymap, unlike the prefix search above.
        return _connection.Query<CHSData>("select * from keymaps where keymap=?", phoneticSymbol);
	}

}
