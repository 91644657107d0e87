using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Table;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the prototype table menu: plain buttons for the table shape and size, preview, share and close,
    /// and text lines for the spawned table, the sharing state and the seats.
    /// </summary>
    public class PrototypeTableMenuView : MenuView
    {
        /// <summary>
        /// Any reference may be left unassigned. Every helper below skips null buttons and texts.
        /// </summary>
        [SerializeField] private Button roundTableButton = null;
        [SerializeField] private Button smallButton = null;
        [SerializeField] private Button mediumButton = null;
        [SerializeField] private Button largeButton = null;
        [SerializeField] private Button auditoriumButton = null;
        [SerializeField] private Button previewTableButton = null;
        [SerializeField] private Button shareTableButton = null;
        [SerializeField] private Button closeTableButton = null;

        [SerializeField] private Text spawnedTableText = null;
        [SerializeField] private Text nowSharingText = null;
        [SerializeField] private Text seatStatusText = null;

        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color highlightColor = Color.yellow;

        /// <summary>
        /// Preview, share and close are shown or hidden, while shape and size options are only made
        /// non-interactable.
        /// </summary>
        public void SetPreviewTableActive(bool active)
        {
            SetButtonActive(previewTableButton, active);
        }

        public void SetShareTableActive(bool active)
        {
            SetButtonActive(shareTableButton, active);
        }

        public void SetCloseTableActive(bool active)
        {
            SetButtonActive(closeTableButton, active);
        }

        public void DisableAllTableOptions()
        {
            SetButtonInteractable(roundTableButton, false);
            SetButtonInteractable(smallButton, false);
            SetButtonInteractable(mediumButton, false);
            SetButtonInteractable(largeButton, false);
            SetButtonInteractable(auditoriumButton, false);
        }

        public void EnableAllTableOptions()
        {
            SetButtonInteractable(roundTableButton, true);
            SetButtonInteractable(smallButton, true);
            SetButtonInteractable(mediumButton, true);
            SetButtonInteractable(largeButton, true);
            SetButtonInteractable(auditoriumButton, true);
        }

        /// <summary>
        /// The round table highlight is separate from the size group and is only turned on here.
        /// </summary>
        public void HighlightRoundTableButton()
        {
            SetHighlight(roundTableButton, true);
        }

        public void HighlightSmallButton()
        {
            HighlightSizeButton(smallButton);
        }

        public void HighlightMediumButton()
        {
            HighlightSizeButton(mediumButton);
        }

        public void HighlightLargeButton()
        {
            HighlightSizeButton(largeButton);
        }

        public void HighlightAuditoriumButton()
        {
            HighlightSizeButton(auditoriumButton);
        }

        /// <summary>
        /// If either the shape or the size is NotDefined, "No table" is shown. The enums print by
        /// name. The owner's name falls back to the raw id when the lookup fails.
        /// </summary>
        public void SetSpawnedTableMessage(TableShape tableShape, TableSize tableSize, string ownerId)
        {
            if (spawnedTableText == null)
            {
                return;
            }
            if (tableShape == TableShape.NotDefined || tableSize == TableSize.NotDefined)
            {
                spawnedTableText.text = "No table";
                return;
            }
            string ownerName;
            if (!MenuUtil.GetUserNameById(ownerId, out ownerName))
            {
                ownerName = ownerId;
            }
            spawnedTableText.text = string.Format("Table: {0} {1}, by {2}", tableShape, tableSize, ownerName);
        }

        public void SetNowSharingMessage(bool isSharing)
        {
            if (nowSharingText != null)
            {
                nowSharingText.text = isSharing ? "Now sharing" : "Not shared";
            }
        }

        /// <summary>
        /// A null list clears the text. Null entries count toward the total but never as occupied,
        /// e.g. four entries with two occupied and one null give "Seats: 2/4 occupied".
        /// </summary>
        public void SetSeatStatusMessage(List<Seat> seats)
        {
            if (seatStatusText == null)
            {
                return;
            }
            if (seats == null)
            {
                seatStatusText.text = string.Empty;
                return;
            }
            int occupied = 0;
            foreach (Seat seat in seats)
            {
                if (seat != null && seat.IsOccupied)
                {
                    occupied++;
                }
            }
            seatStatusText.text = string.Format("Seats: {0}/{1} occupied", occupied, seats.Count);
        }

        /// <summary>
        /// Exactly the target size button gets the highlight color and the other three get the
        /// normal color. A target outside the group leaves all four normal.
        /// </summary>
        private void HighlightSizeButton(Button target)
        {
            SetHighlight(smallButton, target == smallButton);
            SetHighlight(mediumButton, target == mediumButton);
            SetHighlight(largeButton, target == largeButton);
            SetHighlight(auditoriumButton, target == auditoriumButton);
        }

        private void SetHighlight(Button button, bool highlight)
        {
            if (button != null && button.image != null)
            {
                // The colors come from the inspector, white and yellow by default.
                button.image.color = highlight ? highlightColor : normalColor;
            }
        }

        private static void SetButtonActive(Button button, bool active)
        {
            if (button != null)
            {
                button.gameObject.SetActive(active);
            }
        }

        private static void SetButtonInteractable(Button button, bool interactable)
        {
            if (button != null)
            {
                button.interactable = interactable;
            }
        }
    }
}
