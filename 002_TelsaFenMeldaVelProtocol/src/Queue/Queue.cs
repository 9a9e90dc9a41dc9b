/*
 * Reads and writes Thrift structs. EnqueueEntity carries four optional fields. PassEntity carries
 * a result code, an optional PassErrorEntity, string and i32 values, a string-keyed map of
 * QueuePlayerEntity records, and a list of i32 values. Each struct reads tagged fields until the
 * stop marker, sets properties whose setters raise the matching __isset flag, and writes only
 * flagged fields (non-null ones for reference types). The two enums travel as plain i32 values
 * cast on read and write, so their numbers are what peers agree on. Player, creature and ability
 * structs from other namespaces read and write themselves through the same protocol object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Queue
{
  /// <summary>
  /// Holds four optional fields: an i64 id, a QueueType sent as i32, an i32 step and a string. Read
  /// requires none of them, so a struct holding only the stop marker reads back with every flag
  /// false.
  /// </summary>
  [Serializable]
  public class EnqueueEntity : TAbstractBase, TBase
  {
    private long _creatureId;
    private QueueType _type;
    private int _tutorialAiStep;
    private string _villainPlayerId;

    public long CreatureId { get { return _creatureId; } set { __isset.creatureId = true; this._creatureId = value; } }
    public QueueType Type { get { return _type; } set { __isset.type = true; this._type = value; } }
    public int TutorialAiStep { get { return _tutorialAiStep; } set { __isset.tutorialAiStep = true; this._tutorialAiStep = value; } }
    public string VillainPlayerId { get { return _villainPlayerId; } set { __isset.villainPlayerId = true; this._villainPlayerId = value; } }

    /// <summary>
    /// This is a public struct field, so flags can be read or cleared directly. Setting one to
    /// false keeps a stored value out of Write.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool creatureId, type, tutorialAiStep, villainPlayerId; }

    public EnqueueEntity() { }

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
            // Field 1 must arrive as i64. An i32 sent under this ID is skipped, not widened, and
            // CreatureId stays unset.
            case 1: if (field.Type == TType.I64) { CreatureId = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // The cast accepts any i32, not only the defined members. For example, 2 becomes
            // QueueType.Ranked, while 9 is stored as an unnamed value that ToString prints as 9.
            case 2: if (field.Type == TType.I32) { Type = (QueueType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { TutorialAiStep = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { VillainPlayerId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("EnqueueEntity"));
        if (__isset.creatureId) { oprot.WriteFieldBegin(new TField("creatureId", TType.I64, 1)); oprot.WriteI64(CreatureId); oprot.WriteFieldEnd(); }
        // The enum goes out as its underlying int, so peers see the numeric values in QueueType,
        // not the member names.
        if (__isset.type) { oprot.WriteFieldBegin(new TField("type", TType.I32, 2)); oprot.WriteI32((int)Type); oprot.WriteFieldEnd(); }
        if (__isset.tutorialAiStep) { oprot.WriteFieldBegin(new TField("tutorialAiStep", TType.I32, 3)); oprot.WriteI32(TutorialAiStep); oprot.WriteFieldEnd(); }
        // A VillainPlayerId assigned null is flagged but still skipped here, so the peer sees the
        // field as absent. An empty string, by contrast, is written.
        if (VillainPlayerId != null && __isset.villainPlayerId) { oprot.WriteFieldBegin(new TField("villainPlayerId", TType.String, 4)); oprot.WriteString(VillainPlayerId); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Type prints by member name. With Type set to 1 and TutorialAiStep set to 0, the result is
    /// EnqueueEntity(Type: League, TutorialAiStep: 0).
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("EnqueueEntity(");
      bool __first = true;
      if (__isset.creatureId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CreatureId: "); __sb.Append(CreatureId); }
      if (__isset.type) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Type: "); __sb.Append(Type); }
      if (__isset.tutorialAiStep) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TutorialAiStep: "); __sb.Append(TutorialAiStep); }
      if (VillainPlayerId != null && __isset.villainPlayerId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("VillainPlayerId: "); __sb.Append(VillainPlayerId); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Holds nine optional fields, including a nested error struct (field 2), a map from string keys
  /// to QueuePlayerEntity (field 6) and a list of i32 values (field 9). Read and Write dispatch
  /// each field by its ID.
  /// </summary>
  [Serializable]
  public class PassEntity : TAbstractBase, TBase
  {
    private QueueResultType _result;
    private PassErrorEntity _error;
    private string _arenaId;
    private string _battleTag;
    private int _leagueRankId;
    private Dictionary<string, QueuePlayerEntity> _players;
    private int _optNodeId;
    private int _optNodePort;
    private List<int> _optResourceDelays;

    public QueueResultType Result { get { return _result; } set { __isset.result = true; this._result = value; } }
    public PassErrorEntity Error { get { return _error; } set { __isset.error = true; this._error = value; } }
    public string ArenaId { get { return _arenaId; } set { __isset.arenaId = true; this._arenaId = value; } }
    public string BattleTag { get { return _battleTag; } set { __isset.battleTag = true; this._battleTag = value; } }
    public int LeagueRankId { get { return _leagueRankId; } set { __isset.leagueRankId = true; this._leagueRankId = value; } }
    public Dictionary<string, QueuePlayerEntity> Players { get { return _players; } set { __isset.players = true; this._players = value; } }
    public int OptNodeId { get { return _optNodeId; } set { __isset.optNodeId = true; this._optNodeId = value; } }
    public int OptNodePort { get { return _optNodePort; } set { __isset.optNodePort = true; this._optNodePort = value; } }
    public List<int> OptResourceDelays { get { return _optResourceDelays; } set { __isset.optResourceDelays = true; this._optResourceDelays = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool result, error, arenaId, battleTag, leagueRankId, players, optNodeId, optNodePort, optResourceDelays; }

    public PassEntity() { }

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
            // Result is cast from the wire int just as QueueType is. For example, 3 reads as
            // Timeout, and values outside 0 to 3 are kept as unnamed enum values.
            case 1: if (field.Type == TType.I32) { Result = (QueueResultType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // A PassErrorEntity is created and read only when field 2 arrives as a struct.
            // Otherwise Error stays null with its flag false, which is how an absent error shows
            // up.
            case 2: if (field.Type == TType.Struct) { Error = new PassErrorEntity(); Error.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.String) { ArenaId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { BattleTag = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.I32) { LeagueRankId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6:
              if (field.Type == TType.Map) {
                // A new dictionary replaces any earlier one before it is filled, so a second field
                // 6 discards the first map instead of merging with it.
                Players = new Dictionary<string, QueuePlayerEntity>();
                TMap _map = iprot.ReadMapBegin();
                // Each entry is a string key followed by a full QueuePlayerEntity struct. The
                // indexer assignment keeps only the last value for a key repeated within one map,
                // so keys a, b, a leave two entries.
                for (int _i = 0; _i < _map.Count; ++_i) { string _key = iprot.ReadString(); QueuePlayerEntity _val = new QueuePlayerEntity(); _val.Read(iprot); Players[_key] = _val; }
                iprot.ReadMapEnd();
              } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 7: if (field.Type == TType.I32) { OptNodeId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 8: if (field.Type == TType.I32) { OptNodePort = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 9:
              if (field.Type == TType.List) {
                // Uses the same replace-then-fill pattern as the map. The list header's count
                // decides how many i32 values are read: a count of 2 reads two ints, and a count
                // of 0 leaves an empty list with its flag set.
                OptResourceDelays = new List<int>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { int _elem = iprot.ReadI32(); OptResourceDelays.Add(_elem); }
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
    /// Fields are written in ID order from 1 to 9, and each unflagged one is skipped. A PassEntity
    /// with only Result = QueueEmpty therefore writes one i32 field holding 2, followed by the stop
    /// marker.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("PassEntity"));
        if (__isset.result) { oprot.WriteFieldBegin(new TField("result", TType.I32, 1)); oprot.WriteI32((int)Result); oprot.WriteFieldEnd(); }
        if (Error != null && __isset.error) { oprot.WriteFieldBegin(new TField("error", TType.Struct, 2)); Error.Write(oprot); oprot.WriteFieldEnd(); }
        if (ArenaId != null && __isset.arenaId) { oprot.WriteFieldBegin(new TField("arenaId", TType.String, 3)); oprot.WriteString(ArenaId); oprot.WriteFieldEnd(); }
        if (BattleTag != null && __isset.battleTag) { oprot.WriteFieldBegin(new TField("battleTag", TType.String, 4)); oprot.WriteString(BattleTag); oprot.WriteFieldEnd(); }
        if (__isset.leagueRankId) { oprot.WriteFieldBegin(new TField("leagueRankId", TType.I32, 5)); oprot.WriteI32(LeagueRankId); oprot.WriteFieldEnd(); }
        // The map header gives the key type, value type and Players.Count before any entry is
        // written. The dictionary must hold exactly that many entries while the loop runs.
        if (Players != null && __isset.players) {
          oprot.WriteFieldBegin(new TField("players", TType.Map, 6));
          oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Players.Count));
          // Entries go out in the dictionary's enumeration order. The reader rebuilds entries by
          // key, so this order does not matter to it.
          foreach (string _iter in Players.Keys) { oprot.WriteString(_iter); Players[_iter].Write(oprot); }
          oprot.WriteMapEnd();
          oprot.WriteFieldEnd();
        }
        if (__isset.optNodeId) { oprot.WriteFieldBegin(new TField("optNodeId", TType.I32, 7)); oprot.WriteI32(OptNodeId); oprot.WriteFieldEnd(); }
        if (__isset.optNodePort) { oprot.WriteFieldBegin(new TField("optNodePort", TType.I32, 8)); oprot.WriteI32(OptNodePort); oprot.WriteFieldEnd(); }
        if (OptResourceDelays != null && __isset.optResourceDelays) {
          oprot.WriteFieldBegin(new TField("optResourceDelays", TType.List, 9));
          // The list header carries the element count, and the loop writes each int in list order.
          // A reader rebuilds the list in that same order.
          oprot.WriteListBegin(new TList(TType.I32, OptResourceDelays.Count));
          foreach (int _iter in OptResourceDelays) { oprot.WriteI32(_iter); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Fields appear in ID order, with a comma before every one after the first that is printed.
    /// Nested structs contribute their own ToString text.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PassEntity(");
      bool __first = true;
      if (__isset.result) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result); }
      if (Error != null && __isset.error) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Error: "); __sb.Append(Error); }
      if (ArenaId != null && __isset.arenaId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ArenaId: "); __sb.Append(ArenaId); }
      if (BattleTag != null && __isset.battleTag) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BattleTag: "); __sb.Append(BattleTag); }
      if (__isset.leagueRankId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("LeagueRankId: "); __sb.Append(LeagueRankId); }
      if (Players != null && __isset.players) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Players: "); __sb.Append(Players); }
      if (__isset.optNodeId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OptNodeId: "); __sb.Append(OptNodeId); }
      if (__isset.optNodePort) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OptNodePort: "); __sb.Append(OptNodePort); }
      if (OptResourceDelays != null && __isset.optResourceDelays) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OptResourceDelays: "); __sb.Append(OptResourceDelays); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Wraps one optional string message as field 1. PassEntity.Read builds an instance only when its
  /// field 2 arrives as a struct.
  /// </summary>
  [Serializable]
  public class PassErrorEntity : TAbstractBase, TBase
  {
    private string _message;

    public string Message { get { return _message; } set { __isset.message = true; this._message = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool message; }

    public PassErrorEntity() { }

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
            // A field 1 that is not a string is skipped, so Message stays null. The struct then
            // writes back as just its header and stop marker.
            case 1: if (field.Type == TType.String) { Message = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("PassErrorEntity"));
        if (Message != null && __isset.message) { oprot.WriteFieldBegin(new TField("message", TType.String, 1)); oprot.WriteString(Message); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("PassErrorEntity(");
      bool __first = true;
      if (Message != null && __isset.message) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Message: "); __sb.Append(Message); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Bundles three nested structs from other namespaces with a bool as fields 1 to 4. Here it
  /// appears only as a value in PassEntity's Players map.
  /// </summary>
  [Serializable]
  public class QueuePlayerEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Players.PlayerEntity _player;
    private TelsaFen.MeldaVel.Protocol.Creatures.CreatureEntity _creature;
    private TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity _abilities;
    private bool _isAi;

    public TelsaFen.MeldaVel.Protocol.Players.PlayerEntity Player { get { return _player; } set { __isset.player = true; this._player = value; } }
    public TelsaFen.MeldaVel.Protocol.Creatures.CreatureEntity Creature { get { return _creature; } set { __isset.creature = true; this._creature = value; } }
    public TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity Abilities { get { return _abilities; } set { __isset.abilities = true; this._abilities = value; } }
    public bool IsAi { get { return _isAi; } set { __isset.isAi = true; this._isAi = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool player, creature, abilities, isAi; }

    public QueuePlayerEntity() { }

    public void Read(TProtocol iprot)
    {
      // The depth counter wraps the nested Player, Creature and Abilities reads, and the finally
      // rebalances it if any of those reads throws.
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
            case 1: if (field.Type == TType.Struct) { Player = new TelsaFen.MeldaVel.Protocol.Players.PlayerEntity(); Player.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.Struct) { Creature = new TelsaFen.MeldaVel.Protocol.Creatures.CreatureEntity(); Creature.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.Struct) { Abilities = new TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity(); Abilities.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // IsAi must arrive typed bool. An absent IsAi also reads as false, so check
            // __isset.isAi to tell a sent false from a missing field.
            case 4: if (field.Type == TType.Bool) { IsAi = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("QueuePlayerEntity"));
        if (Player != null && __isset.player) { oprot.WriteFieldBegin(new TField("player", TType.Struct, 1)); Player.Write(oprot); oprot.WriteFieldEnd(); }
        if (Creature != null && __isset.creature) { oprot.WriteFieldBegin(new TField("creature", TType.Struct, 2)); Creature.Write(oprot); oprot.WriteFieldEnd(); }
        if (Abilities != null && __isset.abilities) { oprot.WriteFieldBegin(new TField("abilities", TType.Struct, 3)); Abilities.Write(oprot); oprot.WriteFieldEnd(); }
        // A false IsAi is still written when its flag is set, so the peer can tell an explicit
        // false from an omitted field.
        if (__isset.isAi) { oprot.WriteFieldBegin(new TField("isAi", TType.Bool, 4)); oprot.WriteBool(IsAi); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("QueuePlayerEntity(");
      bool __first = true;
      if (Player != null && __isset.player) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Player: "); __sb.Append(Player); }
      if (Creature != null && __isset.creature) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Creature: "); __sb.Append(Creature); }
      if (Abilities != null && __isset.abilities) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Abilities: "); __sb.Append(Abilities); }
      if (__isset.isAi) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("IsAi: "); __sb.Append(IsAi); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// The values of Result in PassEntity are sent as their i32 numbers. Renumbering a member changes
  /// what peers decode, while adding a new number leaves existing ones valid.
  /// </summary>
  public enum QueueResultType
  {
    Fight = 0,
    AutomaticBattle = 1,
    QueueEmpty = 2,
    Timeout = 3,
  }

  /// <summary>
  /// The values of Type in EnqueueEntity are cast to and from i32 on the wire, so these numbers
  /// must match the peer's.
  /// </summary>
  public enum QueueType
  {
    Ai = 0,
    League = 1,
    Ranked = 2,
    PrivateBattle = 3,
  }
}
