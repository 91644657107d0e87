/*
 * Pools file-entry controllers, starting from a serialized list of existing instances plus an
 * index-aligned list of in-use flags built in Awake. GetFreeSingleFileTemplateGo hands out the
 * first free entry, or else instantiates the template and appends it to both lists.
 * RecycleSingleFileTemplateGo clears the entry's flag and deactivates it. Awake must run before
 * the first request, because the flags list is created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelFileBrowserSingleFileGoPoolController : MonoBehaviour
    {
        [SerializeField]
        private PDSPanelFileBrowserSingleFileController singleFileTemplate;
        [SerializeField]
        private List<PDSPanelFileBrowserSingleFileController> singleFileTemplates;
        /// <summary>
        /// Index i says whether singleFileTemplates[i] is handed out; both lists must grow together
        /// to stay aligned.
        /// </summary>
        private List<bool> singleFileGoUsingFlags;

        void Awake()
        {
            singleFileGoUsingFlags = new List<bool>();
            for (int i = 0; i < singleFileTemplates.Count; i++)
            {
                singleFileGoUsingFlags.Add(false);
            }
        }

        /// <summary>
        /// Reused entries come back as they are: this method neither activates nor parents them.
        /// The out flag lets the caller tell fresh instances from reused ones.
        /// </summary>
        public PDSPanelFileBrowserSingleFileController GetFreeSingleFileTemplateGo(out bool outNewCreated)
        {
            for (int i = 0; i < this.singleFileGoUsingFlags.Count; i++)
            {
                if (false == this.singleFileGoUsingFlags[i])
                {
                    this.singleFileGoUsingFlags[i] = true;
                    outNewCreated = false;
                    return this.singleFileTemplates[i];
                }
            }

            // No existing go can use, so create new one
            var tempNewSingleFileTempleteGo =
                GameObject.Instantiate(this.singleFileTemplate.gameObject);
            if (null != tempNewSingleFileTempleteGo)
            {
                var tempSingleFileController = tempNewSingleFileTempleteGo
                                                .GetComponent<PDSPanelFileBrowserSingleFileController>();
                // Both lists are appended together, so the new entry's flag sits at the same index
                // as its controller.
                this.singleFileTemplates.Add(tempSingleFileController);
                this.singleFileGoUsingFlags.Add(true);

                outNewCreated = true;
                return tempSingleFileController;
            }

            outNewCreated = false;
            return null;
        }

        public void RecycleSingleFileTemplateGo(PDSPanelFileBrowserSingleFileController inSingleFile)
        {
            // IndexOf matches by reference. An entry not owned by the pool gets -1 and leaves the
            // flags untouched, but it is still deactivated below.
            var tempIndex = this.singleFileTemplates.IndexOf(inSingleFile);
            if (tempIndex >= 0 &&
                tempIndex < this.singleFileGoUsingFlags.Count)
            {
                this.singleFileGoUsingFlags[tempIndex] = false;
            }

            inSingleFile.gameObject.SetActive(false);
        }

    }
}
