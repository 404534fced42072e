// Issue 5's jobs (Loading, Menu, Help) run as the example starts them, without the stand-in server.
using System.Globalization;
using System.IO;
using System.Linq;
using net.galvevel;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Keyed by process id, so two test runs at once never share a settings folder; each test then
    /// takes a subfolder named after it.
    /// </summary>
    static readonly string Root = Path.Combine(Path.GetTempPath(), "fun52-menu-" + System.Environment.ProcessId);   // a run beside this one has its own

    // A fresh machine's run folder, holding only the shipped ConfigFun52a.ini (IP=127.0.0.1).
    static string Fresh(string name)
    {
        string dir = Path.Combine(Root, name);
        // The folder is returned so callers can append settings before a scene loads, or read back
        // what a scene saved.
        Host.Start(dir, fresh: true);
        return dir;
    }

    // Menu opened on a machine where a language and the terms were already chosen.
    static void Menu(string name, string lang, string extra = "")
    {
        string dir = Fresh(name);
        // Appended before the Menu loads, so the scene starts with a language and accepted terms;
        // extra carries further lines such as a saved profile and stats.
        File.AppendAllText(Path.Combine(dir, "ConfigFun52a.ini"), "Lang=" + lang + "\nConditionsAccept=Yes\n" + extra);
        Host.LoadScene("Menu");
        Host.Wait(0.2f);
    }

    [Fact]
    public void SplashLoadsTheMenuAfterTwoSeconds()
    {
        Fresh("splash");
        Host.LoadScene("Loading");
        // The checks at 1.5 s and then 2.5 s bracket the two-second switch: still Loading at the
        // first, Menu at the second.
        Host.Wait(1.5f);
        Assert.Equal("Loading", Host.ActiveScene);
        Host.Wait(1f);
        Assert.Equal("Menu", Host.ActiveScene);
    }

    [Fact]
    public void FirstStartAsksTheLanguageThenTheTerms()
    {
        string dir = Fresh("first");
        Host.LoadScene("Menu");
        Host.Wait(0.2f);
        // With no Lang line in the settings the Menu opens on the language choice, and its log
        // file already exists under Logs.
        Assert.True(Host.Find("Languages").activeSelf);
        Assert.True(File.Exists(Path.Combine(dir, "Logs", "Menu.log")));

        Host.Run("click Languages/FR");                  // saves Lang and reloads the Menu in French
        string ini = File.ReadAllText(Path.Combine(dir, "ConfigFun52a.ini"));
        Assert.Contains("Lang=FR", ini);
        Assert.Contains("IP=127.0.0.1", ini);
        Assert.Equal("Tous les jeux", Host.Show("Title"));
        // The terms panel shows only its child for the chosen language: FR is active in the
        // hierarchy while EN stays switched off.
        Assert.True(Host.Find("Conditions/FR").activeInHierarchy);
        Assert.False(Host.Find("Conditions/EN").activeSelf);

        Host.Run("call MenuManager.OnConditionsAccept");
        Assert.False(Host.Find("Conditions").activeSelf);
        // Accepting hides the panel and writes the answer to the same settings file.
        Assert.Contains("ConditionsAccept=Yes", File.ReadAllText(Path.Combine(dir, "ConfigFun52a.ini")));
    }

    [Fact]
    public void OptionsSaveLevelVolumesAndBackground()
    {
        Menu("options", "FR");
        Host.Run("call MenuManager.ShowOptions");
        Assert.True(Host.Find("Options/FR").activeInHierarchy);
        Assert.False(Host.Find("Options/EN").activeSelf);

        Host.Run("type LevelSlider 3");
        Host.Run("call MenuManager.SetLevel");
        Assert.Equal("Difficile", Host.Show("LevelDifficultyText"));
        Host.Run("call SoundManager.SetMusicVolume 0.3");
        Assert.Equal("volume 0.3", Host.Show("SoundManager"));
        Host.Run("call SoundManager.ChangeSoundLevel");   // 1 -> 0.5
        // The button shows the sound level in tenths: 0.5 reads as 5.
        Assert.Equal("5", Host.Show("SoundButton/Text"));
        Host.Run("call Backgrounds.NextBackground");
        Host.Run("call MenuManager.HideOptions");
        Assert.False(Host.Find("Options").activeSelf);

        // Reloading the scene checks that each option was stored in PlayerPrefs and is applied
        // again at start.
        Host.LoadScene("Menu");                              // a new start keeps them
        Host.Wait(0.2f);
        Assert.Equal(3, PlayerPrefs.GetInt("PlayLevel"));
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume"));
        Assert.Equal("5", Host.Show("SoundButton/Text"));
        Assert.Equal(2, PlayerPrefs.GetInt("BackgroundId"));
        GameObject bg = Host.Find("Background");
        // BackgroundId 2 pairs with BackGroundSprites[1]: the saved id and the array index differ
        // by one.
        Assert.Same(bg.GetComponent<Backgrounds>().BackGroundSprites[1], bg.GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void ProfilePanelShowsTheSavedProfile()
    {
        // The profile is stored as JSON passed through Network.XorEncrypt, the form the Menu reads
        // from the Profile line.
        var p = new PlayerData { Id = 42, NickName = "Samir", PlayerFirstName = "Sam", PlayerLastName = "Haddad", PlayerEMAIL = "sam@example.com" };
        var stats = new System.Collections.Generic.List<GameStats>
        {
            new GameStats { GameCode = 0, Id = 42, gamesCount = 10, gamesWon = 6, gamesLost = 4, PlayerLevel = 2.5f },
            new GameStats { GameCode = 1, Id = 42, gamesCount = 2, gamesWon = 1, gamesLost = 1, PlayerLevel = 1f },
        };
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");   // written on a device with a decimal comma
        // Written under fr-FR, PlayerLevel 2.5 comes out with a decimal comma, and the Menu, run
        // in the previous culture, must still read it back as 2.5.
        string written = GameStats.GameStatsToString(stats);
        CultureInfo.CurrentCulture = culture;
        Menu("profile", "EN", "Profile=" + Network.XorEncrypt(JsonUtility.ToJson(p)) + "\nGameStats=" + written + "\n");

        Assert.Equal("Samir", Host.Show("PlayerNickName"));
        Assert.Equal("42", Host.Show("ProfilePanel/ID"));
        Assert.Equal("Sam Haddad", Host.Show("ProfilePanel/Name"));
        Assert.Equal("sam@example.com", Host.Show("ProfilePanel/Mail"));
        // Totals add both games: 10 + 2 = 12 played, 6 + 1 = 7 won, 4 + 1 = 5 lost.
        Assert.Equal("12", Host.Show("TotalGames/Value"));
        Assert.Equal("7", Host.Show("WonGames/Value"));
        Assert.Equal("5", Host.Show("LostGames/Value"));
        // The stars show level 2.5: star 2 is full and star 3 half filled.
        Assert.Equal(1f, Host.Find("ProfilePanel/GradeLevel/Star2/StarImage").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.Equal(0.5f, Host.Find("ProfilePanel/GradeLevel/Star3/StarImage").GetComponent<UnityEngine.UI.Image>().fillAmount);
    }

    [Theory]
    [InlineData("EN", "All games", "Card games")]
    [InlineData("FR", "Tous les jeux", "Jeux de cartes")]
    public void LabelsAreTranslated(string lang, string title, string subtitle)
    {
        Menu("labels" + lang, lang);
        Assert.Equal(title, Host.Show("Title"));
        Assert.Equal(subtitle, Host.Show("Subtitle"));
        // The Arabic title is shaped by ArabicFixer whatever language the labels use, so both rows
        // expect the same shaped text.
        Assert.Equal(ArabicSupport.ArabicFixer.Fix("ألعاب الورق", true, false), Host.Show("ArabicTitle"));
    }

    [Fact]
    public void ArabicLabelsAreShaped()
    {
        Menu("labelsAR", "AR");
        string shaped = Host.Show("Title");
        Assert.Equal(ArabicSupport.ArabicFixer.Fix("كل الألعاب", true, false), shaped);
        // Shaping must change the text, so comparing with the raw string proves the fixer ran
        // rather than the label being copied as typed.
        Assert.NotEqual("كل الألعاب", shaped);
        Assert.Equal(ArabicSupport.ArabicFixer.Fix("العب معنا 400", true, false), Host.Show("ArabicSign"));
    }

    [Fact]
    public void HelpOpensTheGamesPageAndHomeGoesBack()
    {
        Menu("help", "EN");
        Host.Run("call MenuManager.GoToHelp 1");             // Tarneeb
        Assert.Equal("Help", Host.ActiveScene);
        // Help opens on the page of the number passed, with the other games' pages switched off;
        // GoHelp switches pages within the scene, and going back lands on the Menu.
        Assert.Equal("active", Host.Show("Tarneeb_en"));
        Assert.Equal("inactive", Host.Show("400_en"));
        Host.Run("call Help.GoHelp 3");
        Assert.Equal("active", Host.Show("Leekha_en"));
        Host.Run("call Help.GoToPreviousScreen");
        Assert.Equal("Menu", Host.ActiveScene);
    }

    [Fact]
    public void GoLobbyOpensTheLobbyOfThatGame()
    {
        Menu("lobby", "EN");
        Host.Run("call MenuManager.GoLobby 1");
        Assert.Equal("Lobby", Host.ActiveScene);
        // The number passed to GoLobby is the GameCode value: 1 sets typeGame to gameTarneeb and
        // titles the Lobby with its name.
        Assert.Equal(GameCode.gameTarneeb, DataManager.typeGame);
        Assert.Equal("Tarneeb", Host.Show("Canvas/Title"));
    }

    [Fact]
    public void EscapeLeavesTheGame()
    {
        Menu("exit", "EN");
        Assert.False(Host.QuitRequested);
        // Escape on the Menu makes a quit request, which the host records in QuitRequested.
        Host.Run("key Escape");
        Assert.True(Host.QuitRequested);
    }

    // Issue 2: a solo game's first messages go from SrvRoom through Network.SendMsg into
    // Network.listReceivedMessage, where the Game scene takes them and deals the hands.
    [Fact]
    public void SoloGameFirstMessagesReachTheHands()
    {
        Menu("solo", "EN");
        Host.Run("call MenuManager.GoLobby 1");
        var log = new StringWriter();
        TextWriter console = System.Console.Out;
        // Console output is captured only while the solo game starts, so the checks see the Game
        // scene's first messages.
        System.Console.SetOut(log);
        try
        {
            Host.Run("call Lobby.SinglePlayButtonClicked");
            Host.Wait(3);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Equal("Game", Host.ActiveScene);
        Assert.True(DataManager.isSingleMode);
        Assert.Contains("Game msg EV_HAND_BEGIN no=1", log.ToString());
        Assert.Contains("Game msg EV_CARD_DISTRIBUTION no=2", log.ToString());
        // Seat 3 is the local player; he holds a full hand of 13 after the deal message.
        Assert.Equal(13, PlayerHand.Instance[3].hand.Count);
        // the other seats' cards are dealt face down, the player's face up
        Assert.All(PlayerHand.Instance.Take(3).SelectMany(h => h.hand), c => Assert.True(c.transform.Find("Hidden").gameObject.activeSelf, c.cardCod));
        Assert.All(PlayerHand.Instance[3].hand, c => Assert.False(c.transform.Find("Hidden").gameObject.activeSelf, c.cardCod));
    }

    // Issue 17: on the Android player the Menu's Share button hands the subject and text to Android's share sheet.
    [Fact]
    public void SharesTheGameThroughAndroid()
    {
        string dir = Fresh("share");
        File.AppendAllText(Path.Combine(dir, "ConfigFun52a.ini"), "Lang=EN\nConditionsAccept=Yes\n");
        var log = new StringWriter();
        TextWriter console = System.Console.Out;
        try
        {
            // Switched to the Android player before the Menu loads, so the Share call reaches the
            // Android calls the host prints with an [android] prefix.
            Host.Android();
            Host.LoadScene("Menu");
            Host.Wait(0.2f);
            // Capture starts after the Menu loads, so only the lines written by the Share call are
            // checked.
            System.Console.SetOut(log);
            Host.Run("call Share.ShareText");
        }
        finally
        {
            System.Console.SetOut(console);
            // Set back to the desktop player even on failure, as later tests expect the Linux
            // player.
            EngineHost.Platform = RuntimePlatform.LinuxPlayer;
        }
        string[] calls = log.ToString().Split('\n').Select(l => l.TrimEnd()).Where(l => l.StartsWith("[android] ")).ToArray();
        Assert.Contains("[android] android.content.Intent.putExtra(EXTRA_SUBJECT, Come and play cards with me!)", calls);
        Assert.Contains("[android] android.content.Intent.putExtra(EXTRA_TEXT, Play 400, Tarneeb and Leekha with me online.)", calls);
        Assert.Contains("[android] android.content.Intent.createChooser(android.content.Intent, Card games)", calls);
        // Starting the chooser must be the last Android call, after the subject, text and chooser
        // title are set.
        Assert.Equal("[android] currentActivity.startActivity(createChooser)", calls.Last());
    }
}
