// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup: cell size, spacing and column or row constraint;
// preferredHeight is the height of the rows that its active children fill.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        private int m_ConstraintCount = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; } = Vector2.zero;

        public Constraint constraint { get; set; } = Constraint.Flexible;

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); }
        }

        public override float preferredHeight
        {
            get
            {
                int count = rectChildren.Count;
                int rows;
                if (constraint == Constraint.FixedColumnCount)
                {
                    rows = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
                }
                else if (constraint == Constraint.FixedRowCount)
                {
                    rows = m_ConstraintCount;
                }
                else
                {
                    // As Unity's flexible grid: as many columns as fit the width, then the rows they need.
                    float width = ((RectTransform)transform).rect.width;
                    int columns = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
                    rows = Mathf.CeilToInt(count / (float)columns);
                }
                return padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
            }
        }
    }
}
