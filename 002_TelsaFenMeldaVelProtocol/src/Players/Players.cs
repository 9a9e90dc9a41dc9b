/*
 * Defines the player Thrift structs: a player record that nests two rank structs and an energy
 * struct, an inbox of message structs, and a player list with an id sequence and an index, plus
 * the enum for message kinds. The two rank structs share one shape, a current layer, a next layer
 * and a point count, and differ only in the layer type they nest. Read loops over incoming fields
 * by ID until a stop marker and skips anything unknown or mistyped. Write emits only flagged,
 * non-null fields in ascending ID order and closes with a stop marker. The property setters are
 * where flags get raised, so values must go through them to be sent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Players
{
  /// <summary>
  /// A collection rank holds a current layer (field 1), an Nxt layer (field 2) and currentPoints
  /// (field 3, i32). Both layer fields use CollectionRankLayerEntity, and each is read into its own
  /// fresh instance.
  /// </summary>
  [Serializable]
  public class CollectionRankEntity : TAbstractBase, TBase
  {
    private CollectionRankLayerEntity _current;
    private CollectionRankLayerEntity _nxt;
    /// <summary>
    /// _currentPoints is a value type, so a 0 from an absent field and an explicit 0 look the same.
    /// Check __isset.currentPoints to tell them apart.
    /// </summary>
    private int _currentPoints;

    public CollectionRankLayerEntity Current { get { return _current; } set { __isset.current = true; this._current = value; } }
    public CollectionRankLayerEntity Nxt { get { return _nxt; } set { __isset.nxt = true; this._nxt = value; } }
    public int CurrentPoints { get { return _currentPoints; } set { __isset.currentPoints = true; this._currentPoints = value; } }

    public Isset __isset;
    /// <summary>
    /// The flags are public and writable. Clearing one drops that field from Write and ToString
    /// while the stored value stays in place.
    /// </summary>
    [Serializable]
    public struct Isset { public bool current, nxt, currentPoints; }

    public CollectionRankEntity() { }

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
            // Fields 1 and 2 share a type, so a peer that swaps their IDs swaps Current and Nxt
            // here without any error.
            case 1: if (field.Type == TType.Struct) { Current = new CollectionRankLayerEntity(); Current.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.Struct) { Nxt = new CollectionRankLayerEntity(); Nxt.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Integer fields are taken as they arrive, with no range check. Negative points, or
            // points above the next layer's requirement, pass through unchanged.
            case 3: if (field.Type == TType.I32) { CurrentPoints = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("CollectionRankEntity"));
        // Each struct field is written only if its reference is non-null and its flag is set. With
        // Nxt null, only fields 1 and 3 appear.
        if (Current != null && __isset.current) { oprot.WriteFieldBegin(new TField("current", TType.Struct, 1)); Current.Write(oprot); oprot.WriteFieldEnd(); }
        if (Nxt != null && __isset.nxt) { oprot.WriteFieldBegin(new TField("nxt", TType.Struct, 2)); Nxt.Write(oprot); oprot.WriteFieldEnd(); }
        // currentPoints goes out after the two struct fields, keeping IDs ascending.
        if (__isset.currentPoints) { oprot.WriteFieldBegin(new TField("currentPoints", TType.I32, 3)); oprot.WriteI32(CurrentPoints); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CollectionRankEntity(");
      bool __first = true;
      // Nested layers print through their own ToString. With Current {RankId 2, RequiredPoints
      // 100}, CurrentPoints 40 and Nxt unset, the result is "CollectionRankEntity(Current:
      // CollectionRankLayerEntity(RankId: 2, RequiredPoints: 100), CurrentPoints: 40)".
      if (Current != null && __isset.current) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Current: "); __sb.Append(Current); }
      if (Nxt != null && __isset.nxt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Nxt: "); __sb.Append(Nxt); }
      if (__isset.currentPoints) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentPoints: "); __sb.Append(CurrentPoints); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A collection-rank layer has rankId (field 1) and requiredPoints (field 2), both i32. It has no
  /// reference fields, so the flags alone decide what is written.
  /// </summary>
  [Serializable]
  public class CollectionRankLayerEntity : TAbstractBase, TBase
  {
    private int _rankId;
    private int _requiredPoints;

    public int RankId { get { return _rankId; } set { __isset.rankId = true; this._rankId = value; } }
    public int RequiredPoints { get { return _requiredPoints; } set { __isset.requiredPoints = true; this._requiredPoints = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rankId, requiredPoints; }

    public CollectionRankLayerEntity() { }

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
            // An i64 or any other wire type arriving under ID 1 or 2 is skipped, leaving the
            // property at 0 and its flag false.
            case 1: if (field.Type == TType.I32) { RankId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { RequiredPoints = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("CollectionRankLayerEntity"));
        // With neither flag set, the struct is written as just its begin and stop markers. That
        // reads back as an instance with both flags false.
        if (__isset.rankId) { oprot.WriteFieldBegin(new TField("rankId", TType.I32, 1)); oprot.WriteI32(RankId); oprot.WriteFieldEnd(); }
        if (__isset.requiredPoints) { oprot.WriteFieldBegin(new TField("requiredPoints", TType.I32, 2)); oprot.WriteI32(RequiredPoints); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CollectionRankLayerEntity(");
      bool __first = true;
      if (__isset.rankId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RankId: "); __sb.Append(RankId); }
      if (__isset.requiredPoints) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequiredPoints: "); __sb.Append(RequiredPoints); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// The Elo rank has the same layout as CollectionRankEntity: fields 1 and 2 hold
  /// LeagueRankLayerEntity layers and field 3 the current points. The two types share no code, so a
  /// change to one must be repeated in the other to keep them aligned.
  /// </summary>
  [Serializable]
  public class EloRankEntity : TAbstractBase, TBase
  {
    private LeagueRankLayerEntity _current;
    private LeagueRankLayerEntity _nxt;
    private int _currentPoints;

    public LeagueRankLayerEntity Current { get { return _current; } set { __isset.current = true; this._current = value; } }
    public LeagueRankLayerEntity Nxt { get { return _nxt; } set { __isset.nxt = true; this._nxt = value; } }
    public int CurrentPoints { get { return _currentPoints; } set { __isset.currentPoints = true; this._currentPoints = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool current, nxt, currentPoints; }

    public EloRankEntity() { }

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
            // Each occurrence allocates a new layer. A repeated field 1 replaces the earlier
            // Current instead of merging into it.
            case 1: if (field.Type == TType.Struct) { Current = new LeagueRankLayerEntity(); Current.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.Struct) { Nxt = new LeagueRankLayerEntity(); Nxt.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { CurrentPoints = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("EloRankEntity"));
        if (Current != null && __isset.current) { oprot.WriteFieldBegin(new TField("current", TType.Struct, 1)); Current.Write(oprot); oprot.WriteFieldEnd(); }
        if (Nxt != null && __isset.nxt) { oprot.WriteFieldBegin(new TField("nxt", TType.Struct, 2)); Nxt.Write(oprot); oprot.WriteFieldEnd(); }
        // Points are written after both layers. If both layers are null but the points flag is
        // set, the struct carries the points alone.
        if (__isset.currentPoints) { oprot.WriteFieldBegin(new TField("currentPoints", TType.I32, 3)); oprot.WriteI32(CurrentPoints); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("EloRankEntity(");
      bool __first = true;
      if (Current != null && __isset.current) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Current: "); __sb.Append(Current); }
      if (Nxt != null && __isset.nxt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Nxt: "); __sb.Append(Nxt); }
      if (__isset.currentPoints) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentPoints: "); __sb.Append(CurrentPoints); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A league layer has leagueId (field 1) and requiredEloPoints (field 2), both i32. It follows
  /// the same flag rules as the collection layer.
  /// </summary>
  [Serializable]
  public class LeagueRankLayerEntity : TAbstractBase, TBase
  {
    private int _leagueId;
    private int _requiredEloPoints;

    public int LeagueId { get { return _leagueId; } set { __isset.leagueId = true; this._leagueId = value; } }
    public int RequiredEloPoints { get { return _requiredEloPoints; } set { __isset.requiredEloPoints = true; this._requiredEloPoints = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool leagueId, requiredEloPoints; }

    public LeagueRankLayerEntity() { }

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
            // Read assigns through the property setters, which raise the flags, so a
            // read-then-write round trip keeps exactly the fields that arrived.
            case 1: if (field.Type == TType.I32) { LeagueId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { RequiredEloPoints = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("LeagueRankLayerEntity"));
        if (__isset.leagueId) { oprot.WriteFieldBegin(new TField("leagueId", TType.I32, 1)); oprot.WriteI32(LeagueId); oprot.WriteFieldEnd(); }
        if (__isset.requiredEloPoints) { oprot.WriteFieldBegin(new TField("requiredEloPoints", TType.I32, 2)); oprot.WriteI32(RequiredEloPoints); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("LeagueRankLayerEntity(");
      bool __first = true;
      if (__isset.leagueId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("LeagueId: "); __sb.Append(LeagueId); }
      if (__isset.requiredEloPoints) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequiredEloPoints: "); __sb.Append(RequiredEloPoints); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A player record has ten fields: 1 id (i64), 2 to 5 strings, 6 to 8 nested rank and energy
  /// structs, and 9 to 10 two i32 resources. Write drops strings and structs when null or
  /// unflagged, and drops the id and integers only when their flag is clear.
  /// </summary>
  [Serializable]
  public class PlayerEntity : TAbstractBase, TBase
  {
    private long _id;
    /// <summary>
    /// String fields are stored exactly as received, with no trimming or validation. An empty
    /// string counts as present.
    /// </summary>
    private string _playerId;
    private string _displayName;
    private string _playerFacebookId;
    private string _countryCode;
    private CollectionRankEntity _collectionRank;
    private EloRankEntity _eloRank;
    private PlayerEnergyEntity _energy;
    /// <summary>
    /// Resource1 and Resource2 are plain i32 values carried in fields 9 and 10, and nothing here
    /// links them to other fields.
    /// </summary>
    private int _resource1;
    private int _resource2;

    public long Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public string PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public string DisplayName { get { return _displayName; } set { __isset.displayName = true; this._displayName = value; } }
    public string PlayerFacebookId { get { return _playerFacebookId; } set { __isset.playerFacebookId = true; this._playerFacebookId = value; } }
    public string CountryCode { get { return _countryCode; } set { __isset.countryCode = true; this._countryCode = value; } }
    public CollectionRankEntity CollectionRank { get { return _collectionRank; } set { __isset.collectionRank = true; this._collectionRank = value; } }
    public EloRankEntity EloRank { get { return _eloRank; } set { __isset.eloRank = true; this._eloRank = value; } }
    public PlayerEnergyEntity Energy { get { return _energy; } set { __isset.energy = true; this._energy = value; } }
    public int Resource1 { get { return _resource1; } set { __isset.resource1 = true; this._resource1 = value; } }
    public int Resource2 { get { return _resource2; } set { __isset.resource2 = true; this._resource2 = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id, playerId, displayName, playerFacebookId, countryCode, collectionRank, eloRank, energy, resource1, resource2; }

    public PlayerEntity() { }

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
            // Id must arrive as i64. A peer sending it as i32 has it skipped rather than widened,
            // so Id stays 0 with its flag false.
            case 1: if (field.Type == TType.I64) { Id = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // An empty string on the wire yields an empty, flagged property. An absent field
            // leaves the property null.
            case 2: if (field.Type == TType.String) { PlayerId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.String) { DisplayName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { PlayerFacebookId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.String) { CountryCode = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Nested structs read themselves and can nest further, since EloRank reads two layers.
            // Each level adds one to the shared recursion count.
            case 6: if (field.Type == TType.Struct) { CollectionRank = new CollectionRankEntity(); CollectionRank.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 7: if (field.Type == TType.Struct) { EloRank = new EloRankEntity(); EloRank.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 8: if (field.Type == TType.Struct) { Energy = new PlayerEnergyEntity(); Energy.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 9: if (field.Type == TType.I32) { Resource1 = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 10: if (field.Type == TType.I32) { Resource2 = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PlayerEntity"));
        // Fields go out in ID order 1 to 10. Read does not rely on this order because it
        // dispatches on ID.
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I64, 1)); oprot.WriteI64(Id); oprot.WriteFieldEnd(); }
        if (PlayerId != null && __isset.playerId) { oprot.WriteFieldBegin(new TField("playerId", TType.String, 2)); oprot.WriteString(PlayerId); oprot.WriteFieldEnd(); }
        if (DisplayName != null && __isset.displayName) { oprot.WriteFieldBegin(new TField("displayName", TType.String, 3)); oprot.WriteString(DisplayName); oprot.WriteFieldEnd(); }
        if (PlayerFacebookId != null && __isset.playerFacebookId) { oprot.WriteFieldBegin(new TField("playerFacebookId", TType.String, 4)); oprot.WriteString(PlayerFacebookId); oprot.WriteFieldEnd(); }
        if (CountryCode != null && __isset.countryCode) { oprot.WriteFieldBegin(new TField("countryCode", TType.String, 5)); oprot.WriteString(CountryCode); oprot.WriteFieldEnd(); }
        if (CollectionRank != null && __isset.collectionRank) { oprot.WriteFieldBegin(new TField("collectionRank", TType.Struct, 6)); CollectionRank.Write(oprot); oprot.WriteFieldEnd(); }
        if (EloRank != null && __isset.eloRank) { oprot.WriteFieldBegin(new TField("eloRank", TType.Struct, 7)); EloRank.Write(oprot); oprot.WriteFieldEnd(); }
        // Energy is written by PlayerEnergyEntity.Write, which closes with its own stop marker
        // before this struct goes on to fields 9 and 10.
        if (Energy != null && __isset.energy) { oprot.WriteFieldBegin(new TField("energy", TType.Struct, 8)); Energy.Write(oprot); oprot.WriteFieldEnd(); }
        if (__isset.resource1) { oprot.WriteFieldBegin(new TField("resource1", TType.I32, 9)); oprot.WriteI32(Resource1); oprot.WriteFieldEnd(); }
        if (__isset.resource2) { oprot.WriteFieldBegin(new TField("resource2", TType.I32, 10)); oprot.WriteI32(Resource2); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PlayerEntity(");
      bool __first = true;
      // Fields print in ID order. A player with only Id 5 and Resource2 9 set gives
      // "PlayerEntity(Id: 5, Resource2: 9)".
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (PlayerId != null && __isset.playerId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (DisplayName != null && __isset.displayName) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("DisplayName: "); __sb.Append(DisplayName); }
      if (PlayerFacebookId != null && __isset.playerFacebookId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerFacebookId: "); __sb.Append(PlayerFacebookId); }
      if (CountryCode != null && __isset.countryCode) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CountryCode: "); __sb.Append(CountryCode); }
      if (CollectionRank != null && __isset.collectionRank) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CollectionRank: "); __sb.Append(CollectionRank); }
      if (EloRank != null && __isset.eloRank) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EloRank: "); __sb.Append(EloRank); }
      if (Energy != null && __isset.energy) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Energy: "); __sb.Append(Energy); }
      if (__isset.resource1) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource1: "); __sb.Append(Resource1); }
      if (__isset.resource2) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource2: "); __sb.Append(Resource2); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Energy state has currentEnergy and rootEnergy as i32 in fields 1 and 2, and refreshesIn as i64
  /// in field 3. No relation between the two energies is enforced, so currentEnergy above
  /// rootEnergy or below zero is read and written as is.
  /// </summary>
  [Serializable]
  public class PlayerEnergyEntity : TAbstractBase, TBase
  {
    private int _currentEnergy;
    private int _rootEnergy;
    private long _refreshesIn;

    public int CurrentEnergy { get { return _currentEnergy; } set { __isset.currentEnergy = true; this._currentEnergy = value; } }
    public int RootEnergy { get { return _rootEnergy; } set { __isset.rootEnergy = true; this._rootEnergy = value; } }
    public long RefreshesIn { get { return _refreshesIn; } set { __isset.refreshesIn = true; this._refreshesIn = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool currentEnergy, rootEnergy, refreshesIn; }

    public PlayerEnergyEntity() { }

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
            case 1: if (field.Type == TType.I32) { CurrentEnergy = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { RootEnergy = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // refreshesIn must arrive as i64, because the wire type is matched exactly. An i32
            // sent under ID 3 is skipped and leaves RefreshesIn unset.
            case 3: if (field.Type == TType.I64) { RefreshesIn = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PlayerEnergyEntity"));
        // With only CurrentEnergy = 5 assigned, Write emits field 1 alone. The reader then sees
        // RootEnergy and RefreshesIn as unflagged zeros.
        if (__isset.currentEnergy) { oprot.WriteFieldBegin(new TField("currentEnergy", TType.I32, 1)); oprot.WriteI32(CurrentEnergy); oprot.WriteFieldEnd(); }
        if (__isset.rootEnergy) { oprot.WriteFieldBegin(new TField("rootEnergy", TType.I32, 2)); oprot.WriteI32(RootEnergy); oprot.WriteFieldEnd(); }
        if (__isset.refreshesIn) { oprot.WriteFieldBegin(new TField("refreshesIn", TType.I64, 3)); oprot.WriteI64(RefreshesIn); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PlayerEnergyEntity(");
      bool __first = true;
      if (__isset.currentEnergy) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentEnergy: "); __sb.Append(CurrentEnergy); }
      if (__isset.rootEnergy) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RootEnergy: "); __sb.Append(RootEnergy); }
      if (__isset.refreshesIn) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("RefreshesIn: "); __sb.Append(RefreshesIn); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// An inbox holds a list of message structs in field 1.
  /// </summary>
  [Serializable]
  public class PlayerInboxEntity : TAbstractBase, TBase
  {
    private List<PlayerMessageEntity> _inbox;

    public List<PlayerMessageEntity> Inbox { get { return _inbox; } set { __isset.inbox = true; this._inbox = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool inbox; }

    public PlayerInboxEntity() { }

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
                // Each occurrence of field 1 replaces any previous Inbox with a new list. A zero
                // count gives an empty, flagged list rather than null.
                Inbox = new List<PlayerMessageEntity>();
                TList _list = iprot.ReadListBegin();
                // Each message reads itself in turn. If one element throws, this Read exits with
                // the earlier elements already added and without reaching ReadListEnd.
                for (int _i = 0; _i < _list.Count; ++_i) { PlayerMessageEntity _elem = new PlayerMessageEntity(); _elem.Read(iprot); Inbox.Add(_elem); }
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
        oprot.WriteStructBegin(new TStruct("PlayerInboxEntity"));
        if (Inbox != null && __isset.inbox) {
          oprot.WriteFieldBegin(new TField("inbox", TType.List, 1));
          // The count header comes from Inbox.Count before any element is written. Every entry
          // must therefore be non-null, and the list must stay unchanged until the loop ends.
          oprot.WriteListBegin(new TList(TType.Struct, Inbox.Count));
          foreach (PlayerMessageEntity _iter in Inbox) { _iter.Write(oprot); }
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
      StringBuilder __sb = new StringBuilder("PlayerInboxEntity(");
      bool __first = true;
      if (Inbox != null && __isset.inbox) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Inbox: "); __sb.Append(Inbox); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// A message has a type in field 1 (i32 cast to PlayerMessageType) and strings in fields 2 to 6:
  /// message, title, sender display name, sender player id and messageUuid. Field 7 is at, as i64.
  /// </summary>
  [Serializable]
  public class PlayerMessageEntity : TAbstractBase, TBase
  {
    private PlayerMessageType _messageType;
    private string _message;
    private string _title;
    private string _senderDisplayName;
    private string _senderPlayerId;
    private string _messageUuid;
    /// <summary>
    /// _at is a plain long, and nothing here fixes its unit or starting point.
    /// </summary>
    private long _at;

    public PlayerMessageType MessageType { get { return _messageType; } set { __isset.messageType = true; this._messageType = value; } }
    public string Message { get { return _message; } set { __isset.message = true; this._message = value; } }
    public string Title { get { return _title; } set { __isset.title = true; this._title = value; } }
    public string SenderDisplayName { get { return _senderDisplayName; } set { __isset.senderDisplayName = true; this._senderDisplayName = value; } }
    public string SenderPlayerId { get { return _senderPlayerId; } set { __isset.senderPlayerId = true; this._senderPlayerId = value; } }
    public string MessageUuid { get { return _messageUuid; } set { __isset.messageUuid = true; this._messageUuid = value; } }
    public long At { get { return _at; } set { __isset.at = true; this._at = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool messageType, message, title, senderDisplayName, senderPlayerId, messageUuid, at; }

    public PlayerMessageEntity() { }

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
            // Any i32 is cast, so values outside 0 to 2 survive as unnamed PlayerMessageType
            // values and are written back unchanged.
            case 1: if (field.Type == TType.I32) { MessageType = (PlayerMessageType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { Message = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.String) { Title = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { SenderDisplayName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.String) { SenderPlayerId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // MessageUuid is kept as a plain string; its format is neither parsed nor checked.
            case 6: if (field.Type == TType.String) { MessageUuid = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 7: if (field.Type == TType.I64) { At = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PlayerMessageEntity"));
        // The enum is written as its underlying int, so the member values in PlayerMessageType are
        // what peers receive.
        if (__isset.messageType) { oprot.WriteFieldBegin(new TField("messageType", TType.I32, 1)); oprot.WriteI32((int)MessageType); oprot.WriteFieldEnd(); }
        if (Message != null && __isset.message) { oprot.WriteFieldBegin(new TField("message", TType.String, 2)); oprot.WriteString(Message); oprot.WriteFieldEnd(); }
        if (Title != null && __isset.title) { oprot.WriteFieldBegin(new TField("title", TType.String, 3)); oprot.WriteString(Title); oprot.WriteFieldEnd(); }
        if (SenderDisplayName != null && __isset.senderDisplayName) { oprot.WriteFieldBegin(new TField("senderDisplayName", TType.String, 4)); oprot.WriteString(SenderDisplayName); oprot.WriteFieldEnd(); }
        if (SenderPlayerId != null && __isset.senderPlayerId) { oprot.WriteFieldBegin(new TField("senderPlayerId", TType.String, 5)); oprot.WriteString(SenderPlayerId); oprot.WriteFieldEnd(); }
        if (MessageUuid != null && __isset.messageUuid) { oprot.WriteFieldBegin(new TField("messageUuid", TType.String, 6)); oprot.WriteString(MessageUuid); oprot.WriteFieldEnd(); }
        // At goes out last as field 7, gated by its flag alone.
        if (__isset.at) { oprot.WriteFieldBegin(new TField("at", TType.I64, 7)); oprot.WriteI64(At); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PlayerMessageEntity(");
      bool __first = true;
      // MessageType prints its member name, or the number if the value has no name.
      if (__isset.messageType) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("MessageType: "); __sb.Append(MessageType); }
      if (Message != null && __isset.message) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Message: "); __sb.Append(Message); }
      if (Title != null && __isset.title) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Title: "); __sb.Append(Title); }
      if (SenderDisplayName != null && __isset.senderDisplayName) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("SenderDisplayName: "); __sb.Append(SenderDisplayName); }
      if (SenderPlayerId != null && __isset.senderPlayerId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("SenderPlayerId: "); __sb.Append(SenderPlayerId); }
      if (MessageUuid != null && __isset.messageUuid) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("MessageUuid: "); __sb.Append(MessageUuid); }
      if (__isset.at) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("At: "); __sb.Append(At); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// These integers are what is sent on the wire. Changing them alters how every stored or received
  /// message type is decoded.
  /// </summary>
  public enum PlayerMessageType
  {
    PrivateType = 0,
    BattleType = 1,
    NotifyType = 2,
  }

  /// <summary>
  /// A player list has a list of players (field 1), a separate list of i64 ids (field 2) and
  /// selfIndex (field 3, i64). Nothing here ties IdsSeq to Players or checks that SelfIndex lies
  /// within either list.
  /// </summary>
  [Serializable]
  public class PlayersListEntity : TAbstractBase, TBase
  {
    private List<PlayerEntity> _players;
    private List<long> _idsSeq;
    /// <summary>
    /// SelfIndex is a long, while the List indexer takes an int. Using it as an index needs a cast
    /// and a bounds check by the caller.
    /// </summary>
    private long _selfIndex;

    public List<PlayerEntity> Players { get { return _players; } set { __isset.players = true; this._players = value; } }
    public List<long> IdsSeq { get { return _idsSeq; } set { __isset.idsSeq = true; this._idsSeq = value; } }
    public long SelfIndex { get { return _selfIndex; } set { __isset.selfIndex = true; this._selfIndex = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool players, idsSeq, selfIndex; }

    public PlayersListEntity() { }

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
                // Each occurrence of field 1 rebuilds Players, and each element reads itself
                // through PlayerEntity.Read.
                Players = new List<PlayerEntity>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { PlayerEntity _elem = new PlayerEntity(); _elem.Read(iprot); Players.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.List) {
                // IdsSeq is read independently of Players, so their lengths can differ. An absent
                // field 2 leaves IdsSeq null.
                IdsSeq = new List<long>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { long _elem = iprot.ReadI64(); IdsSeq.Add(_elem); }
                iprot.ReadListEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            // selfIndex must arrive as i64. A mismatched type leaves it at 0 with its flag false,
            // which looks like index 0 unless the flag is checked.
            case 3: if (field.Type == TType.I64) { SelfIndex = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PlayersListEntity"));
        // The three fields are written independently, so one list can be sent while the other is
        // null or unflagged.
        if (Players != null && __isset.players) {
          oprot.WriteFieldBegin(new TField("players", TType.List, 1));
          oprot.WriteListBegin(new TList(TType.Struct, Players.Count));
          foreach (PlayerEntity _iter in Players) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        if (IdsSeq != null && __isset.idsSeq) {
          oprot.WriteFieldBegin(new TField("idsSeq", TType.List, 2));
          // The header declares i64 elements, matching Read, which takes each element with
          // ReadI64.
          oprot.WriteListBegin(new TList(TType.I64, IdsSeq.Count));
          foreach (long _iter in IdsSeq) { oprot.WriteI64(_iter); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        // SelfIndex is written whenever its flag is set, even if both lists are absent.
        if (__isset.selfIndex) { oprot.WriteFieldBegin(new TField("selfIndex", TType.I64, 3)); oprot.WriteI64(SelfIndex); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PlayersListEntity(");
      bool __first = true;
      if (Players != null && __isset.players) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Players: "); __sb.Append(Players); }
      if (IdsSeq != null && __isset.idsSeq) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("IdsSeq: "); __sb.Append(IdsSeq); }
      if (__isset.selfIndex) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("SelfIndex: "); __sb.Append(SelfIndex); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
