using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Each subclass supplies its hint prefab and implements every hint operation.
    /// </summary>
    public abstract class IControllerCalloutHint : MonoBehaviour
    {
        /// <summary>
        /// Hints are built from this prefab.
        /// </summary>
        protected abstract GameObject HintPrefab { get; }

        public bool IsRightHand;

        /// <summary>
        /// Receives the headset device, the 6DoF flag and the transform hints should face.
        /// </summary>
        public abstract void Init(VRHeadSetDevice inDevice, bool is6Dof, Transform inLookAtTransform);

        /* Create a callout hint pointing to a button with a text. */
        public abstract void ShowCalloutHint(ButtonId inBtnId, string inText);

        /* Destroy callout hint pointing to a button. */
        public abstract void DestroyCalloutHint(ButtonId inBtnId);

        /* Destroy all callout hint. */
        public abstract void DestroyAllCalloutHint();

        /* Load a set of param table with table name. */
        public abstract void LoadCalloutHintParamsTable(string inTableName);

        /// <summary>
        /// Changes visibility by button id without destroying the hint.
        /// </summary>
        public abstract void SetHintVisible(ButtonId inBtnId, bool visible);
    }
}
