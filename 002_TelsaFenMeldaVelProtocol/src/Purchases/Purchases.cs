/*
 * Reads and writes four Thrift structs that nest into one tree: PurchaseEntity holds a
 * PurchaseBoxContentsEntity, which holds a list of BoxAbilityEntity items and two i32 values,
 * while InitialBoxEntity wraps an ability list from the Abilities namespace. Each struct reads
 * tagged fields until a stop marker and fills properties whose setters raise the matching __isset
 * flag. Write sends only flagged fields, and reference-typed fields must also be non-null. Nested
 * structs read and write themselves through the same protocol object, so one call on the root
 * serializes the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Purchases
{
  /// <summary>
  /// Pairs an ability struct with an i32 count as fields 1 and 2. These IDs and wire types must
  /// match the peer's. Read skips any field whose ID or type differs and leaves that property
  /// unset.
  /// </summary>
  [Serializable]
  public class BoxAbilityEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Abilities.AbilityEntity _ability;
    private int _count;

    /// <summary>
    /// A setter raises its __isset flag even when the value is null or zero. Write then sends a
    /// zero Count but drops a null Ability, because reference fields also need a non-null value.
    /// </summary>
    public TelsaFen.MeldaVel.Protocol.Abilities.AbilityEntity Ability { get { return _ability; } set { __isset.ability = true; this._ability = value; } }
    public int Count { get { return _count; } set { __isset.count = true; this._count = value; } }

    /// <summary>
    /// This is a public field, not a property, so callers can clear a flag in place (for example
    /// __isset.count = false). That keeps a stored value out of Write and ToString without changing
    /// the value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool ability, count; }

    public BoxAbilityEntity() { }

    /// <summary>
    /// Read does not reset properties or flags first. A reused instance keeps earlier values for
    /// any field missing from the new input, and a field ID repeated in the input overwrites the
    /// earlier value.
    /// </summary>
    public void Read(TProtocol iprot)
    {
      // Raising the depth before the nested reads lets the protocol bound how deep structs may
      // nest. The finally lowers it again even when a read throws, so the counter stays balanced
      // for the next message.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          // The stop marker ends the struct. Fields may arrive in any order because each one is
          // dispatched by its ID, not by its position.
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // A fresh AbilityEntity is created before reading, so the object previously held in
            // Ability is not read into. If field 1 arrives with any type other than struct, it is
            // skipped whole and Ability and its flag stay as they were.
            case 1: if (field.Type == TType.Struct) { Ability = new TelsaFen.MeldaVel.Protocol.Abilities.AbilityEntity(); Ability.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { Count = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Unknown IDs are skipped according to their declared type, so a peer can send fields
            // this class does not know without breaking the read.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Fields are written in ID order after the struct header. WriteFieldStop must come after the
    /// last optional field, because the reader's loop ends only at that marker.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("BoxAbilityEntity"));
        if (Ability != null && __isset.ability) { oprot.WriteFieldBegin(new TField("ability", TType.Struct, 1)); Ability.Write(oprot); oprot.WriteFieldEnd(); }
        // Value-typed fields depend on the flag alone. A Count that was never assigned is omitted,
        // while Count = 0 set explicitly is sent as 0.
        if (__isset.count) { oprot.WriteFieldBegin(new TField("count", TType.I32, 2)); oprot.WriteI32(Count); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Builds text from flagged fields only, separated by commas. With only Count = 5 set, the
    /// result is BoxAbilityEntity(Count: 5). Ability's text comes from the nested object's own
    /// ToString.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("BoxAbilityEntity(");
      bool __first = true;
      if (Ability != null && __isset.ability) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Ability: "); __sb.Append(Ability); }
      if (__isset.count) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Count: "); __sb.Append(Count); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Wraps a single AbilitiesListEntity as field 1. An instance with nothing set writes just the
  /// struct header and stop marker, and it reads back with Abilities null and its flag false.
  /// </summary>
  [Serializable]
  public class InitialBoxEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity _abilities;

    public TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity Abilities { get { return _abilities; } set { __isset.abilities = true; this._abilities = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool abilities; }

    public InitialBoxEntity() { }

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
            // The nested list struct reads its own fields and stop marker from the shared
            // protocol. ReadFieldEnd below therefore runs only after the whole inner struct has
            // been consumed.
            case 1: if (field.Type == TType.Struct) { Abilities = new TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity(); Abilities.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("InitialBoxEntity"));
        if (Abilities != null && __isset.abilities) { oprot.WriteFieldBegin(new TField("abilities", TType.Struct, 1)); Abilities.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("InitialBoxEntity(");
      bool __first = true;
      if (Abilities != null && __isset.abilities) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Abilities: "); __sb.Append(Abilities); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries a list of BoxAbilityEntity items and two i32 resources as fields 1 to 3. The list is
  /// encoded as a Thrift list of structs.
  /// </summary>
  [Serializable]
  public class PurchaseBoxContentsEntity : TAbstractBase, TBase
  {
    private List<BoxAbilityEntity> _abilities;
    private int _resource1;
    private int _resource2;

    public List<BoxAbilityEntity> Abilities { get { return _abilities; } set { __isset.abilities = true; this._abilities = value; } }
    public int Resource1 { get { return _resource1; } set { __isset.resource1 = true; this._resource1 = value; } }
    public int Resource2 { get { return _resource2; } set { __isset.resource2 = true; this._resource2 = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool abilities, resource1, resource2; }

    public PurchaseBoxContentsEntity() { }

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
                // A new list replaces any earlier one before elements are added, so a repeated
                // field 1 yields only the last list and not a concatenation. A header count of 0
                // still leaves an empty list with its flag set.
                Abilities = new List<BoxAbilityEntity>();
                TList _list = iprot.ReadListBegin();
                // The element count comes from the list header, and each element reads its own
                // struct in sequence. A header count of 3 consumes exactly three BoxAbilityEntity
                // structs before ReadListEnd.
                for (int _i = 0; _i < _list.Count; ++_i) { BoxAbilityEntity _elem = new BoxAbilityEntity(); _elem.Read(iprot); Abilities.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2: if (field.Type == TType.I32) { Resource1 = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { Resource2 = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PurchaseBoxContentsEntity"));
        if (Abilities != null && __isset.abilities) {
          oprot.WriteFieldBegin(new TField("abilities", TType.List, 1));
          // The list header records the element type and Abilities.Count before any element is
          // written. The foreach must then write exactly that many elements, so the list must not
          // change between these two lines.
          oprot.WriteListBegin(new TList(TType.Struct, Abilities.Count));
          foreach (BoxAbilityEntity _iter in Abilities) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (__isset.resource1) { oprot.WriteFieldBegin(new TField("resource1", TType.I32, 2)); oprot.WriteI32(Resource1); oprot.WriteFieldEnd(); }
        if (__isset.resource2) { oprot.WriteFieldBegin(new TField("resource2", TType.I32, 3)); oprot.WriteI32(Resource2); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PurchaseBoxContentsEntity(");
      bool __first = true;
      if (Abilities != null && __isset.abilities) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Abilities: "); __sb.Append(Abilities); }
      if (__isset.resource1) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource1: "); __sb.Append(Resource1); }
      if (__isset.resource2) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource2: "); __sb.Append(Resource2); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Top of this file's nesting: field 1 holds the box contents struct, and fields 2 and 3 are i32
  /// values. Writing a PurchaseEntity also writes the whole contents tree recursively.
  /// </summary>
  [Serializable]
  public class PurchaseEntity : TAbstractBase, TBase
  {
    private PurchaseBoxContentsEntity _boxContents;
    private int _boxRankId;
    private int _energyDiff;

    public PurchaseBoxContentsEntity BoxContents { get { return _boxContents; } set { __isset.boxContents = true; this._boxContents = value; } }
    public int BoxRankId { get { return _boxRankId; } set { __isset.boxRankId = true; this._boxRankId = value; } }
    public int EnergyDiff { get { return _energyDiff; } set { __isset.energyDiff = true; this._energyDiff = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool boxContents, boxRankId, energyDiff; }

    public PurchaseEntity() { }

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
            case 1: if (field.Type == TType.Struct) { BoxContents = new PurchaseBoxContentsEntity(); BoxContents.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { BoxRankId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { EnergyDiff = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PurchaseEntity"));
        // With only BoxRankId = 3 set, Write emits the struct header, then field 2 as i32 3, then
        // the stop marker. BoxContents and EnergyDiff are absent from the output.
        if (BoxContents != null && __isset.boxContents) { oprot.WriteFieldBegin(new TField("boxContents", TType.Struct, 1)); BoxContents.Write(oprot); oprot.WriteFieldEnd(); }
        if (__isset.boxRankId) { oprot.WriteFieldBegin(new TField("boxRankId", TType.I32, 2)); oprot.WriteI32(BoxRankId); oprot.WriteFieldEnd(); }
        if (__isset.energyDiff) { oprot.WriteFieldBegin(new TField("energyDiff", TType.I32, 3)); oprot.WriteI32(EnergyDiff); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PurchaseEntity(");
      bool __first = true;
      if (BoxContents != null && __isset.boxContents) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BoxContents: "); __sb.Append(BoxContents); }
      if (__isset.boxRankId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BoxRankId: "); __sb.Append(BoxRankId); }
      if (__isset.energyDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EnergyDiff: "); __sb.Append(EnergyDiff); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
