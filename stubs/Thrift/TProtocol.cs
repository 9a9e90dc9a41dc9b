// Stand-in for the Apache Thrift C# library (old synchronous API): structs over the binary protocol.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
  /// <summary>
  /// Void (1) is absent, unlike Thrift's TType, so Skip here throws for it.
  /// </summary>
  public enum TType : byte { Stop = 0, Bool = 2, Byte = 3, Double = 4, I16 = 6, I32 = 8, I64 = 10, String = 11, Struct = 12, Map = 13, Set = 14, List = 15 }

  public interface TAbstractBase { void Write(TProtocol oprot); }

  public interface TBase : TAbstractBase { void Read(TProtocol iprot); }

  public struct TStruct { public TStruct(string name) { Name = name; } public string Name { get; set; } }

  public struct TField
  {
    public TField(string name, TType type, short id) { Name = name; Type = type; ID = id; }
    public string Name { get; set; }
    public TType Type { get; set; }
    public short ID { get; set; }
  }

  public struct TList { public TList(TType elementType, int count) { ElementType = elementType; Count = count; } public TType ElementType { get; set; } public int Count { get; set; } }

  public struct TSet { public TSet(TType elementType, int count) { ElementType = elementType; Count = count; } public TType ElementType { get; set; } public int Count { get; set; } }

  public struct TMap
  {
    public TMap(TType keyType, TType valueType, int count) { KeyType = keyType; ValueType = valueType; Count = count; }
    public TType KeyType { get; set; }
    public TType ValueType { get; set; }
    public int Count { get; set; }
  }

  /// <summary>
  /// Only struct, field, list and map writers are declared here, unlike Thrift's TProtocol, which
  /// also has message, set, byte and I16 writers and a public Transport.
  /// </summary>
  public abstract class TProtocol
  {
    private int recursionDepth;

    public void IncrementRecursionDepth()
    {
      // Passing the limit throws InvalidDataException here, where Thrift throws TProtocolException
      // with the depth-limit type.
      if (recursionDepth >= 64) throw new InvalidDataException("Depth limit exceeded");
      ++recursionDepth;
    }

    public void DecrementRecursionDepth() { --recursionDepth; }

    public abstract void WriteStructBegin(TStruct struc);
    public abstract void WriteStructEnd();
    public abstract void WriteFieldBegin(TField field);
    public abstract void WriteFieldEnd();
    public abstract void WriteFieldStop();
    public abstract void WriteListBegin(TList list);
    public abstract void WriteListEnd();
    public abstract void WriteMapBegin(TMap map);
    public abstract void WriteMapEnd();
    public abstract void WriteBool(bool b);
    public abstract void WriteI32(int i32);
    public abstract void WriteI64(long i64);
    public abstract void WriteDouble(double d);
    public abstract void WriteBinary(byte[] b);
    public void WriteString(string s) { WriteBinary(Encoding.UTF8.GetBytes(s)); }

    public abstract TStruct ReadStructBegin();
    public abstract void ReadStructEnd();
    public abstract TField ReadFieldBegin();
    public abstract void ReadFieldEnd();
    public abstract TList ReadListBegin();
    public abstract void ReadListEnd();
    public abstract TSet ReadSetBegin();
    public abstract void ReadSetEnd();
    public abstract TMap ReadMapBegin();
    public abstract void ReadMapEnd();
    public abstract bool ReadBool();
    public abstract sbyte ReadByte();
    public abstract short ReadI16();
    public abstract int ReadI32();
    public abstract long ReadI64();
    public abstract double ReadDouble();
    public abstract byte[] ReadBinary();
    public string ReadString() { return Encoding.UTF8.GetString(ReadBinary()); }
  }

  /// <summary>
  /// Big-endian binary encoding: a field is its type byte and 16-bit id, a struct ends with a 0
  /// byte, containers start with their element type bytes and a 32-bit count, strings with a
  /// 32-bit byte length.
  /// </summary>
  public class TBinaryProtocol : TProtocol
  {
    private readonly TTransport trans;
    private readonly byte[] buf = new byte[8];

    /// <summary>
    /// No strict-read or strict-write flags are taken, and with no message methods there is no
    /// version header to write or check.
    /// </summary>
    public TBinaryProtocol(TTransport trans) { this.trans = trans; }

    private void Put(int len) { trans.Write(buf, 0, len); }
    private byte[] Get(int len) { trans.ReadAll(buf, 0, len); return buf; }
    private void WriteByte(TType b) { buf[0] = (byte)b; Put(1); }
    private void WriteI16(short i16) { BinaryPrimitives.WriteInt16BigEndian(buf, i16); Put(2); }

    public override void WriteStructBegin(TStruct struc) { }
    public override void WriteStructEnd() { }
    public override void WriteFieldBegin(TField field) { WriteByte(field.Type); WriteI16(field.ID); }
    public override void WriteFieldEnd() { }
    public override void WriteFieldStop() { WriteByte(TType.Stop); }
    public override void WriteListBegin(TList list) { WriteByte(list.ElementType); WriteI32(list.Count); }
    public override void WriteListEnd() { }
    public override void WriteMapBegin(TMap map) { WriteByte(map.KeyType); WriteByte(map.ValueType); WriteI32(map.Count); }
    public override void WriteMapEnd() { }
    public override void WriteBool(bool b) { buf[0] = (byte)(b ? 1 : 0); Put(1); }
    public override void WriteI32(int i32) { BinaryPrimitives.WriteInt32BigEndian(buf, i32); Put(4); }
    public override void WriteI64(long i64) { BinaryPrimitives.WriteInt64BigEndian(buf, i64); Put(8); }
    public override void WriteDouble(double d) { WriteI64(BitConverter.DoubleToInt64Bits(d)); }
    public override void WriteBinary(byte[] b) { WriteI32(b.Length); trans.Write(b, 0, b.Length); }

    public override TStruct ReadStructBegin() { return new TStruct(); }
    public override void ReadStructEnd() { }
    public override TField ReadFieldBegin()
    {
      TField field = new TField();
      field.Type = (TType)ReadByte();
      if (field.Type != TType.Stop) field.ID = ReadI16();
      return field;
    }
    public override void ReadFieldEnd() { }
    public override TList ReadListBegin() { return new TList((TType)ReadByte(), ReadI32()); }
    public override void ReadListEnd() { }
    public override TSet ReadSetBegin() { return new TSet((TType)ReadByte(), ReadI32()); }
    public override void ReadSetEnd() { }
    public override TMap ReadMapBegin() { return new TMap((TType)ReadByte(), (TType)ReadByte(), ReadI32()); }
    public override void ReadMapEnd() { }
    public override bool ReadBool() { return ReadByte() == 1; }
    public override sbyte ReadByte() { return (sbyte)Get(1)[0]; }
    public override short ReadI16() { return BinaryPrimitives.ReadInt16BigEndian(Get(2)); }
    public override int ReadI32() { return BinaryPrimitives.ReadInt32BigEndian(Get(4)); }
    public override long ReadI64() { return BinaryPrimitives.ReadInt64BigEndian(Get(8)); }
    public override double ReadDouble() { return BitConverter.Int64BitsToDouble(ReadI64()); }
    public override byte[] ReadBinary()
    {
      byte[] b = new byte[ReadI32()];
      trans.ReadAll(b, 0, b.Length);
      return b;
    }
  }

  public static class TProtocolUtil
  {
    /// <summary>Reads past one value of the given type, nested containers and structs included.</summary>
    public static void Skip(TProtocol prot, TType type)
    {
      prot.IncrementRecursionDepth();
      try
      {
        switch (type)
        {
          case TType.Bool: prot.ReadBool(); break;
          case TType.Byte: prot.ReadByte(); break;
          case TType.I16: prot.ReadI16(); break;
          case TType.I32: prot.ReadI32(); break;
          case TType.I64: prot.ReadI64(); break;
          case TType.Double: prot.ReadDouble(); break;
          case TType.String: prot.ReadBinary(); break;
          case TType.Struct:
            prot.ReadStructBegin();
            while (true)
            {
              TField field = prot.ReadFieldBegin();
              if (field.Type == TType.Stop) break;
              Skip(prot, field.Type);
              prot.ReadFieldEnd();
            }
            prot.ReadStructEnd();
            break;
          case TType.Map:
            TMap map = prot.ReadMapBegin();
            for (int i = 0; i < map.Count; i++) { Skip(prot, map.KeyType); Skip(prot, map.ValueType); }
            prot.ReadMapEnd();
            break;
          case TType.Set:
            TSet set = prot.ReadSetBegin();
            for (int i = 0; i < set.Count; i++) Skip(prot, set.ElementType);
            prot.ReadSetEnd();
            break;
          case TType.List:
            TList list = prot.ReadListBegin();
            for (int i = 0; i < list.Count; i++) Skip(prot, list.ElementType);
            prot.ReadListEnd();
            break;
          default: throw new InvalidDataException("Unknown data type " + (int)type);
        }
      }
      finally
      {
        prot.DecrementRecursionDepth();
      }
    }
  }
}
