/*
 * Holds three Thrift structs for rewards: one reward's progress, a reward's description, and a
 * list that carries both kinds. Each struct keeps private fields behind properties whose setters
 * also mark a matching flag in the public __isset struct. Those flags, together with null checks,
 * decide which fields Write sends and ToString prints. Read walks the incoming fields by numeric
 * ID until the Stop marker and assigns through the setters, so a decoded struct writes back the
 * known fields it received. Nested structs are handled by calling the inner type's own Read or
 * Write on the same protocol: RewardsListEntity calls into RewardEntity and RewardSpecEntity, and
 * RewardEntity calls into RewardSpecEntity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Rewards
{
  /// <summary>
  /// Progress of one reward. Id and CompletedAt go on the wire as 64-bit integers, Current and
  /// ReceivedCurrent as 32-bit integers, and Spec as a nested RewardSpecEntity under field ID 2.
  /// </summary>
  [Serializable]
  public class RewardEntity : TAbstractBase, TBase
  {
    private long _id;
    private RewardSpecEntity _spec;
    private int _current;
    private int _receivedCurrent;
    private long _completedAt;

    /// <summary>
    /// Assigning any value, including zero, sets the flag, so Id = 0 is still written as field 1;
    /// only fields that were never assigned are left out.
    /// </summary>
    public long Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    /// <summary>
    /// Assigning null sets the spec flag, but Write and ToString also require a non-null Spec, so a
    /// null spec is left out rather than failing.
    /// </summary>
    public RewardSpecEntity Spec { get { return _spec; } set { __isset.spec = true; this._spec = value; } }
    public int Current { get { return _current; } set { __isset.current = true; this._current = value; } }
    public int ReceivedCurrent { get { return _receivedCurrent; } set { __isset.receivedCurrent = true; this._receivedCurrent = value; } }
    public long CompletedAt { get { return _completedAt; } set { __isset.completedAt = true; this._completedAt = value; } }

    /// <summary>
    /// The flags are public and a value type, so a new instance starts with every flag false;
    /// clearing a flag directly stops that field being written without changing its value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, spec, current, receivedCurrent, completedAt; }

    /// <summary>
    /// A freshly built instance has nothing set: Write emits only the Stop marker and ToString
    /// returns "RewardEntity()".
    /// </summary>
    public RewardEntity() { }

    public void Read(TProtocol iprot)
    {
      // Thrift's protocol tracks nesting depth and rejects input nested beyond its limit; the
      // finally block lowers the depth again even when reading throws.
      iprot.IncrementRecursionDepth();
      try
      {
        // Reading into an instance that already holds values keeps any field absent from the
        // input, along with its flag.
        iprot.ReadStructBegin();
        // Fields may arrive in any order and may repeat; each is handled as it comes, and a
        // repeated ID overwrites the earlier value.
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          // An expected ID with a different wire type is skipped whole, which leaves the property
          // and its flag unchanged; unknown IDs are skipped too, so such fields decode without
          // error.
          switch (field.ID)
          {
            case 1: if (field.Type == TType.I64) { Id = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // A fresh RewardSpecEntity is made for every field 2, so no values from an earlier
            // spec carry into the new one.
            case 2: if (field.Type == TType.Struct) { Spec = new RewardSpecEntity(); Spec.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { Current = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I32) { ReceivedCurrent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I64) { CompletedAt = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("RewardEntity"));
        // Fields go out in ID order 1 to 5, each only when flagged. For example, with Id = 7 and
        // Current = 3 assigned, the output holds fields 1 and 3 and then Stop.
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I64, 1)); oprot.WriteI64(Id); oprot.WriteFieldEnd(); }
        if (Spec != null && __isset.spec) { oprot.WriteFieldBegin(new TField("spec", TType.Struct, 2)); Spec.Write(oprot); oprot.WriteFieldEnd(); }
        if (__isset.current) { oprot.WriteFieldBegin(new TField("current", TType.I32, 3)); oprot.WriteI32(Current); oprot.WriteFieldEnd(); }
        if (__isset.receivedCurrent) { oprot.WriteFieldBegin(new TField("receivedCurrent", TType.I32, 4)); oprot.WriteI32(ReceivedCurrent); oprot.WriteFieldEnd(); }
        if (__isset.completedAt) { oprot.WriteFieldBegin(new TField("completedAt", TType.I64, 5)); oprot.WriteI64(CompletedAt); oprot.WriteFieldEnd(); }
        // The Stop marker is what ends the reader's while loop on the receiving side.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("RewardEntity(");
      bool __first = true;
      // __first puts ", " only between entries, so Id = 7 and Current = 3 print as
      // "RewardEntity(Id: 7, Current: 3)"; Spec prints through its own ToString.
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (Spec != null && __isset.spec) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Spec: "); __sb.Append(Spec); }
      if (__isset.current) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Current: "); __sb.Append(Current); }
      if (__isset.receivedCurrent) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ReceivedCurrent: "); __sb.Append(ReceivedCurrent); }
      if (__isset.completedAt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CompletedAt: "); __sb.Append(CompletedAt); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Description of a reward: an integer Id, Title and Summary strings, and two lists of 32-bit
  /// integers under IDs 4 and 5.
  /// </summary>
  [Serializable]
  public class RewardSpecEntity : TAbstractBase, TBase
  {
    private int _id;
    private string _title;
    private string _summary;
    private List<int> _ranks;
    private List<int> _resource2;

    public int Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public string Title { get { return _title; } set { __isset.title = true; this._title = value; } }
    public string Summary { get { return _summary; } set { __isset.summary = true; this._summary = value; } }
    /// <summary>
    /// The list is stored by reference, not copied, so later changes the caller makes to it show up
    /// in what Write sends.
    /// </summary>
    public List<int> Ranks { get { return _ranks; } set { __isset.ranks = true; this._ranks = value; } }
    public List<int> Resource2 { get { return _resource2; } set { __isset.resource2 = true; this._resource2 = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, title, summary, ranks, resource2; }

    public RewardSpecEntity() { }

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
            case 1: if (field.Type == TType.I32) { Id = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { Title = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.String) { Summary = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4:
              if (field.Type == TType.List) {
                // Each list field replaces any earlier list with a new one, filled with exactly
                // the element count that the wire header gives. A count of 0 yields an empty,
                // non-null list that is flagged and later written back as an empty list.
                Ranks = new List<int>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { int _elem = iprot.ReadI32(); Ranks.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 5:
              if (field.Type == TType.List) {
                Resource2 = new List<int>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { int _elem = iprot.ReadI32(); Resource2.Add(_elem); }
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
        oprot.WriteStructBegin(new TStruct("RewardSpecEntity"));
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I32, 1)); oprot.WriteI32(Id); oprot.WriteFieldEnd(); }
        if (Title != null && __isset.title) { oprot.WriteFieldBegin(new TField("title", TType.String, 2)); oprot.WriteString(Title); oprot.WriteFieldEnd(); }
        if (Summary != null && __isset.summary) { oprot.WriteFieldBegin(new TField("summary", TType.String, 3)); oprot.WriteString(Summary); oprot.WriteFieldEnd(); }
        // The header's element count is taken from Ranks.Count at this moment, and the loop writes
        // that many values. For example, Ranks = {3, 5} writes a header of two I32 values, then 3
        // and 5.
        if (Ranks != null && __isset.ranks) {
          oprot.WriteFieldBegin(new TField("ranks", TType.List, 4));
          oprot.WriteListBegin(new TList(TType.I32, Ranks.Count));
          foreach (int _iter in Ranks) { oprot.WriteI32(_iter); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (Resource2 != null && __isset.resource2) {
          oprot.WriteFieldBegin(new TField("resource2", TType.List, 5));
          oprot.WriteListBegin(new TList(TType.I32, Resource2.Count));
          foreach (int _iter in Resource2) { oprot.WriteI32(_iter); }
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
      StringBuilder __sb = new StringBuilder("RewardSpecEntity(");
      bool __first = true;
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (Title != null && __isset.title) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Title: "); __sb.Append(Title); }
      if (Summary != null && __isset.summary) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Summary: "); __sb.Append(Summary); }
      // Appending a List<int> uses List's own ToString, which gives the type name rather than the
      // numbers, so the contents of the ranks and resource2 lists do not appear in this text.
      if (Ranks != null && __isset.ranks) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Ranks: "); __sb.Append(Ranks); }
      if (Resource2 != null && __isset.resource2) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource2: "); __sb.Append(Resource2); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Bundle of reward progress entries (field 1) and reward specs (field 2); each element is a full
  /// struct that its own type's Read or Write decodes or encodes.
  /// </summary>
  [Serializable]
  public class RewardsListEntity : TAbstractBase, TBase
  {
    private List<RewardEntity> _current;
    private List<RewardSpecEntity> _specs;

    public List<RewardEntity> Current { get { return _current; } set { __isset.current = true; this._current = value; } }
    public List<RewardSpecEntity> Specs { get { return _specs; } set { __isset.specs = true; this._specs = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool current, specs; }

    public RewardsListEntity() { }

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
                Current = new List<RewardEntity>();
                TList _list = iprot.ReadListBegin();
                // Each element starts as a new RewardEntity whose Read consumes exactly one nested
                // struct, which leaves the protocol positioned at the next element.
                for (int _i = 0; _i < _list.Count; ++_i) { RewardEntity _elem = new RewardEntity(); _elem.Read(iprot); Current.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.List) {
                Specs = new List<RewardSpecEntity>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { RewardSpecEntity _elem = new RewardSpecEntity(); _elem.Read(iprot); Specs.Add(_elem); }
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
        oprot.WriteStructBegin(new TStruct("RewardsListEntity"));
        if (Current != null && __isset.current) {
          oprot.WriteFieldBegin(new TField("current", TType.List, 1));
          // Elements are written back to back after a struct-typed list header; a null element
          // inside Current would throw when its Write is called.
          oprot.WriteListBegin(new TList(TType.Struct, Current.Count));
          foreach (RewardEntity _iter in Current) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (Specs != null && __isset.specs) {
          oprot.WriteFieldBegin(new TField("specs", TType.List, 2));
          oprot.WriteListBegin(new TList(TType.Struct, Specs.Count));
          foreach (RewardSpecEntity _iter in Specs) { _iter.Write(oprot); }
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
      StringBuilder __sb = new StringBuilder("RewardsListEntity(");
      bool __first = true;
      // As with the integer lists, both lists print as their type names, so this output shows only
      // which lists are set.
      if (Current != null && __isset.current) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Current: "); __sb.Append(Current); }
      if (Specs != null && __isset.specs) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Specs: "); __sb.Append(Specs); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
