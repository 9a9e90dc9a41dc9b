/*
 * Thrift structs for ability data: a top-level list entity holds abilities and combo specs, each
 * ability carries a spec, meta data and two ranks, and each rank holds maps of value diffs. Every
 * class pairs private fields with properties whose setters raise a flag in __isset. Read fills
 * those properties from a TProtocol, Write emits only the flagged fields (references must also be
 * non-null), and ToString prints the same subset. Read walks fields until the Stop marker, matches
 * each one on both id and wire type, and skips anything else. Nested structs recurse through their
 * own Read and Write, inside the protocol's recursion-depth count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Abilities
{
  /// <summary>
  /// Top-level container with two lists of AbilityEntity under ids 1 and 2 and one ComboListEntity
  /// under id 3. Its Read and Write hand every element to that element's own Read and Write, so one
  /// call reads or writes the whole tree.
  /// </summary>
  [Serializable]
  public class AbilitiesListEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Backing fields. Go through the properties instead, because only the setters record in
    /// __isset that a value was given.
    /// </summary>
    private List<AbilityEntity> _abilities;
    private List<AbilityEntity> _nonExistentOpt;
    private ComboListEntity _comboSpecs;

    /// <summary>
    /// A setter marks its field as set even when it is given null. Write still leaves such a field
    /// out, because a reference field needs both the flag and a non-null value.
    /// </summary>
    public List<AbilityEntity> Abilities { get { return _abilities; } set { __isset.abilities = true; this._abilities = value; } }
    public List<AbilityEntity> NonExistentOpt { get { return _nonExistentOpt; } set { __isset.nonExistentOpt = true; this._nonExistentOpt = value; } }
    public ComboListEntity ComboSpecs { get { return _comboSpecs; } set { __isset.comboSpecs = true; this._comboSpecs = value; } }

    /// <summary>
    /// One flag per field, and public, so callers can set or clear the flags directly. A false flag
    /// hides the value from Write and ToString even when the value is present.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool abilities, nonExistentOpt, comboSpecs; }

    /// <summary>
    /// A fresh instance has every field null and every flag false, so Write on it emits only the
    /// struct begin and end markers around the stop field.
    /// </summary>
    public AbilitiesListEntity() { }

    public void Read(TProtocol iprot)
    {
      // Each nested Read (the list elements, their specs and ranks) adds a level to the protocol's
      // depth count. The finally block removes that level again even when reading throws, so the
      // count stays balanced for the next message.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        // Reads one field at a time until the Stop marker that Write puts at the end of every
        // struct. Fields may arrive in any order, and a repeated id overwrites the earlier value.
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // A field is taken only when both its id and its wire type match. If id 1 arrives as,
            // say, a Struct, it is skipped whole, and Abilities stays null with its flag false.
            case 1:
              if (field.Type == TType.List) {
                // The list is assigned, and so flagged, before its elements are read. A wire list
                // of zero elements therefore still gives an empty list that counts as set, and
                // Write sends it back as an empty list instead of leaving it out.
                Abilities = new List<AbilityEntity>();
                TList _list = iprot.ReadListBegin();
                // The count in the list header drives the loop: a header of 3 reads exactly three
                // AbilityEntity bodies, each into a fresh instance, added in wire order.
                for (int _i = 0; _i < _list.Count; ++_i) { AbilityEntity _elem = new AbilityEntity(); _elem.Read(iprot); Abilities.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.List) {
                NonExistentOpt = new List<AbilityEntity>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { AbilityEntity _elem = new AbilityEntity(); _elem.Read(iprot); NonExistentOpt.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 3: if (field.Type == TType.Struct) { ComboSpecs = new ComboListEntity(); ComboSpecs.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Unknown ids are consumed with Skip, which reads past the whole value according to
            // its type, so the stream stays aligned for the next field header.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        // Reached only after the Stop field. Fields absent from the input keep their defaults and
        // false flags.
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Mirrors Read: the same recursion-depth bracket, with fields written in id order 1, 2, 3,
    /// each only when it is flagged and non-null.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("AbilitiesListEntity"));
        if (Abilities != null && __isset.abilities) {
          oprot.WriteFieldBegin(new TField("abilities", TType.List, 1));
          // The header tells a reader the element type and how many bodies follow. For example,
          // two abilities give a header of (Struct, 2), then two structs, each closed by its own
          // stop field.
          oprot.WriteListBegin(new TList(TType.Struct, Abilities.Count));
          foreach (AbilityEntity _iter in Abilities) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (NonExistentOpt != null && __isset.nonExistentOpt) {
          oprot.WriteFieldBegin(new TField("nonExistentOpt", TType.List, 2));
          oprot.WriteListBegin(new TList(TType.Struct, NonExistentOpt.Count));
          foreach (AbilityEntity _iter in NonExistentOpt) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (ComboSpecs != null && __isset.comboSpecs) { oprot.WriteFieldBegin(new TField("comboSpecs", TType.Struct, 3)); ComboSpecs.Write(oprot); oprot.WriteFieldEnd(); }
        // The stop field ends the struct. Read's loop depends on it to know where this struct's
        // fields end.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      // Builds "Name: value" parts for every set, non-null field. __first suppresses the comma
      // before the first part, so with only ComboSpecs set the result is
      // AbilitiesListEntity(ComboSpecs: ...), and with nothing set it is AbilitiesListEntity().
      StringBuilder __sb = new StringBuilder("AbilitiesListEntity(");
      bool __first = true;
      if (Abilities != null && __isset.abilities) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Abilities: "); __sb.Append(Abilities); }
      if (NonExistentOpt != null && __isset.nonExistentOpt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("NonExistentOpt: "); __sb.Append(NonExistentOpt); }
      if (ComboSpecs != null && __isset.comboSpecs) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ComboSpecs: "); __sb.Append(ComboSpecs); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// One ability: a 64-bit Id, three 32-bit numbers, a spec, and two ranks (CurrentRank and
  /// NextRank) that share the AbilityRankEntity shape.
  /// </summary>
  [Serializable]
  public class AbilityEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Value-type fields default to 0. Only the __isset flags tell a real 0 apart from a value that
    /// was never given.
    /// </summary>
    private long _id;
    private int _typeId;
    private int _rarityId;
    private int _stackSize;
    private AbilitySpecEntity _spec;
    private AbilityRankEntity _currentRank;
    private AbilityRankEntity _nextRank;

    public long Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public int TypeId { get { return _typeId; } set { __isset.typeId = true; this._typeId = value; } }
    public int RarityId { get { return _rarityId; } set { __isset.rarityId = true; this._rarityId = value; } }
    public int StackSize { get { return _stackSize; } set { __isset.stackSize = true; this._stackSize = value; } }
    public AbilitySpecEntity Spec { get { return _spec; } set { __isset.spec = true; this._spec = value; } }
    public AbilityRankEntity CurrentRank { get { return _currentRank; } set { __isset.currentRank = true; this._currentRank = value; } }
    public AbilityRankEntity NextRank { get { return _nextRank; } set { __isset.nextRank = true; this._nextRank = value; } }

    /// <summary>
    /// Seven flags, one per property, in the same order as field ids 1 to 7.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, typeId, rarityId, stackSize, spec, currentRank, nextRank; }

    public AbilityEntity() { }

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
            // Id requires wire type I64. An I32 under id 1 is skipped, not widened, so Id stays 0
            // and unset.
            case 1: if (field.Type == TType.I64) { Id = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { TypeId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { RarityId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I32) { StackSize = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.Struct) { Spec = new AbilitySpecEntity(); Spec.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // CurrentRank and NextRank each get their own new AbilityRankEntity, so after a read
            // the two never share an instance, even when their wire data is identical.
            case 6: if (field.Type == TType.Struct) { CurrentRank = new AbilityRankEntity(); CurrentRank.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 7: if (field.Type == TType.Struct) { NextRank = new AbilityRankEntity(); NextRank.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Scalars are written whenever their flag is set, including a value of 0. Struct fields also
    /// need a non-null value.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("AbilityEntity"));
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I64, 1)); oprot.WriteI64(Id); oprot.WriteFieldEnd(); }
        if (__isset.typeId) { oprot.WriteFieldBegin(new TField("typeId", TType.I32, 2)); oprot.WriteI32(TypeId); oprot.WriteFieldEnd(); }
        if (__isset.rarityId) { oprot.WriteFieldBegin(new TField("rarityId", TType.I32, 3)); oprot.WriteI32(RarityId); oprot.WriteFieldEnd(); }
        if (__isset.stackSize) { oprot.WriteFieldBegin(new TField("stackSize", TType.I32, 4)); oprot.WriteI32(StackSize); oprot.WriteFieldEnd(); }
        if (Spec != null && __isset.spec) { oprot.WriteFieldBegin(new TField("spec", TType.Struct, 5)); Spec.Write(oprot); oprot.WriteFieldEnd(); }
        if (CurrentRank != null && __isset.currentRank) { oprot.WriteFieldBegin(new TField("currentRank", TType.Struct, 6)); CurrentRank.Write(oprot); oprot.WriteFieldEnd(); }
        if (NextRank != null && __isset.nextRank) { oprot.WriteFieldBegin(new TField("nextRank", TType.Struct, 7)); NextRank.Write(oprot); oprot.WriteFieldEnd(); }
        // Stop field first, then the struct end. Any field added later has to be written before
        // this point.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AbilityEntity(");
      bool __first = true;
      // Scalars use the same flag test as Write: a set Id of 0 prints as "Id: 0", while an unset
      // Id is left out.
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.typeId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TypeId: "); __sb.Append(TypeId); }
      if (__isset.rarityId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RarityId: "); __sb.Append(RarityId); }
      if (__isset.stackSize) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("StackSize: "); __sb.Append(StackSize); }
      if (Spec != null && __isset.spec) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Spec: "); __sb.Append(Spec); }
      if (CurrentRank != null && __isset.currentRank) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentRank: "); __sb.Append(CurrentRank); }
      if (NextRank != null && __isset.nextRank) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextRank: "); __sb.Append(NextRank); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Rank data: four 32-bit numbers and three maps from an int key to an AbilityRankValueEntity.
  /// The three maps share one shape and one read and write path, and differ only in field ids 5, 6
  /// and 7.
  /// </summary>
  [Serializable]
  public class AbilityRankEntity : TAbstractBase, TBase
  {
    private int _rank;
    private int _stackSize;
    private int _resource1Uprank;
    private int _collectionRate;
    /// <summary>
    /// The meaning of the int keys is set by the sender. Each value pairs a value type with a diff.
    /// </summary>
    private Dictionary<int, AbilityRankValueEntity> _valuesDiff;
    private Dictionary<int, AbilityRankValueEntity> _applyTimeDiff;
    private Dictionary<int, AbilityRankValueEntity> _effectTimeDiff;

    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int StackSize { get { return _stackSize; } set { __isset.stackSize = true; this._stackSize = value; } }
    public int Resource1Uprank { get { return _resource1Uprank; } set { __isset.resource1Uprank = true; this._resource1Uprank = value; } }
    public int CollectionRate { get { return _collectionRate; } set { __isset.collectionRate = true; this._collectionRate = value; } }
    public Dictionary<int, AbilityRankValueEntity> ValuesDiff { get { return _valuesDiff; } set { __isset.valuesDiff = true; this._valuesDiff = value; } }
    public Dictionary<int, AbilityRankValueEntity> ApplyTimeDiff { get { return _applyTimeDiff; } set { __isset.applyTimeDiff = true; this._applyTimeDiff = value; } }
    public Dictionary<int, AbilityRankValueEntity> EffectTimeDiff { get { return _effectTimeDiff; } set { __isset.effectTimeDiff = true; this._effectTimeDiff = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank, stackSize, resource1Uprank, collectionRate, valuesDiff, applyTimeDiff, effectTimeDiff; }

    public AbilityRankEntity() { }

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
            case 1: if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { StackSize = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { Resource1Uprank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I32) { CollectionRate = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5:
              if (field.Type == TType.Map) {
                // Created and flagged before the entries are read, so a zero-entry map still comes
                // back as set and empty.
                ValuesDiff = new Dictionary<int, AbilityRankValueEntity>();
                TMap _map = iprot.ReadMapBegin();
                // Entries are stored through the indexer, so a key repeated in the stream keeps
                // its last value. For example, keys 4 and 4 with diffs 1 and 2 leave the single
                // entry 4 -> 2, and a later Write then sends a count of 1.
                for (int _i = 0; _i < _map.Count; ++_i) { int _key = iprot.ReadI32(); AbilityRankValueEntity _val = new AbilityRankValueEntity(); _val.Read(iprot); ValuesDiff[_key] = _val; }
                iprot.ReadMapEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 6:
              if (field.Type == TType.Map) {
                ApplyTimeDiff = new Dictionary<int, AbilityRankValueEntity>();
                TMap _map = iprot.ReadMapBegin();
                for (int _i = 0; _i < _map.Count; ++_i) { int _key = iprot.ReadI32(); AbilityRankValueEntity _val = new AbilityRankValueEntity(); _val.Read(iprot); ApplyTimeDiff[_key] = _val; }
                iprot.ReadMapEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 7:
              if (field.Type == TType.Map) {
                EffectTimeDiff = new Dictionary<int, AbilityRankValueEntity>();
                TMap _map = iprot.ReadMapBegin();
                for (int _i = 0; _i < _map.Count; ++_i) { int _key = iprot.ReadI32(); AbilityRankValueEntity _val = new AbilityRankValueEntity(); _val.Read(iprot); EffectTimeDiff[_key] = _val; }
                iprot.ReadMapEnd();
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

    /// <summary>
    /// Same layout as Read: the four scalars when flagged, then each map when it is flagged and
    /// non-null.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("AbilityRankEntity"));
        if (__isset.rank) { oprot.WriteFieldBegin(new TField("rank", TType.I32, 1)); oprot.WriteI32(Rank); oprot.WriteFieldEnd(); }
        if (__isset.stackSize) { oprot.WriteFieldBegin(new TField("stackSize", TType.I32, 2)); oprot.WriteI32(StackSize); oprot.WriteFieldEnd(); }
        if (__isset.resource1Uprank) { oprot.WriteFieldBegin(new TField("resource1Uprank", TType.I32, 3)); oprot.WriteI32(Resource1Uprank); oprot.WriteFieldEnd(); }
        if (__isset.collectionRate) { oprot.WriteFieldBegin(new TField("collectionRate", TType.I32, 4)); oprot.WriteI32(CollectionRate); oprot.WriteFieldEnd(); }
        if (ValuesDiff != null && __isset.valuesDiff) {
          oprot.WriteFieldBegin(new TField("valuesDiff", TType.Map, 5));
          // The header gives key type I32, value type Struct and the entry count. Each entry then
          // follows as a key and then its value's own struct.
          oprot.WriteMapBegin(new TMap(TType.I32, TType.Struct, ValuesDiff.Count));
          // Walks Keys and looks each value up again. The order is the dictionary's enumeration
          // order, which means nothing to Read, since Read files entries by key.
          foreach (int _iter in ValuesDiff.Keys) { oprot.WriteI32(_iter); ValuesDiff[_iter].Write(oprot); }
          oprot.WriteMapEnd();
          oprot.WriteFieldEnd();
        }
        if (ApplyTimeDiff != null && __isset.applyTimeDiff) {
          oprot.WriteFieldBegin(new TField("applyTimeDiff", TType.Map, 6));
          oprot.WriteMapBegin(new TMap(TType.I32, TType.Struct, ApplyTimeDiff.Count));
          foreach (int _iter in ApplyTimeDiff.Keys) { oprot.WriteI32(_iter); ApplyTimeDiff[_iter].Write(oprot); }
          oprot.WriteMapEnd();
          oprot.WriteFieldEnd();
        }
        if (EffectTimeDiff != null && __isset.effectTimeDiff) {
          oprot.WriteFieldBegin(new TField("effectTimeDiff", TType.Map, 7));
          oprot.WriteMapBegin(new TMap(TType.I32, TType.Struct, EffectTimeDiff.Count));
          foreach (int _iter in EffectTimeDiff.Keys) { oprot.WriteI32(_iter); EffectTimeDiff[_iter].Write(oprot); }
          oprot.WriteMapEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AbilityRankEntity(");
      // With only Rank set to 2 this gives AbilityRankEntity(Rank: 2). A set map is appended as an
      // object, through its own ToString.
      bool __first = true;
      if (__isset.rank) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.stackSize) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("StackSize: "); __sb.Append(StackSize); }
      if (__isset.resource1Uprank) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource1Uprank: "); __sb.Append(Resource1Uprank); }
      if (__isset.collectionRate) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CollectionRate: "); __sb.Append(CollectionRate); }
      if (ValuesDiff != null && __isset.valuesDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ValuesDiff: "); __sb.Append(ValuesDiff); }
      if (ApplyTimeDiff != null && __isset.applyTimeDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ApplyTimeDiff: "); __sb.Append(ApplyTimeDiff); }
      if (EffectTimeDiff != null && __isset.effectTimeDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EffectTimeDiff: "); __sb.Append(EffectTimeDiff); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A single diff: a value type and a 32-bit difference.
  /// </summary>
  [Serializable]
  public class AbilityRankValueEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// _valueType starts at 0, which is AbilityRankValueType.Flat, so an unread ValueType reads
    /// back as Flat while its flag stays false.
    /// </summary>
    private AbilityRankValueType _valueType;
    private int _valueDiff;

    public AbilityRankValueType ValueType { get { return _valueType; } set { __isset.valueType = true; this._valueType = value; } }
    public int ValueDiff { get { return _valueDiff; } set { __isset.valueDiff = true; this._valueDiff = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool valueType, valueDiff; }

    public AbilityRankValueEntity() { }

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
            // The wire int is cast to the enum without a range check. A number other than 0 is
            // kept as it is, Write sends the same number back, and ToString prints it as the bare
            // number.
            case 1: if (field.Type == TType.I32) { ValueType = (AbilityRankValueType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { ValueDiff = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("AbilityRankValueEntity"));
        // Written as the enum's underlying int, the same form that Read casts back.
        if (__isset.valueType) { oprot.WriteFieldBegin(new TField("valueType", TType.I32, 1)); oprot.WriteI32((int)ValueType); oprot.WriteFieldEnd(); }
        if (__isset.valueDiff) { oprot.WriteFieldBegin(new TField("valueDiff", TType.I32, 2)); oprot.WriteI32(ValueDiff); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AbilityRankValueEntity(");
      bool __first = true;
      if (__isset.valueType) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ValueType: "); __sb.Append(ValueType); }
      if (__isset.valueDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ValueDiff: "); __sb.Append(ValueDiff); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Flat (0) is the only named value. It is also what an unset ValueType holds.
  /// </summary>
  public enum AbilityRankValueType
  {
    Flat = 0,
  }

  /// <summary>
  /// Two Battle SkillEntity values, Root and Current, plus an AbilityMetaEntity. SkillEntity's own
  /// Read and Write handle its body within this struct's depth bracket.
  /// </summary>
  [Serializable]
  public class AbilitySpecEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Battle.SkillEntity _root;
    private TelsaFen.MeldaVel.Protocol.Battle.SkillEntity _current;
    private AbilityMetaEntity _meta;

    public TelsaFen.MeldaVel.Protocol.Battle.SkillEntity Root { get { return _root; } set { __isset.root = true; this._root = value; } }
    public TelsaFen.MeldaVel.Protocol.Battle.SkillEntity Current { get { return _current; } set { __isset.current = true; this._current = value; } }
    public AbilityMetaEntity Meta { get { return _meta; } set { __isset.meta = true; this._meta = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool root, current, meta; }

    public AbilitySpecEntity() { }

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
            // Root and Current are read into separate new instances, even when the wire carries
            // the same data for both.
            case 1: if (field.Type == TType.Struct) { Root = new TelsaFen.MeldaVel.Protocol.Battle.SkillEntity(); Root.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.Struct) { Current = new TelsaFen.MeldaVel.Protocol.Battle.SkillEntity(); Current.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.Struct) { Meta = new AbilityMetaEntity(); Meta.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("AbilitySpecEntity"));
        if (Root != null && __isset.root) { oprot.WriteFieldBegin(new TField("root", TType.Struct, 1)); Root.Write(oprot); oprot.WriteFieldEnd(); }
        if (Current != null && __isset.current) { oprot.WriteFieldBegin(new TField("current", TType.Struct, 2)); Current.Write(oprot); oprot.WriteFieldEnd(); }
        if (Meta != null && __isset.meta) { oprot.WriteFieldBegin(new TField("meta", TType.Struct, 3)); Meta.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AbilitySpecEntity(");
      bool __first = true;
      if (Root != null && __isset.root) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Root: "); __sb.Append(Root); }
      if (Current != null && __isset.current) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Current: "); __sb.Append(Current); }
      if (Meta != null && __isset.meta) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Meta: "); __sb.Append(Meta); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Two strings and an int-to-int map. The strings go through the protocol's ReadString and
  /// WriteString.
  /// </summary>
  [Serializable]
  public class AbilityMetaEntity : TAbstractBase, TBase
  {
    private string _title;
    private string _description;
    private Dictionary<int, int> _animations;

    public string Title { get { return _title; } set { __isset.title = true; this._title = value; } }
    public string Description { get { return _description; } set { __isset.description = true; this._description = value; } }
    public Dictionary<int, int> Animations { get { return _animations; } set { __isset.animations = true; this._animations = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool title, description, animations; }

    public AbilityMetaEntity() { }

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
            case 1: if (field.Type == TType.String) { Title = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { Description = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3:
              if (field.Type == TType.Map) {
                Animations = new Dictionary<int, int>();
                TMap _map = iprot.ReadMapBegin();
                // Key and value are both read as I32, key first, matching the order Write uses. As
                // with the rank maps, a repeated key keeps its last value.
                for (int _i = 0; _i < _map.Count; ++_i) { int _key = iprot.ReadI32(); int _val = iprot.ReadI32(); Animations[_key] = _val; }
                iprot.ReadMapEnd();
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
        oprot.WriteStructBegin(new TStruct("AbilityMetaEntity"));
        // Strings need a non-null value as well as the flag. A set empty string is still written.
        if (Title != null && __isset.title) { oprot.WriteFieldBegin(new TField("title", TType.String, 1)); oprot.WriteString(Title); oprot.WriteFieldEnd(); }
        if (Description != null && __isset.description) { oprot.WriteFieldBegin(new TField("description", TType.String, 2)); oprot.WriteString(Description); oprot.WriteFieldEnd(); }
        if (Animations != null && __isset.animations) {
          oprot.WriteFieldBegin(new TField("animations", TType.Map, 3));
          // Both the key type and the value type are I32, followed by the count. Each entry is
          // written as two plain ints, with no nested struct.
          oprot.WriteMapBegin(new TMap(TType.I32, TType.I32, Animations.Count));
          foreach (int _iter in Animations.Keys) { oprot.WriteI32(_iter); oprot.WriteI32(Animations[_iter]); }
          oprot.WriteMapEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AbilityMetaEntity(");
      bool __first = true;
      if (Title != null && __isset.title) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Title: "); __sb.Append(Title); }
      if (Description != null && __isset.description) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Description: "); __sb.Append(Description); }
      if (Animations != null && __isset.animations) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Animations: "); __sb.Append(Animations); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Wraps one SkillEntity under id 1. ComboListEntity holds a list of these.
  /// </summary>
  [Serializable]
  public class ComboSpecEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Battle.SkillEntity _current;

    public TelsaFen.MeldaVel.Protocol.Battle.SkillEntity Current { get { return _current; } set { __isset.current = true; this._current = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool current; }

    public ComboSpecEntity() { }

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
            // A non-Struct type under id 1 is skipped and Current stays null, so a Write of the
            // result emits an empty struct.
            case 1: if (field.Type == TType.Struct) { Current = new TelsaFen.MeldaVel.Protocol.Battle.SkillEntity(); Current.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("ComboSpecEntity"));
        // The only field. With Current null or unflagged, the output is just the struct markers
        // and the stop field.
        if (Current != null && __isset.current) { oprot.WriteFieldBegin(new TField("current", TType.Struct, 1)); Current.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("ComboSpecEntity(");
      bool __first = true;
      if (Current != null && __isset.current) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Current: "); __sb.Append(Current); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A list of ComboSpecEntity under id 1, used as the value of AbilitiesListEntity.ComboSpecs.
  /// </summary>
  [Serializable]
  public class ComboListEntity : TAbstractBase, TBase
  {
    private List<ComboSpecEntity> _specValues;

    public List<ComboSpecEntity> SpecValues { get { return _specValues; } set { __isset.specValues = true; this._specValues = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool specValues; }

    public ComboListEntity() { }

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
                SpecValues = new List<ComboSpecEntity>();
                TList _list = iprot.ReadListBegin();
                // Same fill as the ability lists: a fresh ComboSpecEntity per count in the header,
                // added in wire order, so the order survives a read followed by a write.
                for (int _i = 0; _i < _list.Count; ++_i) { ComboSpecEntity _elem = new ComboSpecEntity(); _elem.Read(iprot); SpecValues.Add(_elem); }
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
        oprot.WriteStructBegin(new TStruct("ComboListEntity"));
        if (SpecValues != null && __isset.specValues) {
          oprot.WriteFieldBegin(new TField("specValues", TType.List, 1));
          // Count is taken once for the header, and the foreach then writes exactly the elements
          // behind that count.
          oprot.WriteListBegin(new TList(TType.Struct, SpecValues.Count));
          foreach (ComboSpecEntity _iter in SpecValues) { _iter.Write(oprot); }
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
      // Gives ComboListEntity() when SpecValues is unset or null.
      StringBuilder __sb = new StringBuilder("ComboListEntity(");
      bool __first = true;
      if (SpecValues != null && __isset.specValues) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("SpecValues: "); __sb.Append(SpecValues); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
