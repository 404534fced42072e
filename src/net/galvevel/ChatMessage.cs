// One chat row, as the server sends it in CGLIST (one row per conversation) and CGPLAYER
// (one row per message) replies. Rows are separated by "/", the fields of a row by "*",
// in this order:
//
//   NoMsg*IdSender*IdTarget*NickName*PlayerAvatarType*PlayerAvatarFileName*Msg*Timestamp*NB*NB_NEW
//
//   0 NoMsg                 message number (CREADED and CSDEL send these numbers back, "*"-joined)
//   1 IdSender              player who wrote the message
//   2 IdTarget              player it was written to
//   3 NickName              nickname shown on the row (the other player in the list; the writer
//                           in a conversation)
//   4 PlayerAvatarType      picture type of that player (PictureManager.SetPicture)
//   5 PlayerAvatarFileName  picture name of that player
//   6 Msg                   the text (holds no "*" nor "/": ChatManager strips them before sending)
//   7 Timestamp             time shown as is, e.g. "20240131 14:25"
//   8 NB                    list: number of messages in the conversation (0 in a conversation)
//   9 NB_NEW                list: number of unread messages (0 in a conversation)
//
// A row has all ten fields; a number field that is empty or fails to parse reads as 0.

using System;

namespace net.galvevel
{
    [Serializable]
    public class ChatMessage
    {
        public int NoMsg;
        public int IdSender;
        public int IdTarget;
        public string NickName = "";
        public string PlayerAvatarType = "";
        public string PlayerAvatarFileName = "";
        public string Msg = "";
        public string Timestamp = "";
        public int NB;
        public int NB_NEW;

        public static ChatMessage Deserialize(string row)
        {
            string[] f = row.Split('*');
            ChatMessage m = new ChatMessage();
            int.TryParse(f[0], out m.NoMsg);
            int.TryParse(f[1], out m.IdSender);
            int.TryParse(f[2], out m.IdTarget);
            m.NickName = f[3];
            m.PlayerAvatarType = f[4];
            m.PlayerAvatarFileName = f[5];
            m.Msg = f[6];
            m.Timestamp = f[7];
            int.TryParse(f[8], out m.NB);
            int.TryParse(f[9], out m.NB_NEW);
            return m;
        }
    }
}
