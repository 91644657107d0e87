// Stand-in for TextMesh Pro's layout data (TMPro: TMP_TextInfo, TMP_CharacterInfo, TMP_LinkInfo, TMP_MeshInfo, TMP_TextUtilities).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount = 1;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = Array.Empty<TMP_CharacterInfo>();
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();
        public TMP_MeshInfo[] meshInfo = Array.Empty<TMP_MeshInfo>();

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        public void Clear()
        {
            characterCount = spriteCount = spaceCount = wordCount = linkCount = lineCount = 0;
            pageCount = 1;
            characterInfo = Array.Empty<TMP_CharacterInfo>();
            linkInfo = Array.Empty<TMP_LinkInfo>();
            meshInfo = Array.Empty<TMP_MeshInfo>();
        }

        internal void AddLink(TMP_LinkInfo link)
        {
            var list = new List<TMP_LinkInfo>(linkInfo) { link };
            linkInfo = list.ToArray();
            linkCount = linkInfo.Length;
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int stringLength;
        public int lineNumber;
        public int pageNumber;
        public int vertexIndex;
        public int materialReferenceIndex;
        public bool isVisible;
        public float pointSize;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float baseLine;
        public float descender;
        public float scale;
        public Color32 color;
        public Vector3 topLeft;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public FontStyles style;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private string m_LinkId;
        private string m_LinkText;

        internal TMP_LinkInfo(TMP_Text textComponent, string id, int firstCharacter, int length, string linkText)
        {
            this.textComponent = textComponent;
            m_LinkId = id ?? string.Empty;
            m_LinkText = linkText ?? string.Empty;
            hashCode = m_LinkId.GetHashCode();
            linkIdFirstCharacterIndex = 0;
            linkIdLength = m_LinkId.Length;
            linkTextfirstCharacterIndex = firstCharacter;
            linkTextLength = length;
        }

        public string GetLinkID() => m_LinkId ?? string.Empty;
        public string GetLinkText() => m_LinkText ?? string.Empty;
    }

    public struct TMP_MeshInfo
    {
        public int vertexCount;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float lineHeight;
    }

    public static class TMP_TextUtilities
    {
        /// The text is laid out in the component's local space (see TMP_Text); the position is taken in that space
        /// relative to the component's world position, since nothing is projected on a screen here.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null) return -1;
            var info = text.textInfo;
            Vector3 origin = text.transform != null ? text.transform.position : Vector3.zero;
            Vector3 local = position - origin;
            for (int i = 0; i < info.linkCount; i++)
            {
                var link = info.linkInfo[i];
                for (int j = 0; j < link.linkTextLength; j++)
                {
                    int k = link.linkTextfirstCharacterIndex + j;
                    if (k >= info.characterInfo.Length) break;
                    var c = info.characterInfo[k];
                    if (local.x >= c.bottomLeft.x && local.x <= c.topRight.x && local.y >= c.bottomLeft.y && local.y <= c.topRight.y) return i;
                }
            }
            return -1;
        }

        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            if (text == null) return -1;
            var info = text.textInfo;
            Vector3 origin = text.transform != null ? text.transform.position : Vector3.zero;
            Vector3 local = position - origin;
            for (int i = 0; i < info.characterCount; i++)
            {
                var c = info.characterInfo[i];
                if (visibleOnly && !c.isVisible) continue;
                if (local.x >= c.bottomLeft.x && local.x <= c.topRight.x && local.y >= c.bottomLeft.y && local.y <= c.topRight.y) return i;
            }
            return -1;
        }
    }
}
