// Stand-in for UnityEngine.EventSystems: the pointer interfaces and PointerEventData; a host presses an object by calling its handlers.
namespace UnityEngine.EventSystems
{
  public interface IPointerDownHandler
  {
    void OnPointerDown(PointerEventData eventData);
  }

  public interface IPointerUpHandler
  {
    void OnPointerUp(PointerEventData eventData);
  }

  public interface IPointerEnterHandler
  {
    void OnPointerEnter(PointerEventData eventData);
  }

  public class PointerEventData
  {
    public PointerEventData(EventSystem eventSystem)
    {
    }

    public GameObject pointerEnter { get; set; }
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
