// The plain stand-in of the game's server: not the game's server, not rebuilt. It keeps only what
// clients tell it and answers each request with the reply the client code waits for.
// This file: listeners (the project's NetworkServer for text, WatsonTcp images, .NET's HttpListener
// for ws://localhost:8080/WS, relayed to the text listener, and the geo-IP GET), the connected players (the project's
// SrvPlayer in SrvManager.list_players), the dispatcher and Reply. Rooms.cs and Social.cs hold the
// lobby and social parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using net.galvevel;
using WatsonTcp;

namespace GameServer
{
    public partial class Server
    {
        public const string Ip = "127.0.0.1";
        public const int HttpPort = 8080;

        internal readonly object Sync = new object();
        internal readonly Dictionary<int, PlayerData> Players = new Dictionary<int, PlayerData>();
        internal readonly Dictionary<int, List<GameStats>> Stats = new Dictionary<int, List<GameStats>>();

        private WatsonTcpServer img;
        private HttpListener http;

        // The connected players, one a connection (profile.Id 0 until logged in)
        internal static List<SrvPlayer> Online => SrvManager.Instance.list_players;

        public static Server Start(string dataDir)
        {
            // SrvPlayer and Config keep their files under the relative folder "Data"
            Directory.CreateDirectory(dataDir);
            Directory.SetCurrentDirectory(dataDir);

            Server srv = new Server();
            srv.LoadPlayers();
            SrvManager.Instance = new SrvManager();

            string txt = NetworkServer.NetworkTCP_start();
            NetworkServer.server.Events.ClientConnected += (o, e) => srv.Connected(e.IpPort);
            NetworkServer.server.Events.ClientDisconnected += (o, e) => srv.Disconnected(e.IpPort);
            NetworkServer.server.Events.MessageReceived += (o, e) => srv.Received(e.IpPort, Encoding.UTF8.GetString(e.Data));

            srv.img = new WatsonTcpServer(Ip, NetworkClient.SERVER_PORT_IMG);
            srv.img.Events.MessageReceived += (o, e) => srv.ImageReceived(e.Data);
            srv.img.Start();

            // Port 8080 serves the websocket /WS and the geo-IP GET /geo/<ip> (GeoIp.cs)
            srv.http = new HttpListener();
            srv.http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            srv.http.Prefixes.Add("http://localhost:" + HttpPort + "/");
            srv.http.Start();
            Task.Run(srv.ServeHttp);

            Console.WriteLine("Stand-in server listening on " + txt + " / " + NetworkClient.SERVER_PORT_IMG + ", " + HttpPort + " (ws /WS, http /geo/)");
            return srv;
        }

        public void Stop()
        {
            StopRooms();
            http.Close();
            img.Stop();
            NetworkServer.server.Stop();
        }

        // Players and stats kept with the project's SrvPlayer files, seeded with its test players
        private void LoadPlayers()
        {
            string dir = Path.Combine(Config.GetDataPath(), "Players");
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, "*.json").Length == 0)
                SrvPlayer.CreateTestPlayersWithGameStats();

            foreach (string f in Directory.GetFiles(dir, "*.json"))
            {
                PlayerData p = SrvPlayer.LoadPlayerData(int.Parse(Path.GetFileNameWithoutExtension(f)));
                if (p != null && p.Id > 0)
                    Players[p.Id] = p;
            }
            string games = Path.Combine(Config.GetDataPath(), "Games");
            if (Directory.Exists(games))
            {
                foreach (string f in Directory.GetFiles(games, "*.json"))
                {
                    GameStats gs = Json.JsonToGameStats(File.ReadAllText(f));
                    Stats[gs.Id] = new List<GameStats> { gs };
                }
            }
        }

        private void Connected(string ipPort)
        {
            lock (Sync)
            {
                Online.Add(new SrvPlayer { IpPort = ipPort });
            }
        }

        private void Disconnected(string ipPort)
        {
            lock (Sync)
            {
                SrvPlayer s = Online.Find(x => x.IpPort == ipPort);
                if (s == null)
                    return;
                Online.Remove(s);
                PlayerLeft(s);
            }
        }

        // Several messages may come "#"-joined, as the client reads them
        private void Received(string ipPort, string data)
        {
            foreach (string one in data.Split('#'))
            {
                MessageStruct m = new MessageStruct();
                if (one.Length == 0 || one.Split(';').Length < 18 || !m.DeSerialize(one))
                    continue;   // e.g. the websocket client's greeting
                lock (Sync)
                {
                    SrvPlayer s = Online.Find(x => x.IpPort == ipPort);
                    if (s == null)
                        return;
                    try
                    {
                        Dispatch(s, m);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Stand-in server: " + m.CodeMsg + " failed: " + e);
                    }
                }
            }
        }

        private void Dispatch(SrvPlayer s, MessageStruct m)
        {
            if (HandleRooms(s, m)) return;
            if (HandleSocial(s, m)) return;
            HandleAccounts(s, m);
        }

        internal void Reply(SrvPlayer s, MessageStruct m)
        {
            NetworkServer.SendStrMsg(s.IpPort, m.Serialize());
        }

        internal PlayerData PlayerByNick(string nick)
        {
            return Players.Values.FirstOrDefault(p => string.Equals(p.NickName, nick, StringComparison.OrdinalIgnoreCase));
        }

        // Drops a connection: FSDISCONNECT, then the connection closes
        internal void Drop(SrvPlayer s)
        {
            Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_DISCONNECT_PLAYER, PlayerTarget = s.profile.Id });
            Online.Remove(s);
            PlayerLeft(s);
            // closed a moment later, so that FSDISCONNECT is read before the connection ends
            Task.Delay(200).ContinueWith(t => { lock (Sync) NetworkServer.server.DisconnectClient(s.IpPort); });
        }

        private async Task ServeHttp()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await http.GetContextAsync(); }
                catch (Exception) { return; }   // stopped
                if (c.Request.IsWebSocketRequest && c.Request.Url.AbsolutePath == "/WS")
                    _ = Task.Run(() => Relay(c));
                else
                    GeoIp(c);
            }
        }

        // The WebGL path: each websocket is relayed to the text listener, as one more TCP client, so
        // that NetworkServer.SendStrMsg reaches its player as any other
        private static async Task Relay(HttpListenerContext c)
        {
            WebSocket ws = (await c.AcceptWebSocketAsync(null)).WebSocket;
            SemaphoreSlim sending = new SemaphoreSlim(1);   // one send at a time on a websocket
            WatsonTcpClient tcp = new WatsonTcpClient(Ip, NetworkClient.SERVER_PORT_TXT);
            // pictures ("I" then the header, as NetworkClient reads them) go as bytes, messages as text
            tcp.Events.MessageReceived += (o, m) => Send(ws, sending, () => ws.SendAsync(m.Data, m.Data[0] == 'I' ? WebSocketMessageType.Binary : WebSocketMessageType.Text, true, CancellationToken.None));
            tcp.Events.ServerDisconnected += (o, d) => Send(ws, sending, () => ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
            tcp.Connect();
            byte[] buffer = new byte[65536];
            try
            {
                while (true)
                {
                    MemoryStream message = new MemoryStream();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await ws.ReceiveAsync(buffer, CancellationToken.None);
                        message.Write(buffer, 0, r.Count);
                    } while (!r.EndOfMessage);
                    if (r.MessageType == WebSocketMessageType.Close)
                        break;
                    if (r.MessageType == WebSocketMessageType.Text)
                        tcp.Send(message.ToArray());
                }
                Send(ws, sending, () => ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
            }
            catch (Exception)
            {
                // the connection broke
            }
            tcp.Disconnect();
        }

        private static void Send(WebSocket ws, SemaphoreSlim sending, Func<Task> send)
        {
            sending.Wait();
            try
            {
                if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
                    send().Wait();
            }
            catch (Exception)
            {
                // the connection broke
            }
            finally
            {
                sending.Release();
            }
        }
    }
}
