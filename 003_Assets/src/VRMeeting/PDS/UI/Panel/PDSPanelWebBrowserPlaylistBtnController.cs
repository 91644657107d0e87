using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Lofi;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// One track of the web page playlist: title and url; a click plays the track, the delete button removes it.
    /// </summary>
    public class PDSPanelWebBrowserPlaylistBtnController : MonoBehaviour
    {
        [SerializeField] private HoverInteractable hoverInteractable;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI urlText;
        [SerializeField] private Collider btnCollider;
        [SerializeField] private Collider deleteBtnCollider;

        private Music musicData;
        private RectTransform viewPortRect;
        /// <summary>
        /// Reused on every Update so the check allocates no array per frame; GetWorldCorners fills
        /// exactly four entries.
        /// </summary>
        private readonly Vector3[] corners = new Vector3[4];

        public Action<Music> OnClicked;
        public Action<Music> OnDeleteClicked;

        public Music MusicData => musicData;

        public void SetMusicData(Music inData)
        {
            musicData = inData;
        }

        public void SetTitleText(string inTitle, string inUrl)
        {
            if (null != titleText)
            {
                titleText.text = inTitle;
            }
            if (null != urlText)
            {
                urlText.text = inUrl;
            }
        }

        public string GetTitle()
        {
            if (null != titleText)
            {
                // The label's text wins over the track data, and a null label text reads as empty.
                return titleText.text ?? string.Empty;
            }
            // With no label, the track's title is used, or empty when the track or its title is
            // null.
            return null != musicData && null != musicData.title ? musicData.title : string.Empty;
        }

        public void SetViewPortRect(RectTransform inViewPortRect)
        {
            viewPortRect = inViewPortRect;
        }

        public HoverInteractable GetHoverInteractable()
        {
            return hoverInteractable;
        }

        public void OnBtnClick(Hand inHand, InputInfo inInfo)
        {
            // Clicks before SetMusicData, or with no listener attached, do nothing.
            if (null != musicData && null != OnClicked)
            {
                OnClicked(musicData);
            }
        }

        public void OnDeleteBtnClick(Hand inHand, InputInfo inInfo)
        {
            if (null != musicData && null != OnDeleteClicked)
            {
                OnDeleteClicked(musicData);
            }
        }

        private void Update()
        {
            // only the tracks inside the scroll view can be pointed at
            if (null == viewPortRect)
            {
                return;
            }
            // Both colliders follow one test, so a row scrolled out of view can be neither played
            // nor deleted.
            bool inside = IsInsideViewPort();
            SetColliderEnabled(btnCollider, inside);
            SetColliderEnabled(deleteBtnCollider, inside);
        }

        private static void SetColliderEnabled(Collider inCollider, bool inEnabled)
        {
            // Enabled is written only when it changes.
            if (null != inCollider && inCollider.enabled != inEnabled)
            {
                inCollider.enabled = inEnabled;
            }
        }

        private bool IsInsideViewPort()
        {
            RectTransform rect = transform as RectTransform;
            if (null == rect)
            {
                // A row without a RectTransform counts as inside.
                return true;
            }
            rect.GetWorldCorners(corners);
            // Corners 0 and 2 are opposite, so their midpoint is the row's center, e.g. (0,0,0)
            // and (2,1,0) give (1,0.5,0); a row half out of view stays clickable while its center
            // is inside.
            Vector3 center = (corners[0] + corners[2]) * 0.5f;
            Vector3 local = viewPortRect.InverseTransformPoint(center);
            // Only x and y in viewport space are tested; depth is ignored.
            return viewPortRect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
