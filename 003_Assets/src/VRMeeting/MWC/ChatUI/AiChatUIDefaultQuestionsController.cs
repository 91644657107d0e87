using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace VRMeeting.MWC.ChatUI
{
    /// <summary>
    /// The default questions of the AI chat: loads a question set (a json list of AiQuestionData beside the question wavs)
    /// and creates one question item for each.
    /// </summary>
    public class AiChatUIDefaultQuestionsController : MonoBehaviour
    {
        [SerializeField]
        private AiChatUISingleQuestionController questionItemPrefab;

        [SerializeField]
        private Transform questionItemRoot;

        [SerializeField]
        private string defaultQuestionSetFilename = "AiChatDefaultQuestions.json";

        [SerializeField]
        private string viverseQuestionSetFilename = "AiChatDefaultQuestions_Viverse.json";

        private readonly List<AiChatUISingleQuestionController> questionItems = new List<AiChatUISingleQuestionController>();
        private bool useViverseQuestionSet = false;

        public IReadOnlyList<AiChatUISingleQuestionController> QuestionItems => questionItems;

        /// <summary>
        /// Only records the choice. It takes effect on the next LoadThenGenQuestions.
        /// </summary>
        public void UserViverseQuestionSet(bool useViverseSet)
        {
            useViverseQuestionSet = useViverseSet;
        }

        public void LoadThenGenQuestions()
        {
            // Clearing first keeps repeated loads from stacking items. It also happens when the
            // prefab is missing, which leaves the list empty.
            ClearQuestions();
            List<AiQuestionData> questions = LoadQuestions(useViverseQuestionSet ? viverseQuestionSetFilename : defaultQuestionSetFilename);
            if (questionItemPrefab == null)
            {
                Debug.LogError("[AiChatUIDefaultQuestionsController][LoadThenGenQuestions] No question item prefab.");
                return;
            }
            // Falls back to this object when no root is assigned.
            Transform root = questionItemRoot != null ? questionItemRoot : transform;
            foreach (AiQuestionData question in questions)
            {
                AiChatUISingleQuestionController item = Instantiate(questionItemPrefab, root);
                // Activated so the clone shows even if the prefab is saved inactive.
                item.gameObject.SetActive(true);
                item.SetupData(question);
                questionItems.Add(item);
            }
            Debug.Log("[AiChatUIDefaultQuestionsController][LoadThenGenQuestions] Question count: " + questionItems.Count);
        }

        private void ClearQuestions()
        {
            foreach (AiChatUISingleQuestionController item in questionItems)
            {
                // Skips items Unity has already destroyed.
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            questionItems.Clear();
        }

        /// <summary>
        /// A missing file, invalid JSON or a JSON null all yield an empty list, so the caller
        /// creates no items. The path is built from Application.dataPath.
        /// </summary>
        private static List<AiQuestionData> LoadQuestions(string filename)
        {
            string path = Application.dataPath + "/Resources/Data/StreamingAssets/" + filename;
            if (!File.Exists(path))
            {
                Debug.LogWarning("[AiChatUIDefaultQuestionsController][LoadQuestions] No question set file: " + path);
                return new List<AiQuestionData>();
            }
            try
            {
                return JsonConvert.DeserializeObject<List<AiQuestionData>>(File.ReadAllText(path)) ?? new List<AiQuestionData>();
            }
            catch (System.Exception e)
            {
                Debug.LogError("[AiChatUIDefaultQuestionsController][LoadQuestions] " + e.Message);
                return new List<AiQuestionData>();
            }
        }
    }
}
