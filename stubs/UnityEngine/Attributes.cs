// Stand-in for Unity's script attributes: SerializeField, Header, ContextMenu, RequireComponent, FormerlySerializedAs.
using System;

namespace UnityEngine
{
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class HeaderAttribute : Attribute
  {
    public HeaderAttribute(string header)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public sealed class ContextMenu : Attribute
  {
    public ContextMenu(string itemName)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    public Type m_Type0;

    public RequireComponent(Type requiredComponent)
    {
      m_Type0 = requiredComponent;
    }
  }
}

namespace UnityEngine.Serialization
{
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class FormerlySerializedAsAttribute : Attribute
  {
    public FormerlySerializedAsAttribute(string oldName)
    {
    }
  }
}

namespace UnityEngine.Assertions
{
  /// <summary>
  /// Holds no methods in this stub, unlike Unity's Assert class with IsTrue, AreEqual and similar
  /// checks.
  /// </summary>
  public static class Assert
  {
  }
}
