// Stand-in for TextMesh Pro's TMPro.TMP_TextUtilities: with no renderer, FindIntersectingLink places the visible
// characters with the plain estimate of UnityEngine.UI.TextSizeEstimate (left to right from the top-left corner of the
// RectTransform, wrapping at its width), and answers the link under the point, or -1.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            RectTransform rectTransform = text == null ? null : text.rectTransform;
            if (rectTransform == null || text.textInfo.linkCount == 0)
            {
                return -1;
            }
            Vector3 local = rectTransform.InverseTransformPoint(position);
            Rect rect = rectTransform.rect;
            float charWidth = text.fontSize * TextSizeEstimate.CharWidth;
            float lineHeight = text.fontSize * TextSizeEstimate.LineHeight;
            if (local.x < rect.xMin || local.x > rect.xMax || local.y > rect.yMax || charWidth <= 0f)
            {
                return -1;
            }
            int column = (int)((local.x - rect.xMin) / charWidth);
            int row = (int)((rect.yMax - local.y) / lineHeight);
            int perLine = rect.width > 0f ? Mathf.Max(1, (int)(rect.width / charWidth)) : int.MaxValue;

            // Walk the visible characters line by line to the one at (column, row).
            int index = 0;
            int line = 0;
            foreach (string textLine in TextSizeEstimate.Lines(text.text))
            {
                int wrapped = Mathf.Max(1, (textLine.Length + perLine - 1) / perLine);
                if (row < line + wrapped)
                {
                    int offset = (row - line) * perLine + column;
                    int lineChars = Mathf.Min(perLine, textLine.Length - (row - line) * perLine);
                    if (column >= lineChars)
                    {
                        return -1;
                    }
                    return LinkAt(text.textInfo, index + offset);
                }
                line += wrapped;
                index += textLine.Length + 1;
            }
            return -1;
        }

        private static int LinkAt(TMP_TextInfo textInfo, int characterIndex)
        {
            for (int i = 0; i < textInfo.linkCount; i++)
            {
                TMP_LinkInfo link = textInfo.linkInfo[i];
                if (characterIndex >= link.linkTextfirstCharacterIndex
                    && characterIndex < link.linkTextfirstCharacterIndex + link.linkTextLength)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
