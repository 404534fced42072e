/*
 * Keeps the local player's profile and per-game statistics in static state, and drives the Menu
 * and Lobby screens that show and edit them. init wires the scene's buttons and loads the stored
 * profile. Update is called every frame: it drains the network queue through DoReceivedMessage,
 * runs one shared auto-hide timer, prompts for language, terms or sign-up while no profile is
 * ready, and rechecks the server connection on a 30-second cycle. Sign-up, login, avatar and
 * picture changes send messages to the server, and the replies handled in DoReceivedMessage
 * rewrite the profile and persist it through Config.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TMPro;
using System.Linq;

namespace net.galvevel
{

    internal static partial class ProfileManager
    {
        /// <summary>
        /// Cached sign-up form, created on first use by RegisterSignUpShow and reset to null by
        /// GoToScene, so each new scene instantiates a fresh copy.
        /// </summary>
        public static GameObject GO_RegisterSignUp = null;
        /// <summary>
        /// Cached login form, created lazily by LoginShow and cleared by GoToScene like the sign-up
        /// form.
        /// </summary>
        public static GameObject GO_Login = null;
        /// <summary>
        /// Profile panel, looked up by name the first time ShowProfile runs and reused after that.
        /// </summary>
        public static GameObject GO_Profile = null;
        /// <summary>
        /// Avatar popup instantiated once per scene by PopupListAvatarActive; GoToScene sets it
        /// back to null.
        /// </summary>
        public static GameObject GO_PopupAvatars = null;
        /// <summary>
        /// Image objects of the eight avatar slots, index-aligned with GO_ListAvatarsSelection so
        /// slot j's toggle and picture share the same index.
        /// </summary>
        private static List<GameObject> GO_ListAvatars = new List<GameObject>();
        /// <summary>
        /// Toggle objects of the eight avatar slots; PopupAvatarSelection scans them to find which
        /// one is on.
        /// </summary>
        private static List<GameObject> GO_ListAvatarsSelection = new List<GameObject>();
        /// <summary>
        /// Modal message created on the first ShowModalMessage call and kept, since GoToScene does
        /// not clear it.
        /// </summary>
        private static GameObject GO_ModalMessage = null;
        /// <summary>
        /// Picture types of the avatars offered by the server, split from the FLA reply and
        /// parallel to ListAvatarsFiles.
        /// </summary>
        private static string[] ListAvatarsTypes;
        /// <summary>
        /// File names matching ListAvatarsTypes by index; the pair (type, file) is what
        /// PictureManager.SetPicture receives.
        /// </summary>
        private static string[] ListAvatarsFiles;

        /// <summary>
        /// The single local player; its profile is replaced wholesale on login replies and on
        /// LoadProfile.
        /// </summary>
        public static SrvPlayer player = new SrvPlayer();
        /// <summary>
        /// One GameStats entry per game code, rebuilt from Config or from the server's login reply,
        /// and edited by AddGameStats.
        /// </summary>
        public static List<GameStats> playerStats = new List<GameStats>();
        /// <summary>
        /// Gates the sign-up prompt in Update and the waiting loop in RoomSetAvatarCoroutine;
        /// LoadProfile, WriteProfile and the reply handlers all change it.
        /// </summary>
        public static bool isProfileReady = false;
        /// <summary>
        /// Once set by FSDISCONNECT, Update paints the status red and stops retrying the connection
        /// until an LPINFO or FSCL reply clears it.
        /// </summary>
        public static bool isDisconectedByServer = false;
        public static int room_id = 0;
        public static GameObject canvas = null;
        /// <summary>
        /// Seconds since the last connection check; Update checks once it passes 30, and other code
        /// pushes it negative or far forward to delay or skip checks.
        /// </summary>
        public static float InternetTestDelay = 0;
        private static GameObject GO_NetworkStatus = null;
        /// <summary>
        /// Auto-hide timer in seconds; -1 means disarmed, 0 starts counting in Update, and it is
        /// shared by the modal message and the change-picture popup.
        /// </summary>
        private static float IntervalHideModalMessage = -1;
        /// <summary>
        /// Threshold for IntervalHideModalMessage, overwritten by each caller that arms the timer.
        /// </summary>
        private static float DelayHideModalMessage = 5;
        public static string PictureFolderPath = "";
        public static string leaderboard = "";
        /// <summary>
        /// Name of the scene that was active when GoToScene was last called.
        /// </summary>
        public static string PreviousScreen = "";
        public static ChatMessage FreindMessage = new ChatMessage();
        public static bool isInfoPanelShow = false;
        public static int ShowDebugInfoCount = 0;
        /// <summary>
        /// Passed to GetLocationFromIP to fill in country and city when a new profile has no
        /// country code.
        /// </summary>
        public static string IP_GLOBAL;
        /// <summary>
        /// While empty, Update shows the language screen before anything else.
        /// </summary>
        public static string language = "";
        /// <summary>
        /// While empty (and a language is set), Update shows the terms screen before the sign-up
        /// form.
        /// </summary>
        public static string ConditionsAccept = "";
        private static GameObject GO_ChangePicturePopup;

        /// <summary>
        /// Prepares the static state for the scene that was just loaded and must run before Update.
        /// The config is read first, because the data path and the stored profile both come from
        /// it. The canvas is found by name, so a scene without an active object called "Canvas"
        /// leaves canvas null and the later lookups return null. The profile is loaded before it is
        /// shown so the panel reflects stored data. The connection timer restarts, so the first
        /// check comes about 30 seconds later.
        /// </summary>
        public static void init()
        {
            // Everything below needs the config, including GetDataPath and the stored profile read
            // by LoadProfile.
            Config.init(); // every scene reads the config (server IP...), whichever scene the run starts on
            PictureFolderPath = Config.GetDataPath();
            Log.w("PictureFolderPath=" + PictureFolderPath, 3);
            
            canvas = GameObject.Find("Canvas");
            GO_NetworkStatus = FindObjectRecursively(canvas, "NetworkStatus");

            // Only the Menu scene has the change-picture controls, so the button wiring happens
            // only there.
            if (SceneManager.GetActiveScene().name == "Menu")
            {
                // Show change Picture Popup when user wants to change the picture profile
                GameObject go;
                go = FindObjectRecursively(canvas, "ChangePictureButton");
                // Removing the old listeners first keeps a repeated init in the same scene from
                // stacking duplicate click handlers.
                go.GetComponent<Button>().onClick.RemoveAllListeners();
                go.GetComponent<Button>().onClick.AddListener(() => { ShowChangePicturePopup(); });
                GO_ChangePicturePopup = FindObjectRecursively(canvas, "ChangePicturePopup");
                // The popup starts hidden and is opened by ShowChangePicturePopup, which also arms
                // the auto-hide timer.
                GO_ChangePicturePopup.SetActive(false);
                
                WebCamDevice[] cameraDevices = WebCamTexture.devices;
                go = FindObjectRecursively(GO_ChangePicturePopup, "Icon Button Cam");
                // The camera button is shown only when the platform reports at least one webcam
                // device, so CapturePhoto cannot be reached on a device without one.
                if (cameraDevices.Length > 0)
                {
                    go.SetActive(true);
                    // take photo with smartphone camera
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    go.GetComponent<Button>().onClick.AddListener(() => { CapturePhoto(); });
                }
                else
                {
                        go.SetActive(false);
                }
                    
                // take a photo from gallery /album
                go = FindObjectRecursively(GO_ChangePicturePopup, "Icon Button Gallery");
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    go.GetComponent<Button>().onClick.AddListener(() => { ChooseProfilePicture(); });
                    
                    // Show the list of profile picture with 2D character
                go = FindObjectRecursively(GO_ChangePicturePopup, "Icon Button Modern");
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    // The argument picks the avatar family sent to the server: 3 asks for the
                    // "_Modern" folder, any other value for "_BD".
                    go.GetComponent<Button>().onClick.AddListener(() => { PopupListAvatarShow(3); });
                    
                go = FindObjectRecursively(GO_ChangePicturePopup, "Icon Button BD");
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    go.GetComponent<Button>().onClick.AddListener(() => { PopupListAvatarShow(4); });

            }

            // In the Lobby the profile is shown but cannot be edited, so both edit buttons are
            // hidden.
            if (SceneManager.GetActiveScene().name == "Lobby")
            {
                FindObjectRecursively(canvas, "ChangeProfileButton").SetActive(false);
                FindObjectRecursively(canvas, "ChangePictureButton").SetActive(false);
            }
            LoadProfile();
            ShowProfile();

            // NetworkClient.ImageReceived is set to true here, and again after an avatar list has
            // been drawn.
            NetworkClient.ImageReceived = true;
            InternetTestDelay = 0;
        }

        /// <summary>
        /// Per-frame driver that must be called from a MonoBehaviour's Update. Incoming messages
        /// are processed first, so replies act on the state of this frame. Next the shared hide
        /// timer advances. Then the login prompts run, and the connection check runs last. The
        /// early returns in the login block and in the disconnected branch also skip everything
        /// after them for that frame.
        /// </summary>
        public static void Update()
        {
            DoReceivedMessage();

            // Timer example: ShowChangePicturePopup sets it to 0 with a delay of 5; at 60 frames
            // per second it passes 5 after about 300 frames, and then the modal and the popup are
            // both hidden.
            if (IntervalHideModalMessage >= 0)
            {
                IntervalHideModalMessage += Time.deltaTime;
                if (IntervalHideModalMessage > DelayHideModalMessage)
                {
                    IntervalHideModalMessage = -1;
                    HideModalMessage();
                    // The popup exists only in the Menu scene; in other scenes
                    // GO_ChangePicturePopup can be null, and the empty catch absorbs that.
                    try {
                        GO_ChangePicturePopup.SetActive(false);
                    }
                    catch{}
                }

            }
            
            // S'il n'y a pas de profile -> on affiche le login
            if (isProfileReady == false)
            {
                if (SceneManager.GetActiveScene().name == "Menu")
                {
                    // Without a server there is no way to register or log in, so both forms are
                    // hidden. The return also skips the reconnection logic below for this frame
                    // while in the Menu.
                    if (Network.isConnected() == false)
                    {
                        if (GO_RegisterSignUp != null) GO_RegisterSignUp.SetActive(false);
                        if (GO_Login != null) GO_Login.SetActive(false);
                        return;
                    }
                    else
                    {
                        // A form that is already open is left alone, so the player's typing is not
                        // reset every frame.
                        if (isObjectActif(GO_RegisterSignUp) || isObjectActif(GO_Login))
                            return;

                        // Order of first-run screens: language, then terms, then the sign-up form.
                        // Each appears only once the one before it has a value.
                        if (language == "")
                        {
                            MenuManager.Instance.ShowLanguages();
                        }
                        else if (ConditionsAccept == "")
                        {
                            MenuManager.Instance.ShowTermsConditions();
                        }
                        else
                        {
                            Log.w("RegisterSignUpShow ...");
                            RegisterSignUpShow(true);
                        }
                    }
                } // end if (SceneManager.GetActiveScene().name == "Menu")
            } // end if (isProfileReady == false)

            // Gestion de reconnection au server
            InternetTestDelay += Time.deltaTime;

            // After a server-side disconnect, reconnection is not attempted; only the red status
            // is shown.
            if (isDisconectedByServer == true)
            {
                GO_NetworkStatus.GetComponent<Image>().color = Color.red;
                return;
            }
            // Every 30 seconds: reconnect if offline, show yellow with an update notice if the
            // server flagged the version, otherwise show green and clear the messages.
            if (InternetTestDelay > 30)
            {
                if (Network.isConnected() == false)
                {
                    Network.ConnectServer();
                    GO_NetworkStatus.GetComponent<Image>().color = Color.white;
                    ShowNetworkErr(true, "TryingConnect");
                }
                else
                {
                    if (Network.ConnectionStatus == Network.NetworkStatus.GameToUpdate)
                    {
                        GO_NetworkStatus.GetComponent<Image>().color = Color.yellow;
                        ShowNetworkErr(true, "UpdateYourGame");
                    }
                    else
                    {
                        GO_NetworkStatus.GetComponent<Image>().color = Color.green;
                        HideModalMessage();
                        ShowNetworkErr(false);
                    }
                }
                
                // Single mode resets to -10, so the next check waits 40 seconds instead of 30.
                InternetTestDelay = DataManager.isSingleMode ? -10: 0;
                
            }
            
        }

        /// <summary>
        /// Opens the change-picture popup and arms the shared timer, so the popup closes by itself
        /// after 5 seconds if the player chooses nothing; each of the popup's actions disarms the
        /// timer to -1.
        /// </summary>
        static void ShowChangePicturePopup()
        {
            GO_ChangePicturePopup.SetActive(true);
            IntervalHideModalMessage = 0;
            DelayHideModalMessage = 5;
        }
        // Affiche ou cache l'erreur du dernier reseau utilisé
        public static void ShowNetworkErr(bool b, string msg = "")
        {
            if (SceneManager.GetActiveScene().name != "Menu" && SceneManager.GetActiveScene().name != "Lobby")
                return;

            GameObject go = FindObjectRecursively(canvas, "NetworkErr");
            FindObjectRecursively(go, "Text").GetComponent<Text>().text = I18n.Translate(msg);
            go.SetActive(b);
        }

        // Check object status
        public static bool isObjectActif(GameObject go)
        {
            if (go == null) return false;
            return go.activeSelf;
        }

        /// <summary>
        /// Reads a level from a string of code/level pairs separated by '*'. Example:
        /// "2*3,5*4*1.25" becomes the pairs (2, 3.5) and (4, 1.25). In the Menu the highest level,
        /// 3.5, is returned. In other scenes it returns the level paired with the current
        /// DataManager.typeGame, or 0 when no code matches. Any exception is logged and 0 is
        /// returned.
        /// </summary>
        public static float GetPlayerLevel(string input)
        {
            float RangPlayer = 0;
            float PlayerLevel = 0;
            float maxLevel = 0;
            
            
            Log.w("GetPlayerLevel "+input);
            try
            {
                // Commas become dots so a value written as "3,5" parses as 3.5 under the invariant
                // culture used below.
                input = input.Replace(',', '.');
                // Split the input string by asterisk '*'
                string[] parts = input.Split('*');

                // Loop through each part and convert to int or float as necessary
                float[] OutputArray = new float[parts.Length];
                float ValFloat = 0;
                int ValInt = 0;
                int Ctr = 0;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (int.TryParse(parts[i], out ValInt))
                        OutputArray[i] = ValInt;
                    else
                        Log.w("Invalid int value: " + parts[i], 5);

                    // The extra increment makes each loop pass consume one code and one level. A
                    // part that fails to parse leaves 0 in its slot.
                    i++;
                    if (float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ValFloat))
                        OutputArray[i] = ValFloat;
                    else
                        Log.w("Invalid float value: " + parts[i], 5);
                    
                    PlayerLevel += OutputArray[i];
                    maxLevel = Math.Max(maxLevel, OutputArray[i]);
                    // Ctr counts the pairs read; with none read, the player has no level.
                    Ctr++;
                }

                // if no Game result So no level
                if (Ctr == 0)
                    return 0;
                
                // Show MaxLevel on Menu ... 
                if (SceneManager.GetActiveScene().name == "Menu")
                {
                    return maxLevel;
                }

                // Codes sit at the even indexes and levels at the odd ones, so the search steps by
                // 2.
                for (int i = 0; i < OutputArray.Length; i += 2)
                {
                    int gameCode = (int)OutputArray[i];
                    if(gameCode == (int)DataManager.typeGame)
                        return OutputArray[i + 1];
                }
            }
            catch (Exception e)
            {
                Log.w("GetPlayerLevel " + e.Message, 5);
            }

            return RangPlayer;
        }

        // Appelé après une partie pour enregistrer le résultat
        // isATStartGame is true -> on ajoute une partie non encore terminée et la tache est start aussi tot
        public static int AddGameStats(bool isATStartGame, int position = 0, bool ParternerWinner = false)
        {
            int score = 0;
            GameStats GS = new GameStats();

            // Recupère la stats de la game depuis playerStats, si pas trouve en ajoute un
            for (int i = 0; i < playerStats.Count; i++)
            {
                // The entry for the current game is taken out and re-added below, so the list
                // never holds two entries for the same game code; if none exists, a new zeroed
                // entry is used.
                if (playerStats[i].GameCode == (int)DataManager.typeGame)
                {
                    GS = playerStats[i];
                    playerStats.RemoveAt(i);
                    break;
                }
            }

            GS.Id = player.profile.Id;
            GS.GameCode = (int)DataManager.typeGame;

            if (isATStartGame) // mark the start of the game not ended
            {
                GS.gamesCount++;
            }
            else
            {
                // Points by position: 1st is a win worth 5 (3 in single mode); 2nd is a win worth
                // 4 (2 in single mode) in Bella or Tarneeb, or 2 points with no win in other
                // games; 3rd is 2 or 1 and 4th is 1 or 0, depending on ParternerWinner; any other
                // position scores 0.
                switch (position)
                {
                    case 1:
                        GS.gamesWon++;
                        score = DataManager.isSingleMode ? 3 : 5;
                        break;
                    case 2:
                        if (DataManager.typeGame == GameCode.gameBella || DataManager.typeGame == GameCode.gameTarneeb)
                        {
                            GS.gamesWon++;
                            score = DataManager.isSingleMode ? 2 : 4;
                        }
                        else
                        {
                            score = 2;
                        }

                        break;
                    case 3:
                        score = ParternerWinner ? 2 : 1;
                        break;
                    case 4:
                        score = ParternerWinner ? 1 : 0;
                        break;
                }

                // Points add to the running total; for example, two first places in multiplayer
                // give PlayerScore 10.
                GS.PlayerScore += score;
            }
            
            // Ajoute
            playerStats.Add(GS);
            // WriteProfile also recomputes isProfileReady from the nickname and Id, so recording a
            // game can change that flag.
            WriteProfile();

            // Send my game stat to server
            Network.SendMsg(new MessageStruct
            {
                Dest = "F", CodeMsg = "FSS", PlayerSender = player.profile.Id, PlayerTarget = -99,
                i1 = (int)DataManager.typeGame, i2 = GS.PlayerScore, i3 = GS.gamesCount, i4 = GS.gamesWon
            });

            return score;
        }

        // Retourne les stats du player, pour le jeux en cour si scene == Game
        // autrement les stats du player pour tous les jeux
        public static GameStats GetGameStats()
        {
            GameStats stat = new GameStats();
            
            if (SceneManager.GetActiveScene().name == "Menu")
            {
                for (int i = 0; i < playerStats.Count; i++)
                {
                    stat.Id = playerStats[i].Id;
                    stat.GameCode = -1;
                    // Example: entries with levels 2 and 4.5 and 10 and 6 games give a combined
                    // level of 4.5 and a game count of 16.
                    stat.PlayerLevel = Math.Max(stat.PlayerLevel, playerStats[i].PlayerLevel);
                    stat.PlayerScore += playerStats[i].PlayerScore;
                    stat.gamesCount += playerStats[i].gamesCount;
                    stat.gamesWon += playerStats[i].gamesWon;
                    stat.gamesLost += playerStats[i].gamesLost;
                }
            }
            else
            {
                for (int i = 0; i < playerStats.Count; i++)
                {
                    if (playerStats[i].GameCode == (int)DataManager.typeGame)
                        return playerStats[i];
                }
            }

            return stat;
        }

        // update and Show player profile on player Panel
        public static void ShowProfile()
        {

            if (SceneManager.GetActiveScene().name != "Menu" && SceneManager.GetActiveScene().name != "Lobby")
                return;
            
            // The panel is searched for only once and then cached; in scenes without it the method
            // returns quietly.
            if(GO_Profile == null) 
                GO_Profile = FindObjectRecursively(canvas, "ProfilePanel");
            if (GO_Profile == null)
                return;
            
            FindObjectRecursively(GO_Profile, "PlayerNickName").GetComponent<Text>().text = player.profile.NickName;
            FindObjectRecursively(GO_Profile, "ID").GetComponent<Text>().text = player.profile.Id.ToString();
            FindObjectRecursively(GO_Profile, "Name").GetComponent<Text>().text =
                player.profile.PlayerFirstName + ' ' + player.profile.PlayerLastName;
            FindObjectRecursively(GO_Profile, "Mail").GetComponent<Text>().text = player.profile.PlayerEMAIL;
            GameStats st = GetGameStats();
            FindObjectRecursively(GO_Profile, "TotalGames").GetComponent<ProgressBarAnimation>().StartAnimation(st.gamesCount, st.gamesCount, "TotalGames/Value");
            FindObjectRecursively(GO_Profile, "WonGames").GetComponent<ProgressBarAnimation>().StartAnimation( st.gamesWon, st.gamesCount, "WonGames/Value");
            FindObjectRecursively(GO_Profile, "LostGames").GetComponent<ProgressBarAnimation>().StartAnimation(st.gamesLost, st.gamesCount, "LostGames/Value");
            FindObjectRecursively(GO_Profile, "GradeLevel").GetComponent<StarProgress>().SetValue(st.PlayerLevel);
            GameObject go_avatar = FindObjectRecursively(GO_Profile, "Avatar");
            FindObjectRecursively(go_avatar, "Image").GetComponent<PictureManager>().SetPicture(player.profile.PlayerAvatarType, player.profile.PlayerAvatarFileName);
            // The flag picture is selected by the player's country code under the "Flag" picture
            // type.
            FindObjectRecursively(go_avatar, "Flag").GetComponent<PictureManager>().SetPicture("Flag", player.profile.PlayerCountryCode);
        }

        // Cache la liste des avatars 2D du player
        public static void PopupListAvatarHide()
        {
            // Safe to call when the popup was never built, because isObjectActif treats null as
            // inactive.
            if (isObjectActif(GO_PopupAvatars) == false)
                return;
            GO_PopupAvatars.SetActive(false);
        }

        // Retourne et Construit la liste vide des avatars 2D du player
        public static void PopupListAvatarActive()
        {
            if (SceneManager.GetActiveScene().name != "Menu")
                return;

            if (GO_PopupAvatars == null)
            {
                try
                {
                    // Parenting with worldPositionStays false keeps the prefab's layout relative
                    // to the canvas.
                    GO_PopupAvatars = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/AvatarPopup", typeof(GameObject)));
                    GO_PopupAvatars.transform.SetParent(canvas.transform, false);
                    GameObject CloseButton = FindObjectRecursively(GO_PopupAvatars, "CloseButton");
                    CloseButton.GetComponent<Button>().onClick.RemoveAllListeners();
                    CloseButton.GetComponent<Button>().onClick.AddListener(() => { PopupListAvatarHide(); });
                    GO_ListAvatarsSelection.Clear();
                    GO_ListAvatars.Clear();
                    GameObject go;

                    for (int i = 0; i < 8; i++)
                    {
                        go = FindGameObjectInChildren(GO_PopupAvatars, "AvatarsGroup/Avatar" + (i + 1));
                        GO_ListAvatarsSelection.Add(go);
                        // Whichever index the listener passes, PopupAvatarSelection finds the
                        // chosen avatar by scanning the toggles for the one that is on.
                        go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool a) { PopupAvatarSelection(i); });
                        go = FindGameObjectInChildren(go, "Avatar/Image");
                        GO_ListAvatars.Add(go);
                    }
                }
                catch (Exception e)
                {
                    Log.w(e.ToString(), 5);
                    return;
                }
            }

            GO_PopupAvatars.SetActive(true);

        }

        // Affiche la liste des avatars 2D du player, puis demande d'envoyer la liste par le server

        public static void PopupListAvatarShow(int n = 3)
        {
            GO_ChangePicturePopup.SetActive(false);
            IntervalHideModalMessage = -1;
            
            if (SceneManager.GetActiveScene().name != "Menu")
                return;
            
            Log.w("ShowPopupListAvatar " + n, 3);
            PopupListAvatarActive();
            Network.SendMsg(new MessageStruct
            {
                Dest = "F", CodeMsg = "FAFA", PlayerSender = player.profile.Id, PlayerTarget = -99,
                s1 = n == 3 ? (player.profile.PlayerSex == "W" ? "F" : "H") + "_Modern" : (player.profile.PlayerSex == "W" ? "F" : "H") + "_BD", // s1 est le nom du dir ...
                s2 = ""
            }); // No attend d'avoir un nom de dir pour ne pas recalculer la position du client (Men/women)
        }

        // Affiche un message ( et disparait apres delay)
        public static void ShowModalMessage(string msg1, string msg2, Color color, float delay = 0)
        {
            if (GO_ModalMessage == null)
            {
                try
                {
                    // The canvas is looked up again here rather than taken from the static field,
                    // so the modal can be built even before init has run.
                    GameObject Canvas = GameObject.Find("Canvas");
                    GO_ModalMessage =
                        UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/ModalMessage", typeof(GameObject)));
                    GO_ModalMessage.transform.SetParent(Canvas.transform, false);
                }
                catch (Exception e)
                {
                    Log.w(e.ToString(), 5);
                    return;
                }
            }

            GO_ModalMessage.transform.Find("Text1").gameObject.GetComponent<Text>().text = I18n.Translate(msg1);
            GO_ModalMessage.transform.Find("Text2").gameObject.GetComponent<Text>().text = I18n.Translate(msg2);
            GO_ModalMessage.SetActive(true);
            if (delay > 0) { IntervalHideModalMessage = 0; DelayHideModalMessage = delay; }
        }

        // Cache un message
        public static void HideModalMessage()
        {
            if (GO_ModalMessage == null)
                return;
            
            GO_ModalMessage.SetActive(false);
        }

        // Change le Scene et MAJ les variables globales pour la nouvelle scene
        public static void GoToScene(string name)
        {
            // Reinit global variable
            GO_PopupAvatars = null;
            GO_Login = null;
            GO_RegisterSignUp = null;

            // Garde le nom de la scene precedente
            PreviousScreen = SceneManager.GetActiveScene().name;

            // Envoi le nom de la scene / server 
            SendSceneName(name);

            // Loading la nouvelle scene
            SceneManager.LoadScene(name);
        }

        // Envoi le nom de la scene / server
        public static void SendSceneName(string name)
        {
            Log.w("SendSceneName " + name + " ...", 3);

            // Pas de message si offline
            if (Network.ConnectionStatus < Network.NetworkStatus.Connected)
                return;

            if (DataManager.isSingleMode && name == "Game")
                return; // pas de donnée pour autant d'ai

            Network.SendMsg(new MessageStruct { Dest = "F", CodeMsg = "FSN", PlayerSender = player.profile.Id, PlayerTarget = -99, s1 = name});
        }

        // Un Avatar du Popup est sélectionné
        public static void PopupAvatarSelection(int ind)
        {
            Log.w("PopupAvatarSelection " + ind, 7);

            PopupListAvatarHide();

            for (int j = 0; j < GO_ListAvatarsSelection.Count && j < ListAvatarsTypes.Length; j++)
            {
                if (GO_ListAvatarsSelection[j].GetComponent<Toggle>().isOn == true)
                {
                    player.profile.PlayerAvatarType = ListAvatarsTypes[j];
                    player.profile.PlayerAvatarFileName = ListAvatarsFiles[j];

                    SendMsg_PLAYER_PROFILE_SAVE();
                    return;
                }
            }
        }

        // Load Player profile from storage
        public static void LoadProfile()
        {
            string str = Config.GetString("Profile", "");
            Log.w("LoadProfile=" + str);

            if (str != "")
            {
                str = Network.XorDecrypt(str);

                player.profile = JsonUtility.FromJson<PlayerData>(str);

                str = Config.GetString("GameStats", "");
                playerStats = GameStats.StringToGameStats(str); // Les stats des différent jeux

                isProfileReady = true;
            }
        }

        // Write Player profile in storage (ATTENTION !!!! efface tout )
        public static void WriteProfile()
        {
            string str = JsonUtility.ToJson(player.profile);

            // Encrypte
            str = Network.XorEncrypt(str);

            Config.Set("Profile", str);

            str = GameStats.GameStatsToString(playerStats);
            
            Config.Set("GameStats", str);
            
            isProfileReady = (player.profile.NickName.Length > 0)  && player.profile.Id > 0;
        }

        // Affiche l'ecrant de creation d'un player
        public static void RegisterSignUpShow(bool b_show = true)
        {
            if (SceneManager.GetActiveScene().name != "Menu")
                return;

            if (GO_RegisterSignUp == null)
            {
                try
                {
                    GO_RegisterSignUp = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/RegisterSignUp", typeof(GameObject)));
                    GO_RegisterSignUp.transform.SetParent(canvas.transform, false);
                    GameObject go;
                    go = FindObjectRecursively(GO_RegisterSignUp, "SaveButton");
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    go.GetComponent<Button>().onClick.AddListener(() => { OnButtonRegisterSignUp_clicked(); });
                    go = FindObjectRecursively(GO_RegisterSignUp, "ButtonSuggest");
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    go.GetComponent<Button>().onClick.AddListener(() => { OnButtonSignUpSuggest_clicked(); });

                }
                catch (Exception e)
                {
                    Log.w(e.ToString(), 5);
                    return;
                }
            }

            GameObject b = FindObjectRecursively(GO_RegisterSignUp, "SaveButton");
            GameObject goButtonSuggest = FindObjectRecursively(GO_RegisterSignUp, "ButtonSuggest");
            GameObject goSpin = FindObjectRecursively(GO_RegisterSignUp, "WaitSpin");
            GameObject ErrorMsg = FindObjectRecursively(GO_RegisterSignUp, "ErrorMsg");
            ErrorMsg.GetComponent<Text>().text = "";

            if (b_show)
            {
                if (isObjectActif(GO_Login))
                    GO_Login.SetActive(false);

                GO_RegisterSignUp.SetActive(true);
                b.SetActive(true);
                goSpin.SetActive(false);
                // Only one of the two toggles is set on when PlayerSex is "W" or "M"; with any
                // other value both start off.
                FindObjectRecursively(GO_RegisterSignUp, "Women").GetComponent<Toggle>().isOn = player.profile.PlayerSex == "W";
                FindObjectRecursively(GO_RegisterSignUp, "Man").GetComponent<Toggle>().isOn = player.profile.PlayerSex == "M";
                FindObjectRecursively(GO_RegisterSignUp, "Nickname").GetComponent<TMP_InputField>().text = player.profile.NickName;
                {
                    FindObjectRecursively(GO_RegisterSignUp, "Password").GetComponent<TMP_InputField>().text = player.profile.Password;
                    FindObjectRecursively(GO_RegisterSignUp, "Mail").GetComponent<TMP_InputField>().text = player.profile.PlayerEMAIL;
                    FindObjectRecursively(GO_RegisterSignUp, "FirstName").GetComponent<TMP_InputField>().text = player.profile.PlayerFirstName;
                    FindObjectRecursively(GO_RegisterSignUp, "LastName").GetComponent<TMP_InputField>().text = player.profile.PlayerLastName;
                }
            }
            else
            {
                GO_RegisterSignUp.SetActive(false);
                ShowProfile();
            }
        }
        
        /// <summary>
        /// Fills the form with a random nickname for the selected sex and a random four-digit
        /// password. The '0000' prefix guarantees at least four characters. For example, a random
        /// value of 42 becomes "000042", and keeping its right end gives "0042", so leading zeros
        /// are possible.
        /// </summary>
        public static void OnButtonSignUpSuggest_clicked()
        {
            string nickname = FindObjectRecursively(GO_RegisterSignUp, "Women").GetComponent<Toggle>().isOn == true ? "W" : "M"; ;
            
            nickname = Auto.GetRandomNickname(nickname);

            FindObjectRecursively(GO_RegisterSignUp, "Nickname").GetComponent<TMP_InputField>().text = nickname;

            byte[] rndBytes = new byte[4];
            // The password digits come from the cryptographic generator, not UnityEngine.Random.
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(rndBytes);
            string PlayerPWD = "0000" + (BitConverter.ToUInt32(rndBytes, 0) % 9999999).ToString(); // On peut mettre des passwd avec des zero au debut
            PlayerPWD = DataManager.StrRight(PlayerPWD, 4);
            FindObjectRecursively(GO_RegisterSignUp, "Password").GetComponent<TMP_InputField>().text = PlayerPWD;
        }

        /// <summary>
        /// Validates the sign-up form and sends the profile to the server, in this order: nickname
        /// of at least 3 characters, allowed nickname, valid email, non-empty password. The first
        /// failure shows its error and stops. On success the Save button turns into the spinner.
        /// The FSRL handler relies on that spinner being active to tell a refused sign-up from a
        /// failed login.
        /// </summary>
        public static void OnButtonRegisterSignUp_clicked()
        {
            GameObject NickName = FindObjectRecursively(GO_RegisterSignUp, "Nickname");
            GameObject goMsgErr = FindObjectRecursively(GO_RegisterSignUp, "ErrorMsg");
            player.profile.NickName = NickName.GetComponent<TMP_InputField>().text;

            if (player.profile.NickName.Length < 3)
            {
                goMsgErr.GetComponent<Text>().text = I18n.Translate("ChooseNicknameMin3Letters");
                return;
            }

            if (SrvPlayer.IsValidNickname(player.profile.NickName) == false)
            {
                goMsgErr.GetComponent<Text>().text = I18n.Translate("InvalidReservedNickname");
                return;
            }

            GameObject Mail = FindObjectRecursively(GO_RegisterSignUp, "Mail");
            player.profile.PlayerEMAIL = Mail.GetComponent<TMP_InputField>().text;

            if (DataManager.IsValidEmail(player.profile.PlayerEMAIL) == false)
            {
                goMsgErr.GetComponent<Text>().text = I18n.Translate("PasswordRecoveryEmail");
                return;
            }

            GameObject Password = FindObjectRecursively(GO_RegisterSignUp, "Password");
            player.profile.Password = Password.GetComponent<TMP_InputField>().text;
            if (player.profile.Password == "")
            {
                goMsgErr.GetComponent<Text>().text = I18n.Translate("Please choose your Password");
                return;
            }
            GameObject goButtonSave = FindObjectRecursively(GO_RegisterSignUp, "SaveButton");
            GameObject goSpin = FindObjectRecursively(GO_RegisterSignUp, "WaitSpin");
            goButtonSave.SetActive(false);
            goSpin.SetActive(true);

            GameObject FirstName = FindObjectRecursively(GO_RegisterSignUp, "FirstName");
            player.profile.PlayerFirstName = FirstName.GetComponent<TMP_InputField>().text;
            GameObject LastName = FindObjectRecursively(GO_RegisterSignUp, "LastName");
            player.profile.PlayerLastName = LastName.GetComponent<TMP_InputField>().text;
            GameObject Women = FindObjectRecursively(GO_RegisterSignUp, "Women");
            player.profile.PlayerSex = Women.GetComponent<Toggle>().isOn == true ? "W" : "M";

            // Trouve le pays par l'adresse IP
            if (player.profile.PlayerCountryCode == "")
            {
                GetLocationFromIP(IP_GLOBAL, out player.profile.PlayerCountryCode,
                    out player.profile.PlayerCountry, out player.profile.PlayerCity);
            }
            SendMsg_PLAYER_PROFILE_SAVE(); // We send it to server to valid and save it, before we write new profile and exit this screen
        } // End of OnButtonRegisterSignUp_clicked

        // Demande au server saisie ou modif du profile
        public static void SendMsg_PLAYER_PROFILE_SAVE()
        {
            if (Network.isConnected() == false)
                return;

            Log.w("SendMsg_PLAYER_PROFILE_SAVE  NickName=" + player.profile.NickName, 2);

            MessageStruct GC = new MessageStruct();
            // Send FPAS or FPAC
            GC.CodeMsg = player.profile.Id == 0 ? "FPAC" : "FPAS";
            GC.Dest = "F";
            GC.i2 = DataManager.GameVersionClient;
            GC.s1 = DataManager.GameVersionClient.ToString();
            GC.s2 = player.profile.NickName;
            // The timestamp uses the device's local time, formatted as year, month, day then time,
            // e.g. "20240131 18:05:09".
            player.profile.LastUpdate = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
            GC.x = Json.PlayerDataToJson(player.profile);
            GC.x = Network.XorEncrypt(GC.x);
            
            ShowLoginWait();
            Network.SendStrMsg(GC.Serialize(), GC.Dest);
        }

        // Demande au server Vérification pour la connexion
        public static void SendMsgConnectionLogin(string NickName, string Password)
        {
            Log.w("SendMsgConnectionConfirmation  NickName=" + player.profile.NickName, 4);

            MessageStruct GC = new MessageStruct { CodeMsg = "FPAL", Dest = "F", i1 = 0, i2 = DataManager.GameVersionClient, s1 = NickName, s2 = Network.XorEncrypt(Password) };
            
            ShowLoginWait();
            Network.SendStrMsg(GC.Serialize(), GC.Dest);
        }

        // Cache l'ecrant d'Inscription si il est actif
        public static void OnButtonRegisterClose_clicked()
        {
            Log.w("OnButtonRegisterClose_clicked ...");
            GO_RegisterSignUp.SetActive(false);
        }

        // On a cliqué sur le boutton Inscrption
        public static void OnButtonLoginSignUp_clicked()
        {
            Log.w("OnButtonRegisterSignUp_clicked ...");

            string NickName = FindObjectRecursively(GO_RegisterSignUp, "Nickname").GetComponent<TMP_InputField>().text;
            string Password = FindObjectRecursively(GO_RegisterSignUp, "Password").GetComponent<TMP_InputField>().text;
            string Mail = FindObjectRecursively(GO_RegisterSignUp, "Mail").GetComponent<TMP_InputField>().text;
            string Sex = FindObjectRecursively(GO_RegisterSignUp, "Women").GetComponent<Toggle>().isOn == true ? "W" : "M"; ;

            Log.w("NickName=" + NickName);
            Log.w("Mail=" + Mail);
            Log.w("Sexe=" + Sex);

            GO_RegisterSignUp.SetActive(false);

        } // End of OnButtonLoginSignUp_clicked

        // Affiche l'ecrant de connexion
        public static void LoginShow(bool b = false)
        {
            if (SceneManager.GetActiveScene().name != "Menu")
                return;

            if (GO_Login == null)
            {
                try
                {
                    GO_Login = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/RegisterLogIn", typeof(GameObject)));
                    GO_Login.transform.SetParent(canvas.transform, false);
                    // The login button is searched from the whole canvas, so the first object
                    // named ButtonLogIn under the canvas receives the handler.
                    GameObject go = FindObjectRecursively(canvas, "ButtonLogIn");
                    go.GetComponent<Button>().onClick.RemoveAllListeners();
                    go.GetComponent<Button>().onClick.AddListener(() => { OnButtonLogin(); });
                }
                catch (Exception e)
                {
                    Log.w(e.ToString(), 5);
                    return;
                }
            }

            if (b)
            {
                if (isObjectActif(GO_RegisterSignUp)) GO_RegisterSignUp.SetActive(false); // (no mix action)
                GameObject NickName = FindObjectRecursively(GO_Login, "Nickname");
                GameObject Password = FindObjectRecursively(GO_Login, "Password");

                GO_Login.SetActive(true);
                NickName.GetComponent<TMP_InputField>().text = player.profile.NickName;
                Password.GetComponent<TMP_InputField>().text = player.profile.Password;
            }
            else
            {
                GO_Login.SetActive(false);
            }
        }

        // Login Ok
        public static void OnButtonLogin()
        {
            Log.w("OnButtonLogin ...");

            string NickName = FindObjectRecursively(GO_Login, "Nickname").GetComponent<TMP_InputField>().text;
            string Password = FindObjectRecursively(GO_Login, "Password").GetComponent<TMP_InputField>().text;

            Log.w("NickName=" + NickName);

            GO_Login.SetActive(false);
            ShowModalMessage("", "PleaseWait", Color.blue, 7);
            SendMsgConnectionLogin(NickName, Password);
        } // End of OnButtonLogin

        public static void OnButtonLoginClose_clicked()
        {
            Log.w("OnButtonRegisterClose_clicked ...");
            GO_Login.SetActive(false);
        }

        // Handle Received message
        public static void DoReceivedMessage()
        {
            MessageStruct GC = new MessageStruct();
            while (Network.queueReceivedMessage.TryDequeue(out string received)) Network.listReceivedMessage.Add(received);
            // Parcours la liste des recus et les traites
            for (int i = 0; i < Network.listReceivedMessage.Count; i++)
            {
                string msgReceived = Network.listReceivedMessage[i];
                if (!GC.DeSerialize(msgReceived))
                {
                    Log.w("Profile Received Msg ignored" + msgReceived, 5);
                    Network.listReceivedMessage.RemoveAt(i);
                    return;
                }

                // Successful login: the forms and modal close, the decrypted profile and the stats
                // from s1 replace the local ones and are saved, and the status becomes
                // authenticated. WriteProfile runs after the profile is replaced, so readiness
                // reflects the server's Id.
                if (GC.CodeMsg == "LPINFO" || GC.CodeMsg == "FSCL") // "FSCL" Server successful Connection Login for Android ...
                {
                    Log.w("Profile - " + Consts.GetName(GC.CodeMsg), 3);
                    Network.listReceivedMessage.RemoveAt(i);
                    HideModalMessage();
                    RegisterSignUpShow(false);
                    LoginShow(false);
                    isDisconectedByServer = false;
                    GC.x = Network.XorDecrypt(GC.x);
                    player.profile = Json.JsonToPlayerData(GC.x);
                    
                    playerStats = GameStats.StringToGameStats(GC.s1);   // Reconstitue les stats des jeux
                    WriteProfile();
                    Log.w("Player " + player.profile.NickName + " id=" + player.profile.Id + " authentifié ...", 4);
                    ShowNetworkErr(false);
                    DataManager.Localplayer_id = player.profile.Id;
                    Network.ConnectionStatus = Network.NetworkStatus.ConnectedAuthentificated;
                    ShowProfile();
                    return;
                }

                // The server requires a newer client. The profile is marked ready so no sign-up
                // prompt appears, and Id is zeroed. The connection timer jumps ahead, so the
                // reconnection check waits roughly 1000 extra seconds.
                if (GC.CodeMsg == "FSRVERS") // Server game version No match the client one -> client -> to update
                {
                    Log.w("Profile - " + Consts.GetName(GC.CodeMsg), 3);
                    Network.listReceivedMessage.RemoveAt(i);
                    isProfileReady = true;
                    HideModalMessage();
                    player.profile.Id = 0; // Pour ne pas envoyer un message a chaque fois
                    Network.ConnectionStatus = Network.NetworkStatus.GameToUpdate;
                    InternetTestDelay += 1000; // Ne pas checker la connection internet pour ne pas forcer client
                    return;
                }
                if (GC.CodeMsg == "CGETNB") // Nb connected players 
                {
                    Log.w("Profile - " + Consts.GetName(GC.CodeMsg), 3);
                    Network.listReceivedMessage.RemoveAt(i);
                    if (SceneManager.GetActiveScene().name == "Menu")
                        MenuManager.Instance.ShowNbMessage(GC.i1);
                    return;
                }
                // Handled as a refusal: the profile is marked not ready, Id is zeroed, and the
                // status drops to Connected. If the sign-up spinner is showing, the sign-up form
                // reopens with the nickname error. Otherwise the login form reopens with a login
                // error, or nothing is shown if no login form exists.
                if (GC.CodeMsg == "FSRL") // Server successful Connection Login
                {
                    Log.w("Profile - " + Consts.GetName(GC.CodeMsg), 3);
                    Network.listReceivedMessage.RemoveAt(i);
                    isProfileReady = false;
                    HideModalMessage();
                    player.profile.Id = 0; // Pour ne pas envoyer un message a chaque fois
                    Network.ConnectionStatus = Network.NetworkStatus.Connected; // Connecté au server mais pas encore autorisé / partie
                    // FindObjectRecursively2 is used because a missing spinner is an expected case
                    // here and should not log an error.
                    if (isObjectActif(GO_RegisterSignUp) && isObjectActif(FindObjectRecursively2(GO_RegisterSignUp, "WaitSpin"))) // sign-up refused: the form again, with the reason
                    {
                        RegisterSignUpShow(true);
                        FindObjectRecursively(GO_RegisterSignUp, "ErrorMsg").GetComponent<Text>().text = I18n.Translate("InvalidReservedNickname");
                        return;
                    }
                    if (GO_Login == null)
                        return;
                    FindObjectRecursively(GO_Login, "ErrorMsg").GetComponent<Text>().text =
                        I18n.Translate("LoginIncorrect");
                    LoginShow(true);
                    return;
                }
                // Avatar list reply: s1 holds the picture types and s2 the file names, both
                // separated by '/'. They are drawn into the popup slots pairwise. Example: s1
                // "A/A" and s2 "x/y" fill two slots and leave the other six as they were.
                if (GC.CodeMsg == "FLA") // Avatar liste
                {
                    Log.w("Profile - " + Consts.GetName(GC.CodeMsg), 3);
                    Network.listReceivedMessage.RemoveAt(i);
                    PopupListAvatarActive();
                    {
                        // Full alpha makes the popup visible in case its CanvasGroup starts faded.
                        GO_PopupAvatars.GetComponent<CanvasGroup>().alpha = 1f;
                        ListAvatarsTypes = GC.s1.Split(new string[] { "/" }, StringSplitOptions.None);
                        ListAvatarsFiles = GC.s2.Split(new string[] { "/" }, StringSplitOptions.None);
                        for (int j = 0; j < ListAvatarsFiles.Length && (j < ListAvatarsTypes.Length) && (j < ListAvatarsFiles.Length &&
                                                                                                         (j < GO_ListAvatars.Count)); j++)
                        {
                            GO_ListAvatars[j].GetComponent<PictureManager>().SetPicture(ListAvatarsTypes[j], ListAvatarsFiles[j]);
                        }
                        NetworkClient.ImageReceived = true;
                        return;
                    };

                }
                // Server-side disconnect: a 100-second modal is shown and the connection is
                // closed. Update then stops reconnecting because isDisconectedByServer is set.
                if (GC.CodeMsg == "FSDISCONNECT") // Le player a ete mis déconnecté par le server
                {
                    Log.w("Player disconnected by server ",3);
                    Network.listReceivedMessage.RemoveAt(i);
                    isProfileReady = false;
                    isDisconectedByServer = true;
                    ShowModalMessage("PlayerDisconnectedByServer", "", Color.cyan, 100);
                    Network.DisConnectServer(false);
                    return;
                }
            } // for i
        } // End of DoReceivedMessage function

        // Recupere une photo depuis galerie / album
        public static void ChooseProfilePicture()
        {
            Texture2D texture = null;
            GO_ChangePicturePopup.SetActive(false);
            IntervalHideModalMessage = -1;
            
            Log.w("ChooseProfilePicture 1");
            
            if (Application.isMobilePlatform || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Log.w("ChooseProfilePicture 2");
                // The picture is saved and sent in the callback, which comes once chosen, after this call has returned
                NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
                {
                    Log.w("ChooseProfilePicture 3");
                    // A cancelled pick gives a null path, leaving texture null so the callback
                    // exits without changing anything.
                    if (path != null)
                    {
                        Log.w("ChooseProfilePicture 4:"+path);

                        byte[] fileData = File.ReadAllBytes(path);
                        // The 2 by 2 size is only a placeholder; LoadImage resizes the texture to
                        // the decoded image.
                        texture = new Texture2D(2, 2);
                        texture.LoadImage(fileData);
                    }
                    if (texture == null)
                        return;
            
                    Log.w("texture avant W=" + texture.width + " H=" + texture.height);
                    TextureScale.Bilinear(texture, 128, 196); //196 height to keep proportions
                    Log.w("texture après W=" + texture.width + " H=" + texture.height);

                    // Write File to Picture folder
                    byte[] bytes = texture.EncodeToPNG();

                    string fileName = "P_" + player.profile.Id + ".png";
                    string directoryPath = Path.Combine(Config.GetDataPath(), "Pictures");

                    // Create the directory if it doesn't exist
                    if (!Directory.Exists(directoryPath)) {Directory.CreateDirectory(directoryPath);}
                    // Write the PNG data to the file
                    File.WriteAllBytes(Path.Combine(directoryPath, fileName), bytes);
                    // Update player profile and send it to update server
                    player.profile.PlayerAvatarType = "Pictures";
                    player.profile.PlayerAvatarFileName = fileName;
                    // The bytes are sent under the same type and file name that the profile now
                    // references, so both point to the same picture.
                    NetworkClient.SendBytes("Pictures", fileName, bytes);
                    WriteProfile();

                    ShowProfile();
                }, I18n.Translate("ChoosePicture"), "image/*");
            }
        }

        // Prend une photo avec l'appareil en cour d'utilisation (smartphone)
        public static void CapturePhoto()
        {
            Texture2D texture = null;
            GO_ChangePicturePopup.SetActive(false);
            IntervalHideModalMessage = -1;
            
            if (Application.isMobilePlatform)
            {
                // The photo is saved and sent in the callback, which comes once taken, after this call has returned
                NativeCamera.Permission permission =NativeCamera.TakePicture((path) =>
                {
                    if (path != null)
                    {
                        byte[] fileData = File.ReadAllBytes(path);
                        texture = new Texture2D(2, 2);
                        texture.LoadImage(fileData);
                    }
                    if (texture == null)
                        return;
            
                    Log.w("texture avant W=" + texture.width + " H=" + texture.height);
                    TextureScale.Bilinear(texture, 128, 196); //196 height to keep proportions
                    Log.w("texture après W=" + texture.width + " H=" + texture.height);

                    // Write File to Picture folder
                    byte[] bytes = texture.EncodeToPNG();
                    string fileName = "P_" + player.profile.Id + ".png";
                    string directoryPath = Path.Combine(Config.GetDataPath(), "Pictures");

                    // Create the directory if it doesn't exist
                    if (!Directory.Exists(directoryPath)) {Directory.CreateDirectory(directoryPath);}
                    // Write the PNG data to the file
                    File.WriteAllBytes(Path.Combine(directoryPath, fileName), bytes);
                    // Update player profile and send it to update server
                    player.profile.PlayerAvatarType = "Pictures";
                    player.profile.PlayerAvatarFileName = fileName;
                    NetworkClient.SendBytes("Pictures", fileName, bytes);
                    WriteProfile();

                    ShowProfile();
                });
            }
        }

        // Retrourne le Path du game Object du jeux de carte
        public static string GetGameObjectPath(GameObject obj)
        {
            if (obj.transform.parent == null)
            {
                return "/" + obj.name;
            }
            else
            {
                return GetGameObjectPath(obj.transform.parent.gameObject) + "/" + obj.name;
            }
        }

        // Retourne le game object qui correspond au path d'un parent
        public static GameObject FindGameObjectInChildren(GameObject parentGameObject, string gameObjectName)
        {
            Transform t = parentGameObject.transform.Find(gameObjectName);
            if (t != null)
            {
                return t.gameObject;
            }
            else
            {
                Log.w("Le GameObject " + gameObjectName + " n'a pas été trouvé dans la descendance de " + parentGameObject.name, 5);
                return null;
            }
        }
        
        // Look for an Item in hierarchy
        public static GameObject FindObjectRecursively(GameObject parent, string name)
        {
            GameObject ret = FindObjectRecursively2(parent, name); // Recursive  try to find in children object
            if (ret == null)
                Log.w("FindObject not found: " + name, 5);
            
            return (ret);
        }
        /// <summary>
        /// The silent form of the search, for callers where absence is normal. It walks inactive
        /// objects as well, unlike GameObject.Find, and returns the first match in pre-order; null
        /// for a null parent.
        /// </summary>
        public static GameObject FindObjectRecursively2(GameObject parent, string name)
        {
            if (parent == null)
                return null;
            if (parent.name == name)
            {
                return (parent);
            }

            foreach (Transform child in parent.transform)
            {
                GameObject ret = FindObjectRecursively2(child.gameObject, name);
                if (ret != null)
                    return (ret);
            }

            return null;
        }
        
        /// <summary>
        /// Background color of an avatar by player id: -1, -2 and -3 have their own colors, and
        /// every other id, including real players, gets white.
        /// </summary>
        public static Color GetPlayerColor(int id)
        {
            if (id == -1) return Color.green; // Trop de message a fait passer l'ai en vert
            if (id == -2) return Color.blue;
            if (id == -3) return Color.black;
            return Color.white;
        }

        /// <summary>
        /// Fills room avatar slot NoAvatar once the local profile is ready, polling every 0.2
        /// seconds until then. It must run through StartCoroutine. A picture appears for real
        /// players, and for every slot in the Game scene; other empty Lobby slots show "Join". A
        /// negative id gets the AI flag. Only positive ids show a level. TypeTimer "T" shows the
        /// timer in place of the score bar.
        /// </summary>
        public static IEnumerator RoomSetAvatarCoroutine(GameObject go_parent, int RoomId, int NoAvatar, int PlayerId, string NickName, int typeGame, int Score, string TypeImage, string FileImage, string CountryCode, float PlayerLevel, string TypeTimer = "")
        {
            while (!isProfileReady)
            {
                yield return new WaitForSeconds(0.2f);
            }

            GameObject goAvat = FindGameObjectInChildren(go_parent, "AvatarCircle" + NoAvatar);
            GameObject go = FindGameObjectInChildren(goAvat, "Avatar");
            GameObject go_image = FindGameObjectInChildren(go, "Image");
            GameObject go_none = FindGameObjectInChildren(go, "Join");

            if (PlayerId > 0 || SceneManager.GetActiveScene().name == "Game") // si Partie, on peut avoir des AI au debut (pas de joueurs /game)
            {
                go_image.SetActive(true);
                go_none.SetActive(false);
                PictureManager PM = go_image.GetComponent<PictureManager>();
                // A missing PictureManager is only logged; the call below still runs on the null
                // reference.
                if (PM == null)
                    Log.w("GetComponent PictureManager not found", 5);
                PM.SetPicture(TypeImage, FileImage);
                go.GetComponent<Image>().color = GetPlayerColor(PlayerId);
            }
            else
            {
                go_image.SetActive(false);
                go_none.SetActive(true);
            }

            go = FindGameObjectInChildren(goAvat, "NickName");
            go.GetComponent<Text>().text = NickName;

            // AI or Player Flag
            GameObject goFlag = FindGameObjectInChildren(goAvat, "Flag");
            GameObject goFlagAI = FindGameObjectInChildren(goAvat, "Flag_AI");
            goFlag.SetActive(false);
            goFlagAI.SetActive(false);
            if (PlayerId < 0 )
            {
                goFlagAI.SetActive(true);
            } else
            {
                // No flag is shown for an empty country code, and a failure while setting it
                // leaves the flag hidden.
                if (CountryCode != "")
                {
                    try
                    {
                        goFlag.GetComponent<PictureManager>().SetPicture("Flag", CountryCode);
                        goFlag.SetActive(true);
                    }
                    catch {}
                }
            }
            
            GameObject go_level = FindGameObjectInChildren(goAvat, "GradeLevel");
            go_level.GetComponent<StarProgress>().SetValue(PlayerLevel);
            go_level.SetActive((PlayerId > 0));

            // Score progress Bar
            GameObject scoreBar = FindGameObjectInChildren(goAvat, "ScoreBare");
            GameObject goTimer = FindGameObjectInChildren(goAvat, "Timer");
            if (TypeTimer == "T")
            {
                goTimer.SetActive(true);
                scoreBar.SetActive(false);
            }
            else
            {
                goTimer.SetActive(false);
                // The bar's maximum is the end score for this game type in
                // CardGameRules52.gameScoresEnd, indexed by typeGame.
                int endScore = CardGameRules52.gameScoresEnd[typeGame];
                scoreBar.SetActive(true);
                scoreBar.GetComponent<ProgressBarAnimation>().StartAnimation(Score, endScore, "Value");
                FindGameObjectInChildren(scoreBar, "Value").GetComponent<Text>().text = "Score: " + Score;
            }

        } // End of RoomSetAvatarCoroutine

        // Cache go apres une delai
        public static IEnumerator WaitHideObject(GameObject go, float delay = 5)
        {
            yield return new WaitForSeconds(delay);
            go.SetActive(false);
        }

        /// <summary>
        /// Shows the wait message with a 7-second auto-hide while a server reply is expected;
        /// single mode skips it.
        /// </summary>
        public static void ShowLoginWait()
        {
            if (!DataManager.isSingleMode)
                ShowModalMessage("", "PleaseWait", Color.blue, 7);
        }
        
        /// <summary>
        /// Parses sep-separated integers, keeping the first occurrence of each in order. For
        /// example "5,3,5,x,7" gives [5, 3, 7], and "x" is reported on the console. Null or empty
        /// input gives an empty list.
        /// </summary>
        public static List<int> GetUniqueIntegers(string input, string sep)
        {
            List<int> result = new List<int>();
            if(!string.IsNullOrEmpty(input))
            {
                string[] strValues = input.Split(sep);
                foreach (string str in strValues)
                {
                    if (int.TryParse(str, out int intValue))
                    {
                        if (!result.Contains(intValue))
                        {
                            result.Add(intValue);
                        }
                    }
                    else
                    {
                        Console.WriteLine($"Failed to parse '{str}' as an integer.");
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Inverse of GetUniqueIntegers for the same separator, e.g. [5, 3, 7] with "," gives
        /// "5,3,7".
        /// </summary>
        public static string ConvertIntegersToString(List<int> integers, string sep)
        {
            return string.Join(sep, integers);
        }

        /// <summary>
        /// Retourne une liste de join players uniques dans l'ordre
        /// </summary>
        /// <returns></returns>
        public static List<int> GetListPlayedWith()
        {
            // The list is stored in Config under "PlayedWith" as comma-separated ids.
            return GetUniqueIntegers(Config.GetString("PlayedWith", ""), ",");
        }
        
        // enregistre un player id a la fin de la liste PlayedWith (si existant)
        public static void AddToListPlayedWith(int id)
        {
            if (id < 1 || id == player.profile.Id) return;

            string pw = Config.GetString("PlayedWith", ""); 
            if (pw != "")
            {
                pw += ",";
            }

            pw += id.ToString();
            pw = ConvertIntegersToString(GetUniqueIntegers(pw, ","),",");
            
            Log.w("PlayedWith="+pw);
            Config.Set("PlayedWith", pw);
        }
        
        // Reset la liste à vide
        public static void ResetListPlayedWith()
        {
            // Stores an empty string, which GetListPlayedWith reads as an empty list.
            Config.Set("PlayedWith", "");
        }

    } // End of Profile class
}  // End of namespace
