// Stand-in for Unity's UnityEngine.UI.Selectable: the base of the controls (interactable, the target graphic, and
// selection through EventSystem.current). As in Unity, the target graphic is the object's own Graphic when none is
// set; on a blank object (one standing in for a prefab's) it is an Image, as Unity's default controls have.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        private bool m_Interactable = true;
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null && gameObject != null && gameObject.m_Blank)
                {
                    m_TargetGraphic = GetComponent<Image>();
                }
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        // As Unity: interactable, and no CanvasGroup above it forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
