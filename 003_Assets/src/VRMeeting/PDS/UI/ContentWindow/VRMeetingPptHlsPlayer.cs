using System.Collections;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Plays the hls video of a ppt on a movie texture: seeks to the current page and pauses when the page ends.
    /// </summary>
    public class VRMeetingPptHlsPlayer : MonoBehaviour
    {
        // how late the pause at the end of the page may come (sec)
        private const float PageEndTolerance = 0.05f;

        /// <summary>
        /// Set only through SetData; every public method checks both this and pptHlsData for null
        /// before using them.
        /// </summary>
        private JalveVik.MovieTexture movieTexture;
        private PptHlsData pptHlsData;
        private Coroutine delayControlCoroutine;
        private int volume = 50;

        public void SetData(JalveVik.MovieTexture inMovieTexture, PptHlsData inPptHlsData)
        {
            movieTexture = inMovieTexture;
            pptHlsData = inPptHlsData;
        }

        public void ShowPptHls()
        {
            if (movieTexture == null || pptHlsData == null)
            {
                Debug.LogError("[VRMeetingPptHlsPlayer][ShowPptHls] no movie texture or hls data");
                return;
            }

            movieTexture.SetVideoUrl(pptHlsData.GetHlsFullUrl(), true, pptHlsData.assetInfoId);
            movieTexture.SetVolume(volume);
            // Seek takes milliseconds and GetPageSeekSec returns seconds, so 12.5 s becomes 12500.
            movieTexture.Seek(GetPageSeekSec() * 1000f);
            movieTexture.Play();
            // Started after Play so that playback pauses at the end of the current page.
            StartDelayControl();
        }

        public void SetVideoVolume(int inVolume)
        {
            // Kept even without a movie texture, so ShowPptHls applies it later.
            volume = Mathf.Clamp(inVolume, 0, 100);
            if (movieTexture != null)
            {
                movieTexture.SetVolume(volume);
            }
        }

        /// <summary> The url was set again (player restarted): seek to the page and watch its end again. </summary>
        public void ResetDelayControllPptHlsMovie()
        {
            if (movieTexture == null || pptHlsData == null)
            {
                return;
            }
            movieTexture.Seek(GetPageSeekSec() * 1000f);
            StartDelayControl();
        }

        private SinglePageInfo GetPageInfo()
        {
            // pageIndex is 1-based. A missing or out-of-range page gives null, so the seek is not
            // clamped and the page end is not watched.
            if (pptHlsData.pageInfos == null || pptHlsData.pageIndex < 1 || pptHlsData.pageIndex > pptHlsData.pageInfos.Length)
            {
                return null;
            }
            return pptHlsData.pageInfos[pptHlsData.pageIndex - 1];
        }

        private float GetPageSeekSec()
        {
            SinglePageInfo page = GetPageInfo();
            float seek = (float)pptHlsData.playerSeekPosition;
            if (page == null)
            {
                return seek;
            }
            // time already played since the page was changed
            float played = (float)(pptHlsData.currentTimeStamp - pptHlsData.changePageTimeStamp);
            // A negative difference is ignored, so the seek never goes back before
            // playerSeekPosition.
            if (played > 0)
            {
                seek += played;
            }
            float pageEnd = page.pageStartTime + page.pageDuration;
            // For example, seek 10 s plus 3 s played gives 13 s, then it is clamped into
            // transitionStartTime .. pageStartTime + pageDuration.
            return Mathf.Clamp(seek, page.transitionStartTime, pageEnd);
        }

        private void StartDelayControl()
        {
            // Stops any earlier watcher first, so only one coroutine can pause the movie.
            StopDelayControl();
            SinglePageInfo page = GetPageInfo();
            if (page == null)
            {
                return;
            }
            delayControlCoroutine = StartCoroutine(PauseAtPageEnd(page.pageStartTime + page.pageDuration));
        }

        private void StopDelayControl()
        {
            if (delayControlCoroutine != null)
            {
                StopCoroutine(delayControlCoroutine);
                delayControlCoroutine = null;
            }
        }

        private IEnumerator PauseAtPageEnd(float pageEndSec)
        {
            while (movieTexture != null)
            {
                float position = movieTexture.GetCurrentPosition() / 1000f;
                // The position is only checked once per frame, so the pause comes up to 0.05 s
                // early. With a page end of 20 s, 19.96 s already pauses.
                if (position + PageEndTolerance >= pageEndSec)
                {
                    movieTexture.Pause(pageEndSec * 1000f);
                    break;
                }
                yield return null;
            }
            // Cleared so that StopDelayControl does not stop a coroutine that has already
            // finished.
            delayControlCoroutine = null;
        }

        private void OnDestroy()
        {
            // The watcher is stopped first, so it cannot act on the movie texture after
            // destruction.
            StopDelayControl();
            if (movieTexture != null)
            {
                movieTexture.Pause();
            }
        }
    }
}
