// Issue 4's jobs: the Game scene (GameManager, Deck, LeekhaGift) in solo, started as the example
// starts it (Menu -> Lobby -> Game), the room (SrvRoom) running with three bots.
using System;
using System.IO;
using System.Linq;
using net.galvevel;
using Xunit;

public class GameTests : IDisposable
{
    static readonly TextWriter stdout = Console.Out;
    static StringWriter log;

    public void Dispose()
    {
        Console.SetOut(stdout);
    }

    // Menu -> GoLobby N -> SinglePlayButtonClicked, with the log captured. No server answers
    // (127.0.0.2): a solo game must not depend on one running on this machine.
    static void Solo(string name, GameCode game)
    {
        string dir = Path.Combine(Path.GetTempPath(), "fun52-game-" + Environment.ProcessId, name);   // a run beside this one has its own
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "ConfigFun52a.ini"), "IP=127.0.0.2\nLang=EN\nConditionsAccept=Yes\n");
        Host.Start(dir);
        log = new StringWriter();
        Console.SetOut(log);
        Host.LoadScene("Menu");
        Host.Wait(0.2f);
        Host.Run("call MenuManager.GoLobby " + (int)game);
        Host.Run("call Lobby.SinglePlayButtonClicked");
        Assert.Equal("Game", Host.ActiveScene);
    }

    static void Until(Func<bool> done, float seconds = 120)
    {
        for (float t = 0; !done(); t += Host.FrameTime)
        {
            Assert.True(t < seconds, "timed out");
            Host.Frame();
        }
    }

    static PlayerHand Me => PlayerHand.Instance[3];

    static bool InHand(string code) => Me.hand.Any(c => c.cardCod == code);

    // The local player's turn, with a card in hand that does not follow the lead
    static bool TurnWithWrongCard() => GameManager.Instance.isPlayCardAllowed && Me.hand.Any(c => !c.isValidCard);

    [Theory]
    [InlineData(GameCode.gameCoeur)]
    [InlineData(GameCode.gameLeekhaJD)]
    [InlineData(GameCode.gameUno)]
    public void SoloGamePlaysToGameOverWhenLeftAlone(GameCode game)
    {
        Solo("over" + (int)game, game);
        // A short game: over once a score reaches 1 (400: the partner's above 0 too). At the real
        // end scores a game runs to 30 hands and more now and then (an hour of game time).
        int end = CardGameRules52.gameScoresEnd[(int)game];
        CardGameRules52.gameScoresEnd[(int)game] = 1;
        try
        {
            Until(() => Host.Find("GameOverPanel").activeSelf, 3600);
        }
        finally
        {
            CardGameRules52.gameScoresEnd[(int)game] = end;   // RulesTests start no host to reset it
        }
        string s = log.ToString();
        foreach (string step in new[] { "Deal 4.", "Card 4.", "Hand 1 over, scores:", "GAME OVER, winner" })
        {
            Assert.Contains(step, s);
        }
        if (game != GameCode.gameUno)
        {
            Assert.Contains("Trick 13 won by", s);
        }
        Assert.Equal(1, ProfileManager.GetGameStats().gamesCount);
    }

    // UNO: at each turn of the local player his marks are the cards the room takes, after a draw,
    // after a wild and under a +2 to draw; drawing then takes the +2's cards.
    [Fact]
    public void UnoMarksFollowTheRoomAndADrawTakesThePenalty()
    {
        Solo("uno", GameCode.gameUno);
        CardGameRules52 cg = (CardGameRules52)typeof(SrvRoom).GetField("CG", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameManager.Instance.srvRoom);
        var seen = new System.Collections.Generic.HashSet<string>();
        for (int turn = 0; seen.Count < 3; turn++)
        {
            Assert.True(turn < 2000, "seen only " + string.Join(", ", seen));
            Until(() => GameManager.Instance.isPlayCardAllowed, 3600);
            string before = log.ToString();
            string last = new[] { "draws", "Card ", "Deal " }.OrderBy(w => before.LastIndexOf(w)).Last();
            string card = before.Substring(before.LastIndexOf(last)).Split(':', '<', '\n')[1].Trim();
            Assert.All(Me.hand, c => Assert.True(c.isValidCard == (cg.isPlayableCard(4, c.cardCod) != 0), c.cardCod + " on " + cg.UnoLastPlayedCards[0]));
            if (last == "draws")
                seen.Add("draw");
            else if (last == "Card " && card == "WC")
                seen.Add("wild");
            else if (last == "Card " && card.EndsWith("T") && seen.Add("+2"))
            {
                int n = Me.hand.Count;
                int pick = cg.GetUnoCardToPick();
                Assert.True(pick >= 2);
                // the room deals from its deck as long as it holds cards (the table refills it later)
                var deck = (System.Collections.Generic.List<string>)typeof(SrvRoom).GetField("list_cards_in_deck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameManager.Instance.srvRoom);
                int drawn = Math.Min(pick, deck.Count);
                Host.Run("call GameManager.onDeckClicked");
                Host.Wait(1);
                Assert.Equal(n + drawn, Me.hand.Count);
            }
            Until(() => !GameManager.Instance.isPlayCardAllowed, 30);
        }
    }

    [Fact]
    public void PlayerBidsThroughTheBidPanel()
    {
        Solo("bid", GameCode.gameCoeur);
        Until(() => Bid.isVisible);
        int bid = int.Parse(Host.Show("BidText"));
        int mine = (bid < 10) ? bid + 1 : bid - 1;             // the panel goes up to 10 in 400 (a rare hand is offered 10)
        Host.Run(mine > bid ? "call Bid.BidPlus" : "call Bid.BidMoins");
        Host.Run("call Bid.BidOK");
        Assert.False(Bid.isVisible);
        Until(() => log.ToString().Contains("Bid 4."), 5);
        Assert.Contains("Bid 4.Player: " + mine, log.ToString());
    }

    [Fact]
    public void PlayerGivesThreeLeekhaCards()
    {
        Solo("gift", GameCode.gameLeekhaClassic);
        Until(() => LeekhaGift.isVisible, 400);           // hand 2: the first hand passes nothing
        Assert.True(GameManager.Instance.isLeekhaGiftTime);
        string[] gifts = Me.hand.Take(3).Select(c => c.cardCod).ToArray();
        Host.Run("click " + gifts[0] + "/Image");
        Host.Run("click " + gifts[1] + "/Image");
        Host.Run("call LeekhaGift.giftChoiceEnd");          // two cards: refused, the panel stays
        Assert.True(LeekhaGift.isVisible);
        Host.Run("click " + gifts[2] + "/Image");
        Host.Run("call LeekhaGift.giftChoiceEnd");
        Assert.False(LeekhaGift.isVisible);

        Until(() => !GameManager.Instance.isLeekhaGiftTime, 30);
        Host.Wait(1);
        Assert.Contains("Gift 4.Player: " + string.Join(" ", gifts), log.ToString());
        Assert.Equal(13, Me.hand.Count);
        Assert.All(gifts, g => Assert.False(InHand(g)));
        Assert.All(gifts, g => Assert.Contains(PlayerHand.Instance.Take(3), h => h.inHand(g)));
    }

    [Fact]
    public void PlayerPlaysACard()
    {
        Solo("play", GameCode.gameTarneeb);
        Until(() => GameManager.Instance.isPlayCardAllowed);
        // replayed (events not the last), the hand is laid out where its animation ends, and a
        // card drawn again stays in place
        DataManager.isLastEvent = false;
        Me.HandArrange();
        double[] xs = Me.hand.Select(c => Math.Round(c.transform.localPosition.x, 2)).ToArray();
        Me.hand[0].updateCardImage();
        float y = Me.hand[0].transform.localPosition.y;
        Me.hand[0].updateCardImage();
        Assert.Equal(y, Me.hand[0].transform.localPosition.y);
        DataManager.isLastEvent = true;
        Me.HandArrange();
        Host.Wait(0.5f);
        Assert.Equal(xs, Me.hand.Select(c => Math.Round(c.transform.localPosition.x, 2)));
        CardManager card = Me.hand.First(c => c.isValidCard);
        Host.Run("click " + card.cardCod + "/Image");                 // one click only lifts it
        Assert.True(GameManager.Instance.isPlayCardAllowed);
        Host.Run("click " + card.cardCod + "/Image");                 // the second plays it
        Assert.False(GameManager.Instance.isPlayCardAllowed);
        Until(() => !InHand(card.cardCod), 2);
        Host.Wait(0.5f);
        Assert.Contains("Card 4.Player: " + card.cardCod, log.ToString());
        Assert.Equal("TablePlayer4", card.transform.parent.name);
    }

    [Fact]
    public void CardNotFollowingSuitIsRefused()
    {
        Solo("suit", GameCode.gameCoeur);
        Until(TurnWithWrongCard, 300);
        CardManager wrong = Me.hand.First(c => !c.isValidCard);
        Host.Run("click " + wrong.cardCod + "/Image");
        Host.Run("click " + wrong.cardCod + "/Image");               // refused here: still his turn
        Assert.True(GameManager.Instance.isPlayCardAllowed);

        // Sent past the screen's check, the room refuses it too and plays a card that follows
        Network.SendMsg(new MessageStruct { Dest = "S", CodeMsg = "PCC", PlayerSender = Me.userId, s1 = wrong.cardCod });
        Until(() => !GameManager.Instance.isPlayCardAllowed, 10);
        Host.Wait(0.5f);
        Assert.True(InHand(wrong.cardCod));
        Assert.Contains("card non valid: " + wrong.cardCod, log.ToString());
    }

    [Fact]
    public void MoveOutOfTurnIsRefused()
    {
        Solo("turn", GameCode.gameCoeur);
        Until(() => log.ToString().Contains("Card 1."), 60);         // a bot's turn
        Assert.False(GameManager.Instance.isPlayCardAllowed);
        CardManager card = Me.hand[0];
        Host.Run("click " + card.cardCod + "/Image");
        Host.Run("click " + card.cardCod + "/Image");                // nothing sent
        Network.SendMsg(new MessageStruct { Dest = "S", CodeMsg = "PCC", PlayerSender = Me.userId, s1 = card.cardCod });
        Until(() => log.ToString().Contains("Card 4."), 30);
        Host.Wait(0.5f);
        Assert.Contains("PlayerHasChoosedCard ingorée", log.ToString());
        Assert.Contains("onCardSelected " + card.cardCod + ": not your turn", log.ToString());
    }
}
