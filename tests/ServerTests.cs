using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GameServer;
using net.galvevel;
using UnityEngine;
using UnityEngine.UI;
using WatsonTcp;
using Xunit;

// The stand-in server started once on loopback for every test that talks to it (ports are fixed).
[CollectionDefinition("Server")]
public class ServerCollection : ICollectionFixture<ServerFixture> { }

public class ServerFixture : IDisposable
{
    // The server and the client share one folder: the project's classes keep their files under
    // the relative "Data/" (server: Players, Games, ServerPictures; client: its pictures).
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "fun52-srv-" + Guid.NewGuid().ToString("N"));
    public readonly Server Srv;
    readonly float frameTime = Host.FrameTime;
    readonly SrvManager manager;
    readonly WatsonTcpServer listener;

    public ServerFixture()
    {
        Srv = Server.Start(Dir);
        manager = SrvManager.Instance;
        listener = NetworkServer.server;
    }

    public void Dispose()
    {
        CloseClient();
        Srv.Stop();
        Host.FrameTime = frameTime;   // the classes after this one run at the host's own pace
    }

    // The client as the example starts it, on the Menu scene; fresh: no profile kept.
    public void StartClient(bool fresh, string profile = null)
    {
        CloseClient();
        if (fresh)
        {
            File.Delete(Path.Combine(Dir, "ConfigFun52a.ini"));
            File.Delete(Path.Combine(Dir, "PlayerPrefs.txt"));
        }
        // the host puts the project's static fields back as at process start: the server's come back
        lock (Srv.Sync)
        {
            Host.Start(Dir);
            SrvManager.Instance = manager;
            NetworkServer.server = listener;
        }
        Host.FrameTime = 0.1f;
        if (fresh)
            File.AppendAllText(Path.Combine(Dir, "ConfigFun52a.ini"), "Lang=EN\nConditionsAccept=Yes\n" + (profile == null ? "" : "Profile=" + profile + "\n"));
        Host.LoadScene("Menu");
        if (fresh)
            Host.Run("call MenuManager.OnConditionsAccept");   // asked again while no profile is ready
    }

    // The server's state, read under its lock
    public T Read<T>(Func<T> read)
    {
        lock (Srv.Sync) return read();
    }

    public void CloseClient()
    {
        // a session the server dropped (FSDISCONNECT) stays open until the server closes it a moment
        // later: closed here, so that its close does not land in the next client
        if (Network.ConnectionStatus > Network.NetworkStatus.Offline || ProfileManager.isDisconectedByServer)
        {
            Network.ConnectionStatus = Network.NetworkStatus.Offline;
            if (Network.NETWORK_TYPE == Network.NETWORK_WEBSOCKET)
                WebSocket_Client.WS_Client.Close();
            else
                NetworkClient.ServerDisconnect();
            Thread.Sleep(300);   // its disconnection event comes before the next start
        }
    }

    // Frames until cond holds (network replies come on other threads)
    public static bool Until(Func<bool> cond, double seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!cond())
        {
            if (DateTime.Now > end) return false;
            Host.Frame();
            Thread.Sleep(5);
        }
        return true;
    }

    public static bool Authenticated() => Network.ConnectionStatus == Network.NetworkStatus.ConnectedAuthentificated;

    // Signs up with the form on a fresh client; returns the new id
    public int SignUp(string nick, string pwd)
    {
        StartClient(true);
        ShowsTheForm();
        Fill(nick, pwd);
        Host.Run("click SaveButton");
        Assert.True(Until(Authenticated));
        return ProfileManager.player.profile.Id;
    }

    // The sign-up form, once the answer to the login without a profile (FSRL) has come
    public static void ShowsTheForm()
    {
        Assert.True(Until(() => ProfileManager.isObjectActif(ProfileManager.GO_RegisterSignUp)));
        Until(() => false, 0.3);
    }

    public static void Fill(string nick, string pwd)
    {
        Host.Run("type RegisterSignUp(Clone)/Nickname " + nick);
        Host.Run("type RegisterSignUp(Clone)/Mail " + nick + "@example.com");
        Host.Run("type RegisterSignUp(Clone)/Password " + pwd);
    }

    // Another player's program, talking to the server directly
    public static WatsonTcpClient Other(int port)
    {
        WatsonTcpClient c = new WatsonTcpClient(Server.Ip, port);
        c.Connect();
        return c;
    }
}

[Collection("Server")]
public class ServerTests
{
    readonly ServerFixture f;

    public ServerTests(ServerFixture f)
    {
        this.f = f;
    }

    static string Error() => Host.Show("RegisterSignUp(Clone)/ErrorMsg");

    [Fact]
    public void SignUpWithTheForm()
    {
        f.StartClient(true);
        ServerFixture.ShowsTheForm();

        ServerFixture.Fill("auto7", "1234");
        Host.Run("click SaveButton");
        Assert.Equal(I18n.Translate("InvalidReservedNickname"), Error());

        ServerFixture.Fill("Nadia21", "");
        Host.Run("click SaveButton");
        Assert.Equal(I18n.Translate("Please choose your Password"), Error());

        Host.Run("click ButtonSuggest");
        Assert.True(Host.Show("RegisterSignUp(Clone)/Nickname").Length >= 3);
        Assert.Matches("^[0-9]{4}$", Host.Show("RegisterSignUp(Clone)/Password"));
        string nick = "Nadia21";
        Host.Run("type RegisterSignUp(Clone)/Nickname " + nick);
        Host.Run("click SaveButton");

        Assert.True(ServerFixture.Until(ServerFixture.Authenticated));
        PlayerData p = ProfileManager.player.profile;
        Assert.Equal(nick, p.NickName);
        Assert.True(p.Id > 10);
        Assert.Equal("Paris", p.PlayerCity);           // the geo-IP table, loopback
        Assert.Equal(nick, f.Read(() => f.Srv.Players[p.Id].NickName));
        Assert.Equal(nick, SrvPlayer.LoadPlayerData(p.Id).NickName);
    }

    [Fact]
    public void SignUpWithATakenNicknameShowsTheFormAgain()
    {
        f.SignUp("Lea55", "1111");
        f.StartClient(true);
        ServerFixture.ShowsTheForm();
        ServerFixture.Fill("lea55", "2222");
        Host.Run("click SaveButton");

        Assert.True(ServerFixture.Until(() => Error() == I18n.Translate("InvalidReservedNickname")));
        Assert.True(ProfileManager.isObjectActif(ProfileManager.FindObjectRecursively(ProfileManager.GO_RegisterSignUp, "SaveButton")));
        Assert.False(ServerFixture.Authenticated());
    }

    [Fact]
    public void LogsInAgainAtTheNextStart()
    {
        int id = f.SignUp("Max77", "4321");
        f.StartClient(false);

        Assert.True(ServerFixture.Until(ServerFixture.Authenticated));
        Assert.Equal(id, ProfileManager.player.profile.Id);
        Assert.Equal("Max77", Host.Show("PlayerNickName"));
        Assert.Equal(1, f.Read(() => Server.Online.Count(s => s.profile.Id == id)));
    }

    [Fact]
    public void KeepsTheStatsAClientSends()
    {
        int id = f.SignUp("Tala19", "1919");
        DataManager.typeGame = GameCode.gameTarneeb;
        int gained = ProfileManager.AddGameStats(false, 1);
        int score = ProfileManager.playerStats.Single().PlayerScore;
        Assert.Equal(gained, score);   // a first win scores once
        Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.StatsOf(id).Any(g => g.PlayerScore == score))));

        // another device: the profile only, the stats come with FSCL
        f.StartClient(true, Network.XorEncrypt(JsonUtility.ToJson(ProfileManager.player.profile)));
        Assert.True(ServerFixture.Until(ServerFixture.Authenticated));
        GameStats got = ProfileManager.playerStats.Single();
        Assert.Equal((int)GameCode.gameTarneeb, got.GameCode);
        Assert.Equal(score, got.PlayerScore);
    }

    [Fact]
    public void RefusedLoginsAndTooOldClients()
    {
        PlayerData bad = new PlayerData { Id = 3, NickName = "TEST_003", Password = "wrong" };
        f.StartClient(true, Network.XorEncrypt(JsonUtility.ToJson(bad)));
        Assert.True(ServerFixture.Until(() => ProfileManager.isObjectActif(ProfileManager.GO_RegisterSignUp)));
        Assert.Equal(Network.NetworkStatus.Connected, Network.ConnectionStatus);

        // an older program is answered FSRVERS, which the client reads as a game to update
        string reply = null;
        using (WatsonTcpClient other = ServerFixture.Other(NetworkClient.SERVER_PORT_TXT))
        {
            other.Events.MessageReceived += (o, e) => reply = Encoding.UTF8.GetString(e.Data);
            other.Send(new MessageStruct { Dest = "F", CodeMsg = "FPAL", i2 = DataManager.GameVersionClient - 1, s1 = "TEST_003", s2 = Network.XorEncrypt("0723") }.Serialize());
            Assert.True(ServerFixture.Until(() => reply != null));
        }
        Network.queueReceivedMessage.Enqueue(reply);
        Assert.True(ServerFixture.Until(() => Network.ConnectionStatus == Network.NetworkStatus.GameToUpdate));
    }

    [Fact]
    public void ChangesThePictureThroughTheAvatarList()
    {
        int id = f.SignUp("Omar31", "5555");
        Host.Run("click ChangePictureButton");
        Host.Run("click Icon Button Modern");
        Assert.True(ServerFixture.Until(() => File.Exists(Path.Combine(f.Dir, "Data", "H_Modern", "Male_003.png"))));

        Host.Run("type AvatarsGroup/Avatar3 true");
        Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.Players[id].PlayerAvatarFileName) == "Male_003"));
        Assert.Equal("H_Modern", ProfileManager.player.profile.PlayerAvatarType);
        // a picture the server holds no file for (the player's flag) comes as its placeholder
        Assert.True(ServerFixture.Until(() => File.Exists(Path.Combine(f.Dir, "Data", "Flag", ProfileManager.player.profile.PlayerCountryCode + ".png"))));
    }

    // Issue 17: on the Android player the user's picture comes from the album (the run folder's
    // Gallery) or the camera, scaled to 128x196, and reaches the server as P_<id>.png.
    [Fact]
    public void ChangesThePictureFromTheGalleryAndTheCameraOnAndroid()
    {
        int id = f.SignUp("Rami77", "7777");
        Texture2D photo = new Texture2D(30, 40);   // its bottom half blue, its top half red
        photo.SetPixels(Enumerable.Range(0, 30 * 40).Select(i => i < 30 * 20 ? Color.blue : Color.red).ToArray());
        Directory.CreateDirectory(Path.Combine(f.Dir, "Gallery"));
        File.WriteAllBytes(Path.Combine(f.Dir, "Gallery", "photo.png"), photo.EncodeToPNG());
        Host.Android();
        try
        {
            f.StartClient(false);
            Assert.True(ServerFixture.Until(ServerFixture.Authenticated));
            string kept = Path.Combine(Config.GetDataPath(), "ServerPictures", "Pictures", "P_" + id + ".png");
            Texture2D got = null;
            Func<bool> received = () => f.Read(() =>
            {
                if (!File.Exists(kept)) return false;
                got = new Texture2D(2, 2);
                got.LoadImage(File.ReadAllBytes(kept));
                File.Delete(kept);
                return true;
            });

            Host.Run("click ChangePictureButton");
            Host.Run("click Icon Button Gallery");
            Assert.True(ServerFixture.Until(received));
            Assert.Equal((128, 196), (got.width, got.height));
            Color[] px = got.GetPixels();
            Assert.Equal(Color.blue, px[0]);
            Assert.Equal(Color.red, px[px.Length - 1]);

            Host.Run("click ChangePictureButton");
            Host.Run("click Icon Button Cam");
            Assert.True(ServerFixture.Until(received));
            Assert.Equal((128, 196), (got.width, got.height));
            Assert.All(got.GetPixels(), c => Assert.Equal(Color.white, c));
        }
        finally
        {
            f.CloseClient();
            EngineHost.Platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void SeesAnotherPlayersPicture()
    {
        byte[] png = Encoding.ASCII.GetBytes("not really a png, kept as sent");
        using (WatsonTcpClient other = ServerFixture.Other(NetworkClient.SERVER_PORT_IMG))
            other.Send(Encoding.UTF8.GetBytes("I;Pictures;P_4.png".PadRight(50)).Concat(png).ToArray());
        Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.Players[4].PlayerAvatarFileName) == "P_4.png"));

        f.SignUp("Ines64", "6464");
        GameObject go = new GameObject("OtherPlayer");
        go.AddComponent<RawImage>();
        go.AddComponent<PictureManager>().SetPicture("Pictures", "P_4.png");

        string got = Path.Combine(f.Dir, "Data", "Pictures", "P_4.png");
        Assert.True(ServerFixture.Until(() => File.Exists(got) && File.ReadAllBytes(got).SequenceEqual(png)));
    }

    [Fact]
    public void ShowsTheUnreadBadge()
    {
        int id = f.SignUp("Sami90", "9090");
        using (WatsonTcpClient other = ServerFixture.Other(NetworkClient.SERVER_PORT_TXT))
        {
            other.Send(new MessageStruct { Dest = "F", CodeMsg = "CSTXT", PlayerSender = 2, PlayerTarget = id, s1 = "hello" }.Serialize());
            Assert.True(ServerFixture.Until(() => f.Read(() => f.Srv.UnreadCount(id)) == 1));
        }
        Assert.True(ServerFixture.Until(() => Host.Show("NbMessages/TXT") == "1", 20));
    }

    [Fact]
    public void DropsAnOlderSessionOfTheSamePlayer()
    {
        f.SignUp("Yara12", "1212");
        using (WatsonTcpClient other = ServerFixture.Other(NetworkClient.SERVER_PORT_TXT))
        {
            other.Send(new MessageStruct { Dest = "F", CodeMsg = "FPAL", i2 = DataManager.GameVersionClient, s1 = "Yara12", s2 = Network.XorEncrypt("1212") }.Serialize());
            Assert.True(ServerFixture.Until(() => ProfileManager.isDisconectedByServer));
        }
        Assert.False(Network.isConnected());
    }

    [Fact]
    public void ConnectsOnTheWebGLPath()
    {
        int id = f.SignUp("Webby8", "8888");
        EngineHost.Platform = RuntimePlatform.WebGLPlayer;
        try
        {
            f.StartClient(false);
            Assert.True(ServerFixture.Until(ServerFixture.Authenticated));
            Assert.Equal(Network.NETWORK_WEBSOCKET, Network.NETWORK_TYPE);
            Assert.Equal(id, ProfileManager.player.profile.Id);
            // the server's own sending reaches the player through the websocket too
            lock (f.Srv.Sync)
                NetworkServer.SendStrMsg(SrvManager.Instance.GetIpPort(id), new MessageStruct { Dest = "F", CodeMsg = "CGETNB", i1 = 7 }.Serialize());
            Assert.True(ServerFixture.Until(() => Host.Show("NbMessages/TXT") == "7"));
            // the server closes the websocket: offline, then connected again at the next try
            lock (f.Srv.Sync)
                NetworkServer.server.DisconnectClient(SrvManager.Instance.GetIpPort(id));
            Assert.True(ServerFixture.Until(() => !Network.isConnected()));
            Assert.True(ServerFixture.Until(ServerFixture.Authenticated, 20));
        }
        finally
        {
            f.CloseClient();
            EngineHost.Platform = RuntimePlatform.LinuxPlayer;
        }
    }
}
