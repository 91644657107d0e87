using UnityEngine;
using TMPro;
using CommonComponent;
using VRMeeting.Altatro.Events;

namespace VRMeeting.Altatro.Portal.Menu
{
    // One destination ball on the ring of the destination selection menu.
    public class AltatroDestSelectionSingleBtn : MonoBehaviour
    {
        [SerializeField]
        private Renderer[] ballRenderers;
        [SerializeField]
        private TextMeshProUGUI[] titleTexts;
        [SerializeField]
        private GameObject titleRoot;
        [SerializeField]
        private Collider btnCollider;
        [SerializeField]
        private float nearBlackHoleAlpha = 0.3f;
        [SerializeField]
        private float nearBlackHoleTitleAlpha = 0f;

        private AltatroDestSelectionMenuView menuView;
        private bool isEnable = true;
        private bool isNearBlackHole;
        private bool isTitleNearBlackHole;
        private float distanceTransparency = 1f;

        public AltatroDestSelectionMenuView MenuView { get { return menuView; } }
        public bool IsEnable { get { return isEnable; } }

        public void SetupMenuView(AltatroDestSelectionMenuView inMenuView)
        {
            menuView = inMenuView;
        }

        public void SetEnable(bool inEnable)
        {
            isEnable = inEnable;
            if (null != btnCollider)
            {
                // Disabling the collider stops the ball receiving hits while disabled.
                btnCollider.enabled = inEnable;
            }
        }

        /// <summary>
        /// The flag is stored so later SetTransparency calls keep this dimming.
        /// </summary>
        public void SetNearBlackHoleTransparent()
        {
            isNearBlackHole = true;
            ApplyBallAlpha();
        }

        public void SetOpaque()
        {
            isNearBlackHole = false;
            ApplyBallAlpha();
        }

        public void SetNearBlackHoleTitleTransparent(bool inTransparent)
        {
            isTitleNearBlackHole = inTransparent;
            ApplyTitleAlpha();
        }

        // 0 is fully transparent, 1 is opaque; set from the user's distance to the menu.
        public void SetTransparency(float inValue)
        {
            // Both alphas are recomputed so the new distance factor combines with each stored
            // black-hole flag.
            distanceTransparency = Mathf.Clamp01(inValue);
            ApplyBallAlpha();
            ApplyTitleAlpha();
        }

        public void ShowTitles(bool inShow)
        {
            // When a title root exists it alone is toggled and the individual texts are left as
            // they are.
            if (null != titleRoot)
            {
                // Skips SetActive when the state already matches.
                if (titleRoot.activeSelf != inShow)
                {
                    titleRoot.SetActive(inShow);
                }
                return;
            }

            if (null != titleTexts)
            {
                for (int i = 0; i < titleTexts.Length; i++)
                {
                    if (null != titleTexts[i] && titleTexts[i].gameObject.activeSelf != inShow)
                    {
                        titleTexts[i].gameObject.SetActive(inShow);
                    }
                }
            }
        }

        public void OnBtnHoverStay(Hand inHand, InputInfo inInfo)
        {
            EventBus.TriggerEvent(new AltatroDestBtnHoverStayEvent(inHand));
        }

        public void OnBtnHoverExit(Hand inHand, InputInfo inInfo)
        {
            EventBus.TriggerEvent(new AltatroDestBtnHoverExitEvent(inHand));
        }

        private void ApplyBallAlpha()
        {
            if (null == ballRenderers)
            {
                return;
            }

            // The two factors multiply, so the black-hole dimming survives distance changes: 0.3
            // near the black hole times 0.5 from distance gives 0.15.
            float tempAlpha = (isNearBlackHole ? nearBlackHoleAlpha : 1f) * distanceTransparency;
            for (int i = 0; i < ballRenderers.Length; i++)
            {
                if (null == ballRenderers[i])
                {
                    continue;
                }
                // Color is a struct, so it must be read, changed and written back; reading
                // material gives this renderer its own material instance, leaving other balls
                // untouched.
                Color tempColor = ballRenderers[i].material.color;
                tempColor.a = tempAlpha;
                ballRenderers[i].material.color = tempColor;
            }
        }

        private void ApplyTitleAlpha()
        {
            if (null == titleTexts)
            {
                return;
            }

            // With the default of 0 the titles vanish near the black hole, whatever the distance.
            float tempAlpha = (isTitleNearBlackHole ? nearBlackHoleTitleAlpha : 1f) * distanceTransparency;
            for (int i = 0; i < titleTexts.Length; i++)
            {
                if (null != titleTexts[i])
                {
                    titleTexts[i].alpha = tempAlpha;
                }
            }
        }
    }
}
