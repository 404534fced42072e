/*
 * Runs the leaderboard screen. Start presets the country, city and sex filter buttons from the
 * player's profile, shows the wait indicator, connects to the server and requests the first
 * ranking. Each filter click stores the filter in scope, recolors the buttons and sends an FLREQ
 * request. Update polls Network.listReceivedMessage every frame, and an FLRESP reply is parsed
 * into one prefab row per ranked player. prefabInstances holds the created rows so the next
 * request can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;
using net.galvevel;
using UnityEngine.UI;
using System;

namespace net.galvevel
{
    public class Leaderboard : MonoBehaviour
    {
        public GameObject prefab;
        public Transform prefab_parent;

        public static Leaderboard Instance;
        /// <summary>
        /// Rows created by LeaderboardListShow. LeaderboardListInit destroys them, so the list
        /// holds only the current ranking.
        /// </summary>
        List<GameObject> prefabInstances = new List<GameObject>();

        GameObject Canvas;
        GameObject GO_ClassementPar;
        GameObject GO_Wait;
        GameObject go_Title;
        /// <summary>
        /// Selected filter, 1 to 5 in the order Global, Freinds, ParPays, ParVille, ParSexe. It is
        /// sent as i2 and compared with column 0 of each reply row.
        /// </summary>
        public int scope = 1;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {

            Canvas = GameObject.Find("Canvas");
            GO_ClassementPar = ProfileManager.FindObjectRecursively(Canvas, "ClassementPar");
            go_Title = ProfileManager.FindObjectRecursively(GO_ClassementPar, "Title");
            GO_Wait = ProfileManager.FindObjectRecursively(Canvas, "Wait");

            // -------------------------------------                      
            GameObject go = ProfileManager.FindObjectRecursively(Canvas, "ParPays"); // preset Pays
            // A filter button is hidden when the matching profile value is empty; otherwise its
            // label shows that value.
            if(ProfileManager.player.profile.PlayerCountry=="")
                go.SetActive(false);
            else {
                go = ProfileManager.FindObjectRecursively(go, "ParPaysText");
                go.GetComponent<Text>().text = ProfileManager.player.profile.PlayerCountry;
            }

            go = ProfileManager.FindObjectRecursively(Canvas, "ParVille"); // Preset Ville
            if(ProfileManager.player.profile.PlayerCity=="")
                go.SetActive(false);
            else {
                go = ProfileManager.FindObjectRecursively(go, "ParVilleText");
                go.GetComponent<Text>().text = ProfileManager.player.profile.PlayerCity;
            }
           
            go = ProfileManager.FindObjectRecursively(Canvas, "ParSexe"); // Preset Sexe
            if(ProfileManager.player.profile.PlayerSex=="") 
                go.SetActive(false);
            else {
                go = ProfileManager.FindObjectRecursively(go, "ParSexeText");
                // Sex "M" shows the translated Homme label, and any other non-empty value shows
                // Femme.
                go.GetComponent<Text>().text = ProfileManager.player.profile.PlayerSex=="M" ? I18n.Translate("Homme") : I18n.Translate("Femme");
            }
            // -------------------------------------


            // Display progress 
            GO_Wait.SetActive(true);
            // The title rank reads "?" until a reply lists this player.
            ShowTitle("?");




            ProfileManager.init();// Récupère les informations utilisateur en cours

            Network.ConnectServer();

            // Selecting the Global filter here also sends the first request, so the list fills
            // without a click.
            OnClassementByClicked(1);

        }

        /***************************************************
        // Routine de GestionReseau
        ***************************************************/
        void Update()
        {
            DoReceivedMessage();
            ProfileManager.Update();
        }




        /// <summary>
        /// Handles at most one FLRESP per frame. It stops at the first message that fails to
        /// deserialize, and drops that message: no screen can read it.
        /// </summary>
        public void DoReceivedMessage()
        {
            // One MessageStruct is reused, and each DeSerialize call refills it from the next
            // string.
            MessageStruct msg = new MessageStruct();

            for (int i = 0; i < Network.listReceivedMessage.Count; i++)
            {
                string s = Network.listReceivedMessage[i];
                if (!msg.DeSerialize(s))
                {
                    Log.w("Leaderboard Received Msg ignored" + s, 5);
                    Network.listReceivedMessage.RemoveAt(i);
                    return; // ignore les messages non gérés ou vide
                }


                // Messages with other codes stay in the list for other readers. Removal is
                // followed by return, so the shifted indices are never read.
                if (msg.CodeMsg == "FLRESP")
                {
                    Log.w("Lobby - " + Consts.GetName(msg.CodeMsg), 3);
                    Log.w("s1=" + msg.s1, 4);
                    Network.listReceivedMessage.RemoveAt(i);
                    LeaderboardListShow(msg.s1);
                    return;
                }
            }

            return;
        }







        /********************************************************/
        // Envoi la demande d'affichage HALL OF FAME
        /********************************************************/
        public void SendLeaderboardRequest()
        {
            // Old rows are cleared and the rank is "?" right away, until the reply arrives.
            LeaderboardListInit();
            ShowTitle("?");

            MessageStruct msg = new MessageStruct();

            msg.RoomId = ProfileManager.room_id;
            // Destination "F" and target -99 are fixed for this request. The player id goes both
            // as sender and as i1.
            msg.Dest = "F";
            msg.CodeMsg = "FLREQ";
            msg.PlayerSender = ProfileManager.player.profile.Id;
            msg.PlayerTarget = -99;
            msg.i1 = ProfileManager.player.profile.Id;
            msg.i2 = scope; // 1==400  2==Tarneeb 3==Leeckha

            msg.s1 = ProfileManager.player.profile.PlayerCountryCode; // Pays
            msg.s2 = ProfileManager.player.profile.PlayerCity; // Ville
            msg.s3 = ProfileManager.player.profile.PlayerSex; // Sexe

            // s4 carries the game type as integer text only when the screen was reached from the
            // Lobby. ShowTitle names that game under the same condition.
            if (ProfileManager.PreviousScreen == "Lobby")
            {
                msg.s4 = ((int)DataManager.typeGame).ToString(); // game type Lobby
            }

            Network.SendMsg(msg);
        }


        public void OnClassementByClicked(int typ) {
            Color c1, c2;  
            // The selected button gets c2 and the others c1, or white if a color string fails to
            // parse. For example, typ 3 colors ParPays with c2 and the other four with c1.
            c1 = ColorUtility.TryParseHtmlString("#BF9819", out c1) ? c1 : Color.white;
            c2 = ColorUtility.TryParseHtmlString("#1C7358", out c2) ? c2 : Color.white;

            scope = typ;
            Log.w("OnClassementByClicked Type==" + typ, 2);

            ProfileManager.FindObjectRecursively(GO_ClassementPar, "Global").GetComponent<Image>().color     =  typ==1 ? c2 : c1;
            ProfileManager.FindObjectRecursively(GO_ClassementPar, "Freinds").GetComponent<Image>().color    =  typ==2 ? c2 : c1;
            ProfileManager.FindObjectRecursively(GO_ClassementPar, "ParPays").GetComponent<Image>().color    =  typ==3 ? c2 : c1;
            ProfileManager.FindObjectRecursively(GO_ClassementPar, "ParVille").GetComponent<Image>().color   =  typ==4 ? c2 : c1;
            ProfileManager.FindObjectRecursively(GO_ClassementPar, "ParSexe").GetComponent<Image>().color    =  typ==5 ? c2 : c1;

            // A request is sent on every click, even for the filter already selected, and the old
            // rows are cleared at once.
            SendLeaderboardRequest();

        }




        public void LeaderboardListInit() {
            // Clearing the list right away means it keeps only rows from the next reply. Unity
            // removes the destroyed objects at the end of the frame.
            foreach (GameObject go in prefabInstances)
                GameObject.Destroy(go);
            prefabInstances.Clear();
        }



        public void ScrollToStart(GameObject menuContainer) {
            var content = menuContainer.GetComponent<RectTransform>();
            // A zero anchored position puts the scroll content back at its top.
            content.anchoredPosition = Vector2.zero;
        }






        public void ShowTitle(string classement) {
            String txt="";
            // From the Lobby, the title names the current game from DataManager.gameNames, indexed
            // by the game type. From any other screen it uses the translated Touslesjeux label.
            if(ProfileManager.PreviousScreen != "Lobby") {
                txt = I18n.Translate("Touslesjeux");
            } else {
                txt = DataManager.gameNames[(int)DataManager.typeGame];
            }

            // For example, rank "12" gives the translated VotreClassementPour label, a space, the
            // game label, then " : #12".
            go_Title.GetComponent<Text>().text = I18n.Translate("VotreClassementPour") + " " +  txt + " : #" + classement;
        }




        /********************************************************
        ** Af  fiche les rangs selon les criteres
        ** Global
        ** Entre amis
        ** Par pays
        ** Par ville (ou par Plateau)
        ** Par sexe
        /********************************************************/
        public void LeaderboardListShow(string leaderboard) {

            // Rows are separated by "/" and columns by "*": 0 filter, 1 rank, 2 player id, 3
            // nickname, 4 level, 5 flag name, 8 and 9 picture data, 10 score. Every row that
            // passes the scope check needs at least 11 columns.
            string VALUE_SEPARATOR = "*";
            string LINE_SEPARATOR = "/";

            // Bar maximum. It starts at 1 and becomes the score of the first row shown.
            int player_score_max=1; // *** Divider par zero protection
            int nb = 0;

            string[] lines = leaderboard.Split(new string[] { LINE_SEPARATOR }, StringSplitOptions.None);
            Log.w("LeaderboardListShow NbLignes=" + lines.Length, 2);

            GameObject menuContainer = ProfileManager.FindObjectRecursively(Canvas, "MenuContainer");

            for (int i = 0; i < lines.Length; i++)
            {
                string l = lines[i].Trim();
                // Empty pieces, such as the one after a trailing "/", are skipped.
                if (string.IsNullOrEmpty(l))  // Skip Empty line
                    continue;

                string[] cols = l.Split(new string[] { VALUE_SEPARATOR }, StringSplitOptions.None); 


                int scope = 1;
                // int.TryParse sets the out value to 0 on failure, so a non-numeric column 0
                // yields 0 and never matches a filter of 1 or more. This local shadows the field,
                // which is why the check below uses this.scope.
                int.TryParse(cols[0], out scope); // 1==400  2==Tarneeb 3==Leeckha
                int id_player = 0;
                int.TryParse(cols[2], out id_player);
               
                    if (this.scope == scope) // Si c'est le jeu selected
                    {
                        // nb counts only the rows shown, so nb == 1 marks the first matching row.
                        nb++; // Number of rank goes +

                        GameObject copy = Instantiate(prefab, prefab_parent);
                        prefabInstances.Add(copy);

                        GameObject go_AvatarCircle = ProfileManager.FindObjectRecursively(copy, "AvatarCircle");

                        // Filling avatat image
                        PictureManager pm = ProfileManager.FindObjectRecursively(ProfileManager.FindObjectRecursively(go_AvatarCircle, "Avatar"), "Image").GetComponent<PictureManager>();
                        if (pm == null) {
                            Log.w("GetComponent PictureManager not found", 5);
                        }
                        // Column 9 and then column 8 are passed to SetPicture, in that order.
                        pm.SetPicture(cols[9],cols[8]); // cols[9]: id_avatar    cols[8]: lastmodif

                        // Make the color different  if it's the user
                        GameObject go_BcgkPanel  = ProfileManager.FindObjectRecursively(copy, "BcgkPanel");
                        GameObject go_BcgkPanel2 = ProfileManager.FindObjectRecursively(copy, "BcgkPanel2");

                        GameObject go_Position   = ProfileManager.FindObjectRecursively(copy, "Position");
                        GameObject go_Position2  = ProfileManager.FindObjectRecursively(copy, "Position2");

                        // The player's own row switches to the second background and position
                        // objects, and other rows show the first ones. Both states are set every
                        // time, so the prefab's defaults do not matter.
                        if (ProfileManager.player.profile.Id == id_player)
                        { // user's score in this rank

                            // The title shows this player's rank only when they appear in the
                            // list; otherwise it stays "?", as each request sets it.
                            ShowTitle(cols[1]);

                            go_BcgkPanel.SetActive(false);  // Set in gray
                            go_BcgkPanel2.SetActive(true);  // Set in yellow

                            go_Position.SetActive(false);  // Set in gray
                            go_Position2.SetActive(true);  // Set in yellow
                        }
                        else
                        {
                            go_BcgkPanel.SetActive(true);
                            go_BcgkPanel2.SetActive(false);
                            
                            go_Position.SetActive(true);
                            go_Position2.SetActive(false);
                        }


                        ProfileManager.FindObjectRecursively(go_AvatarCircle, "NickName").GetComponent<Text>().text  = cols[3]; // NickName
                        ProfileManager.FindObjectRecursively(copy, "PositionText").GetComponent<Text>().text        = cols[1]; // Rank


                        // Flag
                        string FlagName = cols[5];
                        GameObject go_Country = ProfileManager.FindObjectRecursively(go_AvatarCircle, "Flag");
                        if (go_Country != null)
                        {
                        // Flag SetPicture errors are ignored. The flag object is hidden when
                        // column 5 is empty.
                        if (FlagName != "") {
                            try {
                                go_Country.GetComponent<PictureManager>().SetPicture("Flag", FlagName);
                            }
                            catch { }

                        }
                                go_Country.SetActive(FlagName != ""); // Affiche le flag si on connait le pays
                        }

                        // Stars
                        int lvl = 0;
                        // A level that fails to parse gives 0 stars.
                        int.TryParse(cols[4], out lvl);
                        ProfileManager.FindObjectRecursively(go_AvatarCircle, "GradeLevel").GetComponent<StarProgress>().SetValue(lvl);

                        // Progress Bar
                        int score = 0;
                        int.TryParse(cols[10], out score);
                        // Bars are scaled to the first shown row's score. With 800 first and 400
                        // later, the later bar animates to 400 of 800.
                        if (nb == 1) player_score_max = score;

                        ProfileManager.FindObjectRecursively(copy, "Bar").GetComponent<ProgressBarAnimation>().StartAnimation(score, player_score_max,"Value");


                        // Each row is activated only after all of its parts are filled.
                        copy.SetActive(true);
                    }
                }
            
            // The wait indicator is hidden even when no row matched the filter.
            GO_Wait.SetActive(false);

            ScrollToStart(menuContainer);
        }

        /// <summary>
        /// Returns to the scene named in ProfileManager.PreviousScreen, the same value that decides
        /// the title and s4.
        /// </summary>
        public static void GoToPreviousScreen()
        {
            Log.w("GoToPreviousScreen " + ProfileManager.PreviousScreen, 2);
            ProfileManager.GoToScene(ProfileManager.PreviousScreen);
        }
    }
} // end namespace
