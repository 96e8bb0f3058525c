// Stand-in for Unity's event system types (UnityEngine.EventSystems): UIBehaviour, pointer handler interfaces, PointerEventData.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Enabled, on an object active in the scene.
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    // No input module: the host calls these handlers itself with a PointerEventData.
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData { }
}
