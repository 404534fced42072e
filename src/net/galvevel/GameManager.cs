/*
 * Runs one card game on the screen and sends the local player's moves back to the room that runs
 * it. In solo play a local SrvRoom is stepped every frame. Online, the server is polled on a timer
 * for every room message from nextMsgNo on. Each frame, DoReceivedMessages takes the player and
 * room messages out of Network.listReceivedMessage, drops online repeats through isNewRoomMessage,
 * and passes each one to DoMsgGame. Its handlers move the shared CardManager objects of
 * Deck.Instance between the deck, the PlayerHand.Instance hands, the table and the trick piles.
 * Room seats are turned into screen seats by ScreenSeat, which depends on localSeat, so localSeat
 * must be right before any seat is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel
{
    /// <summary>
    /// Game scene controller. Solo: the room (SrvRoom) runs here with three bots and the local
    /// player at seat 4. Online: the room runs on the server, which is asked for the messages not
    /// yet seen (GARM). Either way the room's messages are played on the screen in order, and the
    /// player's moves go to the room with Dest "S".
    /// Seats on this screen are 1 to 4, 4 being the local player; the room's seats are turned so
    /// that his seat is 4 here.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        // Singleton
        public static GameManager Instance;

        // Solo: the room run on this device
        public SrvRoom srvRoom;

        /// <summary>
        /// Reset to "C" for the 400 game and to empty for the others at each HB, then overwritten
        /// by the BE's s2 even when the bids are refused.
        /// </summary>
        [HideInInspector]
        public string Tarneeb = "";             // trump suit: chosen in the Bid panel, then given by BE

        [HideInInspector]
        public bool isLeekhaGiftTime;           // Leekha: cards are passed, from the first BYT/BPB to BE

        /// <summary>
        /// onCardSelected and onDeckClicked clear it before sending, so a second tap can't send a
        /// second move before the room answers.
        /// </summary>
        [HideInInspector]
        public bool isPlayCardAllowed;          // the local player may play, from his PYT to his card

        [SerializeField] GameObject[] GO_TablePlayers;  // where the card of each seat lands
        [SerializeField] GameObject GO_Table;           // UNO pile
        [SerializeField] GameObject[] GO_WinnedCards;   // where the tricks of each seat go
        [SerializeField] Text[] GO_ScoreText;
        [SerializeField] Text GO_GameInfoText;
        [SerializeField] Image GO_TarneebImage;
        [SerializeField] GameObject GO_GameOverPanel;

        /// <summary>
        /// Id of the local player; getPlayerNumber matches ids against it, so seat 4 is found
        /// through it.
        /// </summary>
        int localId;
        int localSeat = 4;                      // the local player's seat in the room
        int[] seatIds = new int[4];             // player id of each seat of the room
        /// <summary>
        /// Hand number of the last HB; isNewRoomMessage only takes the HE of this hand while
        /// waiting, and ShowGameInfo shows it.
        /// </summary>
        int handNo;
        int trickNoToPlay;                      // trick of the PYT, sent back with the card
        /// <summary>
        /// Moves forward past each accepted message: with nextMsgNo 5, a message numbered 4 is
        /// dropped, and one numbered 7 is taken and sets it to 8.
        /// </summary>
        int nextMsgNo = 1;                      // online: first room message not yet played
        int unoCardsToPick;                     // UNO: the +2 and +4 played since the last draw
        bool isWaitingHandEnd;                  // online: the room numbers its messages from 1 again at HE
        /// <summary>
        /// Seconds since the last GARM; it keeps growing while offline, so the next ask goes out on
        /// the first connected frame.
        /// </summary>
        float askMessagesDelay;

        //================================================ Awake ============
        void Awake()
        {
            // Set in Awake so other objects' Start methods can already reach this instance; Config
            // and Log are set up here, before Start logs anything.
            Instance = this;
            Config.init();
            Log.Init();
        }

        //================================================ Start ============
        void Start()
        {
            // Keeps the screen on for the whole game, since play only moves forward while Update
            // runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            ProfileManager.init();
            // Cleared so nothing played before the first batch is taken as the last event of a
            // batch.
            DataManager.isLastEvent = false;
            isLeekhaGiftTime = false;
            isPlayCardAllowed = false;
            if (GO_GameOverPanel != null)
            {
                GO_GameOverPanel.SetActive(false);
            }
            ShowGameInfo();

            if (DataManager.isSingleMode)
            {
                StartSingleGame();
            }
            else
            {
                StartOnlineGame();
            }
        }

        // Solo: three bots (-1..-3) and the local player at seat 4
        void StartSingleGame()
        {
            // A profile id of 0 or less becomes 1, so the local player's id stays positive and
            // can't match the bot ids -1 to -3 in getPlayerNumber.
            localId = ProfileManager.player.profile.Id > 0 ? ProfileManager.player.profile.Id : 1;
            string nickName = ProfileManager.player.profile.NickName != "" ? ProfileManager.player.profile.NickName : "Player";
            DataManager.Masterplayer_id = localId;

            srvRoom = new SrvRoom(DataManager.typeGame);
            string n1 = Auto.GetRandomNickname("M");
            string n2 = Auto.GetRandomNickname("F");
            string n3 = Auto.GetRandomNickname("M");
            srvRoom.SetPlayerId(-1, -2, -3, localId, n1, n2, n3, nickName);

            // With localSeat 4, ScreenSeat(k) is k, so the SetSeat calls below put each bot on
            // screen seat 1 to 3 and the local player on 4.
            localSeat = 4;
            SetSeat(1, -1, n1, Auto.GetRandomRobotImageName("M"));
            SetSeat(2, -2, n2, Auto.GetRandomRobotImageName("F"));
            SetSeat(3, -3, n3, Auto.GetRandomRobotImageName("M"));
            SetSeat(4, localId, nickName, ProfileManager.player.profile.PlayerAvatarFileName);
            Log.w("Solo game " + DataManager.gameNames[(int)DataManager.typeGame] + ": " + n1 + ", " + n2 + ", " + n3 + " and " + nickName, 2);

            // The room sends its first messages only after this start event; in solo, the master
            // is the local player set just above.
            SendToRoom(new MessageStruct { CodeMsg = Consts.EV_START_GAME });
        }

        // Online: the seats come with the room joined (LRJ), the messages from the server
        void StartOnlineGame()
        {
            localId = ProfileManager.player.profile.Id;
            PlayerRoomData room = new PlayerRoomData();
            // If the room data doesn't deserialize, no seat is drawn and localSeat stays 4.
            if (room.DeSerialize(DataManager.GameParam))
            {
                // localSeat is found first because every SetSeat below turns its room seat through
                // ScreenSeat, which uses it; if the local id isn't in the list, localSeat stays 4.
                for (int k = 0; k < 4; k++)
                {
                    if (room.PlayerIds[k] == localId)
                    {
                        localSeat = k + 1;
                    }
                }
                for (int k = 0; k < 4; k++)
                {
                    SetSeat(k + 1, room.PlayerIds[k], room.Nicknames[k], room.AvatarNames[k]);
                }
            }
            // A new scene starts reading the room's list from its first message.
            nextMsgNo = 1;
            isWaitingHandEnd = false;
            Log.w("Online game room=" + ProfileManager.room_id + " seat=" + localSeat + " started=" + DataManager.isGameStarted, 2);

            // The master starts the room's game
            if (!DataManager.isGameStarted && DataManager.Masterplayer_id == localId)
            {
                SendToRoom(new MessageStruct { CodeMsg = Consts.EV_START_GAME });
            }
        }

        //================================================ Update ============
        void Update()
        {
            ProfileManager.Update();

            if (DataManager.isSingleMode)
            {
                // The solo room gets the frame time so its timers and bot moves go forward; its
                // messages are read below like the server's.
                srvRoom.DoEvents(Time.deltaTime);
            }
            else
            {
                AskRoomMessages();
            }

            // Runs in both modes after the room or the server has had its turn this frame.
            DoReceivedMessages();
        }

        // Online: asks the room for the messages from the next number on
        void AskRoomMessages()
        {
            askMessagesDelay += Time.deltaTime;
            // An ask goes out at most once every NetworkDelay seconds and only while connected.
            if (askMessagesDelay < DataManager.NetworkDelay || !Network.isConnected())
            {
                return;
            }
            askMessagesDelay = 0;
            // i1 asks for every message from nextMsgNo on, so a message lost in one answer comes
            // again in the next.
            SendToRoom(new MessageStruct { CodeMsg = Consts.EV_ASK_RESEND_MSG, i1 = nextMsgNo });
        }

        // Takes the game messages (P and R) out of the received list and plays them in order
        void DoReceivedMessages()
        {
            List<MessageStruct> list = new List<MessageStruct>();
            for (int i = 0; i < Network.listReceivedMessage.Count; i++)
            {
                MessageStruct m = new MessageStruct();
                // Messages that fail to deserialize, or that are not for a player or a room, stay
                // in the shared list for other readers.
                if (!m.DeSerialize(Network.listReceivedMessage[i]) || (m.Dest != QE.PTYPE_P && m.Dest != QE.PTYPE_R))
                {
                    continue;   // left to ProfileManager
                }
                // Game messages leave the list even when isNewRoomMessage drops them, so a repeat
                // is never read twice; i-- keeps the loop on the next element after the removal.
                Network.listReceivedMessage.RemoveAt(i);
                i--;
                // Solo messages need no number check; online ones must pass isNewRoomMessage,
                // which also moves nextMsgNo.
                if (DataManager.isSingleMode || isNewRoomMessage(m))
                {
                    list.Add(m);
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Sounds, timers and animations are for the last one only
                DataManager.isLastEvent = (i == list.Count - 1);
                // Messages are played in the order they were received.
                DoMsgGame(list[i]);
            }
        }

        // Online: a message is played once; the room starts again from 1 at its HE
        bool isNewRoomMessage(MessageStruct m)
        {
            if (m.CodeMsg == Consts.EV_PLAYER_CONNECT || m.CodeMsg == Consts.EV_PLAYER_DISCONNECT)
            {
                return true;    // a seat changing hands, sent by the server when it happens, outside the room's numbering
            }
            // After the last trick, every message is dropped until the HE of the current hand
            // comes; that HE clears the wait, and nextMsgNo then follows its MsgNo.
            if (isWaitingHandEnd)
            {
                if (m.CodeMsg != Consts.EV_HAND_END || m.handNo != handNo)
                {
                    return false;   // the HE of the hand before heads the room's list until this hand ends
                }
                isWaitingHandEnd = false;
            }
            else if (m.MsgNo < nextMsgNo)
            {
                return false;
            }
            nextMsgNo = m.MsgNo + 1;
            // Trick 13 is the last of a 13-card hand, so the HE comes next.
            if (m.CodeMsg == Consts.EV_TRICK_END && m.trickNo == 13)
            {
                // Called here, after nextMsgNo was set, so the reset to 1 done in WaitHandEnd
                // wins.
                WaitHandEnd();
            }
            return true;
        }

        void WaitHandEnd()
        {
            // Solo messages are not numbered, so only online play waits.
            if (!DataManager.isSingleMode)
            {
                isWaitingHandEnd = true;
                nextMsgNo = 1;
            }
        }

        void SendToRoom(MessageStruct m)
        {
            // Every field set here overwrites the caller's, so callers set only the code and the
            // move's own fields; -99 is the target of every move sent.
            m.RoomId = ProfileManager.room_id;
            m.Dest = "S";
            m.PlayerSender = localId;
            m.PlayerTarget = -99;
            Network.SendMsg(m);
        }

        //================================================ DoMsgGame ============
        void DoMsgGame(MessageStruct m)
        {
            Log.w("Game msg " + Consts.GetName(m.CodeMsg) + " no=" + m.MsgNo, 1);
            // Codes not listed here are ignored.
            switch (m.CodeMsg)
            {
                case Consts.EV_NEW_GAME:
                    NewGame();
                    break;
                case Consts.EV_HAND_BEGIN:
                    HandBegin(m);
                    break;
                case Consts.EV_CARD_DISTRIBUTION:
                    CardDistribution(m);
                    break;
                case Consts.EV_BID_YOUR_TIME_TO:
                    BidYourTime(m);
                    break;
                case Consts.EV_BID_PLAYER_BID:
                    PlayerBid(m);
                    break;
                case Consts.EV_BID_END:
                    BidEnd(m);
                    break;
                case Consts.EV_PLAYER_YOUR_TIME_TO_PLAY:
                    PlayerYourTime(m);
                    break;
                case Consts.EV_PLAYER_PLAY_CARD:
                    PlayerPlayCard(m);
                    break;
                case Consts.EV_TRICK_END:
                    TrickEnd(m);
                    break;
                case Consts.EV_HAND_END:
                    HandEnd(m);
                    break;
                case Consts.EV_SEND_PICKED_CARD:
                    PickedCard(m);
                    break;
                case Consts.EV_UNO_CHANGE_ORIENTATION:
                    Log.w("UNO: the play turns the other way (" + m.i1 + ")", 3);
                    SoundManager.Instance.play(22);
                    break;
                case Consts.EV_UNO_CHANGE_COLOR:
                    Log.w("UNO: " + SeatName(getPlayerNumber(m.PlayerTarget)) + " changes the colour", 3);
                    SoundManager.Instance.play(22);
                    break;
                case Consts.EV_CARD_FROM_TABLE_TO_DECK:
                    // The card goes back under the deck object, out of the table.
                    getEntityById(m.s1).ChangeParent(Deck.Instance.gameObject, "deck");
                    break;
                case Consts.EV_PLAYER_AUTO:
                    // s1 "Y" means the player takes his seat back; any other value means the seat
                    // is played for him.
                    Log.w(SeatName(getPlayerNumber(m.i1)) + (m.s1 == "Y" ? " plays again" : " is played automatically"), 3);
                    break;
                case Consts.EV_PLAYER_CONNECT:
                case Consts.EV_PLAYER_DISCONNECT:
                    SeatChanged(m);
                    break;
                case Consts.EV_ROOM_MSG_EMOJ:
                    MenuBar.Instance.PlayEmojMessage(m.i1, m.PlayerSender, m.PlayerTarget);
                    break;
                case Consts.EV_ROOM_MSG_TXT:
                    MenuBar.Instance.PlayTextMessage(m.i1, m.PlayerSender, m.PlayerTarget);
                    break;
                case Consts.EV_ROOM_MSG_CHAT:
                    MenuBar.Instance.PlayChatMessage(m.s1, m.PlayerSender, m.PlayerTarget);
                    break;
            }
        }

        void NewGame()
        {
            Log.w("======== New game " + DataManager.gameNames[(int)DataManager.typeGame], 8);
            if (GO_GameOverPanel != null)
            {
                GO_GameOverPanel.SetActive(false);
            }
        }

        void HandBegin(MessageStruct m)
        {
            handNo = m.handNo;
            // The 400 game has a fixed trump, so it is shown from the start of the hand; other
            // games show theirs only after BE.
            Tarneeb = (DataManager.typeGame == GameCode.gameCoeur) ? "C" : "";
            isLeekhaGiftTime = false;
            isPlayCardAllowed = false;
            // i1 is a room seat, so it is turned through ScreenSeat, not looked up by id.
            Log.w("======== Hand " + handNo + " begins, first player " + SeatName(ScreenSeat(m.i1)), 8);
            ShowScores(m.x);
            ShowGameInfo();
            // Game stats are counted once per game, at the start of its first hand.
            if (handNo == 1)
            {
                ProfileManager.AddGameStats(true);
            }
        }

        void CardDistribution(MessageStruct m)
        {
            // A new deal starts with no +2 or +4 owed.
            unoCardsToPick = 0;
            // All cards back to the deck, then each seat's list into its hand
            for (int i = 0; i < Deck.Instance.cardInfo.Count; i++)
            {
                CardManager card = Deck.Instance.cardInfo[i];
                card.isSelectedCard = false;
                card.isBestCard = false;
                card.ChangeParent(Deck.Instance.gameObject, "deck");
            }

            // i1 to i4 and s1 to s4 are the ids and cards of room seats 1 to 4.
            int[] ids = { m.i1, m.i2, m.i3, m.i4 };
            string[] decks = { m.s1, m.s2, m.s3, m.s4 };
            // localSeat is found again from the ids before any seat is turned, in case the local
            // player's room seat changed.
            for (int k = 1; k <= 4; k++)
            {
                if (ids[k - 1] == localId)
                {
                    localSeat = k;
                }
            }
            for (int k = 1; k <= 4; k++)
            {
                int seat = ScreenSeat(k);
                // A new id on the seat keeps the name and avatar shown there and only changes the
                // id and tag.
                if (PlayerHand.Instance[seat - 1].userId != ids[k - 1])
                {
                    SetSeat(k, ids[k - 1], PlayerHand.Instance[seat - 1].playerName, PlayerHand.Instance[seat - 1].AvatarName);
                }

                List<string> cards = CardList(decks[k - 1]);
                string faceUpCard = "";
                // k is the room seat here, not the screen seat: with the list "a:b:c", the hand
                // gets a and b and c goes face up on the pile.
                if (DataManager.typeGame == GameCode.gameUno && k == 4 && cards.Count > 0)
                {
                    // UNO: the last card of seat 4's list is the face-up card
                    faceUpCard = cards[cards.Count - 1];
                    cards.RemoveAt(cards.Count - 1);
                }

                // syncHand gets the list without the face-up card.
                PlayerHand.Instance[seat - 1].syncHand(cards);
                Log.w("Deal " + SeatName(seat) + ": " + string.Join(" ", cards), 3);

                if (faceUpCard != "")
                {
                    getEntityById(faceUpCard).ChangeParent(GO_Table, "table");
                    Log.w("Face-up card: " + faceUpCard, 3);
                }
            }
        }

        void BidYourTime(MessageStruct m)
        {
            // The seat comes from the player's id, not from a room seat.
            int seat = getPlayerNumber(m.PlayerTarget);
            PlayerHand.Instance[seat - 1].ActiveTimer(true, m.i3);
            switch (DataManager.typeGame)
            {
                case GameCode.gameCoeur:
                case GameCode.gameTarneeb:
                    // s1: first seat's id then the bids of seats 1 to 4
                    string[] s = m.s1.Split(new string[] { QE.CHX_2PTS }, StringSplitOptions.None);
                    int[] bids = new int[4];
                    for (int i = 0; i < 4 && i + 1 < s.Length; i++)
                    {
                        int.TryParse(s[i + 1], out bids[i]);
                    }
                    Log.w(SeatName(seat) + " to bid (best " + m.i1 + ", min " + m.i2 + ")", 3);
                    // Called for every seat, not only the local one.
                    Bid.Instance.bidChoiceBegin(m.PlayerTarget, m.i1, m.playerOrder, bids, m.s2, m.i2, m.s2);
                    break;
                case GameCode.gameUno:
                    break;
                default:
                    // Every game other than the bid games and UNO passes three cards here, and the
                    // gift time lasts until BE.
                    isLeekhaGiftTime = true;
                    Log.w(SeatName(seat) + " chooses three cards to pass (" + m.s4 + ")", 3);
                    if (seat == 4)
                    {
                        PlayerHand.Instance[3].deSelectAll();
                        // markValid("") comes before markBestCard, so only the best-card hint from
                        // s1 is shown on the cleared hand.
                        PlayerHand.Instance[3].markValid("");
                        if (DataManager.markBestCard)
                        {
                            PlayerHand.Instance[3].markBestCard(m.s1);
                        }
                        LeekhaGift.Instance.giftChoiceBegin();
                    }
                    break;
            }
        }

        void PlayerBid(MessageStruct m)
        {
            int seat = getPlayerNumber(m.PlayerTarget);
            PlayerHand.Instance[seat - 1].ActiveTimer(false, 0);
            switch (DataManager.typeGame)
            {
                case GameCode.gameCoeur:
                case GameCode.gameTarneeb:
                    // A bid of 0 or less is logged as a pass; only bids of 2 and up play a sound.
                    Log.w("Bid " + SeatName(seat) + ": " + (m.i1 > 0 ? m.i1.ToString() : "pass"), 3);
                    if (seat == 4)
                    {
                        Bid.Instance.BidShow(false);
                    }
                    if (m.i1 >= 2)
                    {
                        SoundManager.Instance.PlayBid(m.i1);
                    }
                    ShowScores(m.x);
                    break;
                case GameCode.gameUno:
                    break;
                default:
                    // The three cards given leave the hand and wait face down on the table
                    isLeekhaGiftTime = true;
                    // s1 to s3 are the three cards given; each leaves the hand and is put on the
                    // giver's table spot.
                    string[] gifts = { m.s1, m.s2, m.s3 };
                    for (int i = 0; i < 3; i++)
                    {
                        PlayerHand.Instance[seat - 1].removeFromHand(gifts[i], 0);
                        getEntityById(gifts[i]).ChangeParent(GO_TablePlayers[seat - 1], "table");
                    }
                    Log.w("Gift " + SeatName(seat) + ": " + (seat == 4 ? string.Join(" ", gifts) : "3 cards"), 3);
                    // Only the local player's gift closes the gift panel, and isGiftConfirmed is
                    // set before giftChoiceEnd runs.
                    if (seat == 4)
                    {
                        LeekhaGift.isGiftConfirmed = true;
                        LeekhaGift.Instance.giftChoiceEnd();
                    }
                    break;
            }
        }

        void BidEnd(MessageStruct m)
        {
            Tarneeb = m.s2;
            ShowScores(m.x);
            // Any s1 other than "O" means no deal: the return skips both the card passing and
            // ShowGameInfo.
            if (m.s1 != "O")
            {
                Log.w("Bids refused: new deal", 3);
                return;
            }

            if (isLeekhaGiftTime)
            {
                // s3: "card:target id:" for each card given
                string[] s = m.s3.Split(new string[] { QE.CHX_2PTS }, StringSplitOptions.None);
                // Pairs are read while both fields exist, so a trailing separator is ignored:
                // "c1:5:c2:7:" splits into five fields, and i stops at 4 after the pairs (c1, 5)
                // and (c2, 7).
                for (int i = 0; i + 1 < s.Length; i += 2)
                {
                    int target = 0;
                    int.TryParse(s[i + 1], out target);
                    int seat = getPlayerNumber(target);
                    CardManager card = getEntityById(s[i]);
                    // Cards for the local player wait on the gift object and reach his hand
                    // through passGiftFromDepotToPlayer; other seats take theirs directly.
                    if (seat == 4)
                    {
                        card.ChangeParent(LeekhaGift.Instance.gameObject, "table");
                    }
                    else
                    {
                        PlayerHand.Instance[seat - 1].TakeCard(card, 0);
                    }
                }
                Log.w("Cards received: " + LeekhaGift.Instance.passGiftFromDepotToPlayer(), 3);
                isLeekhaGiftTime = false;
                // Every hand is rearranged once, after all the gift cards have moved.
                for (int i = 0; i < 4; i++)
                {
                    PlayerHand.Instance[i].HandArrange();
                }
            }
            else
            {
                Log.w("Bidding over, trump " + Tarneeb, 3);
            }
            ShowGameInfo();
        }

        void PlayerYourTime(MessageStruct m)
        {
            int seat = getPlayerNumber(m.PlayerTarget);
            PlayerHand.Instance[seat - 1].ActiveTimer(true, m.i3);
            Log.w(SeatName(seat) + " to play (trick " + m.trickNo + ")", 3);
            // Only the local player's turn marks cards and opens play; other seats just get their
            // timer.
            if (seat != 4)
            {
                return;
            }
            isLeekhaGiftTime = false;
            trickNoToPlay = m.trickNo;
            // markValid runs first; the UNO block below then overwrites each card's mark when the
            // card to answer is a penalty card.
            PlayerHand.Instance[3].markValid(m.s2);
            if (DataManager.typeGame == GameCode.gameUno && CardGameRules52.isUnoPenaltyCard(m.s2))
            {
                foreach (CardManager card in PlayerHand.Instance[3].hand)
                {
                    card.isValidCard = CardGameRules52.isUnoPenaltyPlayable(m.s2, card.cardCod);
                    card.updateCardImage();
                }
            }
            if (DataManager.markBestCard)
            {
                PlayerHand.Instance[3].markBestCard(m.s1);
            }
            PlayerHand.Instance[3].ActiveZoom(true);
            Overlay.Show(I18n.Translate("YourTurn"), 4);
            // Set last, after the marks, so no card can be played before its valid mark is set.
            isPlayCardAllowed = true;
        }

        void PlayerPlayCard(MessageStruct m)
        {
            int seat = getPlayerNumber(m.PlayerTarget);
            PlayerHand hand = PlayerHand.Instance[seat - 1];
            hand.ActiveTimer(false, 0);
            if (seat == 4)
            {
                // The local player's turn ends when the room confirms his card, not when he taps
                // it.
                isPlayCardAllowed = false;
                hand.unmark();
                hand.ActiveZoom(false);
            }
            isLeekhaGiftTime = false;
            hand.removeFromHand(m.s1, m.i1);
            // In UNO every card goes on the shared pile; in the other games it goes to the
            // player's own spot.
            getEntityById(m.s1).ChangeParent(DataManager.typeGame == GameCode.gameUno ? GO_Table : GO_TablePlayers[seat - 1], "table");
            Log.w("Card " + SeatName(seat) + ": " + m.s1, 3);
            if (DataManager.typeGame == GameCode.gameUno)
            {
                // Adds up while +2 and +4 cards follow each other: a +2 then a +4 makes 6, which
                // onDeckClicked asks for.
                unoCardsToPick += CardGameRules52.getUnoCardsToPick(m.s1);
            }

            // An UNO hand ends with an empty hand rather than at trick 13, so the wait for HE
            // starts here.
            if (DataManager.typeGame == GameCode.gameUno && hand.hand.Count == 0)
            {
                WaitHandEnd();
            }
        }

        void TrickEnd(MessageStruct m)
        {
            // PlayerTarget is the winner's seat in the room, i2 his id
            int seat = getPlayerNumber(m.i2);
            string[] played = { m.s1, m.s2, m.s3, m.s4 };
            for (int i = 0; i < 4; i++)
            {
                // Cards not found are skipped.
                CardManager card = getEntityById(played[i]);
                if (card != null)
                {
                    card.ChangeParent(GO_WinnedCards[seat - 1], "WinnedCard");
                }
            }
            Log.w("Trick " + m.trickNo + " won by " + SeatName(seat) + " (+" + m.i1 + ")", 3);
            // i4 equal to 1 plays the extra sound for this trick.
            if (m.i4 == 1)
            {
                SoundManager.Instance.play(25);
            }
            ShowScores(m.x);
        }

        void HandEnd(MessageStruct m)
        {
            for (int i = 0; i < 4; i++)
            {
                PlayerHand.Instance[i].ActiveTimer(false, 0);
            }
            isPlayCardAllowed = false;
            ShowScores(m.x);

            // s1: "id:score:rank:winner" of each player, best first
            string[] a = m.s1.Split(new string[] { DataManager.MSG_SEP_PLAYER }, StringSplitOptions.None);
            // Stays 4 if the local player isn't in the list.
            int position = 4;
            bool isPartnerWinner = false;
            string log = "";
            for (int i = 0; i < a.Length; i++)
            {
                SortedScore s = default(SortedScore);
                s.DeSerialize(a[i]);
                int seat = getPlayerNumber(s.player_id);
                // Players not seated here are skipped.
                if (seat == 0)
                {
                    continue;
                }
                PlayerHand.Instance[seat - 1].rank = s.rank;
                PlayerHand.Instance[seat - 1].isWinner = s.isWinner == "O";
                if (seat == 4)
                {
                    position = s.rank;
                }
                // Screen seat 2 is two seats after the local player.
                if (seat == 2)
                {
                    isPartnerWinner = s.isWinner == "O";
                }
                log += " " + SeatName(seat) + "=" + s.score + " (" + s.rank + ")";
            }
            Log.w("======== Hand " + handNo + " over, scores:" + log, 8);

            // s2 "O" ends the game, and i2 is the winner's id.
            if (m.s2 == "O")
            {
                string winner = SeatName(getPlayerNumber(m.i2));
                Log.w("======== GAME OVER, winner " + winner, 8);
                if (GO_GameOverPanel != null)
                {
                    GO_GameOverPanel.SetActive(true);
                    GO_GameOverPanel.transform.Find("Text").gameObject.GetComponent<Text>().text = I18n.Translate("GameOver") + "\n" + winner;
                }
                // Sound 25 when the local player ranks first, 22 otherwise; the stats then get his
                // rank and the win mark of seat 2.
                SoundManager.Instance.play(position == 1 ? 25 : 22);
                ProfileManager.AddGameStats(false, position, isPartnerWinner);
            }
        }

        // UNO: a card drawn
        void PickedCard(MessageStruct m)
        {
            // i1 is the id of the player who draws.
            int seat = getPlayerNumber(m.i1);
            if (seat == 4)
            {
                isPlayCardAllowed = false;
            }
            // Any draw pays what was owed, so the next draw asks for one card again.
            unoCardsToPick = 0;
            PlayerHand.Instance[seat - 1].ActiveTimer(false, 0);
            PlayerHand.Instance[seat - 1].TakeCard(getEntityById(m.s1), 0);
            PlayerHand.Instance[seat - 1].HandArrange();
            Log.w(SeatName(seat) + " draws " + (seat == 4 ? m.s1 : "a card"), 3);
        }

        // A seat changes hands, told by the server as it happens: i2 (named s1) takes the seat of i1,
        // a bot a leaver's (PDC) or a player a bot's (PC, his avatar in s3)
        void SeatChanged(MessageStruct m)
        {
            // A seat not shown here is ignored.
            int seat = getPlayerNumber(m.i1);
            if (seat == 0)
            {
                return;
            }
            // The room's master can change with the seat, so i3 replaces it every time.
            DataManager.Masterplayer_id = m.i3;
            // A bot, with an id of 0 or less, gets the "Auto" avatar; a joining player gets his
            // own from s3.
            PlayerHand.Instance[seat - 1].SetPlayerTag(seat, m.s1, m.i2, m.i2 > 0 ? m.s3 : "Auto");
            for (int k = 0; k < 4; k++)
            {
                // seatIds is kept in line with the tag; the screen seat doesn't move, since
                // ScreenSeat depends only on localSeat.
                if (seatIds[k] == m.i1)
                {
                    seatIds[k] = m.i2;
                }
            }
            Log.w(SeatName(seat) + " takes the seat of player " + m.i1, 3);
        }

        //================================================ Player's moves ============

        /// <summary>
        /// A card of the local player chosen: during the Leekha gift it is (un)selected, otherwise it
        /// is played if it is his turn and the card follows the rules.
        /// </summary>
        public void onCardSelected(CardManager card)
        {
            // Only cards in the local player's hand react.
            if (card == null || card.player_no != 4)
            {
                return;
            }

            if (isLeekhaGiftTime)
            {
                // Taps during the gift time mark cards only while the gift panel is shown, and are
                // never sent to the room.
                if (LeekhaGift.isVisible)
                {
                    PlayerHand.Instance[3].markSelectedCard(card.cardCod);
                }
                return;
            }

            if (!isPlayCardAllowed)
            {
                Log.w("onCardSelected " + card.cardCod + ": not your turn", 5);
                return;
            }

            if (!PlayerHand.Instance[3].isValidCard(card.cardCod))
            {
                Log.w("onCardSelected " + card.cardCod + ": card not valid", 5);
                Overlay.Show(I18n.Translate("CardNotValid"), 3);
                return;
            }

            // The card stays in the hand until the room sends back the play; the trick number of
            // the PYT goes with it.
            isPlayCardAllowed = false;
            Log.w("Playing " + card.cardCod, 2);
            SendToRoom(new MessageStruct { CodeMsg = Consts.EV_PLAYER_PLAY_CHOOSE_CARD, s1 = card.cardCod, trickNo = trickNoToPlay });
        }

        // UNO: the player draws instead of playing: one card, or the +2 and +4 played on him
        public void onDeckClicked()
        {
            // Only an UNO turn of the local player can draw.
            if (DataManager.typeGame != GameCode.gameUno || !isPlayCardAllowed)
            {
                return;
            }
            isPlayCardAllowed = false;
            // Asks for at least one card: nothing owed gives 1, a +2 and a +4 give 6.
            SendToRoom(new MessageStruct { CodeMsg = Consts.EV_PLAYER_ASK_PICK_CARD, i1 = Math.Max(1, unoCardsToPick) });
        }

        //================================================ Seats and cards ============

        public CardManager getEntityById(string id)
        {
            // Linear search of the deck by code; null when no card has this code.
            for (int i = 0; i < Deck.Instance.cardInfo.Count; i++)
            {
                if (Deck.Instance.cardInfo[i].entityId == id)
                {
                    return Deck.Instance.cardInfo[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Seat 1 to 4 of this player on this screen (4 is the local player), 0 if he is not here.
        /// </summary>
        public int getPlayerNumber(int userId)
        {
            // Searches by id over the four hands; 0 also when the id is on none of them.
            for (int i = 0; i < 4; i++)
            {
                if (PlayerHand.Instance[i] != null && PlayerHand.Instance[i].userId == userId)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        // Screen seat of a room seat: the local player's is 4, the next one 1
        int ScreenSeat(int roomSeat)
        {
            // +7 keeps the left side from going negative: with localSeat 2, room seat 2 gives 4,
            // seat 3 gives 1, seat 4 gives 2 and seat 1 gives 3.
            return ((roomSeat - localSeat + 7) % 4) + 1;
        }

        void SetSeat(int roomSeat, int id, string nickName, string avatar)
        {
            // seatIds is kept by room seat, the tag by screen seat.
            seatIds[roomSeat - 1] = id;
            int seat = ScreenSeat(roomSeat);
            PlayerHand.Instance[seat - 1].SetPlayerTag(seat, nickName, id, avatar);
        }

        string SeatName(int seat)
        {
            // Seat 0, for a player not found, reads "?" instead of indexing out of range.
            if (seat < 1 || seat > 4)
            {
                return "?";
            }
            // Seat 2 with the name "Ana" reads "2.Ana".
            return seat.ToString() + "." + PlayerHand.Instance[seat - 1].playerName;
        }

        static List<string> CardList(string s)
        {
            List<string> list = new List<string>();
            // Empty parts are dropped and null reads as an empty list.
            foreach (string c in (s ?? "").Split(new string[] { QE.CHX_2PTS }, StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(c);
            }
            return list;
        }

        // x: first id, tricks 1-4, scores 1-4, bids 1-4, ... (room seats)
        void ShowScores(string x)
        {
            // Fields: 0 first id, 1 to 4 tricks, 5 to 8 scores, 9 to 12 bids, all by room seat;
            // fewer than 13 fields change nothing.
            string[] a = (x ?? "").Split(new string[] { QE.CHX_2PTS }, StringSplitOptions.None);
            if (a.Length < 13)
            {
                return;
            }
            for (int k = 1; k <= 4; k++)
            {
                int seat = ScreenSeat(k);
                // A score that fails to parse sets the hand's score to 0.
                int.TryParse(a[4 + k], out PlayerHand.Instance[seat - 1].score);
                string s = a[4 + k];
                // In the bid games, a score "120" with 3 tricks and a bid of 5 shows "120 (3/5)";
                // a bid of "0" shows the score alone.
                if ((DataManager.typeGame == GameCode.gameCoeur || DataManager.typeGame == GameCode.gameTarneeb) && a[8 + k] != "0")
                {
                    s += " (" + a[k] + "/" + a[8 + k] + ")";
                }
                if (GO_ScoreText != null && seat - 1 < GO_ScoreText.Length)
                {
                    GO_ScoreText[seat - 1].text = s;
                }
            }
        }

        void ShowGameInfo()
        {
            if (GO_GameInfoText != null)
            {
                GO_GameInfoText.text = DataManager.gameNames[(int)DataManager.typeGame] + "  " + handNo + (Tarneeb != "" ? "  " + Tarneeb : "");
            }
            // An empty trump leaves the last sprite on the image.
            if (GO_TarneebImage != null && Tarneeb != "")
            {
                GO_TarneebImage.sprite = Ref.Instance.GetTarneebG(Tarneeb);
            }
        }
    }
}
