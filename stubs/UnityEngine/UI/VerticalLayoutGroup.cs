// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup: stacks its children (positions not computed).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredHeight
        {
            get { return PreferredSize(1, true); }
        }
    }
}
