// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: lays its children side by side (positions not computed).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredHeight
        {
            get { return PreferredSize(1, false); }
        }
    }
}
