/*
 * Describes an object the tutorial pointer should point at and turns its position into the
 * coordinates the pointer is placed at.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
  public class PointerTargetEntity {
    public PointerTargetEntity(int id, GameObject sender, bool isWorldSpace = false, bool isReversed = false) {
      Id = id;
      SenderGameobject = sender;
      IsWorldSpace = isWorldSpace;
      Reversed = isReversed;
    }

    public int Id {
      get; set;
    }

    public GameObject SenderGameobject {
      get; set;
    }

    public bool IsWorldSpace {
      get; set;
    }

    public bool Reversed {
      get; set;
    }

    /// <summary>
    /// World-space targets are projected to screen coordinates through the main camera; without a
    /// main camera, or for other targets, the raw transform position is returned.
    /// </summary>
    public Vector3 PointerPosition {
      get {
        Vector3 result = SenderGameobject.transform.position;

        if (IsWorldSpace && (null != Camera.main)) {
          result = Camera.main.WorldToScreenPoint(SenderGameobject.transform.position);
        }

        return result;
      }
    }
  }
}
