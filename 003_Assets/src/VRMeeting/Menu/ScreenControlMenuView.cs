/*
 * Keeps every name label of a screen control menu showing the same text, and switches their
 * TextMesh Pro color gradient preset when a room appearance change event arrives. OnEnable
 * subscribes to that event and resets the labels to the original gradient. OnDisable unsubscribes.
 * The handler maps the event's direction to one of the two gradients and applies it to all labels.
 */
using UnityEngine;
using CommonComponent;
using TMPro;
using VRMeeting.Events;

namespace VRMeeting.Menu
{
    public class ScreenControlMenuView : MenuView
    {
        private string closeButtonHintKey = "STRING_BtnHint_CloseScreen";

        [SerializeField]
        TMP_Text[] nameTexts;

        [SerializeField]
        TMP_ColorGradient nameTextColorGradientOriginal;

        [SerializeField]
        TMP_ColorGradient nameTextColorGradientModified;

        /// <summary>
        /// Writes the same string into each label; an empty array leaves everything unchanged.
        /// </summary>
        public void SetNameText(string name)
        {
            for (int index = 0; index < nameTexts.Length; ++index)
            {
                nameTexts[index].text = name;
            }
        }

        /// <summary>
        /// Each enable resets the labels to the original gradient. Events raised while the view was
        /// disabled were not received, so the labels stay original until the next event.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<ChangeRoomAppearanceEvent>(OnRoomAppearanceChanged);

            for (int index = 0; index < nameTexts.Length; ++index)
            {
                nameTexts[index].colorGradientPreset = nameTextColorGradientOriginal;
            }
        }

        /// <summary>
        /// Pairs with the subscription in OnEnable, so a disabled view receives no appearance
        /// events.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<ChangeRoomAppearanceEvent>(OnRoomAppearanceChanged);
        }

        /// <summary>
        /// Get the target name text color base on the change direction.
        /// the change direction is equal to the target appearance.
        /// </summary>
        TMP_ColorGradient GetTargetNameTextColor(ChangeRoomAppearanceEvent.ChangeDirection changeDirection)
        {
            // ForwardDirection selects the modified gradient and BackwardDirection the original.
            // Any other value falls through to the original gradient returned below.
            switch (changeDirection)
            {
                case ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    Debug.Log("Get name text color to Modified");
                    return nameTextColorGradientModified;

                case ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    Debug.Log("Get name text color to Original");
                    return nameTextColorGradientOriginal;
            }

            return nameTextColorGradientOriginal;
        }

        /// <summary>
        /// For example, a ForwardDirection event puts the modified preset on every label in
        /// nameTexts.
        /// </summary>
        void OnRoomAppearanceChanged(ChangeRoomAppearanceEvent theEvent)
        {
            TMP_ColorGradient tempNameTextColorGradient = GetTargetNameTextColor(theEvent.changeDirection);

            for (int index = 0; index < nameTexts.Length; ++index)
            {
                nameTexts[index].colorGradientPreset = tempNameTextColorGradient;
            }
        }
    }
}
