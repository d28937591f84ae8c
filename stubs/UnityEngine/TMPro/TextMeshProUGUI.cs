// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: the UI text component (all of it is in TMP_Text).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
