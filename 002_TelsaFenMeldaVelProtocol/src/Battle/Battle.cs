/*
 * Defines the battle data records exchanged over the Apache Thrift protocol: actions, characters,
 * effects, skills, snapshots with their metadata, and an Hsk request with its result and error.
 * Each record keeps private backing fields behind properties whose setters also raise a matching
 * flag in a public Isset struct, and those flags decide what Write emits and what ToString prints.
 * Read loops over incoming fields until a Stop marker, dispatches on field id and wire type, and
 * skips anything unknown or mistyped. Nested records (a snapshot's characters, action and
 * metadata; a skill's effects; a result's error) are read and written by calling the inner
 * record's own Read or Write on the same protocol, so the protocol's recursion depth counter rises
 * with each level of nesting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Battle
{
  /// <summary>
  /// Carries one action as three optional fields on the wire: skill id (1, i32), a time value (2,
  /// i64) and option flags (3, i32).
  /// </summary>
  [Serializable]
  public class ActionEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Backing fields default to 0. Assigning them directly instead of through the properties
    /// leaves the Isset flag false, so Write and ToString would skip the value.
    /// </summary>
    private int _skillId;
    private long _utcAt;
    private int _optFlags;

    /// <summary>
    /// The setter raises the flag even for 0, so an explicit 0 is still sent, while an untouched
    /// property is omitted even though its getter also returns 0.
    /// </summary>
    public int SkillId { get { return _skillId; } set { __isset.skillId = true; this._skillId = value; } }
    public long UtcAt { get { return _utcAt; } set { __isset.utcAt = true; this._utcAt = value; } }
    public int OptFlags { get { return _optFlags; } set { __isset.optFlags = true; this._optFlags = value; } }

    /// <summary>
    /// Public field, not a property, so callers can clear a flag in place, for example
    /// entity.__isset.skillId = false; the stored value stays but is no longer written or printed.
    /// The flags are how a receiver tells "sent as 0" from "not sent".
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool skillId, utcAt, optFlags; }

    /// <summary>
    /// A new instance has every flag false, so writing it straight away produces only the struct
    /// wrapper and the stop marker.
    /// </summary>
    public ActionEntity() { }

    /// <summary>
    /// Fills this instance from the protocol. It only assigns fields present in the input and never
    /// clears flags, so reusing an instance keeps values from an earlier Read for any field the new
    /// message lacks.
    /// </summary>
    public void Read(TProtocol iprot)
    {
      // Counts this struct level against the protocol's nesting limit; the finally block below
      // undoes the count even when reading throws, keeping the counter balanced for the caller.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          // The Stop field type marks the end of this struct's fields; Write produces it through
          // WriteFieldStop.
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // A matching id with an unexpected wire type is skipped instead of being read as i32,
            // which keeps the stream position aligned for the fields that follow.
            case 1: if (field.Type == TType.I32) { SkillId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I64) { UtcAt = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { OptFlags = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Unknown field ids are skipped whole, so a message with extra fields still parses and
            // only the three known ids are kept.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          // Every field, whether read or skipped, is closed with ReadFieldEnd before the loop
          // reads the next header.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Serializes only the fields whose flags are set, in ascending id order, then the stop marker;
    /// field names go into the headers, though compact encodings may send only ids and types.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("ActionEntity"));
        if (__isset.skillId) { oprot.WriteFieldBegin(new TField("skillId", TType.I32, 1)); oprot.WriteI32(SkillId); oprot.WriteFieldEnd(); }
        if (__isset.utcAt) { oprot.WriteFieldBegin(new TField("utcAt", TType.I64, 2)); oprot.WriteI64(UtcAt); oprot.WriteFieldEnd(); }
        if (__isset.optFlags) { oprot.WriteFieldBegin(new TField("optFlags", TType.I32, 3)); oprot.WriteI32(OptFlags); oprot.WriteFieldEnd(); }
        // The stop marker ends the field list; without it a reader's loop would keep consuming the
        // bytes that follow as field headers.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Builds a readable dump of the set fields only. With SkillId = 5 and OptFlags = 2 set, the
    /// first match appends "SkillId: 5" and clears __first, the second prepends ", ", giving
    /// "ActionEntity(SkillId: 5, OptFlags: 2)". With nothing set the result is "ActionEntity()".
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("ActionEntity(");
      bool __first = true;
      if (__isset.skillId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("SkillId: "); __sb.Append(SkillId); }
      if (__isset.utcAt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("UtcAt: "); __sb.Append(UtcAt); }
      if (__isset.optFlags) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OptFlags: "); __sb.Append(OptFlags); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Describes one character with seven i32 stats (ids 1 to 7) and a list of i32 values under id 8.
  /// </summary>
  [Serializable]
  public class CharacterEntity : TAbstractBase, TBase
  {
    private int _id;
    private int _health;
    private int _resource;
    private int _attack;
    private int _defence;
    private int _rps;
    private int _maxSkills;
    /// <summary>
    /// Holds whatever list reference the property receives; no copy is made, so later changes to
    /// the caller's list show up in the next Write.
    /// </summary>
    private List<int> _invalidSkills;

    public int Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public int Health { get { return _health; } set { __isset.health = true; this._health = value; } }
    public int Resource { get { return _resource; } set { __isset.resource = true; this._resource = value; } }
    public int Attack { get { return _attack; } set { __isset.attack = true; this._attack = value; } }
    public int Defence { get { return _defence; } set { __isset.defence = true; this._defence = value; } }
    public int Rps { get { return _rps; } set { __isset.rps = true; this._rps = value; } }
    public int MaxSkills { get { return _maxSkills; } set { __isset.maxSkills = true; this._maxSkills = value; } }
    /// <summary>
    /// Assigning null still raises the flag, but Write and ToString test for null first, so a
    /// set-but-null list is omitted from both.
    /// </summary>
    public List<int> InvalidSkills { get { return _invalidSkills; } set { __isset.invalidSkills = true; this._invalidSkills = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, health, resource, attack, defence, rps, maxSkills, invalidSkills; }

    public CharacterEntity() { }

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
            case 2: if (field.Type == TType.I32) { Health = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { Resource = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I32) { Attack = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I32) { Defence = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.I32) { Rps = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 7: if (field.Type == TType.I32) { MaxSkills = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Field 8 must arrive with the List wire type; anything else under this id is skipped.
            case 8:
              if (field.Type == TType.List) {
                // A fresh list replaces any previous one, so if id 8 appears twice the last
                // occurrence wins rather than the two being merged.
                InvalidSkills = new List<int>();
                // The element count comes from the list header; a count of 0 leaves an empty,
                // non-null list with its flag set, which Write will send back as an empty list.
                TList _list = iprot.ReadListBegin();
                // Reads exactly Count i32 values in wire order and appends them in that same
                // order.
                for (int _i = 0; _i < _list.Count; ++_i) { int _elem = iprot.ReadI32(); InvalidSkills.Add(_elem); }
                // ReadListEnd closes the list before the enclosing ReadFieldEnd; the two end calls
                // must stay in this order.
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

    /// <summary>
    /// Writes the seven scalar stats by id, then the list field when present, then the stop marker.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("CharacterEntity"));
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I32, 1)); oprot.WriteI32(Id); oprot.WriteFieldEnd(); }
        if (__isset.health) { oprot.WriteFieldBegin(new TField("health", TType.I32, 2)); oprot.WriteI32(Health); oprot.WriteFieldEnd(); }
        if (__isset.resource) { oprot.WriteFieldBegin(new TField("resource", TType.I32, 3)); oprot.WriteI32(Resource); oprot.WriteFieldEnd(); }
        if (__isset.attack) { oprot.WriteFieldBegin(new TField("attack", TType.I32, 4)); oprot.WriteI32(Attack); oprot.WriteFieldEnd(); }
        if (__isset.defence) { oprot.WriteFieldBegin(new TField("defence", TType.I32, 5)); oprot.WriteI32(Defence); oprot.WriteFieldEnd(); }
        if (__isset.rps) { oprot.WriteFieldBegin(new TField("rps", TType.I32, 6)); oprot.WriteI32(Rps); oprot.WriteFieldEnd(); }
        if (__isset.maxSkills) { oprot.WriteFieldBegin(new TField("maxSkills", TType.I32, 7)); oprot.WriteI32(MaxSkills); oprot.WriteFieldEnd(); }
        // Both checks are needed: the flag says the list was assigned, and the null test keeps a
        // null assignment from reaching Count.
        if (InvalidSkills != null && __isset.invalidSkills) {
          oprot.WriteFieldBegin(new TField("invalidSkills", TType.List, 8));
          // The header carries the element type and the count taken now; the list must not change
          // during the foreach below, since a List enumerator throws if its list is modified while
          // it is being enumerated.
          oprot.WriteListBegin(new TList(TType.I32, InvalidSkills.Count));
          foreach (int _iter in InvalidSkills) { oprot.WriteI32(_iter); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Same set-fields-only format as the other records, in id order.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CharacterEntity(");
      bool __first = true;
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.health) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Health: "); __sb.Append(Health); }
      if (__isset.resource) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource: "); __sb.Append(Resource); }
      if (__isset.attack) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Attack: "); __sb.Append(Attack); }
      if (__isset.defence) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Defence: "); __sb.Append(Defence); }
      if (__isset.rps) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rps: "); __sb.Append(Rps); }
      if (__isset.maxSkills) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("MaxSkills: "); __sb.Append(MaxSkills); }
      // Append(object) uses the list's own ToString, so this part shows what List<int>.ToString
      // returns rather than each element value.
      if (InvalidSkills != null && __isset.invalidSkills) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("InvalidSkills: "); __sb.Append(InvalidSkills); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Only one member is declared, with value 0, which is also the default for an unset ChangeType.
  /// </summary>
  public enum EffectChangeType
  {
    Add = 0,
  }

  /// <summary>
  /// Describes one effect: a string parameter name (id 1), two enum fields carried as i32 (ids 2
  /// and 3), and three i32 values (ids 4 to 6).
  /// </summary>
  [Serializable]
  public class EffectEntity : TAbstractBase, TBase
  {
    private string _targetParameter;
    /// <summary>
    /// Enum backing fields default to member 0, so an unset ChangeType reads as Add and an unset
    /// Target reads as Self; only the Isset flags show whether they were actually sent.
    /// </summary>
    private EffectChangeType _changeType;
    private EffectTarget _target;
    private int _value;
    private int _applyTime;
    private int _effectTime;

    /// <summary>
    /// Accepts null; the flag is raised anyway, but Write and ToString both skip a null value.
    /// </summary>
    public string TargetParameter { get { return _targetParameter; } set { __isset.targetParameter = true; this._targetParameter = value; } }
    public EffectChangeType ChangeType { get { return _changeType; } set { __isset.changeType = true; this._changeType = value; } }
    public EffectTarget Target { get { return _target; } set { __isset.target = true; this._target = value; } }
    public int Value { get { return _value; } set { __isset.value = true; this._value = value; } }
    public int ApplyTime { get { return _applyTime; } set { __isset.applyTime = true; this._applyTime = value; } }
    public int EffectTime { get { return _effectTime; } set { __isset.effectTime = true; this._effectTime = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool targetParameter, changeType, target, value, applyTime, effectTime; }

    public EffectEntity() { }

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
            // Strings are accepted only with the String wire type; other types under id 1 are
            // skipped.
            case 1: if (field.Type == TType.String) { TargetParameter = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // The cast does no range check, so any i32 is kept; a received 7 becomes
            // (EffectChangeType)7 and is written back unchanged as 7.
            case 2: if (field.Type == TType.I32) { ChangeType = (EffectChangeType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Same unchecked cast as ChangeType: undeclared numbers survive a Read and Write round
            // trip as they arrived.
            case 3: if (field.Type == TType.I32) { Target = (EffectTarget)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I32) { Value = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I32) { ApplyTime = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.I32) { EffectTime = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Enum fields go out as their underlying int; the string field is written only when it is set
    /// and not null.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("EffectEntity"));
        if (TargetParameter != null && __isset.targetParameter) { oprot.WriteFieldBegin(new TField("targetParameter", TType.String, 1)); oprot.WriteString(TargetParameter); oprot.WriteFieldEnd(); }
        // Casting back to int keeps whatever number the field holds, declared member or not.
        if (__isset.changeType) { oprot.WriteFieldBegin(new TField("changeType", TType.I32, 2)); oprot.WriteI32((int)ChangeType); oprot.WriteFieldEnd(); }
        if (__isset.target) { oprot.WriteFieldBegin(new TField("target", TType.I32, 3)); oprot.WriteI32((int)Target); oprot.WriteFieldEnd(); }
        if (__isset.value) { oprot.WriteFieldBegin(new TField("value", TType.I32, 4)); oprot.WriteI32(Value); oprot.WriteFieldEnd(); }
        if (__isset.applyTime) { oprot.WriteFieldBegin(new TField("applyTime", TType.I32, 5)); oprot.WriteI32(ApplyTime); oprot.WriteFieldEnd(); }
        if (__isset.effectTime) { oprot.WriteFieldBegin(new TField("effectTime", TType.I32, 6)); oprot.WriteI32(EffectTime); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("EffectEntity(");
      bool __first = true;
      if (TargetParameter != null && __isset.targetParameter) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TargetParameter: "); __sb.Append(TargetParameter); }
      // Enum ToString prints the member name when the value is declared (Add) and the bare number
      // otherwise.
      if (__isset.changeType) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChangeType: "); __sb.Append(ChangeType); }
      if (__isset.target) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Target: "); __sb.Append(Target); }
      if (__isset.value) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Value: "); __sb.Append(Value); }
      if (__isset.applyTime) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ApplyTime: "); __sb.Append(ApplyTime); }
      if (__isset.effectTime) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EffectTime: "); __sb.Append(EffectTime); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Only Self is declared, with value 0, the default for an unset Target.
  /// </summary>
  public enum EffectTarget
  {
    Self = 0,
  }

  /// <summary>
  /// Record with three string fields (ids 1, 2 and 4) and one i64 field (id 3).
  /// </summary>
  [Serializable]
  public class HskEntity : TAbstractBase, TBase
  {
    private string _arenaId;
    private string _battleTag;
    private long _playerIndexId;
    private string _signature;

    /// <summary>
    /// String properties accept null; a null value with its flag set is omitted from both Write and
    /// ToString.
    /// </summary>
    public string ArenaId { get { return _arenaId; } set { __isset.arenaId = true; this._arenaId = value; } }
    public string BattleTag { get { return _battleTag; } set { __isset.battleTag = true; this._battleTag = value; } }
    public long PlayerIndexId { get { return _playerIndexId; } set { __isset.playerIndexId = true; this._playerIndexId = value; } }
    public string Signature { get { return _signature; } set { __isset.signature = true; this._signature = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool arenaId, battleTag, playerIndexId, signature; }

    public HskEntity() { }

    /// <summary>
    /// Reads the four fields by id and wire type; a string id arriving with another wire type is
    /// skipped, leaving the property and flag as they were.
    /// </summary>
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
            case 1: if (field.Type == TType.String) { ArenaId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { BattleTag = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Field 3 requires the I64 wire type; an I32 under this id is skipped rather than
            // widened.
            case 3: if (field.Type == TType.I64) { PlayerIndexId = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { Signature = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Writes each string only when its flag is set and the value is not null, and the i64 whenever
    /// its flag is set; an empty string counts as set and is written.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("HskEntity"));
        if (ArenaId != null && __isset.arenaId) { oprot.WriteFieldBegin(new TField("arenaId", TType.String, 1)); oprot.WriteString(ArenaId); oprot.WriteFieldEnd(); }
        if (BattleTag != null && __isset.battleTag) { oprot.WriteFieldBegin(new TField("battleTag", TType.String, 2)); oprot.WriteString(BattleTag); oprot.WriteFieldEnd(); }
        if (__isset.playerIndexId) { oprot.WriteFieldBegin(new TField("playerIndexId", TType.I64, 3)); oprot.WriteI64(PlayerIndexId); oprot.WriteFieldEnd(); }
        if (Signature != null && __isset.signature) { oprot.WriteFieldBegin(new TField("signature", TType.String, 4)); oprot.WriteString(Signature); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Prints set, non-null fields in id order; strings are appended as they are, without quoting.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("HskEntity(");
      bool __first = true;
      if (ArenaId != null && __isset.arenaId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ArenaId: "); __sb.Append(ArenaId); }
      if (BattleTag != null && __isset.battleTag) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BattleTag: "); __sb.Append(BattleTag); }
      if (__isset.playerIndexId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerIndexId: "); __sb.Append(PlayerIndexId); }
      if (Signature != null && __isset.signature) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Signature: "); __sb.Append(Signature); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Wraps one optional nested HskErrorEntity under id 1; an instance whose Error is unset or null
  /// writes as an empty struct.
  /// </summary>
  [Serializable]
  public class HskResultEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Holds the nested record by reference, so changes made to it after assignment appear in the
    /// next Write.
    /// </summary>
    private HskErrorEntity _error;

    public HskErrorEntity Error { get { return _error; } set { __isset.error = true; this._error = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool error; }

    public HskResultEntity() { }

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
            // A fresh HskErrorEntity is created for every occurrence and fills itself from the
            // same protocol; its own Read raises the recursion depth one more level while it runs.
            case 1: if (field.Type == TType.Struct) { Error = new HskErrorEntity(); Error.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("HskResultEntity"));
        // The nested record writes its own struct begin, fields, stop marker and end between this
        // field's begin and end calls.
        if (Error != null && __isset.error) { oprot.WriteFieldBegin(new TField("error", TType.Struct, 1)); Error.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("HskResultEntity(");
      bool __first = true;
      // Appending the nested record calls its ToString, so with Msg set to "x" the output is
      // "HskResultEntity(Error: HskErrorEntity(Msg: x))".
      if (Error != null && __isset.error) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Error: "); __sb.Append(Error); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries a single optional string message under id 1.
  /// </summary>
  [Serializable]
  public class HskErrorEntity : TAbstractBase, TBase
  {
    private string _msg;

    public string Msg { get { return _msg; } set { __isset.msg = true; this._msg = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool msg; }

    public HskErrorEntity() { }

    /// <summary>
    /// Reads only field 1 as a string; all other ids and types are skipped until the stop marker.
    /// </summary>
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
            case 1: if (field.Type == TType.String) { Msg = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Emits the message only when it is set and not null; otherwise just the empty struct.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("HskErrorEntity"));
        if (Msg != null && __isset.msg) { oprot.WriteFieldBegin(new TField("msg", TType.String, 1)); oprot.WriteString(Msg); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Produces "HskErrorEntity(Msg: text)" when a message is set, else "HskErrorEntity()".
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("HskErrorEntity(");
      bool __first = true;
      if (Msg != null && __isset.msg) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Msg: "); __sb.Append(Msg); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Describes one skill: an id, a meta type enum carried as i32, a list of nested EffectEntity
  /// records under id 3, and three i32 values under ids 4 to 6.
  /// </summary>
  [Serializable]
  public class SkillEntity : TAbstractBase, TBase
  {
    private int _id;
    private SkillMetaType _metaType;
    /// <summary>
    /// The list reference is stored as given; its element records are shared with the caller, not
    /// copied.
    /// </summary>
    private List<EffectEntity> _effects;
    private int _resourceCost;
    private int _rechargeTime;
    private int _castTime;

    public int Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    /// <summary>
    /// Defaults to Unknown (0) until set, and like the effect enums accepts any i32 through Read.
    /// </summary>
    public SkillMetaType MetaType { get { return _metaType; } set { __isset.metaType = true; this._metaType = value; } }
    public List<EffectEntity> Effects { get { return _effects; } set { __isset.effects = true; this._effects = value; } }
    public int ResourceCost { get { return _resourceCost; } set { __isset.resourceCost = true; this._resourceCost = value; } }
    public int RechargeTime { get { return _rechargeTime; } set { __isset.rechargeTime = true; this._rechargeTime = value; } }
    public int CastTime { get { return _castTime; } set { __isset.castTime = true; this._castTime = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, metaType, effects, resourceCost, rechargeTime, castTime; }

    public SkillEntity() { }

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
            case 2: if (field.Type == TType.I32) { MetaType = (SkillMetaType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Field 3 must have the List wire type; anything else under this id is skipped whole.
            case 3:
              if (field.Type == TType.List) {
                // Replaces any earlier list, so a repeated id 3 keeps only the last list read.
                Effects = new List<EffectEntity>();
                TList _list = iprot.ReadListBegin();
                // Each element is a fresh EffectEntity that reads itself directly from the stream;
                // its Read adds one nesting level per element and removes it when done.
                for (int _i = 0; _i < _list.Count; ++_i) { EffectEntity _elem = new EffectEntity(); _elem.Read(iprot); Effects.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 4: if (field.Type == TType.I32) { ResourceCost = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I32) { RechargeTime = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.I32) { CastTime = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Writes id, meta type and the effects list (when set and not null) before the three timing
    /// and cost fields, keeping ascending id order.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("SkillEntity"));
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I32, 1)); oprot.WriteI32(Id); oprot.WriteFieldEnd(); }
        if (__isset.metaType) { oprot.WriteFieldBegin(new TField("metaType", TType.I32, 2)); oprot.WriteI32((int)MetaType); oprot.WriteFieldEnd(); }
        if (Effects != null && __isset.effects) {
          oprot.WriteFieldBegin(new TField("effects", TType.List, 3));
          // The header declares Struct elements and the current count, so every element must be a
          // non-null EffectEntity, or the _iter.Write call below throws part way through the list.
          oprot.WriteListBegin(new TList(TType.Struct, Effects.Count));
          foreach (EffectEntity _iter in Effects) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (__isset.resourceCost) { oprot.WriteFieldBegin(new TField("resourceCost", TType.I32, 4)); oprot.WriteI32(ResourceCost); oprot.WriteFieldEnd(); }
        if (__isset.rechargeTime) { oprot.WriteFieldBegin(new TField("rechargeTime", TType.I32, 5)); oprot.WriteI32(RechargeTime); oprot.WriteFieldEnd(); }
        if (__isset.castTime) { oprot.WriteFieldBegin(new TField("castTime", TType.I32, 6)); oprot.WriteI32(CastTime); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Set fields in id order; MetaType prints its member name, and Effects goes through List's own
    /// ToString rather than each element.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("SkillEntity(");
      bool __first = true;
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.metaType) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("MetaType: "); __sb.Append(MetaType); }
      if (Effects != null && __isset.effects) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Effects: "); __sb.Append(Effects); }
      if (__isset.resourceCost) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ResourceCost: "); __sb.Append(ResourceCost); }
      if (__isset.rechargeTime) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RechargeTime: "); __sb.Append(RechargeTime); }
      if (__isset.castTime) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CastTime: "); __sb.Append(CastTime); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Unknown = 0 doubles as the value of any SkillEntity whose MetaType was never set or sent.
  /// </summary>
  public enum SkillMetaType
  {
    Unknown = 0,
    Attack = 1,
    Heal = 2,
    Buff = 3,
    Debuff = 4,
  }

  /// <summary>
  /// One snapshot: a string-keyed map of CharacterEntity records (id 1), an i32 (id 2), a nested
  /// ActionEntity (id 3), a nested SnapshotMetadataEntity (id 4) and an i64 (id 5).
  /// </summary>
  [Serializable]
  public class SnapshotEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Keys are strings and values are whole CharacterEntity records; the dictionary is stored by
    /// reference, as assigned.
    /// </summary>
    private Dictionary<string, CharacterEntity> _characters;
    private int _timeLeft;
    private ActionEntity _action;
    private SnapshotMetadataEntity _metadata;
    private long _utcAt;

    public Dictionary<string, CharacterEntity> Characters { get { return _characters; } set { __isset.characters = true; this._characters = value; } }
    public int TimeLeft { get { return _timeLeft; } set { __isset.timeLeft = true; this._timeLeft = value; } }
    public ActionEntity Action { get { return _action; } set { __isset.action = true; this._action = value; } }
    public SnapshotMetadataEntity Metadata { get { return _metadata; } set { __isset.metadata = true; this._metadata = value; } }
    /// <summary>
    /// Separate from the UtcAt inside Action; each is set, written and read on its own.
    /// </summary>
    public long UtcAt { get { return _utcAt; } set { __isset.utcAt = true; this._utcAt = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool characters, timeLeft, action, metadata, utcAt; }

    public SnapshotEntity() { }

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
            // Field 1 must arrive with the Map wire type; otherwise the whole field is skipped.
            case 1:
              if (field.Type == TType.Map) {
                // A new dictionary replaces any earlier one, so a repeated id 1 keeps only the
                // last map read.
                Characters = new Dictionary<string, CharacterEntity>();
                TMap _map = iprot.ReadMapBegin();
                // For each of Count entries the key string is read before its value record,
                // matching the order Write uses. The indexer assignment means a key repeated
                // within one map overwrites the earlier value instead of throwing, so two entries
                // "a" and "a" leave one.
                for (int _i = 0; _i < _map.Count; ++_i) { string _key = iprot.ReadString(); CharacterEntity _val = new CharacterEntity(); _val.Read(iprot); Characters[_key] = _val; }
                iprot.ReadMapEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2: if (field.Type == TType.I32) { TimeLeft = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // A fresh ActionEntity reads itself from the stream, one nesting level deeper than
            // this snapshot.
            case 3: if (field.Type == TType.Struct) { Action = new ActionEntity(); Action.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Same pattern for the metadata record: new instance, own Read, own depth increment.
            case 4: if (field.Type == TType.Struct) { Metadata = new SnapshotMetadataEntity(); Metadata.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I64) { UtcAt = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Writes the map, then the scalar and nested fields in id order, each guarded by its flag and,
    /// for reference types, a null check.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("SnapshotEntity"));
        if (Characters != null && __isset.characters) {
          oprot.WriteFieldBegin(new TField("characters", TType.Map, 1));
          // The header records String keys, Struct values and the entry count taken before
          // enumeration.
          oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Characters.Count));
          // Iterates the keys and looks each value up again; entry order follows the dictionary's
          // enumeration. A null value throws at Write, and the map must not change during this
          // loop.
          foreach (string _iter in Characters.Keys) { oprot.WriteString(_iter); Characters[_iter].Write(oprot); }
          oprot.WriteMapEnd();
          oprot.WriteFieldEnd();
        }
        if (__isset.timeLeft) { oprot.WriteFieldBegin(new TField("timeLeft", TType.I32, 2)); oprot.WriteI32(TimeLeft); oprot.WriteFieldEnd(); }
        if (Action != null && __isset.action) { oprot.WriteFieldBegin(new TField("action", TType.Struct, 3)); Action.Write(oprot); oprot.WriteFieldEnd(); }
        if (Metadata != null && __isset.metadata) { oprot.WriteFieldBegin(new TField("metadata", TType.Struct, 4)); Metadata.Write(oprot); oprot.WriteFieldEnd(); }
        if (__isset.utcAt) { oprot.WriteFieldBegin(new TField("utcAt", TType.I64, 5)); oprot.WriteI64(UtcAt); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Nested Action and Metadata print through their own ToString, while the map prints via
    /// Dictionary's ToString rather than listing its entries.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("SnapshotEntity(");
      bool __first = true;
      if (Characters != null && __isset.characters) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Characters: "); __sb.Append(Characters); }
      if (__isset.timeLeft) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TimeLeft: "); __sb.Append(TimeLeft); }
      if (Action != null && __isset.action) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Action: "); __sb.Append(Action); }
      if (Metadata != null && __isset.metadata) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Metadata: "); __sb.Append(Metadata); }
      if (__isset.utcAt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("UtcAt: "); __sb.Append(UtcAt); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Snapshot metadata with nine optional fields: three bools (ids 1 to 3), two i32 (ids 4 and 5),
  /// two strings (ids 6 and 7) and two more i32 (ids 8 and 9).
  /// </summary>
  [Serializable]
  public class SnapshotMetadataEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// The bool fields default to false, so only the Isset flags show whether a false value was
    /// sent or the field was missing.
    /// </summary>
    private bool _readyPacket;
    private bool _finalPacket;
    private bool _isExplicitDiff;
    private int _emoteId;
    private int _resourceDelayIndex;
    private string _concedeBattleTag;
    private string _timeoutBattleTag;
    private int _attackApplyDiff;
    private int _defenceApplyDiff;

    public bool ReadyPacket { get { return _readyPacket; } set { __isset.readyPacket = true; this._readyPacket = value; } }
    public bool FinalPacket { get { return _finalPacket; } set { __isset.finalPacket = true; this._finalPacket = value; } }
    public bool IsExplicitDiff { get { return _isExplicitDiff; } set { __isset.isExplicitDiff = true; this._isExplicitDiff = value; } }
    public int EmoteId { get { return _emoteId; } set { __isset.emoteId = true; this._emoteId = value; } }
    public int ResourceDelayIndex { get { return _resourceDelayIndex; } set { __isset.resourceDelayIndex = true; this._resourceDelayIndex = value; } }
    public string ConcedeBattleTag { get { return _concedeBattleTag; } set { __isset.concedeBattleTag = true; this._concedeBattleTag = value; } }
    public string TimeoutBattleTag { get { return _timeoutBattleTag; } set { __isset.timeoutBattleTag = true; this._timeoutBattleTag = value; } }
    public int AttackApplyDiff { get { return _attackApplyDiff; } set { __isset.attackApplyDiff = true; this._attackApplyDiff = value; } }
    public int DefenceApplyDiff { get { return _defenceApplyDiff; } set { __isset.defenceApplyDiff = true; this._defenceApplyDiff = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool readyPacket, finalPacket, isExplicitDiff, emoteId, resourceDelayIndex, concedeBattleTag, timeoutBattleTag, attackApplyDiff, defenceApplyDiff; }

    public SnapshotMetadataEntity() { }

    /// <summary>
    /// Reads each id only with its expected wire type (Bool, I32 or String) and skips any mismatch
    /// or unknown id.
    /// </summary>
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
            // Bool fields need the Bool wire type; a 0 or 1 sent as I32 under these ids is
            // skipped, not converted.
            case 1: if (field.Type == TType.Bool) { ReadyPacket = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.Bool) { FinalPacket = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.Bool) { IsExplicitDiff = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I32) { EmoteId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I32) { ResourceDelayIndex = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.String) { ConcedeBattleTag = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 7: if (field.Type == TType.String) { TimeoutBattleTag = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 8: if (field.Type == TType.I32) { AttackApplyDiff = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 9: if (field.Type == TType.I32) { DefenceApplyDiff = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Emits only set fields, the two strings additionally only when not null, and ends with the
    /// stop marker.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("SnapshotMetadataEntity"));
        // A bool set to false is still written, because the flag rather than the value controls
        // output.
        if (__isset.readyPacket) { oprot.WriteFieldBegin(new TField("readyPacket", TType.Bool, 1)); oprot.WriteBool(ReadyPacket); oprot.WriteFieldEnd(); }
        if (__isset.finalPacket) { oprot.WriteFieldBegin(new TField("finalPacket", TType.Bool, 2)); oprot.WriteBool(FinalPacket); oprot.WriteFieldEnd(); }
        if (__isset.isExplicitDiff) { oprot.WriteFieldBegin(new TField("isExplicitDiff", TType.Bool, 3)); oprot.WriteBool(IsExplicitDiff); oprot.WriteFieldEnd(); }
        if (__isset.emoteId) { oprot.WriteFieldBegin(new TField("emoteId", TType.I32, 4)); oprot.WriteI32(EmoteId); oprot.WriteFieldEnd(); }
        if (__isset.resourceDelayIndex) { oprot.WriteFieldBegin(new TField("resourceDelayIndex", TType.I32, 5)); oprot.WriteI32(ResourceDelayIndex); oprot.WriteFieldEnd(); }
        if (ConcedeBattleTag != null && __isset.concedeBattleTag) { oprot.WriteFieldBegin(new TField("concedeBattleTag", TType.String, 6)); oprot.WriteString(ConcedeBattleTag); oprot.WriteFieldEnd(); }
        if (TimeoutBattleTag != null && __isset.timeoutBattleTag) { oprot.WriteFieldBegin(new TField("timeoutBattleTag", TType.String, 7)); oprot.WriteString(TimeoutBattleTag); oprot.WriteFieldEnd(); }
        if (__isset.attackApplyDiff) { oprot.WriteFieldBegin(new TField("attackApplyDiff", TType.I32, 8)); oprot.WriteI32(AttackApplyDiff); oprot.WriteFieldEnd(); }
        if (__isset.defenceApplyDiff) { oprot.WriteFieldBegin(new TField("defenceApplyDiff", TType.I32, 9)); oprot.WriteI32(DefenceApplyDiff); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Bools print through Boolean.ToString; with ReadyPacket = true and EmoteId = 3 set, the
    /// result is "SnapshotMetadataEntity(ReadyPacket: True, EmoteId: 3)".
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("SnapshotMetadataEntity(");
      bool __first = true;
      if (__isset.readyPacket) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ReadyPacket: "); __sb.Append(ReadyPacket); }
      if (__isset.finalPacket) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("FinalPacket: "); __sb.Append(FinalPacket); }
      if (__isset.isExplicitDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("IsExplicitDiff: "); __sb.Append(IsExplicitDiff); }
      if (__isset.emoteId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EmoteId: "); __sb.Append(EmoteId); }
      if (__isset.resourceDelayIndex) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ResourceDelayIndex: "); __sb.Append(ResourceDelayIndex); }
      if (ConcedeBattleTag != null && __isset.concedeBattleTag) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ConcedeBattleTag: "); __sb.Append(ConcedeBattleTag); }
      if (TimeoutBattleTag != null && __isset.timeoutBattleTag) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TimeoutBattleTag: "); __sb.Append(TimeoutBattleTag); }
      if (__isset.attackApplyDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("AttackApplyDiff: "); __sb.Append(AttackApplyDiff); }
      if (__isset.defenceApplyDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("DefenceApplyDiff: "); __sb.Append(DefenceApplyDiff); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
