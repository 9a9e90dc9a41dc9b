/*
 * Thrift binary-protocol helpers: serializing objects to bytes, parsing bytes back into a typed
 * object, and deep cloning. Each method wraps its own MemoryStream as both input and output of a
 * stream transport.
 */
using System;
using System.IO;
using Thrift.Protocol;
using Thrift.Transport;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichThrift
    {
        public static byte[] asBytes(this TBase obj)
        {
            using (var stream = new MemoryStream())
            {
                // The stream is read back with ToArray, so its position after Write does not
                // matter.
                var protocol = new TBinaryProtocol(new TStreamTransport(stream, stream));
                obj.Write(protocol);
                return stream.ToArray();
            }
        }

        /// <exception cref="Exception">In case of any reasons</exception>
        public static T parseBytes<T>(this byte[] bytes) where T : TBase, new()
        {
            using (var stream = new MemoryStream(bytes))
            {
                var obj = new T();
                var protocol = new TBinaryProtocol(new TStreamTransport(stream, stream));
                obj.Read(protocol);
                return obj;
            }
        }

        public static T parseBytesOrNull<T>(this byte[] bytes) where T : TBase, new()
        {
            try
            {
                // Any failure, including malformed or truncated bytes, yields default(T), which is
                // null for reference types.
                return parseBytes<T>(bytes);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static T DeepClone<T>(this T obj) where T : TBase, new()
        {
            // The clone is a serialize-then-parse round trip, so it carries only what Write emits
            // and costs a full encode and decode.
            return parseBytes<T>(asBytes(obj));
        }
    }
}
