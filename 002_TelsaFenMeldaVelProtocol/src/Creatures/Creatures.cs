/*
 * Defines four Thrift structs for creatures and moves them through a TProtocol. A creature list
 * holds creature records. Each record may carry a spec made of two character structs and a claim
 * that points at a marker struct. Read walks the incoming fields by numeric ID until a stop
 * marker, creates each nested struct and hands off to that struct's own Read. Write emits only
 * fields whose __isset flag is set and whose reference is non-null, then a stop marker. Every Read
 * and Write raises the protocol's recursion depth on entry and lowers it in a finally block, so
 * nested structs count against one shared depth for the whole call tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Creatures
{
  /// <summary>
  /// A creature record on the wire has field 1 id (i64), 2 typeId (i32), 3 a spec struct, 4 a list
  /// of i64 abilities and 5 a claim struct. Field numbers, not names, tie writer and reader
  /// together, so changing a number breaks exchange with peers that use the old numbering.
  /// </summary>
  [Serializable]
  public class CreatureEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Backing fields should be reached only through the properties. Assigning them directly skips
    /// the __isset flags, and the value is then left out of Write and ToString.
    /// </summary>
    private long _id;
    private int _typeId;
    private CreatureSpecEntity _spec;
    private List<long> _activeAbilities;
    private CreatureClaimEntity _currentClaim;

    /// <summary>
    /// Every setter raises its flag, even for 0 or null. Setting Id = 0 therefore sends an explicit
    /// 0, while an Id that was never assigned is omitted.
    /// </summary>
    public long Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public int TypeId { get { return _typeId; } set { __isset.typeId = true; this._typeId = value; } }
    public CreatureSpecEntity Spec { get { return _spec; } set { __isset.spec = true; this._spec = value; } }
    public List<long> ActiveAbilities { get { return _activeAbilities; } set { __isset.activeAbilities = true; this._activeAbilities = value; } }
    public CreatureClaimEntity CurrentClaim { get { return _currentClaim; } set { __isset.currentClaim = true; this._currentClaim = value; } }

    /// <summary>
    /// There is one flag per field, and all are false after construction. Read raises a flag only
    /// when a field of the expected type arrives, so after Read a false flag means the field was
    /// absent or had the wrong wire type.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, typeId, spec, activeAbilities, currentClaim; }

    public CreatureEntity() { }

    public void Read(TProtocol iprot)
    {
      // Counts this struct against the protocol's nesting limit. The finally below restores the
      // depth even when reading throws, so a failed read does not leave the shared counter raised.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        // Fields may arrive in any order or be missing. The loop ends only on the stop field that
        // the peer's Write emits.
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // A known ID with an unexpected wire type is skipped rather than misread, which keeps
            // the stream aligned for the next field. For example, an id sent as i32 leaves Id at 0
            // with its flag false.
            case 1: if (field.Type == TType.I64) { Id = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { TypeId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // A fresh Spec is built for each occurrence, so if field 3 appears twice the second
            // value replaces the first.
            case 3: if (field.Type == TType.Struct) { Spec = new CreatureSpecEntity(); Spec.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4:
              if (field.Type == TType.List) {
                // The list is rebuilt rather than appended to. A count of 0 gives an empty list
                // with its flag set, which differs from an absent field that leaves
                // ActiveAbilities null.
                ActiveAbilities = new List<long>();
                TList _list = iprot.ReadListBegin();
                // The count from the list header drives the loop, so exactly that many i64 values
                // are consumed before ReadListEnd.
                for (int _i = 0; _i < _list.Count; ++_i) { long _elem = iprot.ReadI64(); ActiveAbilities.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 5: if (field.Type == TType.Struct) { CurrentClaim = new CreatureClaimEntity(); CurrentClaim.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Unknown IDs are skipped whole, so this reader accepts data from peers that carry
            // extra fields.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Mirrors Read. Fields go out in ascending ID order, each framed by WriteFieldBegin and
    /// WriteFieldEnd, and WriteFieldStop closes the struct so the peer's read loop terminates.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("CreatureEntity"));
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I64, 1)); oprot.WriteI64(Id); oprot.WriteFieldEnd(); }
        if (__isset.typeId) { oprot.WriteFieldBegin(new TField("typeId", TType.I32, 2)); oprot.WriteI32(TypeId); oprot.WriteFieldEnd(); }
        // A reference field needs both its flag and a non-null value. A Spec that was assigned
        // null is omitted rather than sent.
        if (Spec != null && __isset.spec) { oprot.WriteFieldBegin(new TField("spec", TType.Struct, 3)); Spec.Write(oprot); oprot.WriteFieldEnd(); }
        if (ActiveAbilities != null && __isset.activeAbilities) {
          oprot.WriteFieldBegin(new TField("activeAbilities", TType.List, 4));
          // The element count goes out before the elements and is taken once from
          // ActiveAbilities.Count. The list must stay unchanged until the loop finishes, because
          // List enumeration throws on modification and the header count must match the elements
          // sent.
          oprot.WriteListBegin(new TList(TType.I64, ActiveAbilities.Count));
          foreach (long _iter in ActiveAbilities) { oprot.WriteI64(_iter); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (CurrentClaim != null && __isset.currentClaim) { oprot.WriteFieldBegin(new TField("currentClaim", TType.Struct, 5)); CurrentClaim.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Prints only set, non-null fields, comma-separated, in ID order. With only Id = 7 and TypeId
    /// = 3 set it yields "CreatureEntity(Id: 7, TypeId: 3)". Nested structs contribute their own
    /// ToString output.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CreatureEntity(");
      // __first suppresses the separator before the first printed field, since any subset of
      // fields may be absent.
      bool __first = true;
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.typeId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TypeId: "); __sb.Append(TypeId); }
      if (Spec != null && __isset.spec) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Spec: "); __sb.Append(Spec); }
      if (ActiveAbilities != null && __isset.activeAbilities) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ActiveAbilities: "); __sb.Append(ActiveAbilities); }
      if (CurrentClaim != null && __isset.currentClaim) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentClaim: "); __sb.Append(CurrentClaim); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A claim has two fields: field 1 endsAt as i64 and field 2 a marker struct from the Markers
  /// namespace. The nested marker is read and written through its own Read and Write.
  /// </summary>
  [Serializable]
  public class CreatureClaimEntity : TAbstractBase, TBase
  {
    private long _endsAt;
    private TelsaFen.MeldaVel.Protocol.Markers.MarkerEntity _markerEntity;

    public long EndsAt { get { return _endsAt; } set { __isset.endsAt = true; this._endsAt = value; } }
    public TelsaFen.MeldaVel.Protocol.Markers.MarkerEntity MarkerEntity { get { return _markerEntity; } set { __isset.markerEntity = true; this._markerEntity = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool endsAt, markerEntity; }

    public CreatureClaimEntity() { }

    public void Read(TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            case 1: if (field.Type == TType.I64) { EndsAt = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // The nested marker's Read uses this same protocol, so it adds one level to the shared
            // recursion depth while it runs.
            case 2: if (field.Type == TType.Struct) { MarkerEntity = new TelsaFen.MeldaVel.Protocol.Markers.MarkerEntity(); MarkerEntity.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("CreatureClaimEntity"));
        if (__isset.endsAt) { oprot.WriteFieldBegin(new TField("endsAt", TType.I64, 1)); oprot.WriteI64(EndsAt); oprot.WriteFieldEnd(); }
        if (MarkerEntity != null && __isset.markerEntity) { oprot.WriteFieldBegin(new TField("markerEntity", TType.Struct, 2)); MarkerEntity.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CreatureClaimEntity(");
      bool __first = true;
      if (__isset.endsAt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EndsAt: "); __sb.Append(EndsAt); }
      if (MarkerEntity != null && __isset.markerEntity) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarkerEntity: "); __sb.Append(MarkerEntity); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Pairs two character structs, root in field 1 and diff in field 2. Each is optional and handled
  /// independently, so either can be present without the other.
  /// </summary>
  [Serializable]
  public class CreatureSpecEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity _root;
    private TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity _diff;

    public TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity Root { get { return _root; } set { __isset.root = true; this._root = value; } }
    public TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity Diff { get { return _diff; } set { __isset.diff = true; this._diff = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool root, diff; }

    public CreatureSpecEntity() { }

    public void Read(TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // Both fields hold the same nested type, and the ID alone decides which property
            // receives the value. Swapping IDs 1 and 2 on one side would swap Root and Diff on the
            // other.
            case 1: if (field.Type == TType.Struct) { Root = new TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity(); Root.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.Struct) { Diff = new TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity(); Diff.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("CreatureSpecEntity"));
        // Root goes out before Diff. Read does not depend on this order, since it dispatches on
        // ID.
        if (Root != null && __isset.root) { oprot.WriteFieldBegin(new TField("root", TType.Struct, 1)); Root.Write(oprot); oprot.WriteFieldEnd(); }
        if (Diff != null && __isset.diff) { oprot.WriteFieldBegin(new TField("diff", TType.Struct, 2)); Diff.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CreatureSpecEntity(");
      bool __first = true;
      if (Root != null && __isset.root) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Root: "); __sb.Append(Root); }
      if (Diff != null && __isset.diff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Diff: "); __sb.Append(Diff); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Wraps a list of creatures as field 1 so the whole list can be sent as one struct.
  /// </summary>
  [Serializable]
  public class CreaturesListEntity : TAbstractBase, TBase
  {
    private List<CreatureEntity> _creatures;

    public List<CreatureEntity> Creatures { get { return _creatures; } set { __isset.creatures = true; this._creatures = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool creatures; }

    public CreaturesListEntity() { }

    public void Read(TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.List) {
                Creatures = new List<CreatureEntity>();
                TList _list = iprot.ReadListBegin();
                // Each element is a new CreatureEntity that reads its own struct. The depth rises
                // by one while an element is read and falls back afterwards, so list length does
                // not approach the nesting limit; only nesting does.
                for (int _i = 0; _i < _list.Count; ++_i) { CreatureEntity _elem = new CreatureEntity(); _elem.Read(iprot); Creatures.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("CreaturesListEntity"));
        if (Creatures != null && __isset.creatures) {
          oprot.WriteFieldBegin(new TField("creatures", TType.List, 1));
          oprot.WriteListBegin(new TList(TType.Struct, Creatures.Count));
          // Entries must be non-null. A null entry throws here after the list header and earlier
          // elements have already been written.
          foreach (CreatureEntity _iter in Creatures) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CreaturesListEntity(");
      bool __first = true;
      if (Creatures != null && __isset.creatures) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Creatures: "); __sb.Append(Creatures); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
