/*
 * Fills one row of a recycling list from an ItemFileData and sizes its description to fit. The row
 * stores its position in the list, shows the name and description, and takes the data's background
 * colour. It keeps the click handler it was given and passes itself back when clicked, so the
 * owner can look up the row by its index.
 */
using System;
using PolyAndCode.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DemoVVHRecyclableScrollRect
{
    public class CommonScrollRectCell : MonoBehaviour, ICell
    {
        /// <summary>
        /// Index within the list's current item range, not within the whole data list; the owner
        /// adds its own offset to get the data index.
        /// </summary>
        public int Index;

        [SerializeField]
        private TextMeshProUGUI textName;

        [SerializeField]
        private TextMeshProUGUI textDescription;

        [SerializeField]
        private Image background;

        [SerializeField]
        private HorizontalOrVerticalLayoutGroup itemContentLayoutGroup;

        /// <summary>
        /// Chooses the sizing rule: vertical rows grow with line count, horizontal rows grow with
        /// character count.
        /// </summary>
        [SerializeField]
        private bool isVertical = true;

        private Action<CommonScrollRectCell> onClick;

        public void ConfigureCell(ItemFileData fileData, int cellIndex, Action<CommonScrollRectCell> onClickFunction)
        {
            Index = cellIndex;
            textName.text = fileData.name;
            // Also renames the GameObject, so in the hierarchy each row shows the name of the item
            // it holds.
            name = fileData.name;
            textDescription.text = fileData.description;
            onClick = onClickFunction;

            background.color = fileData.background;
            // Forces TextMeshPro to lay out the new text now, so textInfo.lineCount below counts
            // the new description rather than the previous one.
            textDescription.ForceMeshUpdate();
            if (isVertical)
            {
                var descRectTrans = textDescription.GetComponent<RectTransform>();
                // Height is 16 units per rendered line: "aaa\nbbb" gives 2 lines and a height of
                // 32, and an empty description gives 0.
                descRectTrans.sizeDelta = new Vector2(descRectTrans.sizeDelta.x, 16 * textDescription.textInfo.lineCount);

                if (itemContentLayoutGroup)
                {
                    // Rows with a description get 5 padding above and below, and rows without one
                    // get 10, which keeps empty rows from looking cramped.
                    if (textDescription.textInfo.lineCount > 0)
                    {
                        itemContentLayoutGroup.padding.top = 5;
                        itemContentLayoutGroup.padding.bottom = 5;
                    }
                    else
                    {
                        itemContentLayoutGroup.padding.top = 10;
                        itemContentLayoutGroup.padding.bottom = 10;
                    }
                }
            }
            else
            {
                var descRectTrans = textDescription.GetComponent<RectTransform>();
                // Width is 10 units per character: "aaa bbb" has 7 characters and a width of 70.
                descRectTrans.sizeDelta = new Vector2(fileData.description.Length * 10, descRectTrans.sizeDelta.y);

            }
        }

        public void OnClick()
        {
            onClick?.Invoke(this);
        }
    }
}
