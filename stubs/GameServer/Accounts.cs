// The plain stand-in of the game's server: accounts (login, sign-up, profile save, stats, unread
// count), answered as ProfileManager reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using net.galvevel;

namespace GameServer
{
    public partial class Server
    {
        private void HandleAccounts(SrvPlayer s, MessageStruct m)
        {
            switch (m.CodeMsg)
            {
                case Consts.EV_PROFILE_PLAYER_ASK_LOGIN:        // FPAL: s1 nickname, s2 XOR-encoded password
                    if (m.i2 < DataManager.GameVersionClient)
                    {
                        Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_REFUSE_VERSION, i1 = DataManager.GameVersionClient });
                        return;
                    }
                    PlayerData p = m.s1 == "" ? null : PlayerByNick(m.s1);
                    if (p == null || p.Password != Network.XorDecrypt(m.s2 ?? ""))
                    {
                        Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_REFUSE_LOGIN });
                        return;
                    }
                    LogIn(s, p);
                    return;

                case Consts.EV_PROFILE_PLAYER_ASK_CREATE:       // FPAC: x the XOR-encoded PlayerData JSON
                    if (m.i2 < DataManager.GameVersionClient)
                    {
                        Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_REFUSE_VERSION, i1 = DataManager.GameVersionClient });
                        return;
                    }
                    PlayerData np = Json.JsonToPlayerData(Network.XorDecrypt(m.x ?? ""));
                    if (np.NickName == "" || np.Password == "" || !SrvPlayer.IsValidNickname(np.NickName) || PlayerByNick(np.NickName) != null)
                    {
                        Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_REFUSE_LOGIN });
                        return;
                    }
                    np.Id = Players.Count == 0 ? 1 : Players.Keys.Max() + 1;
                    np.isServerSingUpDone = true;
                    Players[np.Id] = np;
                    SrvPlayer.SavePlayerData(np);
                    LogIn(s, np);
                    return;

                case Consts.EV_PROFILE_PLAYER_ASK_SAVE:         // FPAS: the changed profile
                    PlayerData sp = Json.JsonToPlayerData(Network.XorDecrypt(m.x ?? ""));
                    PlayerData old;
                    if (!Players.TryGetValue(sp.Id, out old) || (s.profile.Id != sp.Id && old.Password != sp.Password))
                    {
                        Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_REFUSE_LOGIN });
                        return;
                    }
                    // A nickname refused or taken by another player keeps the old one
                    PlayerData other = PlayerByNick(sp.NickName);
                    if (sp.NickName == "" || !SrvPlayer.IsValidNickname(sp.NickName) || (other != null && other.Id != sp.Id))
                        sp.NickName = old.NickName;
                    if (sp.Password == "")
                        sp.Password = old.Password;
                    sp.isServerSingUpDone = true;
                    Players[sp.Id] = sp;
                    SrvPlayer.SavePlayerData(sp);
                    LogIn(s, sp);
                    return;

                case Consts.EV_PROFILE_SAVE_STAT:               // FSS: i1 game, i2 score, i3 games, i4 won
                    if (s.profile.Id <= 0)
                        return;
                    GameStats gs = s.gameStats.FirstOrDefault(g => g.GameCode == m.i1);
                    if (gs == null)
                    {
                        gs = new GameStats { Id = s.profile.Id, GameCode = m.i1 };
                        s.gameStats.Add(gs);
                    }
                    gs.PlayerScore = m.i2;
                    gs.gamesCount = m.i3;
                    gs.gamesWon = m.i4;
                    gs.gamesLost = m.i3 - m.i4;
                    SrvPlayer.SaveGameData(gs);
                    return;

                case Consts.EV_CHAT_GET_NB:                     // CGETNB: unread chat messages
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_CHAT_GET_NB, PlayerTarget = s.profile.Id, i1 = UnreadCount(s.profile.Id) });
                    return;

                case Consts.EV_PROFILE_ASK_FOR_AVATARS:         // FAFA
                    Reply(s, AvatarList(m.s1 ?? ""));
                    return;

                case Consts.EV_PROFILE_ASK_FOR_PICTURE:         // FAFP: s1 type, s2 file
                    byte[] frame = PictureFrame(m.s1 ?? "", m.s2 ?? "");
                    if (frame != null)
                        NetworkServer.server.Send(s.IpPort, frame);
                    return;
            }
        }

        internal List<GameStats> StatsOf(int playerId)
        {
            List<GameStats> list;
            if (!Stats.TryGetValue(playerId, out list))
            {
                list = new List<GameStats>();
                Stats[playerId] = list;
            }
            return list;
        }

        // The player is known on this connection; an older connection of the same player is dropped.
        // Answers FSCL: x the XOR-encoded PlayerData JSON, s1 the stats.
        private void LogIn(SrvPlayer s, PlayerData p)
        {
            foreach (SrvPlayer old in Online.Where(x => x != s && x.profile.Id == p.Id).ToList())
                Drop(old);

            s.profile = p;
            s.gameStats = StatsOf(p.Id);
            Reply(s, new MessageStruct
            {
                Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_CONFIRM_LOGIN, PlayerTarget = p.Id,
                x = Network.XorEncrypt(Json.PlayerDataToJson(p)),
                s1 = GameStats.GameStatsToString(s.gameStats)
            });
        }
    }
}
