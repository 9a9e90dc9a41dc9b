/*
 * Defines the Thrift structs for an authentication exchange: an account-type enum, a request
 * entity with player identifiers and optional nested provider entities, a result with two token
 * strings and a 64-bit id, and a compatibility reply. Each class records which fields were
 * assigned in an Isset struct. Property setters raise the flag, and Read assigns through those
 * setters, so decoded fields are marked too. Write and ToString emit only flagged fields, and
 * reference-typed fields must also be non-null. Read loops over field headers until a Stop marker,
 * dispatches on field ID, and skips unknown IDs or mismatched wire types so the stream stays
 * aligned. AuthEntity calls the nested entities' Read and Write inside its own, and each level
 * counts toward the protocol's recursion depth.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Auth
{
  /// <summary>
  /// Sent as an I32 in field 1 of AuthEntity. Read casts the raw int straight to this enum, so a
  /// value such as 7 arrives as an AccountType that matches none of these three members.
  /// </summary>
  public enum AccountType
  {
    Guest = 0,
    Facebook = 1,
    Google = 2,
  }

  /// <summary>
  /// Has six optional fields with IDs 1 to 6. Both nested provider entities may be present at once,
  /// and nothing in this class ties Type to which of them is filled in.
  /// </summary>
  [Serializable]
  public class AuthEntity : TAbstractBase, TBase
  {
    private AccountType _type;
    private string _outerPlayerId;
    private string _unboundPlayerId;
    private string _displayName;
    private FacebookNounceEntity _facebookNounce;
    private GoogleNounceEntity _googleNounce;

    /// <summary>
    /// Each setter raises the flag before storing the value. Assigning null to a string property
    /// still marks it as set, but Write and ToString ignore it because they also test for null.
    /// Assigning Guest (0) to Type marks it set, so 0 is written.
    /// </summary>
    public AccountType Type { get { return _type; } set { __isset.type = true; this._type = value; } }
    public string OuterPlayerId { get { return _outerPlayerId; } set { __isset.outerPlayerId = true; this._outerPlayerId = value; } }
    public string UnboundPlayerId { get { return _unboundPlayerId; } set { __isset.unboundPlayerId = true; this._unboundPlayerId = value; } }
    public string DisplayName { get { return _displayName; } set { __isset.displayName = true; this._displayName = value; } }
    public FacebookNounceEntity FacebookNounce { get { return _facebookNounce; } set { __isset.facebookNounce = true; this._facebookNounce = value; } }
    public GoogleNounceEntity GoogleNounce { get { return _googleNounce; } set { __isset.googleNounce = true; this._googleNounce = value; } }

    /// <summary>
    /// A public field, so a caller can clear a flag directly. For example, setting __isset.type to
    /// false makes Write omit field 1 even though _type keeps its value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool type, outerPlayerId, unboundPlayerId, displayName, facebookNounce, googleNounce; }

    /// <summary>
    /// A fresh instance has every flag false. Writing it produces only the struct frame and the
    /// stop marker.
    /// </summary>
    public AuthEntity() { }

    public void Read(TProtocol iprot)
    {
      // The increment is paired with the decrement in finally, so the depth counter is restored
      // even when decoding throws. This lets the protocol enforce its nesting limit across nested
      // Read calls.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          // A Stop field carries no ID and marks the end of this struct's fields. Without this
          // break the loop would never end.
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // The wire type must match before the value is read. If field 1 arrives as a String,
            // it is skipped, Type keeps its previous value and its flag is not raised by this
            // read.
            case 1: if (field.Type == TType.I32) { Type = (AccountType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { OuterPlayerId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.String) { UnboundPlayerId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { DisplayName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // A new nested instance is created on every occurrence, replacing any existing one. If
            // field 5 appears twice, the later copy wins.
            case 5: if (field.Type == TType.Struct) { FacebookNounce = new FacebookNounceEntity(); FacebookNounce.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 6: if (field.Type == TType.Struct) { GoogleNounce = new GoogleNounceEntity(); GoogleNounce.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // An unknown ID, such as 9, is skipped according to its declared type, so the
            // following fields are still read at the right offsets.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          // Called after every field, including skipped ones, to keep field framing balanced for
          // the protocol.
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
        oprot.WriteStructBegin(new TStruct("AuthEntity"));
        // Type is a value type, so only the flag is checked. A set Guest value (0) is still
        // written.
        if (__isset.type) { oprot.WriteFieldBegin(new TField("type", TType.I32, 1)); oprot.WriteI32((int)Type); oprot.WriteFieldEnd(); }
        // A string is written only if it is both flagged and non-null. Both conditions are needed
        // because the setter flags null assignments too.
        if (OuterPlayerId != null && __isset.outerPlayerId) { oprot.WriteFieldBegin(new TField("outerPlayerId", TType.String, 2)); oprot.WriteString(OuterPlayerId); oprot.WriteFieldEnd(); }
        if (UnboundPlayerId != null && __isset.unboundPlayerId) { oprot.WriteFieldBegin(new TField("unboundPlayerId", TType.String, 3)); oprot.WriteString(UnboundPlayerId); oprot.WriteFieldEnd(); }
        if (DisplayName != null && __isset.displayName) { oprot.WriteFieldBegin(new TField("displayName", TType.String, 4)); oprot.WriteString(DisplayName); oprot.WriteFieldEnd(); }
        // The nested struct is written between this field's begin and end markers. Its own Write
        // adds another level to the recursion depth.
        if (FacebookNounce != null && __isset.facebookNounce) { oprot.WriteFieldBegin(new TField("facebookNounce", TType.Struct, 5)); FacebookNounce.Write(oprot); oprot.WriteFieldEnd(); }
        if (GoogleNounce != null && __isset.googleNounce) { oprot.WriteFieldBegin(new TField("googleNounce", TType.Struct, 6)); GoogleNounce.Write(oprot); oprot.WriteFieldEnd(); }
        // The stop marker must come before WriteStructEnd. Read on the other side relies on it to
        // leave its field loop.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// Uses the same inclusion rules as Write. __first puts ", " only between entries, so with only
    /// DisplayName "abc" set the result is "AuthEntity(DisplayName: abc)", and with nothing set it
    /// is "AuthEntity()".
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AuthEntity(");
      bool __first = true;
      if (__isset.type) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Type: "); __sb.Append(Type); }
      if (OuterPlayerId != null && __isset.outerPlayerId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OuterPlayerId: "); __sb.Append(OuterPlayerId); }
      if (UnboundPlayerId != null && __isset.unboundPlayerId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("UnboundPlayerId: "); __sb.Append(UnboundPlayerId); }
      if (DisplayName != null && __isset.displayName) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("DisplayName: "); __sb.Append(DisplayName); }
      // Append(object) calls the nested entity's ToString, which produces nested parentheses, for
      // example "FacebookNounce: FacebookNounceEntity(Email: e)".
      if (FacebookNounce != null && __isset.facebookNounce) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("FacebookNounce: "); __sb.Append(FacebookNounce); }
      if (GoogleNounce != null && __isset.googleNounce) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("GoogleNounce: "); __sb.Append(GoogleNounce); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries two strings and a 64-bit integer in fields 1 to 3, each independently optional.
  /// </summary>
  [Serializable]
  public class AuthResultEntity : TAbstractBase, TBase
  {
    private string _accessToken;
    private string _battleKey;
    private long _playerIndexId;

    public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }
    public string BattleKey { get { return _battleKey; } set { __isset.battleKey = true; this._battleKey = value; } }
    /// <summary>
    /// For this long, only the flag decides whether it is sent. A set value of 0 is written, while
    /// an unset one is omitted even if _playerIndexId is nonzero.
    /// </summary>
    public long PlayerIndexId { get { return _playerIndexId; } set { __isset.playerIndexId = true; this._playerIndexId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool accessToken, battleKey, playerIndexId; }

    public AuthResultEntity() { }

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
            case 1: if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { BattleKey = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Requires I64. A field 3 sent as I32 is skipped rather than widened, and
            // PlayerIndexId is left untouched.
            case 3: if (field.Type == TType.I64) { PlayerIndexId = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("AuthResultEntity"));
        if (AccessToken != null && __isset.accessToken) { oprot.WriteFieldBegin(new TField("accessToken", TType.String, 1)); oprot.WriteString(AccessToken); oprot.WriteFieldEnd(); }
        if (BattleKey != null && __isset.battleKey) { oprot.WriteFieldBegin(new TField("battleKey", TType.String, 2)); oprot.WriteString(BattleKey); oprot.WriteFieldEnd(); }
        // No null test is possible for a long, so this relies on the flag alone. This matches the
        // rule used for Type in AuthEntity.
        if (__isset.playerIndexId) { oprot.WriteFieldBegin(new TField("playerIndexId", TType.I64, 3)); oprot.WriteI64(PlayerIndexId); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("AuthResultEntity(");
      bool __first = true;
      if (AccessToken != null && __isset.accessToken) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("AccessToken: "); __sb.Append(AccessToken); }
      if (BattleKey != null && __isset.battleKey) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("BattleKey: "); __sb.Append(BattleKey); }
      // Appends the numeric value in the current culture's default formatting for long.
      if (__isset.playerIndexId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerIndexId: "); __sb.Append(PlayerIndexId); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Holds a boolean in field 1 and a string in field 2, read and written by the same flag rules as
  /// the other structs.
  /// </summary>
  [Serializable]
  public class CompatibilityEntity : TAbstractBase, TBase
  {
    private bool _isCompatible;
    private string _tilesUrlFormat;

    /// <summary>
    /// An unset IsCompatible reads as false. Only __isset.isCompatible distinguishes "not sent"
    /// from "sent as false".
    /// </summary>
    public bool IsCompatible { get { return _isCompatible; } set { __isset.isCompatible = true; this._isCompatible = value; } }
    public string TilesUrlFormat { get { return _tilesUrlFormat; } set { __isset.tilesUrlFormat = true; this._tilesUrlFormat = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool isCompatible, tilesUrlFormat; }

    public CompatibilityEntity() { }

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
            // Accepts only a Bool wire type. Any other type for field 1 is skipped and leaves
            // IsCompatible unset.
            case 1: if (field.Type == TType.Bool) { IsCompatible = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { TilesUrlFormat = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("CompatibilityEntity"));
        // A false value is written whenever the flag is set, so a receiver sees an explicit false
        // rather than an absent field.
        if (__isset.isCompatible) { oprot.WriteFieldBegin(new TField("isCompatible", TType.Bool, 1)); oprot.WriteBool(IsCompatible); oprot.WriteFieldEnd(); }
        if (TilesUrlFormat != null && __isset.tilesUrlFormat) { oprot.WriteFieldBegin(new TField("tilesUrlFormat", TType.String, 2)); oprot.WriteString(TilesUrlFormat); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("CompatibilityEntity(");
      bool __first = true;
      // Append(bool) renders the value as "True" or "False".
      if (__isset.isCompatible) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("IsCompatible: "); __sb.Append(IsCompatible); }
      if (TilesUrlFormat != null && __isset.tilesUrlFormat) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TilesUrlFormat: "); __sb.Append(TilesUrlFormat); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries five optional strings in fields 1 to 5. It is read and written only as field 5 of
  /// AuthEntity within this code.
  /// </summary>
  [Serializable]
  public class FacebookNounceEntity : TAbstractBase, TBase
  {
    private string _accessToken;
    private string _outerUserId;
    private string _displayName;
    private string _email;
    private string _imageUrl;

    public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }
    public string OuterUserId { get { return _outerUserId; } set { __isset.outerUserId = true; this._outerUserId = value; } }
    public string DisplayName { get { return _displayName; } set { __isset.displayName = true; this._displayName = value; } }
    public string Email { get { return _email; } set { __isset.email = true; this._email = value; } }
    public string ImageUrl { get { return _imageUrl; } set { __isset.imageUrl = true; this._imageUrl = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool accessToken, outerUserId, displayName, email, imageUrl; }

    public FacebookNounceEntity() { }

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
            // Each case checks for the String wire type. A mismatch on any ID is skipped and
            // leaves that property's flag as it was.
            case 1: if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { OuterUserId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 3: if (field.Type == TType.String) { DisplayName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 4: if (field.Type == TType.String) { Email = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 5: if (field.Type == TType.String) { ImageUrl = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("FacebookNounceEntity"));
        if (AccessToken != null && __isset.accessToken) { oprot.WriteFieldBegin(new TField("accessToken", TType.String, 1)); oprot.WriteString(AccessToken); oprot.WriteFieldEnd(); }
        if (OuterUserId != null && __isset.outerUserId) { oprot.WriteFieldBegin(new TField("outerUserId", TType.String, 2)); oprot.WriteString(OuterUserId); oprot.WriteFieldEnd(); }
        if (DisplayName != null && __isset.displayName) { oprot.WriteFieldBegin(new TField("displayName", TType.String, 3)); oprot.WriteString(DisplayName); oprot.WriteFieldEnd(); }
        // Email and ImageUrl are written only when flagged and non-null, so a peer may receive any
        // subset of the five fields.
        if (Email != null && __isset.email) { oprot.WriteFieldBegin(new TField("email", TType.String, 4)); oprot.WriteString(Email); oprot.WriteFieldEnd(); }
        if (ImageUrl != null && __isset.imageUrl) { oprot.WriteFieldBegin(new TField("imageUrl", TType.String, 5)); oprot.WriteString(ImageUrl); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("FacebookNounceEntity(");
      bool __first = true;
      if (AccessToken != null && __isset.accessToken) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("AccessToken: "); __sb.Append(AccessToken); }
      if (OuterUserId != null && __isset.outerUserId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OuterUserId: "); __sb.Append(OuterUserId); }
      if (DisplayName != null && __isset.displayName) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("DisplayName: "); __sb.Append(DisplayName); }
      if (Email != null && __isset.email) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Email: "); __sb.Append(Email); }
      if (ImageUrl != null && __isset.imageUrl) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("ImageUrl: "); __sb.Append(ImageUrl); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Its field IDs are ordered differently from FacebookNounceEntity: here DisplayName is 2 and
  /// OuterUserId is 3. Any change must keep the IDs matched to the peer, not to the property order.
  /// </summary>
  [Serializable]
  public class GoogleNounceEntity : TAbstractBase, TBase
  {
    private string _accessToken;
    private string _displayName;
    private string _outerUserId;

    public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }
    public string DisplayName { get { return _displayName; } set { __isset.displayName = true; this._displayName = value; } }
    public string OuterUserId { get { return _outerUserId; } set { __isset.outerUserId = true; this._outerUserId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool accessToken, displayName, outerUserId; }

    public GoogleNounceEntity() { }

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
            case 1: if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { DisplayName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // ID 3 maps to OuterUserId here, whereas in FacebookNounceEntity ID 3 is DisplayName.
            // Copying a case between the two classes would swap these values on the wire.
            case 3: if (field.Type == TType.String) { OuterUserId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("GoogleNounceEntity"));
        if (AccessToken != null && __isset.accessToken) { oprot.WriteFieldBegin(new TField("accessToken", TType.String, 1)); oprot.WriteString(AccessToken); oprot.WriteFieldEnd(); }
        if (DisplayName != null && __isset.displayName) { oprot.WriteFieldBegin(new TField("displayName", TType.String, 2)); oprot.WriteString(DisplayName); oprot.WriteFieldEnd(); }
        // Written with ID 3, mirroring the Read case above. The ID in TField is what the receiver
        // matches on, not the name string.
        if (OuterUserId != null && __isset.outerUserId) { oprot.WriteFieldBegin(new TField("outerUserId", TType.String, 3)); oprot.WriteString(OuterUserId); oprot.WriteFieldEnd(); }
        // Terminates the nested struct. AuthEntity then calls WriteFieldEnd for its field 6.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    /// <summary>
    /// The output lists the fields in ID order (AccessToken, DisplayName, OuterUserId), skipping
    /// any that are unflagged or null.
    /// </summary>
    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("GoogleNounceEntity(");
      bool __first = true;
      if (AccessToken != null && __isset.accessToken) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("AccessToken: "); __sb.Append(AccessToken); }
      if (DisplayName != null && __isset.displayName) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("DisplayName: "); __sb.Append(DisplayName); }
      if (OuterUserId != null && __isset.outerUserId) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("OuterUserId: "); __sb.Append(OuterUserId); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
