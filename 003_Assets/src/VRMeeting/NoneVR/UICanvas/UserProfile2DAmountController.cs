using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    // The "+N" icon after the last visible user profile; clicking it opens the full user list.
    public class UserProfile2DAmountController : MonoBehaviour
    {
        [SerializeField] private TMP_Text amountText = null;
        [SerializeField] private Button button = null;

        public Action clickCb = null;

        private int amount = 0;

        public int Amount => amount;

        private void Awake()
        {
            // Falls back to a Button on the same object when none is assigned in the inspector.
            if (button == null)
            {
                button = GetComponent<Button>();
            }
            if (button != null)
            {
                button.onClick.AddListener(OnClick);
            }
        }

        public void SetAmount(int value)
        {
            // Negative counts show as "+0", never with a minus sign.
            amount = Mathf.Max(0, value);
            if (amountText != null)
            {
                amountText.text = "+" + amount;
            }
        }

        public void OnClick()
        {
            // Does nothing when no click callback is set.
            clickCb?.Invoke();
        }
    }
}
