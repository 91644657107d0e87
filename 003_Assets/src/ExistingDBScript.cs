using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scan integrated
/// </summary>
public class ExistingDBScript : MonoBehaviour {

	private DataService dt;
	private DataService dc;

	private List<string> referenceChar = new List<string>();

	private int maxLength = 12;

    /// <summary>
    /// Both services are opened only here, so lookups made before Start runs find them null.
    /// </summary>
    private void Start(){
		dt = new DataService("BPMF.db");
		dc = new DataService("google_pinyin.db");
	}

	/// <summary>
	/// Gets the CHT reference code.
	/// </summary>
	/// <returns>The reference code.</returns>
	/// <param name="code">Code.</param>
	public List<string> GetReferenceCode(string code){

        Debug.Log("Get reference code : " + code);
        List<CHTData> referenceList = dt.CHTQueryResult(code);
        Debug.Log("Find refererence code count: " + referenceList.Count.ToString());

        // The same list instance is returned on every call, so clearing it here also empties any
        // list a caller kept from before.
        referenceChar.Clear();

        for (int i = 0; i < referenceList.Count; i++)
        {
            // At most maxLength (12) matches are returned; any further rows are dropped.
            if (i >= maxLength)
                break;
            
            referenceChar.Add(referenceList[i].display);
        }

        return referenceChar;

    }

	/// <summary>
	/// Gets the C hs reference code.
	/// </summary>
	/// <returns>The C hs reference code.</returns>
	/// <param name="code">Code.</param>
	public List<CHSData> GetCHSReferenceCode(string code){

        Debug.Log("Get reference code : " + code);
        List<CHSData> referenceList = dc.CHSQueryResult(code);
        Debug.Log("Find refererence code count: " + referenceList.Count.ToString());

        return referenceList;
	}


}
