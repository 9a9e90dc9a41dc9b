// Stand-in for the Apache Thrift C# library (old synchronous API): transports over streams.
using System.IO;

namespace Thrift.Transport
{
  public abstract class TTransport
  {
    public abstract int Read(byte[] buf, int off, int len);
    public abstract void Write(byte[] buf, int off, int len);

    /// <summary>Reads exactly len bytes; throws EndOfStreamException when the input ends first.</summary>
    public int ReadAll(byte[] buf, int off, int len)
    {
      for (int got = 0; got < len;)
      {
        int ret = Read(buf, off + got, len - got);
        if (ret <= 0) throw new EndOfStreamException("Cannot read, remote side has closed");
        got += ret;
      }
      return len;
    }
  }

  public class TStreamTransport : TTransport
  {
    private readonly Stream inputStream;
    private readonly Stream outputStream;

    public TStreamTransport(Stream inputStream, Stream outputStream)
    {
      this.inputStream = inputStream;
      this.outputStream = outputStream;
    }

    public override int Read(byte[] buf, int off, int len) { return inputStream.Read(buf, off, len); }
    public override void Write(byte[] buf, int off, int len) { outputStream.Write(buf, off, len); }
  }
}
