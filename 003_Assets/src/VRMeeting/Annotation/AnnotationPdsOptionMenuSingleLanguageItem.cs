/*
 * Represents one language button in the option menu. Pressing it passes the item itself to the
 * parent view, which reads its code and label through the getters. Each frame it enables its
 * button colliders only while their bounds overlap validArea. Items outside that area therefore
 * stop taking collider hits.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Annotation
{
    public class AnnotationPdsOptionMenuSingleLanguageItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI languageText;

        [SerializeField]
        private LanguageCode languageCode;

        [SerializeField]
        private AnnotationPdsOptionMenuView parentMenuView;

        [SerializeField]
        private Collider[] buttonColliders;

        /// <summary>
        /// Set through SetValidArea; until it is set, Update logs an error every frame and leaves
        /// every collider as it is.
        /// </summary>
        private Collider validArea;

        public void OnSelectLanguage()
        {
            parentMenuView.SelectLanguage(this);
        }

        public LanguageCode GetLanguageCode()
        {
            return this.languageCode;
        }

        public string GetLanguageText()
        {
            return this.languageText.text;
        }

        public void SetValidArea(Collider inCollider)
        {
            this.validArea = inCollider;
        }

        private void Update()
        {
            if(null == this.validArea)
            {
                Debug.LogError("[AnnotationPdsOptionMenuSingleLanguageItem][Update] Please assign validArea");
                return;
            }

            for(int i = 0; i < buttonColliders.Length; i++)
            {
                // Empty slots in the serialized array are skipped.
                if(null == buttonColliders[i])
                {
                    continue;
                }

                // Compares world-space axis-aligned bounds, so a partial overlap is enough to keep
                // the button enabled.
                if(buttonColliders[i].bounds.Intersects(this.validArea.bounds))
                {
                    // The enabled flag is only written when it actually changes.
                    if(!buttonColliders[i].enabled)
                    {
                        buttonColliders[i].enabled = true;
                    }
                }
                else
                {
                    if(buttonColliders[i].enabled)
                    {
                        buttonColliders[i].enabled = false;
                    }
                }
            }
        }
    }
}
