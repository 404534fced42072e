// Part of the plain stand-in of the game's server (not the game's server): leaderboard, friends
// and chat. It keeps what the clients tell it and answers with the rows Leaderboard.cs,
// Freinds.cs and ChatManager.cs (ChatMessage.Deserialize) read.
using System;
using System.Collections.Generic;
using System.Linq;
using net.galvevel;

namespace GameServer
{
    public partial class Server
    {
        // One chat message kept for its target
        internal class ChatRecord
        {
            public int No;
            public int From;
            public int To;
            public string Text;
            public string Time;
            public bool Read;
            public bool DeletedByFrom;
            public bool DeletedByTo;
        }

        internal readonly List<ChatRecord> chatMessages = new List<ChatRecord>();
        // owner id -> friend id -> (status, likes), as FFSAVE sends them
        readonly Dictionary<int, Dictionary<int, (int Status, int Likes)>> friends = new Dictionary<int, Dictionary<int, (int, int)>>();

        // CGETNB: the messages to that player not yet marked read
        internal int UnreadCount(int playerId)
        {
            return chatMessages.Count(c => c.To == playerId && !c.Read && !c.DeletedByTo);
        }

        // Runs under the core's lock (Sync), as every handler
        internal bool HandleSocial(SrvPlayer s, MessageStruct m)
        {
            switch (m.CodeMsg)
            {
                case Consts.EV_LEADERBOARD_REQUEST:
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_LEADERBOARD_RESPONSE, s1 = LeaderboardRows(m) });
                    return true;
                case Consts.EV_FREIND_SEARCH:
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_FREIND_SEARCH, s1 = FreindRows(m) });
                    return true;
                case Consts.EV_FREIND_SAVE:
                    SaveFreinds(m.s1 ?? "");
                    return true;
                case Consts.EV_CHAT_GET_LIST:
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_CHAT_GET_LIST, s1 = ChatListRows(m.i1) });
                    return true;
                case Consts.EV_CHAT_GET_PLYER:
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_CHAT_GET_PLYER, s1 = ChatPlayerRows(m.i1, m.i2) });
                    return true;
                case Consts.EV_CHAT_SEND_TXT:
                    if (m.PlayerTarget <= 0) return true;
                    chatMessages.Add(new ChatRecord
                    {
                        No = chatMessages.Count == 0 ? 1 : chatMessages.Max(c => c.No) + 1,
                        From = m.PlayerSender, To = m.PlayerTarget, Text = Clean(m.s1),
                        Time = DateTime.Now.ToString("yyyyMMdd HH:mm")
                    });
                    // the sender's conversation is shown again with the new message
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_CHAT_GET_PLYER, s1 = ChatPlayerRows(m.PlayerSender, m.PlayerTarget) });
                    return true;
                case Consts.EV_CHAT_DEL:
                    foreach (ChatRecord c in ChatByNumbers(m.s1))
                    {
                        if (c.From == m.PlayerSender) c.DeletedByFrom = true;
                        if (c.To == m.PlayerSender) c.DeletedByTo = true;
                    }
                    chatMessages.RemoveAll(c => c.DeletedByFrom && c.DeletedByTo);
                    // the client has switched to the list: it gets the list without them
                    Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_CHAT_GET_LIST, s1 = ChatListRows(m.PlayerSender) });
                    return true;
                case Consts.EV_CHAT_MARK_READED:
                    foreach (ChatRecord c in ChatByNumbers(m.s1))
                    {
                        if (c.To == m.PlayerSender) c.Read = true;
                    }
                    return true;
            }
            return false;
        }

        PlayerData PlayerOf(int id)
        {
            return Players.TryGetValue(id, out PlayerData p) ? p : null;
        }

        // Text kept in "*"/"/"-separated rows holds none of the separators.
        static string Clean(string t)
        {
            return (t ?? "").Replace("*", "").Replace("/", "").Replace(";", "").Replace("#", "");
        }

        // ---------------- Leaderboard: scope*rank*id*nick*level*country*city*sex*picture*pictureType*score
        string LeaderboardRows(MessageStruct m)
        {
            int me = m.i1;
            int scope = m.i2;
            int game = -1;
            if (!string.IsNullOrEmpty(m.s4)) int.TryParse(m.s4, out game);

            IEnumerable<PlayerData> players = Players.Values;
            switch (scope)
            {
                case 2: players = players.Where(p => p.Id == me || FreindStatus(me, p.Id) > 0); break;
                case 3: players = players.Where(p => p.PlayerCountryCode == m.s1); break;
                case 4: players = players.Where(p => p.PlayerCity == m.s2); break;
                case 5: players = players.Where(p => p.PlayerSex == m.s3); break;
            }

            var ranked = players
                .Select(p =>
                {
                    List<GameStats> st = (Stats.TryGetValue(p.Id, out var gs) ? gs : new List<GameStats>()).Where(g => game < 0 || g.GameCode == game).ToList();
                    return (P: p, Score: st.Sum(g => g.PlayerScore), Level: st.Count == 0 ? 0 : (int)st.Max(g => g.PlayerLevel));
                })
                .OrderByDescending(r => r.Score).ThenBy(r => r.P.Id).ToList();

            List<string> rows = new List<string>();
            for (int i = 0; i < ranked.Count; i++)
            {
                PlayerData p = ranked[i].P;
                rows.Add(string.Join("*", scope, i + 1, p.Id, Clean(p.NickName), ranked[i].Level, Clean(p.PlayerCountryCode),
                    Clean(p.PlayerCity), Clean(p.PlayerSex), Clean(p.PlayerAvatarFileName), Clean(p.PlayerAvatarType), ranked[i].Score));
            }
            return string.Join("/", rows);
        }

        // ---------------- Friends: id*nick*first*last*picture*pictureType*countryCode*country*owner*status*likes*base
        int FreindStatus(int owner, int id)
        {
            return friends.TryGetValue(owner, out var f) && f.TryGetValue(id, out var v) ? v.Status : 0;
        }

        string FreindRows(MessageStruct m)
        {
            int me = m.i1;
            friends.TryGetValue(me, out var mine);
            IEnumerable<PlayerData> players = Players.Values.Where(p => p.Id != me);
            switch (m.i2)
            {
                case 1:     // my friends
                    players = players.Where(p => FreindStatus(me, p.Id) > 0);
                    break;
                case 2:     // players to get to know: not yet friends
                    players = players.Where(p => FreindStatus(me, p.Id) <= 0).Take(30);
                    break;
                case 3:     // search in the base by nickname or name
                    string t = (m.s1 ?? "").ToLowerInvariant();
                    players = players.Where(p => (p.NickName + " " + p.PlayerFirstName + " " + p.PlayerLastName).ToLowerInvariant().Contains(t)).Take(30);
                    break;
                case 4:     // players met in games: ids in s2, ","-separated
                    List<int> ids = ProfileManager.GetUniqueIntegers(m.s2 ?? "", ",");
                    players = players.Where(p => ids.Contains(p.Id));
                    break;
            }
            return string.Join("/", players.Select(p =>
            {
                (int Status, int Likes) v = (0, 0);
                if (mine != null) mine.TryGetValue(p.Id, out v);
                return string.Join("*", p.Id, Clean(p.NickName), Clean(p.PlayerFirstName), Clean(p.PlayerLastName),
                    Clean(p.PlayerAvatarFileName), Clean(p.PlayerAvatarType), Clean(p.PlayerCountryCode), Clean(p.PlayerCountry),
                    me, v.Status, v.Likes, "");
            }));
        }

        // rows "player*friend*status*likes*" joined by "/"
        void SaveFreinds(string list)
        {
            foreach (string row in list.Split('/'))
            {
                string[] f = row.Split('*');
                if (f.Length < 4 || !int.TryParse(f[0], out int owner) || !int.TryParse(f[1], out int id)) continue;
                int.TryParse(f[2], out int status);
                int.TryParse(f[3], out int likes);
                if (!friends.ContainsKey(owner)) friends[owner] = new Dictionary<int, (int, int)>();
                friends[owner][id] = (status, likes);
            }
        }

        // ---------------- Chat: rows of ChatMessage.Deserialize
        IEnumerable<ChatRecord> ChatByNumbers(string numbers)
        {
            List<int> nos = ProfileManager.GetUniqueIntegers(numbers ?? "", "*");
            return chatMessages.Where(c => nos.Contains(c.No)).ToList();
        }

        bool ChatVisible(ChatRecord c, int me)
        {
            return (c.From == me && !c.DeletedByFrom) || (c.To == me && !c.DeletedByTo);
        }

        string ChatRow(ChatRecord c, PlayerData shown, int nb, int nbNew)
        {
            shown = shown ?? new PlayerData();
            return string.Join("*", c.No, c.From, c.To, Clean(shown.NickName), Clean(shown.PlayerAvatarType),
                Clean(shown.PlayerAvatarFileName), c.Text, c.Time, nb, nbNew);
        }

        // one row per conversation: its last message, shown with the other player
        string ChatListRows(int me)
        {
            return string.Join("/", chatMessages.Where(c => ChatVisible(c, me))
                .GroupBy(c => c.From == me ? c.To : c.From)
                .Select(g => (Other: g.Key, Last: g.OrderBy(c => c.No).Last(), Nb: g.Count(), New: g.Count(c => c.To == me && !c.Read)))
                .OrderByDescending(x => x.Last.No)
                .Select(x => ChatRow(x.Last, PlayerOf(x.Other), x.Nb, x.New)));
        }

        // the messages between me and the other player, oldest first, shown with their writer
        string ChatPlayerRows(int me, int other)
        {
            return string.Join("/", chatMessages
                .Where(c => ChatVisible(c, me) && ((c.From == me && c.To == other) || (c.From == other && c.To == me)))
                .OrderBy(c => c.No)
                .Select(c => ChatRow(c, PlayerOf(c.From), 0, 0)));
        }
    }
}
