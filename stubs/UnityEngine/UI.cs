// Stand-in for UnityEngine.UI: controls are plain components that keep their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
  public sealed class Canvas : Behaviour
  {
  }

  public class RectOffset
  {
    public int left { get; set; }
    public int right { get; set; }
    public int top { get; set; }
    public int bottom { get; set; }
  }

  public static class RectTransformUtility
  {
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
    {
      // The camera is ignored and true is always returned. Unity projects through the camera and
      // returns false when the ray misses the rectangle's plane.
      localPoint = rect.InverseTransformPoint(screenPoint);
      return true;
    }
  }

  public sealed class CanvasGroup : Component
  {
    public float alpha { get; set; } = 1f;
    public bool blocksRaycasts { get; set; } = true;
    public bool interactable { get; set; } = true;
  }
}

namespace UnityEngine.UI
{
  public abstract class Graphic : MonoBehaviour
  {
    public virtual Color color { get; set; } = Color.white;
    public virtual Material material { get; set; }

    /// <summary>
    /// Does nothing here; Unity fades the graphic's alpha over the duration.
    /// </summary>
    public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
    {
    }
  }

  public abstract class MaskableGraphic : Graphic
  {
  }

  public class Text : MaskableGraphic
  {
    public virtual string text { get; set; } = "";
  }

  public class Image : MaskableGraphic
  {
    public Sprite sprite { get; set; }
    public float fillAmount { get; set; } = 1f;

    public void SetNativeSize()
    {
    }
  }

  public class RawImage : MaskableGraphic
  {
    public Texture texture { get; set; }
  }

  public class Selectable : MonoBehaviour
  {
    public bool interactable { get; set; } = true;

    public virtual void Select()
    {
    }
  }

  public class Button : Selectable
  {
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
  }

  public class Toggle : Selectable
  {
    public class ToggleEvent : UnityEvent<bool>
    {
    }

    private bool value;

    public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

    public bool isOn
    {
      get { return value; }
      set
      {
        if (this.value == value) return;
        this.value = value;
        onValueChanged.Invoke(value);
      }
    }
  }

  public class Slider : Selectable
  {
    public float value { get; set; }
  }

  public class InputField : Selectable
  {
    public string text { get; set; } = "";

    public void ActivateInputField()
    {
    }
  }

  public class ScrollRect : MonoBehaviour
  {
  }

  public class GridLayoutGroup : MonoBehaviour
  {
    public Vector2 cellSize { get; set; } = new Vector2(100, 100);
    public Vector2 spacing { get; set; }
    public RectOffset padding { get; set; } = new RectOffset();

    public void SetLayoutVertical() {}
  }

  public class Shadow : MonoBehaviour
  {
    public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
  }

  public class Outline : Shadow
  {
  }
}
