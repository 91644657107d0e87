/*
 * Shows an agenda owner's name, email and avatar. SetData first asks the image download manager
 * for a texture it already holds for the URL. When none is returned it starts a download at the
 * 256-width resize level, and the completion callback fills the avatar later. Until a texture
 * arrives, or if the download fails, the default icon is left as it was.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinAgendaOwnerView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI emailText;
        [SerializeField] private GameObject defaultIcon;
        [SerializeField] private Image avatarIcon;
        [SerializeField] private string iconURL;

        public void SetData(string sName, string sEmail, string sURL)
        {
            Debug.Log("[AltatroBulletinAgendaOwnerView]:[SetData]: Owner Name: " + sName);
            nameText.text = sName;
            emailText.text = sEmail;
            iconURL = sURL;

            Texture2D headIconTex = VRMeetingImageDownloadManager.instance.GetTexture(sURL);
            if (headIconTex == null)
            {
                // The download is asynchronous, so the avatar may appear some time after SetData
                // returns.
                VRMeetingImageDownloadManager.instance.DownloadImage(sURL, VRMeetingImageDownloadManager.ResizeLevel.Width_256, OnDownloadHeadIconCompleted, OnDownloadHeadIconFailed);
            }
            else
            {
                avatarIcon.gameObject.SetActive(true);
                defaultIcon.SetActive(false);
                // The sprite covers the whole texture, with its pivot at the bottom-left corner.
                avatarIcon.sprite = Sprite.Create(headIconTex, new Rect(0, 0, headIconTex.width, headIconTex.height), new Vector2(0f, 0f));
            }
        }

        private void OnDownloadHeadIconFailed(string url)
        {
            Debug.LogError("[AltatroBulletinAgendaOwnerView]:[OnDownloadHeadIconFailed]: Owner Name: " + nameText.text);
        }

        private void OnDownloadHeadIconCompleted(string url, Texture2D texture2D)
        {
            Debug.Log("[AltatroBulletinAgendaOwnerView]:[OnDownloadHeadIconCompleted]: Owner Name: " + nameText.text);
            // A completed download can still deliver a null texture; that case is only logged.
            if (texture2D != null)
            {
                avatarIcon.gameObject.SetActive(true);
                defaultIcon.SetActive(false);
                avatarIcon.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0f, 0f));
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaOwnerView]:[OnDownloadHeadIconCompleted]: texture is null, Owner Name: " + nameText.text);
            }
        }
    }
}
