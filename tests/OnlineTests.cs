/*
 * Drives the client's online screens through Host while ServerFixture runs the server on loopback,
 * and WatsonTcpClient connections act as other players' programs. A test signs a player up through
 * the fixture, moves the client with Host.Run or by invoking buttons, then polls with
 * ServerFixture.Until until the screen and the server's state, read through f.Read, agree. Garbled
 * is pushed into Network.queueReceivedMessage before some waits, so a screen must go on past a
 * message it cannot read. Tests that change room speed, score ends, play delay or console output
 * put them back in finally blocks, since the Server collection shares one fixture.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using net.galvevel;
using UnityEngine;
using UnityEngine.UI;
using WatsonTcp;
using Xunit;

// The client's online screens (Lobby, Game online, Leaderboard, Freinds, Chat) run through the
// example's host against the stand-in server on loopback (ServerFixture of ServerTests.cs).
[Collection("Server")]
public class OnlineTests
{
    readonly ServerFixture f;

    /// <summary>
    /// xUnit passes the Server collection's single fixture to each test, so server state and the
    /// client's folder carry over from one test to the next.
    /// </summary>
    public OnlineTests(ServerFixture f)
    {
        this.f = f;
    }

    // Another player's program, logged in with the protocol the client speaks
    static WatsonTcpClient Other(string nick)
    {
        // Logs in with FPAL as the client does: the client's version in i2, the nick in s1 and the
        // password through XorEncrypt in s2; callers then wait for SrvManager to hold the player's
        // address.
        WatsonTcpClient c = ServerFixture.Other(NetworkClient.SERVER_PORT_TXT);
        c.Send(new MessageStruct { Dest = "F", CodeMsg = "FPAL", i2 = DataManager.GameVersionClient, s1 = nick, s2 = Network.XorEncrypt("0723") }.Serialize());
        return c;
    }

    // A message that does not deserialize (fewer than its 18 fields)
    const string Garbled = "Hello from Server!";

    // The rows a screen made from its prefab, in order
    static List<GameObject> Rows(string container) =>
        Host.Find(container).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();

    // The text of a row's child (Text, else TMP)
    static string Text(GameObject row, string path)
    {
        GameObject g = row.transform.Find(path).gameObject;
        // Reads legacy UI Text first and TextMeshPro second and takes the first found, so a row
        // may use either; First throws when the child has neither.
        return g.GetComponents<Text>().Select(t => t.text).Concat(g.GetComponents<TMPro.TMP_Text>().Select(t => t.text)).First();
    }

    [Fact]
    public void ListsTheLobbyRoomsAndTakesASeat()
    {
        using (WatsonTcpClient other = Other("TEST_002"))
        {
            // TEST_002 is id 2 here: the test waits until the server holds an address for him,
            // which means the login took.
            Assert.True(ServerFixture.Until(() => f.Read(() => SrvManager.Instance.GetIpPort(2) != "")));
            other.Send(new MessageStruct { Dest = "L", CodeMsg = "LCACR", PlayerSender = 2, i1 = (int)GameCode.gameTarneeb, i2 = 2 }.Serialize());
            Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.Rooms.Values.Any(r => r.Players[0].Id == 2))));
            int roomId = f.Read(() => f.Srv.Rooms.Values.First(r => r.Players[0].Id == 2).room_id);

            int id = f.SignUp("Rania3", "3131");
            Host.Run("call MenuManager.GoLobby 1");
            Network.queueReceivedMessage.Enqueue(Garbled);          // read by no screen, it holds up none
            Assert.True(ServerFixture.Until(() => Lobby.Instance != null && Lobby.Instance.listAvailableRooms.Any(r => r.room_id == roomId)));
            // Rows are named from Room1, so the list index found is shifted by one to name the
            // row.
            int n = Lobby.Instance.listAvailableRooms.FindIndex(r => r.room_id == roomId) + 1;
            Assert.True(ServerFixture.Until(() => Host.Show("Room" + n + "/GameNameText") == "Tarneeb"));
            Assert.Equal("TEST_002", Lobby.Instance.listAvailableRooms[n - 1].Nicknames[0]);

            // Setting the third avatar's toggle asks for that seat; the server then places the new
            // player in Players[2], as the last assertion checks.
            Host.Run("type Room" + n + "/AvatarsGroup/AvatarCircle3 true");
            Assert.True(ServerFixture.Until(() => Host.ActiveScene == "Game"));
            Assert.Equal(roomId, ProfileManager.room_id);
            Assert.Equal(2, DataManager.Masterplayer_id);
            Assert.Equal(id, f.Read(() => f.Srv.Rooms[roomId].Players[2].Id));
        }
    }

    [Fact]
    public void CreatesARoomAndPlaysAnOnlineGameToItsEnd()
    {
        // RoomSpeed 40 runs the room faster; with it a game to 3 points ends within the 120 s wait
        // below.
        f.Srv.RoomSpeed = 40;
        int end = CardGameRules52.gameScoresEnd[(int)GameCode.game400];
        float delay = DataManager.PlayDelay;
        try
        {
            int id = f.SignUp("Karim8", "8080");
            CardGameRules52.gameScoresEnd[(int)GameCode.game400] = 3;     // a short game
            DataManager.PlayDelay = 60;                                     // 1.5 s to play, at the room's speed
            Host.Run("call MenuManager.GoLobby 0");
            Assert.True(ServerFixture.Until(() => Host.ActiveScene == "Lobby" && ServerFixture.Authenticated()));
            Host.Run("call Lobby.OnCreateRoomButtonClicked");
            Assert.True(ServerFixture.Until(() => Host.ActiveScene == "Game" && GameManager.Instance != null));
            Assert.False(DataManager.isSingleMode);
            int roomId = ProfileManager.room_id;
            Assert.Equal(id, f.Read(() => f.Srv.Rooms[roomId].MasterId));
            Host.Run("wait 0.2");
            // The number passed is sent in i1 of an RMT message, which the server keeps in the
            // room's message list under the sender's id.
            Host.Run("call MenuBar.SendTextMessage 3");                   // table talk goes to the room's players
            Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.Rooms[roomId].listMessage.Any(m => m.CodeMsg == "RMT" && m.PlayerSender == id && m.i1 == 3))));

            // the player plays his own cards when it is his turn, as a click on a card does
            int played = 0;
            // The predicate both plays and checks: at each poll, on the player's turn, the first
            // card his hand accepts goes through onCardSelected, and the wait ends once the
            // game-over panel shows.
            bool over = ServerFixture.Until(() =>
            {
                GameManager gm = GameManager.Instance;
                if (gm != null && gm.isPlayCardAllowed)
                {
                    CardManager c = PlayerHand.Instance[3].hand.FirstOrDefault(x => PlayerHand.Instance[3].isValidCard(x.cardCod));
                    if (c != null) { gm.onCardSelected(c); played++; }
                }
                return Host.Find("GameOverPanel").activeSelf;
            }, 120);
            Assert.True(over);
            Assert.True(played > 0);
            // The server must also have an HE message with s2 set to "O" in the room's list, so
            // both sides saw the end.
            Assert.True(f.Read(() => f.Srv.Rooms[roomId].listMessage.Any(m => m.CodeMsg == "HE" && m.s2 == "O")));
        }
        finally
        {
            // Put back in finally so later tests in the collection run at normal speed, with the
            // real score end and play delay.
            f.Srv.RoomSpeed = 1;
            CardGameRules52.gameScoresEnd[(int)GameCode.game400] = end;   // RulesTests start no host to reset them
            DataManager.PlayDelay = delay;
        }
    }

    // With no room open the lobby lists none; in the room created, a player takes a bot's seat, then
    // leaves it to a bot: the creator's screen follows each and plays on.
    [Fact]
    public void FollowsASeatThatChangesHands()
    {
        f.Srv.RoomSpeed = 40;
        System.IO.TextWriter stdout = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter shared = System.IO.TextWriter.Synchronized(log);     // the server's threads write too
        // Reads take the same lock as the synchronized writer, so ToString does not run while a
        // server thread is writing.
        System.Func<string> text = () => { lock (shared) return log.ToString(); };
        try
        {
            f.SignUp("Omar5", "5555");
            System.Console.SetOut(shared);
            Host.Run("call MenuManager.GoLobby " + (int)GameCode.gameLeekhaJD);
            Assert.True(ServerFixture.Until(() => text().Contains("Nb Rooms= ")));
            // The lobby's first count must read 0, so the room this test creates is the only one
            // open.
            Assert.Contains("Nb Rooms= 0", text());
            Host.Run("call Lobby.OnCreateRoomButtonClicked");
            Assert.True(ServerFixture.Until(() => GameManager.Instance != null && text().Contains("Card 1.")));
            int roomId = ProfileManager.room_id;
            using (WatsonTcpClient other = Other("TEST_006"))
            {
                Assert.True(ServerFixture.Until(() => f.Read(() => SrvManager.Instance.GetIpPort(6) != "")));
                // LCAJR asks for the room given in i2 and for seat 3 in i3, which a bot held; a
                // logged card from TEST_006 proves he took it.
                other.Send(new MessageStruct { Dest = "L", CodeMsg = "LCAJR", PlayerSender = 6, i2 = roomId, i3 = 3 }.Serialize());
                Assert.True(ServerFixture.Until(() => text().Contains(".TEST_006: ")), "his card");
            }
            // Leaving the using block closes his connection; the log length here lets the next
            // wait look only at lines written after he left.
            int left = text().Length;
            Assert.True(ServerFixture.Until(() => text().Substring(left).Contains(".Auto 3: ")), "the bot's card");
            // The seat returns to a bot with a negative id, -3 for seat 3, and the creator's hands
            // follow that change.
            Assert.Equal(-3, PlayerHand.Instance.First(h => h.playerName == "Auto 3").userId);
            Assert.DoesNotContain("Exception", text());
        }
        finally
        {
            System.Console.SetOut(stdout);
            f.Srv.RoomSpeed = 1;
        }
    }

    [Fact]
    public void ShowsTheLeaderboardWithEachFilter()
    {
        int id = f.SignUp("Lina40", "4040");
        PlayerData me = ProfileManager.player.profile;
        // FFSAVE sends star-separated fields for this player in s1 before the screen opens.
        Network.SendMsg(new MessageStruct { Dest = "F", CodeMsg = "FFSAVE", PlayerSender = id, s1 = id + "*3*1*100*" });
        Host.Run("call MenuManager.GoToLeaderboard");

        // Each filter number maps to the players the server should list: everyone, this player
        // with id 3, or those sharing his country, city or sex.
        var filters = new Dictionary<int, System.Func<PlayerData, bool>>
        {
            [1] = p => true,
            [2] = p => p.Id == id || p.Id == 3,
            [3] = p => p.PlayerCountryCode == me.PlayerCountryCode,
            [4] = p => p.PlayerCity == me.PlayerCity,
            [5] = p => p.PlayerSex == me.PlayerSex,
        };
        foreach (var kv in filters)
        {
            if (kv.Key > 1)                                          // the screen opens on 1
                Host.Run("call Leaderboard.OnClassementByClicked " + kv.Key);
            // Expected nicks come from the server's player table and both sides are sorted, so row
            // order is ignored while position texts must still run 1 to n in screen order.
            List<string> expected = f.Read(() => f.Srv.Players.Values.Where(kv.Value).Select(p => p.NickName).OrderBy(x => x).ToList());
            // Waiting for the row count and for the Wait overlay to close keeps the check from
            // reading rows the previous filter left.
            Assert.True(ServerFixture.Until(() => Rows("MenuContainer").Count == expected.Count && !Host.Find("Wait").activeSelf), "filter " + kv.Key);
            List<GameObject> rows = Rows("MenuContainer");
            Assert.Equal(expected, rows.Select(r => Text(r, "AvatarCircle/NickName")).OrderBy(x => x));
            Assert.Equal(Enumerable.Range(1, rows.Count).Select(i => i.ToString()), rows.Select(r => Text(r, "PositionText")));
        }
        // The title must show # followed by a value, not #?.
        Assert.Contains("#", Host.Show("ClassementPar/Title"));
        Assert.DoesNotContain("#?", Host.Show("ClassementPar/Title"));
    }

    [Fact]
    public void SearchesAddsLikesAndSavesAFriend()
    {
        int id = f.SignUp("Hugo52", "5252");
        Host.Run("call MenuManager.GoToFreinds");
        Assert.True(ServerFixture.Until(() => Host.ActiveScene == "Freinds" && !Host.Find("Wait").activeSelf));
        Assert.Empty(Rows("MenuContainer"));

        Network.queueReceivedMessage.Enqueue(Garbled);
        Host.Run("call Freinds.SearchFreinds 3");
        Host.Run("type SearchText TEST_00");
        Host.Run("call Freinds.SearchFreindsFiltre");
        Assert.True(ServerFixture.Until(() => Rows("MenuContainer").Count == 9));
        GameObject row = Rows("MenuContainer").First(r => Text(r, "Nick_Name") == "TEST_004");
        row.transform.Find("ButtonAddFreind").GetComponent<Button>().onClick.Invoke();
        row.transform.Find("ButtonLike").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("101", row.transform.Find("NB").GetComponent<Text>().text);

        // Once the save button shows, saving reloads the list to the one friend added, with his
        // like count kept and a red add button.
        Assert.True(ServerFixture.Until(() => Host.Find("SaveButton").activeSelf));
        Host.Run("call Freinds.SaveFreinds");
        Assert.True(ServerFixture.Until(() => Rows("MenuContainer").Count == 1));
        Assert.Equal("TEST_004", Text(Rows("MenuContainer")[0], "Nick_Name"));
        Assert.Equal("101", Text(Rows("MenuContainer")[0], "NB"));
        Assert.Equal(Color.red, Rows("MenuContainer")[0].transform.Find("ButtonAddFreind").GetComponent<Image>().color);

        // the players met in games (one id kept in the settings) through a new start
        System.IO.File.AppendAllText(System.IO.Path.Combine(f.Dir, "ConfigFun52a.ini"), "PlayedWith=7\n");
        // PlayedWith=7 is read on a new client start, which signs in again; search mode 4 then
        // lists that one player, TEST_007.
        f.StartClient(false);
        Assert.True(ServerFixture.Until(ServerFixture.Authenticated));
        Host.Run("call MenuManager.GoToFreinds");
        Assert.True(ServerFixture.Until(() => Host.ActiveScene == "Freinds" && !Host.Find("Wait").activeSelf));
        Host.Run("call Freinds.SearchFreinds 4");
        Assert.True(ServerFixture.Until(() => Rows("MenuContainer").Select(r => Text(r, "Nick_Name")).SequenceEqual(new[] { "TEST_007" })));
    }

    [Fact]
    public void ListsOpensSendsMarksReadAndDeletesChats()
    {
        int id = f.SignUp("Zoe61", "6161");
        using (WatsonTcpClient other = Other("TEST_005"))
        {
            other.Send(new MessageStruct { Dest = "F", CodeMsg = "CSTXT", PlayerSender = 5, PlayerTarget = id, s1 = "hello Zoe" }.Serialize());
            // The message from TEST_005 counts as unread for this player until the chat is opened.
            Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.UnreadCount(id)) == 1));
        }
        Host.Run("call MenuManager.GoToChat");
        Assert.True(ServerFixture.Until(() => Host.ActiveScene == "Chat" && Rows("ChatListContainer").Count == 1));
        GameObject row = Rows("ChatListContainer")[0];
        Assert.Equal("TEST_005", Text(row, "MsgPanel/Nickname"));
        Assert.Equal("hello Zoe", Text(row, "MsgPanel/Text"));
        Assert.Equal("1", Text(row, "NB_NEW/TXT"));

        Network.queueReceivedMessage.Enqueue(Garbled);
        row.GetComponent<Button>().onClick.Invoke();                 // open: shown, then marked read
        // Opening shows the one message and tells the server, whose unread count for the player
        // falls to 0.
        Assert.True(ServerFixture.Until(() => Rows("ChatPlayerContainer").Count == 1 && f.Read(() => f.Srv.UnreadCount(id)) == 0));

        Host.Run("type SendInput hi*back/");
        Host.Run("call ChatManager.SendMessage");
        Assert.True(ServerFixture.Until(() => Rows("ChatPlayerContainer").Count == 2));
        // The text sent comes back without its * and / characters: hi*back/ shows as hiback.
        Assert.Equal("hiback", Text(Rows("ChatPlayerContainer")[1], "MsgPanel/Text"));
        Assert.Equal(1, f.Read(() => f.Srv.UnreadCount(5)));

        Host.Run("call ChatManager.ButtonDelClicked");               // deleted for this player only
        Assert.True(ServerFixture.Until(() => Host.Find("ChatList").activeSelf && Rows("ChatListContainer").Count == 0));
        // The server still holds both messages between the two players: the list empties only on
        // this side.
        Assert.Equal(2, f.Read(() => f.Srv.chatMessages.Count(c => c.To == 5 || c.From == 5)));
    }
}
