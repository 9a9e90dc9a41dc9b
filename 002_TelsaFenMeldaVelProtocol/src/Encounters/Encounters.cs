/*
 * Defines one Thrift struct that wraps a battle result from the Meta namespace as field 1. The
 * result is read through the nested struct's own Read and written only when its flag is set and it
 * is non-null.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Encounters
{
  /// <summary>
  /// An instance with no result assigned writes an empty struct, just the stop marker. Reading such
  /// data leaves Result null with its flag false.
  /// </summary>
  [Serializable]
  public class EncounterEntity : TAbstractBase, TBase
  {
    private TelsaFen.MeldaVel.Protocol.Meta.BattleResultEntity _result;

    public TelsaFen.MeldaVel.Protocol.Meta.BattleResultEntity Result { get { return _result; } set { __isset.result = true; this._result = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool result; }

    public EncounterEntity() { }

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
            // A result field of any other wire type is skipped, so Result stays null rather than
            // holding a partly read value.
            case 1: if (field.Type == TType.Struct) { Result = new TelsaFen.MeldaVel.Protocol.Meta.BattleResultEntity(); Result.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("EncounterEntity"));
        // A Result assigned null keeps __isset.result true but is still left out of the output.
        if (Result != null && __isset.result) { oprot.WriteFieldBegin(new TField("result", TType.Struct, 1)); Result.Write(oprot); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("EncounterEntity(");
      bool __first = true;
      if (Result != null && __isset.result) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
