/*
 * Holds inspector-assigned text fields and a background object for one clock card.
 */
using UnityEngine;
using TMPro;

public class CampusBoardRoomClockCardText : MonoBehaviour
{
    public TextMeshPro hour;
    public TextMeshPro min;
    public TextMeshPro countryName;
    public GameObject dayBg;
}
