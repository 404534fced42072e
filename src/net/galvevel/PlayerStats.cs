/*
 * Holds one game's score and win/loss counts for a player.
 */
namespace net.galvevel
{
    public class PlayerStats
    {
        public int GameCode;
        public int PlayerScore;
        public int gamesCount;
        public int gamesWon;
        public int gamesLost;
    }
}
