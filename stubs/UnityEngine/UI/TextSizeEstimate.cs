// Stand-in for the text measuring of Unity's Text and of TextMesh Pro (internal helper): with no font renderer, a plain
// estimate from the visible characters (rich-text tags left out) and the font size.
using System;
using System.Text;

namespace UnityEngine.UI
{
    internal static class TextSizeEstimate
    {
        // Average glyph advance and line height, as fractions of the font size.
        internal const float CharWidth = 0.5f;
        internal const float LineHeight = 1.2f;

        internal static string VisibleText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            StringBuilder visible = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close > i + 1)
                {
                    i = close;
                    continue;
                }
                visible.Append(text[i]);
            }
            return visible.ToString();
        }

        internal static string[] Lines(string text)
        {
            return VisibleText(text).Split('\n');
        }

        internal static float Width(string text, float fontSize)
        {
            int longest = 0;
            foreach (string line in Lines(text))
            {
                longest = Math.Max(longest, line.Length);
            }
            return longest * fontSize * CharWidth;
        }

        // Lines wider than wrapWidth (when above zero) wrap onto more lines.
        internal static float Height(string text, float fontSize, float wrapWidth)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0f;
            }
            int lines = 0;
            foreach (string line in Lines(text))
            {
                lines += LinesFor(line.Length, fontSize, wrapWidth);
            }
            return lines * fontSize * LineHeight;
        }

        internal static int LinesFor(int characters, float fontSize, float wrapWidth)
        {
            float width = characters * fontSize * CharWidth;
            if (wrapWidth <= 0f || width <= wrapWidth)
            {
                return 1;
            }
            return (int)Math.Ceiling(width / wrapWidth);
        }

        internal static float WrapWidth(RectTransform rectTransform)
        {
            return rectTransform == null ? 0f : rectTransform.rect.width;
        }
    }
}
