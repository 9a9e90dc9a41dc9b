/*
 * Defines a Thrift struct that carries a token type and string content, plus the enum used for the
 * type. The type crosses the wire as a plain i32 and is cast to and from the enum. The content is
 * a string written only when set and non-null.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Protocol.Notify
{
  /// <summary>
  /// Field 1 holds the token type and field 2 the token content; either may be absent after Read.
  /// </summary>
  [Serializable]
  public class NotifyTokenEntity : TAbstractBase, TBase
  {
    private NotifyTokenType _tokenType;
    private string _tokenContent;

    public NotifyTokenType TokenType { get { return _tokenType; } set { __isset.tokenType = true; this._tokenType = value; } }
    public string TokenContent { get { return _tokenContent; } set { __isset.tokenContent = true; this._tokenContent = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool tokenType, tokenContent; }

    public NotifyTokenEntity() { }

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
            // The cast accepts any i32. A value other than 0, 1 or 2 is kept as an unnamed enum
            // value and written back unchanged, and ToString then prints the number instead of a
            // name.
            case 1: if (field.Type == TType.I32) { TokenType = (NotifyTokenType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
            case 2: if (field.Type == TType.String) { TokenContent = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); } break;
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
        oprot.WriteStructBegin(new TStruct("NotifyTokenEntity"));
        if (__isset.tokenType) { oprot.WriteFieldBegin(new TField("tokenType", TType.I32, 1)); oprot.WriteI32((int)TokenType); oprot.WriteFieldEnd(); }
        // An empty TokenContent still counts as present and is written; only null is dropped.
        if (TokenContent != null && __isset.tokenContent) { oprot.WriteFieldBegin(new TField("tokenContent", TType.String, 2)); oprot.WriteString(TokenContent); oprot.WriteFieldEnd(); }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally { oprot.DecrementRecursionDepth(); }
    }

    public override string ToString()
    {
      StringBuilder __sb = new StringBuilder("NotifyTokenEntity(");
      bool __first = true;
      if (__isset.tokenType) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TokenType: "); __sb.Append(TokenType); }
      if (TokenContent != null && __isset.tokenContent) { if (!__first) { __sb.Append(", "); } __first = false; __sb.Append("TokenContent: "); __sb.Append(TokenContent); }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

  /// <summary>
  /// The wire carries these integers, not the member names. Renumbering a member changes what peers
  /// decode.
  /// </summary>
  public enum NotifyTokenType
  {
    Android = 0,
    Ios = 1,
    IosSandbox = 2,
  }
}
