// Stand-in for Unity's UnityEngine.UI.LayoutGroup: the padding and child alignment of a layout group. Children are
// not moved; preferredHeight is worked out from the active children's sizes.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;

        public virtual float preferredHeight
        {
            get { return padding.vertical; }
        }

        // The active child RectTransforms, as Unity's layout groups take them.
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> children = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    RectTransform child = transform.GetChild(i) as RectTransform;
                    if (child != null && child.gameObject.activeInHierarchy)
                    {
                        children.Add(child);
                    }
                }
                return children;
            }
        }
    }
}
