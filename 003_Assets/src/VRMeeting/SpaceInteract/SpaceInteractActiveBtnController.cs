/*
 * Makes the buttons on a set of named scene objects visible when its own button is clicked.
 * SetSource stores the object names and passes ActiveButtons to SetControllerActions as its only
 * action. Names become GameObjects either eagerly through FindButtons or lazily on the first
 * ActiveButtons call. For each resolved object that carries a SpaceInteractBtnController,
 * ActiveButtons calls ShowButton. IsExecuting and GetPlayingTime describe a stateless action: not
 * executing, time zero.
 */
using System.Collections.Generic;
using UnityEngine;
using common = CommonComponent;

namespace VRMeeting.SpaceInteract
{
    public class SpaceInteractActiveBtnController : SpaceInteractObjectBase
    {
        private List<string> listObjName = new List<string>();
        public List<GameObject> listObj = new List<GameObject>();

        protected override bool IsExecuting()
        {
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0.0;
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn, string[] sourceNameArray)
        {
            Debug.Log("[SpaceInteractActiveBtnController]:[SetSource]");
            SetControllerActions(nId.ToString(), ActiveButtons, null, null);
            SetBtnClickListener(goBtn);
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // Returning here still leaves the click listener and the action registered above, only
            // with no targets.
            if (sourceNameArray == null)
            {
                Debug.LogError("[SpaceInteractActiveBtnController]:[SetSource]: source name is null or empty");
                return;
            }

            for(int i = 0; i < sourceNameArray.Length; i++)
            {
                Debug.Log("[SpaceInteractActiveBtnController]:[SetSource]: Add source name : " + sourceNameArray[i]);
                listObjName.Add(sourceNameArray[i]);
            }
        }

        public void FindButtons()
        {
            Debug.Log("[SpaceInteractActiveBtnController]:[FindButtons]");
            // Appends to listObj on every call, so calling it twice lists each found object twice
            // and ShowButton then runs twice per object. GameObject.Find returns only active
            // objects, so an inactive target is skipped.
            for (int i = 0; i < listObjName.Count; i++)
            {
                GameObject go = GameObject.Find(listObjName[i]);
                if (go != null)
                {
                    Debug.Log("[SpaceInteractActiveBtnController]:[FindButtons]: " + go.name);
                    listObj.Add(go);
                }
            }
        }

        public void ActiveButtons()
        {
            Debug.Log("[SpaceInteractActiveBtnController]:[OnActiveButtons]");
            // The lookup runs only while nothing has been resolved. If at least one object was
            // found earlier, names that failed then are not searched again.
            if (listObj.Count == 0)
            {
                // no initialize
                for (int i = 0; i < listObjName.Count; i++)
                {
                    GameObject go = GameObject.Find(listObjName[i]);
                    if (go != null)
                    {
                        listObj.Add(go);
                    }
                }
            }

            for (var i = 0; i < listObj.Count; i++)
            {
                // Unity's overloaded null check also catches objects destroyed after they were
                // found.
                if (listObj[i] == null)
                {
                    Debug.LogError("[SpaceInteractActiveBtnController]:[OnActiveButtons]: Object is null");
                    continue;
                }

                Debug.Log("[SpaceInteractActiveBtnController]:[OnActiveButtons]: set gameobObject active : " + listObj[i].name);
                if (listObj[i].GetComponent<SpaceInteractBtnController>())
                {
                    listObj[i].GetComponent<SpaceInteractBtnController>().ShowButton();
                }
            }
        }
    }

}
