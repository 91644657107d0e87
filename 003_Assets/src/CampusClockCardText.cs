/*
 * Holds the time and place text fields that CampusClockCard fills each frame.
 */
using UnityEngine;
using TMPro;

public class CampusClockCardText : MonoBehaviour
{
    public TextMeshPro time;
    public TextMeshPro countryName;
}
