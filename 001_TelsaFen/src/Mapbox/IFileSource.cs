/*
 * Defines an asynchronous request contract. A source takes a URI and a callback, returns a
 * cancellable handle, and later delivers a Response carrying an error string and data bytes.
 */
using System;

namespace Mapbox
{
    public struct Response
    {
        public string Error;
        public byte[] Data;
    }

    public interface IAsyncRequest
    {
        void Cancel();
    }

    public interface IFileSource
    {
        IAsyncRequest Request(string uri, Action<Response> callback);
    }
}
