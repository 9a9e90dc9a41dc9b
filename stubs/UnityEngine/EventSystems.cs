// Stand-in for UnityEngine.EventSystems: the pointer interfaces and PointerEventData; a host presses an object by calling its handlers.
namespace UnityEngine.EventSystems
{
  public interface IEventSystemHandler
  {
  }

  public interface IPointerDownHandler : IEventSystemHandler
  {
    void OnPointerDown(PointerEventData eventData);
  }

  public interface IPointerUpHandler : IEventSystemHandler
  {
    void OnPointerUp(PointerEventData eventData);
  }

  public interface IPointerEnterHandler : IEventSystemHandler
  {
    void OnPointerEnter(PointerEventData eventData);
  }

  public class BaseEventData
  {
    public BaseEventData(EventSystem eventSystem)
    {
    }
  }

  public class PointerEventData : BaseEventData
  {
    public PointerEventData(EventSystem eventSystem) : base(eventSystem)
    {
    }

    public GameObject pointerEnter { get; set; }
    public Vector2 position { get; set; }
  }

  public class EventSystem : MonoBehaviour
  {
    public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }

    public bool IsPointerOverGameObject() { return false; }
  }

  public class StandaloneInputModule : MonoBehaviour
  {
  }
}
