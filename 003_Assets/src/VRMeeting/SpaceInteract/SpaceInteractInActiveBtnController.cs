/*
 * Hides a set of interaction buttons, chosen by scene object name, when its own button is pressed.
 * SetSource and AddSource collect the names. The matching objects are resolved into listObj either
 * in advance by FindButtons or on the first InactiveButtons call. InactiveButtons then tells each
 * resolved object's SpaceInteractBtnController to hide. IsExecuting is always false, so nothing is
 * synced to players who join later.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SpaceInteract
{
    public class SpaceInteractInActiveBtnController : SpaceInteractObjectBase
    {
        /// <summary>
        /// Resolved button objects. Once this list is non-empty, InactiveButtons uses it as it is
        /// and does not resolve names added afterwards.
        /// </summary>
        public List<GameObject> listObj = new List<GameObject>();

        /// <summary>
        /// Names to resolve. SetSource appends them without checking for duplicates, while
        /// AddSource skips any name already present.
        /// </summary>
        private List<string> listObjName = new List<string>();

        protected override bool IsExecuting()
        {
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0;
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn, string[] sourceNameArray)
        {
            Debug.Log("[SpaceInteractInActiveBtnController]:[SetSource]");

            SetControllerActions(nId.ToString(), InactiveButtons, null, null);

            SetBtnClickListener(goBtn);

            this.transform.SetParent(parent);

            this.transform.localPosition = Vector3.zero;
            this.transform.localEulerAngles = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);

            // A null array only logs an error, after the actions, button and placement are already
            // set; an empty array adds nothing.
            if (sourceNameArray == null)
            {
                Debug.LogError("[SpaceInteractInActiveBtnController]:[SetSource]: source name is null or empty");
                return;
            }

            for (int it = 0; it < sourceNameArray.Length; it++)
            {
                Debug.Log("[SpaceInteractInActiveBtnController]:[SetSource]: Add source name : " + sourceNameArray[it]);
                listObjName.Add(sourceNameArray[it]);
            }
        }

        public void AddSource(string sourceName)
        {
            Debug.Log("[SpaceInteractInActiveBtnController]:[AddSource]");

            if (string.IsNullOrEmpty(sourceName))
            {
                Debug.LogError("[SpaceInteractInActiveBtnController]:[AddSource]: source name is null or empty");
                return;
            }

            if (listObjName.Contains(sourceName) == false)
            {
                Debug.Log("[SpaceInteractInActiveBtnController]:[AddSource]: Add source name : " + sourceName);
                listObjName.Add(sourceName);
            }
        }

        /// <summary>
        /// Appends every active match to listObj without clearing it first; names with no active
        /// object are skipped without a message.
        /// </summary>
        public void FindButtons()
        {
            Debug.Log("[SpaceInteractInActiveBtnController]:[FindButtons]");

            for (int it = 0; it < listObjName.Count; it++)
            {
                GameObject gameObject = GameObject.Find(listObjName[it]);
                if (gameObject != null)
                {
                    Debug.Log("[SpaceInteractInActiveBtnController]:[FindButtons]: " + gameObject.name);
                    listObj.Add(gameObject);
                }
            }
        }

        /// <summary>
        /// Example: with names A and B, only A active, and an empty listObj, the first call
        /// resolves listObj to {A} and hides A. Later calls skip resolution because listObj is no
        /// longer empty, so B is not looked up again.
        /// </summary>
        public void InactiveButtons()
        {
            Debug.Log("[SpaceInteractInActiveBtnController]:[OnInactiveButtons]");

            if (listObj.Count == 0)
            {
                for (int it = 0; it < listObjName.Count; it++)
                {
                    GameObject gameObject = GameObject.Find(listObjName[it]);
                    if (gameObject != null)
                    {
                        listObj.Add(gameObject);
                    }
                }
            }

            for (int it = 0; it < listObj.Count; it++)
            {
                // An entry whose object has been destroyed compares equal to null under Unity's
                // overloaded operator, so it is skipped with an error.
                if (listObj[it] == null)
                {
                    Debug.LogError("[SpaceInteractInActiveBtnController]:[OnInactiveButtons]: Object is null");
                    continue;
                }

                Debug.Log("[SpaceInteractInActiveBtnController]:[OnInactiveButtons]: set gameobObject active : " + listObj[it].name);
                // Every resolved object is expected to carry a SpaceInteractBtnController.
                listObj[it].GetComponent<SpaceInteractBtnController>().HideButton();
            }
        }
    }
}
