/*
 * Defines the short text codes that identify each kind of event message, in groups for profile,
 * leaderboard, friends, chat, game flow, lobby, player connection and room, plus a table that maps
 * each listed code back to its constant name. The string value of a code is what MessageStruct
 * writes into CodeMsg and what ChangerPlayerId compares against; the C# name is not. Renaming a
 * constant therefore changes nothing in a message, while editing a value changes the message text.
 * GetName uses the table to turn a code into its name and returns unchanged any code the table
 * lacks.
 */
using System.Collections.Generic;

namespace net.galvevel
{
    /// <summary>
    /// Everything here is const or static, so it is used without an instance. Codes must never
    /// contain ";": MessageStruct joins and splits its fields on that character, so such a code
    /// would be cut short and shift every later field.
    /// </summary>
    internal class Consts
    {
        //Events List   EventId (ex:"123") for the client to send events to server.
        public const string EV_PROFILE_PLAYER_ASK_SIGNUP                    = "FPASUP"; //'Player ask to signUp 
        public const string EV_PROFILE_PLAYER_ASK_CREATE                    = "FPAC";  //'Create a new player
        /// <summary>
        /// FPAS is the first four letters of FPASUP above. This is harmless because the shown code
        /// compares codes only as whole strings with ==; a StartsWith check would confuse them.
        /// </summary>
        public const string EV_PROFILE_PLAYER_ASK_SAVE                      = "FPAS";  //'Save current player infos
                                                                                       //Server answer
        public const string EV_PROFILE_SERVER_CONFIRM_SIGNUP                = "FSCSUP"; //'Confirmation du sign Up (message + id)

        /// <summary>
        /// Each login code here has a constants entry, so GetName("FSRL") returns
        /// "EV_PROFILE_SERVER_REFUSE_LOGIN" and GetName("FPAL") returns
        /// "EV_PROFILE_PLAYER_ASK_LOGIN".
        /// </summary>
        public const string EV_PROFILE_PLAYER_ASK_LOGIN                     = "FPAL";  // player ask to connect
        public const string EV_PROFILE_SERVER_CONFIRM_LOGIN                 = "FSCL";  // serveur confirm connection (player detail)
        public const string EV_PROFILE_SERVER_REFUSE_LOGIN                  = "FSRL";  // serveur refuse connection (password error)
        public const string EV_PROFILE_SERVER_REFUSE_LOGIN_MAXPLAYERS       = "FSRLMP";   // serveur refuse connection (plus de place)
        public const string EV_PROFILE_SERVER_REFUSE_VERSION                = "FSRVERS";  // serveur refuse connection (client too old)
        public const string EV_PROFILE_SERVER_DISCONNECT_PLAYER             = "FSDISCONNECT"; // serveur force client disconnection
        public const string EV_PROFILE_PLAYER_PICTURE_GET                   = "FPPG";  // Player receive picture of another player
        public const string EV_PROFILE_ASK_FOR_PICTURE                      = "FAFP";  // Player ask for picture of another player
        public const string EV_PROFILE_ASK_FOR_AVATARS                      = "FAFA";  // Player ask avatar list
        public const string EV_PROFILE_LIST_AVATARS                         = "FLA";   // Server receive avatar list
        public const string EV_PROFILE_SCENE_NAME                           = "FSN";   // Evenement pour sauvegarder le nom de la scene en cours de joueur
        public const string EV_PROFILE_SAVE_STAT                            = "FSS";  //'save stat informations away

        public const string EV_LEADERBOARD_REQUEST    = "FLREQ";
        public const string EV_LEADERBOARD_RESPONSE   = "FLRESP";

        /// <summary>
        /// The constants table stores these names as the literal text "EV_FREIND_SEARCH" and
        /// "EV_FREIND_SAVE". Renaming the constants does not change what GetName returns until
        /// those table strings are edited too.
        /// </summary>
        public const string EV_FREIND_SEARCH    = "FFSEARCH";
        public const string EV_FREIND_SAVE      = "FFSAVE";

        /// <summary>
        /// Chat codes start with C, but so do CD and CFTTD among the game codes, so the first
        /// letter alone does not tell which group a code belongs to.
        /// </summary>
        public const string EV_CHAT_GET_LIST     = "CGLIST";
        public const string EV_CHAT_GET_PLYER    = "CGPLAYER";
        public const string EV_CHAT_SEND_TXT     = "CSTXT";
        public const string EV_CHAT_SEND_EMOJ    = "CSEMOJ";
        public const string EV_CHAT_SEND_PHOTO   = "CSPHOTO";
        public const string EV_CHAT_DEL          = "CSDEL";
        public const string EV_CHAT_MARK_READED  = "CREADED";
        public const string EV_CHAT_GET_NB       = "CGETNB";

        /// <summary>
        /// Game codes such as GN, GS and HB are only two letters long. A new value must differ from
        /// every existing one, because the constants initializer throws on a repeated key.
        /// </summary>
        public const string EV_NEW_GAME         = "GN";
        public const string EV_START_GAME       = "GS";
        /// <summary>
        /// With this code, MessageStruct.ChangerPlayerId reads i1 to i4 as player ids and replaces
        /// each one that equals the old id.
        /// </summary>
        public const string EV_CARD_DISTRIBUTION = "CD";

        public const string EV_HAND_BEGIN    = "HB";
        /// <summary>
        /// With this code, ChangerPlayerId replaces i2 when it equals the old id and then rewrites
        /// a leading "id:" in x. For example, player 5 becoming 9 turns x "5:120" into "9:120".
        /// </summary>
        public const string EV_HAND_END      = "HE";

        public const string EV_TRICK_BEGIN   = "TB";
        /// <summary>
        /// With this code, ChangerPlayerId remaps i2 as well as the sender and target; i1, i3, i4
        /// and x are left untouched.
        /// </summary>
        public const string EV_TRICK_END     = "TE";

        public const string EV_BID_YOUR_TIME_TO    = "BYT";
        public const string EV_BID_PLAYER_BID     = "BPB";
        public const string EV_BID_PLAYER_CHOOSE_BID     = "BPC";
        public const string EV_BID_END       = "BE";

        public const string EV_PLAYER_YOUR_TIME_TO_PLAY = "PYT";
        public const string EV_PLAYER_PLAY_CHOOSE_CARD = "PCC";
        public const string EV_PLAYER_PLAY_CARD = "PPC";
        /// <summary>
        /// GARM sits in the constants table after the UNO entries rather than here; entry order in
        /// a Dictionary has no effect on lookups.
        /// </summary>
        public const string EV_ASK_RESEND_MSG       = "GARM";

        public const string EV_PLAYER_ASK_PICK_CARD = "PAPC";
        public const string EV_SEND_PICKED_CARD = "SPC";

        public const string EV_UNO_CHANGE_ORIENTATION = "UCO";
        public const string EV_UNO_CHANGE_COLOR = "UCC";
        public const string EV_CARD_FROM_TABLE_TO_DECK = "CFTTD";

        //Lobby screen
        public const string EV_LOBY_PLAYER_ASK_TO_CONNECT_SERVER = "LCACS"; //Connection ServerSeek
        /// <summary>
        /// LCI is the first three letters of LCI2, another pair kept apart only because codes are
        /// matched whole.
        /// </summary>
        public const string EV_LOBY_CONNECTING_INFO = "LCI"; //Connecting1
        public const string EV_LOBY_CONNECTING_INFO2 = "LCI2"; //Connecting2

        public const string EV_LOBY_PLAYER_ASK_AVAILABLE_ROOMS = "LCAAR";  //Player ask availbale rooms
        public const string EV_LOBY_AVAILABLE_ROOMS = "LAR"; //List of availbale rooms

        public const string EV_LOBY_PLAYER_ASK_TO_JOIN_ROOM = "LCAJR";
        public const string EV_LOBY_PLAYER_ASK_TO_CREATE_ROOM = "LCACR";
        public const string EV_LOBY_ROOM_JOINED = "LRJ";

        public const string EV_PLAYER_INFO = "LPINFO";
        public const string EV_PLAYER_IMAGE = "LPIMG";

        public const string EV_PLAYER_INFO_PUT = "LPIP";
        public const string EV_PLAYER_INFO_PUT_RESPONSE = "LPIPR";


        // from Server when player disconnect or connect
        public const string EV_PLAYER_AUTO         = "P_AUTO";   // switch toauto-play mode
        public const string EV_PLAYER_CONNECT      = "PC";
        public const string EV_PLAYER_DISCONNECT   = "PDC";


        //Room stuff
        public const string EV_ROOM_PAUSE = "RP";
        public const string EV_ROOM_CONTINUE = "RC";
        public const string EV_ROOM_MSG_EMOJ = "RME";
        public const string EV_ROOM_MSG_CHAT = "RMC";
        public const string EV_ROOM_MSG_TXT  = "RMT";

        /// <summary>
        /// This value is not an event code and has no constants entry, so GetName would return it
        /// as given.
        /// </summary>
        public const string CRYPT_KEY = "CRYPT_KEY_PLACEHOLDER";

        /// <summary>
        /// Keys are the code values and values are constant names typed as literal strings rather
        /// than nameof, so a renamed constant keeps its old name here until edited. The collection
        /// initializer calls Add for each pair, so a duplicated code throws during class
        /// initialization, and every later use of Consts then fails with
        /// TypeInitializationException.
        /// </summary>
        public static Dictionary<string, string> constants = new Dictionary<string,string> {
            { EV_PROFILE_PLAYER_ASK_SIGNUP        ,"EV_PROFILE_PLAYER_ASK_SIGNUP" },
            { EV_PROFILE_PLAYER_ASK_CREATE        ,"EV_PROFILE_PLAYER_ASK_CREATE" },
            { EV_PROFILE_PLAYER_ASK_SAVE          ,"EV_PROFILE_PLAYER_ASK_SAVE"  },
            { EV_PROFILE_SERVER_CONFIRM_SIGNUP    ,"EV_PROFILE_SERVER_CONFIRM_SIGNUP" },
            { EV_PROFILE_PLAYER_ASK_LOGIN         ,"EV_PROFILE_PLAYER_ASK_LOGIN"  },
            { EV_PROFILE_SERVER_CONFIRM_LOGIN     ,"EV_PROFILE_SERVER_CONFIRM_LOGIN" },
            { EV_PROFILE_SERVER_REFUSE_LOGIN      ,"EV_PROFILE_SERVER_REFUSE_LOGIN"  },
            { EV_PROFILE_SERVER_REFUSE_LOGIN_MAXPLAYERS      ,"EV_PROFILE_SERVER_REFUSE_LOGIN_MAXPLAYERS"  },
            { EV_PROFILE_SERVER_REFUSE_VERSION      ,"EV_PROFILE_SERVER_REFUSE_VERSION"  },
            { EV_PROFILE_PLAYER_PICTURE_GET       ,"EV_PROFILE_PLAYER_PICTURE_GET"  },
            { EV_PROFILE_ASK_FOR_PICTURE          ,"EV_PROFILE_ASK_FOR_PICTURE"  },
            { EV_PROFILE_ASK_FOR_AVATARS          ,"EV_PROFILE_ASK_FOR_AVATARS"  },
            { EV_PROFILE_LIST_AVATARS             ,"EV_PROFILE_LIST_AVATARS"  },
            { EV_PROFILE_SCENE_NAME               ,"EV_PROFILE_SCENE_NAME"  },
            { EV_PROFILE_SAVE_STAT                ,"EV_PROFILE_SAVE_STAT"  },
            { EV_LEADERBOARD_REQUEST              ,"EV_LEADERBOARD_REQUEST"  },
            { EV_LEADERBOARD_RESPONSE             ,"EV_LEADERBOARD_RESPONSE"  },
            { EV_FREIND_SEARCH                    ,"EV_FREIND_SEARCH"  },
            { EV_FREIND_SAVE                      ,"EV_FREIND_SAVE"  },

            { EV_NEW_GAME        ,"EV_NEW_GAME" },         
            { EV_START_GAME      ,"EV_START_GAME" },       
            { EV_CARD_DISTRIBUTION ,"EV_CARD_DISTRIBUTION" },

            { EV_HAND_BEGIN    ,"EV_HAND_BEGIN" },    
            { EV_HAND_END      ,"EV_HAND_END" },      

            { EV_TRICK_BEGIN   ,"EV_TRICK_BEGIN" },   
            { EV_TRICK_END     ,"EV_TRICK_END" },     

            { EV_BID_YOUR_TIME_TO   ,"EV_BID_YOUR_TIME_TO" },    
            { EV_BID_PLAYER_BID     ,"EV_BID_PLAYER_BID" },      
            { EV_BID_PLAYER_CHOOSE_BID     ,"EV_BID_PLAYER_CHOOSE_BID" },      
            { EV_BID_END       ,"EV_BID_END" },    

            { EV_PLAYER_YOUR_TIME_TO_PLAY   ,"EV_PLAYER_YOUR_TIME_TO_PLAY" }, 
            { EV_PLAYER_PLAY_CHOOSE_CARD    ,"EV_PLAYER_PLAY_CHOOSE_CARD" },  
            { EV_PLAYER_PLAY_CARD           ,"EV_PLAYER_PLAY_CARD" },

            { EV_PLAYER_ASK_PICK_CARD           ,"EV_PLAYER_ASK_PICK_CARD" },

            { EV_SEND_PICKED_CARD           ,"EV_SEND_PICKED_CARD" },   

            { EV_UNO_CHANGE_ORIENTATION           ,"EV_UNO_CHANGE_ORIENTATION" },
            { EV_UNO_CHANGE_COLOR           ,"EV_UNO_CHANGE_COLOR" },
            { EV_CARD_FROM_TABLE_TO_DECK           ,"EV_CARD_FROM_TABLE_TO_DECK" },

            { EV_ASK_RESEND_MSG           ,"EV_ASK_RESEND_MSG" },        

            //Lobby
            { EV_LOBY_PLAYER_ASK_TO_CONNECT_SERVER   ,"EV_LOBY_PLAYER_ASK_TO_CONNECT_SERVER" }, 
            { EV_LOBY_CONNECTING_INFO   ,"EV_LOBY_CONNECTING_INFO" },
            { EV_LOBY_CONNECTING_INFO2   ,"EV_LOBY_CONNECTING_INFO2" },

            { EV_LOBY_PLAYER_ASK_AVAILABLE_ROOMS   ,"EV_LOBY_PLAYER_ASK_AVAILABLE_ROOMS" }, 
            { EV_LOBY_AVAILABLE_ROOMS               ,"EV_LOBY_AVAILABLE_ROOMS" },  

            { EV_LOBY_PLAYER_ASK_TO_JOIN_ROOM       ,"EV_LOBY_PLAYER_ASK_TO_JOIN_ROOM" },  
            { EV_LOBY_PLAYER_ASK_TO_CREATE_ROOM     ,"EV_LOBY_PLAYER_ASK_TO_CREATE_ROOM" }, 
            { EV_LOBY_ROOM_JOINED                   ,"EV_LOBY_ROOM_JOINED" },   

            { EV_PLAYER_INFO                   ,"EV_PLAYER_INFO" },
            { EV_PLAYER_IMAGE                   ,"EV_PLAYER_IMAGE" },
            { EV_PLAYER_INFO_PUT                   ,"EV_PLAYER_INFO_PUT" },
            { EV_PLAYER_INFO_PUT_RESPONSE                   ,"EV_PLAYER_INFO_PUT_RESPONSE" },

            { EV_PLAYER_CONNECT   ,"EV_PLAYER_CONNECT" },
            { EV_PLAYER_DISCONNECT   ,"EV_PLAYER_DISCONNECT" },
            { EV_PLAYER_AUTO   ,"EV_PLAYER_AUTO" },   // switch toauto-play mode

            { EV_ROOM_PAUSE ,"EV_ROOM_PAUSE" }, 
            { EV_ROOM_CONTINUE ,"EV_ROOM_CONTINUE" }, 

            { EV_ROOM_MSG_EMOJ ,"EV_ROOM_MSG_EMOJ" }, 
            { EV_ROOM_MSG_CHAT ,"EV_ROOM_MSG_CHAT" }, 
            { EV_ROOM_MSG_TXT ,"EV_ROOM_MSG_TXT" }, 

            { EV_CHAT_GET_LIST                     ,"EV_CHAT_GET_LIST" }, 
            { EV_CHAT_GET_PLYER                     ,"EV_CHAT_GET_PLYER" }, 
            { EV_CHAT_SEND_TXT                     ,"EV_CHAT_SEND_TXT" },
            { EV_CHAT_SEND_EMOJ                    ,"EV_CHAT_SEND_EMOJ" },
            { EV_CHAT_SEND_PHOTO                   ,"EV_CHAT_SEND_PHOTO" },
            { EV_CHAT_DEL                          ,"EV_CHAT_DEL" },
            { EV_CHAT_MARK_READED                  ,"EV_CHAT_MARK_READED" },
            { EV_CHAT_GET_NB                       ,"EV_CHAT_GET_NB" },



        };

        /// <summary>
        /// Returns the name for a known code, for example GetName("GN") gives "EV_NEW_GAME", and
        /// returns the input itself for any code not in the table.
        /// </summary>
        public static string GetName(string key)
        {
            // A missing key makes the indexer throw KeyNotFoundException, and a null key makes it
            // throw ArgumentNullException. The bare catch turns either into returning key, so null
            // comes back as null.
            try { return constants[key]; }
            catch { return key; }
        }
    }
}
