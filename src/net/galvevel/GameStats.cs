/*
 * Packs a list of per-game statistics into one string and reads it back. Each record becomes seven
 * "*"-separated fields in a fixed order, followed by "/". The reader splits on "/" and then on "*"
 * and reads fields by position, so both methods must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace net.galvevel
{
    [Serializable]
    public class GameStats
    {
        public int GameCode;
        public int Id;
        public int PlayerScore;
        public float PlayerLevel;
        public int gamesCount;
        public int gamesWon;
        public int gamesLost;

        /// <summary>
        /// A record with GameCode 0, Id 5, score 120, level 3.5, 4 games, 3 won and 1 lost becomes
        /// "0*5*120*3.5*4*3*1/". An empty list gives "".
        /// </summary>
        public static string GameStatsToString(List<GameStats> stats)
        {
            string Del1 = "*";
            string result = "";
            for (int j = 0; j < stats.Count; j++)
            {
                // PlayerLevel is written with a decimal point whatever the device's culture; the
                // reader also takes a comma, as devices with a decimal comma wrote it.
                result += stats[j].GameCode.ToString() + Del1
                        + stats[j].Id.ToString() + Del1
                        + stats[j].PlayerScore.ToString() + Del1
                        + stats[j].PlayerLevel.ToString(CultureInfo.InvariantCulture) + Del1
                        + stats[j].gamesCount.ToString() + Del1
                        + stats[j].gamesWon.ToString() + Del1
                        + stats[j].gamesLost.ToString()
                        + "/"; // séparateur entre jeux
            }
            return result;
        }

        public static List<GameStats> StringToGameStats(string statsString)
        {
            List<GameStats> result = new List<GameStats>();
            string[] gamesArray = statsString.Split("/", StringSplitOptions.None);

            for (int i = 0; i < gamesArray.Length; i++)
            {
                // The "/" after the last record leaves an empty final piece, which is skipped
                // here.
                if (gamesArray[i].Length == 0) continue;
                // A record with fewer than seven fields, or with a non-numeric field, makes the
                // indexing or int.Parse throw out of this method.
                string[] fields = gamesArray[i].Split("*", StringSplitOptions.None);
                GameStats gs = new GameStats();
                gs.GameCode = int.Parse(fields[0]);
                gs.Id = int.Parse(fields[1]);
                gs.PlayerScore = int.Parse(fields[2]);
                gs.PlayerLevel = float.Parse(fields[3].Replace(',', '.'), CultureInfo.InvariantCulture);
                gs.gamesCount = int.Parse(fields[4]);
                gs.gamesWon = int.Parse(fields[5]);
                gs.gamesLost = int.Parse(fields[6]);

                result.Add(gs);
            }
            return result;
        }
    }
}
