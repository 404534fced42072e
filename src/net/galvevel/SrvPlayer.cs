using System;
using System.Collections.Generic;
using System.IO;

namespace net.galvevel
{
    //
    // Server player data with profile, stats and network info
    //
    public class SrvPlayer
	{
		public PlayerData profile = new PlayerData(); // Player profile
		public List<GameStats> gameStats = new List<GameStats>();
		public int RoomId = -1;                       // Room ID when PLAYER_ROOM state
		public string IpPort;                         // IP:port in Network mode
		public int gameCode;
		
		//
		// serialize/deserialize methods for profile and stats
		//
		public string Serialize_old()
		{
			return str(RoomId) + "*" +
			str(profile.Id) + "*" +
			IpPort + "*" +
			gameCode.ToString() + "*" +
			PlayerData.PlayerDataToString(profile);
		}
		/// <summary>
		/// Returns false when the string has fewer than four fields.
		/// </summary>
		public bool DeSerialize_old(string s)
		{
			string[] SeparSession = s.Split(new string[] { "*" }, StringSplitOptions.None);

            try
			{
				int.TryParse(SeparSession[0], out RoomId);
				int.TryParse(SeparSession[1], out profile.Id);
				IpPort = SeparSession[2];
				int.TryParse(SeparSession[3], out gameCode);
                return true;
			}
			catch (Exception e)
			{
				Log.w("****** DeSerialize Error on " + s, 5);
				Log.w(e.GetType() + " - " + e.Message, 5);
                return false;
			}
		}
		//
		// Converting integers to strings
		//
		public string str(int n)
		{
			if (n == -99) return "";
			if (n == 0) return "";
			string str = n.ToString();
			return str;
		}

        //
        // Save player data to JSON with file .json
        //
        public static void SavePlayerData(PlayerData playerData)
        {
            // The folder is created on the first save.
            string folderPath = Path.Combine(Config.GetDataPath(), "Players");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // The custom format pads to ten digits: id 42 gives "0000000042.json". The final "#"
            // drops a zero digit, so id 0 gives nine zeros.
            string filePath = Path.Combine(folderPath, playerData.Id.ToString("000000000#") + ".json");
            Log.w("SavePlayerData Writing " + filePath, 3);
            File.WriteAllText(filePath, Json.PlayerDataToJson(playerData));
        }

        //
        // Save game data to JSON in the Games folder
        //
        public static void SaveGameData(GameStats GameData)
        {
            string folderPath = Path.Combine(Config.GetDataPath(), "Games");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string filePath = Path.Combine(folderPath, GameData.Id.ToString("000000000#") + ".json");
            Log.w("SaveGameData Writing " + filePath, 3);
            File.WriteAllText(filePath, Json.GameStatsToJson(GameData));
        }

        //
        // Load player data from JSON
        // Input: player ID  Output: PlayerData object or null if not found
        //
        public static PlayerData LoadPlayerData(int id)
        {
            string folderPath = Path.Combine(Config.GetDataPath(), "Players");
            if (!Directory.Exists(folderPath))
            {
                return null;
            }
            string filePath = Path.Combine(folderPath, id.ToString("000000000#") + ".json");
            if (!File.Exists(filePath))
            {
                return null;
            }

            // Returns null when the folder or the file is missing. The file text is decrypted
            // before it is parsed.
            return Json.JsonToPlayerData(Network.XorDecrypt(File.ReadAllText(filePath)));

        }
        //
        //  Function to create test players as files and store them as JSON
        //
        public static void CreateTestPlayersWithGameStats()
		{
			// Writes players with ids 1 to 10 and replaces any existing files with the same names.
			Random rng = new Random();

            //
            // Store test players and their game stats as JSON
            //
            for (int i = 1; i <= 10; i++)
            {
                // Create test PlayerData
                PlayerData player = new PlayerData
                {
                    NickName = "TEST_" + i.ToString("00#"),
                    Id = i,
                    PlayerFirstName = "Test",
                    PlayerLastName = "Player" + i.ToString(),
                    Password = "0723",
                    PlayerCountryCode = "FR",
                    PlayerEMAIL = "test" + i.ToString() + "@example.com",
                    PlayerSex = "F",
                    PlayerAvatarFileName = "Female_" + i.ToString("00#"),
                    PlayerAvatarType = "F_Modern",
                    DateFirstConnexion = DateTime.Now.ToString("yyyyMMdd")
                };
                SavePlayerData(player); // Store as JSON

                // Create GameStats for Tarot (GameCode 0)
                GameStats tarotStats = new GameStats
                {
                    Id = player.Id,
                    GameCode = 0,
                    PlayerScore = rng.Next(0, 10000),
                    PlayerLevel = rng.Next(0, 100),
                    gamesCount = rng.Next(0, 10)
                };
                // Next excludes its upper bound, so won stays below count when count is positive.
                // When count is 0, Next(0, 0) returns 0, so won and lost are both 0.
                tarotStats.gamesWon = rng.Next(0, tarotStats.gamesCount);
                tarotStats.gamesLost = tarotStats.gamesCount - tarotStats.gamesWon;
                SaveGameData(tarotStats); // Store as JSON

                    // Create GameStats for Dranno (GameCode 1)
                GameStats dranoStats = new GameStats
                {
                    Id = player.Id,
                    GameCode = 1,
                    PlayerScore = rng.Next(0, 10000),
                    PlayerLevel = rng.Next(0, 100),
                    gamesCount = rng.Next(0, 10)
                };
                dranoStats.gamesWon = rng.Next(0, dranoStats.gamesCount);
                dranoStats.gamesLost = dranoStats.gamesCount - dranoStats.gamesWon;
                SaveGameData(dranoStats); // Store as JSON
            }
        }

        // === Check if a nickname is valid (no offensive words) ===
        public static bool IsValidNickname(string nickname)
        {
            // Liste basique de mots interdits
            string[] forbiddenWords = { "sex", "zob", "maniaque", "maniak"};

            // Lowercased first, so every rule below ignores case. A null nickname throws here.
            nickname = nickname.ToLower();
            // Reserved prefixes. "auto" matches the default seat nicknames "Auto 1" to "Auto 4" in
            // PlayerRoomData.
            if (nickname.StartsWith("fun") || nickname.StartsWith("auto"))
                return false;

            // Only letters and digits pass. This rejects spaces, underscores and "*", which keeps
            // nicknames from breaking the "*"-separated strings.
            foreach (char c in nickname)
                if (!char.IsLetterOrDigit(c))
                    return false;

            foreach (string word in forbiddenWords)
            {
                if (nickname.Contains(word))
                    return false;
            }

            return true;
        }
    }
}
