/*
 * One player's score row, written as "player_id:score:rank:isWinner" and read back by position.
 * Unparsable numbers become 0, and fewer than four parts throws. Because this is a struct,
 * SetWinner and SetRank change only the variable they are called on, never earlier copies.
 */
using System;

namespace net.galvevel
{
    public struct SortedScore
    {
        public int      player_id;
        public int      score;
        public int      rank;
        public string   isWinner;

        public string Serialize()
        {
            return player_id.ToString() + ":" + score.ToString() + ":" + rank.ToString() + ":" + isWinner;
        }

        public void DeSerialize(string s)
        {
            string[] parts = s.Split(new string[] { ":" }, StringSplitOptions.None);
            int.TryParse(parts[0], out player_id);
            int.TryParse(parts[1], out score);
            int.TryParse(parts[2], out rank);
            isWinner = parts[3];
        }

        public void SetWinner(string s)
        {
            isWinner = s;
        }

        public void SetRank(int r)
        {
            rank = r;
        }
    }
}
