// Stand-in for Unity's UnityEngine.UI.Graphic: the base of the drawn UI elements (colour, material, raycast target,
// RectTransform). Nothing is drawn: the values are kept for the code to read back.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultGraphicMaterial;

        private Color m_Color = Color.white;
        private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // As in Unity, a graphic with no material of its own uses the shared default UI material.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (defaultGraphicMaterial == null)
                {
                    defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                }
                return defaultGraphicMaterial;
            }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            // Null here on a plain Transform; in Unity a Graphic always has a RectTransform.
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize() { }
    }
}
