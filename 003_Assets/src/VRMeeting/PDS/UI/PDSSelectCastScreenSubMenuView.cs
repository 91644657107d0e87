/*
 * Keeps one cast button and one uncast button per screen, both cloned under this object from two
 * templates, and switches which button of a pair is visible. CreateCastScreenBtns grows or shrinks
 * the pairs to the requested screen count and renumbers every button's ScreenIndex from zero. The
 * show methods select buttons by list position and the others by ScreenIndex; the two agree
 * because of that renumbering. ForceClickUnCastToScreenBtn passes a forced release to a screen's
 * uncast button, but only if that button is active.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.PDS.UI.ContentWindow;
namespace VRMeeting.PDS.UI{
    public class PDSSelectCastScreenSubMenuView : MonoBehaviour
    {
        #region Private variables

        [SerializeField] private PDSCastScreenBtn castScreenBtnTemplate;
        [SerializeField] private PDSUnCastScreenBtn unCastScreenBtnTemplate;

        /// <summary>
        /// Paired lists: CreateBtn appends to both and RemoveBtn removes the first of both, so
        /// entries at the same position are treated as the same screen's buttons.
        /// </summary>
        private List<PDSCastScreenBtn> castScreenBtns = new List<PDSCastScreenBtn>();
        private List<PDSUnCastScreenBtn> unCastScreenBtns = new List<PDSUnCastScreenBtn>();

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list itself, so callers see later additions and removals.
        /// </summary>
        public List<PDSCastScreenBtn> CastScreenBtns { get { return castScreenBtns; } }

        #endregion

        #region Public Functions

        public void CreateCastScreenBtns(int inNum, PDSContentWindowBaseController inParentContentWindow)
        {
            Debug.Log($"[PDSSelectCastScreenSubMenuView][CreateCastScreenBtns] inNum : {inNum}");

            // The difference between wanted and existing pairs. With 2 pairs and inNum 3 it is 1,
            // so one pair is created. With inNum 1 it is -1, so one pair is removed. With 0,
            // nothing changes.
            int tempShouldCreateNum = inNum - castScreenBtns.Count;

            Debug.Log($"[PDSSelectCastScreenSubMenuView][CreateCastScreenBtns] tempShouldCreateNum : {tempShouldCreateNum}");

            if (tempShouldCreateNum > 0)
            {
                for (int i = 0; i < tempShouldCreateNum; i++)
                {
                    CreateBtn(inParentContentWindow);
                }
            }
            else
            {
                // Removal always takes the first pair, so the remaining pairs keep their order and
                // the renumbering below shifts them down.
                for (int i = 0; i < -tempShouldCreateNum; i++)
                {
                    RemoveBtn();
                }
            }

            // Renumbering after every resize keeps ScreenIndex equal to list position. For
            // example, after the first of three pairs is removed, old indices 1 and 2 become 0 and
            // 1.
            for (int i = 0; i < castScreenBtns.Count; i++)
            {
                castScreenBtns[i].SetScreenIndex(i);
            }

            for (int i = 0; i < unCastScreenBtns.Count; i++)
            {
                unCastScreenBtns[i].SetScreenIndex(i);
            }
        }       

        public void ShowUnCastBtn(int inScreenIndex)
        {
            // Only the entry whose position equals inScreenIndex changes. An index outside the
            // lists leaves every button as it was.
            for (int i = 0; i < unCastScreenBtns.Count; i++)
            {
                if (i == inScreenIndex)
                {
                    unCastScreenBtns[i].gameObject.SetActive(true);
                }
                
            }

            for(int i = 0; i < castScreenBtns.Count; i++)
            {
                if (i == inScreenIndex)
                {
                    castScreenBtns[i].gameObject.SetActive(false);
                }
            }
        }

        public void ShowCastBtn(int inScreenIndex)
        {
            for (int i = 0; i < unCastScreenBtns.Count; i++)
            {
                if (i == inScreenIndex)
                {
                    unCastScreenBtns[i].gameObject.SetActive(false);
                }
                
            }

            for (int i = 0; i < castScreenBtns.Count; i++)
            {
                if (i == inScreenIndex)
                {
                    castScreenBtns[i].gameObject.SetActive(true);
                }
            }
        }

        private void CreateBtn(PDSContentWindowBaseController inParentContentWindow)
        {
            GameObject tempCastScreenBtnGO = GameObject.Instantiate<GameObject>(castScreenBtnTemplate.gameObject, this.transform);

            if (null != tempCastScreenBtnGO)
            {
                PDSCastScreenBtn tempCastScreenBtnComponent = tempCastScreenBtnGO.GetComponent<PDSCastScreenBtn>();

                if (null != tempCastScreenBtnComponent)
                {
                    tempCastScreenBtnComponent.SetParentContentWindow(inParentContentWindow);
                    // New cast buttons are activated explicitly, while new uncast buttons keep
                    // whatever active state the template has.
                    tempCastScreenBtnGO.SetActive(true);

                    castScreenBtns.Add(tempCastScreenBtnComponent);
                }
            }

            GameObject tempUnCastScreenBtnGO = GameObject.Instantiate<GameObject>(unCastScreenBtnTemplate.gameObject, this.transform);

            if (null != tempUnCastScreenBtnGO)
            {
                PDSUnCastScreenBtn tempUnCastScreenBtnComponent = tempUnCastScreenBtnGO.GetComponent<PDSUnCastScreenBtn>();

                if (null != tempUnCastScreenBtnComponent)
                {
                    tempUnCastScreenBtnComponent.SetParentContentWindow(inParentContentWindow);

                    unCastScreenBtns.Add(tempUnCastScreenBtnComponent);
                }
            }
        }

        private void RemoveBtn()
        {
            // Callers must make sure both lists have an entry. Indexing position 0 of an empty
            // list throws ArgumentOutOfRangeException before anything is removed.
            GameObject.Destroy(castScreenBtns[0].gameObject);
            castScreenBtns.RemoveAt(0);

            GameObject.Destroy(unCastScreenBtns[0].gameObject);
            unCastScreenBtns.RemoveAt(0);
        }
               

        /// <summary>
        /// Matches on ScreenIndex and makes the same swap as ShowCastBtn: the cast button is shown
        /// and the uncast button is hidden.
        /// </summary>
        public void SetCastToScreenBtnToNormal(int inScreenIndex)
        {
            for (int i = 0; i < castScreenBtns.Count; i++)
            {
                if (castScreenBtns[i].ScreenIndex == inScreenIndex)
                {
                    castScreenBtns[i].gameObject.SetActive(true);
                }
            }

            for (int i = 0; i < unCastScreenBtns.Count; i++)
            {
                if (unCastScreenBtns[i].ScreenIndex == inScreenIndex)
                {
                    unCastScreenBtns[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Applies the same enabled state to both buttons of a screen, so whichever one is visible
        /// reflects it.
        /// </summary>
        public void SetBtnEnable(int inScreenIndex, bool inEnable)
        {
            for (int i = 0; i < castScreenBtns.Count; i++)
            {
                if (castScreenBtns[i].ScreenIndex == inScreenIndex)
                {
                    castScreenBtns[i].SetBtnEnable(inEnable);
                }
            }

            for (int i = 0; i < unCastScreenBtns.Count; i++)
            {
                if (unCastScreenBtns[i].ScreenIndex == inScreenIndex)
                {
                    unCastScreenBtns[i].SetBtnEnable(inEnable);
                }
            }
        }

        /// <summary>
        /// NOTE:需要對應螢幕是開啟的才呼叫
        /// </summary>
        public void ForceClickUnCastToScreenBtn(int inIndex, bool inNeedToMoveToHmd)
        {
            Debug.Log($"[PDSSelectCastScreenSubMenuView][ForceClickUnCastToScreenBtn] inIndex : {inIndex} ,inNeedToMoveToHmd : {inNeedToMoveToHmd}");

            //強制取消投影
            for (int i = 0; i < unCastScreenBtns.Count; i++)
            {
                // isActiveAndEnabled limits the forced release to a screen whose uncast button is
                // currently shown, for example after ShowUnCastBtn. Other matches are skipped
                // silently.
                if (unCastScreenBtns[i].ScreenIndex == inIndex && unCastScreenBtns[i].isActiveAndEnabled)
                {
                    unCastScreenBtns[i].ForceUnCastToScreen(inNeedToMoveToHmd);
                }
            }
        }

        #endregion
    }

    
}
