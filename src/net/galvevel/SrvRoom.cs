/*
 * Runs one four-seat card-game room as a timed state machine. DoEvents adds elapsed time and, once
 * it reaches userInterval, takes one step on status: deal, bid or pass gifts, play each card, end
 * the trick, end the hand, then start a new hand or game. Incoming strings go through
 * receiveStrMessage to DoMsgGame. That method checks them against status and CurrentPlayerId,
 * stores the player's bid, card or gifts, and cuts userInterval so the next tick applies them;
 * when no input arrives, the bestBid or bestCard computed on CG is used. Each outgoing
 * MessageStruct gets a rising MsgNo and is kept in listMessage, which srvGetRoomMessage replays
 * from a given number. Seats are numbered 1 to 4 and map to Players[seat - 1]; a negative Id marks
 * a seat played automatically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WatsonTcp;

namespace net.galvevel
{
    public class SrvRoom
    {
        /// <summary>
        /// Phase values on which DoEvents chooses its step; each step sets the next phase and the
        /// delay before it runs.
        /// </summary>
        public enum Status
        {
            Nothing,
            BidBegin,
            PlayerHaveToBid,
            WaitingPlayerToBid,
            BidEnd,
            TrickBegin,
            PlayerHaveToPlay,
            PlayerHasChosedCard,
            WaitingPlayerToPlay,
            TrickEnd,
            HandBegin,
            HandEnd,
            WaintingForNewHand,
            CardDistribution,
            GameOver
        }
        /// <summary>
        /// Created in the constructor as a CardGameRules52; its bids (bId), scores, played cards,
        /// currentPlayer, firstPlayer, playerOrder and trick and hand counters are read and written
        /// by almost every method here.
        /// </summary>
        private CardGameRules52 CG;
        /// <summary>
        /// Index 0..3 holds seat 1..4. An Id below zero means no connected user; DisconnectPlayer
        /// sets it to -seat, and bid or play then goes ahead with no prompt after
        /// DataManager.AutoDelay.
        /// </summary>
        public PlayerData[] Players = { new PlayerData(), new PlayerData(), new PlayerData(), new PlayerData() };
        public int room_id;
        public GameCode typeGame;
        public bool isReady;

        /// <summary>
        /// Counts turns applied for a positive-id player; once it exceeds 2, or isPlayerActive is
        /// false, the prompt uses the short DelayNotActive timer and the seat is marked inactive. A
        /// submitted bid or card resets it to 0.
        /// </summary>
        public int[] NbTimeNotActive = new int[4];
        public bool[] isPlayerActive = { true, true, true, true };
        /// <summary>
        /// Seconds given to an inactive player for a card; bidding gives DelayNotActive + 2, so 5
        /// seconds with this value.
        /// </summary>
        private float DelayNotActive = 3;

        /// <summary>
        /// Seconds gathered since the last step ran; reset to 0 after each step and by the GARM and
        /// PAPC messages, which postpones the next step.
        /// </summary>
        private float EventTime;
        /// <summary>
        /// Extra seconds set by an Uno reverse, skip or wild card; the next TrickBegin adds them to
        /// userInterval once and sets them back to 0.
        /// </summary>
        private float AdditionalTime;
        /// <summary>
        /// bestCard and bestBid hold the computed choice used when the player sends nothing in
        /// time; choosedCard "" and choosedBid -1 mean the player has not chosen.
        /// </summary>
        private string bestCard;
        private int bestBid;
        private string choosedCard;
        private int choosedBid;

        /// <summary>
        /// Uno draw pile, taken from index 0 by PlayerPickCardsFromDeck, and the cards played onto
        /// the table; DoEvents moves table cards back to the pile when the pile runs out.
        /// </summary>
        private List<string> list_cards_in_deck = new List<string>();
        private List<string> list_cards_in_table = new List<string>();

        /// <summary>
        /// Seconds that EventTime must reach before DoEvents takes its next step; -99 is only the
        /// start value, and GetUserInterval checks for it.
        /// </summary>
        private float userInterval = -99;

        /// <summary>
        /// User id of the seat whose turn it is; bids, cards and PAPC from any other id are
        /// rejected.
        /// </summary>
        private int CurrentPlayerId = -99;

        /// <summary>
        /// Source of MsgNo for sendMessage; HandEnd resets it together with listMessage, so
        /// numbering starts again at 1 in each hand.
        /// </summary>
        private int messageNo;
        private Status status;
        private int nb_events;
        /// <summary>
        /// Advanced with CG.getNextPlayer at each HandBegin, so the seat that starts a hand moves
        /// on by one seat each hand.
        /// </summary>
        private int HandFirstPlayer = QE.LAST_PLAYER_NUMBER;
        /// <summary>
        /// Seat from which the next starting seat is taken when a finished game restarts or a deal
        /// is rejected at BidEnd.
        /// </summary>
        private int newGamePlayer = QE.LAST_PLAYER_NUMBER;

        public int RoomPlayersAvgLevel;
        public bool isRoomInPause;
        public bool isGameStarted;
        /// <summary>
        /// Log of every message sent in the current hand, in MsgNo order; clients that poll with
        /// GARM receive it from a given number, and DisconnectPlayer rewrites user ids inside it.
        /// </summary>
        public List<MessageStruct> listMessage = new List<MessageStruct>();

        public int MasterId;
        public float DelayToKillRoomIfNoPlayer;

        /// <summary>
        /// Time of the last step DoEvents took; GetDeltaTime measures from it when DoEvents gets no
        /// explicit delta.
        /// </summary>
        private DateTime lastEventTime = DateTime.Now;      
        public bool IsLeekhaJacpotDone;

        /// <summary>
        /// Sets up rules for the given game type. isReady stays false, so DoEvents does nothing
        /// until init or StartGame runs.
        /// </summary>
        public SrvRoom(GameCode type)
        {
            Log.w("+++ SrvRoom", QE.TRACE_LEVEL_1);
            typeGame = type;
            CG = new CardGameRules52();
            CG.initCG(typeGame);
            CG.playerOrder = QE.PLAYER_FIRST;
            CG.currentPlayer = QE.LAST_PLAYER_NUMBER;
            CG.rotation_sens = 1;
            EventTime = 0;
            bestCard = "";
            choosedCard = "";
            status = Status.PlayerHaveToBid;
        }
        /// <summary>
        /// Seconds of wall-clock time since the last step, as a float.
        /// </summary>
        public float GetDeltaTime()
        {
            return (float)(DateTime.Now - lastEventTime).TotalSeconds;
        }
        /// <summary>
        /// srvNewGame clears isReady while it works and sets it back at its end; setting it here
        /// again keeps the room running after init.
        /// </summary>
        public void init()
        {
            Log.w("+++ SrvRoom init ....", QE.TRACE_LEVEL_1);
            srvNewGame();
            isReady = true;
        }
        /// <summary>
        /// Seats are filled in argument order, p1 to seat 1. Setting userInterval to 1 also
        /// replaces the -99 start value, which lets GetUserInterval use its auto-seat branch.
        /// </summary>
        public void SetPlayerId(int p1, int p2, int p3, int p4, string n1, string n2, string n3, string n4)
        {
            Log.w("+++ SetPlayerprofile.Id " + p1.ToString() + " " + p2.ToString() + " " + p3.ToString() + " " + p4.ToString(), QE.TRACE_LEVEL_1);
            Players[0].Id = p1;
            Players[1].Id = p2;
            Players[2].Id = p3;
            Players[3].Id = p4;
            Players[0].NickName = n1;
            Players[1].NickName = n2;
            Players[2].NickName = n3;
            Players[3].NickName = n4;
            userInterval = 1;
        }
        /// <summary>
        /// Auto seats, once SetPlayerId has run, get DataManager.AutoDelay plus 1 second when they
        /// are first in order: AutoDelay 2 gives 3 for the first player and 2 for the others. Other
        /// seats get BidDelay while trickNo is 0, which is still bidding, and PlayDelay after.
        /// CG.currentPlayer must be 1 to 4 here.
        /// </summary>
        public float GetUserInterval()
        {
            if (Players[CG.currentPlayer - 1].Id < 0 && userInterval != -99)
            {
                return DataManager.AutoDelay + ((CG.playerOrder == 1) ? 1 : 0);
            }
            else
            {
                if (CG.trickNo == 0)
                {
                    return DataManager.BidDelay;
                }
                else
                {
                    return DataManager.PlayDelay;
                }
            }
            
        }
        /// <summary>
        /// Starts a trick: chooses the leader, increments trickNo, clears the lead type and played
        /// cards, and sets the wait before the leader is prompted.
        /// </summary>
        public void TrickBegin()
        { 
            
            // In Tarneeb the first trick of a hand, while trickNo is still 0 before the increment
            // below, is led by the winning bidder that BidEnd recorded, not by the seat that bid
            // first.
            if (typeGame == GameCode.gameTarneeb && CG.playerOrder == 1 && CG.trickNo == 0)
            {
                CG.firstPlayer = CG.tarneebPlayerBider;
            }
            CG.currentPlayer = CG.firstPlayer;
            
            CG.trickNo++;
            Log.w("########################################################", QE.TRACE_LEVEL_1);
            Log.w("######## TrickBegin     Hand=" + CG.handNo.ToString() + " Trick=" + CG.trickNo.ToString() + " FP=" + CG.firstPlayer.ToString(), QE.TRACE_LEVEL_1);
            CG.playerOrder = QE.PLAYER_FIRST;
            CG.currentPlayer = CG.firstPlayer;
            CG.typeCardFirstPlayer = "";
            CG.resetPlayedCards(0);
            // Uno waits 1 second and the other games 2, plus any AdditionalTime from a special
            // card; for example, an Uno reverse gives 1 + 2 = 3 seconds before the next prompt.
            userInterval = (typeGame == GameCode.gameUno) ? (1f): (2f);
            userInterval += AdditionalTime;
            AdditionalTime = 0;
            status = Status.PlayerHaveToPlay;
        }
        /// <summary>
        /// Ends a trick. In Uno a "trick" is a single card: the hand ends when the player who just
        /// played has no cards, otherwise the next seat starts a new trick. In the other games the
        /// four played cards decide a winner, points are added, a "TE" message is sent, and trick
        /// 13 ends the hand.
        /// </summary>
        public void TrickEnd()
        {
            MessageStruct m = new MessageStruct();
            CurrentPlayerId = Players[CG.currentPlayer - 1].Id;
            int winner;
            // Branches on the shared DataManager.typeGame, not on this room's typeGame field.
            switch (DataManager.typeGame)
            {
                case GameCode.gameUno:
                    // getNextPlayer here moves in the direction set by CG.rotation_sens, so after
                    // a skip card, which already moved currentPlayer on one seat, the turn passes
                    // one seat further.
                    if (CG.getPlayerNbCards(CG.currentPlayer) == 0)
                    {
                        CG.calculUnoScore();
                        userInterval = 2;
                        status = Status.HandEnd;
                        return;
                    }
                    else
                    {
                        CG.firstPlayer = CG.getNextPlayer(CG.currentPlayer);
                        TrickBegin();
                        return;
                    }
                default:
                    // comapre4Cards returns the winning seat number 1..4 from the lead type and
                    // the cards stored by seat in playedCards.
                    winner = CG.comapre4Cards(CG.typeCardFirstPlayer, CG.playedCards[0], CG.playedCards[1], CG.playedCards[2], CG.playedCards[3]);
                    Log.w("+++ TRickEnd PlayedCards:" + CG.playedCards[0] + "," + CG.playedCards[1] + "," + CG.playedCards[2] + "," + CG.playedCards[3]
                        + "    typeCardFirstPlayer=" + CG.typeCardFirstPlayer
                        + "      Winner is no " + winner.ToString()
                        , QE.TRACE_LEVEL_1);
                    break;
            }

            m.PlayerSender = QE.SERVER_ID;
            m.PlayerTarget = winner; // No du joueur !!  Pas l'id
            m.handNo = CG.handNo;
            m.trickNo = CG.trickNo;
            m.playerOrder = CG.playerOrder;
            float t = 0;
            switch (DataManager.typeGame)
            {
                default:
                    // Trick points come back as a float and are cast to int both for the score and
                    // for m.i1.
                    t = CG.getTrickPoints();
                    Log.w(t.ToString() + " points will be addeb to player " + winner.ToString(), QE.TRACE_LEVEL_2);
                    CG.addPlayerTrickScore(winner, (int)t);
                    break;
            }
            m.i1 = (int)t;
            m.i2 = Players[winner - 1].Id;
            m.i3 = CG.tarneebPlayerBider;
           
            // For Tarneeb, m.i4 becomes 1 only on the trick where the bidding team's combined
            // trick score first equals the bid exactly. For example, with a bid of 8 and the team
            // on 7, winning this trick makes 8 and sets the flag; a ninth trick does not.
            int p2 = winner;
            bool pluster = false;

            if (typeGame == GameCode.gameTarneeb && (p2 == CG.tarneebPlayerBider || CG.getPartner(p2) == CG.tarneebPlayerBider))
            {
                if ((CG.getPlayerTrickScore(p2) + CG.getPlayerTrickScore(CG.getPartner(p2))) == CG.getPlayerBid(m.i3))
                {
                    pluster = true;
                }
            }

            m.i4 = pluster ? 1 : 0;

            // Each seat is tested with Leekha_Jackpot; while IsLeekhaJacpotDone stays true the
            // alert does not fire again, so it raises m.i4 once.
            if (Leekha_Jackpot(1) != 0 || Leekha_Jackpot(2) != 0 || Leekha_Jackpot(3) != 0 || Leekha_Jackpot(4) != 0)
            {
                if (!IsLeekhaJacpotDone)
                {
                    IsLeekhaJacpotDone = true;
                    Log.w("Leekha_Jackpot Alert !!!", QE.TRACE_LEVEL_1);
                    m.i4 = 1;
                }
            }
            // The winner leads the next trick; TrickBegin reads firstPlayer for that.
            CG.firstPlayer = winner;
            CG.playerOrder = QE.PLAYER_FIRST;
            m.s1 = CG.playedCardsId[0];
            m.s2 = CG.playedCardsId[1];
            m.s3 = CG.playedCardsId[2];
            m.s4 = CG.playedCardsId[3];
            // The trick message carries the full score string built after this trick's points were
            // added.
            m.x = getScoresText();
            sendMessage(QE.PTYPE_P, "TE", m);


            // When CG.isLeekhaCard accepts "VK" and that card was in this trick, the trick
            // winner's seat is stored in CG.winnerJDPlayer, which Leekha_Jackpot reads at scoring.
            if(CG.isLeekhaCard("VK", "VK"))
            {           
                for (int i=0;i<4;i++) { 
                    if(CG.playedCards[i] == "VK")
                    {
                        Log.w("*** Winner of JD is " + m.i2.ToString(), QE.TRACE_LEVEL_2);
                        CG.winnerJDPlayer = getPlayerNumber(m.i2);
                    }
                }
            }
            

            switch (DataManager.typeGame)
            {
                default:
                    // After the 13th trick the hand ends following a 2-second pause; otherwise the
                    // next trick starts at once, and TrickBegin sets its own delay.
                    if (CG.trickNo == 13)
                    {
                        userInterval = 2;
                        status = Status.HandEnd;
                        return;
                    }
                    else
                    {
                        TrickBegin();
                        return;
                    }
            }
        }
        /// <summary>
        /// A deltaTime of -1 means "measure it": the seconds since lastEventTime are used. Each
        /// call takes at most one step, except that BidBegin runs straight on into PlayerHaveToBid
        /// because that test is a separate if.
        /// </summary>
        public void DoEvents(float deltaTime = -1)
        {
            if (deltaTime == -1)
            {
                deltaTime = GetDeltaTime();
            }
            // A paused or not-ready room does not even add up time, so the wait picks up where it
            // left off after a pause.
            if (!isReady || isRoomInPause)
            {
                return;
            }
            EventTime += deltaTime;
            float interv;
            // Uno adds 0.2 seconds to every wait.
            if (typeGame == GameCode.gameUno)
            {
                interv = 0.2f;
            }
            else
            {
                interv = 0;
            }

            if (EventTime < (userInterval + interv))
            {
                return;
            }

            if (typeGame == GameCode.gameUno)
            {
                // When the Uno pile is empty, up to 7 of the oldest table cards move back to it,
                // each sent as a "CFTTD" message. With 3 table cards, all 3 move. Subtracting 2
                // from EventTime makes this tick wait 2 more seconds before the normal step can
                // run.
                if (list_cards_in_deck.Count == 0 && list_cards_in_table.Count > 0)
                {
                    // take the end tou use for deck ... 
                    int nb = 0;                    
                    while(nb < 7 && nb < list_cards_in_table.Count)
                    {
                        string c = list_cards_in_table[0];
                        list_cards_in_table.RemoveAt(0);
                        list_cards_in_deck.Add(c);
                        MessageStruct a = new MessageStruct();
                        a.PlayerSender = QE.RUN_SERVER_ID;
                        a.PlayerTarget = QE.RUN_SERVER_ID;
                        a.s1 = c;
                        nb++;
                        sendMessage(QE.PTYPE_R, "CFTTD", a);
                    }
                    EventTime-=2;
                    return;
                }
            }
            // A step is being taken: the timer restarts from zero and lastEventTime becomes now.
            nb_events++;
            EventTime = 0;
            lastEventTime = DateTime.Now;
            MessageStruct m = new MessageStruct();

            // Start of bidding: the hand's first seat bids first, and the trump choice is cleared.
            if (status == Status.BidBegin)
            {
                CG.currentPlayer = CG.firstPlayer;
                CurrentPlayerId = Players[CG.currentPlayer - 1].Id;
                CG.Tarneeb = "";
                switch (DataManager.typeGame)
                {
                    default:
                        Log.w("+++ Status.BidBegin     CG.currentPlayer=" + CG.currentPlayer.ToString(), QE.TRACE_LEVEL_1);
                        // Coeur and Tarneeb begin bidding with every bid at 0 and no player
                        // choice. Every other game except Uno takes the gift-passing path below.
                        if (typeGame == GameCode.gameCoeur || typeGame == GameCode.gameTarneeb)
                        {
                            choosedBid = -1;
                            CG.bId[0] = 0;
                            CG.bId[1] = 0;
                            CG.bId[2] = 0;
                            CG.bId[3] = 0;
                        }
                        else
                        {
                            // An empty LeekhaSens means no gifts are passed this hand: it is set
                            // to "R" for the next hand and play starts at once. BidEnd moves the
                            // direction R to F to L to "", so passing runs in a cycle of four
                            // hands, the last of which has no passing.
                            if (CG.LeekhaSens == "")
                            {
                                CG.LeekhaSens = "R";
                                TrickBegin();
                                return;
                            }
                            
                            // A fresh empty gift list for each seat; PlayerHaveToBid sorts the
                            // candidates placed in it, or a player's own choice replaces them.
                            CG.LeekhaGift = new List<(string, int)>[4];

                            for (int p = 0; p < 4; p++) {
                                CG.LeekhaGift[p] = new List<(string, int)>();
                            }
                        }
                        status = Status.PlayerHaveToBid;
                        userInterval = GetUserInterval();
                        break;
                    // Uno has no bidding; this case is taken through DataManager.typeGame, and
                    // play starts right away.
                    case GameCode.gameUno:
                        status = Status.PlayerHaveToPlay;
                        break;
                }
            }
            // Prompts the current seat to bid, or to choose gifts, and computes the fallback used
            // if no answer comes.
            if (status == Status.PlayerHaveToBid)
            {
                float added_bidding_time = 0;
                Log.w("+++ Status.PlayerHaveToBid     CG.currentPlayer=" + CG.currentPlayer.ToString(), QE.TRACE_LEVEL_1);
                CurrentPlayerId = Players[CG.currentPlayer - 1].Id;

                switch (typeGame)
                {
                    case GameCode.gameCoeur:
                        bestBid = CG.calculateBid_400(CG.currentPlayer);
                        break;
                    case (GameCode.gameTarneeb):
                        bestBid  = CG.calculateBid_Tarneeb(CG.currentPlayer);
                        int max_bid = CG.Max4(CG.bId[0], CG.bId[1], CG.bId[2], CG.bId[3]);
                        // For Tarneeb, the last bidder's fallback bid is capped at 7 while no
                        // earlier bid has reached 7.
                        if (CG.playerOrder == QE.LAST_PLAYER_NUMBER && max_bid < 7 && bestBid > 7)
                        {
                            bestBid = 7;
                        }
                        break;
                    default:
                        CG.scoreCards();
                        // Gift candidates are sorted by their score in descending order, so
                        // indexes 0 to 2 hold the three highest; the extra 3 seconds are added to
                        // the gift timer.
                        CG.LeekhaGift[CG.currentPlayer - 1].Sort((x, y) => y.Item2.CompareTo(x.Item2));
                        added_bidding_time = 3;
                        break;
                }
                choosedBid = -1;
                m.handNo = CG.handNo;
                m.trickNo = CG.trickNo;
                // Auto seats get no prompt; WaitingPlayerToBid applies bestBid after AutoDelay.
                if (Players[CG.currentPlayer - 1].Id < 0)
                {
                    status = Status.WaitingPlayerToBid;
                    userInterval = DataManager.AutoDelay;
                    return;
                }
                else
                {
                    m.PlayerTarget = Players[CG.currentPlayer - 1].Id;
                    m.i1 = bestBid;
                    m.i2 = CG.getPlayerMinBid(CG.currentPlayer);
                    Log.w("+++ NbTimeNotActive=" + NbTimeNotActive[CG.currentPlayer - 1].ToString() + "  isPlayerActive=" + isPlayerActive[CG.currentPlayer - 1].ToString(), QE.TRACE_LEVEL_3);
                    // A player with more than 2 counted turns, or already marked inactive, gets
                    // only DelayNotActive + 2 seconds and is marked inactive;
                    // ChangeCurrentPlayerActive sends "P_AUTO" only when that flag actually
                    // changes.
                    if (NbTimeNotActive[CG.currentPlayer - 1] > 2 || isPlayerActive[CG.currentPlayer - 1] == false)
                    {
                        userInterval = DelayNotActive + 2;
                        ChangeCurrentPlayerActive(false);
                    }
                    else
                    {
                        userInterval = DataManager.BidDelay + added_bidding_time;
                    }
                    // The client is told the time limit as a whole number of seconds; for gifts
                    // the limit grows by 4 more, so BidDelay 10 gives 10 + 3 + 4 = 17.
                    m.i3 = (int)userInterval;
                    m.playerOrder = CG.playerOrder;
                    switch (typeGame)
                    {                       
                        case GameCode.gameCoeur:
                        case GameCode.gameTarneeb:
                            // Bid list format: the user id in seat 1, then the four bids by seat,
                            // each after a QE.CHX_2PTS separator.
                            m.s1 = Players[0].Id.ToString()
                                + QE.CHX_2PTS + CG.bId[0].ToString()
                                + QE.CHX_2PTS + CG.bId[1].ToString()
                                + QE.CHX_2PTS + CG.bId[2].ToString()
                                + QE.CHX_2PTS + CG.bId[3].ToString();
                            m.s2 = CG.tarneebPlayer[CG.currentPlayer - 1];
                            break;
                        default:
                            // Indexes 0 to 2 need the seat's gift list to hold at least three
                            // entries at this point.
                            m.s1 = CG.LeekhaGift[CG.currentPlayer - 1][0].Item1;
                            m.s2 = CG.LeekhaGift[CG.currentPlayer - 1][1].Item1;
                            m.s3 = CG.LeekhaGift[CG.currentPlayer - 1][2].Item1;
                            m.s4 = CG.LeekhaSens;
                            userInterval += 4;
                            m.i3 = (int)userInterval;
                            break;
                    }

                    sendMessage(QE.PTYPE_P, "BYT", m);
                }

                choosedCard = bestCard;
                status = Status.WaitingPlayerToBid;
            }
            
            else if (status == Status.WaitingPlayerToBid)
            {
                // Applies the current seat's bid or gifts, whether the player answered or the
                // timer ran out. A positive-id player's count of turns goes up here even after an
                // answer; since the answer reset it to 0 first, it only grows across turns with no
                // answer.
                Log.w("+++ Status.WaitingPlayerToBid      CG.currentPlayer=" + CG.currentPlayer.ToString(), QE.TRACE_LEVEL_1);
                CurrentPlayerId = Players[CG.currentPlayer - 1].Id;
                if (CurrentPlayerId > 0)
                {
                    NbTimeNotActive[CG.currentPlayer - 1]++;
                }
                m.PlayerSender = QE.SERVER_ID;
                m.PlayerTarget = Players[CG.currentPlayer - 1].Id;
                m.handNo = CG.handNo;
                m.trickNo = CG.trickNo;
                m.playerOrder = CG.playerOrder;

                switch (typeGame)
                {
                    case GameCode.gameCoeur:
                        // Coeur always ends with a bid: if the player chose none, bestBid is used.
                        m.i1 = (choosedBid == -1) ? bestBid : choosedBid;
                        break;
                    case GameCode.gameTarneeb:
                        m.i1 = (choosedBid == -1 && CurrentPlayerId < 0) ? bestBid : choosedBid; // a bot bids its bestBid; -1 from a player is a pass
                        int max = CG.Max4(CG.bId[0], CG.bId[1], CG.bId[2], CG.bId[3]);
                        // In Tarneeb, if the last bidder passes while no bid has reached 7, the
                        // bid is forced to 7; for example, bids -1, -1, -1 followed by a pass give
                        // that seat 7.
                        if (CG.playerOrder == QE.LAST_PLAYER_NUMBER && m.i1 == -1 && max < 7)
                        {
                            m.i1 = 7;
                        }
                        break;
                    default:
                        // Gifts are stored as the first three entries of the seat's list: the
                        // player's cards if a valid "BPC" came in, otherwise the sorted
                        // suggestions.
                        m.s1 = CG.LeekhaGift[CG.currentPlayer - 1][0].Item1;
                        m.s2 = CG.LeekhaGift[CG.currentPlayer - 1][1].Item1;
                        m.s3 = CG.LeekhaGift[CG.currentPlayer - 1][2].Item1;
                        break;
                }
                

                CG.setPlayerBid(CG.currentPlayer, m.i1);
                m.x = getScoresText();

                sendMessage(QE.PTYPE_P, "BPB", m);

                
                userInterval = 1;
                // Once the last seat in order has bid, bidding ends; otherwise the next seat is
                // prompted after 1 second.
                if (CG.playerOrder == QE.LAST_PLAYER_NUMBER)
                {
                    status = Status.BidEnd;
                }
                else
                {
                    CG.playerOrder++;
                    CG.currentPlayer = CG.getNextPlayer(CG.currentPlayer);
                    status = Status.PlayerHaveToBid;
                }
            }
            
            else if (status == Status.BidEnd)
            {
                
                // Settles the bids: finds the Tarneeb winner, or checks the Coeur total, or passes
                // the Leekha gifts, then starts play or deals again.
                Log.w("+++ Status.BidEnd     CG.currentPlayer=" + CG.currentPlayer.ToString(), QE.TRACE_LEVEL_1);
                Log.w("+++ Bids=" + CG.bId[0].ToString() + " " + CG.bId[1].ToString() + " " + CG.bId[2].ToString() + " " + CG.bId[3].ToString(), QE.TRACE_LEVEL_1);
                Log.w("+++ Tarneeb=" + CG.tarneebPlayer[0] + " " + CG.tarneebPlayer[1] + " " + CG.tarneebPlayer[2] + " " + CG.tarneebPlayer[3], QE.TRACE_LEVEL_1);
                // Tarneeb deals are always accepted; other games depend on CG.isTotalBidsOK, and
                // the gift path below accepts as well.
                bool accepted = CG.isTotalBidsOK() || typeGame == GameCode.gameTarneeb;
                
                switch (typeGame)
                {
                    case GameCode.gameCoeur:
                        CG.Tarneeb = "C"; // écrit en dur car concerne le coeur
                        break;
                    case GameCode.gameTarneeb:
                        // If every Tarneeb bid is -1, the current seat is given 7. Every seat
                        // whose bid equals the maximum is taken in seat order, so on a tie the
                        // last seat wins; for example, bids 7, 8, -1, 8 make seat 4 the bidder and
                        // leave bids -1, 8, -1, 8.
                        int z = CG.Max4(CG.bId[0], CG.bId[1], CG.bId[2], CG.bId[3]);
                        if (z == -1)
                        {
                            z = 7;
                            CG.bId[CG.currentPlayer - 1] = 7;
                        }
                            
                        for (int i = 1; i <= 4; i++)
                        {
                            if (CG.getPlayerBid(i) == z)
                            {
                                CG.tarneebPlayerBider = i;
                                CG.Tarneeb = CG.tarneebPlayer[i - 1];
                                Log.w("+++ Tarneeb=" + CG.Tarneeb, QE.TRACE_LEVEL_1);
                            }
                            else
                            {
                                CG.bId[i - 1] = -1;
                            }
                        }
                        break;
                    default:
                        string Leekha_gifts = "";
                        // Each seat's three gift cards go to the next seat for "R", the seat two
                        // on for "F" and the seat three on for "L". The card's owner in
                        // CG.player_no is changed, and the list in m.s3 grows by card, separator,
                        // target user id, separator.
                        for (int g = 0; g < 4; g++)
                        {
                            int p = 0;
                            if (CG.LeekhaSens == "R")
                            {
                                p = CG.getNextPlayer(g + 1);
                            }
                            else if (CG.LeekhaSens == "F")
                            {
                                p = CG.getNextNbPlayer(g + 1, 2);
                            }
                            else if (CG.LeekhaSens == "L")
                            {
                                p = CG.getNextNbPlayer(g + 1, 3);
                            }
                            int target_user_id = Players[p-1].Id;

                            for (int h = 0; h < 3; h++)
                            {
                                int c = CG.getCardIndex(CG.LeekhaGift[g][h].Item1);
                                CG.player_no[c] = p;
                                Leekha_gifts += CG.LeekhaGift[g][h].Item1 + QE.CHX_2PTS + target_user_id.ToString() + QE.CHX_2PTS;
                            }
                            CG.LeekhaGift[g] = new List<(string, int)> ();
                        }
                        m.s3 = Leekha_gifts;
                        CG.LeekhaSens = (CG.LeekhaSens == "R") ? "F" : (CG.LeekhaSens == "F") ? "L" : "";
                        accepted = true;
                        break;
                }

                CurrentPlayerId = Players[CG.currentPlayer - 1].Id;
                m.PlayerSender = QE.SERVER_ID;
                m.PlayerTarget = QE.SERVER_ID;
                m.handNo = CG.handNo;
                m.trickNo = CG.trickNo;
                m.playerOrder = CG.playerOrder;
                m.s1 = (accepted ? "O" : "N");
                m.s2 = CG.Tarneeb;
                
                // currentPlayer moves to the next seat before the message, but TrickBegin then
                // sets it to firstPlayer again when the deal is accepted.
                CG.currentPlayer = CG.getNextPlayer(CG.currentPlayer);
                CG.playerOrder = QE.PLAYER_FIRST;
                m.x = getScoresText();
                sendMessage(QE.PTYPE_P, "BE", m);
                userInterval = .5f;
                if (accepted)
                {
                    TrickBegin();
                }
                else
                {
                    // A rejected deal starts over: the starting seat moves on from newGamePlayer
                    // and the cards are dealt again on the next step.
                    CG.currentPlayer = CG.getNextPlayer(newGamePlayer);
                    CG.firstPlayer = CG.currentPlayer;
                    newGamePlayer = CG.currentPlayer;

                    status = Status.CardDistribution;
                }
                
            }
            
            else if (status == Status.PlayerHaveToPlay)
            {
                // bestCard is the computed fallback card for the current seat; for Uno an empty
                // result means that seat has no playable card.
                bestCard = CG.scoreCards();

                CurrentPlayerId = Players[CG.currentPlayer - 1].Id;
                if (typeGame == GameCode.gameUno)
                {
                    if (bestCard == "")
                    {
                        Log.w("LastPlayedCards 1=" +CG.UnoLastPlayedCards[0] + "  2=" + CG.UnoLastPlayedCards[1] + "  3=" + CG.UnoLastPlayedCards[2]
                            + " 4=" + CG.UnoLastPlayedCards[3], QE.TRACE_LEVEL_2);
                        // the +4 was counted when it was played; PlayerPickCardsFromDeck ends the turn
                        if (CG.UnoLastPlayedCards[0] == "WF")
                        {
                            PlayerPickCardsFromDeck(CurrentPlayerId, CG.GetUnoCardToPick());
                            return;                            
                        }
                        else if(CG.UnoLastPlayedCards[0].EndsWith("T"))
                        {
                            PlayerPickCardsFromDeck(CurrentPlayerId, CG.GetUnoCardToPick());
                            return;
                        }
                        else
                        {
                            PlayerPickCardsFromDeck(CurrentPlayerId, 1);
                            return;
                        }
                    }
                }


                choosedCard = "";


                m.handNo = CG.handNo;
                m.trickNo = CG.trickNo;


                // If only one card can be played, or the seat is automatic, no prompt is sent and
                // the card is played after AutoDelay.
                if (CG.playableCardsNb == 1 || Players[CG.currentPlayer - 1].Id < 0)
                {
                    status = Status.WaitingPlayerToPlay;
                    userInterval = DataManager.AutoDelay;
                    return;
                }
                m.PlayerTarget = Players[CG.currentPlayer - 1].Id;
                m.s1 = bestCard;
                m.playerOrder = CG.playerOrder;
                Log.w("+++ NbTimeNotActive=" + NbTimeNotActive[CG.currentPlayer - 1].ToString() + "  isPlayerActive=" + isPlayerActive[CG.currentPlayer - 1].ToString(), QE.TRACE_LEVEL_3);
                // A player with more than 2 counted turns, or marked inactive, gets only
                // DelayNotActive seconds and is marked inactive.
                if (NbTimeNotActive[CG.currentPlayer - 1] > 2 || isPlayerActive[CG.currentPlayer - 1] == false)
                {
                    userInterval = DelayNotActive;
                    ChangeCurrentPlayerActive(false);
                }
                else
                {
                    userInterval = DataManager.PlayDelay;
                }

                m.i3 = (int)userInterval;
                // The prompt carries the leader's user id and, for Uno, the last card played, or
                // for other games the lead type.
                m.i4 = Players[CG.firstPlayer - 1].Id;
                m.s2 = (typeGame == GameCode.gameUno) ? CG.UnoLastPlayedCards[0] : CG.typeCardFirstPlayer;
                Log.w("+++ Status.PlayerHaveToPlay     userInterval=" + userInterval.ToString(), QE.TRACE_LEVEL_4);
                sendMessage(QE.PTYPE_P, "PYT", m);


                status = Status.WaitingPlayerToPlay;
            }
            



            

            else if (status == Status.WaitingPlayerToPlay)
            {
                // Plays the player's chosen card, or bestCard when none came, records it for the
                // seat and the trick, then moves to the next seat, the trick end or, for Uno,
                // TrickEnd directly.
                CurrentPlayerId = Players[CG.currentPlayer - 1].Id;


                if(CurrentPlayerId > 0)
                {
                    NbTimeNotActive[CG.currentPlayer - 1]++;
                }

                Log.w("+++ Status.WaitingPlayerToPlay     CG.currentPlayer=" + CG.currentPlayer.ToString() + "   Best Card=" + bestCard + " / Chosed=" + choosedCard, QE.TRACE_LEVEL_2);
                
                m.PlayerSender = QE.SERVER_ID;
                m.PlayerTarget = Players[CG.currentPlayer - 1].Id;
                m.handNo = CG.handNo;
                m.trickNo = CG.trickNo;
                m.playerOrder = CG.playerOrder;
                m.s1 = (choosedCard == "") ? bestCard : choosedCard;
                m.s2 = CG.typeCardFirstPlayer;
                m.i1 = CG.isSpecialCardUsed(m.s1);
                // Both arrays are indexed by seat - 1; TrickEnd compares playedCards and sends
                // playedCardsId.
                CG.playedCards[CG.currentPlayer - 1] = m.s1;
                CG.playedCardsId[CG.currentPlayer - 1] = m.s1;
                int i = CG.getCardIndex(m.s1);
                // A card code that getCardIndex does not find (index below 0) leaves the trick,
                // owner and order tables unchanged.
                if (i >= 0)
                {
                    CG.trick[i] = CG.trickNo;
                    if (typeGame == GameCode.gameUno)
                    {
                        CG.player_no[i] = 0;
                    }

                    CG.playedOrder[i] = CG.playerOrder;
                }
                sendMessage(QE.PTYPE_P, "PPC", m);
                if (typeGame == GameCode.gameUno)
                {
                    // The Uno card goes onto the table list, which DoEvents later uses to refill
                    // the pile.
                    list_cards_in_table.Add(m.s1);
                    CG.ChangeLastPlayedCard(m.s1);
                    CG.AddUnoCardToPick(CardGameRules52.getUnoCardsToPick(m.s1)); // the card played, a player's choice too
                    switch (m.s1)
                    {
                        case QE.C_BR:
                        case QE.C_GR:
                        case QE.C_RR:
                        case QE.C_YR:
                            // A reverse flips the play direction, 1 to -1 or back, and sends the
                            // new value in "UCO".
                            CG.rotation_sens *= -1;
                            m = new MessageStruct();
                            m.PlayerSender = QE.RUN_SERVER_ID;
                            m.PlayerTarget = CurrentPlayerId;
                            m.i1 = CG.rotation_sens;
                            sendMessage(QE.PTYPE_R, "UCO", m);
                            
                            AdditionalTime= 2;
                            break;
                        case QE.C_BS:
                        case QE.C_GS:
                        case QE.C_RS:
                        case QE.C_YS:
                            if (CG.getPlayerNbCards(CG.currentPlayer) > 0) // a skip played last ends the hand
                                CG.currentPlayer = CG.getNextPlayer(CG.currentPlayer);
                            AdditionalTime = 2;
                            break;
                        case QE.C_WC:
                            m = new MessageStruct();
                            m.PlayerSender = QE.RUN_SERVER_ID;
                            m.PlayerTarget = CurrentPlayerId;
                            sendMessage(QE.PTYPE_R, "UCC", m);                          
                            AdditionalTime = 2;
                            break;
                        default:
                            AdditionalTime = 0;
                            break;
                    }
                    // In Uno each card ends a "trick" at once, without the TrickEnd status or its
                    // delay.
                    TrickEnd();
                    return;                    
                }
                
                // After the fourth card the trick is settled after DataManager.TrickEndDelay;
                // otherwise the first card sets the lead type and the next seat is prompted after
                // half a second.
                if (CG.playerOrder == QE.LAST_PLAYER_NUMBER)
                {
                    status = Status.TrickEnd;
                    userInterval = DataManager.TrickEndDelay;
                }
                
                else
                {
                    if (CG.playerOrder == 1)
                    {
                        CG.typeCardFirstPlayer = CG.getType(m.s1);
                    }

                    CG.playerOrder++;
                    CG.currentPlayer = CG.getNextPlayer(CG.currentPlayer);
                    status = Status.PlayerHaveToPlay;
                    userInterval = 0.5f;
                }
                 
            }
            
            else if (status == Status.TrickEnd)
            {
                TrickEnd();
            }
            
            else if (status == Status.HandEnd)
            {
                HandEnd();
            }
            
            else if (status == Status.CardDistribution)
            {
                Log.w("+++ Status.CardDistribution     userInterval=" + userInterval.ToString(), QE.TRACE_LEVEL_1);
                DistribuerCard();
            }
            else if (status == Status.WaintingForNewHand)
            {
                HandBegin();
            }
            else if (status == Status.GameOver)
            {
                srvNewGame();
            }

        }
        /// <summary>
        /// Any bid from the current positive-id player marks them active and clears their count of
        /// turns, even if it is rejected below. Only a bid sent in WaitingPlayerToBid by that
        /// player is kept, together with their trump choice; the 0.1-second interval applies it on
        /// the next tick.
        /// </summary>
        public void PlayerHasChoosedBid(int _bid, int user_id, string _tarneeb)
        {
            if (CurrentPlayerId >0 && user_id == CurrentPlayerId)
            {
                NbTimeNotActive[CG.currentPlayer - 1] = 0;
                ChangeCurrentPlayerActive(true);
            }
            if (status != Status.WaitingPlayerToBid || user_id != CurrentPlayerId)
            {
                Log.w("Error, PlayerHasChoosedBid ingorée car non attendue:" + _bid.ToString(), QE.TRACE_LEVEL_WARNING);
                return;
            }
            choosedBid = _bid;
            int p = getPlayerNumber(user_id);
            CG.tarneebPlayer[p - 1] = _tarneeb;
            userInterval = 0.1f;
            status = Status.WaitingPlayerToBid;
        }
        /// <summary>
        /// The activity reset comes first, as for bids. The card is then kept only if the room is
        /// waiting for a card, it comes from the current player, its trick number matches (not
        /// checked in single mode) and CG.isPlayableCard does not return 0.
        /// </summary>
        public void PlayerHasChoosedCard(string card, int user_id, int trick_no)
        {
            if (CurrentPlayerId > 0 && user_id == CurrentPlayerId)
            {
                NbTimeNotActive[CG.currentPlayer - 1] = 0;
                ChangeCurrentPlayerActive(true);
            }
            if (status != Status.WaitingPlayerToPlay)
            {
                Log.w("Error, PlayerHasChoosedCard ingorée car status=" + status.ToString(), QE.TRACE_LEVEL_WARNING);
                return;
            }
            if (user_id != CurrentPlayerId)
            {
                Log.w("Error, PlayerHasChoosedCard ingorée car user_id=" + user_id.ToString()
                    + "   CurrentPlayerId=" + CurrentPlayerId.ToString(), QE.TRACE_LEVEL_WARNING);
                return;
            }
            if (trick_no != CG.trickNo && !DataManager.isSingleMode)
            {
                Log.w("Error, PlayerHasChoosedCard ingorée car trick_no=" + trick_no.ToString()
                    + "   CG.trickNo=" + CG.trickNo.ToString(), QE.TRACE_LEVEL_WARNING);
                return;
            }
            if (CG.isPlayableCard(CG.currentPlayer, card) == 0)
            {
                Log.w("Error, PlayerHasChoosedCard card non valid: " + card, QE.TRACE_LEVEL_WARNING);
                return;
            }
            choosedCard = card;
            userInterval = 0.1f;
            status = Status.WaitingPlayerToPlay;
        }
        /// <summary>
        /// Starts a game, or restarts after GameOver. If CG reports the game over, the rules are
        /// set up again and the next starting seat follows newGamePlayer; otherwise only scores are
        /// reset with resetScores(false). isReady is false while this runs, so DoEvents does not
        /// step in between.
        /// </summary>
        public void srvNewGame()
        {
            MessageStruct m = new MessageStruct();
            isReady = false;
            
            if (CG.isGameOver)
            {
                CG.initCG(typeGame);
                CG.currentPlayer = CG.getNextPlayer(newGamePlayer);
                CG.firstPlayer = CG.currentPlayer;
                newGamePlayer = CG.currentPlayer;
            }
            else
            {
                CG.resetScores(false);
            }
            
            if (typeGame == GameCode.gameCoeur)
            {
                CG.Tarneeb = "C";
            }
            else
            {
                CG.Tarneeb = "";
            }
            CG.trickNo = 0;
            userInterval = GetUserInterval();
            Log.w("+++ srvNewGame ", QE.TRACE_LEVEL_1);
            sendMessage(QE.PTYPE_R, "GN", m);
            HandBegin();
            isReady = true;
        }
        /// <summary>
        /// Begins a hand: sets up the hand in CG, increments handNo, rotates the starting seat,
        /// sends "HB", and deals after half a second.
        /// </summary>
        public void HandBegin(int winner_player_no = 1)
        {
            
            MessageStruct m = new MessageStruct();
            CG.initHand();
            CG.handNo++;
            // Uno begins at trick 1 because its BidBegin goes straight to play without TrickBegin,
            // which is where the other games raise trickNo from 0.
            CG.trickNo = (typeGame == GameCode.gameUno) ? 1 : 0;
            Log.w("++ HandBegin  handNo=" + CG.handNo.ToString(), QE.TRACE_LEVEL_1);
            m.PlayerSender = QE.SERVER_ID;
            m.PlayerTarget = QE.SERVER_ID;
            m.handNo = CG.handNo;
            m.trickNo = CG.trickNo;
            HandFirstPlayer = CG.getNextPlayer(HandFirstPlayer);
            CG.firstPlayer = HandFirstPlayer;
            m.i1 = CG.firstPlayer;
            CG.playerOrder = QE.PLAYER_FIRST;
            userInterval = 0.5f;
            // The int cast of 0.5 makes m.i2 equal 0.
            m.i2 = (int)userInterval;
            m.x = getScoresText();
            sendMessage(QE.PTYPE_R, "HB", m);
            status = Status.CardDistribution;
        }
        /// <summary>
        /// Scores the hand and either waits for the next hand or, if the game is over, restarts it.
        /// The message log is cleared first, so "HE" gets MsgNo 1 and clients polling with GARM
        /// must count from the new numbering.
        /// </summary>
        public void HandEnd()
        {
            listMessage = new List<MessageStruct>();
            messageNo = 0;
            MessageStruct m = new MessageStruct();
            Log.w("+++++++++++++++++++++++++++++++++++++++", QE.TRACE_LEVEL_1);
            Log.w("+++ HandEnd PlayedCards:" + CG.playedCards[0] + "," + CG.playedCards[1] + "," + CG.playedCards[2] + "," + CG.playedCards[3]
                    + "    typeCardFirstPlayer=" + CG.typeCardFirstPlayer
                    , QE.TRACE_LEVEL_1);
            m.s1 = calculatePoints();

            m.x = getScoresText();
            // verifyGameOver gives a seat number, whose user id is sent, or a value of 0 or less,
            // for which QE.SERVER_ID is sent.
            int p = CG.verifyGameOver();
            m.i2 = (p > 0) ? Players[p - 1].Id : QE.SERVER_ID; // user_id
            m.s2 = CG.isGameOver ? "O" : "N";
            m.handNo = CG.handNo;
            userInterval = DataManager.NewHandDelay;
            m.i3 = (int)userInterval;
            sendMessage(QE.PTYPE_R, "HE", m);
            if (CG.isGameOver)
            {
                Log.w("+++ HandEnd GameOver ...", QE.TRACE_LEVEL_1);
                // A finished game waits 3 more seconds in single mode and 10 otherwise before
                // GameOver calls srvNewGame.
                userInterval += DataManager.isSingleMode? 3 : 10;
                status = Status.GameOver;
            }
            else
            {             
                Log.w("+++ HandEnd WaintingForNewHand ...", QE.TRACE_LEVEL_1);
                status = Status.WaintingForNewHand;
            }
        }
        /// <summary>
        /// Gives an Uno player up to nb cards from the front of the pile, stopping early when the
        /// pile is empty; the pile is refilled only by DoEvents. Each card gets a new owner seat,
        /// trick 0 and its own "SPC" message. The pending count and last played card are then
        /// cleared, and TrickEnd passes the turn.
        /// </summary>
        void PlayerPickCardsFromDeck(int user_id, int nb)
        {
            if (typeGame != GameCode.gameUno)
            {
                return;
            }

            if(nb < 1)
            {
                return;
            }
            
            Log.w("PlayerPickCardsFromDeck UserId=" + user_id.ToString() + " Nb=" + nb.ToString(), QE.TRACE_LEVEL_2);

            string card;

            MessageStruct m = new MessageStruct();
            m.PlayerSender = QE.RUN_SERVER_ID;
            m.PlayerTarget = user_id;
            m.i1 = user_id;
            m.i2 = nb;
            for (int i = 0; i < nb && list_cards_in_deck.Count > 0; i++)
            {                
                card = list_cards_in_deck[0];
                list_cards_in_deck.RemoveAt(0);


                int p = CG.getCardIndex(card);
                CG.player_no[p] = getPlayerNumber(user_id);
                CG.trick[p] = 0;
                m = new MessageStruct { PlayerSender = QE.RUN_SERVER_ID, PlayerTarget = user_id, i1 = user_id, i2 = nb }; // one message a card: listMessage keeps each
                m.s1 = card;

                Log.w("Pick carte=" + card, QE.TRACE_LEVEL_2);
                sendMessage(QE.PTYPE_R, "SPC", m);
            }

            CG.SetUnoCardToPick(0);
            CG.ChangeLastPlayedCard("");
            TrickEnd();
        }
        void DistribuerCard()
        {

            // One string per seat, filled by Distribution.DistribuerCard through the ref argument
            // and sent in "CD".
            string[] decks = new string[] { "", "", "", "" };



            // A fresh shuffled pile and an empty table replace the cards of the last hand.
            list_cards_in_deck = shuffleCards();
            list_cards_in_table = new List<string>();


            

            Distribution Dst = new Distribution();
            Dst.DistribuerCard(ref CG, ref Players, ref list_cards_in_deck, ref decks);
            
            for (int i = 0; i < 4; i++)
            {
                Log.w("=== Card du player " + i.ToString() + " = " + decks[i], QE.TRACE_LEVEL_1);
            }

            MessageStruct m = new MessageStruct();
            m.i1 = Players[0].Id;
            m.i2 = Players[1].Id;
            m.i3 = Players[2].Id;
            m.i4 = Players[3].Id;
            m.s1 = decks[0];
            m.s2 = decks[1];
            m.s3 = decks[2];
            m.s4 = decks[3];
            sendMessage(QE.PTYPE_R, "CD", m);
            // Bidding starts 5 seconds after the deal.
            userInterval = 5;
            status = Status.BidBegin;
        }
        /// <summary>
        /// Returns a copy of the deck for DataManager.typeGame, changed by one swap pass whose
        /// direction is chosen by whether CG.getRandomInt(1, 3) returns 1. Each step swaps position
        /// i with a random position in the range 0 to maxNb + 1 given to CG.getRandomInt.
        /// CG.cardCount must not be larger than the list.
        /// </summary>
        public List<string> shuffleCards()
        {
            List<string> cards;
            switch (DataManager.typeGame)
            {
                case GameCode.gameUno:
                    cards = new List<string>(CardGameRules52.cardCodUno);
                    break;
                default:
                    cards = new List<string>(CardGameRules52.cardCod);
                    break;
            }

            int i;
            int maxNb = CG.cardCount - 1;
            if (CG.getRandomInt(1, 3) == 1)
            {

                for (i = maxNb; i > 0; i--)
                {
                    int j;                    
                    j = CG.getRandomInt(0, maxNb + 1);

                    string s = cards[i];
                    cards[i] = cards[j];
                    cards[j] = s;

                    // Outside Tarneeb this extra step of 1 makes the pass visit every other
                    // position, such as 51, 49, down to 1 when maxNb is 51; Tarneeb skips a random
                    // number of positions.
                    i -= (typeGame == GameCode.gameTarneeb) ? CG.getRandomInt(0, 4) : 1;
                }
            }
            else
            {

                for (i = 0; i < maxNb; i++)
                {
                    int j;
                    j = CG.getRandomInt(0, maxNb + 1);
                    string s = cards[i];
                    cards[i] = cards[j];
                    cards[j] = s;
                    // Outside Tarneeb the forward pass visits 0, 2, 4 and so on; Tarneeb adds a
                    // random skip from CG.getRandomInt(0, 3).
                    i += (typeGame == GameCode.gameTarneeb) ? CG.getRandomInt(0, 3) : 1;
                }
            }
            return cards;
        }
        /// <summary>
        /// Same acceptance rule as BidEnd: Tarneeb bids always pass, and other games depend on
        /// CG.isTotalBidsOK.
        /// </summary>
        public bool bidVerify()
        {

            if (CG.isTotalBidsOK() || typeGame == GameCode.gameTarneeb)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Field order: the user id in seat 1, the four trick scores, four total scores, four bids,
        /// four best-score flags, four bid warnings, then the bidder's user id, each after a
        /// QE.CHX_2PTS separator and with one at the end. CG.tarneebPlayerBider must be 1 to 4.
        /// </summary>
        public string getScoresText()
        {
            return Players[0].Id.ToString() + QE.CHX_2PTS + CG.scoreTrickPlayer[0].ToString()
            + QE.CHX_2PTS + CG.scoreTrickPlayer[1].ToString()
            + QE.CHX_2PTS + CG.scoreTrickPlayer[2].ToString()
            + QE.CHX_2PTS + CG.scoreTrickPlayer[3].ToString()
            + QE.CHX_2PTS + CG.scorePlayer[0].ToString()
            + QE.CHX_2PTS + CG.scorePlayer[1].ToString()
            + QE.CHX_2PTS + CG.scorePlayer[2].ToString()
            + QE.CHX_2PTS + CG.scorePlayer[3].ToString()
            + QE.CHX_2PTS + CG.bId[0].ToString()
            + QE.CHX_2PTS + CG.bId[1].ToString()
            + QE.CHX_2PTS + CG.bId[2].ToString()
            + QE.CHX_2PTS + CG.bId[3].ToString()
            + QE.CHX_2PTS + CG.isBestScoreStr(1)
            + QE.CHX_2PTS + CG.isBestScoreStr(2)
            + QE.CHX_2PTS + CG.isBestScoreStr(3)
            + QE.CHX_2PTS + CG.isBestScoreStr(4)
            + QE.CHX_2PTS + CG.isBidWarnning(1)
            + QE.CHX_2PTS + CG.isBidWarnning(2)
            + QE.CHX_2PTS + CG.isBidWarnning(3)
            + QE.CHX_2PTS + CG.isBidWarnning(4)
            + QE.CHX_2PTS + Players[CG.tarneebPlayerBider - 1].Id.ToString()
                + QE.CHX_2PTS;
        }
        /// <summary>
        /// Returns a score adjustment for seat p based on its trick score in this hand, or 0. For
        /// gameLeekhaJD: -52 at exactly 26, or at 16 when p holds winnerJDPlayer. For
        /// gameLeekhaSpot: -258 at 129, or at 99 when p holds winnerJDPlayer. For gameLeekhaPip:
        /// -208 at 104.
        /// </summary>
        public int Leekha_Jackpot(int p)
        {
            int s = CG.getPlayerTrickScore(p);

            if (typeGame == GameCode.gameLeekhaJD)
            {
                if (s == 26 || (CG.winnerJDPlayer == p && s == 16))
                {
                    return -52;
                }
            }

            if (typeGame == GameCode.gameLeekhaSpot)
            {
                if (s == 129 || (CG.winnerJDPlayer == p && s == 99))
                {
                    return -258;
                }
            }

            if (typeGame == GameCode.gameLeekhaPip)
            {
                if (s == 104)
                {
                    return -208;
                }
            }
            return 0;
        }
        /// <summary>
        /// Adds the hand to each seat's total, then ranks the four players and returns their
        /// serialized entries joined by "*".
        /// </summary>
        public string calculatePoints()
        {
            int i;

            for (i = 0; i < 4; i++)
            {
                int p = i + 1;
                CG.addPlayerScore(p);
                CG.scorePlayer[i] += Leekha_Jackpot(p);
                // For Tarneeb only seat 1 goes through addPlayerScore and the jackpot check.
                if (typeGame == GameCode.gameTarneeb)
                {
                    break;
                }
            }
            Log.w("All scores 1=" + CG.scorePlayer[0].ToString()
                + " 2=" + CG.scorePlayer[1].ToString()
                + " 3=" + CG.scorePlayer[2].ToString()
                + " 4=" + CG.scorePlayer[3].ToString()
                , QE.TRACE_LEVEL_2);

            List<SortedScore> a = new List<SortedScore>();
            SortedScore s = default(SortedScore);
            // Each entry is read into s, changed and written back into the list; the same pattern
            // is used below for rank and winner.
            for (i = 0; i < 4; i++)
            {
                s.player_id = Players[i].Id;
                s.score = CG.scorePlayer[getPlayerNumber(s.player_id) - 1];
                s.rank = 1;
                s.isWinner = "N";
                a.Add(s);
            }
            switch (typeGame)
            {
                case GameCode.gameCoeur:
                case GameCode.gameTarneeb:
                    // Coeur and Tarneeb sort from highest to lowest score. The swapped lambda
                    // arguments in the default case sort from lowest to highest.
                    a.Sort((x, y) => { return (y.score - x.score); });
                    break;
                default:
                    a.Sort((y, x) => { return (y.score - x.score); });
                    break;
            }

            s = a[0];
            s.SetWinner("O");
            a[0] = s;
            // Rank is the position in the list, except that a score equal to the one before takes
            // that entry's rank: scores 30, 20, 20, 10 give ranks 1, 2, 2, 4.
            for (i = 0; i < 4; i++)
            {
                s = a[i];
                s.SetRank(i + 1);
                a[i] = s;
                if (i > 0)
                {
                    if (a[i - 1].score == a[i].score)
                    {
                        s = a[i];
                        s.SetRank(a[i - 1].rank);
                        a[i] = s;
                    }
                    switch (typeGame)
                    {
                        case GameCode.gameCoeur:
                        case GameCode.gameTarneeb:
                            s = a[i];
                            // After the first entry, which is always marked winner, a player is
                            // marked winner if CG.isBestScore accepts their seat or, in Coeur and
                            // Tarneeb, the seat two places on.
                            s.SetWinner((CG.isBestScore(getPlayerNumber(a[i].player_id)) || CG.isBestScore(CG.getNextNbPlayer(getPlayerNumber(a[i].player_id), 2))) ? "O" : "N");
                            break;
                        default:
                            s = a[i];
                            s.SetWinner(CG.isBestScore(getPlayerNumber(a[i].player_id)) ? "O" : "N");
                            break;
                    }
                    a[i] = s;
                }

            }
            return a[0].Serialize() + "*" + a[1].Serialize() + "*" + a[2].Serialize() + "*" + a[3].Serialize();
        }
        /// <summary>
        /// Looks up a user id by seat; an id not found in seats 1 to 3 gives 4, so an unknown id
        /// maps to seat 4.
        /// </summary>
        public int getPlayerNumber(int user_id)
        {
            if (Players[0].Id == user_id)
            {
                return 1;
            }
            else if (Players[1].Id == user_id)
            {
                return 2;
            }
            else if (Players[2].Id == user_id)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }
        /// <summary>
        /// Every message is numbered, stamped with room and code, and logged. It is pushed to the
        /// network only in single mode; otherwise clients get it by asking with "GARM".
        /// </summary>
        public void sendMessage(string type_dest, string code_msg, MessageStruct msg)
        {
            messageNo++;
            msg.RoomId = room_id;
            msg.MsgNo = messageNo;
            msg.Dest = type_dest;
            msg.CodeMsg = code_msg;
            listMessage.Add(msg);
            string s = msg.Serialize();
            if (DataManager.isSingleMode)
            {
                Network.SendStrMsg(s, type_dest);
            }
        }

         
        /// <summary>
        /// Turns a serialized client message into a MessageStruct and handles it.
        /// </summary>
        public void receiveStrMessage(string s)
        {
            MessageStruct m = new MessageStruct();
            m.DeSerialize(s);

            DoMsgGame(m);
        }
        /// <summary>
        /// Has effect only once: later calls return at once. WaintingForNewHand makes the next due
        /// step call HandBegin, and handNo 0 makes that hand number 1.
        /// </summary>
        public void StartGame()
        {
            if(isGameStarted)
            {
                return;
            }
            Log.w("Starting game ... ", QE.TRACE_LEVEL_1);
            status = Status.WaintingForNewHand;
            isReady = true;
            isGameStarted = true;
            CG.handNo = 0;
            NbTimeNotActive = new int[4];
            isPlayerActive =  new bool[]{ true, true, true, true };
        }

        /// <summary>
        /// Handles one client message by its CodeMsg; unknown codes are logged and ignored.
        /// </summary>
        public void DoMsgGame(MessageStruct m)
        {
            Log.w("************* Srv receive msg " + m.CodeMsg, QE.TRACE_LEVEL_1);
            if (m.CodeMsg == "GS")
            {
                StartGame();
            }
            else if (m.CodeMsg == "BPC")
            {   
                switch (typeGame)
                {
                    case GameCode.gameCoeur:
                    case GameCode.gameTarneeb:
                        PlayerHasChoosedBid(m.i1, m.PlayerSender, m.s1);
                        break;
                    case GameCode.gameUno:
                        break;
                    default:
                        // Gifts are taken from the current seat, b is seat - 1, and replace its
                        // suggested list; the weight 10000 is the stored score for each card.
                        int b = CG.currentPlayer - 1;
                        // the player to choose, three different cards of his hand (before the first trick each one is playable)
                        if (status != Status.WaitingPlayerToBid || m.PlayerSender != CurrentPlayerId || m.s1 == m.s2 || m.s1 == m.s3 || m.s2 == m.s3
                            || CG.isPlayableCard(CG.currentPlayer, m.s1) + CG.isPlayableCard(CG.currentPlayer, m.s2) + CG.isPlayableCard(CG.currentPlayer, m.s3) != 3)
                        {
                            Log.w("Error, gift ignorée car non attendue ou cartes non valides: " + m.s1 + " " + m.s2 + " " + m.s3, QE.TRACE_LEVEL_WARNING);
                            break;
                        }
                        CG.LeekhaGift[b].Clear();
                        CG.LeekhaGift[b].Add((m.s1, 10000));
                        CG.LeekhaGift[b].Add((m.s2, 10000));
                        CG.LeekhaGift[b].Add((m.s3, 10000));
                        userInterval = .1f;
                        status = Status.WaitingPlayerToBid;
                        break;
                }
            }
            else if (m.CodeMsg == "PCC")
            {
                PlayerHasChoosedCard(m.s1, m.PlayerSender, m.trickNo);
                
            }
            else if (m.CodeMsg == "GARM")
            {
                // Sends the logged messages from MsgNo m.i1 on to the sender and restarts the step
                // timer.
                string er = srvGetRoomMessage(m.i1);
                EventTime = 0;
                SendStrMsgToPlayer(m.PlayerSender, er);
            }
            else if (m.CodeMsg == "PAPC")
            {
                // Uno draw asked for by the player: allowed only while the room waits for that
                // player's card, and m.i1 gives the count.
                if (status != Status.WaitingPlayerToPlay || m.PlayerSender != CurrentPlayerId)
                {
                    Log.w("Error, PAPC ingorée car status=" + status.ToString() + " user_id=" + m.PlayerSender.ToString()
                        + "   CurrentPlayerId=" + CurrentPlayerId.ToString(), QE.TRACE_LEVEL_WARNING);
                    return;
                }
                PlayerPickCardsFromDeck(m.PlayerSender, m.i1);
                EventTime = 0;
            }
            else if (m.CodeMsg == "RME")
            {
                // These codes are echoed back into the log as they are, with destination
                // QE.PTYPE_R.
                sendMessage(QE.PTYPE_R, "RME", m);

            }
            else if (m.CodeMsg == "RMC")
            {
                sendMessage(QE.PTYPE_R, "RMC", m);

            }
            else if (m.CodeMsg == "RMT")
            {
                sendMessage(QE.PTYPE_R, "RMT", m);

            }
            else if (m.CodeMsg == "RP")
            {
                Log.w("=================================", QE.TRACE_LEVEL_7);
                Log.w("=================================", QE.TRACE_LEVEL_7);
                Log.w("=================================", QE.TRACE_LEVEL_7);
                isRoomInPause = true;
            }
            else if (m.CodeMsg == "RC")
            {
                Log.w("=================================", QE.TRACE_LEVEL_7);
                Log.w("=================================", QE.TRACE_LEVEL_7);
                Log.w("=================================", QE.TRACE_LEVEL_7);
                isRoomInPause = false;
            }
            else if (m.CodeMsg == "P_AUTO")
            {
                // Toggles the active flag of the seat holding user m.i1; ChangeCurrentPlayerActive
                // does nothing for auto seats.
                int p = getPlayerNumber(m.i1);
                Log.w("==== EV_PLAYER_AUTO: Actual isPlayerActive=" + isPlayerActive[p - 1].ToString() + " NbTimeNotActive=" + NbTimeNotActive[p - 1].ToString(), QE.TRACE_LEVEL_3);
                ChangeCurrentPlayerActive(!isPlayerActive[p - 1], p);
                Log.w(">>> EV_PLAYER_AUTO: id=" + m.i1.ToString() + " Active=" + isPlayerActive[p - 1].ToString(), QE.TRACE_LEVEL_3);
            }

        }
        /// <summary>
        /// Runs one DoEvents first, so a step that is already due is logged before the reply. It
        /// then serializes every logged message with MsgNo at least from_msg_no, joined by "#".
        /// With a log of 1 to 7 and from_msg_no 5, messages 5, 6 and 7 are sent. Entries with code
        /// "PDC" have their CodeMsg set to "" first.
        /// </summary>
        public string srvGetRoomMessage(int from_msg_no)
        {

            string e = "";
            
            Log.w("srvGetRoomMessage room_id=" + room_id.ToString() + "   from_msg_no=" + from_msg_no.ToString(), QE.TRACE_LEVEL_2);
            DoEvents();
            for (int i = 0; i < listMessage.Count; i++)
            {
                if ((listMessage[i].MsgNo >= from_msg_no))
                {
                    MessageStruct m = listMessage[i];
                    if (m.CodeMsg == "PDC") {
                        m.CodeMsg = "";
                    }
                    string s = m.Serialize();
                    if (e.Length > 0) e += "#";
                    e += s;
                }
            }
            return e;
        }
        /// <summary>
        /// Counts seats with a positive user id; auto seats hold negative ids and are not counted.
        /// </summary>
        public int GetNbPlayers()
        {
            int n = 0;
            for (int i= 0; i< 4; i++) { 
                if(Players[i].Id > 0) { 
                    n++;
                }
            }
            return n;
        }
        public int GetGameAdvancement()
        {
            return CG.handNo;
        }
        public int GetPlayerScore(int p)
        {            
            return CG.getPlayerScore(p);
        }
        /// <summary>
        /// Negative ids are auto seats and get nothing. Single mode uses Network; otherwise the
        /// player's address comes from SrvManager.
        /// </summary>
        public void SendStrMsgToPlayer(int user_id, string s) {
            if (user_id < 0) {
                return;
            }
            if (DataManager.isSingleMode) { 
                Network.SendStrMsg(s, QE.PTYPE_P);
            } else { 
                NetworkServer.SendStrMsg(SrvManager.Instance.GetIpPort(user_id), s);
            }
            
        }
        /// <summary>
        /// First positive user id in seat order, or -1 when every seat is automatic.
        /// </summary>
        public int FindNewMasterId()
        {
            for(int i=0; i<4; i++) { 
                if (Players[i].Id > 0) { 
                    return Players[i].Id;
                }
            }
            return -1;
        }
        /// <summary>
        /// Turns the user's seat into an auto seat with id -seat. Logged messages are rewritten to
        /// that id first, while the seat still holds the old one. With nobody left the room pauses
        /// and m.s2 is "O"; otherwise it runs on. A "PDC" message gives the new master and
        /// nickname.
        /// </summary>
        public void DisconnectPlayer(int user_id)
        {
            Log.w("SrvRoom DisconnectPlayer Id=" + user_id.ToString(), QE.TRACE_LEVEL_8); 
            int p = getPlayerNumber(user_id);
            ChangerMsgPlayerId(Players[p - 1].Id, -p);
            Players[p-1].IP_port = "";
            Players[p-1].Id = -p;
            Players[p - 1].NickName = "Auto " + p.ToString();
            MasterId = FindNewMasterId();        
            MessageStruct m = new MessageStruct();
            m.PlayerSender = QE.SERVER_ID;
            m.i1 = user_id;
            m.i2 = -p;
            m.i3 = MasterId;
            m.s1 = Players[p-1].NickName;
            if (GetNbPlayers() == 0)
            {
                isRoomInPause = true;
                m.s2 = "O";
            }
            else 
            {
                isRoomInPause = false;
                m.s2 = "N";
                if (user_id == MasterId) { 
                    for(int i = 0; i < 4; i++) {
                        if (Players[i].Id > 0)
                        {
                            MasterId = Players[i].Id;
                        }
                    }
                }
                m.i3 = MasterId; 
            }
            sendMessage("R", "PDC", m);
        }
        /// <summary>
        /// Replaces one user id with another in every logged message; equal ids are left as they
        /// are.
        /// </summary>
        public void ChangerMsgPlayerId(int old_user_id, int new_user_id)
        {
            if (old_user_id == new_user_id)
            {
                return;
            }
            for (int i = 0; i < listMessage.Count; i++)
            { 
                listMessage[i].ChangerPlayerId(old_user_id, new_user_id);
            }
        }
        void ChangeCurrentPlayerActive(bool b, int p = 0) // p: the player switched, 0 for the current one
        {
            // CurrentPlayerId is refreshed before p is resolved. Nothing is sent when the state is
            // unchanged or the seat is automatic; otherwise the count of turns resets and "P_AUTO"
            // goes out with "Y" or "N".
            CurrentPlayerId = Players[CG.currentPlayer - 1].Id;
            if (p == 0) p = CG.currentPlayer;
            if(isPlayerActive[p-1] == b || Players[p - 1].Id < 0) { 
                return;
            }                

            Log.w(">>> Srv ChangeCurrentPlayerActive CP=" + p.ToString() + " Active="+b.ToString(), QE.TRACE_LEVEL_3);
            isPlayerActive[p - 1] = b;
            NbTimeNotActive[p - 1] = 0;
            MessageStruct m = new MessageStruct();
            m.PlayerSender = QE.SERVER_ID;
            m.i1 = Players[p - 1].Id;
            m.s1 = (b) ? "Y" : "N";
            sendMessage(QE.PTYPE_R, "P_AUTO", m);     
        }
    }
}
