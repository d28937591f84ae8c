// Stand-in for TextMesh Pro's TMPro.TMP_LinkInfo: one <link="ID">text</link> of a text, its ID and its text.
namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;

        // The link's visible characters: the index of the first (rich-text tags not counted) and how many.
        internal int linkTextfirstCharacterIndex;
        internal int linkTextLength;

        internal string linkId;
        internal string linkText;

        public string GetLinkID()
        {
            return linkId ?? string.Empty;
        }

        public string GetLinkText()
        {
            return linkText ?? string.Empty;
        }
    }
}
