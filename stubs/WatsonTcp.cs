// Small working replacement of WatsonTcp, not served by any registry; written from its callers
// (src/net/galvevel/NetworkClient.cs, NetworkServer.cs and the stand-in server stubs/GameServer).
// Real TCP; each message is one frame: 4-byte big-endian payload length, then the payload.
// Events fire on the connection's worker thread, in the order the frames arrive.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace WatsonTcp
{
    public class ConnectionEventArgs : EventArgs
    {
        public string IpPort { get; }

        public ConnectionEventArgs(string ipPort)
        {
            IpPort = ipPort;
        }
    }

    public class DisconnectionEventArgs : EventArgs
    {
        public string IpPort { get; }

        public DisconnectionEventArgs(string ipPort)
        {
            IpPort = ipPort;
        }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public string IpPort { get; }
        public byte[] Data { get; }

        public MessageReceivedEventArgs(string ipPort, byte[] data)
        {
            IpPort = ipPort;
            Data = data;
        }
    }

    public class WatsonTcpClientEvents
    {
        public event EventHandler<ConnectionEventArgs> ServerConnected;
        public event EventHandler<DisconnectionEventArgs> ServerDisconnected;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        internal void OnConnected(object s, string ipPort) => Frames.Raise(ServerConnected, s, new ConnectionEventArgs(ipPort));
        internal void OnDisconnected(object s, string ipPort) => Frames.Raise(ServerDisconnected, s, new DisconnectionEventArgs(ipPort));
        internal void OnMessage(object s, string ipPort, byte[] data) => Frames.Raise(MessageReceived, s, new MessageReceivedEventArgs(ipPort, data));
    }

    public class WatsonTcpServerEvents
    {
        public event EventHandler<ConnectionEventArgs> ClientConnected;
        public event EventHandler<DisconnectionEventArgs> ClientDisconnected;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        internal void OnConnected(object s, string ipPort) => Frames.Raise(ClientConnected, s, new ConnectionEventArgs(ipPort));
        internal void OnDisconnected(object s, string ipPort) => Frames.Raise(ClientDisconnected, s, new DisconnectionEventArgs(ipPort));
        internal void OnMessage(object s, string ipPort, byte[] data) => Frames.Raise(MessageReceived, s, new MessageReceivedEventArgs(ipPort, data));
    }

    // Framing and the per-connection worker shared by both sides.
    internal static class Frames
    {
        public static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler == null) return;
            try
            {
                handler(sender, args);
            }
            catch (Exception e)
            {
                // A handler's fault must not end the connection's worker (nor the process).
                Console.Error.WriteLine("WatsonTcp: event handler threw: " + e);
            }
        }

        public static bool Write(NetworkStream stream, object writeLock, byte[] data)
        {
            // The frame is a bare length prefix followed by the payload; the library proper puts a
            // header of message metadata before each payload, so this stub can talk only with
            // itself.
            byte[] frame = new byte[4 + data.Length];
            frame[0] = (byte)(data.Length >> 24);
            frame[1] = (byte)(data.Length >> 16);
            frame[2] = (byte)(data.Length >> 8);
            frame[3] = (byte)data.Length;
            Array.Copy(data, 0, frame, 4, data.Length);
            try
            {
                lock (writeLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Reads one frame; null when the connection has ended.
        public static byte[] Read(NetworkStream stream)
        {
            byte[] header = ReadExactly(stream, 4);
            if (header == null) return null;
            int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
            if (length < 0) return null;
            return ReadExactly(stream, length);
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            try
            {
                while (done < count)
                {
                    int n = stream.Read(buffer, done, count - done);
                    if (n <= 0) return null;
                    done += n;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return buffer;
        }

        public static string IpPort(EndPoint endPoint)
        {
            IPEndPoint ep = (IPEndPoint)endPoint;
            IPAddress address = ep.Address.IsIPv4MappedToIPv6 ? ep.Address.MapToIPv4() : ep.Address;
            return address + ":" + ep.Port;
        }
    }

    public class WatsonTcpClient : IDisposable
    {
        private readonly string _ip;
        private readonly int _port;
        private readonly object _writeLock = new object();
        private TcpClient _tcp;
        private NetworkStream _stream;
        private volatile bool _connected;

        public WatsonTcpClientEvents Events { get; } = new WatsonTcpClientEvents();

        public bool Connected => _connected;

        public WatsonTcpClient(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        // Throws when the server cannot be reached (refused, or no answer within 5 s).
        public void Connect()
        {
            if (_connected) throw new InvalidOperationException("Already connected.");
            TcpClient tcp = new TcpClient();
            try
            {
                if (!tcp.ConnectAsync(_ip, _port).Wait(5000))
                {
                    throw new TimeoutException("Timeout connecting to " + _ip + ":" + _port);
                }
            }
            catch (Exception e)
            {
                tcp.Dispose();
                if (e is AggregateException && e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                throw;
            }
            tcp.NoDelay = true;
            _tcp = tcp;
            _stream = tcp.GetStream();
            _connected = true;
            string ipPort = _ip + ":" + _port;
            NetworkStream stream = _stream;
            Thread worker = new Thread(() =>
            {
                Events.OnConnected(this, ipPort);
                byte[] data;
                while ((data = Frames.Read(stream)) != null)
                {
                    Events.OnMessage(this, ipPort, data);
                }
                _connected = false;
                tcp.Dispose();
                Events.OnDisconnected(this, ipPort);
            });
            worker.IsBackground = true;
            worker.Name = "WatsonTcpClient " + ipPort;
            worker.Start();
        }

        public bool Send(string data)
        {
            return Send(Encoding.UTF8.GetBytes(data ?? ""));
        }

        public bool Send(byte[] data)
        {
            if (!_connected) return false;
            return Frames.Write(_stream, _writeLock, data ?? new byte[0]);
        }

        // Closes the connection; ServerDisconnected then fires on the worker thread.
        // sendNotice: kept for the callers' form; closing the socket is the notice.
        public void Disconnect(bool sendNotice = true)
        {
            if (_tcp == null) return;
            _connected = false;
            try
            {
                _tcp.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            _tcp.Dispose();
        }

        public void Dispose()
        {
            Disconnect(false);
        }
    }

    public class WatsonTcpServer
    {
        private class Connection
        {
            public TcpClient Tcp;
            public NetworkStream Stream;
            public readonly object WriteLock = new object();
        }

        private readonly IPAddress _address;
        private readonly int _port;
        private readonly ConcurrentDictionary<string, Connection> _clients = new ConcurrentDictionary<string, Connection>();
        private TcpListener _listener;
        private volatile bool _listening;

        public WatsonTcpServerEvents Events { get; } = new WatsonTcpServerEvents();

        // ip: an address, "localhost", or null/""/"*"/"+" for every interface.
        public WatsonTcpServer(string ip, int port)
        {
            if (string.IsNullOrEmpty(ip) || ip == "*" || ip == "+") _address = IPAddress.Any;
            else if (ip == "localhost") _address = IPAddress.Loopback;
            else _address = IPAddress.Parse(ip);
            _port = port;
        }

        public void Start()
        {
            if (_listening) throw new InvalidOperationException("Already listening.");
            _listener = new TcpListener(_address, _port);
            _listener.Start();
            _listening = true;
            TcpListener listener = _listener;
            Thread acceptor = new Thread(() =>
            {
                while (true)
                {
                    TcpClient tcp;
                    try
                    {
                        tcp = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    tcp.NoDelay = true;
                    Connection c = new Connection { Tcp = tcp, Stream = tcp.GetStream() };
                    string ipPort = Frames.IpPort(tcp.Client.RemoteEndPoint);
                    _clients[ipPort] = c;
                    Thread worker = new Thread(() => Serve(ipPort, c));
                    worker.IsBackground = true;
                    worker.Name = "WatsonTcpServer " + ipPort;
                    worker.Start();
                }
            });
            acceptor.IsBackground = true;
            acceptor.Name = "WatsonTcpServer accept :" + _port;
            acceptor.Start();
        }

        private void Serve(string ipPort, Connection c)
        {
            Events.OnConnected(this, ipPort);
            byte[] data;
            while ((data = Frames.Read(c.Stream)) != null)
            {
                Events.OnMessage(this, ipPort, data);
            }
            _clients.TryRemove(ipPort, out _);
            c.Tcp.Dispose();
            Events.OnDisconnected(this, ipPort);
        }

        public bool Send(string ipPort, string data)
        {
            return Send(ipPort, Encoding.UTF8.GetBytes(data ?? ""));
        }

        public bool Send(string ipPort, byte[] data)
        {
            if (ipPort == null || !_clients.TryGetValue(ipPort, out Connection c)) return false;
            return Frames.Write(c.Stream, c.WriteLock, data ?? new byte[0]);
        }

        // Closes that client's connection; ClientDisconnected then fires on its worker thread.
        public void DisconnectClient(string ipPort)
        {
            if (ipPort == null || !_clients.TryGetValue(ipPort, out Connection c)) return;
            try
            {
                c.Tcp.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            c.Tcp.Dispose();
        }

        // Stops listening and closes every client.
        public void Stop()
        {
            if (!_listening) return;
            _listening = false;
            _listener.Stop();
            foreach (string ipPort in _clients.Keys)
            {
                DisconnectClient(ipPort);
            }
        }
    }
}
