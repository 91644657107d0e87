using UnityEngine;
using UnityEngine.UI;

namespace CommonComponent
{
    /// <summary> The caption of a ValueVisualizer: what is shown and its latest value. </summary>
    public class VisualizerDescription : MonoBehaviour
    {
        [SerializeField]
        private Text informationText = null;

        [SerializeField]
        private Text valueText = null;

        /// <summary>
        /// Never null: UpdateInformationText stores null as empty.
        /// </summary>
        public string Information { get; private set; } = string.Empty;
        public string Value { get; private set; } = string.Empty;

        public void UpdateInformationText(string information, string value)
        {
            Information = information ?? string.Empty;
            Value = value ?? string.Empty;

            // Either text component may be unassigned. The values are kept in the properties
            // anyway.
            if (informationText != null)
            {
                informationText.text = Information;
            }
            if (valueText != null)
            {
                valueText.text = Value;
            }
        }
    }
}
