/*
 * Five Thrift structs that serialize and deserialize through a TProtocol, each holding at most one
 * optional field with ID 1. Each property setter also raises a flag in the public __isset struct.
 * Write checks those flags, so only assigned fields reach the wire, followed by a stop marker.
 * Read loops over incoming fields until the stop marker. It assigns a matching field through its
 * property, which raises the flag, and skips any other field. LongEntity and ErrorEntity declare
 * no fields, so they write an empty struct and discard everything they read.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol
{
  /// <summary>
  /// Carries one optional boolean, field 1.
  /// </summary>
  [Serializable]
  public class BoolEntity : TAbstractBase, TBase
  {
    private bool _enabled;

    /// <summary>
    /// Assigning any value, even false, marks the field as set, so an explicit false is serialized
    /// while an untouched instance omits it.
    /// </summary>
    public bool Enabled { get { return _enabled; } set { __isset.enabled = true; this._enabled = value; } }

    /// <summary>
    /// One flag per field, raised only by the property setters and by Read going through them; this
    /// is what Write and ToString consult.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool enabled; }

    public BoolEntity() { }

    public void Read(TProtocol iprot)
    {
      // The depth is raised before any reading and lowered in the finally block, so an exception
      // partway through does not leave the counter raised.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          // A stop field ends the struct; nothing after it belongs to this object.
          if (field.Type == TType.Stop) break;
          switch (field.ID)
          {
            // Both the ID and the wire type must match. Field 1 arriving as I32 is skipped, so
            // Enabled and its flag stay at their defaults.
            case 1: if (field.Type == TType.Bool) { Enabled = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            // Unknown IDs are skipped rather than rejected, so a sender with extra fields can
            // still be read.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          // Runs for read and skipped fields alike, keeping begin and end calls paired.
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
        oprot.WriteStructBegin(new TStruct("BoolEntity"));
        // A default-constructed instance writes no field here, only the stop marker below.
        if (__isset.enabled) { oprot.WriteFieldBegin(new TField("enabled", TType.Bool, 1)); oprot.WriteBool(Enabled); oprot.WriteFieldEnd(); }
        // The stop marker is what ends the reader's field loop; without it Read would consume
        // bytes past the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("BoolEntity(");
      bool __first = true;
      // With one field the separator branch never runs; an instance set to true yields
      // "BoolEntity(Enabled: True)", and an unset one yields "BoolEntity()".
      if (__isset.enabled) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Enabled: "); __sb.Append(Enabled); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries one optional 32-bit integer, field 1.
  /// </summary>
  [Serializable]
  public class IntEntity : TAbstractBase, TBase
  {
    private int _id;

    /// <summary>
    /// Setting 0 still marks the field as set, so zero is written rather than treated as absent.
    /// </summary>
    public int Id { get { return _id; } set { __isset.id = true; this._id = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id; }

    public IntEntity() { }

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
        oprot.WriteStructBegin(new TStruct("IntEntity"));
        if (__isset.id) { oprot.WriteFieldBegin(new TField("id", TType.I32, 1)); oprot.WriteI32(Id); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("IntEntity(");
      bool __first = true;
      if (__isset.id) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Declares no fields; the empty Isset struct is kept for the same shape as the other entities.
  /// </summary>
  [Serializable]
  public class LongEntity : TAbstractBase, TBase
  {
    public Isset __isset;
    [Serializable]
    public struct Isset { }

    public LongEntity() { }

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
            // Every incoming field, whatever its ID, is consumed and discarded.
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
        oprot.WriteStructBegin(new TStruct("LongEntity"));
        // With no fields, the written struct holds only the stop marker.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("LongEntity(");
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Carries one optional string, field 1.
  /// </summary>
  [Serializable]
  public class StrEntity : TAbstractBase, TBase
  {
    private string _contents;

    /// <summary>
    /// Assigning null still raises the flag, but Write and ToString also require a non-null value.
    /// </summary>
    public string Contents { get { return _contents; } set { __isset.contents = true; this._contents = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool contents; }

    public StrEntity() { }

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
            // Only a String-typed field 1 is read; any other type is skipped.
            case 1: if (field.Type == TType.String) { Contents = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("StrEntity"));
        // Both conditions are needed. After Contents = null the flag is true but nothing is
        // written, so a reader of the output sees no field 1 and leaves its own flag false.
        if (Contents != null && __isset.contents) { oprot.WriteFieldBegin(new TField("contents", TType.String, 1)); oprot.WriteString(Contents); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("StrEntity(");
      bool __first = true;
      // Uses the same null-and-flag condition as Write, so a null value prints as "StrEntity()".
      if (Contents != null && __isset.contents) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Contents: "); __sb.Append(Contents); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// Has no fields and behaves like LongEntity: Read discards all fields and Write emits an empty
  /// struct.
  /// </summary>
  [Serializable]
  public class ErrorEntity : TAbstractBase, TBase
  {
    public Isset __isset;
    [Serializable]
    public struct Isset { }

    public ErrorEntity() { }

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
            // No IDs are recognized, so every field is skipped.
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
        oprot.WriteStructBegin(new TStruct("ErrorEntity"));
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("ErrorEntity(");
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
