namespace net.galvevel
{
    /// <summary>
    /// Constants of the game server (SrvRoom): trace levels for Log.w, message separators and
    /// destinations, sender ids, seat numbers and the UNO card codes the room reacts to.
    /// </summary>
    internal static class QE
    {
        // Log.w levels
        public const int TRACE_LEVEL_1 = 1;
        public const int TRACE_LEVEL_2 = 2;
        public const int TRACE_LEVEL_3 = 3;
        public const int TRACE_LEVEL_4 = 4;
        public const int TRACE_LEVEL_7 = 7;
        public const int TRACE_LEVEL_8 = 8;
        public const int TRACE_LEVEL_WARNING = 5;   // red in the console

        // Separator of card lists and scores
        public const string CHX_2PTS = ":";

        // Message destinations: P one player, R the whole room
        public const string PTYPE_P = "P";
        public const string PTYPE_R = "R";

        // Sender ids that are no player's (humans are positive, bots -1..-4).
        // MessageStruct writes both as an empty field.
        public const int SERVER_ID = -99;
        public const int RUN_SERVER_ID = 0;

        // Seats 1..4
        public const int PLAYER_FIRST = 1;
        public const int LAST_PLAYER_NUMBER = 4;

        // UNO cards: reverse
        public const string C_BR = "BR";
        public const string C_GR = "GR";
        public const string C_RR = "RR";
        public const string C_YR = "YR";
        // UNO cards: skip
        public const string C_BS = "BS";
        public const string C_GS = "GS";
        public const string C_RS = "RS";
        public const string C_YS = "YS";
        // UNO card: colour change
        public const string C_WC = "WC";
    }
}
