// The plain stand-in of the game's server: not the game's server, not rebuilt. It keeps only what
// clients tell it and answers each request with the reply the client code waits for.
// This file: listeners (WatsonTcp text 52520 / images 52525, websocket-sharp ws://localhost:8080/WS),
// sessions, the dispatcher and Reply/SendTo. Rooms.cs and Social.cs hold the lobby and social parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using net.galvevel;
using WatsonTcp;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    // One client connection (TCP text channel, or the WebGL websocket)
    public class Session
    {
        public string IpPort;
        public int PlayerId;
        public string NickName = "";
        public PlayerData PlayerData;
        public string Scene = "";
        internal Server.WsSession Ws;
    }

    public partial class Server
    {
        public const string Ip = "127.0.0.1";
        public const int PortText = 52520;
        public const int PortImages = 52525;
        public const int HttpPort = 8080;

        // Clients older than this version get FSRVERS (the client sends DataManager.GameVersionClient)
        public int RequiredVersion = 200;

        internal readonly object Sync = new object();
        internal readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        internal readonly Dictionary<int, PlayerData> Players = new Dictionary<int, PlayerData>();
        internal readonly Dictionary<int, List<GameStats>> Stats = new Dictionary<int, List<GameStats>>();

        private WatsonTcpServer txt;
        private WatsonTcpServer img;
        private HttpServer http;

        public static Server Start(string dataDir)
        {
            // SrvPlayer and Config keep their files under the relative folder "Data"
            Directory.CreateDirectory(dataDir);
            Directory.SetCurrentDirectory(dataDir);

            Server srv = new Server();
            srv.LoadPlayers();

            srv.txt = new WatsonTcpServer(Ip, PortText);
            srv.txt.Events.ClientConnected += (o, e) => srv.Connected(e.IpPort, null);
            srv.txt.Events.ClientDisconnected += (o, e) => srv.Disconnected(e.IpPort);
            srv.txt.Events.MessageReceived += (o, e) => srv.Received(e.IpPort, Encoding.UTF8.GetString(e.Data));
            srv.txt.Start();

            srv.img = new WatsonTcpServer(Ip, PortImages);
            srv.img.Events.MessageReceived += (o, e) => srv.ImageReceived(e.Data);
            srv.img.Start();

            // Port 8080 serves the websocket /WS and the geo-IP GET /geo/<ip> (GeoIp.cs)
            srv.http = new HttpServer(IPAddress.Loopback, HttpPort);
            srv.http.AddWebSocketService<WsSession>("/WS", b => b.Srv = srv);
            srv.http.OnGet += (o, e) => srv.GeoIp(e);
            srv.http.Start();

            Console.WriteLine("Stand-in server listening on " + Ip + ":" + PortText + " / " + PortImages + ", " + HttpPort + " (ws /WS, http /geo/)");
            return srv;
        }

        public void Stop()
        {
            StopRooms();
            http.Stop();
            img.Stop();
            txt.Stop();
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

        private void Connected(string ipPort, WsSession ws)
        {
            lock (Sync)
            {
                Sessions[ipPort] = new Session { IpPort = ipPort, Ws = ws };
            }
        }

        private void Disconnected(string ipPort)
        {
            lock (Sync)
            {
                Session s;
                if (!Sessions.TryGetValue(ipPort, out s))
                    return;
                Sessions.Remove(ipPort);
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
                    Session s;
                    if (!Sessions.TryGetValue(ipPort, out s))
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

        private void Dispatch(Session s, MessageStruct m)
        {
            if (HandleRooms(s, m)) return;
            if (HandleSocial(s, m)) return;
            HandleAccounts(s, m);
        }

        internal void Reply(Session s, MessageStruct m)
        {
            Send(s, m.Serialize());
        }

        internal void SendTo(int playerId, MessageStruct m)
        {
            foreach (Session s in Sessions.Values.Where(x => x.PlayerId == playerId && playerId > 0).ToList())
                Reply(s, m);
        }

        internal Session SessionOf(int playerId)
        {
            return Sessions.Values.FirstOrDefault(x => x.PlayerId == playerId && playerId > 0);
        }

        internal PlayerData PlayerByNick(string nick)
        {
            return Players.Values.FirstOrDefault(p => string.Equals(p.NickName, nick, StringComparison.OrdinalIgnoreCase));
        }

        private void Send(Session s, string data)
        {
            try
            {
                if (s.Ws != null)
                    s.Ws.SendText(data);
                else
                    txt.Send(s.IpPort, data);
            }
            catch (Exception e)
            {
                Console.WriteLine("Stand-in server: send to " + s.IpPort + " failed: " + e.Message);
            }
        }

        private void SendBytes(Session s, byte[] data)
        {
            try
            {
                if (s.Ws != null)
                    s.Ws.SendBytes(data);
                else
                    txt.Send(s.IpPort, data);
            }
            catch (Exception e)
            {
                Console.WriteLine("Stand-in server: send to " + s.IpPort + " failed: " + e.Message);
            }
        }

        // Drops a session: FSDISCONNECT, then the connection closes
        internal void Drop(Session s)
        {
            Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_DISCONNECT_PLAYER, PlayerTarget = s.PlayerId });
            Sessions.Remove(s.IpPort);
            PlayerLeft(s);
            // closed a moment later, so that FSDISCONNECT is read before the connection ends
            Task.Delay(200).ContinueWith(t =>
            {
                if (s.Ws != null)
                    s.Ws.Close();
                else
                    txt.DisconnectClient(s.IpPort);
            });
        }

        // The WebGL path: one websocket-sharp session per client, same messages as the TCP channel
        internal class WsSession : WebSocketBehavior
        {
            internal Server Srv;
            private bool noted;

            // Nothing waits in OnOpen: a message coming in while it runs makes websocket-sharp call
            // Delegate.BeginInvoke (not on .NET), which drops the connection. Noted at its first message.
            protected override void OnClose(CloseEventArgs e) { Srv.Disconnected("ws:" + ID); }
            protected override void OnMessage(MessageEventArgs e)
            {
                if (!noted)
                {
                    noted = true;
                    Srv.Connected("ws:" + ID, this);
                }
                if (e.IsText)
                    Srv.Received("ws:" + ID, e.Data);
            }
            internal void SendText(string data) { Send(data); }
            internal void SendBytes(byte[] data) { Send(data); }
            internal void Close() { Sessions.CloseSession(ID); }
        }
    }
}
