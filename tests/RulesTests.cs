/*
 * Plays whole games through SrvRoom with four bot seats and checks every message the room emits
 * against a hand model the test keeps from the deal, gifts, plays and draws. The tests then drive
 * CardGameRules52 directly for trick winners, playable cards, deals, scoring and jackpots. Drive
 * is the shared loop: it ticks the room and hands each new message to a handler until the handler
 * returns true. DataManager.typeGame and isSingleMode are static, so they are set before each room
 * or rules object is built. Rules reaches the room's private CG field through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using net.galvevel;
using Xunit;

// The rules (CardGameRules52) as SrvRoom runs them: whole games with four bots, checked from the
// room's own messages, then the rules the games rest on.
public class RulesTests
{
    /// <summary>
    /// Sets the static game type and mode before constructing the room, then seats the four ids in
    /// order and starts play with a "GS" message. Bot tests pass -1..-4, so the seat of any message
    /// is minus its player id.
    /// </summary>
    static SrvRoom NewRoom(GameCode g, params int[] ids)
    {
        DataManager.typeGame = g;
        DataManager.isSingleMode = true;   // no GameManager: the local messages are dropped, the room keeps them
        SrvRoom r = new SrvRoom(g);
        r.SetPlayerId(ids[0], ids[1], ids[2], ids[3], "a", "b", "c", "d");
        r.DoMsgGame(new MessageStruct { CodeMsg = "GS" });
        return r;
    }

    // One room event a tick; every new message goes to f until f says the run is over.
    static void Drive(SrvRoom r, Func<MessageStruct, bool> f)
    {
        // l starts null so the first tick adopts the room's list; the comparison is by reference,
        // so when the room swaps in a new list object, seen drops to 0 and that list is read from
        // its start.
        List<MessageStruct> l = null;
        int seen = 0;
        // Caps the run at 400000 ticks; a handler that never returns true ends in the failure
        // below.
        for (int t = 0; t < 400000; t++)
        {
            r.DoEvents(100);
            if (r.listMessage != l)
            {
                l = r.listMessage;
                seen = 0;
            }
            while (seen < l.Count)
            {
                // seen is advanced before f runs, so no message is handed over twice, even when f
                // ends the run.
                if (f(l[seen++])) return;
            }
        }
        Assert.Fail("the game never ended");
    }

    static CardGameRules52 Rules(SrvRoom r) =>
        (CardGameRules52)typeof(SrvRoom).GetField("CG", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);

    /// <summary>
    /// Index 0 is null so a seat number indexes its own hand. Each deck string is a colon-separated
    /// list whose empty pieces are dropped, e.g. "1C:5P:" gives ["1C","5P"]; a null deck stays
    /// null.
    /// </summary>
    static List<string>[] Deal(MessageStruct m) =>
        new[] { null, m.s1, m.s2, m.s3, m.s4 }.Select(s => s?.Split(':').Where(c => c != "").ToList()).ToArray();

    /// <summary>
    /// Skips five colon fields and parses the next four as the seat scores, e.g.
    /// "a:b:c:d:e:10:20:30:40" gives [10,20,30,40].
    /// </summary>
    static int[] Scores(MessageStruct m) => m.x.Split(':').Skip(5).Take(4).Select(int.Parse).ToArray();

    /// <summary>
    /// The suit is the last character, so "10P" and "5P" both give "P".
    /// </summary>
    static string Suit(string c) => c.Substring(c.Length - 1);

    [Theory]
    [InlineData(GameCode.gameCoeur)]
    [InlineData(GameCode.gameTarneeb)]
    [InlineData(GameCode.gameLeekhaClassic)]
    [InlineData(GameCode.gameLeekhaJD)]
    [InlineData(GameCode.gameLeekhaSpot)]
    [InlineData(GameCode.gameLeekhaPip)]
    public void WholeTrickGameWithFourBots(GameCode g)
    {
        SrvRoom r = NewRoom(g, -1, -2, -3, -4);
        List<string>[] hand = null;
        List<string> table = new List<string>();
        int tricks = 0;
        Drive(r, m =>
        {
            switch (m.CodeMsg)
            {
                case "CD":
                    hand = Deal(m);
                    break;
                case "BPB":
                    // A Coeur bid must lie between 2 and 13; a Tarneeb one is either -1 or between
                    // 7 and 13.
                    if (g == GameCode.gameCoeur) Assert.InRange(m.i1, 2, 13);
                    if (g == GameCode.gameTarneeb) Assert.True(m.i1 == -1 || (m.i1 >= 7 && m.i1 <= 13), "bid " + m.i1);
                    break;
                case "BE":   // Leekha: the three cards each one passes, "card:target id:"
                    string[] gifts = (m.s3 ?? "").Split(':');
                    // Reads card and target id in pairs; the empty piece after the final colon is
                    // skipped by the k + 1 bound, e.g. "5P:-2:" gives one pair.
                    for (int k = 0; k + 1 < gifts.Length; k += 2)
                    {
                        // The gifted card leaves whichever hand holds it and joins the hand of
                        // seat minus the target id.
                        foreach (List<string> from in hand.Skip(1)) from.Remove(gifts[k]);
                        hand[-int.Parse(gifts[k + 1])].Add(gifts[k]);
                    }
                    break;
                case "PPC":
                    List<string> h = hand[-m.PlayerTarget];
                    Assert.Contains(m.s1, h);
                    // The follow-suit check only applies once a lead card is on the table and the
                    // player still holds its suit.
                    if (table.Count > 0 && h.Any(c => Suit(c) == Suit(table[0])))
                    {
                        Assert.Equal(Suit(table[0]), Suit(m.s1));   // follows the lead suit he holds
                    }
                    h.Remove(m.s1);
                    table.Add(m.s1);
                    break;
                case "TE":
                    Assert.Equal(4, table.Count);
                    table.Clear();
                    tricks++;
                    break;
                case "HE":
                    Assert.All(hand.Skip(1), x => Assert.Empty(x));
                    // Only a hand end with s2 "O" finishes the game; any other value lets play go
                    // on to the next deal.
                    if (m.s2 != "O") return false;
                    int[] s = Scores(m);
                    int w = -m.i2;
                    // For a winner w, s[(w + 1) % 4] is the seat two places on (w=1 checks seat
                    // 3), whereas in Tarneeb s[w % 4] is the next seat; in the Leekha games the
                    // winner holds the lowest score.
                    if (g == GameCode.gameCoeur) Assert.True(s[w - 1] >= 41 && s[(w + 1) % 4] > 0);
                    else if (g == GameCode.gameTarneeb) Assert.True(s[w - 1] >= 31 && s[w - 1] > s[w % 4]);
                    else Assert.Equal(s.Min(), s[w - 1]);
                    return true;
            }
            return false;
        });
        // A finished game has played at least one full hand of 13 tricks.
        Assert.True(tricks >= 13);
    }

    [Fact]
    public void WholeUnoGameWithFourBots()
    {
        SrvRoom r = NewRoom(GameCode.gameUno, -1, -2, -3, -4);
        List<string>[] hand = null;
        string top = "";
        int next = 0, dir = 1, pending = 0, drawer = 0;
        // Next seat in the current direction, wrapping within 1..4: p=4 with dir=1 gives 1, p=1
        // with dir=-1 gives 4.
        Func<int, int> after = p => (p - 1 + dir + 4) % 4 + 1;
        Dictionary<string, int> seen = new Dictionary<string, int>();
        Action<string> count = k => seen[k] = seen.GetValueOrDefault(k) + 1;
        // A card fits when either card is wild, the colours (first character) match, or the values
        // (second character) match. After a drawn +2 the top keeps only its colour, and the length
        // check stops the value comparison then.
        Func<string, bool> fits = c => c[0] == 'W' || top[0] == 'W' || c[0] == top[0] || (top.Length > 1 && c[1] == top[1]);
        Drive(r, m =>
        {
            switch (m.CodeMsg)
            {
                case "CD":
                    hand = Deal(m);
                    top = hand[4].Last();   // the open card travels with the fourth deck
                    hand[4].RemoveAt(hand[4].Count - 1);
                    // Turn, direction, pending penalty and current drawer are reset on every deal.
                    next = 0; dir = 1; pending = 0; drawer = 0;
                    break;
                case "PPC":
                    int p = -m.PlayerTarget;
                    string c = m.s1;
                    // next is 0 right after a deal, so the first play of a hand is not checked
                    // against the turn order.
                    if (next != 0) Assert.Equal(next, p);
                    Assert.Contains(c, hand[p]);
                    // With a penalty pending only a WF or a +2 (value T) may be played, and a +2
                    // may not follow a WF.
                    Assert.True(pending > 0 ? c == "WF" || (c[1] == 'T' && top != "WF") : fits(c), top + " then " + c);
                    hand[p].Remove(c);
                    top = c;
                    if (c[1] == 'R' && c[0] != 'W') dir = -dir;
                    // A skip passes over one seat: seat 1 playing an S with dir=1 makes seat 3
                    // next.
                    next = after(c[1] == 'S' ? after(p) : p);
                    // Penalties stack: a +2 on a +2 leaves 4 to draw, a WF adds 4 more.
                    pending += c == "WF" ? 4 : (c[1] == 'T') ? 2 : 0;
                    // Wild cards are tallied by full code, coloured ones by value only, giving the
                    // keys "S", "R" and "T" checked at the end.
                    count(c[0] == 'W' ? c : c.Substring(1));
                    // Clearing drawer makes the next SPC start a new draw turn.
                    drawer = 0;
                    break;
                case "SPC":
                    int d = -m.i1;
                    if (drawer != d)   // his first card (one message a card)
                    {
                        // a draw is a turn: the one to play, holding nothing playable, draws the penalty or one card
                        if (next != 0) Assert.Equal(next, d);
                        // The first card's message gives in i2 how many cards the turn draws: the
                        // stacked penalty, or 1.
                        Assert.Equal(pending > 0 ? pending : 1, m.i2);
                        // The plain draw is only checked when the top is not wild, since every
                        // card fits on a wild top.
                        if (pending == 0 && top[0] != 'W') Assert.DoesNotContain(hand[d], x => fits(x));
                        count(pending > 0 ? "penalty" : "draw");
                        if (pending > 0 && top[0] != 'W') top = top.Substring(0, 1);   // a +2 drawn: its colour is matched, not its value
                        drawer = d;
                        pending = 0;
                        next = after(d);
                    }
                    hand[d].Add(m.s1);
                    break;
                case "HE":
                    // A hand ends when at least one seat has emptied its hand.
                    Assert.Contains(hand.Skip(1), x => x.Count == 0);
                    if (m.s2 != "O") return false;
                    int[] s = Scores(m);
                    // The game ends once a score reaches 500; the winner named in i2 holds the
                    // lowest score.
                    Assert.True(s.Max() >= 500 && s[-m.i2 - 1] == s.Min());
                    return true;
            }
            return false;
        });
        // Every kind of special play and both kinds of draw must occur at least once in the game.
        foreach (string k in new[] { "S", "R", "T", "WF", "penalty", "draw" })
        {
            Assert.True(seen.ContainsKey(k), "never: " + k);
        }
    }

    /// <summary>
    /// Builds a fresh rules object for game g, puts seat p to play and gives p each listed card
    /// through its index in player_no.
    /// </summary>
    static CardGameRules52 Table(GameCode g, int p, params string[] cards)
    {
        CardGameRules52 cg = new CardGameRules52();
        cg.initCG(g);
        cg.currentPlayer = p;
        foreach (string c in cards) cg.player_no[cg.getCardIndex(c)] = p;
        return cg;
    }

    [Fact]
    public void FollowSuitAndTrumps()
    {
        CardGameRules52 cg = Table(GameCode.gameTarneeb, 2, "5P", "1C", "RT");
        Assert.Equal(3, cg.comapre4Cards("P", "2P", "1C", "10P", "RT"));   // no trump: highest spade
        cg.Tarneeb = "C";
        Assert.Equal(2, cg.comapre4Cards("P", "2P", "3C", "10P", "RT"));   // a trump takes it
        Assert.Equal(4, cg.comapre4Cards("P", "2P", "3C", "1P", "VC"));    // the higher trump
        cg.typeCardFirstPlayer = "P";
        Assert.Equal(1, cg.isPlayableCard(2, "5P"));
        Assert.Equal(0, cg.isPlayableCard(2, "1C"));    // must follow spades
        Assert.Equal(0, cg.isPlayableCard(2, "2T"));    // not his card
        cg.typeCardFirstPlayer = "K";
        Assert.Equal(1, cg.isPlayableCard(2, "1C"));    // void: anything
        cg.playerOrder = 4;                             // 3 led, 2 plays last
        cg.playedCards = new[] { "3K", "", "2K", "DK" };
        Assert.Equal("5P", cg.scoreCards());           // partner 4 wins it: no trump wasted
        cg.playedCards = new[] { "2K", "", "DK", "3K" };
        Assert.Equal("1C", cg.scoreCards());           // an opponent's: trump it
    }

    [Fact]
    public void Redeal400WhenBidsUnder11()
    {
        SrvRoom r = NewRoom(GameCode.gameCoeur, 1, 2, 3, 4);
        // Bids are answered in the order the room asks, four per deal: 2+3+2+3 makes 10, then
        // 3+3+3+2 makes 11.
        int[] bids = { 2, 3, 2, 3, 3, 3, 3, 2 };
        int n = 0, deals = 0;
        List<string> ends = new List<string>();
        Drive(r, m =>
        {
            if (m.CodeMsg == "CD") deals++;
            // Each bid request is answered in the asked seat's name with the next bid from the
            // list.
            if (m.CodeMsg == "BYT") r.DoMsgGame(new MessageStruct { CodeMsg = "BPC", PlayerSender = m.PlayerTarget, i1 = bids[n++] });
            if (m.CodeMsg == "BE") ends.Add(m.s1);
            // The run ends at the second bidding end, the one that is played.
            return ends.Count == 2;
        });
        Assert.Equal(new[] { "N", "O" }, ends);   // 10 dealt again, 11 played
        Assert.Equal(2, deals);
    }

    [Fact]
    public void GiftAndAutoPlayReachOnlyThePlayerTheyName()
    {
        SrvRoom r = NewRoom(GameCode.gameLeekhaClassic, 1, 2, 3, 4);
        List<string>[] hand = null;
        string[] gift = null;
        Func<int, string, string, string, MessageStruct> bpc = (id, a, b, c) => new MessageStruct { CodeMsg = "BPC", PlayerSender = id, s1 = a, s2 = b, s3 = c };
        Drive(r, m =>
        {
            switch (m.CodeMsg)
            {
                case "CD":
                    hand = Deal(m);
                    break;
                case "BYT":   // the first gift, hand 2
                    // q is the seat after p, with seat 4 wrapping to 1.
                    int p = m.PlayerTarget, q = p % 4 + 1;
                    gift = hand[p].Take(3).ToArray();
                    r.DoMsgGame(bpc(p, gift[0], gift[1], gift[2]));
                    foreach (MessageStruct bad in new[] { bpc(q, hand[q][0], hand[q][1], hand[q][2]),   // not his turn
                        bpc(p, hand[q][0], gift[1], gift[2]), bpc(p, "XX", gift[1], gift[2]),            // not his card, no card
                        bpc(p, gift[0], gift[0], gift[1]) })                                             // a card twice
                    {
                        r.DoMsgGame(bad);
                        // Each refused request must leave the recorded gift of seat p exactly as
                        // first given.
                        Assert.Equal(gift, Rules(r).LeekhaGift[p - 1].Select(x => x.Item1));
                    }
                    // The flags are copied before the auto-play request so the expected result can
                    // be built from them.
                    bool[] active = (bool[])r.isPlayerActive.Clone();
                    r.DoMsgGame(new MessageStruct { CodeMsg = "P_AUTO", PlayerSender = q, i1 = q });
                    active[q - 1] = !active[q - 1];   // the player named is switched, not the one to play
                    Assert.Equal(active, r.isPlayerActive);
                    Assert.Equal(q, r.listMessage.Last().i1);
                    break;
                case "BPB":
                    // The bidding end shows the three cards exactly as seat p chose them.
                    Assert.Equal(gift, new[] { m.s1, m.s2, m.s3 });
                    return true;
            }
            return false;
        });
    }

    [Fact]
    public void DealGivesTheDecksLastCardToAnySeat()
    {
        DataManager.typeGame = GameCode.gameLeekhaClassic;
        DataManager.isSingleMode = false;   // human ids: no seat is favoured
        PlayerData[] players = { new PlayerData { Id = 1 }, new PlayerData { Id = 2 }, new PlayerData { Id = 3 }, new PlayerData { Id = 4 } };
        HashSet<int> seats = new HashSet<int>();
        for (int n = 0; n < 40; n++)
        {
            CardGameRules52 cg = Table(GameCode.gameLeekhaClassic, 1);
            List<string> deck = CardGameRules52.cardCod.ToList();
            string[] decks = { "", "", "", "" };
            new Distribution().DistribuerCard(ref cg, ref players, ref deck, ref decks);
            // Each deck holds 13 cards, each followed by a colon, so its split has 14 parts.
            Assert.All(decks, d => Assert.Equal(13, d.Split(':').Length - 1));
            // Records which seat got the last card of cardCod; 40 deals must reach more than one
            // seat.
            seats.Add(cg.player_no[51]);
        }
        Assert.True(seats.Count > 1, "the last card always went to seat " + string.Join(",", seats));
        // the shuffle too (a Tarneeb deal hands the cards in its order): the last one stays put
        // about as often as the others, 3 times in 10, not in every other shuffle
        DataManager.typeGame = GameCode.gameTarneeb;
        SrvRoom r = new SrvRoom(GameCode.gameTarneeb);
        // Counts, over 1000 shuffles, how often the last card keeps its place; more than 400
        // fails.
        Assert.InRange(Enumerable.Range(0, 1000).Count(n => r.shuffleCards()[51] == CardGameRules52.cardCod[51]), 0, 400);
    }

    [Fact]
    public void TarneebTeamScoring()
    {
        CardGameRules52 cg = Table(GameCode.gameTarneeb, 1);
        cg.tarneebPlayerBider = 2;
        cg.setPlayerBid(2, 8);
        // Team 2-4 takes 5+3=8 of the 8 bid and team 1-3 takes 3+2=5, giving [5,8,5,8].
        cg.scoreTrickPlayer = new[] { 3, 5, 2, 3 };   // 2-4 make 8 of 8
        cg.addPlayerScore(1);
        Assert.Equal(new[] { 5, 8, 5, 8 }, cg.scorePlayer);
        // Team 2-4 takes 3+3=6, under its bid: it loses 8 (8 to 0) while team 1-3 adds its 4+3=7
        // (5 to 12).
        cg.scoreTrickPlayer = new[] { 4, 3, 3, 3 };   // 2-4 take 6 of 8
        cg.addPlayerScore(1);
        Assert.Equal(new[] { 12, 0, 12, 0 }, cg.scorePlayer);
        Assert.Equal(0, cg.verifyGameOver());
        cg.scorePlayer = new[] { 33, 20, 33, 20 };
        // 33 is at least 31, so the game ends and reports 1.
        Assert.Equal(1, cg.verifyGameOver());
        Assert.True(cg.isGameOver);
    }

    [Theory]
    [InlineData(GameCode.gameLeekhaClassic, 36, 36, 0)]
    [InlineData(GameCode.gameLeekhaJD, 16, 26, -52)]
    [InlineData(GameCode.gameLeekhaSpot, 99, 129, -258)]
    [InlineData(GameCode.gameLeekhaPip, 104, 104, -208)]
    public void LeekhaPointsAndJackpot(GameCode g, int all, int allButJD, int jackpot)
    {
        DataManager.typeGame = g;
        SrvRoom r = new SrvRoom(g);
        CardGameRules52 cg = Rules(r);
        int total = 0;
        // Sums getTrickPoints over the whole deck, four cards of cardCod at a time, which must
        // equal all.
        for (int i = 0; i < 52; i += 4)
        {
            cg.playedCards = CardGameRules52.cardCod.Skip(i).Take(4).ToArray();
            total += cg.getTrickPoints();
        }
        Assert.Equal(all, total);
        cg.winnerJDPlayer = 1;
        cg.addPlayerTrickScore(1, all);          // every point card, the jack of diamonds too
        cg.addPlayerTrickScore(2, allButJD);     // every point card but the jack
        // Seat 1 with every point and seat 2 with every point but the jack both get the jackpot;
        // seat 3 with nothing gets 0.
        Assert.Equal(jackpot, r.Leekha_Jackpot(1));
        Assert.Equal(jackpot, r.Leekha_Jackpot(2));
        Assert.Equal(0, r.Leekha_Jackpot(3));
    }

    [Fact]
    public void UnoMatchPenaltiesAndDraw()
    {
        CardGameRules52 cg = Table(GameCode.gameUno, 1, "B5", "G5", "G7", "GT", "WF", "RS");
        // Keeps, in the listed order, those of the six cards seat 1 may play on the current top.
        Func<string[]> playable = () => new[] { "B5", "G5", "G7", "GT", "WF", "RS" }.Where(c => cg.isPlayableCard(1, c) != 0).ToArray();
        cg.ChangeLastPlayedCard("B9");
        Assert.Equal(new[] { "B5", "WF" }, playable());              // colour or wild
        cg.ChangeLastPlayedCard("R5");
        Assert.Equal(new[] { "B5", "G5", "WF", "RS" }, playable());  // value or colour
        cg.ChangeLastPlayedCard("WC");                               // takes green, the colour he holds most
        Assert.Equal(new[] { "G5", "G7", "GT", "WF" }, playable());
        cg.ChangeLastPlayedCard("RT");
        cg.AddUnoCardToPick(2);
        Assert.Equal(new[] { "GT", "WF" }, playable());              // +2 pending: only stacking
        cg.ChangeLastPlayedCard("WF");
        cg.AddUnoCardToPick(4);
        Assert.Equal(new[] { "WF" }, playable());
        // The pending +2 and +4 stack to 6.
        Assert.Equal(6, cg.GetUnoCardToPick());
        cg.ChangeLastPlayedCard("");                                 // penalty drawn: the colour stays
        cg.SetUnoCardToPick(0);
        Assert.Equal(new[] { "G5", "G7", "GT", "WF" }, playable());
        // Moving WF to seat 2 leaves seat 1 nothing playable on Y9.
        cg.player_no[cg.getCardIndex("WF")] = 2;
        cg.ChangeLastPlayedCard("Y9");
        Assert.Equal("", cg.scoreCards());                           // nothing playable: he draws
        Assert.Equal(0, cg.playableCardsNb);
        Assert.Equal(2, cg.getNextPlayer(1));
        cg.rotation_sens = -1;                                       // reversed
        Assert.Equal(4, cg.getNextPlayer(1));
        cg.trick[cg.getCardIndex("WF")] = 5;                         // 2 plays out his WF: 1 takes his cards' points
        cg.calculUnoScore();
        // Seat 1 scores the cards he still holds: B5, G5, G7 by face value, GT and RS at 20 each,
        // 57 in all; seat 2 scores nothing.
        Assert.Equal(5 + 5 + 7 + 20 + 20, cg.getPlayerTrickScore(1));
        Assert.Equal(0, cg.getPlayerTrickScore(2));
    }
}
