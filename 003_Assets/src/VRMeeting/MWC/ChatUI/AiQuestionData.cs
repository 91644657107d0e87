using System;

namespace VRMeeting.MWC.ChatUI
{
    /// <summary>
    /// One default question of the AI chat: its text, the recorded question audio (a wav file in the streaming data),
    /// and whether the answer must be translated, to which language.
    /// </summary>
    [Serializable]
    public class AiQuestionData
    {
        /// <summary>
        /// Field names are the keys of the serialized data; renaming one loses its stored value.
        /// </summary>
        public string questText;
        public string questWavFilename;
        public bool returnNeedsTranslate;
        public string translateLangCode;
    }
}
