/*
 * Opens the serialized URI through Application.OpenURL when the button handler runs, after logging
 * it; null or empty values are only logged.
 */
using UnityEngine;

namespace VRMeeting.Altatro.UI
{
    public class AltatroInteractableObjTellemexUiHelper : MonoBehaviour
    {
        [SerializeField] private string uri = null;

        public void OnUiBtnClick()
        {
            Debug.Log($"[AltatroInteractableObjTellemexUiHelper][OnUiBtnClick] Uri : {uri}");
            if (false == string.IsNullOrEmpty(uri))
            {
                Application.OpenURL(uri);
            }
        }
    }
}
