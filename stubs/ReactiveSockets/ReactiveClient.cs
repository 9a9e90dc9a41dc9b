// Stand-in for ReactiveSockets' ReactiveClient, in the form ArenaBehaviour calls: a real TCP client over System.Net.Sockets, limited to this machine's addresses.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using UnityEngine;

namespace ReactiveSockets
{
    public class ReactiveClient : IDisposable
    {
        private readonly string host;
        private readonly int port;
        private readonly Func<Stream, Stream> wrap;
        private readonly Socket socket;
        private readonly Subject<byte> received = new Subject<byte>();
        private Stream stream;
        private Task sending = Task.CompletedTask;
        private bool disconnected;

        public ReactiveClient(string host, int port, AddressFamily addressFamily, Func<Stream, Stream> streamTransform)
        {
            this.host = host;
            this.port = port;
            wrap = streamTransform;
            socket = new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>
        /// Raised once after a connection: by Disconnect on the caller's thread, or, when the server
        /// closes or reading fails, on the main thread in the next frame.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Every byte read from the socket, in order, on a reader thread.
        /// </summary>
        public IObservable<byte> Receiver
        {
            get { return received; }
        }

        /// <summary>
        /// Connects at once; the observable gives one value when connected, or the error.
        /// </summary>
        public IObservable<Unit> ConnectAsync()
        {
            return Connect().ToObservable();
        }

        private async Task Connect()
        {
            IPAddress literal;
            var found = IPAddress.TryParse(host, out literal) ? new[] { literal }
                : host == "localhost" ? await Dns.GetHostAddressesAsync(host) : new IPAddress[0];
            var addresses = found.Where(a => a.AddressFamily == socket.AddressFamily && IPAddress.IsLoopback(a)).ToArray();
            if (addresses.Length == 0)
            {
                throw new SocketException((int) SocketError.HostNotFound);
            }

            await socket.ConnectAsync(addresses, port);
            stream = wrap(new NetworkStream(socket));
            _ = Read();
        }

        private async Task Read()
        {
            var buffer = new byte[4096];
            try
            {
                int count;
                while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        received.OnNext(buffer[i]);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (Disconnecting())
            {
                EngineLoop.Post(() => Disconnected?.Invoke(this, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Writes after the earlier sends, in order.
        /// </summary>
        public IObservable<Unit> SendAsync(byte[] bytes)
        {
            sending = sending.ContinueWith(_ => stream.Write(bytes, 0, bytes.Length), TaskScheduler.Default);
            return sending.ToObservable();
        }

        public void Disconnect()
        {
            var first = Disconnecting();
            socket.Close();
            if (first)
            {
                Disconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Disconnect();
            received.OnCompleted();
        }

        private bool Disconnecting()
        {
            lock (socket)
            {
                var first = stream != null && !disconnected;
                disconnected = true;
                return first;
            }
        }
    }
}
