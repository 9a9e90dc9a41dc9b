/*
 * Defines serializable message types for map markers, the players listed with them, a marker's
 * current claimer and a battle outcome, and each type reads and writes itself field by field
 * through a Thrift TProtocol. Each class stores its values in private fields behind properties,
 * and every setter also raises a matching flag in a public __isset struct; those flags decide
 * which fields Write sends and ToString prints. Read walks the incoming struct until a Stop field,
 * dispatching on field ID and skipping any ID or wire type it does not expect, so input carrying
 * extra fields still parses. MarkersEntity holds lists of MarkerEntity and PlayerMarkerEntity, and
 * MarkerEntity nests a RankedBoxEntity and a MarkerClaimerEntity, so reading or writing an outer
 * object drives the inner ones in turn. Every Read and Write wraps its work in
 * IncrementRecursionDepth and DecrementRecursionDepth inside try/finally, so the depth count is
 * restored even when a nested call throws.
 */
using System;
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Protocol.Markers
{

  /// <summary>
  /// Structs
  /// </summary>
  [Serializable]
  public class MarkerEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Backing fields hold the last assigned or read value; the value-type ones start at 0 or 0.0,
    /// so an unset Lat and a Lat explicitly set to 0.0 can be told apart only by the __isset flag.
    /// </summary>
    private string _uuid;
    private int _rankId;
    private long _createdAt;
    private double _lat;
    private double _lng;
    private TelsaFen.MeldaVel.Protocol.Meta.RankedBoxEntity _rankedContents;
    private MarkerClaimerEntity _currentClaimer;

    /// <summary>
    /// __isset is public and mutable: clearing a flag directly hides that field from Write and
    /// ToString without changing the stored value, and raising a flag for a null reference field
    /// still writes nothing, because those checks also test for null.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset
    {
      public bool uuid;
      public bool rankId;
      public bool createdAt;
      public bool lat;
      public bool lng;
      public bool rankedContents;
      public bool currentClaimer;
    }

    /// <summary>
    /// The constructor presets nothing, so a new instance has every flag false and writes only the
    /// Stop marker until properties are assigned.
    /// </summary>
    public MarkerEntity() {
    }

    public string Uuid
    {
      get
      {
        return _uuid;
      }
      set
      {
        // Each setter raises its flag before storing, even when the value is null or unchanged;
        // nothing in the properties can lower a flag again.
        __isset.uuid = true;
        this._uuid = value;
      }
    }

    public int RankId
    {
      get
      {
        return _rankId;
      }
      set
      {
        __isset.rankId = true;
        this._rankId = value;
      }
    }

    public long CreatedAt
    {
      get
      {
        return _createdAt;
      }
      set
      {
        __isset.createdAt = true;
        this._createdAt = value;
      }
    }

    public double Lat
    {
      get
      {
        return _lat;
      }
      set
      {
        __isset.lat = true;
        this._lat = value;
      }
    }

    public double Lng
    {
      get
      {
        return _lng;
      }
      set
      {
        __isset.lng = true;
        this._lng = value;
      }
    }

    /// <summary>
    /// Holds a reference to the nested struct, so assigning shares that instance, and later changes
    /// made through it show up when this marker is written.
    /// </summary>
    public TelsaFen.MeldaVel.Protocol.Meta.RankedBoxEntity RankedContents
    {
      get
      {
        return _rankedContents;
      }
      set
      {
        __isset.rankedContents = true;
        this._rankedContents = value;
      }
    }

    public MarkerClaimerEntity CurrentClaimer
    {
      get
      {
        return _currentClaimer;
      }
      set
      {
        __isset.currentClaimer = true;
        this._currentClaimer = value;
      }
    }

    /// <summary>
    /// Fills this instance from the protocol. Fields absent from the input keep whatever value and
    /// flag the object already had, because nothing is reset first, so reading into a reused
    /// instance can mix old and new data.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // Raises the protocol's nesting count for this struct; the finally block lowers it again
      // even if a read throws, which keeps the count balanced across the nested RankedContents and
      // CurrentClaimer reads.
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        // The loop has no field count; it ends only when the input supplies a Stop field.
        while (true)
        {
          field = iprot.ReadFieldBegin();
          // A Stop field carries no value and has no matching ReadFieldEnd, so the loop exits
          // before that call.
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          // Dispatch is by field ID, not by position, so fields may arrive in any order. A field
          // whose ID matches but whose wire type differs is skipped rather than read, which leaves
          // the property untouched.
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.String) {
                // Assigning through the property instead of the backing field is what raises
                // __isset.uuid, so that Write will later send the value back out.
                Uuid = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.I32) {
                RankId = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.I64) {
                CreatedAt = iprot.ReadI64();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.Double) {
                Lat = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.Double) {
                Lng = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                // A fresh RankedBoxEntity is created for each occurrence and then reads itself
                // from the same protocol, so the nested struct's fields are consumed here before
                // the outer loop continues.
                RankedContents = new TelsaFen.MeldaVel.Protocol.Meta.RankedBoxEntity();
                RankedContents.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                // Field 7 follows the same nested pattern: a new MarkerClaimerEntity replaces any
                // previous claimer and parses its own fields up to its own Stop marker.
                CurrentClaimer = new MarkerClaimerEntity();
                CurrentClaimer.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              // Unknown field IDs are consumed by TProtocolUtil.Skip according to their wire type,
              // so extra fields are discarded and the read position stays aligned with the next
              // field header.
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Runs after every non-Stop field, whether it was read or skipped, to close that field
          // in the protocol.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Serialises only the fields whose flag is set, in ascending ID order 1 to 7, and then a Stop
    /// marker. For example, a marker with only Uuid and Lat assigned produces field 1 (string) and
    /// field 4 (double) and nothing else.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MarkerEntity");
        oprot.WriteStructBegin(struc);
        // A single TField instance is refilled with name, type and ID before each WriteFieldBegin
        // call, instead of a new one being allocated per field.
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        // Reference-typed fields need both a non-null value and a raised flag; setting Uuid to
        // null marks it as set but still leaves it out here.
        if (Uuid != null && __isset.uuid) {
          field.Name = "uuid";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Uuid);
          oprot.WriteFieldEnd();
        }
        // Value-typed fields depend on the flag alone, so a RankId set to 0 is written as an I32
        // 0, while a RankId that was never set is omitted.
        if (__isset.rankId) {
          field.Name = "rankId";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(RankId);
          oprot.WriteFieldEnd();
        }
        if (__isset.createdAt) {
          field.Name = "createdAt";
          field.Type = Thrift.Protocol.TType.I64;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(CreatedAt);
          oprot.WriteFieldEnd();
        }
        if (__isset.lat) {
          field.Name = "lat";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Lat);
          oprot.WriteFieldEnd();
        }
        if (__isset.lng) {
          field.Name = "lng";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Lng);
          oprot.WriteFieldEnd();
        }
        if (RankedContents != null && __isset.rankedContents) {
          field.Name = "rankedContents";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          // The nested struct writes its own struct begin, fields, Stop and struct end between
          // this field's begin and end markers.
          RankedContents.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (CurrentClaimer != null && __isset.currentClaimer) {
          field.Name = "currentClaimer";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          CurrentClaimer.Write(oprot);
          oprot.WriteFieldEnd();
        }
        // The Stop marker is what lets a reader's loop end; the receiving Read keeps taking field
        // headers until it sees one.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Builds a readable summary using the same presence rules as Write. For example, Uuid "m1" and
    /// RankId 3 give MarkerEntity(Uuid: m1, RankId: 3), and a fresh instance gives MarkerEntity().
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MarkerEntity(");
      // __first suppresses the separator before the first printed field, so commas appear only
      // between fields that are present.
      bool __first = true;
      if (Uuid != null && __isset.uuid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Uuid: ");
        __sb.Append(Uuid);
      }
      if (__isset.rankId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RankId: ");
        __sb.Append(RankId);
      }
      if (__isset.createdAt) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CreatedAt: ");
        __sb.Append(CreatedAt);
      }
      if (__isset.lat) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Lat: ");
        // StringBuilder.Append(double) formats with the current culture, so the decimal separator
        // in this text can vary between machines; the binary output of Write is not affected.
        __sb.Append(Lat);
      }
      if (__isset.lng) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Lng: ");
        __sb.Append(Lng);
      }
      if (RankedContents != null && __isset.rankedContents) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RankedContents: ");
        __sb.Append(RankedContents == null ? "<null>" : RankedContents.ToString());
      }
      if (CurrentClaimer != null && __isset.currentClaimer) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CurrentClaimer: ");
        // Nested structs print through their own ToString, giving text such as CurrentClaimer:
        // MarkerClaimerEntity(PlayerId: p1).
        __sb.Append(CurrentClaimer== null ? "<null>" : CurrentClaimer.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
namespace TelsaFen.MeldaVel.Protocol.Markers
{

  /// <summary>
  /// Structs
  /// </summary>
  [Serializable]
  public class MarkersEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// The two lists are independent: either may be null, empty or populated, and Write sends each
    /// one only when it is non-null and flagged.
    /// </summary>
    private List<MarkerEntity> _markers;
    private List<PlayerMarkerEntity> _players;

    public Isset __isset;
    [Serializable]
    public struct Isset
    {
      public bool markers;
      public bool players;
    }

    /// <summary>
    /// Both lists start null and unflagged, so a new instance writes only the Stop marker.
    /// </summary>
    public MarkersEntity() {
    }

    public List<MarkerEntity> Markers
    {
      get
      {
        return _markers;
      }
      set
      {
        __isset.markers = true;
        this._markers = value;
      }
    }

    public List<PlayerMarkerEntity> Players
    {
      get
      {
        return _players;
      }
      set
      {
        __isset.players = true;
        this._players = value;
      }
    }

    /// <summary>
    /// Reads up to two list fields. Each list is rebuilt from scratch and replaces any list
    /// assigned earlier, so elements are never appended to an existing list.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.List) {
                {
                  // Assigning the new list through the property raises __isset.markers before any
                  // element is read, so a list header with count 0 leaves Markers as an empty but
                  // set list.
                  Markers = new List<MarkerEntity>();
                  // The list header supplies the element count; the loop reads exactly that many
                  // MarkerEntity structs in order and then closes the list with ReadListEnd.
                  Thrift.Protocol.TList _list0 = iprot.ReadListBegin();
                  for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                  {
                    MarkerEntity _elem2;
                    // Each element gets its own new MarkerEntity, so list entries never share
                    // state.
                    _elem2 = new MarkerEntity();
                    _elem2.Read(iprot);
                    Markers.Add(_elem2);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.List) {
                {
                  // Field 2 follows the same pattern with PlayerMarkerEntity elements; a header
                  // count of 2 yields exactly two Read calls and a two-element Players list.
                  Players = new List<PlayerMarkerEntity>();
                  Thrift.Protocol.TList _list3 = iprot.ReadListBegin();
                  for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                  {
                    PlayerMarkerEntity _elem5;
                    _elem5 = new PlayerMarkerEntity();
                    _elem5.Read(iprot);
                    Players.Add(_elem5);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes each list as a field of wire type List. Its header declares Struct elements and the
    /// list's current Count, and the elements follow in list order.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MarkersEntity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (Markers != null && __isset.markers) {
          field.Name = "markers";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            // Every element must be non-null because Write is called on each one, and the list
            // must not be modified while it is being written, since List enumeration throws if it
            // changes.
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, Markers.Count));
            foreach (MarkerEntity _iter6 in Markers)
            {
              _iter6.Write(oprot);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (Players != null && __isset.players) {
          field.Name = "players";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, Players.Count));
            foreach (PlayerMarkerEntity _iter7 in Players)
            {
              _iter7.Write(oprot);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Appends each list object directly; StringBuilder.Append(object) uses the List's own
    /// ToString, which yields the collection's type name, not its elements.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MarkersEntity(");
      bool __first = true;
      if (Markers != null && __isset.markers) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Markers: ");
        __sb.Append(Markers);
      }
      if (Players != null && __isset.players) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Players: ");
        __sb.Append(Players);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
namespace TelsaFen.MeldaVel.Protocol.Markers
{

  /// <summary>
  /// Structs
  /// </summary>
  [Serializable]
  public class PlayerMarkerEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Wire layout used by Read and Write: 1 playerIndexId (I64), 2 playerId (string), 3
    /// characterType (I32), 4 lat and 5 lng (double), 6 and 7 (strings). Write omits the three
    /// strings when they are null.
    /// </summary>
    private long _playerIndexId;
    private string _playerId;
    private int _characterType;
    private double _lat;
    private double _lng;
    private string _facebookId;
    private string _imageUrl;

    public Isset __isset;
    [Serializable]
    public struct Isset
    {
      public bool playerIndexId;
      public bool playerId;
      public bool characterType;
      public bool lat;
      public bool lng;
      public bool facebookId;
      public bool imageUrl;
    }

    /// <summary>
    /// Nothing is preset, so all seven flags start false.
    /// </summary>
    public PlayerMarkerEntity() {
    }

    public long PlayerIndexId
    {
      get
      {
        return _playerIndexId;
      }
      set
      {
        __isset.playerIndexId = true;
        this._playerIndexId = value;
      }
    }

    public string PlayerId
    {
      get
      {
        return _playerId;
      }
      set
      {
        __isset.playerId = true;
        this._playerId = value;
      }
    }

    public int CharacterType
    {
      get
      {
        return _characterType;
      }
      set
      {
        __isset.characterType = true;
        this._characterType = value;
      }
    }

    public double Lat
    {
      get
      {
        return _lat;
      }
      set
      {
        __isset.lat = true;
        this._lat = value;
      }
    }

    public double Lng
    {
      get
      {
        return _lng;
      }
      set
      {
        __isset.lng = true;
        this._lng = value;
      }
    }

    public string FacebookId
    {
      get
      {
        return _facebookId;
      }
      set
      {
        __isset.facebookId = true;
        this._facebookId = value;
      }
    }

    public string ImageUrl
    {
      get
      {
        return _imageUrl;
      }
      set
      {
        __isset.imageUrl = true;
        this._imageUrl = value;
      }
    }

    /// <summary>
    /// Uses the same loop as the other structs: IDs 1 to 7 are read when the wire type matches,
    /// anything else is skipped, and the loop ends at Stop.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              // PlayerIndexId must arrive as I64; a value sent under ID 1 with any other type is
              // skipped, and the property keeps its earlier value.
              if (field.Type == Thrift.Protocol.TType.I64) {
                PlayerIndexId = iprot.ReadI64();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.String) {
                PlayerId = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.I32) {
                // CharacterType is stored as a plain int with no range check here.
                CharacterType = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.Double) {
                Lat = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.Double) {
                Lng = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.String) {
                FacebookId = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == Thrift.Protocol.TType.String) {
                ImageUrl = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Emits up to seven fields in ID order. With PlayerIndexId 5 set and PlayerId flagged but
    /// null, only field 1 is written before Stop.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("PlayerMarkerEntity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        // Value-type fields depend on the flag alone.
        if (__isset.playerIndexId) {
          field.Name = "playerIndexId";
          field.Type = Thrift.Protocol.TType.I64;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(PlayerIndexId);
          oprot.WriteFieldEnd();
        }
        if (PlayerId != null && __isset.playerId) {
          field.Name = "playerId";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PlayerId);
          oprot.WriteFieldEnd();
        }
        if (__isset.characterType) {
          field.Name = "characterType";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(CharacterType);
          oprot.WriteFieldEnd();
        }
        if (__isset.lat) {
          field.Name = "lat";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Lat);
          oprot.WriteFieldEnd();
        }
        if (__isset.lng) {
          field.Name = "lng";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Lng);
          oprot.WriteFieldEnd();
        }
        // String fields need both a non-null value and a raised flag.
        if (FacebookId != null && __isset.facebookId) {
          field.Name = "facebookId";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(FacebookId);
          oprot.WriteFieldEnd();
        }
        if (ImageUrl != null && __isset.imageUrl) {
          field.Name = "imageUrl";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(ImageUrl);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Prints the same fields Write would send, in the same order, separated by commas; Lat and Lng
    /// use current-culture number formatting.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("PlayerMarkerEntity(");
      bool __first = true;
      if (__isset.playerIndexId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PlayerIndexId: ");
        __sb.Append(PlayerIndexId);
      }
      if (PlayerId != null && __isset.playerId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PlayerId: ");
        __sb.Append(PlayerId);
      }
      if (__isset.characterType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CharacterType: ");
        __sb.Append(CharacterType);
      }
      if (__isset.lat) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Lat: ");
        __sb.Append(Lat);
      }
      if (__isset.lng) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Lng: ");
        __sb.Append(Lng);
      }
      if (FacebookId != null && __isset.facebookId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FacebookId: ");
        __sb.Append(FacebookId);
      }
      if (ImageUrl != null && __isset.imageUrl) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ImageUrl: ");
        __sb.Append(ImageUrl);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
namespace TelsaFen.MeldaVel.Protocol.Meta
{

  /// <summary>
  /// Structs
  /// </summary>
  [Serializable]
  public class BattleResultEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// _resultType holds a BattleResultType value that travels on the wire as an I32.
    /// </summary>
    private BattleResultType _resultType;
    private int _eloPointsDiff;
    private int _collectionPointsDiff;

    public Isset __isset;
    [Serializable]
    public struct Isset
    {
      public bool resultType;
      public bool eloPointsDiff;
      public bool collectionPointsDiff;
    }

    /// <summary>
    /// Presets both point differences to 0 and marks them set, so a new instance writes fields 2
    /// and 3 as 0 even if nothing assigns them. ResultType stays unset and is omitted until it is
    /// assigned or read.
    /// </summary>
    public BattleResultEntity() {
      this._eloPointsDiff = 0;
      this.__isset.eloPointsDiff = true;
      this._collectionPointsDiff = 0;
      this.__isset.collectionPointsDiff = true;
    }

    public BattleResultType ResultType
    {
      get
      {
        return _resultType;
      }
      set
      {
        __isset.resultType = true;
        this._resultType = value;
      }
    }

    public int EloPointsDiff
    {
      get
      {
        return _eloPointsDiff;
      }
      set
      {
        __isset.eloPointsDiff = true;
        this._eloPointsDiff = value;
      }
    }

    public int CollectionPointsDiff
    {
      get
      {
        return _collectionPointsDiff;
      }
      set
      {
        __isset.collectionPointsDiff = true;
        this._collectionPointsDiff = value;
      }
    }

    /// <summary>
    /// Overwrites only the fields present in the input; because fields 2 and 3 are preset, an input
    /// without them leaves both at 0 and still flagged.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.I32) {
                // The I32 is cast straight to BattleResultType. C# enum casts accept any int, so a
                // number with no named member is stored as it is, and ToString later prints it as
                // a number.
                ResultType = (BattleResultType)iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.I32) {
                EloPointsDiff = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.I32) {
                CollectionPointsDiff = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// With the defaults, an untouched instance writes fields 2 and 3 as I32 0 and then Stop. Once
    /// ResultType is assigned, field 1 comes first as its integer value.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("BattleResultEntity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (__isset.resultType) {
          field.Name = "resultType";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          // The enum is cast to its int value for the wire, mirroring the cast in Read.
          oprot.WriteI32((int)ResultType);
          oprot.WriteFieldEnd();
        }
        if (__isset.eloPointsDiff) {
          field.Name = "eloPointsDiff";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(EloPointsDiff);
          oprot.WriteFieldEnd();
        }
        if (__isset.collectionPointsDiff) {
          field.Name = "collectionPointsDiff";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(CollectionPointsDiff);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// A fresh instance yields BattleResultEntity(EloPointsDiff: 0, CollectionPointsDiff: 0);
    /// ResultType prints as its member name when its value matches one.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("BattleResultEntity(");
      bool __first = true;
      if (__isset.resultType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ResultType: ");
        __sb.Append(ResultType);
      }
      if (__isset.eloPointsDiff) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("EloPointsDiff: ");
        __sb.Append(EloPointsDiff);
      }
      if (__isset.collectionPointsDiff) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CollectionPointsDiff: ");
        __sb.Append(CollectionPointsDiff);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}

namespace TelsaFen.MeldaVel.Protocol.Markers
{
  using System.Text;
  using Thrift.Protocol;

  /// <summary>
  /// Follows the same pattern as the other structs in compact form: properties raise __isset flags,
  /// Read dispatches on IDs 1 to 6, and Write and ToString honour the flags.
  /// </summary>
  [Serializable]
  public class MarkerClaimerEntity : TAbstractBase, TBase
  {
    /// <summary>
    /// Wire layout: 1 playerId string, 2 playerIndexId I64, 3 characterType I32, 4 creatureIndexId
    /// I64, 5 endsAt I64, 6 resource2 I32. Read and Write must keep these IDs and types matched
    /// with each other.
    /// </summary>
    private string _playerId;
    private long _playerIndexId;
    private int _characterType;
    private long _creatureIndexId;
    private long _endsAt;
    private int _resource2;

    /// <summary>
    /// Each one-line setter raises its flag on every assignment, including a null PlayerId, which
    /// Write then still leaves out.
    /// </summary>
    public string PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public long PlayerIndexId { get { return _playerIndexId; } set { __isset.playerIndexId = true; this._playerIndexId = value; } }
    public int CharacterType { get { return _characterType; } set { __isset.characterType = true; this._characterType = value; } }
    public long CreatureIndexId { get { return _creatureIndexId; } set { __isset.creatureIndexId = true; this._creatureIndexId = value; } }
    public long EndsAt { get { return _endsAt; } set { __isset.endsAt = true; this._endsAt = value; } }
    public int Resource2 { get { return _resource2; } set { __isset.resource2 = true; this._resource2 = value; } }

    /// <summary>
    /// Declared after the properties, but it works like the flag struct in the other classes.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId, playerIndexId, characterType, creatureIndexId, endsAt, resource2; }

    public MarkerClaimerEntity() { }

    /// <summary>
    /// Runs either nested inside MarkerEntity's field 7 or on its own. It consumes fields up to its
    /// own Stop marker, so an outer loop resumes at the next outer field.
    /// </summary>
    public void Read(TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          // TField is declared inside each iteration here; the behaviour matches the other Read
          // loops.
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            case 1: if (field.Type == TType.String) { PlayerId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I64) { PlayerIndexId = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { CharacterType = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.I64) { CreatureIndexId = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // EndsAt must arrive as I64; any other wire type under ID 5 is skipped.
            case 5: if (field.Type == TType.I64) { EndsAt = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.I32) { Resource2 = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Creates a new TField for each present field, passing name, type and ID to the constructor,
    /// in ID order 1 to 6, followed by Stop. For example, with PlayerIndexId 9 and EndsAt set, only
    /// fields 2 and 5 are written.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("MarkerClaimerEntity"));
        // PlayerId is the only reference-typed field, so it alone needs the null check.
        if (PlayerId != null && __isset.playerId) { oprot.WriteFieldBegin(new TField("playerId", TType.String, 1)); oprot.WriteString(PlayerId); oprot.WriteFieldEnd(); }
        if (__isset.playerIndexId) { oprot.WriteFieldBegin(new TField("playerIndexId", TType.I64, 2)); oprot.WriteI64(PlayerIndexId); oprot.WriteFieldEnd(); }
        if (__isset.characterType) { oprot.WriteFieldBegin(new TField("characterType", TType.I32, 3)); oprot.WriteI32(CharacterType); oprot.WriteFieldEnd(); }
        if (__isset.creatureIndexId) { oprot.WriteFieldBegin(new TField("creatureIndexId", TType.I64, 4)); oprot.WriteI64(CreatureIndexId); oprot.WriteFieldEnd(); }
        if (__isset.endsAt) { oprot.WriteFieldBegin(new TField("endsAt", TType.I64, 5)); oprot.WriteI64(EndsAt); oprot.WriteFieldEnd(); }
        if (__isset.resource2) { oprot.WriteFieldBegin(new TField("resource2", TType.I32, 6)); oprot.WriteI32(Resource2); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Produces text such as MarkerClaimerEntity(PlayerId: p1, CharacterType: 2), listing only
    /// flagged fields and PlayerId only when it is non-null.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("MarkerClaimerEntity(");
      bool __first = true;
      if (PlayerId != null && __isset.playerId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (__isset.playerIndexId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerIndexId: "); __sb.Append(PlayerIndexId); }
      if (__isset.characterType) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CharacterType: "); __sb.Append(CharacterType); }
      if (__isset.creatureIndexId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CreatureIndexId: "); __sb.Append(CreatureIndexId); }
      if (__isset.endsAt) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EndsAt: "); __sb.Append(EndsAt); }
      if (__isset.resource2) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource2: "); __sb.Append(Resource2); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
