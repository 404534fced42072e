/*
 * Holds one game room's state as four parallel per-seat arrays and converts it to and from a flat
 * "*"-separated text of 34 fields. Serialize builds that text from four PlayerData objects and a
 * score array. DeSerialize reads it back by position in the same order, so the two methods must
 * change together. A seat whose id is zero or less counts as empty, both in PlayerCount and when
 * country codes are read.
 */
using System;
using static net.galvevel.Helpers;

namespace net.galvevel
{
    //
    // Room data serialized on server
    //
    public class PlayerRoomData
	{
        public int  room_id = -1;
        public int typeGame;
        /// <summary>
        /// The default ids are all negative, so a new room counts zero players.
        /// </summary>
        public int[] PlayerIds = new int[] { -1, -2, -3, -4 };
        public int[] scores = new int[4];
		public bool IsOpen = true;
		public bool IsVisible = true;
		public int MaxPlayers = 4;
        public string[] Nicknames = new string[] { "Auto 1", "Auto 2", "Auto 3", "Auto 4"};
        public string[] TypeAvatars = new string[] { "Auto", "Auto", "Auto", "Auto" };
        public string[] AvatarNames = new string[] { "R01", "R02", "R03", "R04" };
        public string[] CountryCodes = new string[] { "", "", "", "" };
        public string[] IP_port= new string[] { "", "", "", "" };
        public int[] GradeLevels = new int[4];
        /// <summary>
        /// GamesWon, GamesLost, RoomPlayersAvgLevel, GameAdvancement, IsOpen, IsVisible and
        /// MaxPlayers are not part of the text, so DeSerialize leaves them unchanged.
        /// </summary>
        public int[] GamesWon = new int[] { 0, 0, 0, 0 };
        public int[] GamesLost = new int[] { 0, 0, 0, 0 };
        public int RoomPlayersAvgLevel;
        public int GameAdvancement;
        /// <summary>
        /// Fields are read strictly in order through index. A string with fewer than 34 pieces runs
        /// past the end of the array; the catch block handles this and returns false, but the
        /// fields read before that point are already overwritten.
        /// </summary>
        public bool DeSerialize( string s)
		{
            string[] arrayData = s.Split(new string[] { "*" }, StringSplitOptions.None);

            int index = 0; // Index pour parcourir tous les champs

            try
            {
                // Lecture sécurisée des champs de type int
                int.TryParse(arrayData[index++], out room_id);
                // A non-numeric piece makes TryParse store 0 instead of throwing, so bad numbers
                // never reach the catch block.
                int.TryParse(arrayData[index++], out typeGame);

                // PlayerIds
                int.TryParse(arrayData[index++], out PlayerIds[0]);
                int.TryParse(arrayData[index++], out PlayerIds[1]);
                int.TryParse(arrayData[index++], out PlayerIds[2]);
                int.TryParse(arrayData[index++], out PlayerIds[3]);

                // Scores
                int.TryParse(arrayData[index++], out scores[0]);
                int.TryParse(arrayData[index++], out scores[1]);
                int.TryParse(arrayData[index++], out scores[2]);
                int.TryParse(arrayData[index++], out scores[3]);

                // Nicknames
                Nicknames[0] = arrayData[index++];
                // Text fields are copied as they are, so they must not contain "*". One that does
                // splits into two pieces and shifts every later field by one.
                Nicknames[1] = arrayData[index++];
                Nicknames[2] = arrayData[index++];
                Nicknames[3] = arrayData[index++];

                // IP_port
                IP_port[0] = arrayData[index++];
                IP_port[1] = arrayData[index++];
                IP_port[2] = arrayData[index++];
                IP_port[3] = arrayData[index++];

                // TypeAvatars
                TypeAvatars[0] = arrayData[index++];
                TypeAvatars[1] = arrayData[index++];
                TypeAvatars[2] = arrayData[index++];
                TypeAvatars[3] = arrayData[index++];

                // AvatarNames
                AvatarNames[0] = arrayData[index++];
                AvatarNames[1] = arrayData[index++];
                AvatarNames[2] = arrayData[index++];
                AvatarNames[3] = arrayData[index++];

                // CountryCodes avec condition
                CountryCodes[0] = PlayerIds[0] > 0 ? arrayData[index] : "";
                // The index advances even for an empty seat, so its piece is skipped instead of
                // shifting the GradeLevels fields. Empty seats get "" whatever was sent.
                index++;
                CountryCodes[1] = PlayerIds[1] > 0 ? arrayData[index] : "";
                index++;
                CountryCodes[2] = PlayerIds[2] > 0 ? arrayData[index] : "";
                index++;
                CountryCodes[3] = PlayerIds[3] > 0 ? arrayData[index] : "";
                index++;

                // GradeLevels
                int.TryParse(arrayData[index++], out GradeLevels[0]);
                int.TryParse(arrayData[index++], out GradeLevels[1]);
                int.TryParse(arrayData[index++], out GradeLevels[2]);
                int.TryParse(arrayData[index++], out GradeLevels[3]);

                // The empty piece after the final "*" written by Serialize is never read.
                return true;
            }
            catch (Exception e)
            {
                Log.w("****** DeSerialize Error on " + s, 5);
                Log.w(e.GetType() + " - " + e.Message, 5);

                return false;
            }
        }
        /// <summary>
        /// Writes the fields in the order DeSerialize reads them, each followed by "*". The last
        /// group comes from each player's PlayerLevels, which DeSerialize reads into GradeLevels.
        /// It needs four PlayerData objects and a Scores array with at least four entries.
        /// </summary>
        public static string Serialize(int RoomId, int typeGame,PlayerData player1, PlayerData player2, PlayerData player3, PlayerData player4,int[] Scores)
        {
            return "" + RoomId.ToString() + "*" + typeGame.ToString() + "*" +
                   "" + player1.Id.ToString() + "*" +
                   "" + player2.Id.ToString() + "*" +
                   "" + player3.Id.ToString() + "*" +
                   "" + player4.Id.ToString() + "*" +
                   "" + Scores[0].ToString() + "*" +
                   "" + Scores[1].ToString() + "*" +
                   "" + Scores[2].ToString() + "*" +
                   "" + Scores[3].ToString() + "*" +

                  "" + player1.NickName + "*" +
                  "" + player2.NickName + "*" +
                  "" + player3.NickName + "*" +
                  "" + player4.NickName + "*" +
                  "" + player1.IP_port + "*" +
                  "" + player2.IP_port + "*" +
                  "" + player3.IP_port + "*" +
                  "" + player4.IP_port + "*" +
                  "" + player1.PlayerAvatarType + "*" +
                  "" + player2.PlayerAvatarType + "*" +
                  "" + player3.PlayerAvatarType + "*" +
                  "" + player4.PlayerAvatarType + "*" +
                  "" + player1.PlayerAvatarFileName + "*" +
                  "" + player2.PlayerAvatarFileName + "*" +
                  "" + player3.PlayerAvatarFileName + "*" +
                  "" + player4.PlayerAvatarFileName + "*" +
                  "" + player1.PlayerCountryCode + "*" +
                  "" + player2.PlayerCountryCode + "*" +
                  "" + player3.PlayerCountryCode + "*" +
                  "" + player4.PlayerCountryCode + "*" +
                  "" + player1.PlayerLevels + "*" +
                  "" + player2.PlayerLevels + "*" +
                  "" + player3.PlayerLevels + "*" +
                  "" + player4.PlayerLevels + "*";
        }

        public int PlayerCount()
        {
            int PlCount = 0;
            // Example: PlayerIds { 12, -2, 40, -4 } gives 2.
            for (int p = 0; p < 4; p++)
            {
                if (PlayerIds[p] > 0)
                    PlCount += 1;
            }
            return PlCount;
        }
    }
}
