// Stand-in for Unity's UnityEngine.UI.Image: keeps its sprite and fill amount; SetNativeSize sizes the RectTransform
// to the sprite's pixel size.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override void SetNativeSize()
        {
            if (sprite == null || rectTransform == null)
            {
                return;
            }
            Rect spriteRect = sprite.rect;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Unlike Unity, the size is not divided by the image's pixelsPerUnit.
            rectTransform.sizeDelta = new Vector2(spriteRect.width, spriteRect.height);
        }
    }
}
