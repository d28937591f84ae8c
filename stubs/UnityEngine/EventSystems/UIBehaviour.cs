// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with the lifecycle
// methods they override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
