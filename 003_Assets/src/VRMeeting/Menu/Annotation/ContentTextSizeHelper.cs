/*
 * Estimates the width and height of a background box for an annotation's TextMeshPro text. Text
 * under a Chinese, Japanese or Korean language code where ASCII letters and digits don't reach
 * half the length, as IsMoreThanHalfLetterOrDigit counts them, is sized as a fixed grid of square
 * characters, seven per line. All other text is measured from its laid-out characters to find the
 * total span, the longest word and the tallest character, and a line count follows from those. The
 * minimum line width and the tallest height are fields that only grow, so they carry over between
 * calls on the same instance.
 */
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using VRPrototype;
using VRPrototype.VoiceRecognition;
using LanguageCode = VRPrototype.VoiceRecognition.Definitions.LanguageCode;

namespace VRMeeting.Menu.Annotation
{
    /// <summary>
    /// 用于根据文本内容的长度，生成对应的文本背景长度。
    /// </summary>
    public class ContentTextSizeHelper
    {
        /// <summary>
        /// Line width in the measuring branch; it starts at 1 and is raised to twice the longest
        /// word plus 0.25 when that is larger, never lowered.
        /// </summary>
        private float minContentTextWidth = 1;

        /// <summary>
        /// Tallest character height seen so far; it starts at 0.05 and only grows.
        /// </summary>
        private float maxCharHeight = 0.05f;

        /// <summary>
        /// Extra height added for each gap between two lines.
        /// </summary>
        private float charHeightCorrection = 0.08f;

        /// <summary>
        /// Added to the measured text span before the span is split into lines.
        /// </summary>
        private float totalWidthCorrection = 0.25f;

        public Vector2 CalculateContentTextSize(TextMeshPro inContentText, LanguageCode inLangCode)
        {
            // Count of characters TextMeshPro laid out, so it reflects the text's last layout; the
            // square-character branch uses text.Length instead.
            int usefulCharacterNum = inContentText.textInfo.characterCount;
            Debug.Log("[ContentTextSizeHelper::CalculateContentTextSize] Language : " + inLangCode.ToString());
            bool tempUseSquareCharMethod = false;
            if (LanguageCode.zh_CN == inLangCode || LanguageCode.zh_TW == inLangCode ||
                LanguageCode.ja_JP == inLangCode || LanguageCode.ko_KR == inLangCode)
            {
                if (IsMoreThanHalfLetterOrDigit(inContentText.text))
                {
                    tempUseSquareCharMethod = false;
                }
                else
                {
                    tempUseSquareCharMethod = true;
                }
            }
            else
            {
                tempUseSquareCharMethod = false;
            }

            Debug.Log("[ContentTextSizeHelper::CalculateContentTextSize] tempUseSquareCharMethod : " +
                      tempUseSquareCharMethod.ToString());
            // 如果语言是中文或者是日文或者是韩文，且文本内容没有一半是英文或者数字的话，就按照默认是方形汉字的方法来计算文本背景的长宽。
            if (tempUseSquareCharMethod)
            {
                int numOfCharInOneLine = 7;
                const float widthOfSquareChar = 0.155f;
                const float heightOfSquareChar = 0.16f;
                // Integer division plus one extra line: 10 characters give 10 / 7 = 1, so 2 lines
                // and height 0.32; exactly 14 give 3 lines, and empty text still gives 1. The
                // width is always 7 × 0.155 = 1.085.
                int numOfLine = Mathf.FloorToInt(inContentText.text.Length / numOfCharInOneLine) + 1;
                float tempBgWidth = widthOfSquareChar * numOfCharInOneLine;
                float tempBgHeight = heightOfSquareChar * numOfLine;
                return new Vector2(tempBgWidth, tempBgHeight);
            }
            else
            {
                float tempWidth = 0f;
                // Starts at 0.01, so the longest word width is at least that even when no word is
                // measured.
                float tempLongestWordWidth = 0.01f;
                float wordMinX = 0f;
                float wordMaxX = 0f;
                float firstCharStartingPointX = 0f;
                string tempWord = ""; //用于存储上一个空格与这一个空格之间的一串字符组成的单词
                for (int i = 0; i < usefulCharacterNum; i++)
                {
                    // The loop only covers laid-out characters. With none, wordMaxX and the start
                    // point stay 0, so the total width is just the 0.25 correction and the result
                    // is one line.
                    TMP_CharacterInfo charInfo = inContentText.textInfo.characterInfo[i];
                    // 计算当前字符的高，如果大于记录的maxCharHeight，就会将maxCharHeight设为当前字符的高度
                    float charHeight = charInfo.topLeft.y - charInfo.bottomRight.y;
                    if (charHeight > maxCharHeight)
                    {
                        maxCharHeight = charHeight;
                    }

                    // 如果是第一个字符，就记录整段文字的起始位置
                    if (i == 0)
                    {
                        firstCharStartingPointX = charInfo.topLeft.x;
                    }

                    // 如果当前字符是空格，或者当前字符是最后一个字符
                    if (charInfo.character == ' ' || i == usefulCharacterNum - 1)
                    {
                        // 如果当前字符是最后一个字符，就要将wordMaxX设为最后一个字符的topRight.x来计算长度
                        if (i == usefulCharacterNum - 1)
                        {
                            // Only the last character sets wordMaxX, using its right edge, so the
                            // total span runs from the first character's left edge to the last
                            // one's right edge.
                            wordMaxX = charInfo.topRight.x;
                        }

                        // 计算当前单词的长度
                        float tempWordLength = (charInfo.topLeft.x - wordMinX);
                        // The width just computed runs from the word's first left edge to the
                        // current character's left edge. At a space it covers the word; at the
                        // last character it leaves out that character's own width.
                        Debug.Log("[ContentTextSizeHelper::CalculateContentTextSize] Word : " + tempWord +
                                  "  width : " +
                                  tempWordLength.ToString());
                        tempWord = "";
                        // 如果当前的单词长度大于记录的单词长度，就替换之
                        if (tempWordLength > tempLongestWordWidth)
                        {
                            tempLongestWordWidth = tempWordLength;
                        }
                    }
                    else
                    {
                        // 如果上一段紧挨着的字符串为空，并且当前字符是单词的起始字符，就记录单词的起始位置
                        if (string.IsNullOrEmpty(tempWord))
                        {
                            // A word's start is taken at its first non-space character after a
                            // space.
                            wordMinX = charInfo.topLeft.x;
                        }
                        tempWord += charInfo.character.ToString();
                    }
                }

                tempWidth = wordMaxX - firstCharStartingPointX + totalWidthCorrection;
                Debug.Log("[ContentTextSizeHelper::CalculateContentTextSize] total width :" + tempWidth.ToString() +
                          ", tempLongestWordWidth : " +
                          tempLongestWordWidth.ToString());

                int numOfLine = 1;
                // Text no wider than the current line width stays on one line, and the line width
                // is left unchanged.
                if (tempWidth > minContentTextWidth) //判断默认长度是否大于一行字最低限制长度
                {
                    if (minContentTextWidth < tempLongestWordWidth * 2 + 0.25f)
                    {
                        minContentTextWidth = tempLongestWordWidth * 2 + 0.25f; //修改行最低长度
                    }

                    // Example: a total width of 3.0 and a longest word of 0.6 raise the line width
                    // to 1.45, so CeilToInt(3.0 / 1.45) = 3 lines.
                    numOfLine = Mathf.CeilToInt(tempWidth / minContentTextWidth);
                }

                Debug.Log("[ContentTextSizeHelper::CalculateContentTextSize] Num of line : " + numOfLine.ToString() +
                          ", width : " + minContentTextWidth.ToString() + ", char height :" + maxCharHeight.ToString());
                // Adds a 1.3 margin to the width and a 1.2 margin to the height of lines plus
                // gaps. Continuing the example with a tallest character of 0.1, the size is
                // (1.885, (0.3 + 0.16) × 1.2 = 0.552).
                return new Vector2(minContentTextWidth * 1.3f,
                    (numOfLine * maxCharHeight + (numOfLine - 1) * charHeightCorrection) * 1.2f);
            }
        }

        /// <summary>
        /// 用于判断文本内容中英文或者数字的字符数是否过半
        /// </summary>
        /// <param name="inContentText"></param>
        private bool IsMoreThanHalfLetterOrDigit(string inContentText)
        {
            Debug.Log("[ContentTextSizeHelper][IsMoreThanHalfLetterOrDigit][Enter]");
            int tempCharNum = inContentText.Length;
            char[] inContentTextArray = inContentText.ToCharArray();
            int tempDigitalNum = 0;
            Debug.Log("[ContentTextSizeHelper][IsMoreThanHalfLetterOrDigit] Char num : "+tempCharNum.ToString());
            // Counts every character char.IsDigit accepts (any Unicode decimal digit) plus ASCII
            // letters only; CJK characters never count.
            for (int i = 0; i < inContentTextArray.Length; i++)
            {
                if (char.IsDigit(inContentTextArray[i]))
                {
                    tempDigitalNum++;
                }
                else if('a' <= inContentTextArray[i] && inContentTextArray[i] <= 'z' || 'A' <= inContentTextArray[i] && inContentTextArray[i] <= 'Z')
                {
                    tempDigitalNum++;
                }
            }
            Debug.Log("[ContentTextSizeHelper][IsMoreThanHalfLetterOrDigit] Digital num : "+tempDigitalNum.ToString());
            // Uses integer half: 5 characters need only 2 (5 / 2 = 2), and an empty string returns
            // true because 0 >= 0.
            if (tempDigitalNum >= tempCharNum / 2)
            {
                return true;
            }

            return false;
        }
    }
}
