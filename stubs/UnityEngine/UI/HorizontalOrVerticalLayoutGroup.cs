// Stand-in for Unity's UnityEngine.UI.HorizontalOrVerticalLayoutGroup: spacing and the child control and expand
// settings, kept for the code to read back.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        public bool childForceExpandWidth { get; set; } = true;

        public bool childForceExpandHeight { get; set; } = true;

        public bool childControlWidth { get; set; } = true;

        public bool childControlHeight { get; set; } = true;

        // Children side by side (horizontal) or stacked (vertical), from their RectTransform sizes.
        protected float PreferredSize(int axis, bool isVertical)
        {
            float size = axis == 0 ? padding.horizontal : padding.vertical;
            bool alongAxis = isVertical == (axis == 1);
            float largest = 0f;
            float sum = 0f;
            List<RectTransform> children = rectChildren;
            foreach (RectTransform child in children)
            {
                float childSize = child.rect.size[axis];
                sum += childSize;
                largest = Mathf.Max(largest, childSize);
            }
            if (alongAxis)
            {
                return size + sum + (children.Count > 1 ? spacing * (children.Count - 1) : 0f);
            }
            return size + largest;
        }
    }
}
