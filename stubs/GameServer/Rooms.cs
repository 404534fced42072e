// Part of the plain stand-in of the game's server (not the game's server): the lobby and the online
// rooms. A room is the project's own SrvRoom, with bots in the empty seats, ticked here by a thread;
// its players send their moves with Dest "S" and fetch what happened with GARM.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using net.galvevel;

namespace GameServer
{
    public partial class Server
    {
        // Game time of the rooms runs this many times faster than real time (tests set it higher)
        public float RoomSpeed = 1f;

        internal readonly Dictionary<int, SrvRoom> Rooms = new Dictionary<int, SrvRoom>();
        private int lastRoomId;
        private Thread roomTicker;
        private volatile bool roomsRunning;

        // Runs under the core's lock (Sync), as every handler
        internal bool HandleRooms(SrvPlayer s, MessageStruct m)
        {
            if (m.Dest == "L")
            {
                if (s.profile.Id <= 0)
                    return true;        // not logged in: no room
                switch (m.CodeMsg)
                {
                    case Consts.EV_LOBY_PLAYER_ASK_AVAILABLE_ROOMS:
                        Reply(s, new MessageStruct { Dest = "L", CodeMsg = Consts.EV_LOBY_AVAILABLE_ROOMS, PlayerTarget = s.profile.Id, i1 = m.i1,
                            x = string.Join("|", Rooms.Values.Where(r => (int)r.typeGame == m.i1).Select(RoomData)) });
                        return true;
                    case Consts.EV_LOBY_PLAYER_ASK_TO_CREATE_ROOM:
                        DataManager.typeGame = (GameCode)m.i1;
                        SrvRoom room = new SrvRoom((GameCode)m.i1) { room_id = ++lastRoomId };
                        room.SetPlayerId(-1, -2, -3, -4, "Auto 1", "Auto 2", "Auto 3", "Auto 4");
                        for (int p = 0; p < 4; p++)
                        {
                            room.Players[p].PlayerAvatarType = "Auto";
                            room.Players[p].PlayerAvatarFileName = "R0" + (p + 1);
                        }
                        Rooms[room.room_id] = room;
                        JoinRoom(s, room, 1);
                        return true;
                    case Consts.EV_LOBY_PLAYER_ASK_TO_JOIN_ROOM:
                        SrvRoom joined;
                        if (Rooms.TryGetValue(m.i2, out joined) && m.i3 >= 1 && m.i3 <= 4 && joined.Players[m.i3 - 1].Id <= 0)
                            JoinRoom(s, joined, m.i3);
                        return true;
                }
                return false;
            }

            // moves go with Dest "S", the table talk (RMT/RMC/RME of MenuBar) with Dest "R"
            if (m.Dest != "S" && m.Dest != "R")
                return false;
            SrvRoom r;
            if (!Rooms.TryGetValue(m.RoomId, out r) && !Rooms.TryGetValue(s.RoomId, out r))
                return true;
            ForRoom(r);
            r.DoMsgGame(m);
            StartRoomTicker();
            return true;
        }

        // A dropped player's seat goes back to a bot; a room with no player left is closed
        internal void PlayerLeft(SrvPlayer s)
        {
            SrvRoom r;
            if (s.profile.Id > 0 && SrvManager.Instance.GetIpPort(s.profile.Id) == "" && Rooms.TryGetValue(s.RoomId, out r))
                LeaveRoom(r, s.profile.Id);
        }

        private void LeaveRoom(SrvRoom r, int playerId)
        {
            r.DisconnectPlayer(playerId);
            TellRoom(r, r.listMessage[r.listMessage.Count - 1]);   // its PDC: a bot takes the seat
            if (r.GetNbPlayers() == 0)
                Rooms.Remove(r.room_id);
        }

        private void JoinRoom(SrvPlayer s, SrvRoom r, int seat)
        {
            PlayerData me = s.profile;
            SrvRoom old;
            if (s.RoomId != r.room_id && Rooms.TryGetValue(s.RoomId, out old))
                LeaveRoom(old, me.Id);
            s.RoomId = r.room_id;

            // the bot's past messages now name the player who takes its seat
            int bot = r.Players[seat - 1].Id;
            r.ChangerMsgPlayerId(bot, me.Id);
            r.Players[seat - 1] = new PlayerData
            {
                Id = me.Id, NickName = me.NickName, IP_port = s.IpPort, PlayerAvatarType = me.PlayerAvatarType,
                PlayerAvatarFileName = me.PlayerAvatarFileName, PlayerCountryCode = me.PlayerCountryCode, PlayerLevels = me.PlayerLevels
            };
            if (r.MasterId <= 0)
                r.MasterId = r.FindNewMasterId();
            TellRoom(r, new MessageStruct { Dest = QE.PTYPE_R, CodeMsg = Consts.EV_PLAYER_CONNECT, PlayerSender = QE.SERVER_ID,
                i1 = bot, i2 = me.Id, i3 = r.MasterId, s1 = me.NickName, s3 = me.PlayerAvatarFileName });
            Reply(s, new MessageStruct { Dest = "L", CodeMsg = Consts.EV_LOBY_ROOM_JOINED, PlayerTarget = me.Id,
                i1 = r.room_id, i2 = r.isGameStarted ? 1 : 0, i3 = r.MasterId, x = RoomData(r) });
        }

        // A seat changes hands (m.i1 to m.i2): the room's other players are told at once, as its
        // past messages are rewritten with the new id (GARM's lists blank the PDC)
        private static void TellRoom(SrvRoom r, MessageStruct m)
        {
            ForRoom(r);
            m.RoomId = r.room_id;
            foreach (PlayerData p in r.Players)
            {
                if (p.Id != m.i2)
                    r.SendStrMsgToPlayer(p.Id, m.Serialize());
            }
        }

        private static string RoomData(SrvRoom r)
        {
            return PlayerRoomData.Serialize(r.room_id, (int)r.typeGame, r.Players[0], r.Players[1], r.Players[2], r.Players[3],
                new[] { r.GetPlayerScore(1), r.GetPlayerScore(2), r.GetPlayerScore(3), r.GetPlayerScore(4) });
        }

        // SrvRoom reads the process-wide DataManager: its game type, and isSingleMode (false keeps the
        // room's messages for GARM instead of handing them to a local game). A client in the same
        // process (tests) that plays online has the same values.
        private static void ForRoom(SrvRoom r)
        {
            DataManager.typeGame = r.typeGame;
            DataManager.isSingleMode = false;
        }

        private void StartRoomTicker()
        {
            if (roomsRunning)
                return;
            roomsRunning = true;
            roomTicker = new Thread(() =>
            {
                Stopwatch clock = Stopwatch.StartNew();
                while (roomsRunning)
                {
                    Thread.Sleep(50);
                    float dt = (float)clock.Elapsed.TotalSeconds * RoomSpeed;
                    clock.Restart();
                    lock (Sync)
                    {
                        foreach (SrvRoom r in Rooms.Values.Where(x => x.isReady).ToList())
                        {
                            try
                            {
                                DataManager.typeGame = r.typeGame;
                                r.DoEvents(dt);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine("Stand-in server: room " + r.room_id + " failed: " + e);
                            }
                        }
                    }
                }
            }) { IsBackground = true, Name = "rooms" };
            roomTicker.Start();
        }

        internal void StopRooms()
        {
            roomsRunning = false;
            roomTicker?.Join();
        }
    }
}
