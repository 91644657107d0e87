using UnityEngine;
using TMPro;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    ///  Class to handle view of recent search text
    /// </summary>
    public class RecentSearchItemView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textKeyword;

        /// <summary>
        /// Sets only the shown text; the keyword that taps report is kept by the controller.
        /// </summary>
        public void SetSearchText(string keyword)
        {
            textKeyword.text = keyword;
        }
    }
}
