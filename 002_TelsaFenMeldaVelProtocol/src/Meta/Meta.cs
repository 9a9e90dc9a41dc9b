/*
 * Defines serializable data records that move between memory and an Apache Thrift protocol stream:
 * ranked collection and league entries, their list wrappers, resource numbers, box definitions,
 * creature type costs and integer ranges. Each record keeps private fields behind properties whose
 * setters raise a matching flag in its public __isset struct. That flag decides whether Write
 * emits the field and whether ToString prints it. Read walks the incoming struct field by field,
 * dispatches on the numeric field ID, builds nested records by calling their own Read, and skips
 * unknown IDs or mismatched types. Records nest: a RankedCollectionEntity holds a
 * RankedBoxesListEntity, whose RankedBoxEntity items hold a BoxDefEntity built from IntRangeEntity
 * values. One Read or Write call therefore recurses through the whole tree, while the protocol
 * tracks nesting depth.
 */
namespace TelsaFen.MeldaVel.Protocol.Meta
{
  /// <summary>
  /// Holds one collection rank entry: a rank layer plus five further nested records, stored by
  /// reference as field IDs 1 to 6, all of wire type Struct. None is required. A field missing from
  /// the input stays null with its flag false, and Write leaves it out again, so reading and then
  /// writing reproduces only the parts that were present.
  /// </summary>
  [global::System.Serializable]
  public class RankedCollectionEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Backing fields start as null. Inside the class, assign through the properties rather than
    /// these fields, so the matching __isset flag is raised. Write and ToString consult the flag,
    /// and a value placed only in the field would be dropped from both.
    /// </summary>
    private global::TelsaFen.MeldaVel.Protocol.Players.CollectionRankLayerEntity _rankLayer;
    private global::TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity _characterSpec;
    private global::TelsaFen.MeldaVel.Protocol.Battle.SkillEntity _comboSpec;
    private global::TelsaFen.MeldaVel.Protocol.Meta.RankedBoxesListEntity _boxContentsSpec;
    private global::TelsaFen.MeldaVel.Protocol.Meta.Resource1Entity _resource1EntitySpec;
    private global::TelsaFen.MeldaVel.Protocol.Abilities.ComboListEntity _comboListSpec;

    public global::TelsaFen.MeldaVel.Protocol.Players.CollectionRankLayerEntity RankLayer
    {
      get
      {
        return _rankLayer;
      }
      set
      {
        // The flag is raised before the value is stored, so even an assigned null counts as set.
        // Write still skips it because it also checks for null, so assigning null has the same
        // wire result as never assigning.
        __isset.rankLayer = true;
        this._rankLayer = value;
      }
    }

    public global::TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity CharacterSpec
    {
      get
      {
        return _characterSpec;
      }
      set
      {
        __isset.characterSpec = true;
        this._characterSpec = value;
      }
    }

    public global::TelsaFen.MeldaVel.Protocol.Battle.SkillEntity ComboSpec
    {
      get
      {
        return _comboSpec;
      }
      set
      {
        __isset.comboSpec = true;
        this._comboSpec = value;
      }
    }

    public global::TelsaFen.MeldaVel.Protocol.Meta.RankedBoxesListEntity BoxContentsSpec
    {
      get
      {
        return _boxContentsSpec;
      }
      set
      {
        __isset.boxContentsSpec = true;
        this._boxContentsSpec = value;
      }
    }

    public global::TelsaFen.MeldaVel.Protocol.Meta.Resource1Entity Resource1EntitySpec
    {
      get
      {
        return _resource1EntitySpec;
      }
      set
      {
        __isset.resource1EntitySpec = true;
        this._resource1EntitySpec = value;
      }
    }

    public global::TelsaFen.MeldaVel.Protocol.Abilities.ComboListEntity ComboListSpec
    {
      get
      {
        return _comboListSpec;
      }
      set
      {
        __isset.comboListSpec = true;
        this._comboListSpec = value;
      }
    }


    /// <summary>
    /// Public flag struct with one bool per field, recording which fields were assigned through a
    /// setter or by Read. Because __isset is a field, callers can clear a single flag directly. The
    /// value then stays in memory but is left out of Write and ToString.
    /// </summary>
    public Isset __isset;
    /// <summary>
    /// Being a struct, the flags live inside the owning object, and copying this object's __isset
    /// field gives an independent snapshot of which fields were set.
    /// </summary>
    [global::System.Serializable]
    public struct Isset {
      public bool rankLayer;
      public bool characterSpec;
      public bool comboSpec;
      public bool boxContentsSpec;
      public bool resource1EntitySpec;
      public bool comboListSpec;
    }

    /// <summary>
    /// Leaves every reference null and every flag false. A freshly built entity therefore writes an
    /// empty struct that holds only the stop marker.
    /// </summary>
    public RankedCollectionEntity() {
    }

    /// <summary>
    /// Fills this instance from the protocol's current struct without resetting anything first.
    /// When an instance is reused, any field absent from the new input keeps its earlier value and
    /// flag. A field ID that appears twice is read twice, and the later value replaces the earlier
    /// one.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // Paired with the decrement in finally, so the protocol's recursion-depth counter returns to
      // its prior value even if a nested Read throws. Each nested record increments it again, so
      // depth grows by one per struct level.
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        // Consumes the struct header. The loop below then reads fields until the stop marker that
        // Write places at the end of the struct.
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          // The stop marker is the only way out of the loop, so input must end the struct with
          // one, as Write does.
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          // Dispatch uses only the numeric ID; field names on the wire are not consulted. Renaming
          // a property does not affect decoding, but data written under an old ID number would
          // fall to the default branch and be skipped.
          switch (field.ID)
          {
            case 1:
              // The wire type must match as well as the ID. A field 1 that arrives as anything
              // other than Struct is skipped, leaving RankLayer and its flag untouched.
              if (field.Type == Thrift.Protocol.TType.Struct) {
                // A new object is created for each occurrence, so the nested Read never merges
                // into a previously held instance. The setter marks the field as set before its
                // content is read, so if the nested Read throws, the property already holds the
                // partly filled object.
                RankLayer = new global::TelsaFen.MeldaVel.Protocol.Players.CollectionRankLayerEntity();
                RankLayer.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                CharacterSpec = new global::TelsaFen.MeldaVel.Protocol.Battle.CharacterEntity();
                CharacterSpec.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                ComboSpec = new global::TelsaFen.MeldaVel.Protocol.Battle.SkillEntity();
                ComboSpec.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                BoxContentsSpec = new global::TelsaFen.MeldaVel.Protocol.Meta.RankedBoxesListEntity();
                BoxContentsSpec.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                Resource1EntitySpec = new global::TelsaFen.MeldaVel.Protocol.Meta.Resource1Entity();
                Resource1EntitySpec.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                ComboListSpec = new global::TelsaFen.MeldaVel.Protocol.Abilities.ComboListEntity();
                ComboListSpec.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // IDs this class has no case for are skipped according to their wire type, which keeps
            // the stream aligned for the fields that follow.
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Called after every field, skipped ones included, so each ReadFieldBegin is matched
          // before the next field or the stop marker is read.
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
    /// Serializes only fields that are both non-null and flagged, in ascending ID order 1 to 6.
    /// Each nested record writes itself through its own Write. Nothing here checks the contents:
    /// what is emitted is exactly what the flags and references allow.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // The struct name goes to the protocol, but Read never inspects it. Decoding depends only
        // on field IDs and wire types.
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RankedCollectionEntity");
        oprot.WriteStructBegin(struc);
        // One TField is reused. Each block below overwrites Name, Type and ID before
        // WriteFieldBegin, so no setting carries over from one field to the next.
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        // Both checks are needed. The flag alone would call Write on a null reference after a null
        // assignment. The null check alone would emit a value whose flag was cleared.
        if (RankLayer != null && __isset.rankLayer) {
          field.Name = "rankLayer";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          RankLayer.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (CharacterSpec != null && __isset.characterSpec) {
          field.Name = "characterSpec";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          CharacterSpec.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (ComboSpec != null && __isset.comboSpec) {
          field.Name = "comboSpec";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          ComboSpec.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (BoxContentsSpec != null && __isset.boxContentsSpec) {
          field.Name = "boxContentsSpec";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          BoxContentsSpec.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (Resource1EntitySpec != null && __isset.resource1EntitySpec) {
          field.Name = "resource1EntitySpec";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          Resource1EntitySpec.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (ComboListSpec != null && __isset.comboListSpec) {
          field.Name = "comboListSpec";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          ComboListSpec.Write(oprot);
          oprot.WriteFieldEnd();
        }
        // The stop marker ends the field sequence, and Read loops until it sees one. Without it, a
        // reader would treat whatever follows as more fields of this struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Builds a one-line text form listing only fields that are set and non-null, in ID order, with
    /// each nested record supplying its own ToString. If only RankLayer and ComboSpec are set, the
    /// output is RankedCollectionEntity(RankLayer: ..., ComboSpec: ...), with the inner text coming
    /// from those records.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("RankedCollectionEntity(");
      // __first suppresses the separator before the first printed field. Commas therefore appear
      // only between entries, even when the early fields are absent.
      bool __first = true;
      if (RankLayer != null && __isset.rankLayer) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RankLayer: ");
        __sb.Append(RankLayer== null ? "<null>" : RankLayer.ToString());
      }
      if (CharacterSpec != null && __isset.characterSpec) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CharacterSpec: ");
        __sb.Append(CharacterSpec== null ? "<null>" : CharacterSpec.ToString());
      }
      if (ComboSpec != null && __isset.comboSpec) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ComboSpec: ");
        __sb.Append(ComboSpec== null ? "<null>" : ComboSpec.ToString());
      }
      if (BoxContentsSpec != null && __isset.boxContentsSpec) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BoxContentsSpec: ");
        __sb.Append(BoxContentsSpec== null ? "<null>" : BoxContentsSpec.ToString());
      }
      if (Resource1EntitySpec != null && __isset.resource1EntitySpec) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Resource1EntitySpec: ");
        __sb.Append(Resource1EntitySpec== null ? "<null>" : Resource1EntitySpec.ToString());
      }
      if (ComboListSpec != null && __isset.comboListSpec) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ComboListSpec: ");
        __sb.Append(ComboListSpec== null ? "<null>" : ComboListSpec.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Wraps a list of RankedCollectionEntity records as field 1, a Thrift list whose elements are
  /// structs.
  /// </summary>
  [global::System.Serializable]
  public class RankedCollectionListEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    private global::System.Collections.Generic.List<global::TelsaFen.MeldaVel.Protocol.Meta.RankedCollectionEntity> _collectionRanks;

    public global::System.Collections.Generic.List<global::TelsaFen.MeldaVel.Protocol.Meta.RankedCollectionEntity> CollectionRanks
    {
      get
      {
        return _collectionRanks;
      }
      set
      {
        // The flag follows the reference, not the contents. Adding items to the list later does
        // not touch the flag, and assigning an empty list still counts as set, so Write emits a
        // zero-length list.
        __isset.collectionRanks = true;
        this._collectionRanks = value;
      }
    }


    public Isset __isset;
    [global::System.Serializable]
    public struct Isset {
      public bool collectionRanks;
    }

    public RankedCollectionListEntity() {
    }

    /// <summary>
    /// Each list-typed field 1 replaces CollectionRanks with a new List, so entries never
    /// accumulate across repeated fields or repeated Read calls. A field 1 of any other type is
    /// skipped.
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
                  CollectionRanks = new global::System.Collections.Generic.List<global::TelsaFen.MeldaVel.Protocol.Meta.RankedCollectionEntity>();
                  // The list header supplies the element count, and the loop reads exactly that
                  // many entries. A header count of 0 leaves an empty, non-null list with the flag
                  // set.
                  Thrift.Protocol.TList _list8 = iprot.ReadListBegin();
                  for( int _i9 = 0; _i9 < _list8.Count; ++_i9)
                  {
                    global::TelsaFen.MeldaVel.Protocol.Meta.RankedCollectionEntity _elem10 = new global::TelsaFen.MeldaVel.Protocol.Meta.RankedCollectionEntity();
                    // Each element is decoded by its own Read, one nesting level deeper, and then
                    // appended, so the list order matches the stream order.
                    _elem10.Read(iprot);
                    CollectionRanks.Add(_elem10);
                  }
                  // The list is closed before ReadFieldEnd, so the begin and end calls nest in the
                  // same order Write produced them.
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
    /// Writes the list only when CollectionRanks is non-null and flagged. The header carries
    /// element type Struct and the current Count, followed by that many element structs.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RankedCollectionListEntity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (CollectionRanks != null && __isset.collectionRanks) {
          field.Name = "collectionRanks";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            // Count goes into the header before the loop runs, so the list must not change while
            // Write is running. Modifying a List during foreach throws, and the header count must
            // equal the number of structs that follow.
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, CollectionRanks.Count));
            // Each element writes itself through its own Write, so every entry must be non-null.
            foreach (global::TelsaFen.MeldaVel.Protocol.Meta.RankedCollectionEntity _iter11 in CollectionRanks)
            {
              _iter11.Write(oprot);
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
    /// Appends the list object itself after the label, so the text after CollectionRanks: is
    /// whatever the list's own ToString returns.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("RankedCollectionListEntity(");
      bool __first = true;
      if (CollectionRanks != null && __isset.collectionRanks) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CollectionRanks: ");
        __sb.Append(CollectionRanks);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Holds one league rank entry: a LeagueRankLayerEntity as field 1 and an AbilitiesListEntity as
  /// field 2. Both are optional structs, read and written under the same flag and null rules as
  /// RankedCollectionEntity.
  /// </summary>
  [global::System.Serializable]
  public class RankedLeagueEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    private global::TelsaFen.MeldaVel.Protocol.Players.LeagueRankLayerEntity _rankLayer;
    private global::TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity _availableAbilities;

    public global::TelsaFen.MeldaVel.Protocol.Players.LeagueRankLayerEntity RankLayer
    {
      get
      {
        return _rankLayer;
      }
      set
      {
        __isset.rankLayer = true;
        this._rankLayer = value;
      }
    }

    public global::TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity AvailableAbilities
    {
      get
      {
        return _availableAbilities;
      }
      set
      {
        __isset.availableAbilities = true;
        this._availableAbilities = value;
      }
    }


    public Isset __isset;
    [global::System.Serializable]
    public struct Isset {
      public bool rankLayer;
      public bool availableAbilities;
    }

    public RankedLeagueEntity() {
    }

    /// <summary>
    /// Uses the same field loop as the records above. IDs 1 and 2 accept only Struct, each
    /// occurrence allocates a fresh object and reads into it, and anything else is skipped.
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
              if (field.Type == Thrift.Protocol.TType.Struct) {
                RankLayer = new global::TelsaFen.MeldaVel.Protocol.Players.LeagueRankLayerEntity();
                RankLayer.Read(iprot);
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.Struct) {
                AvailableAbilities = new global::TelsaFen.MeldaVel.Protocol.Abilities.AbilitiesListEntity();
                AvailableAbilities.Read(iprot);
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
    /// Emits RankLayer and then AvailableAbilities, each when it is non-null and flagged. An
    /// instance with neither writes only the struct begin, the stop marker and the struct end.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RankedLeagueEntity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (RankLayer != null && __isset.rankLayer) {
          field.Name = "rankLayer";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          RankLayer.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (AvailableAbilities != null && __isset.availableAbilities) {
          field.Name = "availableAbilities";
          field.Type = Thrift.Protocol.TType.Struct;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          AvailableAbilities.Write(oprot);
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
    /// With only AvailableAbilities set, the text is RankedLeagueEntity(AvailableAbilities: ...).
    /// There is no leading comma, because __first is still true when that field is reached.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("RankedLeagueEntity(");
      bool __first = true;
      if (RankLayer != null && __isset.rankLayer) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RankLayer: ");
        __sb.Append(RankLayer== null ? "<null>" : RankLayer.ToString());
      }
      if (AvailableAbilities != null && __isset.availableAbilities) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AvailableAbilities: ");
        __sb.Append(AvailableAbilities== null ? "<null>" : AvailableAbilities.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// List wrapper for RankedLeagueEntity records under field 1 of type List. Its read, write and
  /// flag rules mirror those of RankedCollectionListEntity.
  /// </summary>
  [global::System.Serializable]
  public class RankedLeaguesListEntity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    private global::System.Collections.Generic.List<global::TelsaFen.MeldaVel.Protocol.Meta.RankedLeagueEntity> _leagueRanks;

    public global::System.Collections.Generic.List<global::TelsaFen.MeldaVel.Protocol.Meta.RankedLeagueEntity> LeagueRanks
    {
      get
      {
        return _leagueRanks;
      }
      set
      {
        __isset.leagueRanks = true;
        this._leagueRanks = value;
      }
    }


    public Isset __isset;
    [global::System.Serializable]
    public struct Isset {
      public bool leagueRanks;
    }

    public RankedLeaguesListEntity() {
    }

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
                  // A new List replaces LeagueRanks before any element is read, so previous
                  // contents are discarded rather than merged with the incoming entries.
                  LeagueRanks = new global::System.Collections.Generic.List<global::TelsaFen.MeldaVel.Protocol.Meta.RankedLeagueEntity>();
                  Thrift.Protocol.TList _list12 = iprot.ReadListBegin();
                  for( int _i13 = 0; _i13 < _list12.Count; ++_i13)
                  {
                    global::TelsaFen.MeldaVel.Protocol.Meta.RankedLeagueEntity _elem14 = new global::TelsaFen.MeldaVel.Protocol.Meta.RankedLeagueEntity();
                    // Elements are appended in stream order, so index i in LeagueRanks is the i-th
                    // struct in the list on the wire.
                    _elem14.Read(iprot);
                    LeagueRanks.Add(_elem14);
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

    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RankedLeaguesListEntity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (LeagueRanks != null && __isset.leagueRanks) {
          field.Name = "leagueRanks";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            // The header announces Struct elements and LeagueRanks.Count. The output stays
            // consistent only if that count equals the number of elements the foreach then writes.
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, LeagueRanks.Count));
            foreach (global::TelsaFen.MeldaVel.Protocol.Meta.RankedLeagueEntity _iter15 in LeagueRanks)
            {
              _iter15.Write(oprot);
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

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("RankedLeaguesListEntity(");
      bool __first = true;
      if (LeagueRanks != null && __isset.leagueRanks) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LeagueRanks: ");
        __sb.Append(LeagueRanks);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries nine numeric settings: ints under IDs 1 to 3, ints under IDs 4 to 6, and doubles under
  /// IDs 7 to 9. These are value types and can never be null, so the flags alone decide what is
  /// written.
  /// </summary>
  [global::System.Serializable]
  public class Resource1Entity : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Value-type backing fields default to 0 and 0.0. Only the __isset flags tell a 0 that was
    /// never assigned from a 0 that was.
    /// </summary>
    private int _r1Value;
    private int _r2Value;
    private int _r3Value;
    private int _r1ValueResource2Cost;
    private int _r2ValueResource2Cost;
    private int _r3ValueResource2Cost;
    private double _r1ValueResource2Factor;
    private double _r2ValueResource2Factor;
    private double _r3ValueResource2Factor;

    public int R1Value
    {
      get
      {
        return _r1Value;
      }
      set
      {
        // Assigning the default also raises the flag. R1Value = 0 makes Write emit field 1 with
        // value 0, while leaving R1Value unassigned emits nothing.
        __isset.r1Value = true;
        this._r1Value = value;
      }
    }

    public int R2Value
    {
      get
      {
        return _r2Value;
      }
      set
      {
        __isset.r2Value = true;
        this._r2Value = value;
      }
    }

    public int R3Value
    {
      get
      {
        return _r3Value;
      }
      set
      {
        __isset.r3Value = true;
        this._r3Value = value;
      }
    }

    public int R1ValueResource2Cost
    {
      get
      {
        return _r1ValueResource2Cost;
      }
      set
      {
        __isset.r1ValueResource2Cost = true;
        this._r1ValueResource2Cost = value;
      }
    }

    public int R2ValueResource2Cost
    {
      get
      {
        return _r2ValueResource2Cost;
      }
      set
      {
        __isset.r2ValueResource2Cost = true;
        this._r2ValueResource2Cost = value;
      }
    }

    public int R3ValueResource2Cost
    {
      get
      {
        return _r3ValueResource2Cost;
      }
      set
      {
        __isset.r3ValueResource2Cost = true;
        this._r3ValueResource2Cost = value;
      }
    }

    public double R1ValueResource2Factor
    {
      get
      {
        return _r1ValueResource2Factor;
      }
      set
      {
        __isset.r1ValueResource2Factor = true;
        this._r1ValueResource2Factor = value;
      }
    }

    public double R2ValueResource2Factor
    {
      get
      {
        return _r2ValueResource2Factor;
      }
      set
      {
        __isset.r2ValueResource2Factor = true;
        this._r2ValueResource2Factor = value;
      }
    }

    public double R3ValueResource2Factor
    {
      get
      {
        return _r3ValueResource2Factor;
      }
      set
      {
        __isset.r3ValueResource2Factor = true;
        this._r3ValueResource2Factor = value;
      }
    }


    /// <summary>
    /// Nine flags, one per field in declaration order. Clearing one keeps the number in memory but
    /// removes it from Write and ToString.
    /// </summary>
    public Isset __isset;
    [global::System.Serializable]
    public struct Isset {
      public bool r1Value;
      public bool r2Value;
      public bool r3Value;
      public bool r1ValueResource2Cost;
      public bool r2ValueResource2Cost;
      public bool r3ValueResource2Cost;
      public bool r1ValueResource2Factor;
      public bool r2ValueResource2Factor;
      public bool r3ValueResource2Factor;
    }

    public Resource1Entity() {
    }

    /// <summary>
    /// Reads i32 fields 1 to 6 and double fields 7 to 9. A value with an expected ID but a
    /// different wire type, such as a double arriving as ID 1, is skipped, and the property keeps
    /// its previous value and flag.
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
              // ReadI32 yields a full 32-bit signed value. No range is enforced here, so negative
              // or very large numbers are stored as received.
              if (field.Type == Thrift.Protocol.TType.I32) {
                R1Value = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.I32) {
                R2Value = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.I32) {
                R3Value = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.I32) {
                R1ValueResource2Cost = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.I32) {
                R2ValueResource2Cost = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.I32) {
                R3ValueResource2Cost = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              // Factors travel as 64-bit doubles. Nothing here checks the value, so any double
              // received, including NaN or infinity, is stored unchanged.
              if (field.Type == Thrift.Protocol.TType.Double) {
                R1ValueResource2Factor = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == Thrift.Protocol.TType.Double) {
                R2ValueResource2Factor = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == Thrift.Protocol.TType.Double) {
                R3ValueResource2Factor = iprot.ReadDouble();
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
    /// Writes each flagged number under its fixed ID and type, ints through WriteI32 and factors
    /// through WriteDouble. There is no null check because none of these fields can be null.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Resource1Entity");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (__isset.r1Value) {
          field.Name = "r1Value";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R1Value);
          oprot.WriteFieldEnd();
        }
        if (__isset.r2Value) {
          field.Name = "r2Value";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R2Value);
          oprot.WriteFieldEnd();
        }
        if (__isset.r3Value) {
          field.Name = "r3Value";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R3Value);
          oprot.WriteFieldEnd();
        }
        if (__isset.r1ValueResource2Cost) {
          field.Name = "r1ValueResource2Cost";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R1ValueResource2Cost);
          oprot.WriteFieldEnd();
        }
        if (__isset.r2ValueResource2Cost) {
          field.Name = "r2ValueResource2Cost";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R2ValueResource2Cost);
          oprot.WriteFieldEnd();
        }
        if (__isset.r3ValueResource2Cost) {
          field.Name = "r3ValueResource2Cost";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R3ValueResource2Cost);
          oprot.WriteFieldEnd();
        }
        // The wire type here must stay Double to match the TType.Double check in Read. A factor
        // written under another type would be skipped by the reader.
        if (__isset.r1ValueResource2Factor) {
          field.Name = "r1ValueResource2Factor";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(R1ValueResource2Factor);
          oprot.WriteFieldEnd();
        }
        if (__isset.r2ValueResource2Factor) {
          field.Name = "r2ValueResource2Factor";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(R2ValueResource2Factor);
          oprot.WriteFieldEnd();
        }
        if (__isset.r3ValueResource2Factor) {
          field.Name = "r3ValueResource2Factor";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(R3ValueResource2Factor);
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
    /// Lists flagged numbers only. With R1Value = 5 and R3Value = 2 set and nothing else, the first
    /// block prints R1Value: 5 and the second is skipped. The third adds a comma first because
    /// __first is now false, giving Resource1Entity(R1Value: 5, R3Value: 2).
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("Resource1Entity(");
      bool __first = true;
      if (__isset.r1Value) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R1Value: ");
        __sb.Append(R1Value);
      }
      if (__isset.r2Value) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R2Value: ");
        __sb.Append(R2Value);
      }
      if (__isset.r3Value) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R3Value: ");
        __sb.Append(R3Value);
      }
      if (__isset.r1ValueResource2Cost) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R1ValueResource2Cost: ");
        __sb.Append(R1ValueResource2Cost);
      }
      if (__isset.r2ValueResource2Cost) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R2ValueResource2Cost: ");
        __sb.Append(R2ValueResource2Cost);
      }
      if (__isset.r3ValueResource2Cost) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R3ValueResource2Cost: ");
        __sb.Append(R3ValueResource2Cost);
      }
      if (__isset.r1ValueResource2Factor) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R1ValueResource2Factor: ");
        // Doubles are appended with StringBuilder's default formatting, which follows the current
        // culture. The decimal separator in this text can therefore differ between machines.
        __sb.Append(R1ValueResource2Factor);
      }
      if (__isset.r2ValueResource2Factor) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R2ValueResource2Factor: ");
        __sb.Append(R2ValueResource2Factor);
      }
      if (__isset.r3ValueResource2Factor) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R3ValueResource2Factor: ");
        __sb.Append(R3ValueResource2Factor);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

}

namespace TelsaFen.MeldaVel.Protocol.Meta
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Thrift.Protocol;

  /// <summary>
  /// Enumeration with a single member, Victory, whose underlying value is 0. That is also the
  /// default value of any field of this enum type.
  /// </summary>
  public enum BattleResultType
  {
    Victory = 0,
  }

  /// <summary>
  /// Describes one box definition. It holds three i32 settings (IDs 1 to 3), five IntRangeEntity
  /// ranges (IDs 4 to 8) and two more i32 values (IDs 9 and 10). Int fields are written on their
  /// flag alone; range fields also need a non-null reference.
  /// </summary>
  [Serializable]
  public class BoxDefEntity : TAbstractBase, TBase
  {
    private int _boxRankId;
    private int _energyDiff;
    private int _resouce2Cost;
    /// <summary>
    /// Range fields are reference types and start null, unlike the int fields, which start at 0.
    /// </summary>
    private IntRangeEntity _r1Value;
    private IntRangeEntity _r2Value;
    private IntRangeEntity _r3Value;
    private IntRangeEntity _resource1Value;
    private IntRangeEntity _resource2Value;
    private int _expiresAtMinutes;
    private int _claimsInMunutes;

    /// <summary>
    /// Each setter raises the flag of the same name in Isset before storing, so assigning any
    /// value, including 0 or null, marks the field as set.
    /// </summary>
    public int BoxRankId { get { return _boxRankId; } set { __isset.boxRankId = true; this._boxRankId = value; } }
    public int EnergyDiff { get { return _energyDiff; } set { __isset.energyDiff = true; this._energyDiff = value; } }
    public int Resouce2Cost { get { return _resouce2Cost; } set { __isset.resouce2Cost = true; this._resouce2Cost = value; } }
    public IntRangeEntity R1Value { get { return _r1Value; } set { __isset.r1Value = true; this._r1Value = value; } }
    public IntRangeEntity R2Value { get { return _r2Value; } set { __isset.r2Value = true; this._r2Value = value; } }
    public IntRangeEntity R3Value { get { return _r3Value; } set { __isset.r3Value = true; this._r3Value = value; } }
    public IntRangeEntity Resource1Value { get { return _resource1Value; } set { __isset.resource1Value = true; this._resource1Value = value; } }
    public IntRangeEntity Resource2Value { get { return _resource2Value; } set { __isset.resource2Value = true; this._resource2Value = value; } }
    public int ExpiresAtMinutes { get { return _expiresAtMinutes; } set { __isset.expiresAtMinutes = true; this._expiresAtMinutes = value; } }
    public int ClaimsInMunutes { get { return _claimsInMunutes; } set { __isset.claimsInMunutes = true; this._claimsInMunutes = value; } }

    public Isset __isset;
    /// <summary>
    /// Ten flags declared on one line, in the same order as the fields. A field added to this class
    /// needs a flag here and matching branches in Read, Write and ToString.
    /// </summary>
    [Serializable]
    public struct Isset { public bool boxRankId, energyDiff, resouce2Cost, r1Value, r2Value, r3Value, resource1Value, resource2Value, expiresAtMinutes, claimsInMunutes; }

    public BoxDefEntity() { }

    /// <summary>
    /// Cases 1 to 3, 9 and 10 expect I32, and cases 4 to 8 expect Struct. A type mismatch or an
    /// unknown ID is skipped, so the corresponding property keeps its earlier value.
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
            case 1: if (field.Type == TType.I32) { BoxRankId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { EnergyDiff = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.I32) { Resouce2Cost = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Each range field gets a fresh IntRangeEntity, which reads its own min and max one
            // nesting level deeper than this struct.
            case 4: if (field.Type == TType.Struct) { R1Value = new IntRangeEntity(); R1Value.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.Struct) { R2Value = new IntRangeEntity(); R2Value.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.Struct) { R3Value = new IntRangeEntity(); R3Value.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 7: if (field.Type == TType.Struct) { Resource1Value = new IntRangeEntity(); Resource1Value.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 8: if (field.Type == TType.Struct) { Resource2Value = new IntRangeEntity(); Resource2Value.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 9: if (field.Type == TType.I32) { ExpiresAtMinutes = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 10: if (field.Type == TType.I32) { ClaimsInMunutes = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Writes fields in ID order 1 to 10, building a TField for each from its name, type and ID.
    /// Read checks only the ID and type, so these must match the case numbers and types in Read.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("BoxDefEntity"));
        if (__isset.boxRankId) { oprot.WriteFieldBegin(new TField("boxRankId", TType.I32, 1)); oprot.WriteI32(BoxRankId); oprot.WriteFieldEnd(); }
        if (__isset.energyDiff) { oprot.WriteFieldBegin(new TField("energyDiff", TType.I32, 2)); oprot.WriteI32(EnergyDiff); oprot.WriteFieldEnd(); }
        if (__isset.resouce2Cost) { oprot.WriteFieldBegin(new TField("resouce2Cost", TType.I32, 3)); oprot.WriteI32(Resouce2Cost); oprot.WriteFieldEnd(); }
        // Range fields need both a reference and a flag. A non-null range whose flag was cleared,
        // for example through __isset.r1Value = false, is left out.
        if (R1Value != null && __isset.r1Value) { oprot.WriteFieldBegin(new TField("r1Value", TType.Struct, 4)); R1Value.Write(oprot); oprot.WriteFieldEnd(); }
        if (R2Value != null && __isset.r2Value) { oprot.WriteFieldBegin(new TField("r2Value", TType.Struct, 5)); R2Value.Write(oprot); oprot.WriteFieldEnd(); }
        if (R3Value != null && __isset.r3Value) { oprot.WriteFieldBegin(new TField("r3Value", TType.Struct, 6)); R3Value.Write(oprot); oprot.WriteFieldEnd(); }
        if (Resource1Value != null && __isset.resource1Value) { oprot.WriteFieldBegin(new TField("resource1Value", TType.Struct, 7)); Resource1Value.Write(oprot); oprot.WriteFieldEnd(); }
        if (Resource2Value != null && __isset.resource2Value) { oprot.WriteFieldBegin(new TField("resource2Value", TType.Struct, 8)); Resource2Value.Write(oprot); oprot.WriteFieldEnd(); }
        if (__isset.expiresAtMinutes) { oprot.WriteFieldBegin(new TField("expiresAtMinutes", TType.I32, 9)); oprot.WriteI32(ExpiresAtMinutes); oprot.WriteFieldEnd(); }
        if (__isset.claimsInMunutes) { oprot.WriteFieldBegin(new TField("claimsInMunutes", TType.I32, 10)); oprot.WriteI32(ClaimsInMunutes); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Nested ranges are appended as objects, so StringBuilder calls their ToString. BoxRankId = 2
    /// and R1Value = new IntRangeEntity(1, 3) give BoxDefEntity(BoxRankId: 2, R1Value:
    /// IntRangeEntity(Min: 1, Max: 3)).
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("BoxDefEntity(");
      bool __first = true;
      if (__isset.boxRankId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BoxRankId: "); __sb.Append(BoxRankId); }
      if (__isset.energyDiff) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("EnergyDiff: "); __sb.Append(EnergyDiff); }
      if (__isset.resouce2Cost) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resouce2Cost: "); __sb.Append(Resouce2Cost); }
      if (R1Value != null && __isset.r1Value) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("R1Value: "); __sb.Append(R1Value); }
      if (R2Value != null && __isset.r2Value) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("R2Value: "); __sb.Append(R2Value); }
      if (R3Value != null && __isset.r3Value) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("R3Value: "); __sb.Append(R3Value); }
      if (Resource1Value != null && __isset.resource1Value) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource1Value: "); __sb.Append(Resource1Value); }
      if (Resource2Value != null && __isset.resource2Value) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource2Value: "); __sb.Append(Resource2Value); }
      if (__isset.expiresAtMinutes) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ExpiresAtMinutes: "); __sb.Append(ExpiresAtMinutes); }
      if (__isset.claimsInMunutes) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ClaimsInMunutes: "); __sb.Append(ClaimsInMunutes); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// List wrapper for CreatureTypeEntity records under field 1, a list with struct elements.
  /// </summary>
  [Serializable]
  public class CreaturesTypesListEntity : TAbstractBase, TBase
  {
    private List<CreatureTypeEntity> _creaturesTypes;

    public List<CreatureTypeEntity> CreaturesTypes { get { return _creaturesTypes; } set { __isset.creaturesTypes = true; this._creaturesTypes = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool creaturesTypes; }

    public CreaturesTypesListEntity() { }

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
                // A new list replaces CreaturesTypes on each list-typed field 1. The loop reads
                // exactly the count given in the header, so a count of 0 yields an empty, flagged
                // list.
                CreaturesTypes = new List<CreatureTypeEntity>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { CreatureTypeEntity _elem = new CreatureTypeEntity(); _elem.Read(iprot); CreaturesTypes.Add(_elem); }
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
        oprot.WriteStructBegin(new TStruct("CreaturesTypesListEntity"));
        // Writes the header, the elements and the list end only for a non-null, flagged list.
        // Every element must be non-null, since each one writes itself.
        if (CreaturesTypes != null && __isset.creaturesTypes) {
          oprot.WriteFieldBegin(new TField("creaturesTypes", TType.List, 1));
          oprot.WriteListBegin(new TList(TType.Struct, CreaturesTypes.Count));
          foreach (CreatureTypeEntity _iter in CreaturesTypes) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Prints CreaturesTypesListEntity() when the list is null or unflagged. Otherwise it prints
    /// the label followed by the list object's own ToString text.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CreaturesTypesListEntity(");
      bool __first = true;
      if (CreaturesTypes != null && __isset.creaturesTypes) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CreaturesTypes: "); __sb.Append(CreaturesTypes); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Pairs a type ID (field 1) with a Resource2Cost value (field 2). Both are i32, and each is
  /// written only when flagged.
  /// </summary>
  [Serializable]
  public class CreatureTypeEntity : TAbstractBase, TBase
  {
    private int _typeId;
    private int _resource2Cost;

    public int TypeId { get { return _typeId; } set { __isset.typeId = true; this._typeId = value; } }
    public int Resource2Cost { get { return _resource2Cost; } set { __isset.resource2Cost = true; this._resource2Cost = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool typeId, resource2Cost; }

    public CreatureTypeEntity() { }

    /// <summary>
    /// Both fields must arrive as I32; any other type or ID is skipped. A struct containing neither
    /// leaves TypeId and Resource2Cost at 0 with their flags false.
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
            case 1: if (field.Type == TType.I32) { TypeId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { Resource2Cost = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// An instance with only TypeId = 7 assigned writes field 1 and then the stop marker.
    /// Resource2Cost is left out even though its backing value is 0.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("CreatureTypeEntity"));
        if (__isset.typeId) { oprot.WriteFieldBegin(new TField("typeId", TType.I32, 1)); oprot.WriteI32(TypeId); oprot.WriteFieldEnd(); }
        if (__isset.resource2Cost) { oprot.WriteFieldBegin(new TField("resource2Cost", TType.I32, 2)); oprot.WriteI32(Resource2Cost); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// With both fields flagged, TypeId = 7 and Resource2Cost = 40 print as
    /// CreatureTypeEntity(TypeId: 7, Resource2Cost: 40).
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CreatureTypeEntity(");
      bool __first = true;
      if (__isset.typeId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TypeId: "); __sb.Append(TypeId); }
      if (__isset.resource2Cost) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Resource2Cost: "); __sb.Append(Resource2Cost); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Integer range with Min as field 1 and Max as field 2. BoxDefEntity uses it for its five range
  /// fields.
  /// </summary>
  [Serializable]
  public class IntRangeEntity : TAbstractBase, TBase
  {
    private int _min;
    private int _max;

    public int Min { get { return _min; } set { __isset.min = true; this._min = value; } }
    public int Max { get { return _max; } set { __isset.max = true; this._max = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool min, max; }

    /// <summary>
    /// The parameterless form leaves both bounds unset, so writing it produces an empty struct.
    /// </summary>
    public IntRangeEntity() { }
    /// <summary>
    /// Chains to the parameterless constructor and then assigns through the properties, so both
    /// flags become true and new IntRangeEntity(1, 3) writes min 1 and max 3. The two values are
    /// stored as given, in whatever order the caller passes them.
    /// </summary>
    public IntRangeEntity(int min, int max) : this() { this.Min = min; this.Max = max; }

    /// <summary>
    /// A field missing from the input leaves its bound at 0 and its flag false. Input carrying only
    /// min ends with Min set and Max unset.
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
            case 1: if (field.Type == TType.I32) { Min = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { Max = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("IntRangeEntity"));
        if (__isset.min) { oprot.WriteFieldBegin(new TField("min", TType.I32, 1)); oprot.WriteI32(Min); oprot.WriteFieldEnd(); }
        if (__isset.max) { oprot.WriteFieldBegin(new TField("max", TType.I32, 2)); oprot.WriteI32(Max); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// A range read with only field 2 set to 10 prints IntRangeEntity(Max: 10).
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("IntRangeEntity(");
      bool __first = true;
      if (__isset.min) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Min: "); __sb.Append(Min); }
      if (__isset.max) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Max: "); __sb.Append(Max); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Links a BoxDefEntity (field 1, a struct) to a collection rank ID (field 2, an i32).
  /// </summary>
  [Serializable]
  public class RankedBoxEntity : TAbstractBase, TBase
  {
    private BoxDefEntity _boxContents;
    private int _collectionRankId;

    public BoxDefEntity BoxContents { get { return _boxContents; } set { __isset.boxContents = true; this._boxContents = value; } }
    public int CollectionRankId { get { return _collectionRankId; } set { __isset.collectionRankId = true; this._collectionRankId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool boxContents, collectionRankId; }

    public RankedBoxEntity() { }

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
            // Field 1 builds a fresh BoxDefEntity and reads into it. That Read may in turn build
            // IntRangeEntity objects for its range fields, two nesting levels below this struct.
            case 1: if (field.Type == TType.Struct) { BoxContents = new BoxDefEntity(); BoxContents.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.I32) { CollectionRankId = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally { iprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// BoxContents needs both a reference and a flag, while CollectionRankId needs only its flag.
    /// An assigned rank ID of 0 is therefore still written.
    /// </summary>
    public void Write(TProtocol oprot)
    {
      oprot.IncrementRecursionDepth();
      try
      {
        oprot.WriteStructBegin(new TStruct("RankedBoxEntity"));
        if (BoxContents != null && __isset.boxContents) { oprot.WriteFieldBegin(new TField("boxContents", TType.Struct, 1)); BoxContents.Write(oprot); oprot.WriteFieldEnd(); }
        if (__isset.collectionRankId) { oprot.WriteFieldBegin(new TField("collectionRankId", TType.I32, 2)); oprot.WriteI32(CollectionRankId); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("RankedBoxEntity(");
      bool __first = true;
      if (BoxContents != null && __isset.boxContents) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BoxContents: "); __sb.Append(BoxContents); }
      if (__isset.collectionRankId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("CollectionRankId: "); __sb.Append(CollectionRankId); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// List wrapper for RankedBoxEntity records under field 1. RankedCollectionEntity holds this type
  /// as BoxContentsSpec.
  /// </summary>
  [Serializable]
  public class RankedBoxesListEntity : TAbstractBase, TBase
  {
    private List<RankedBoxEntity> _boxes;

    public List<RankedBoxEntity> Boxes { get { return _boxes; } set { __isset.boxes = true; this._boxes = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool boxes; }

    public RankedBoxesListEntity() { }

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
                // Each list-typed field 1 discards any previous Boxes list. It builds a new one
                // from exactly the header's count of elements, appended in stream order.
                Boxes = new List<RankedBoxEntity>();
                TList _list = iprot.ReadListBegin();
                for (int _i = 0; _i < _list.Count; ++_i) { RankedBoxEntity _elem = new RankedBoxEntity(); _elem.Read(iprot); Boxes.Add(_elem); }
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
        oprot.WriteStructBegin(new TStruct("RankedBoxesListEntity"));
        // Emits nothing for Boxes when it is null or unflagged. Otherwise the header carries
        // Boxes.Count, so the list must not change between building the header and finishing the
        // foreach.
        if (Boxes != null && __isset.boxes) {
          oprot.WriteFieldBegin(new TField("boxes", TType.List, 1));
          oprot.WriteListBegin(new TList(TType.Struct, Boxes.Count));
          foreach (RankedBoxEntity _iter in Boxes) { _iter.Write(oprot); }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Shows the label Boxes: followed by the list's own ToString text. When Boxes is null or
    /// unflagged, the output is just RankedBoxesListEntity().
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("RankedBoxesListEntity(");
      bool __first = true;
      if (Boxes != null && __isset.boxes) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Boxes: "); __sb.Append(Boxes); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
