// Stand-in for Unity's Transform and RectTransform: the hierarchy plus local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Transform : Component, IEnumerable
  {
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 lp;
    internal Quaternion lr = Quaternion.identity;
    internal Vector3 ls = Vector3.one;

    public Transform parent { get { return parentT; } set { SetParent(value); } }
    public Transform root { get { return parentT == null ? this : parentT.root; } }
    public int childCount { get { return children.Count; } }

    public Vector3 localPosition { get { return lp; } set { lp = value; } }
    public Quaternion localRotation { get { return lr; } set { lr = value; } }
    public Vector3 localScale { get { return ls; } set { ls = value; } }
    public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

    public Vector3 position
    {
      get { return parentT == null ? lp : parentT.TransformPoint(lp); }
      set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
      get { return parentT == null ? lr : parentT.rotation * lr; }
      set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
    }

    public Vector3 lossyScale
    {
      get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); }
    }

    public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
    public Vector3 right { get { return rotation * Vector3.right; } }
    public Vector3 up { get { return rotation * Vector3.up; } }

    public Vector3 TransformPoint(Vector3 p)
    {
      return position + rotation * Vector3.Scale(lossyScale, p);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
      var s = lossyScale;
      var v = Quaternion.Inverse(rotation) * (p - position);
      return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
    }

    public void SetParent(Transform p)
    {
      SetParent(p, true);
    }

    public void SetParent(Transform p, bool worldPositionStays)
    {
      if (p == parentT) return;
      var pos = position;
      var rot = rotation;
      var scale = lossyScale;
      Engine.Reparent(gameObject, p);
      if (!worldPositionStays) return;
      position = pos;
      rotation = rot;
      var ps = parentT == null ? Vector3.one : parentT.lossyScale;
      ls = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
    }

    public Transform GetChild(int index)
    {
      return children[index];
    }

    /// <summary>
    /// A root always reports index 0 here, and SetSiblingIndex leaves a root unmoved. Unity orders
    /// root objects among the roots of their scene.
    /// </summary>
    public int GetSiblingIndex()
    {
      return parentT == null ? 0 : parentT.children.IndexOf(this);
    }

    public void SetSiblingIndex(int index)
    {
      if (parentT == null) return;
      var list = parentT.children;
      list.Remove(this);
      list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }

    public void SetAsLastSibling()
    {
      SetSiblingIndex(int.MaxValue);
    }

    public Transform Find(string n)
    {
      var t = this;
      foreach (var part in n.Split('/'))
      {
        t = t.children.Find(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }

    public void LookAt(Transform target)
    {
      LookAt(target.position);
    }

    public void LookAt(Vector3 worldPosition)
    {
      var d = worldPosition - position;
      if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
    }

    public void Rotate(Vector3 eulers)
    {
      lr = lr * Quaternion.Euler(eulers);
    }

    public IEnumerator GetEnumerator()
    {
      return children.ToArray().GetEnumerator();
    }

    internal virtual void CopyFrom(Transform t)
    {
      lp = t.lp;
      lr = t.lr;
      ls = t.ls;
    }
  }

  public sealed class RectTransform : Transform
  {
    public enum Axis { Horizontal, Vertical }

    public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

    public Rect rect
    {
      get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
    }

    /// <summary>
    /// sizeDelta is set straight to size. This matches Unity only when both anchors coincide on
    /// that axis, because Unity derives sizeDelta from the anchor span.
    /// </summary>
    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
      var s = sizeDelta;
      if (axis == Axis.Horizontal) s.x = size;
      else s.y = size;
      sizeDelta = s;
    }

    internal override void CopyFrom(Transform t)
    {
      base.CopyFrom(t);
      var r = t as RectTransform;
      if (r == null) return;
      sizeDelta = r.sizeDelta;
      pivot = r.pivot;
    }
  }
}
