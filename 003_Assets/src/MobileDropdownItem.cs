/*
 * Colors the label when OnValueChange is called: one fixed RGB color while itemToggle is on,
 * another while it is off.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class MobileDropdownItem : MonoBehaviour
{
	public Toggle itemToggle;
	public TextMeshProUGUI textmeshPro;
	public void OnValueChange()
    {
        if (itemToggle.isOn)
        {
            textmeshPro.color = new Color(0f / 255f, 179f / 255f, 227f / 255f);
        }
        else
        {
            textmeshPro.color = new Color(125f / 255f, 136 / 255f, 150f / 255f);
        }
    }
}
