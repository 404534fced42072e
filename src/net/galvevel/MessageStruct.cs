/*
 * Carries one game message as a flat record of routing, event code, player ids, four integer and
 * four string slots, hand, trick, order and extra text. Serialize writes 18 ";"-joined fields and
 * DeSerialize reads them back purely by position, so both must keep the same order.
 * ChangerPlayerId swaps one player id for another in the fields that hold ids for the message's
 * code.
 */
using System;


namespace net.galvevel
{
    public class MessageStruct
    {
        public int      RoomId;
        public int      MsgNo;
        public string   Dest;

        public string   CodeMsg;
        public int      PlayerSender;
        public int      PlayerTarget;

        /// <summary>
        /// Although trickNo is declared before handNo, Serialize and DeSerialize both put handNo
        /// first, at position 14, with trickNo at 15.
        /// </summary>
        public int      trickNo;
        public int      handNo;
        public int      playerOrder;

        public int      i1;
        public int      i2;
        public int      i3;
        public int      i4;

        public string   s1;
        public string   s2;
        public string   s3;
        public string   s4;

        public string   x;  // extra

        public bool     isNew = true;

        public string Serialize()
        {
            // String fields are written raw, so a ";" inside any of them breaks the positional
            // reading. A null string field is written as empty text.
            return str(RoomId) + ";" + str(MsgNo) + ";" + Dest + ";" + 
                CodeMsg + ";" + str(PlayerSender) + ";"    + str(PlayerTarget) + ";" + 
                str(i1) + ";" + str(i2) + ";" + str(i3) + ";" + str(i4) + ";" + 
                s1 + ";" + s2 + ";" + s3 + ";" + s4 + ";" +
                str(handNo) + ";" +  str(trickNo)+ ";" + str(playerOrder) + ";" +
                x ; 
        }

        public bool DeSerialize(string s)   // retour true - success
        {
            string[] str = s.Split(new string[] { DataManager.MSG_SEP }, StringSplitOptions.None);
            // Fewer than 18 parts make an index throw inside the try, which returns false; fields
            // read before that point keep their new values. Non-numeric text does not throw,
            // because TryParse sets the field to 0.
            try
            {
                int.TryParse(str[0], out RoomId);
                int.TryParse(str[1], out MsgNo);
                Dest = str[2];

                CodeMsg = str[3];
                int.TryParse(str[4], out PlayerSender);
                int.TryParse(str[5], out PlayerTarget);

                int.TryParse(str[6], out i1);
                int.TryParse(str[7], out i2);
                int.TryParse(str[8], out i3);
                int.TryParse(str[9], out i4);
                s1 = str[10];
                s2 = str[11];
                s3 = str[12];
                s4 = str[13];

                int.TryParse(str[14], out handNo);
                int.TryParse(str[15], out trickNo);
                int.TryParse(str[16], out playerOrder);

                x = str[17];

                return true;
            }
            catch(Exception e)
            {
                Log.w("****** DeSerialize Error on " + s,5);
                Log.w(e.GetType() + " - " + e.Message, 5);
                return false;
            }
        }

        /// <summary>
        /// Writes 0 and -99 as empty text, which int.TryParse reads back as 0, so -99 becomes 0
        /// after a round trip.
        /// </summary>
        public string str(int n)
        {
            if (n == 0 || n == -99)
                return "";
            else return n.ToString();
        }

        public void ChangerPlayerId(int old_user_id, int new_user_id)
        {
            if (PlayerSender == old_user_id) PlayerSender = new_user_id;
            if (PlayerTarget == old_user_id) PlayerTarget = new_user_id;

            if (CodeMsg == Consts.EV_TRICK_END && i2 == old_user_id)
                i2 = new_user_id;

            if (CodeMsg == Consts.EV_HAND_END && i2 == old_user_id)
            {
                i2 = new_user_id;
                // This line runs only when i2 held the old id. For 5 becoming 9, x "5:40" turns
                // into "9:40", but "15:40" is kept because it does not start with "5:".
                x = ReplaceAtBeginning(x, old_user_id.ToString() + ":", new_user_id.ToString() + ":");
            }

            if (CodeMsg == Consts.EV_CARD_DISTRIBUTION)
            {
                if (i1 == old_user_id) i1 = new_user_id;
                if (i2 == old_user_id) i2 = new_user_id;
                if (i3 == old_user_id) i3 = new_user_id;
                if (i4 == old_user_id) i4 = new_user_id;
            }
        }

        public static string ReplaceAtBeginning(string original, string oldString, string newString)
        {
            if (original.StartsWith(oldString))
            {
                return newString + original.Substring(oldString.Length);
            }

            return original;
        }

    }

}
