using System;
using System.Collections.Generic;

namespace net.galvevel
{
    /// <summary>
    /// Rules of the games SrvRoom runs (400, Tarneeb, the four Leekha, UNO): the deck, the seats,
    /// which card may be played, who wins a trick, the points, the bids, the end of the game, and
    /// the bots' choices (best card, bid, Leekha gift).
    /// Seats are 1..4 (partners opposite), card codes rank then suit ("1C", "10T"), UNO colour then
    /// value ("B7", "GS", "WF"). Per-card arrays: player_no = seat holding the card (0: deck or UNO
    /// table), trick = trick it was played in (0: not played).
    /// </summary>
    public class CardGameRules52
    {
        public static string[] cardCod = {
            "1C", "RC", "DC", "VC", "10C", "9C", "8C", "7C", "6C", "5C", "4C", "3C", "2C",
            "1P", "RP", "DP", "VP", "10P", "9P", "8P", "7P", "6P", "5P", "4P", "3P", "2P",
            "1K", "RK", "DK", "VK", "10K", "9K", "8K", "7K", "6K", "5K", "4K", "3K", "2K",
            "1T", "RT", "DT", "VT", "10T", "9T", "8T", "7T", "6T", "5T", "4T", "3T", "2T" };

        public static string[] cardCodUno = {
            "B0", "B1", "B2", "B3", "B4", "B5", "B6", "B7", "B8", "B9", "BS", "BR", "BT",
            "G0", "G1", "G2", "G3", "G4", "G5", "G6", "G7", "G8", "G9", "GS", "GR", "GT",
            "R0", "R1", "R2", "R3", "R4", "R5", "R6", "R7", "R8", "R9", "RS", "RR", "RT",
            "Y0", "Y1", "Y2", "Y3", "Y4", "Y5", "Y6", "Y7", "Y8", "Y9", "YS", "YR", "YT",
            "WC", "WF" };

        // Score that ends a game, by GameCode: 400, Tarneeb, Leekha, JD, Spot, Pip, UNO, Baloot, Bella
        public static int[] gameScoresEnd = { 41, 31, 101, 101, 301, 301, 500, 152, 501 };

        private static readonly Random rnd = new Random();
        private const string SUITS = "CPKT";
        private const string UNO_COLOURS = "BGRY";

        public GameCode typeGame;
        public int cardCount;
        public int[] player_no;
        public int[] trick;
        public int[] playedOrder;

        public int[] scorePlayer = new int[4];
        public int[] scoreTrickPlayer = new int[4];
        public int[] bId = new int[4];               // 0 = not yet, -1 = pass
        public string[] tarneebPlayer = { "", "", "", "" };
        public int tarneebPlayerBider = 1;
        public string Tarneeb = "";                  // trump suit ("C" in 400, none in Leekha)

        public int currentPlayer;
        public int firstPlayer = 1;
        public int playerOrder = 1;
        public int rotation_sens = 1;
        public int handNo;
        public int trickNo;
        public int playableCardsNb;
        public int winnerJDPlayer;
        public bool isGameOver;

        public string[] playedCards = { "", "", "", "" };      // by seat
        public string[] playedCardsId = { "", "", "", "" };
        public string typeCardFirstPlayer = "";

        public List<(string, int)>[] LeekhaGift;
        public string LeekhaSens = "";

        public string[] UnoLastPlayedCards = { "", "", "", "" };  // [0] what the next card matches (PYT's s2): the last one, a colour chosen, what a draw leaves
        private int unoCardToPick;
        private string unoColour = "";
        private string unoValue = "";

        public void initCG(GameCode type)
        {
            typeGame = type;
            cardCount = (type == GameCode.gameUno) ? cardCodUno.Length : cardCod.Length;
            scorePlayer = new int[4];
            handNo = 0;
            trickNo = 0;
            tarneebPlayerBider = 1;
            isGameOver = false;
            LeekhaSens = "";
            Tarneeb = (type == GameCode.gameCoeur) ? "C" : "";
            initHand();
        }

        public void initHand()
        {
            player_no = new int[cardCount];
            trick = new int[cardCount];
            playedOrder = new int[cardCount];
            resetScores(true);
            tarneebPlayer = new string[] { "", "", "", "" };
            LeekhaGift = new List<(string, int)>[4];
            for (int p = 0; p < 4; p++)
            {
                LeekhaGift[p] = new List<(string, int)>();
            }
            resetPlayedCards(0);
            typeCardFirstPlayer = "";
            winnerJDPlayer = 0;
            playableCardsNb = 0;
            rotation_sens = 1;                       // every hand starts the same way round (UNO's R turns it)
            UnoLastPlayedCards = new string[] { "", "", "", "" };
            unoCardToPick = 0;
            unoColour = "";
            unoValue = "";
        }

        /// <summary>handOnly: the hand's trick scores and bids; else the game's scores too.</summary>
        public void resetScores(bool handOnly)
        {
            scoreTrickPlayer = new int[4];
            bId = new int[4];
            if (!handOnly)
            {
                scorePlayer = new int[4];
                isGameOver = false;
            }
        }

        public void resetPlayedCards(int from)
        {
            for (int i = from; i < 4; i++)
            {
                playedCards[i] = "";
                playedCardsId[i] = "";
            }
        }

        // ---------------------------------------------------------------- seats, random

        public int getNextPlayer(int p)
        {
            return ((p - 1 + rotation_sens + 4) % 4) + 1;
        }

        public int getNextNbPlayer(int p, int n)
        {
            for (int i = 0; i < n; i++)
            {
                p = getNextPlayer(p);
            }
            return p;
        }

        public int getPartner(int p)
        {
            return ((p + 1) % 4) + 1;
        }

        /// <summary>min &lt;= n &lt; max, as Random.Range for ints (min when max &lt;= min).</summary>
        public int getRandomInt(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (rnd)
            {
                return rnd.Next(min, max);
            }
        }

        /// <summary>min..max, leaning towards max the more bias is above 1.</summary>
        public int GetBiasedRandom(int min, int max, float bias)
        {
            double r;
            lock (rnd)
            {
                r = rnd.NextDouble();
            }
            int n = min + (int)Math.Floor((max - min + 1) * Math.Pow(r, 1.0 / Math.Max(bias, 0.01f)));
            return Math.Min(n, max);
        }

        public int Max4(int a, int b, int c, int d)
        {
            return Math.Max(Math.Max(a, b), Math.Max(c, d));
        }

        // ---------------------------------------------------------------- cards

        public int getCardIndex(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return -1;
            }
            return Array.IndexOf((typeGame == GameCode.gameUno) ? cardCodUno : cardCod, code);
        }

        public string getType(string code)
        {
            return string.IsNullOrEmpty(code) ? "" : code.Substring(code.Length - 1);
        }

        /// <summary>Strength 1 (two) .. 13 (ace); UNO cards weigh their points.</summary>
        public int getPoids(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return 0;
            }
            if (typeGame == GameCode.gameUno)
            {
                return getUnoCardPoint(code);
            }
            switch (code.Substring(0, code.Length - 1))
            {
                case "1": return 13;
                case "R": return 12;
                case "D": return 11;
                case "V": return 10;
                default:
                    int n;
                    return int.TryParse(code.Substring(0, code.Length - 1), out n) ? n - 1 : 0;
            }
        }

        public int getUnoCardPoint(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return 0;
            }
            if (code[0] == 'W')
            {
                return 50;
            }
            char v = code[code.Length - 1];
            return char.IsDigit(v) ? v - '0' : 20;
        }

        private List<string> getHand(int p)
        {
            string[] deck = (typeGame == GameCode.gameUno) ? cardCodUno : cardCod;
            List<string> h = new List<string>();
            for (int i = 0; i < cardCount; i++)
            {
                if (player_no[i] == p && trick[i] == 0)
                {
                    h.Add(deck[i]);
                }
            }
            return h;
        }

        public int getPlayerNbCards(int p)
        {
            return getHand(p).Count;
        }

        private bool isLeekha()
        {
            return typeGame == GameCode.gameLeekhaClassic || typeGame == GameCode.gameLeekhaJD
                || typeGame == GameCode.gameLeekhaSpot || typeGame == GameCode.gameLeekhaPip;
        }

        /// <summary>Points a card is worth in a Leekha trick of this variant.</summary>
        private int getCardPoints(string c)
        {
            bool heart = getType(c) == "C";
            switch (typeGame)
            {
                case GameCode.gameLeekhaClassic:
                    return heart ? 1 : (c == "DP") ? 13 : (c == "10K") ? 10 : 0;
                case GameCode.gameLeekhaJD:
                    return heart ? 1 : (c == "DP") ? 13 : (c == "VK") ? -10 : 0;
                case GameCode.gameLeekhaSpot:
                    return heart ? getPoids(c) + 1 : (c == "DP") ? 25 : (c == "VK") ? -30 : 0;
                case GameCode.gameLeekhaPip:
                    return heart ? getPoids(c) + 1 : 0;
                default:
                    return 0;
            }
        }

        /// <summary>Whether card is the card other names and scores in this variant ("VK" in JD and Spot).</summary>
        public bool isLeekhaCard(string card, string other)
        {
            return card == other && getCardPoints(card) != 0;
        }

        /// <summary>0 a plain card, 1 a trump cut, a Leekha card of 10 points or more or a wild, 2 the jack of diamonds or an UNO action card.</summary>
        public int isSpecialCardUsed(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return 0;
            }
            if (typeGame == GameCode.gameUno)
            {
                return (code[0] == 'W') ? 1 : char.IsDigit(code[code.Length - 1]) ? 0 : 2;
            }
            if (isLeekha())
            {
                int pt = getCardPoints(code);
                return (pt < 0) ? 2 : (pt >= 10) ? 1 : 0;
            }
            return (Tarneeb != "" && getType(code) == Tarneeb && typeCardFirstPlayer != "" && typeCardFirstPlayer != Tarneeb) ? 1 : 0;
        }

        // ---------------------------------------------------------------- playing

        /// <summary>0 when p may not play code now: not in his hand, not following the lead suit he holds, UNO no match.</summary>
        public int isPlayableCard(int p, string code)
        {
            int i = getCardIndex(code);
            if (i < 0 || player_no[i] != p || trick[i] != 0)
            {
                return 0;
            }
            if (typeGame == GameCode.gameUno)
            {
                return isUnoPlayable(code) ? 1 : 0;
            }
            if (typeCardFirstPlayer == "" || getType(code) == typeCardFirstPlayer)
            {
                return 1;
            }
            foreach (string c in getHand(p))
            {
                if (getType(c) == typeCardFirstPlayer)
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>A +4 or a +2 to match: its cards are still to draw (a draw leaves neither).</summary>
        public static bool isUnoPenaltyCard(string last)
        {
            return last == "WF" || (last.Length == 2 && last[0] != 'W' && last[1] == 'T');
        }

        /// <summary>The cards a card played gives the next player to draw: 4 for a +4, 2 for a +2.</summary>
        public static int getUnoCardsToPick(string code)
        {
            return (code == "WF") ? 4 : isUnoPenaltyCard(code) ? 2 : 0;
        }

        /// <summary>A +2 takes a +2 or a +4 on it, a +4 only a +4; else the player draws.</summary>
        public static bool isUnoPenaltyPlayable(string last, string code)
        {
            return code == "WF" || (code[1] == 'T' && code[0] != 'W' && last != "WF");
        }

        private bool isUnoPlayable(string code)
        {
            if (unoCardToPick > 0 && isUnoPenaltyCard(UnoLastPlayedCards[0]))
            {
                return isUnoPenaltyPlayable(UnoLastPlayedCards[0], code);
            }
            if (code[0] == 'W' || unoColour == "")
            {
                return true;
            }
            return code.Substring(0, 1) == unoColour || (unoValue != "" && code.Substring(1) == unoValue);
        }

        /// <summary>Winning seat: highest trump (Tarneeb) played, else highest card of the lead suit.</summary>
        public int comapre4Cards(string leadSuit, string c1, string c2, string c3, string c4)
        {
            string[] c = { c1, c2, c3, c4 };
            int best = 1;
            int bestValue = -1;
            for (int i = 0; i < 4; i++)
            {
                int v = cardTrickValue(c[i], leadSuit);
                if (v > bestValue)
                {
                    bestValue = v;
                    best = i + 1;
                }
            }
            return best;
        }

        private int cardTrickValue(string card, string leadSuit)
        {
            if (string.IsNullOrEmpty(card))
            {
                return -1;
            }
            string t = getType(card);
            if (Tarneeb != "" && t == Tarneeb)
            {
                return 100 + getPoids(card);
            }
            return (t == leadSuit) ? getPoids(card) : 0;
        }

        /// <summary>True when no card above c in its suit is still out of p's hand and unplayed.</summary>
        private bool isMaster(string c, int p)
        {
            string t = getType(c);
            int w = getPoids(c);
            for (int i = 0; i < cardCount; i++)
            {
                if (getType(cardCod[i]) == t && getPoids(cardCod[i]) > w && trick[i] == 0 && player_no[i] != p)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Best card for currentPlayer ("" when none is playable: UNO draws). Sets playableCardsNb.
        /// In the Leekha gift phase (before the first trick) fills LeekhaGift[currentPlayer - 1]
        /// with every card and how much the player wants to pass it.
        /// </summary>
        public string scoreCards()
        {
            int p = currentPlayer;
            List<string> hand = getHand(p);
            if (isLeekha() && trickNo == 0)
            {
                scoreLeekhaGift(p, hand);
                playableCardsNb = 0;
                return "";
            }
            List<string> playable = hand.FindAll(c => isPlayableCard(p, c) != 0);
            playableCardsNb = playable.Count;
            if (playable.Count == 0)
            {
                return "";
            }
            if (typeGame == GameCode.gameUno)
            {
                return chooseUnoCard(p, hand, playable);
            }
            int winner = 0;
            for (int s = 1; s <= 4; s++)
            {
                if (playedCards[s - 1] != "" && (winner == 0
                    || cardTrickValue(playedCards[s - 1], typeCardFirstPlayer) > cardTrickValue(playedCards[winner - 1], typeCardFirstPlayer)))
                {
                    winner = s;
                }
            }
            return isLeekha() ? chooseLeekhaCard(p, hand, playable, winner) : chooseTrumpGameCard(p, hand, playable, winner);
        }

        private string lowest(List<string> l)
        {
            string b = l[0];
            foreach (string c in l)
            {
                if (getPoids(c) < getPoids(b)) b = c;
            }
            return b;
        }

        private string highest(List<string> l)
        {
            string b = l[0];
            foreach (string c in l)
            {
                if (getPoids(c) > getPoids(b)) b = c;
            }
            return b;
        }

        private int countSuit(List<string> hand, string t)
        {
            return hand.FindAll(c => getType(c) == t).Count;
        }

        // 400 and Tarneeb: partners, trumps
        private string chooseTrumpGameCard(int p, List<string> hand, List<string> playable, int winner)
        {
            List<string> trumps = playable.FindAll(c => getType(c) == Tarneeb);
            List<string> plain = playable.FindAll(c => getType(c) != Tarneeb);
            if (winner == 0)
            {
                List<string> masters = plain.FindAll(c => isMaster(c, p));
                if (masters.Count > 0) return highest(masters);
                int trumpsOut = 0;
                for (int i = 0; i < cardCount; i++)
                {
                    if (getType(cardCod[i]) == Tarneeb && trick[i] == 0 && player_no[i] != p) trumpsOut++;
                }
                if (trumps.Count > 0 && trumpsOut > 0 && isMaster(highest(trumps), p)) return highest(trumps);
                if (plain.Count == 0) return lowest(trumps);
                string longSuit = getType(plain[0]);
                foreach (string c in plain)
                {
                    if (countSuit(plain, getType(c)) > countSuit(plain, longSuit)) longSuit = getType(c);
                }
                return lowest(plain.FindAll(c => getType(c) == longSuit));
            }
            string win = playedCards[winner - 1];
            int winValue = cardTrickValue(win, typeCardFirstPlayer);
            List<string> beat = playable.FindAll(c => cardTrickValue(c, typeCardFirstPlayer) > winValue);
            bool partnerWins = winner == getPartner(p) && (playerOrder == 4 || winValue > 100 || isMaster(win, p));
            if (partnerWins || beat.Count == 0)
            {
                // nothing to win: the lowest card, a plain one before a trump
                return (plain.Count > 0) ? lowest(plain) : lowest(trumps);
            }
            List<string> beatMasters = beat.FindAll(c => getType(c) == Tarneeb || isMaster(c, p));
            if (playerOrder == 4 || getType(beat[0]) == Tarneeb) return lowest(beat);
            if (beatMasters.Count > 0) return lowest(beatMasters);
            return lowest(playable);
        }

        // Leekha: no trumps, every one for himself, avoid the point cards
        private string chooseLeekhaCard(int p, List<string> hand, List<string> playable, int winner)
        {
            if (winner == 0)
            {
                // lead a low card; no hearts while other suits remain, no spades when holding an ace, king or queen of spades
                string best = playable[0];
                int bestScore = int.MaxValue;
                foreach (string c in playable)
                {
                    int s = getPoids(c) * 2 + Math.Max(0, getCardPoints(c)) * 3;
                    if (getType(c) == "C") s += 20;
                    if (getType(c) == "P" && (hand.Contains("DP") || hand.Contains("1P") || hand.Contains("RP"))) s += 15;
                    if (getCardPoints(c) < 0) s += 40;
                    if (s < bestScore)
                    {
                        bestScore = s;
                        best = c;
                    }
                }
                return best;
            }
            string win = playedCards[winner - 1];
            int trickPts = getTrickPoints();
            if (getType(playable[0]) == typeCardFirstPlayer)
            {
                List<string> under = playable.FindAll(c => getPoids(c) < getPoids(win) && getCardPoints(c) >= 0);
                List<string> safe = playable.FindAll(c => getCardPoints(c) <= 0);
                string vk = playable.Find(c => getCardPoints(c) < 0);
                if (vk != null && getPoids(vk) > getPoids(win) && playerOrder == 4 && trickPts + getCardPoints(vk) <= 0)
                {
                    return vk;
                }
                if (under.Count > 0)
                {
                    return highest(under);
                }
                if (safe.Count == 0)
                {
                    return lowest(playable);
                }
                // last: the trick is ours anyway, take it with the highest card that brings no points
                return (playerOrder == 4) ? highest(safe) : lowest(safe);
            }
            // void in the lead suit: get rid of the worst card
            string worst = playable[0];
            int worstScore = int.MinValue;
            foreach (string c in playable)
            {
                int s = getCardPoints(c) * 10 + getPoids(c) - countSuit(hand, getType(c));
                if (getCardPoints(c) < 0) s = -1000;
                if (s > worstScore)
                {
                    worstScore = s;
                    worst = c;
                }
            }
            return worst;
        }

        private void scoreLeekhaGift(int p, List<string> hand)
        {
            List<(string, int)> g = LeekhaGift[p - 1];
            g.Clear();
            int spades = countSuit(hand, "P");
            foreach (string c in hand)
            {
                int pts = getCardPoints(c);
                int s = getPoids(c) * 3 + Math.Max(0, 6 - countSuit(hand, getType(c))) * 2;
                if (pts > 0) s += Math.Min(pts, 15) * 2;
                if (c == "DP") s += (spades >= 5) ? -20 : 40;
                if ((c == "1P" || c == "RP") && !hand.Contains("DP")) s += (spades >= 5) ? 0 : 25;
                if (pts < 0) s = -100;
                g.Add((c, s));
            }
            g.Sort((x, y) => y.Item2.CompareTo(x.Item2));
        }

        // UNO: dump high cards and actions, keep the wilds for when nothing else fits
        private string chooseUnoCard(int p, List<string> hand, List<string> playable)
        {
            int nextNb = getPlayerNbCards(getNextPlayer(p));
            string best = playable[0];
            int bestScore = int.MinValue;
            foreach (string c in playable)
            {
                int s;
                char v = c[1];
                if (c == "WF") s = 5 + ((nextNb <= 2) ? 60 : 0);
                else if (c == "WC") s = 3;
                else if (v == 'S' || v == 'T') s = 20 + ((nextNb <= 3) ? 40 : 0);
                else if (v == 'R') s = 15;
                else s = 10 + (v - '0');
                if (c[0] != 'W') s += 2 * countUnoColour(hand, c[0]);
                if (s > bestScore)
                {
                    bestScore = s;
                    best = c;
                }
            }
            return best;
        }

        private int countUnoColour(List<string> hand, char colour)
        {
            return hand.FindAll(c => c[0] == colour).Count;
        }

        // ---------------------------------------------------------------- UNO table

        /// <summary>Puts code on top of the UNO pile; a wild takes the colour its player holds most of; "" (a draw) spends the top card's penalty.</summary>
        public void ChangeLastPlayedCard(string code)
        {
            code = code ?? "";
            for (int i = UnoLastPlayedCards.Length - 1; i > 0; i--)
            {
                UnoLastPlayedCards[i] = UnoLastPlayedCards[i - 1];
            }
            UnoLastPlayedCards[0] = code;
            if (code == "")
            {
                unoValue = (unoValue == "T") ? "" : unoValue;   // a +2 drawn: its colour is matched, not its penalty
                UnoLastPlayedCards[0] = unoColour + unoValue;
                return;
            }
            if (code[0] == 'W')
            {
                List<string> hand = getHand(currentPlayer);
                char best = UNO_COLOURS[getRandomInt(0, 4)];
                foreach (char col in UNO_COLOURS)
                {
                    if (countUnoColour(hand, col) > countUnoColour(hand, best)) best = col;
                }
                unoColour = best.ToString();
                unoValue = "";
                if (code == "WC")
                {
                    UnoLastPlayedCards[0] = unoColour;        // the colour chosen is matched (a +4 shows "WF" until it is drawn)
                }
            }
            else
            {
                unoColour = code.Substring(0, 1);
                unoValue = code.Substring(1);
            }
        }

        public void AddUnoCardToPick(int n)
        {
            unoCardToPick += n;
        }

        public int GetUnoCardToPick()
        {
            return unoCardToPick;
        }

        public void SetUnoCardToPick(int n)
        {
            unoCardToPick = n;
        }

        /// <summary>Each player takes the points of the cards left in his hand: the one who played out takes none (the lowest score is best, as SrvRoom ranks UNO).</summary>
        public void calculUnoScore()
        {
            for (int p = 1; p <= 4; p++)
            {
                foreach (string c in getHand(p))
                {
                    scoreTrickPlayer[p - 1] += getUnoCardPoint(c);
                }
            }
        }

        // ---------------------------------------------------------------- points

        /// <summary>Points of the four cards on the table: 1 trick in 400 and Tarneeb, the card points in Leekha.</summary>
        public int getTrickPoints()
        {
            if (typeGame == GameCode.gameCoeur || typeGame == GameCode.gameTarneeb)
            {
                return 1;
            }
            int t = 0;
            foreach (string c in playedCards)
            {
                if (!string.IsNullOrEmpty(c)) t += getCardPoints(c);
            }
            return t;
        }

        public void addPlayerTrickScore(int p, int n)
        {
            scoreTrickPlayer[p - 1] += n;
        }

        public int getPlayerTrickScore(int p)
        {
            return scoreTrickPlayer[p - 1];
        }

        public int getPlayerScore(int p)
        {
            return scorePlayer[p - 1];
        }

        /// <summary>
        /// Moves the hand into the game score. 400: +bid when made, -bid else. Tarneeb (once, any
        /// seat): the bidding team its tricks when made, else minus its bid; the other team its
        /// tricks; both partners carry the team score. Leekha, UNO: the points taken.
        /// </summary>
        public void addPlayerScore(int p)
        {
            switch (typeGame)
            {
                case GameCode.gameCoeur:
                    int bid = bId[p - 1];
                    scorePlayer[p - 1] += (scoreTrickPlayer[p - 1] >= bid) ? bid : -bid;
                    break;
                case GameCode.gameTarneeb:
                    int b = tarneebPlayerBider;
                    int o = getNextPlayer(b);
                    int made = scoreTrickPlayer[b - 1] + scoreTrickPlayer[getPartner(b) - 1];
                    int teamBid = Math.Max(bId[b - 1], 7);
                    int bs = (made >= teamBid) ? made : -teamBid;
                    int os = scoreTrickPlayer[o - 1] + scoreTrickPlayer[getPartner(o) - 1];
                    scorePlayer[b - 1] += bs;
                    scorePlayer[getPartner(b) - 1] += bs;
                    scorePlayer[o - 1] += os;
                    scorePlayer[getPartner(o) - 1] += os;
                    break;
                default:
                    scorePlayer[p - 1] += scoreTrickPlayer[p - 1];
                    break;
            }
        }

        // ---------------------------------------------------------------- bids

        public void setPlayerBid(int p, int bid)
        {
            bId[p - 1] = bid;
        }

        public int getPlayerBid(int p)
        {
            return bId[p - 1];
        }

        /// <summary>400: 2, 3 from 30 points, 4 from 40. Tarneeb: 7 or one above the best bid.</summary>
        public int getPlayerMinBid(int p)
        {
            switch (typeGame)
            {
                case GameCode.gameCoeur:
                    return (scorePlayer[p - 1] >= 40) ? 4 : (scorePlayer[p - 1] >= 30) ? 3 : 2;
                case GameCode.gameTarneeb:
                    return Math.Max(7, Max4(bId[0], bId[1], bId[2], bId[3]) + 1);
                default:
                    return 0;
            }
        }

        /// <summary>400: the four bids must add up to 11 at least, else the cards are dealt again.</summary>
        public bool isTotalBidsOK()
        {
            if (typeGame != GameCode.gameCoeur)
            {
                return true;
            }
            int t = 0;
            foreach (int b in bId)
            {
                t += Math.Max(b, 0);
            }
            return t >= 11;
        }

        /// <summary>Tricks a hand should take with trump as trumps.</summary>
        private double estimateTricks(List<string> hand, string trump)
        {
            double e = 0;
            int nTrump = countSuit(hand, trump);
            foreach (char st in SUITS)
            {
                string t = st.ToString();
                int n = countSuit(hand, t);
                foreach (string c in hand)
                {
                    if (getType(c) != t) continue;
                    int w = getPoids(c);
                    if (w == 13) e += 1;
                    else if (w == 12) e += (n >= 2) ? ((t == trump) ? 0.9 : 0.7) : 0.2;
                    else if (w == 11) e += (n >= 3) ? ((t == trump) ? 0.7 : 0.3) : 0;
                    else if (w == 10 && t == trump && n >= 4) e += 0.4;
                }
                if (t == trump)
                {
                    e += Math.Max(0, n - 3) * 0.8;
                }
                else if (nTrump >= 2)
                {
                    e += (n == 0) ? 0.8 : (n == 1) ? 0.4 : 0;
                }
            }
            return e;
        }

        /// <summary>Bot's 400 bid: its tricks with hearts trumps; the last bidder tops up the total to 11 when near enough.</summary>
        public int calculateBid_400(int p)
        {
            double e = estimateTricks(getHand(p), "C");
            int bid = (int)Math.Round(e);
            int others = 0;
            for (int i = 1; i <= 4; i++)
            {
                if (i != p) others += Math.Max(bId[i - 1], 0);
            }
            if (playerOrder == 4 && others + bid < 11 && 11 - others <= e + 2)
            {
                bid = 11 - others;
            }
            return Math.Min(Math.Max(bid, getPlayerMinBid(p)), 13);
        }

        /// <summary>Bot's Tarneeb bid (-1 = pass) with its best suit named in tarneebPlayer[p - 1]; the partner is counted for 1.5 tricks.</summary>
        public int calculateBid_Tarneeb(int p)
        {
            List<string> hand = getHand(p);
            string best = "C";
            double e = -1;
            foreach (char st in SUITS)
            {
                double x = estimateTricks(hand, st.ToString()) + countSuit(hand, st.ToString()) * 0.1;
                if (x > e)
                {
                    e = x;
                    best = st.ToString();
                }
            }
            tarneebPlayer[p - 1] = best;
            int bid = Math.Min((int)Math.Floor(e + 1.5), 13);
            int max = Max4(bId[0], bId[1], bId[2], bId[3]);
            if (max > 0 && bId[getPartner(p) - 1] == max)
            {
                bid--;   // the partner holds the contract: overbid him only when clearly stronger
            }
            return (bid >= getPlayerMinBid(p)) ? bid : -1;
        }

        // ---------------------------------------------------------------- end, score texts

        private bool isLowScoreBest()
        {
            return isLeekha() || typeGame == GameCode.gameUno;
        }

        public bool isBestScore(int p)
        {
            int best = scorePlayer[0];
            bool allEqual = true;
            for (int i = 0; i < 4; i++)
            {
                if (scorePlayer[i] != scorePlayer[0]) allEqual = false;
                best = isLowScoreBest() ? Math.Min(best, scorePlayer[i]) : Math.Max(best, scorePlayer[i]);
            }
            return !allEqual && scorePlayer[p - 1] == best;
        }

        public string isBestScoreStr(int p)
        {
            return isBestScore(p) ? "O" : "N";
        }

        /// <summary>"O" when p's side can no longer make its bid this hand (400, Tarneeb's bidding team).</summary>
        public string isBidWarnning(int p)
        {
            int left = 13 - (scoreTrickPlayer[0] + scoreTrickPlayer[1] + scoreTrickPlayer[2] + scoreTrickPlayer[3]);
            if (typeGame == GameCode.gameCoeur)
            {
                return (bId[p - 1] > 0 && scoreTrickPlayer[p - 1] + left < bId[p - 1]) ? "O" : "N";
            }
            if (typeGame == GameCode.gameTarneeb && (p == tarneebPlayerBider || getPartner(p) == tarneebPlayerBider))
            {
                int b = bId[tarneebPlayerBider - 1];
                int made = scoreTrickPlayer[p - 1] + scoreTrickPlayer[getPartner(p) - 1];
                return (b > 0 && made + left < b) ? "O" : "N";
            }
            return "N";
        }

        /// <summary>
        /// Winning seat, 0 while the game goes on; sets isGameOver. 400: the best player at
        /// gameScoresEnd or more whose partner is above 0. Tarneeb: the best team at the end score.
        /// Leekha and UNO: once someone reaches it, the lowest score wins.
        /// </summary>
        public int verifyGameOver()
        {
            int end = gameScoresEnd[(int)typeGame];
            int w = 0;
            for (int p = 1; p <= 4; p++)
            {
                int s = scorePlayer[p - 1];
                switch (typeGame)
                {
                    case GameCode.gameCoeur:
                        if (s >= end && scorePlayer[getPartner(p) - 1] > 0 && (w == 0 || s > scorePlayer[w - 1])) w = p;
                        break;
                    case GameCode.gameTarneeb:
                        if (p <= 2 && s >= end && s > scorePlayer[p % 2]) w = p;
                        break;
                    default:
                        if (s >= end) w = -1;
                        break;
                }
            }
            if (w == -1)
            {
                w = 1;
                for (int p = 2; p <= 4; p++)
                {
                    bool better = isLowScoreBest() ? scorePlayer[p - 1] < scorePlayer[w - 1] : scorePlayer[p - 1] > scorePlayer[w - 1];
                    if (better) w = p;
                }
            }
            isGameOver = w > 0;
            return w;
        }
    }
}
