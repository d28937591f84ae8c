// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: the <link> tags of a text (linkInfo, linkCount), found by reading
// the rich-text tags, as TextMesh Pro does when it lays the text out.
using System.Collections.Generic;
using System.Text;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;

        public int linkCount;

        public TMP_LinkInfo[] linkInfo;

        internal TMP_TextInfo(TMP_Text textComponent, string text)
        {
            this.textComponent = textComponent;
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            int visible = 0;
            bool inLink = false;
            TMP_LinkInfo current = new TMP_LinkInfo();
            StringBuilder linkText = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                // Any text between < and > is dropped here as a tag, even one TextMesh Pro does
                // not recognize; TextMesh Pro shows such unknown tags as plain text.
                if (close > i + 1)
                {
                    string tag = text.Substring(i + 1, close - i - 1).Trim();
                    i = close;
                    if (tag.StartsWith("link=") || tag == "link")
                    {
                        inLink = true;
                        current = new TMP_LinkInfo
                        {
                            textComponent = textComponent,
                            linkId = tag.Length > 5 ? tag.Substring(5).Trim().Trim('"', '\'') : string.Empty,
                            linkTextfirstCharacterIndex = visible
                        };
                        linkText.Clear();
                    }
                    else if (tag == "/link" && inLink)
                    {
                        inLink = false;
                        current.linkText = linkText.ToString();
                        current.linkTextLength = linkText.Length;
                        links.Add(current);
                    }
                    continue;
                }
                if (inLink)
                {
                    linkText.Append(text[i]);
                }
                visible++;
            }
            linkInfo = links.ToArray();
            linkCount = linkInfo.Length;
        }
    }
}
