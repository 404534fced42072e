using net.galvevel;
using System.IO;
using System.Text.RegularExpressions;
using System;
using UnityEngine;

namespace net.galvevel
{
     /// <summary>
     /// Global client settings and session state shared through static fields, plus small string
     /// and validation helpers.
     /// </summary>
     internal class DataManager
    {
        public enum Mode
        {
            SinglePlayer = 1,
            TwoPlayers = 2
        }

        // Card exchange sepratal
        public const string MSG_SEP             = ";";
        /// <summary>
        /// These must differ from MSG_SEP, the separator MessageStruct.DeSerialize splits on.
        /// MSG_SEP_PLAYER, MSG_SEP_SCORE_PANEL and MSG_SEP_ROOM1 are all "*", so text split on one
        /// of them also splits where another was meant.
        /// </summary>
        public const string MSG_SEP_SCORE       = ":";
        public const string MSG_SEP_PLAYER      = "*";
        public const string MSG_SEP_PLAYERDATA  = "/";
        public const string MSG_SEP_SCORE_PANEL = "*";
        public const string MSG_SEP_LINE        = "#";
        public const string MSG_SEP_ROOM1       = "*";
        public const string MSG_SEP_ROOM2       = "|";


        public static string BaseUsrl = "https://localhost:5001/api/SrvManager";

        public static string gameVersionServer = "1.0";
        public static int GameVersionClient = 200;

        public static bool AdsTestMode = false;
        public static bool isDebugMode = false;
        public static bool isSingleMode = true;
        public static bool isInputAllowed = false;
        public static bool markBestCard = false;
        public static bool isDebug_CG = false;
        public static bool isSelectionByClick = false;// use of simple click to make selection  
        public static float PlayDelay = 7f;            // Delay to play
        public static float BidDelay = 10f;            // Delay to bid
        public static float AutoDelay = 0.1f;          // Delay to play in AUTO mode
        public static float TrickEndDelay = 1.5f;          // Delay between 2 tricks - 
        public static float SendPlayedCardDelay = 0.25f;   // Delay between 2 cards played  - 
        public static float TransitionDelay = 0.2f;    // Delay during a transition in screen
        public static float NewHandDelay = 5f;         // Delay to wait at begining of a hand.
        public static float NetworkDelay = 0.1f;       // Wait time to fetch a message
        public static float NetworkReconnectDelay = 5f;// Maximum wait time to DeConnect
        public static int NetworkMaxplayer = 10000;     // Maximum number of players on server
        public static bool isLastEvent;                  // Is it last event in list to play

        public static bool isDoingEvent = false;                  // Is player dealing an event now

        public static float FastTransitionDelay = 0f;  // Immediate 

        public static bool isGameStarted = false;


        public static int Localplayer_id = -1;         // Id du client sur le serveur : sera attribué automatiquement
        public static int Masterplayer_id = -1;        // Providential player: first to logged-in to a room. Director of the game.

        public static bool c_LeekhaGift = true; // 100 extra point when heart queens is taken
        public static bool c_Tarneeb = true;


        // Remplir les infos de connexion
        public static GameCode typeGame = GameCode.gameLeekhaClassic;

        public static string[] gameNames = new string[] { "400", "Tarneeb", "Leekha", "Leekha JD", "Leekha Spot", "Leekha Pip", "UNO", "Hangman" };
        public static string PlayerNickName = "";
        public static string GameParam = ""; //Pour la CreateRoom => seulement dans player1_id

        public static bool isRoomToCreate; // The player wants to create a new Room, not to join an existring one

        //************** Validations
        public static bool IsValidEmail(string email)
        {
            // An empty or null address counts as valid, so the e-mail is optional and only a
            // non-empty value is checked.
            if (string.IsNullOrEmpty(email))
            {
                return true;
            }

            string strRegex = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$";
            Match re = Regex.Match(email, strRegex);

            return re.Success;
        }


        public static bool CheckDirectoryExists(string path)
        {
            return Directory.Exists(path); // Returns true if the directory exists
        }

        //****************************** String Functions ***********************************
            // Fixed length string with truncate or add space.
        public static string FixedLengthString(string input, int size)
        {
            // "abc" with size 5 gives "abc  ", and "abcdef" with size 3 gives "abc". input must
            // not be null.
            if (input.Length > size)
                return input.Substring(0, size);
            else
                return input.PadRight(size);
        }

        // Return the right part of a string (end)
        public static string StrRight(string str, int n)
        {
            // A null string, or an n at least as long as the string, returns str unchanged.
            // StrRight("hello", 3) is "llo".
            if (str == null || n >= str.Length)
                return str;

            return str.Substring(str.Length - n);
        }

        /// <summary>
        /// Unlike StrRight, a null str throws here.
        /// </summary>
        public static string StrLeft(string str, int n)
        {
            // If str length is less than n
            if (str.Length <= n)
                return str;

            return str.Substring(0, n);
        }


        /// <summary>
        /// Wait interval chosen by trick number and player order, and player order 1 always gets
        /// one extra. With current_user_id -1 it gives 0.5 or 1.5. Trick 0 gives 20 or 21 even in
        /// debug mode. Later tricks give 12 or 13, or 6 or 7 in debug mode.
        /// </summary>
        public static float GetUserInterval(int trickNo, int PlayerOrder, int current_user_id)
        {
            if (current_user_id < 0)
                return 0.5f + (PlayerOrder == 1 ? 1 : 0);  // faire patienter le 1er joueur jusqu'au chargement des cartes
            else

                if (isDebugMode && trickNo > 0)
                return 6 + (PlayerOrder == 1 ? 1 : 0);
            else if (trickNo == 0)
                return 20 + (PlayerOrder == 1 ? 1 : 0);
            else
                return 12+ (PlayerOrder == 1 ? 1 : 0);  // faire patienter le 1er joueur jusqu'au chargement des cartes

        }
    }
}
